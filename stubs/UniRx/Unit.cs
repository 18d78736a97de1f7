// Stand-in for UniRx: Unit (the "no value" item of event streams) and UniRx's own Tuple, which the game
// names as UniRx.Tuple (Unity's old .NET profile had no System.Tuple).
namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public static class Tuple
    {
        public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2) => new Tuple<T1, T2>(item1, item2);
    }

    public class Tuple<T1, T2>
    {
        public Tuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; }

        public T2 Item2 { get; }
    }
}
