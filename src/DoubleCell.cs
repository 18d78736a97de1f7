/// <summary>
/// A Cell holding a double, whose listeners hear each changed number.
/// </summary>
public class DoubleCell : Cell<double>
{
    public DoubleCell(double val) : base(val)
    {
    }
}
