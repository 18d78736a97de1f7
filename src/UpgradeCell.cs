/*
 * Upgrade list cell. Each Button under BackImage, inactive ones too, gets a listener that fires
 * while the cell is Clickable: it pushes a click and the icon sprite's name to the tutorial
 * subject.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCell: TableViewCellBase
{
    public Image TimerImage;
    public Text TimerText;
    public Text TimerCostText;
    public Text Title;
    public Image BackImage;
    public Image Circle;
    public Text Level;
    public Text VmestimostText;
    public Text UpgradeBoostText;

    public static Subject<string> TutorialClickSubject = new Subject<string>();

    public Text Price;

    public Sprite[] PriceButtonSprites;
    public Text BillText;
    
    public Image PriceButtonImage;

    public override void Awake()
    {
        // base.Awake must run first to collect the images that Disable grays out.
        base.Awake();
        
        var buttons = BackImage.GetComponentsInChildren<Button>(true);
        foreach (var button in buttons)
        {
            button.onClick.AddListener(() =>
            {
                if (!Clickable)
                    return;
            
                ClickSubject.OnNext(new Unit());
                
                // The subject is static, so listeners hear clicks from every cell, told apart by
                // sprite name.
                TutorialClickSubject.OnNext(Icon.sprite.name);
                
            });
        }

        // Price must sit directly under the button's Image for this lookup to find it.
        PriceButtonImage = Price.transform.parent.GetComponent<Image>();
    }
}
