/// <summary>
/// A pair of values.
/// </summary>
public class dp<T1, T2>
{
    public T1 b;
    public T2 i;

    public dp(T1 b_, T2 i_)
    {
        b = b_;
        i = i_;
    }
}
