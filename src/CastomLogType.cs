/// <summary>
/// Severity of a log entry, ranked from plain message through warning to error.
/// </summary>
public enum CastomLogType
{
	Normal,
	Warning,
	Error
}
