/*
 * Keeps the hard-currency label in sync: after injection it binds to the global hard-money value
 * and writes each new value as text.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Zenject;
using UnityEngine.UI;


public class TopPanel : MonoBehaviour {

    [Inject]
    public GameController GameController;

    [NonSerialized][Inject]
    public GlobalStat GlobalStat;

    [Inject("HardCurrency")]
    public Text HardCurrency;

    [PostInject]
	public void PostInject()
	{
        GlobalStat.hardMoney.Bind(hard =>
        {
            HardCurrency.text = hard.ToString();
        }, Priority.Normal);

    }
}
