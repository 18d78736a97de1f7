// Stand-in for DOTween's Sequence: a tween that plays other tweens placed on its own timeline
// (Append after the end, Join beside the last one placed, Insert at a time). Its loops replay or
// (Yoyo) reverse the whole timeline.
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> children = new List<(float, Tween)>();
        internal float lastPlaced;
        float lastTime;

        internal Sequence() : base(null)
        {
        }

        internal void Place(float at, Tween tween)
        {
            tween.Nest();
            children.Add((at, tween));
            lastPlaced = at;
        }

        internal override float LoopDuration() =>
            children.Count == 0 ? 0 : children.Max(c => c.at + c.tween.delay + c.tween.LoopDuration() * (c.tween.loops < 0 ? 1 : c.tween.loops));

        internal override void Apply(int k, float f)
        {
            var time = f * LoopDuration();
            // Going backwards, later children are set first so earlier ones have the last word.
            var order = children.OrderBy(c => c.at).ToList();
            if (time < lastTime) order.Reverse();
            lastTime = time;
            foreach (var c in order)
                c.tween.Goto(time - c.at);
        }
    }
}
