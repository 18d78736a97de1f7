using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Offers a crystal pack when the player lacks crystals; the buy button opens the store request for
/// that pack.
/// </summary>
public class MoreMoneyWindow : WindowBase
{
	public Text packText;
	public Button buyButton;

	[NonSerialized, Inject]
	public GlobalStat GlobalStat;

	[Inject]
	public TableButtons TableButtons;

	private int pack;

	public void Awake()
	{
		buyButton.onClick.AddListener(Buy);
	}

	public void Init(int pack)
	{
		this.pack = pack;
		packText.text = GlobalStat.hardPacks[pack].ToString();
	}

	private void Buy()
	{
		TableButtons.OpenIabRequest("HARD_PACK" + pack);
	}
}
