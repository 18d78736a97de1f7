// Stand-in for DOTween's static entry: Init, a tween between a getter and a setter, and new sequences.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;

        /// <summary>Tweens are never recycled and always run in safe mode here; the log behaviour is kept (Verbose logs safe-mode kills).</summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            if (logBehaviour.HasValue) DOTween.logBehaviour = logBehaviour.Value;
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Tweener.Vector(null, () => getter(), v => setter(v), endValue, duration);

        public static Sequence Sequence() => new Sequence();
    }
}
