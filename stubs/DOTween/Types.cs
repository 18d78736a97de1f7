// Stand-in for DOTween's enums and delegates: Ease, LoopType, LogBehaviour, TweenCallback and the
// getter/setter delegates DOTween.To takes.
namespace DG.Tweening
{
    /// <summary>Easing of a tweener's progress; OutQuad is DOTween's default.</summary>
    public enum Ease
    {
        Linear,
        OutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum LogBehaviour
    {
        Verbose,
        ErrorsOnly
    }

    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);
}
