/*
 * Runs a savings-bucket window that lets the player close it, switch to the bucket upgrade, or
 * collect the stored money. On enable it subscribes to three injected signal subjects and to
 * changes of GlobalStat.currentBucket, and each subscription ends when the component is disabled.
 * Collecting credits money, splits the amount into deposit and raw totals using 1.3 to the power
 * of cell, then empties the bucket and closes the window. Whenever the bucket value changes, the
 * income and savings texts and the progress bar are redrawn.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;

public class SafeWindow : WindowBase
{
    [Inject("close_safe")] public Subject<Unit> OnClose;
    [Inject("safe_get_bigger")] public Subject<Unit> GetBigger;
    [Inject("safe_grab")] public Subject<Unit> Grab;

    [Inject, NonSerialized] public GlobalStat GlobalStat;

    public UnityEngine.UI.Text SavingsText;
    public UnityEngine.UI.Text IncomeText;

    [InjectOptional("progress_green")] public GameObject ProgressGreen;
    [Inject] public OligarchParameters OligarchParameters;
    [InjectOptional("safe_progress_gold")] public UnityEngine.UI.Image SafeProgressGold;
    [Inject] public GuiController GuiController;
    

    private void OnEnable()
    {
        OnClose.TakeUntilDisable(this)
            .Subscribe(_ => { WindowManager.instance.CloseTopmost(); });
        GetBigger.TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                WindowManager.instance.CloseTopmost();
                // Closes this window first, then raises SafePressed on the GUI controller.
                GuiController.SafePressed.OnNext(Unit.Default);
            });
        Grab.TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                GlobalStat.AddMoney(GlobalStat.currentBucket);
                GlobalStat.money_inc_safe += GlobalStat.currentBucket;

                // For example, with cell 2, multp is 1.69, so a bucket of 169 adds 69 to the
                // deposit total and 100 to the raw total, and the two always sum to the bucket.
                var multp = System.Math.Pow(1.3, GlobalStat.cell);
                GlobalStat.money_inc_deposit += GlobalStat.currentBucket * (multp - 1) / multp;
                GlobalStat.money_inc_safe_row += GlobalStat.currentBucket / multp;
                
                // Must come after the totals above, since they all read the bucket before it is
                // zeroed.
                GlobalStat.currentBucket = 0;
                GlobalStat.savingStartTime = Utils.GetCurrentTime();
                WindowManager.instance.CloseTopmost();
            });
        GlobalStat.ObserveEveryValueChanged(globalStat => globalStat.currentBucket).TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                IncomeText.text = OligarchParameters.MoneySymbol + Utils.GetNumberRepresentation(GlobalStat.bucketIncome) + " / " + LocalizationManager.GetString("hour");
                SavingsText.text = OligarchParameters.MoneySymbol + Utils.GetNumberRepresentation(GlobalStat.currentBucket) +
                                   "/" + Utils.GetNumberRepresentation(GlobalStat.bucketSize);

                if (OligarchParameters.OligarchType == OligarchType.Tramp)
                {
                    var length = ProgressGreen.transform.childCount;
                    // Clamp01 caps a full bucket at every child; for example, 10 children at half
                    // full gives count 5, which activates the last five children.
                    var count = Mathf.RoundToInt(length * Mathf.Clamp01((float) (GlobalStat.currentBucket / GlobalStat.bucketSize)));
                    for (var i = 0; i < length; i++)
                    {
                        ProgressGreen.transform.GetChild(i).gameObject.SetActive(i >= length - count);
                    }
                }
                else
                {
                    // Snaps the fill to 17 steps; a quarter-full bucket gives 4/17, a width of
                    // about 88.
                    var value = Mathf.Round(Mathf.Clamp01((float)(GlobalStat.currentBucket / GlobalStat.bucketSize)) * 17) / 17;
                    SafeProgressGold.rectTransform.sizeDelta = new Vector2(value * 373.9f, 27.4f);
                }
            });
    }
}
