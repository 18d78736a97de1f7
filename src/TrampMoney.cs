/*
 * Shows the global money value one character per Digits slot, turning on the used slots' parents
 * and hiding the rest.
 */
using System;
using Zenject;
using UnityEngine.UI;
using UnityEngine;

public class TrampMoney : MonoBehaviour
{
    public Text[] Digits;

    [NonSerialized][Inject]
    public GlobalStat GlobalStat;
    [NonSerialized][Inject]
    public GameController GC;
    [PostInject]
    public void PostInject()
    {
        GlobalStat.ReactiveMoney.Bind(d =>
        {
            // Magnitudes below 10^10 are rounded and printed in full: 1234.6 becomes "1235" and
            // fills four slots. Larger values use Utils' form. The string can't be longer than
            // Digits.
            var val = Math.Abs(d) < Math.Pow(10, 10) ?
                    Math.Round(d).ToString() :
                    Utils.GetNumberRepresentation(d);
            for (int i = 0; i < val.Length; i++)
            {
                Digits[i].transform.parent.gameObject.SetActive(true);
                Digits[i].text = val[i].ToString();
            }

            for (int i = val.Length; i < Digits.Length; i++)
            {
                Digits[i].transform.parent.gameObject.SetActive(false);
            }
        }, Priority.Normal);
    }
}
