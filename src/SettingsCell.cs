/*
 * A settings table cell that forwards clicks from its buttons to the inherited click stream.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SettingsCell : TableViewCellBase
{
	public Image Back;

	public Text SoloText;

	public Text TitleText;

	public Text DescriptionText;

	public Text CostText;

	public Image NewGame;

	public Image Sound;

	public Image MiddleIcon;

    public override void Awake()
    {
        base.Awake();

        // The true argument includes inactive buttons; a click is forwarded only while Clickable
        // is set.
        foreach (var button in Back.GetComponentsInChildren<Button>(true))
            button.onClick.AddListener(() =>
            {
                if (!Clickable) return;
                ClickSubject.OnNext(UniRx.Unit.Default);
            });
    }
}
