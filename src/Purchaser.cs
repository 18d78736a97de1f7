/*
 * Connects the game to Unity IAP: Start registers each sku in skus as a consumable product and
 * initializes the store with this component as listener, and OnInitialized then keeps the
 * controller and fills static price cells from store metadata. Purchases start from Purchase or
 * BuyProductID, and the store answers through ProcessPurchase, which validates the receipt and on
 * success calls ApplyPurchase. ApplyPurchase matches the product id against each known sku, grants
 * the reward through GlobalStat and GameController, reports the sale to AnalyticsController and
 * AppsFlyer, and saves stats. Price cells are created on first request, so UI can bind to them
 * before the store answers.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Zenject;

public class Purchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// The controller and extensions are static; OnDestroy clears them, because the store answers
	/// the listener it was initialized with, so a later instance initializes it again in Start.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;
	/// <summary>
	/// Set in Awake; the static Purchase method and the reward code reach the injected services
	/// through it, so it refers to the most recently awakened instance.
	/// </summary>
	public static Purchaser instance;
	/// <summary>
	/// Product ids registered with the store; Awake fills it, so InitializePurchasing must not run
	/// before Awake.
	/// </summary>
	private string[] skus;

	[NonSerialized]
	[Inject]
	private GlobalStat GlobalStat;
	[NonSerialized]
	[Inject]
	private GameController GameController;
	/// <summary>
	/// Result of the latest receipt check in ProcessPurchase; it stays false after a failed
	/// validation until the next purchase arrives.
	/// </summary>
	public bool ValidPurchase;
	[Inject]
	public DiscountScript DiscountScript;
	[NonSerialized]
	[Inject]
	public TutorialPlayer TutorialPlayer;

	public Cell<string> InAppPurchased = new Cell<string>(string.Empty);
	public ReactiveProperty<bool> FxEnable = new ReactiveProperty<bool>(false);

	public static string kProductIDConsumable = "consumable";
	public static string kProductIDNonConsumable = "nonconsumable";
	public static string kProductIDSubscription = "subscription";
	private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
	private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

	/// <summary>
	/// Holds the ISO currency code of the last product read in OnInitialized; every analytics call
	/// in ApplyPurchase sends it alongside the price.
	/// </summary>
	public static readonly Cell<string> ReactiveCurrency = new Cell<string>(string.Empty);
	/// <summary>
	/// Two static caches of price cells keyed by sku, one for price plus currency code and one for
	/// the bare price; being static, they outlive any single instance.
	/// </summary>
	private static Dictionary<string, Cell<string>> priceDictionary = new Dictionary<string, Cell<string>>();
	private static Dictionary<string, Cell<string>> priceWhithoutCurencyDictionary = new Dictionary<string, Cell<string>>();

	private void Awake()
	{
		instance = this;
		skus = new string[]
		{
			"DOUBLE_MONEY", "DOUBLE_REVENUE", "LOTS_OF_MONEY", "MMM", "CUT_A_MELON", "LOTTERY", "MALL", "CELL", "PRESS",
			"HARD_PACK1", "HARD_PACK2", "HARD_PACK3", "HARD_PACK4", "HARD_PACK5", "HILLARY", "BLESSING",
			"CUT_A_MELON_SELL", "LOTTERY_SELL", "LOTS_OF_MONEY_SELL", "HILLARY_SELL", "BLESSING_SELL"
		};
	}

	/// <summary>
	/// Requires an awakened instance, because it dereferences the static instance set in Awake.
	/// </summary>
	public static void Purchase(string sku)
	{
		Debug.Log("sku purchase " + sku);
		instance.BuyProductID(sku);
	}

	private void Start()
	{
		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
		FxEnable.Subscribe(activ => { });
	}

	private void OnDestroy()
	{
		m_StoreController = null;
		m_StoreExtensionProvider = null;
	}

	public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			return;
		}
		// Each sku becomes a consumable whose generic id is the sku itself, with a
		// GooglePlay-specific id from Params.ResolveForPlatform, so an id may arrive in either
		// form; ApplyPurchase therefore matches through SkuEqual.
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (string sku in skus)
		{
			IDs ids = new IDs();
			ids.Add(Params.ResolveForPlatform(sku), new string[] { "GooglePlay" });
			builder.AddProduct(sku, ProductType.Consumable, ids);
		}
		// Initialization is asynchronous: the store later calls OnInitialized or
		// OnInitializeFailed, and until then IsInitialized is false and every buy or restore
		// request only logs and returns.
		UnityPurchasing.Initialize(this, builder);
		Debug.Log("InitializePurchasing()");
	}

	private bool IsInitialized()
	{
		// Both are set together in OnInitialized and cleared together in OnDestroy.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyConsumable()
	{
		BuyProductID(kProductIDConsumable);
	}

	public void BuyNonConsumable()
	{
		BuyProductID(kProductIDNonConsumable);
	}

	public void BuySubscription()
	{
		BuyProductID(kProductIDSubscription);
	}

	private void BuyProductID(string productId)
	{
		if (!IsInitialized())
		{
			Debug.Log("BuyProductID FAIL. Not initialized.");
			return;
		}
		// Looks the product up by the generic id registered in InitializePurchasing; an unknown id
		// or an unavailable product only logs.
		Product product = m_StoreController.products.WithID(productId);
		if (product != null && product.availableToPurchase)
		{
			Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
			// The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
			m_StoreController.InitiatePurchase(product);
		}
		else
		{
			Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
		}
	}

	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}
		// Only Apple platforms restore here; on any other platform the call just logs.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// The callback only reports whether the restore request succeeded; restored
			// transactions themselves are delivered through ProcessPurchase.
			apple.RestoreTransactions(result =>
			{
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		// Writes into the cells PriceFormatted hands out, so UI already bound to them updates; for
		// example localizedPrice 0.99 and code USD give "0.99USD" with currency and "0.99"
		// without.
		foreach (Product product in controller.products.all)
		{
			PriceFormatted(product.definition.id, true).value = product.metadata.localizedPrice + product.metadata.isoCurrencyCode;
			PriceFormatted(product.definition.id, false).value = product.metadata.localizedPrice.ToString();
			ReactiveCurrency.value = product.metadata.isoCurrencyCode;
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		ValidPurchase = true;
		// The validator checks receipts against the Google Play and Apple tangle data and the
		// bundle identifier; any exception from Validate counts as an invalid receipt and skips
		// the grant.
		CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		try
		{
			IPurchaseReceipt[] receipts = validator.Validate(args.purchasedProduct.receipt);
			Debug.Log("Receipt is valid. Contents:");
			foreach (IPurchaseReceipt receipt in receipts)
			{
				Debug.Log(receipt.productID);
				Debug.Log(receipt.purchaseDate);
				Debug.Log(receipt.transactionID);
			}
		}
		catch (Exception)
		{
			Debug.Log("Invalid receipt, not unlocking content");
			Debug.Log("=======================================Взломщик===========================================");
			ValidPurchase = false;
		}

		if (ValidPurchase)
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			ApplyPurchase(args.purchasedProduct.definition.id, GlobalStat.CheatsStatus);
		}
		else
		{
			Debug.Log("Purchaser Validation Fail");
		}
		// Complete is returned on both paths, so the store finishes the transaction and does not
		// deliver it again, even when nothing was granted.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

	public bool SkuEqual(string sku, string equalTo)
	{
		// True when sku equals the generic name or its platform-resolved id, so the checks in
		// ApplyPurchase accept either form.
		return sku == equalTo || sku == Params.ResolveForPlatform(equalTo);
	}

	private void MarkInappPurchased()
	{
		// Purchases made while the tutorial plays leave the flag unchanged.
		if (!TutorialPlayer.Playing.Value)
		{
			GlobalStat.inappPurchased = true;
		}
	}

	/// <summary>
	/// When DiscountScript.IsBonus reports the sku as a bonus offer, the discount is switched off,
	/// placement becomes "sales payer" for analytics and the reward triples, so a base of 1000
	/// gives 3000; otherwise reward and placement come back unchanged.
	/// </summary>
	private double ApplyDiscountBonus(string sku, double reward, ref string placement)
	{
		if (!DiscountScript.IsBonus(sku))
		{
			return reward;
		}
		GameController.DiscountDisable();
		placement = "sales payer";
		return reward * 3d;
	}

	/// <summary>
	/// Clears the shared dictionary first, so each event carries only its single key and value.
	/// </summary>
	private static void TrackPurchaseEvent(Dictionary<string, string> eventValues, string key, string value, string eventName)
	{
		eventValues.Clear();
		eventValues.Add(key, value);
		Debug.Log(eventValues);
		AppsFlyer.trackRichEvent(eventName, eventValues);
	}

	/// <summary>
	/// Each product is a separate if on purchaseSku and no block returns, so the discount check and
	/// save at the end run once after whichever blocks matched; purchaseCheatStat is passed through
	/// to every analytics call.
	/// </summary>
	public void ApplyPurchase(string purchaseSku, string purchaseCheatStat)
	{
		Debug.Log("purchase verified: " + purchaseSku);
		Dictionary<string, string> eventValues = new Dictionary<string, string>();
		// Sent for every call, before any sku is checked.
		eventValues.Add("AppsFLyer track", "Initialized and Run APP");
		Debug.Log(eventValues);
		AppsFlyer.trackRichEvent("AppsFLyerStat", eventValues);

		if (SkuEqual(purchaseSku, "DOUBLE_MONEY"))
		{
			MarkInappPurchased();
			// The reward equals the current balance: with 500 money, money_inc_doublemoney grows
			// by 500 and AddMoney(500) is called.
			instance.GlobalStat.money_inc_doublemoney += instance.GlobalStat.money;
			double reward = instance.GlobalStat.money;
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			AnalyticsController.Instance.SendDonateEvent("Double your cash", PriceFormatted("DOUBLE_MONEY", false).value, ReactiveCurrency.value, "Backs", "shop", "boost_speed", purchaseCheatStat, "shop");
			eventValues.Clear();
			eventValues.Add("DOUBLE_MONEY", PriceFormatted("DOUBLE_MONEY", false).value);
			Debug.Log("PriceFormat ---------------------- " + PriceFormatted("DOUBLE_MONEY", false).value);
			Debug.Log(eventValues);
			AppsFlyer.trackRichEvent("af_doubleMoney", eventValues);
		}

		if (SkuEqual(purchaseSku, "DOUBLE_REVENUE"))
		{
			MarkInappPurchased();
			instance.GlobalStat.DoubleRevenue();
			AnalyticsController.Instance.SendDonateEvent("Double earning speed", PriceFormatted("DOUBLE_REVENUE", false).value, ReactiveCurrency.value, "Backs", "shop", "boost_speed", purchaseCheatStat, "shop");
			TrackPurchaseEvent(eventValues, "double_revenue", PriceFormatted("DOUBLE_REVENUE", false).value, "af_doubleRevenue");
		}

		if (SkuEqual(purchaseSku, "LOTS_OF_MONEY"))
		{
			MarkInappPurchased();
			string placement = "shop";
			// Base reward is GetBequestReward, tripled when the discount bonus applies.
			double reward = ApplyDiscountBonus("LOTS_OF_MONEY", instance.GlobalStat.GetBequestReward(), ref placement);
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_lostofmoney += reward;
			AnalyticsController.Instance.SendDonateEvent("Get bequest", PriceFormatted("LOTS_OF_MONEY", false).value, ReactiveCurrency.value, "Backs", "shop", "rubles", purchaseCheatStat, placement);
			TrackPurchaseEvent(eventValues, "Lots_of_money", PriceFormatted("LOTS_OF_MONEY", false).value, "af_LotsOfMoney");
		}

		if (SkuEqual(purchaseSku, "HILLARY"))
		{
			MarkInappPurchased();
			string placement = "shop";
			// With a bequest reward of 1000 this gives 320000, or 960000 when the bonus applies.
			double reward = ApplyDiscountBonus("HILLARY", instance.GlobalStat.GetBequestReward() * 320d, ref placement);
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_hillary += reward;
			AnalyticsController.Instance.SendDonateEvent("HILLARY", PriceFormatted("HILLARY", false).value, ReactiveCurrency.value, "Backs", "shop", "rubles", purchaseCheatStat, placement);
			TrackPurchaseEvent(eventValues, "HILLARY", PriceFormatted("HILLARY", false).value, "af_HILLARY");
		}

		if (SkuEqual(purchaseSku, "BLESSING"))
		{
			MarkInappPurchased();
			string placement = "shop";
			// With a bequest reward of 1000 this gives 80000, or 240000 under the bonus.
			double reward = ApplyDiscountBonus("BLESSING", instance.GlobalStat.GetBequestReward() * 80d, ref placement);
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_blessing += reward;
			AnalyticsController.Instance.SendDonateEvent("BLESSING", PriceFormatted("BLESSING", false).value, ReactiveCurrency.value, "Backs", "shop", "rubles", purchaseCheatStat, placement);
			TrackPurchaseEvent(eventValues, "BLESSING", PriceFormatted("BLESSING", false).value, "af_BLESSING");
		}

		// Each _SELL variant pays the same base reward as its regular product without the bonus
		// tripling, switches the discount off, and reports the "Sales" category with placement
		// "sales unpayer".
		if (SkuEqual(purchaseSku, "LOTS_OF_MONEY_SELL"))
		{
			MarkInappPurchased();
			double reward = instance.GlobalStat.GetBequestReward();
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_lostofmoney += reward;
			GameController.DiscountDisable();
			AnalyticsController.Instance.SendDonateEvent("Get bequest discount", PriceFormatted("LOTS_OF_MONEY_SELL", false).value, ReactiveCurrency.value, "Backs", "shop", "Sales", purchaseCheatStat, "sales unpayer");
			TrackPurchaseEvent(eventValues, "Lots_of_money_SELL", PriceFormatted("LOTS_OF_MONEY_SELL", false).value, "af_LotsOfMoney_SELL");
		}

		if (SkuEqual(purchaseSku, "HILLARY_SELL"))
		{
			MarkInappPurchased();
			double reward = instance.GlobalStat.GetBequestReward() * 320d;
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_hillary += reward;
			GameController.DiscountDisable();
			AnalyticsController.Instance.SendDonateEvent("HILLARY discount", PriceFormatted("HILLARY_SELL", false).value, ReactiveCurrency.value, "Backs", "shop", "Sales", purchaseCheatStat, "sales unpayer");
			TrackPurchaseEvent(eventValues, "HILLARY_SELL", PriceFormatted("HILLARY_SELL", false).value, "af_HILLARY_SELL");
		}

		if (SkuEqual(purchaseSku, "BLESSING_SELL"))
		{
			MarkInappPurchased();
			double reward = instance.GlobalStat.GetBequestReward() * 80d;
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			GameController.DiscountDisable();
			instance.GlobalStat.money_inc_blessing += reward;
			AnalyticsController.Instance.SendDonateEvent("BLESSING discount", PriceFormatted("BLESSING_SELL", false).value, ReactiveCurrency.value, "Backs", "shop", "Sales", purchaseCheatStat, "sales unpayer");
			TrackPurchaseEvent(eventValues, "BLESSING_SELL", PriceFormatted("BLESSING_SELL", false).value, "af_BLESSING_SELL");
		}

		if (SkuEqual(purchaseSku, "CUT_A_MELON_SELL"))
		{
			MarkInappPurchased();
			double reward = GlobalStat.GetBequestReward() * 20d;
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_cutamelon += reward;
			GameController.DiscountDisable();
			AnalyticsController.Instance.SendDonateEvent("Get much bigger cash discount", PriceFormatted("CUT_A_MELON_SELL", false).value, ReactiveCurrency.value, "Backs", "shop", "Sales", purchaseCheatStat, "sales unpayer");
			TrackPurchaseEvent(eventValues, "Cut_A_Melon_SELL", PriceFormatted("CUT_A_MELON_SELL", false).value, "af_LotsOfMoney_SELL");
		}

		if (SkuEqual(purchaseSku, "LOTTERY_SELL"))
		{
			MarkInappPurchased();
			double reward = GlobalStat.GetBequestReward() * 10d;
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_lottery += reward;
			GameController.DiscountDisable();
			AnalyticsController.Instance.SendDonateEvent("Win in a Lottery discount", PriceFormatted("LOTTERY_SELL", false).value, ReactiveCurrency.value, "Backs", "shop", "Sales", purchaseCheatStat, "sales unpayer");
			TrackPurchaseEvent(eventValues, "Win_A_Lotery_SELL", PriceFormatted("LOTTERY_SELL", false).value, "af_LOTTERY_SELL");
		}

		if (SkuEqual(purchaseSku, "MMM"))
		{
			MarkInappPurchased();
			// A flag, so buying it again leaves state as it was while analytics still fire.
			instance.GlobalStat.mmm = true;
			AnalyticsController.Instance.SendDonateEvent("MMM", PriceFormatted("MMM", false).value, ReactiveCurrency.value, "Backs", "shop", "boost_click", purchaseCheatStat, "shop");
			TrackPurchaseEvent(eventValues, "MMM", PriceFormatted("MMM", false).value, "af_MMM");
		}

		if (SkuEqual(purchaseSku, "CUT_A_MELON"))
		{
			MarkInappPurchased();
			string placement = "shop";
			double reward = ApplyDiscountBonus("CUT_A_MELON", GlobalStat.GetBequestReward() * 20d, ref placement);
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_cutamelon += reward;
			AnalyticsController.Instance.SendDonateEvent("Get much bigger cash", PriceFormatted("CUT_A_MELON", false).value, ReactiveCurrency.value, "Backs", "shop", "rubles", purchaseCheatStat, placement);
			TrackPurchaseEvent(eventValues, "Cut_A_Melon", PriceFormatted("CUT_A_MELON", false).value, "af_LotsOfMoney");
		}

		if (SkuEqual(purchaseSku, "LOTTERY"))
		{
			MarkInappPurchased();
			string placement = "shop";
			double reward = ApplyDiscountBonus("LOTTERY", GlobalStat.GetBequestReward() * 10d, ref placement);
			GameController.InappBayFx.SetActive(true);
			GlobalStat.AddMoney(reward);
			instance.GlobalStat.money_inc_lottery += reward;
			AnalyticsController.Instance.SendDonateEvent("Win in a Lottery", PriceFormatted("LOTTERY", false).value, ReactiveCurrency.value, "Backs", "shop", "rubles", purchaseCheatStat, placement);
			TrackPurchaseEvent(eventValues, "Win_A_Lotery", PriceFormatted("LOTTERY", false).value, "af_LOTTERY");
		}

		if (SkuEqual(purchaseSku, "MALL"))
		{
			MarkInappPurchased();
			// Counters, raised by one per purchase.
			GlobalStat.mall++;
			AnalyticsController.Instance.SendDonateEvent("Shopping Mall Golden", PriceFormatted("MALL", false).value, ReactiveCurrency.value, "Backs", "interface", "boost_speed", purchaseCheatStat, "shop");
			TrackPurchaseEvent(eventValues, "Shopping_Mall_Golden", PriceFormatted("MALL", false).value, "af_MALL");
		}

		if (SkuEqual(purchaseSku, "CELL"))
		{
			MarkInappPurchased();
			GlobalStat.cell++;
			AnalyticsController.Instance.SendDonateEvent("Bank Depositary", PriceFormatted("CELL", false).value, ReactiveCurrency.value, "Backs", "interface", "rubles", purchaseCheatStat, "shop");
			TrackPurchaseEvent(eventValues, "Bank_Depositary", PriceFormatted("CELL", false).value, "af_CELL");
		}

		if (SkuEqual(purchaseSku, "PRESS"))
		{
			MarkInappPurchased();
			GlobalStat.press++;
			AnalyticsController.Instance.SendDonateEvent("Money Press", PriceFormatted("PRESS", false).value, ReactiveCurrency.value, "Backs", "interface", "boost_click", purchaseCheatStat, "shop");
			TrackPurchaseEvent(eventValues, "Money_Press", PriceFormatted("PRESS", false).value, "af_PRESS");
		}

		// Crystal counts reported to analytics only; the amount actually granted comes from
		// GlobalStat.hardPacks.
		string[] crystalAmounts = { "300", "1000", "2000", "5000" };
		// Packs 1 to 4 share one body: for pack 3 the sku is "HARD_PACK3", hardPacks[3] is added
		// and "2000" is reported, so hardPacks is read from index 1 here.
		for (int pack = 1; pack <= 4; pack++)
		{
			string packSku = "HARD_PACK" + pack;
			if (!SkuEqual(purchaseSku, packSku))
			{
				continue;
			}
			MarkInappPurchased();
			GameController.InappBayFx.SetActive(true);
			GlobalStat.hardMoney.value += GlobalStat.hardPacks[pack];
			AnalyticsController.Instance.SendDonateEvent("Hard pack " + pack, PriceFormatted(packSku, false).value, ReactiveCurrency.value, "Crystal", "shop", "diamond", purchaseCheatStat, "shop");
			AnalyticsController.Instance.CrystalsInc("InApp", "HardPack " + pack.ToString(), crystalAmounts[pack - 1]);
			TrackPurchaseEvent(eventValues, packSku, PriceFormatted(packSku, false).value, "af_HARD_PACK" + pack);
		}

		// Pack 5 grants no crystals; it only sets fastDelivery.
		if (SkuEqual(purchaseSku, "HARD_PACK5"))
		{
			MarkInappPurchased();
			GlobalStat.fastDelivery = true;
			AnalyticsController.Instance.SendDonateEvent("Hard pack 5", PriceFormatted("HARD_PACK5", false).value, ReactiveCurrency.value, "Crystal", "shop", "diamond", purchaseCheatStat, "shop");
			TrackPurchaseEvent(eventValues, "HARD_PACK5", PriceFormatted("HARD_PACK5", false).value, "af_HARD_PACK5");
		}

		// Runs after the grant blocks whether or not any sku matched.
		if (!DiscountScript.IsActive.Value)
		{
			GameController.DiscountDisable();
		}
		GlobalStat.SaveStats();
	}

	/// <summary>
	/// Returns the shared cell for sku from the cache chosen by withCurrency, creating it with a
	/// single-space placeholder when missing, so callers can hold the cell before OnInitialized
	/// fills it and repeated calls get the same cell.
	/// </summary>
	public static Cell<string> PriceFormatted(string sku, bool withCurrency = true)
	{
		Cell<string> price;
		if (withCurrency)
		{
			if (priceDictionary.TryGetValue(sku, out price))
			{
				return price;
			}
			price = new Cell<string>(" ");
			priceDictionary[sku] = price;
			return price;
		}

		if (priceWhithoutCurencyDictionary.TryGetValue(sku, out price))
		{
			Debug.Log("Currensy data not parse " + price.value);
			Debug.Log(" Currensy data float parse " + price.value);
			return price;
		}
		price = new Cell<string>(" ");
		priceWhithoutCurencyDictionary[sku] = price;
		return price;
	}
}
