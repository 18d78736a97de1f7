/// <summary>
/// Priority of a listener on a cell or stream. Listeners of one priority are called in the order
/// they were added.
/// </summary>
public enum Priority
{
    Normal
}
