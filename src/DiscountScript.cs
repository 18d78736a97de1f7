/*
 * Drives the discount badge. The badge is a button that opens the donate table, slides on and off
 * screen, shows a countdown, and reports which offer types the current discount applies to.
 * PostInject combines IsActive, the table-shown flag and the tutorial playing state into one
 * visibility stream that tweens the badge's x anchor. CurrentDiscountType starts from GlobalStat.
 * The IsBonus and IsDiscount checks treat the two _NonPayer types as discounts and five other
 * types as bonuses.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class DiscountScript : MonoBehaviour
{

    [Inject] private TableButtons TableButtons;
    [Inject] private GuiController GuiController;
    [Inject] private GlobalStat GlobalStat;
    [Inject] public TutorialPlayer TutorialPlayer;
    [Inject] public GameController GameController;
    [Inject("DiscountText")]
    public Text Text;

    public ReactiveProperty<TimeSpan> TimeText = new ReactiveProperty<TimeSpan>();
    public ReactiveProperty<bool> IsActive = new BoolReactiveProperty();
    public ReactiveProperty<DiscountType> CurrentDiscountType = new ReactiveProperty<DiscountType>(DiscountType.None);
    // Use this for initialization
    void Start () {
        this.gameObject.GetComponent<Button>()
            .ClickStream()
			.Listen(() => 
            {
                TableButtons.SetDonateButtons("head_donate");
            });
	}

    [PostInject]
    void PostInject()
    {
        RectTransform rectTransform = this.transform.GetComponent<RectTransform>();
        // The badge is shown only when IsActive is true, the table is hidden and no tutorial is
        // playing. A change in any of the three re-evaluates this.
        var hasShow = IsActive.CombineLatest(GuiController.ShowTable, (isActive, tableShowed) => new {isActive, tableShowed})
                        .CombineLatest(GlobalStat.TutorialPlayer.Playing, (a, tutorialIsActive) => a.isActive && !a.tableShowed && !tutorialIsActive);
        
        // DistinctUntilChanged drops repeated values, so the slide restarts only on a real change.
        // DOKill first stops tweens on this transform, so an unfinished slide does not fight the
        // new one.
        hasShow.DistinctUntilChanged().Subscribe(b =>
        {
            transform.DOKill();
            rectTransform.DOAnchorPosX(b ? -69 : 500, 0.3f);
        });

        TimeText.Subscribe(span =>
        {
            // A negative span is ignored and the previous label stays in place.
            if (span.TotalSeconds < 0)
                return;

            // Hours is only the hour component, not TotalHours. For example, 1:05:30 shows hours
            // and minutes and drops the seconds, 0:05:30 shows minutes and seconds, and a span of
            // one day and two hours shows just 2 hours.
            if (span.Hours > 0)
                Text.text = span.Hours + " " + LocalizationManager.GetString("hour") + " : " +
                            span.Minutes + " "+ LocalizationManager.GetString("min");
            else
                Text.text = span.Minutes + " " + LocalizationManager.GetString("min") + " : " +
                            span.Seconds + " " + LocalizationManager.GetString("psec");
        });

        // The value is taken from GlobalStat here. A ReactiveProperty replays its current value to
        // new subscribers, so the subscription below logs this value at once.
        CurrentDiscountType.Value = GlobalStat.CurrentDiscount;
        CurrentDiscountType.Subscribe(type => Debug.Log(type.ToString()));
    }

    public bool IsBonus()
    {
        // Returns true for every type except the two _NonPayer ones, including None.
        return CurrentDiscountType.Value != DiscountType.CutAmelon_NonPayer 
               && CurrentDiscountType.Value != DiscountType.Lottery_NonPayer;
    }

    public bool IsBonus(string discountType)
    {
        // For any of the five bonus types, all five bonus offer strings match. None, the _NonPayer
        // types and any other type match nothing.
        switch (CurrentDiscountType.Value)
        {
            case DiscountType.LotsOfMoney:
            case DiscountType.CutAmelon:
            case DiscountType.Lottery:
            case DiscountType.Blessing:
            case DiscountType.Hillary:
                return discountType == "LOTS_OF_MONEY" || discountType == "LOTTERY"
                    || discountType == "BLESSING" || discountType == "HILLARY" || discountType == "CUT_A_MELON";
            default:
                return false;
        }
    }

    public bool IsBonusOrDiscount(string discountType)
    {
        // A _NonPayer discount matches only its own offer string, while a bonus type matches all
        // five.
        switch (CurrentDiscountType.Value)
        {
            case DiscountType.CutAmelon_NonPayer:
                return discountType == "CUT_A_MELON";               
            case DiscountType.Lottery_NonPayer:
                return discountType == "LOTTERY";
            case DiscountType.LotsOfMoney:
            case DiscountType.CutAmelon:
            case DiscountType.Lottery:
            case DiscountType.Blessing:
            case DiscountType.Hillary:
                return discountType == "LOTS_OF_MONEY" || discountType == "BLESSING" 
                    || discountType == "HILLARY" || discountType == "CUT_A_MELON" || discountType == "LOTTERY";
            default:
                return false;
        }
    }

    public bool IsDiscount()
    {
        // This is the exact complement of the parameterless IsBonus.
        return CurrentDiscountType.Value == DiscountType.CutAmelon_NonPayer
               || CurrentDiscountType.Value == DiscountType.Lottery_NonPayer;
    }

    public bool IsDiscount(string discountType)
    {
        switch (CurrentDiscountType.Value)
        {
            case DiscountType.CutAmelon_NonPayer:
                return discountType == "CUT_A_MELON";
            case DiscountType.Lottery_NonPayer:
                return discountType == "LOTTERY";
            default:
                return false;
        }
    }
}
