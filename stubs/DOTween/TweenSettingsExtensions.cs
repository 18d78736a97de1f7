// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: chainable settings (each returns
// the tween it was given), sequence building, and a tween's duration.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>-1 (any negative count) loops forever; 0 plays once.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>The end value becomes start + the given value.</summary>
        public static T SetRelative<T>(this T t) where T : Tweener
        {
            t.relative = true;
            return t;
        }

        /// <summary>The duration given becomes a speed in units per second.</summary>
        public static T SetSpeedBased<T>(this T t) where T : Tweener
        {
            t.speedBased = true;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Called once, when the tween has played all its loops (never for infinite loops, nor when killed).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Place(s.LoopDuration(), t);
            return s;
        }

        /// <summary>Starts <paramref name="t"/> together with the tween placed last.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Place(s.lastPlaced, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Place(atPosition, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Duration with all loops (infinite for endless loops), delay excluded.</summary>
        public static float Duration(this Tween t) => t.FullDuration();
    }
}
