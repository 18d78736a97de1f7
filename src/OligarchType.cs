/// <summary>
/// The character the scene is built for. Tramp has its own money art offsets, safe gauge and
/// colours.
/// </summary>
public enum OligarchType
{
	Tramp,
	Oligarch
}
