/*
 * Draws a fill bar of up to 17 whole segments plus one partial segment whose opacity shows the
 * remainder of the ratio.
 */
using System.Collections.Generic;
using UnityEngine;

public class SafeBar : MonoBehaviour
{
    public GameObject fillerSample;
    private float currentRatio;
    private List<GameObject> fillers;
    private void Awake()
    {
        this.fillers = new List<GameObject>();
    }

    private void SetFillersQuantity(int quantity)
    {
        if (fillers.Count > quantity)
        {
            while (fillers.Count > quantity)
            {
                GameObject fillerObj = fillers[fillers.Count - 1];
                fillers.RemoveAt(fillers.Count - 1);
                Destroy(fillerObj);
            }
        }
        else if (fillers.Count < quantity)
        {
            // The old last filler may have been faded as the partial segment, so it is made opaque
            // before new ones are added to its right.
            if (fillers.Count > 0)
                fillers[fillers.Count - 1].GetComponent<SpriteRenderer>().color = Color.white;
            
            while (fillers.Count < quantity)
            {
                GameObject fillerObj = Instantiate<GameObject>(this.fillerSample);
                fillerObj.transform.parent = transform;
                fillerObj.transform.localScale = Vector3.one;
                // Each new filler sits 0.211 right of the previous one, starting at -1.685.
                fillerObj.transform.localPosition = new Vector3(-1.685f + fillers.Count * 0.211f, 0.0f, -0.05f);
                this.fillers.Add(fillerObj);
            }
        }
    }

    public void SetRatio(float ratio)
    {
        // Skipping equal ratios also means a first call with 0 matches the default field and
        // creates no fillers.
        if (this.currentRatio == ratio)
            return;
        this.currentRatio = ratio;
        // Ratio 0.5 gives 8.5, so 9 fillers with the last at half opacity; ratio 1 gives 18
        // fillers.
        float filled = 17f * this.currentRatio;
        int wholeFillers = (int) filled;
        SetFillersQuantity(wholeFillers + 1);
        // On a whole value the last filler is fully transparent.
        fillers[this.fillers.Count - 1].GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(1f, 1f, 1f, 0.0f), Color.white, filled - wholeFillers);
    }
}
