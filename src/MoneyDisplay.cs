/*
 * Shows total income per second as passive income plus GameController's calculated income. Update
 * copies GlobalStat.passiveIncome into PasInc whenever it differs. The combined stream then
 * rebuilds the text with the money symbol and the localized "sec" label.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class MoneyDisplay : MonoBehaviour
{
    [Inject] public GameController GameController;
    public Text MoneyIncome;
    [Inject] public OligarchParameters OligarchParameters;
    public ReactiveProperty<double> PasInc = new ReactiveProperty<double>();

    [NonSerialized, Inject] public GlobalStat GlobalStat;
    public double TempDouble = default(double);

    private void Awake()
    {
        // The latest passive income plus the latest calculatedIncome, until this display is
        // destroyed. For example, 5 passive plus 12 calculated shows 17 per second.
        var stream = PasInc.CombineLatest(GameController.calculatedIncome,
            (passiveIncome, calculatedIncome) => passiveIncome + calculatedIncome);
        stream.TakeUntilDestroy(this).Subscribe(val =>
        {
            MoneyIncome.text = (OligarchParameters.MoneySymbol + Utils.GetNumberRepresentation(val) + " / " +
                                LocalizationManager.GetString("sec").ToUpper());
        });
    }

    private void Update()
    {
        TempDouble = PasInc.Value;
        // Writes only when the value changed, so the text is rebuilt only when the displayed total
        // can change.
        if (TempDouble != GlobalStat.passiveIncome)
        {
            PasInc.Value = GlobalStat.passiveIncome; 
        }
    }
}
