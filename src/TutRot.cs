/*
 * Lays out a tutorial hint at start: when the parameters report an iPad, the hand sits further
 * right and the background and text boxes are wider.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

public class TutRot : MonoBehaviour
{
    [Inject]
    public OligarchParameters OligarchParameters;
    public GameObject hand;
    public GameObject back;
    public GameObject text;

    private void Start()
    {
        if (OligarchParameters.IsIpad())
        {
            // Only x changes; y keeps its layout value. iPad widths are 710 and 353, versus 480
            // and 248 elsewhere.
            hand.GetComponent<RectTransform>().localPosition = new Vector3(340, hand.GetComponent<RectTransform>().localPosition.y);
            back.GetComponent<RectTransform>().sizeDelta = new Vector2(710f, 224);
            text.GetComponent<RectTransform>().sizeDelta = new Vector2(353, 203);

        }
        else
        {
            hand.GetComponent<RectTransform>().localPosition = new Vector3(259, hand.GetComponent<RectTransform>().localPosition.y);
            back.GetComponent<RectTransform>().sizeDelta = new Vector2(480f, 224);
            text.GetComponent<RectTransform>().sizeDelta = new Vector2(248, 203);


        }

    }

    void Update()
    {

    }
}
