// Stand-in for DOTween's ShortcutExtensions: tweens of a Transform's position, rotation and scale,
// and DOKill, which kills the tweens of a component (and of its transform) without completing them.
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            Tweener.Vector(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            Tweener.Float(t, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, endValue, duration);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            Tweener.Float(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            Tweener.Float(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Tweener.Float(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);

        /// <summary>Rotates to the given Euler angles the shortest way round.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            var tweener = (ValueTweener<Vector3>)Tweener.Vector(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
            tweener.adjustEnd = (from, to) => from + new Vector3(Turn(to.x - from.x), Turn(to.y - from.y), Turn(to.z - from.z));
            return tweener;
        }

        /// <summary>An angle difference brought into -180..180.</summary>
        static float Turn(float degrees) => degrees - 360 * Mathf.Floor((degrees + 180) / 360);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Tweener.Vector(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            Tweener.Float(t, () => t.localScale.y, y => { var s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration);

        /// <summary>Kills the running tweens started on this component or on its transform; returns how many.</summary>
        public static int DOKill(this Component target)
        {
            if (ReferenceEquals(target, null)) return 0;
            var transform = target.gameObject != null ? target.transform : null;
            var killed = Tween.running.Where(t => ReferenceEquals(t.target, target) || (transform != null && ReferenceEquals(t.target, transform))).ToList();
            foreach (var t in killed)
                t.Kill();
            return killed.Count;
        }
    }
}
