using System;
using System.Collections.Generic;
using Tacticsoft;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Fills the shop table (the Tacticsoft TableView) with the page a menu button asks for: the bill,
/// passive and safe upgrades, the settings or the donate offers, and shows it through
/// GuiController.ShowTable. While the table is shown every cell is refreshed each frame, so prices,
/// greying and delivery timers follow the money and the clock.
/// </summary>
public class TableButtons : MonoBehaviour, ITableViewDataSource
{
	/// <summary>
	/// The page BottomPanel highlights. The settings page has no tab and counts as Unknow.
	/// </summary>
	public enum StatkaPoTableViev
	{
		Bill,
		Donate,
		Safe,
		Passive,
		Unknow
	}

	public ReactiveProperty<StatkaPoTableViev> StatusTableButtons = new ReactiveProperty<StatkaPoTableViev>(StatkaPoTableViev.Unknow);

	public UpgradeCell UpgradeCellPrefab;
	public SettingsCell SettingsCellPrefab;
	public DonateCell DonateCellPrefab;

	[Inject] public DiContainer Container;
	[NonSerialized, Inject] public GlobalStat GlobalStat;
	[Inject] public GuiController GuiController;
	[Inject] public TableView TableView;
	[Inject] public WindowManager WindowManager;
	[Inject] public DiscountScript DiscountScript;
	[Inject] public AchievementController AchievementController;
	[Inject] public BarygaVkController BarygaVkController;
	[Inject] public IVkConnector VkConnector;
	[Inject] public IconsProvider IconsProvider;
	[Inject] public GameController GameController;
	[Inject] public TutorialPlayer TutorialPlayer;
	[Inject] public OligarchParameters OligarchParameters;

	/// <summary>
	/// Bill upgrades stop at level 3 (x5 bill); slot i opens when slot i - 1 reaches it.
	/// </summary>
	public const int BillMaxLevel = 3;

	/// <summary>
	/// A delivery takes DeliveryStepSeconds × (slots past the first delivered slot + 1) × current
	/// level, e.g. passive slot 6 at level 2: 30 × 3 × 2 = 180 s.
	/// </summary>
	public const int DeliveryStepSeconds = 30;

	/// <summary>
	/// Money rewards of the bequest offers, as multiples of GlobalStat.GetBequestReward() (the same
	/// factors Purchaser.ApplyPurchase grants).
	/// </summary>
	private static readonly Dictionary<string, double> bequestFactors = new Dictionary<string, double>
	{
		{ "LOTS_OF_MONEY", 1 },
		{ "CUT_A_MELON", 20 },
		{ "LOTTERY", 10 },
		{ "BLESSING", 80 },
		{ "HILLARY", 320 }
	};

	/// <summary>
	/// The offers of the donate page in their order; each _SELL product stands in for its own while a
	/// non-payer sale runs.
	/// </summary>
	private static readonly string[] donateSkus =
	{
		"MMM", "LOTS_OF_MONEY", "CUT_A_MELON", "LOTTERY", "BLESSING", "HILLARY", "DOUBLE_MONEY", "DOUBLE_REVENUE",
		"MALL", "CELL", "PRESS", "HARD_PACK1", "HARD_PACK2", "HARD_PACK3", "HARD_PACK4", "HARD_PACK5"
	};

	private class Row
	{
		public string Name;
		public Sprite Icon;
		public TableViewCellBase Prefab;
		public Action<TableViewCellBase> Refresh;
		public Action Click;
	}

	private readonly List<Row> rows = new List<Row>();
	private readonly List<TableViewCellBase> cells = new List<TableViewCellBase>();
	private List<DonateButton> donateButtons;

	/// <summary>
	/// Title of each pending delivery with its seconds left, for the local notifications.
	/// </summary>
	public Dictionary<string, long> NotificationDictionary
	{
		get
		{
			var result = new Dictionary<string, long>();
			AddDeliveries(result, GlobalStat.PassiveUpgradeDostavka, GlobalStat.UpgradesData.passiveUpgrades);
			AddDeliveries(result, GlobalStat.SafeUpgradesDostavka, GlobalStat.UpgradesData.safeUpgrades);
			return result;
		}
	}

	public void SetBillButtons()
	{
		ShowUpgrades(StatkaPoTableViev.Bill, GlobalStat.UpgradeType.Bill, "billUpgradeIcon");
	}

	public void SetPassiveButtons()
	{
		ShowUpgrades(StatkaPoTableViev.Passive, GlobalStat.UpgradeType.Passive, "passiveUpgradeIcon");
	}

	public void SetSafeButtons()
	{
		ShowUpgrades(StatkaPoTableViev.Safe, GlobalStat.UpgradeType.Safe, "safeUpgradeIcon");
	}

	/// <summary>
	/// Sound, new game, the VK entries (only where VK is used), achievements and leaderboards.
	/// </summary>
	public void SetSettingsButtons()
	{
		var list = new List<Row>();
		list.Add(SettingsRow("settings_sound", cell =>
			{
				FillSettingsCell(cell, LocalizationManager.GetString(GlobalStat.soundEnabled ? "settings_sound_on" : "settings_sound_off"), null, null, null);
				cell.Sound.sprite = IconsProvider.Get(GlobalStat.soundEnabled ? "sound_on" : "sound_off");
			}, () =>
			{
				GlobalStat.soundEnabled = !GlobalStat.soundEnabled;
			}));
		list.Add(SettingsRow("settings_new_game", cell =>
			{
				FillSettingsCell(cell, LocalizationManager.GetString("settings_new_game"), null, null, null);
			}, () =>
			{
				// The first tap warns (reset_tap), the second wipes the progress and restarts the
				// tutorial.
				GlobalStat.ResetProgress();
			}));
		if (LocalizationManager.UseVk())
		{
			list.Add(SettingsRow("settings_vk_join", cell =>
				{
					FillSettingsCell(cell, null, "settings_vk_join", "settings_vk_join_desc",
						GlobalStat.vkJoinRewardApplied ? string.Empty : MoneyText(GlobalStat.GetJoinReward()));
				}, () =>
				{
					VkLogin();
					// This window opens and closes by activation (its Closes switches it off).
					WindowManager.GetWindow<JoinGroupWindows>().gameObject.SetActive(true);
				}));
			list.Add(SettingsRow("settings_vk_post", cell =>
				{
					FillSettingsCell(cell, null, "settings_vk_post", "settings_vk_post_desc", MoneyText(GlobalStat.GetJoinReward() / 2));
				}, () =>
				{
					VkLogin();
					WindowManager.ShowWindow(WindowManager.GetWindow<WallPostWindow>());
				}));
			list.Add(SettingsRow("settings_vk_invite", cell =>
				{
					FillSettingsCell(cell, null, "settings_vk_invite", "settings_vk_invite_desc",
						GlobalStat.friendInviteAvailable > 0 ? MoneyText(GlobalStat.GetFriendReward()) : string.Empty);
				}, () =>
				{
					VkLogin();
					BarygaVkController.InviteFriends();
				}));
		}
		list.Add(SettingsRow("settings_achievements", cell =>
			{
				FillSettingsCell(cell, LocalizationManager.GetString("settings_achievements"), null, null, null);
			}, () =>
			{
				AchievementController.ShowAchievements();
			}));
		list.Add(SettingsRow("settings_leaderboards", cell =>
			{
				FillSettingsCell(cell, LocalizationManager.GetString("settings_leaderboards"), null, null, null);
			}, () =>
			{
				AchievementController.ShowLiderboards();
			}));
		Show(StatkaPoTableViev.Unknow, list);
	}

	/// <summary>
	/// One DonateCell per offer. headId names the page's head; "head_donate" is the only head and
	/// the page always opens with the whole list.
	/// </summary>
	public void SetDonateButtons(string headId)
	{
		if (donateButtons == null)
		{
			donateButtons = new List<DonateButton>();
			foreach (var sku in donateSkus)
			{
				var id = "donate_" + sku.ToLower();
				var button = new DonateButton
				{
					Name = sku,
					TitleTranslateId = id + "_title",
					SoloTextTranslateId = id + "_text",
					DescriptionTranslateId = id + "_desc",
					SpriteIcon = IconsProvider.Get(sku.ToLower())
				};
				button.InitializeCell = cell => InitializeDonateCell(cell, button);
				donateButtons.Add(button);
			}
		}

		var list = new List<Row>();
		foreach (var button in donateButtons)
		{
			var b = button;
			list.Add(new Row
			{
				Name = b.SpriteIcon.name,
				Icon = b.SpriteIcon,
				Prefab = DonateCellPrefab,
				Refresh = cell => b.InitializeCell((DonateCell) cell),
				Click = () => OpenIabRequest(StoreSku(b.Name))
			});
		}
		Show(StatkaPoTableViev.Donate, list);
	}

	/// <summary>
	/// Asks the store for the product, only with a connection (otherwise the player is told to
	/// check it).
	/// </summary>
	public void OpenIabRequest(string sku)
	{
		if (GameController.CheckInternetMain())
		{
			Purchaser.Purchase(sku);
		}
	}

	public int GetNumberOfRowsForTableView(TableView tableView)
	{
		return rows.Count;
	}

	public float GetHeightForRowInTableView(TableView tableView, int row)
	{
		return ((RectTransform) rows[row].Prefab.transform).sizeDelta.y;
	}

	/// <summary>
	/// Takes a pooled cell or makes one from the row's prefab (injected, its clicks routed to the
	/// row it shows), fills it and sends it on TableViewCellBase.fillCell.
	/// </summary>
	public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
	{
		var prefab = rows[row].Prefab;
		var cell = (TableViewCellBase) tableView.GetReusableCell(prefab.reuseIdentifier);
		if (cell == null)
		{
			cell = Instantiate(prefab);
			Container.Inject(cell);
			var created = cell;
			created.ClickSubject.Subscribe(_ => OnCellClick(created));
		}

		cell.name = rows[row].Name;
		cell.Icon.sprite = rows[row].Icon;
		while (cells.Count <= row)
		{
			cells.Add(null);
		}
		cells[row] = cell;
		rows[row].Refresh(cell);
		TableViewCellBase.fillCell.OnNext(cell);
		return cell;
	}

	void Update()
	{
		Refresh();
	}

	private void Refresh()
	{
		if (!GuiController.ShowTable.Value)
		{
			return;
		}
		for (int i = 0; i < cells.Count; i++)
		{
			if (cells[i] != null)
			{
				rows[i].Refresh(cells[i]);
			}
		}
	}

	/// <summary>
	/// Asking again for the page that is open closes the table, as a second press of its tab does
	/// (the tutorial's Button steps close the table this way).
	/// </summary>
	private void Show(StatkaPoTableViev status, List<Row> newRows)
	{
		if (GuiController.ShowTable.Value && StatusTableButtons.Value == status)
		{
			GuiController.ShowTable.Value = false;
			return;
		}
		StatusTableButtons.Value = status;
		rows.Clear();
		rows.AddRange(newRows);
		cells.Clear();
		TableView.dataSource = this;
		TableView.ReloadData();
		GuiController.ShowTable.Value = true;
	}

	/// <summary>
	/// While the tutorial plays, a click only tells the tutorial which cell was tapped
	/// (UpgradeCell.TutorialClickSubject); the tutorial makes the purchase itself.
	/// </summary>
	private void OnCellClick(TableViewCellBase cell)
	{
		var row = cells.IndexOf(cell);
		if (row < 0 || TutorialPlayer.Playing.Value)
		{
			return;
		}
		rows[row].Click();
		Refresh();
	}

	// ---- upgrades

	private void ShowUpgrades(StatkaPoTableViev status, GlobalStat.UpgradeType type, string iconName)
	{
		var list = new List<Row>();
		for (int i = 0; i < 24; i++)
		{
			var number = i;
			list.Add(new Row
			{
				Name = iconName + i,
				Icon = IconsProvider.Get(iconName + i),
				Prefab = UpgradeCellPrefab,
				Refresh = cell => RefreshUpgradeCell((UpgradeCell) cell, number, type),
				Click = () => ClickUpgrade(number, type)
			});
		}
		Show(status, list);
	}

	private void RefreshUpgradeCell(UpgradeCell cell, int number, GlobalStat.UpgradeType type)
	{
		var level = GlobalStat.GetUpgradeLevel(number, type);
		var price = GlobalStat.GetUpgradePrice(number, type);
		var amount = GlobalStat.GetUpgradeAmount(number, type);
		var delivery = GetDelivery(number, type);
		var delivering = delivery != null && delivery.value.Ticks != 0;

		cell.Title.text = LocalizationManager.GetString(GetUpgradeData(number, type).stringID);
		cell.Level.text = LocalizationManager.GetString("upgrade_level") + " " + level;
		cell.Circle.color = GlobalStat.GetUpgradeColor(level);

		var capacity = type == GlobalStat.UpgradeType.Safe && GlobalStat.UpgradesData.safeUpgrades[number].isCapacity;
		cell.BillText.gameObject.SetActive(type == GlobalStat.UpgradeType.Bill);
		cell.VmestimostText.gameObject.SetActive(capacity);
		cell.UpgradeBoostText.gameObject.SetActive(type != GlobalStat.UpgradeType.Bill && !capacity);
		switch (type)
		{
			case GlobalStat.UpgradeType.Bill:
				cell.BillText.text = MoneyText(amount);
				break;
			case GlobalStat.UpgradeType.Passive:
				cell.UpgradeBoostText.text = "+" + MoneyText(amount) + " / " + LocalizationManager.GetString("sec");
				break;
			case GlobalStat.UpgradeType.Safe:
				if (capacity)
					cell.VmestimostText.text = LocalizationManager.GetString("capacity") + " +" + MoneyText(amount);
				else
					cell.UpgradeBoostText.text = "+" + MoneyText(amount) + " / " + LocalizationManager.GetString("hour");
				break;
		}

		var maxed = type == GlobalStat.UpgradeType.Bill && level >= BillMaxLevel;
		cell.Price.text = maxed ? LocalizationManager.GetString("upgrade_max") : MoneyText(price);
		cell.PriceButtonImage.gameObject.SetActive(!delivering);
		cell.TimerImage.gameObject.SetActive(delivering);
		if (delivering)
		{
			var left = delivery.value - DateTime.Now;
			if (left < TimeSpan.Zero)
				left = TimeSpan.Zero;
			cell.TimerText.text = left.TotalHours >= 1
				? string.Format("{0}:{1:00}:{2:00}", (int) left.TotalHours, left.Minutes, left.Seconds)
				: string.Format("{0:00}:{1:00}", left.Minutes, left.Seconds);
			cell.TimerCostText.text = SpeedUpWindow.CalculateCost(delivery.value).ToString();
		}

		// A delivering cell stays clickable: the click opens the speed-up window. During the
		// tutorial only its target, slot 0, can be tapped.
		var clickable = delivering || CanBuy(number, type, price);
		if (TutorialPlayer.Playing.Value)
			clickable = number == 0;
		if (cell.PriceButtonSprites != null && cell.PriceButtonSprites.Length > 1)
			cell.PriceButtonImage.sprite = cell.PriceButtonSprites[clickable ? 0 : 1];
		cell.Disable(!clickable);
	}

	private bool CanBuy(int number, GlobalStat.UpgradeType type, double price)
	{
		if (type == GlobalStat.UpgradeType.Bill)
		{
			var open = number == 0 || GlobalStat.GetUpgradeLevel(number - 1, type) >= BillMaxLevel;
			if (!open || GlobalStat.GetUpgradeLevel(number, type) >= BillMaxLevel)
				return false;
		}
		return price <= GlobalStat.money;
	}

	/// <summary>
	/// A purchase that BuyUpgrade would let through without money and without charging it (passive
	/// slots from 4 and safe capacity slots above 4, once the slot has a level) is delivered: the
	/// price is taken now and GlobalStat's watcher calls BuyUpgrade when the time is due. Anything
	/// else is bought at once; where BuyUpgrade raises the level without charging (safe capacity
	/// slot 4), the price is taken here.
	/// </summary>
	private void ClickUpgrade(int number, GlobalStat.UpgradeType type)
	{
		var delivery = GetDelivery(number, type);
		if (delivery != null && delivery.value.Ticks != 0)
		{
			OpenSpeedUp(number, type, delivery);
			return;
		}

		var price = GlobalStat.GetUpgradePrice(number, type);
		if (!CanBuy(number, type, price))
		{
			return;
		}

		var charges = BuyUpgradeCharges(number, type);
		if (PassesWithoutMoney(number, type) && !charges)
		{
			GlobalStat.SpendMoney(price);
			delivery.value = DateTime.Now.AddSeconds(DeliverySeconds(number, type));
			return;
		}

		if (GlobalStat.BuyUpgrade(number, type) && !charges)
		{
			GlobalStat.SpendMoney(price);
		}
	}

	/// <summary>
	/// BuyUpgrade's money check: passive slots from 4 and safe slots above 4 skip it.
	/// </summary>
	private bool PassesWithoutMoney(int number, GlobalStat.UpgradeType type)
	{
		switch (type)
		{
			case GlobalStat.UpgradeType.Passive:
				return number >= 4;
			case GlobalStat.UpgradeType.Safe:
				return number > 4;
			default:
				return false;
		}
	}

	/// <summary>
	/// Whether BuyUpgrade takes the price: always for bills; passive for slots 0..3 and a slot's
	/// first level; safe for slots 0..3, a slot's first level and every income upgrade.
	/// </summary>
	private bool BuyUpgradeCharges(int number, GlobalStat.UpgradeType type)
	{
		var level = GlobalStat.GetUpgradeLevel(number, type);
		switch (type)
		{
			case GlobalStat.UpgradeType.Passive:
				return number < 4 || level == 0;
			case GlobalStat.UpgradeType.Safe:
				return number < 4 || level == 0 || !GlobalStat.UpgradesData.safeUpgrades[number].isCapacity;
			default:
				return true;
		}
	}

	private int DeliverySeconds(int number, GlobalStat.UpgradeType type)
	{
		var firstSlot = type == GlobalStat.UpgradeType.Passive ? 4 : 5;
		return DeliveryStepSeconds * (number - firstSlot + 1) * GlobalStat.GetUpgradeLevel(number, type);
	}

	private void OpenSpeedUp(int number, GlobalStat.UpgradeType type, DateTimeCell delivery)
	{
		GlobalStat.buttonID = number;
		GlobalStat.UPGLvl = GlobalStat.GetUpgradeLevel(number, type);
		GlobalStat.ButtonTitleId = GetUpgradeData(number, type).stringID;
		var window = WindowManager.GetWindow<SpeedUpWindow>();
		WindowManager.ShowWindow(window);
		window.Init(delivery);
	}

	private DateTimeCell GetDelivery(int number, GlobalStat.UpgradeType type)
	{
		switch (type)
		{
			case GlobalStat.UpgradeType.Passive:
				return GlobalStat.PassiveUpgradeDostavka[number];
			case GlobalStat.UpgradeType.Safe:
				return GlobalStat.SafeUpgradesDostavka[number];
			default:
				return null;
		}
	}

	private UpgradeEntry GetUpgradeData(int number, GlobalStat.UpgradeType type)
	{
		switch (type)
		{
			case GlobalStat.UpgradeType.Passive:
				return GlobalStat.UpgradesData.passiveUpgrades[number];
			case GlobalStat.UpgradeType.Safe:
				return GlobalStat.UpgradesData.safeUpgrades[number];
			default:
				return GlobalStat.UpgradesData.billUpgrades[number];
		}
	}

	private void AddDeliveries(Dictionary<string, long> result, List<DateTimeCell> deliveries, UpgradeEntry[] upgrades)
	{
		for (int i = 0; i < 24; i++)
		{
			if (deliveries[i].value.Ticks == 0)
				continue;
			var left = (long) (deliveries[i].value - DateTime.Now).TotalSeconds;
			if (left > 0)
				result[LocalizationManager.GetString(upgrades[i].stringID)] = left;
		}
	}

	// ---- settings

	private Row SettingsRow(string name, Action<SettingsCell> fill, Action click)
	{
		return new Row
		{
			Name = name,
			Icon = IconsProvider.Get(name),
			Prefab = SettingsCellPrefab,
			Refresh = cell =>
			{
				var settingsCell = (SettingsCell) cell;
				settingsCell.Sound.gameObject.SetActive(name == "settings_sound");
				settingsCell.NewGame.gameObject.SetActive(name == "settings_new_game");
				fill(settingsCell);
				settingsCell.Disable(TutorialPlayer.Playing.Value);
			},
			Click = click
		};
	}

	/// <summary>
	/// A row shows either one line (solo) or a title with a description; cost is the reward shown
	/// beside it, empty for none.
	/// </summary>
	private void FillSettingsCell(SettingsCell cell, string solo, string titleId, string descriptionId, string cost)
	{
		cell.SoloText.gameObject.SetActive(solo != null);
		cell.TitleText.gameObject.SetActive(titleId != null);
		cell.DescriptionText.gameObject.SetActive(descriptionId != null);
		cell.CostText.gameObject.SetActive(!string.IsNullOrEmpty(cost));
		if (solo != null)
			cell.SoloText.text = solo;
		if (titleId != null)
			cell.TitleText.text = LocalizationManager.GetString(titleId);
		if (descriptionId != null)
			cell.DescriptionText.text = LocalizationManager.GetString(descriptionId);
		if (!string.IsNullOrEmpty(cost))
			cell.CostText.text = cost;
	}

	private void VkLogin()
	{
		if (!VkConnector.Connected.Value)
		{
			VkConnector.Login();
		}
	}

	// ---- donate

	/// <summary>
	/// While a non-payer sale runs for an offer, its _SELL product is the one sold.
	/// </summary>
	private string StoreSku(string sku)
	{
		return DiscountScript.IsDiscount(sku) ? sku + "_SELL" : sku;
	}

	/// <summary>
	/// Texts, price and look of an offer: the sale look shows the _SELL price with the usual price
	/// struck through; the bonus look shows the usual reward struck through and the tripled one in
	/// the text. During the tutorial only MMM, its target, can be tapped.
	/// </summary>
	private void InitializeDonateCell(DonateCell cell, DonateButton button)
	{
		var sku = button.Name;
		var bonus = DiscountScript.IsBonus(sku);
		var discount = DiscountScript.IsDiscount(sku);

		cell.TitleText.text = LocalizationManager.GetString(button.TitleTranslateId);
		cell.SoloText.text = string.Format(LocalizationManager.GetString(button.SoloTextTranslateId), RewardText(sku, bonus ? 3 : 1));
		cell.DescriptionText.text = LocalizationManager.GetString(button.DescriptionTranslateId);
		cell.CostText.text = Purchaser.PriceFormatted(StoreSku(sku)).value;

		if (discount)
		{
			cell.SetDiscount();
			cell.DiscountText.text = Purchaser.PriceFormatted(sku).value;
		}
		else if (bonus)
		{
			cell.SetBonus();
			cell.X3DiscountText.text = RewardText(sku, 1);
		}
		else
		{
			cell.SetNotBonusAndDiscount();
		}

		cell.Disable(TutorialPlayer.Playing.Value && sku != "MMM");
	}

	/// <summary>
	/// What the offer grants, as ApplyPurchase computes it: money for DOUBLE_MONEY and the bequest
	/// offers, crystals for packs 1..4; empty for the others.
	/// </summary>
	private string RewardText(string sku, double factor)
	{
		if (sku == "DOUBLE_MONEY")
			return MoneyText(GlobalStat.money);
		if (bequestFactors.ContainsKey(sku))
			return MoneyText(GlobalStat.GetBequestReward() * bequestFactors[sku] * factor);
		for (int pack = 1; pack <= 4; pack++)
		{
			if (sku == "HARD_PACK" + pack)
				return GlobalStat.hardPacks[pack].ToString();
		}
		return string.Empty;
	}

	private string MoneyText(double money)
	{
		return OligarchParameters.MoneySymbol + Utils.GetNumberRepresentation(money);
	}
}
