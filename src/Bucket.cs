using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// Gauge that fills the savings bar from elapsed hours since saving started.
/// </summary>
public class Bucket : MonoBehaviour
{
    [System.NonSerialized]
    [Inject]
    public OligarchParameters OligarchParameters;

    [System.NonSerialized]
    [Inject]
    public GlobalStat GlobalStat;

    public Image Content;

    [PostInject]
    public void PostInject()
    {
        // sizeDelta is a struct copy; only the y value changes, and it is written back every
        // frame until the bucket is destroyed.
        var size = Content.rectTransform.sizeDelta;
        Observable.EveryUpdate().TakeUntilDestroy(this).Subscribe(l =>
        {
            // Elapsed time in hours, assuming Utils.GetCurrentTime returns seconds; e.g. 5400 s
            // gives 1.5.
            var delta = (Utils.GetCurrentTime() - GlobalStat.savingStartTime) / 3600f;
            // Amount saved so far: currentBucket plus hourly income times hours, e.g. 10 + 4 * 1.5
            // = 16.
            var saved = GlobalStat.currentBucket + GlobalStat.bucketIncome * delta;
            // Fill fraction; no clamp here, but Mathf.Lerp clamps it to 0..1 below. A zero
            // bucketSize gives infinity or NaN.
            var fill = (float) (saved / GlobalStat.bucketSize);

			if (OligarchParameters.OligarchType == OligarchType.Tramp) {
				// Tramp bar snaps to 12 steps from 0 to 89; e.g. fill 0.5 rounds to 6/11, giving
				// height about 48.5.
				size.y = Mathf.Lerp (0, 89, Mathf.Round (fill * 11) / 11); 
			} else {
				// Other types fill smoothly between 21 and 67, so an empty bar is still 21 tall.
				size.y = Mathf.Lerp (21, 67, fill);
			}
            Content.rectTransform.sizeDelta = size;
        });
    }
}
