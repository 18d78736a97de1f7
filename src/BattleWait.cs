/// <summary>
/// Yielded from a process's iterator: waits that many seconds of ticks.
/// </summary>
public class BattleWait
{
    public readonly float seconds;

    public BattleWait(float seconds_)
    {
        seconds = seconds_;
    }
}
