/*
 * A donate table cell that forwards clicks from every Button under Back and switches its price
 * area between three looks: an x3 bonus, a 70% sale, or plain. Each of the three Set methods
 * toggles the same group of discount objects, sets CostText's font size and moves CostText
 * vertically, so whichever one runs last decides the look.
 */
using UnityEngine;
using UnityEngine.UI;

public class DonateCell : TableViewCellBase
{
    public Image Back;
    public Text SoloText;
    public Text TitleText;
    public Text DescriptionText;
    public Text CostText;
    public Image NewGame;
    public Image Sound;
    public Image MiddleIcon;

    public Image DiscountIcon;
    public Text DiscountText;
    public GameObject DiscountLayer;
    public GameObject DiscountLine;
    public GameObject DiscountLineX3;

    public Text DiscountTextType;
    public Text X3DiscountText;

    private RectTransform _rectTransform;

    public override void Awake()
    {
        base.Awake();
        // Cached once so the Set methods can move CostText vertically while keeping its current x.
        _rectTransform = CostText.gameObject.GetComponent<RectTransform>();
        // Passing true also wires buttons that start inactive.
        var buttons = Back.GetComponentsInChildren<Button>(true);
        foreach (var button in buttons)
        {
            button.onClick.AddListener(() =>
            {
                // While Clickable is false, both the click stream and the tutorial notification
                // are skipped. The tutorial receives the icon's sprite name.
                if (!Clickable) return;
                ClickSubject.OnNext(UniRx.Unit.Default);
                UpgradeCell.TutorialClickSubject.OnNext(Icon.sprite.name);
            });
        }
    }

    public void SetBonus()
    {
        X3DiscountText.gameObject.SetActive(true);
        DiscountLineX3.gameObject.SetActive(true);
        DiscountIcon.gameObject.SetActive(true);
        DiscountLayer.SetActive(false);
        DiscountTextType.text = "BONUS\nX3";
        CostText.fontSize = 19;
        DiscountText.gameObject.SetActive(false);
        DiscountLine.SetActive(false);
        _rectTransform.localPosition = new Vector3(_rectTransform.localPosition.x, 0);
    }

    public void SetDiscount()
    {
        DiscountIcon.gameObject.SetActive(true);
        DiscountText.gameObject.SetActive(true);
        DiscountLine.SetActive(true);
        DiscountLayer.SetActive(true);


        DiscountTextType.text = "SALE\n-70%";
        CostText.fontSize = 17;

        // The sale look lowers the price by 18.7 units, while the bonus and plain looks put it
        // back at y 0.
        _rectTransform.localPosition = new Vector3(_rectTransform.localPosition.x, -18.7f);

        X3DiscountText.gameObject.SetActive(false);
        DiscountLineX3.gameObject.SetActive(false);
    }

    public void SetNotBonusAndDiscount()
    {
        X3DiscountText.gameObject.SetActive(false);
        DiscountLineX3.gameObject.SetActive(false);
        DiscountIcon.gameObject.SetActive(false);
        DiscountLine.SetActive(false);
        DiscountText.gameObject.SetActive(false);
        DiscountLayer.SetActive(false);
        CostText.fontSize = 19;
        _rectTransform.localPosition = new Vector3(_rectTransform.localPosition.x, 0);
    }
}
