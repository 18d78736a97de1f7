/*
 * Holds the player's saved game state and the rules that turn it into incomes, prices, rewards and
 * timed boosts. LoadStats deserializes an instance or builds one from LoadDefaults. Zenject then
 * calls PostInject, which wraps plain serialized fields in reactive cells whose binds write every
 * change back to the field that gets saved. Init does the same for the three upgrade-level arrays,
 * and it must run before BuyUpgrade or DismissLastUpgrade, which index those cells. Purchases
 * change levels through the cells, add to raw income fields and record "type_number" in
 * lastBoughtUpgrade. Coroutines drop expired boost end times, which shrinks the multipliers in
 * passiveIncome and currentBillSize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Only fields without NonSerialized are persisted. OptionalField lets a save written without that
/// field still deserialize. Every NonSerialized member is rebuilt after loading, in PostInject,
/// Init or LoadStats.
/// </summary>
[Serializable]
public class GlobalStat
{
    /// <summary>
    /// PostInject replaces this instance with one seeded from FirstbaySinc, so subscribers must
    /// attach after that. -1 means no first-purchase step has happened yet, and values 0 to 6 each
    /// show a congratulation message.
    /// </summary>
    [NonSerialized] public ReactiveProperty<int> FirstBay  = new ReactiveProperty<int>(-1);
    /// <summary>
    /// LoadStats turns null into an empty list, so callers can add receipts without a null check.
    /// </summary>
    [OptionalField][SerializeField] public List<ReceiptForVerify> receiptsForVerify;
    /// <summary>
    /// Has 24 entries after LoadDefaults, indexed by upgrade number. After Init, the
    /// PassiveUpgradeLevels cells write into it.
    /// </summary>
    public int[] passiveUpgradesLevels;
    public int[] safeUpgradesLevels;
    public int[] billUpgradesLevels;
    /// <summary>
    /// Serialized copy of FirstBay, kept equal to it by the subscription in PostInject.
    /// </summary>
    [OptionalField] public int FirstbaySinc = -1;
    /// <summary>
    /// Each passive or safe level multiplies the base price by this. Example: base 100 at level 2
    /// costs 100 * 1.4^2 = 196.
    /// </summary>
    public static readonly float priceMultiplier = 1.4f;

	[Serializable]
	public class ReceiptForVerify
	{
	    public string receipt;

	    public string type;

	    public string currency;

	    public Int32 price;

	    public string androidSignature;

	    public string originalJson;

	    public string sku;
	}

	[Serializable]
	public class fbProfile
	{
		public string firstName;
		public string lastName;

		public string age;

		public string gender;

		public string locale;

		public string Id;
	}
	
    public static class Constants
    {
        public static string interstitialAd { get { return "ca-app-pub-0000000000000000/0000000000"; } }

        public static string bannerAd       { get { return "ca-app-pub-0000000000000000/1111111111"; } }
    }

    /// <summary>
    /// Every getter looks up its localized text on each read, so a language change shows up on the
    /// next read.
    /// </summary>
    public static class PushMessages
    {
        public static String title{ get { return LocalizationManager.GetString( "title" );}}
        public static String day1
        {
            get
            {
                // Each read picks one of the three at random, so two reads can differ. The int
                // Range upper bound is exclusive, giving an index of 0 to 2.
                var messages = new[]
                {
                    LocalizationManager.GetString( "push_day1_1" ),
                    LocalizationManager.GetString( "push_day1_2" ),
                    LocalizationManager.GetString( "push_day1_3" )
                };
                return messages[UnityEngine.Random.Range( 0, messages.Length )];
            }
        }
        public static String day3 { get { return LocalizationManager.GetString( "push_day3" ); } }
		public static String day7 { get { return LocalizationManager.GetString( "push_day7" ); } }
		public static String day14 { get { return LocalizationManager.GetString( "push_day14" ); } }
		public static String safe { get { return LocalizationManager.GetString( "push_safe" ); } }
	}

    public static string[] billNames = new[] { "61_1",
        "61_3",
        "61_5",
        "61_10",
        "61_25",
        "61_100",
        "93_100",
        "93_200",
        "93_500",
        "93_1000",
        "93_5000",
        "93_10000",
        "93_50000",
        "97_5",
        "97_10",
        "97_50",
        "97_100",
        "97_500",
        "97_1000",
        "97_5000",
        "Dollar_1",
        "Dollar_2",
        "Dollar_5",
        "Dollar_10",
        "Dollar_20",
        "Dollar_50",
        "Dollar_100",
        "Euro_5",
        "Euro_10",
        "Euro_20",
        "Euro_50",
        "Euro_100",
        "Euro_200",
        "Euro_500",
    };

    /// <summary>
    /// Fifteen colors. GetUpgradeColor clamps its index, so numbers above 14 all get the last
    /// entry.
    /// </summary>
    public static Color[] upgradeColors = new[] { Utils.HexToColor("a1e66f"),
        Utils.HexToColor("39d862"),
        Utils.HexToColor("2fdcb1"),
        Utils.HexToColor("66a0ff"),
        Utils.HexToColor("0d7fff"),
        Utils.HexToColor("6a5cd3"),
        Utils.HexToColor("9a5cd3"),
        Utils.HexToColor("d35ccf"),
        Utils.HexToColor("d55579"),
        Utils.HexToColor("dc3362"),
        Utils.HexToColor("f20733"),
        Utils.HexToColor("b60000"),
        Utils.HexToColor("898989"),
        Utils.HexToColor("535353"),
        Utils.HexToColor("000000"),
    };

    /// <summary>
    /// Goes through ReactiveMoney, whose bind copies the balance into money, so PostInject must
    /// have created it first. The two totals only ever grow.
    /// </summary>
    public void AddMoney(double count)
    {
        ReactiveMoney.value += count;
        money_sum += count;
        money_inc_total += count;
    }

    /// <summary>
    /// There is no balance check here, so callers decide whether the cost is affordable.
    /// </summary>
    public void SpendMoney(double count)
    {
        ReactiveMoney.value  -= count;
        money_dec_total += count;
    }


    /// <summary>
    /// Raw income times 2 per active double-revenue entry, times 2 per ad entry, times 20 per
    /// twenty entry, times 1.3^mall. Example: raw 10 with one ad entry and mall 1 gives 10 * 2 *
    /// 1.3 = 26. Entries stack, so two ad entries give a factor of 4.
    /// </summary>
    public double passiveIncome
    {
        get
        {
            return 
                _passiveIncome 
                * Mathf.Pow(2, double_revenue_end_time_list.Count) 
                * Mathf.Pow(2, ads_revenue_end_time_list.Count) 
                * Mathf.Pow(20, twenty_revenue_end_time_list.Count)
                * Mathf.Pow(1.3f, mall);
        }
    }

    /// <summary>
    /// The raw sum of bought passive amounts, without any boost or mall factor.
    /// </summary>
    public double just_passiveIncome
    {
        get
        {
            return _passiveIncome;
        }
    }
    /// <summary>
    /// Equals 2 raised to the number of ad boost entries still in the list. Example: two entries
    /// give 4.
    /// </summary>
    public double ADSREV()
    {
        return Mathf.Pow(2, ads_revenue_end_time_list.Count);
    }

    /// <summary>
    /// Reads are scaled by 1.3^cell, but writes store the given value as it is. Example: raw 10
    /// with cell 1 reads as 13. Upgrades add to the raw field, as adding through the property
    /// would scale the old value once more.
    /// </summary>
    public double bucketIncome
    {
        get
        {
            return _bucketIncome * Mathf.Pow(1.3f, cell);
        }

        set
        {
            _bucketIncome = value;
        }
    }

    /// <summary>
    /// Reads are scaled like bucketIncome and writes store the raw value. Example: raw 50 with cell
    /// 2 reads as 50 * 1.69 = 84.5, which is the cap on currentBucket.
    /// </summary>
    public double bucketSize
    {
        get
        {
            return _bucketSize * Mathf.Pow(1.3f, cell);
        }

        set
        {
            _bucketSize = value;
        }
    }

    /// <summary>
    /// Same 1.3^cell read scaling, but computed with Math.Pow in double rather than Mathf.Pow in
    /// float.
    /// </summary>
    public double achievSize
    {
        get
        {
            return _achievSize * Math.Pow(1.3f, cell);
        }

        set
        {
            _achievSize = value;
        }
    }

    public double achivIncom
    {
        get
        {
            return _achivIncom * Math.Pow(1.3f, cell);
        }

        set
        {
            _achivIncom = value;
        }
    }

    /// <summary>
    /// Game time drives the one-second guard in CheckPurchase, while the wall-clock stamp is the
    /// one that is saved.
    /// </summary>
    public void InitiatePurchase()
    {
        purchaseTime    = Time.time;
        lastPurchaseTime = DateTime.Now;
    }

    /// <summary>
    /// Returns true when nothing is pending, or when more than one second of Time.time has passed,
    /// in which case it clears the pending state. Example: started at 10.0, a check at 10.5 gives
    /// false, and a check at 11.2 gives true and resets.
    /// </summary>
    public bool CheckPurchase()
    {
        if (purchaseTime <= 0)
        {
            return true;
        }

        if (Time.time - purchaseTime > 1)
        {
            purchaseTime = 0;
            return true;
        }

        return false;
    }

    /// <summary>
    /// These are filled by Zenject injection and are not saved. They are null on an instance that
    /// has not been injected.
    /// </summary>
    [NonSerialized][Inject] public TableButtons    TableButtons;
    [NonSerialized][Inject] public GuiController   GuiController;
    [NonSerialized][Inject] public GameController  GameController;
    [NonSerialized][Inject] public TutorialPlayer  TutorialPlayer;
    [NonSerialized][Inject] private IconsProvider  IconsProvider;
    /// <summary>
    /// Set in PostInject. Index 0 holds 0.
    /// </summary>
    [NonSerialized]
    public          int[]                          hardPacks;
    [NonSerialized][Inject] public Message         Message;
    [NonSerialized][Inject] public AudioController AudioController;
    [OptionalField] public DiscountType            CurrentDiscount;
    [NonSerialized] public string                  CheatsStatus;
    /// <summary>
    /// Reactive mirrors of the level arrays. LoadStats resets them to empty and Init fills them, so
    /// they are empty until Init runs.
    /// </summary>
    [NonSerialized] public List<Cell<int>>         PassiveUpgradeLevels = new List<Cell<int>>();
    [NonSerialized] public List<Cell<int>>         SafeUpgradesLevels   = new List<Cell<int>>();
    [NonSerialized] public List<Cell<int>>         BillUpgradesLevels   = new List<Cell<int>>();
    /// <summary>
    /// The saved hard-currency balance. The hardMoney cell writes back into it.
    /// </summary>
    [OptionalField]
    public double                  hard                 = 200;
    [NonSerialized] public bool                    LogEnabled           = true;
    public bool                    free_mmm             = true;
    public int                     friendInviteAvailable = 5;
    [OptionalField] public List<string>            invitedVkIDs         = new List<string>();
    [OptionalField] public List<string>            InvitedFbIDs         = new List<string>();
    public Dictionary<string, int> TImerCheck           = new Dictionary<string, int>();
    public ReactiveProperty<double> PasInc = new ReactiveProperty<double>();

    public bool showRateApp = true;
    [OptionalField] public DateTime lastShowRateUsWindow = DateTime.MaxValue;
    [OptionalField] public bool needShowRateApp = true;
    public string customer_id = String.Empty;
    [OptionalField] public DateTime lastInterstitalShowDateTime = DateTime.MinValue;
    /// <summary>
    /// Delivery times as DateTime ticks, with 0 meaning nothing is pending. PostInject turns them
    /// into SafeUpgradesDostavka cells, and SaveStats copies them back.
    /// </summary>
    [OptionalField] public  List<long>      SafeUpgradesDostavkaSerializable;
    [OptionalField] public  List<long>      PassiveUpgradesDostavkaSerializable;
    /// <summary>
    /// Setting a slot to a future date makes the PostInject watcher buy that safe upgrade once the
    /// date passes. Setting it to the default date clears the slot.
    /// </summary>
    [NonSerialized][OptionalField] public  List<DateTimeCell>  SafeUpgradesDostavka;
    [NonSerialized][OptionalField] public  string              SocialId;
    [NonSerialized][OptionalField] public  List<DateTimeCell>  PassiveUpgradeDostavka;
    [NonSerialized][OptionalField] public int UPGLvl;
    [OptionalField] public string FBGroupStat;
    [OptionalField] public string FBWallPostStat;
    [OptionalField] public bool VKLogStat;
    [NonSerialized]                public DoubleCell hardMoney;
    [OptionalField]                public bool       fbFirstConnect;
    public List<String> vkIDNotEnabled;
    /// <summary>
    /// When true, a pending delivery is bought at its next check instead of waiting for its date.
    /// </summary>
    [OptionalField] public bool fastDelivery;
    public string EventSocial;
    public string LocalizationStr;
    public bool soundEnabled;

    [OptionalField] 
    public bool IsFirst  = true;
    [NonSerialized] public UniRx.ReadOnlyReactiveProperty<bool> SoundEnabled;
    /// <summary>
    /// Created in PostInject from money, and bound so that every change is copied into money.
    /// </summary>
    [NonSerialized] public Cell<double>            ReactiveMoney;
    public string lastBoughtUpgrade;
    public double money;
    public double countr;
    public bool doubleEarning;
    [NonSerialized] public double           CounRealMoney;
    public string endTime;
    public bool mmm;
    /// <summary>
    /// Sum of the base amounts of the passive levels bought, minus any that were dismissed.
    /// passiveIncome scales it on read.
    /// </summary>
    private double _passiveIncome;
    public int CheckMMMforRaateAs;
    public DateTime lastFriendInviteTick;
    public int totalFriendsInvited;
    [OptionalField]
    public List<string> InvVkListOfId;
    public bool CheckDoubleErning;
    public int RevenuErningMinutes;

    [NonSerialized]
    [OptionalField]
    public int buttonID;

    [NonSerialized]
    [OptionalField]
    public string ButtonTitleId;

    /// <summary>
    /// A raw value, as the bucketIncome setter stores it unscaled. Purchases add here directly to
    /// avoid applying the 1.3^cell scale twice.
    /// </summary>
    private double _bucketIncome;
    public double _bucketSize;
    public double currentBucket;
    /// <summary>
    /// Time of the last bucket accrual, in the units of Utils.GetCurrentTime. The accrual divides
    /// the gap by 3600 to get hours.
    /// </summary>
    public long savingStartTime;
    public double _achievSize;
    public double currentAchiev;
    private double _achivIncom;
    public bool inappPurchased;
    public float lastAdShown;
    public int adsShown;
    public bool friendInvitedFB;
    public bool vkWalPost;
    public bool vkLoginRewardApplied;
    public bool vkJoinRewardApplied;
    public int launches;
    public int session_num;
    public int install;
    public DateTime session_end;
    public DateTime session_start;
    [OptionalField] public int interstitial_shown_request;
    [OptionalField] public int interstitial_index;
    public double money_inc_total;
    public double money_dec_total;
    public string SocialID;
    public double money_inc_click;
    public double money_inc_click_row;
    public double bill_click_count;
    public double money_inc_passive;
    public double money_inc_passive_row;
    public double money_inc_safe;
    public double money_inc_safe_row;
    public double money_inc_from_double_revenue;
    [OptionalField] public double money_inc_from_triple_revenue_discount;
    public double money_inc_press;
    public double money_inc_mall;
    public double money_inc_from_ads;
    public double money_inc_mmm;
    public double money_inc_deposit;
    public double money_inc_doublemoney;
    public double money_inc_lostofmoney;
    [OptionalField] public double money_inc_blessing;
    [OptionalField] public double money_inc_hillary;
    public double money_inc_cutamelon;
    public double money_inc_lottery;
    public double money_inc_invite_friends;
    public double money_inc_join_group;
    public double money_inc_login_vk;
    public double money_end_total;
    public double revenue_total;
    public int maxBu;
    public int maxSu;
    public int maxPu;
    /// <summary>
    /// Zero means no purchase is pending. It is not saved, and LoadStats sets it to 0.
    /// </summary>
    [NonSerialized] float purchaseTime = 0;
    public int earn5k;
    [OptionalField] public bool CheckTrampDialog;
    /// <summary>
    /// End times of active ad boosts. Each entry doubles passive income and bill size until
    /// DoubleRevenueListCheck removes it.
    /// </summary>
    public List<long> ads_revenue_end_time_list;
    public List<long> double_revenue_end_time_list;
    /// <summary>
    /// End times of the ×20 boost. TwentyRevenue keeps this list at one entry.
    /// </summary>
    public List<long> twenty_revenue_end_time_list;
    [OptionalField] public List<long>      triple_revenu_discount_list;
    public float start_loading_time;
    public int tutor_played;
    public int max_combo_chain;
    public int gold_bill_num;
    public double money_sum;
    public int press;
    /// <summary>
    /// Exponent of the 1.3 factor in passiveIncome.
    /// </summary>
    public int mall;
    /// <summary>
    /// Exponent of the 1.3 factor in the bucket and achievement getters.
    /// </summary>
    public int cell;
    [OptionalField] public System.DateTime TimeStartDiscount;
    [OptionalField] public Discount serializablDisc;

    [OptionalField]
    public string DiscountName;

    [OptionalField]
    public bool DiscountStatus;

    public int paymentCount;
    public double totalRealRevenueGain;
    public VKProfileInfo vkProfile;
    public fbProfile FbProfile;
    [NonSerialized] public GameData UpgradesData;
    [NonSerialized] public UniRx.ReadOnlyReactiveProperty<bool> ReactiveDoubleEarning;
    [NonSerialized] public UniRx.ReactiveProperty<string>       ReactiveEndTime;
    [OptionalField] public                  DateTime        lastPurchaseTime;
    [OptionalField] public                 SerializableDictionary<string, AnalyticsController.MoneyDecAgregation> MoneyDecDictMain = new SerializableDictionary<string, AnalyticsController.MoneyDecAgregation>();

    /// <summary>
    /// PostInject replaces it with a per-frame poll of GetCurrentBillUpgrade, so subscribers must
    /// attach afterwards.
    /// </summary>
    public ReactiveProperty<int> CurrentBillUpgrade = new ReactiveProperty<int>();

    /// <summary>
    /// Base bill size times ADSREV, times 2 per double-revenue entry, times 2^press. Example: base
    /// 5 with one ad entry, no double entries and press 1 gives 5 * 2 * 1 * 2 = 20.
    /// </summary>
    public double currentBillSize
    {
        get
        {
            return GetCurrentBillSize() * ADSREV() * Mathf.Pow(2, double_revenue_end_time_list.Count) * Mathf.Pow(2, press);
        }
    }

    /// <summary>
    /// Finds the first zero level from index 1 on, steps back to the last nonzero index i, and maps
    /// it to a level. Indexes 0 to 3 give levels 1 to 4, and each three further indexes add one.
    /// Example: a zero at index 7 gives i = 6, so 4 + 3/3 = 5. With no zero in the array the result
    /// stays 0.
    /// </summary>
    public int currentCityLevel
    {
        get
        {
            var citylvl = 0;
            for (int i = 1; i < billUpgradesLevels.Length; i++)
            {
                if (billUpgradesLevels[i] == 0)
                {
                    i--;
                    citylvl = i < 4 ? (i + 1) : (4 + (i - 3) / 3);
                    break;
                }
            }

            return citylvl;
        }
    }

    /// <summary>
    /// Index of the first zero level, or 0 when there is none. Example: levels 1, 3, 0 give 2.
    /// </summary>
    public int currentHolderNumber
    {
        get
        {
            var holderid = 0;
            for (int i = 0; i < billUpgradesLevels.Length; i++)
            {
                if (billUpgradesLevels[i] == 0)
                {
                    holderid = i;
                    break;
                }
            }

            return holderid;
        }
    }

    /// <summary>
    /// Zenject calls this after injection, and it is where all non-saved reactive state is built.
    /// TutorialPlayer and the other injected members must already be present.
    /// </summary>
    [PostInject]
	public void PostInject()
	{
        // The cell is created only once. Later calls reuse it and just reload its value from hard.
        if (hardMoney == null)
        {
            hardMoney = new DoubleCell(hard);
        }

        // In the editor, any balance below this threshold becomes 999999 on each start.
        if (Application.isEditor && money < 2.3423434234e10)
        {
            money = 999999;
        }
        // hard is copied into the cell first, and from then on the bind copies every cell change
        // back into the saved field.
        hardMoney.value = hard;
        hardMoney.Bind(d => hard = d);

        hardPacks = new int[] { 0, 300, 1000, 2000, 5000 };
        RevenuErningMinutes = 5;

        // A save without delivery lists gets 30 zero entries in each. The watchers below only use
        // the first 24.
        if (SafeUpgradesDostavkaSerializable == null)
        {
            SafeUpgradesDostavkaSerializable = new List<long>();
            PassiveUpgradesDostavkaSerializable = new List<long>();
            for (int i = 0; i < 30; i++)
            {
                SafeUpgradesDostavkaSerializable.Add(0);
                PassiveUpgradesDostavkaSerializable.Add(0);
            }
        }

        // Each tick count becomes a DateTime in its own cell. Zero ticks give the default date,
        // which the watchers treat as empty.
        SafeUpgradesDostavka = SafeUpgradesDostavkaSerializable.Select(l => new DateTimeCell(new DateTime(l))).ToList();
        PassiveUpgradeDostavka = PassiveUpgradesDostavkaSerializable.Select(l => new DateTimeCell(new DateTime(l))).ToList();

        // The watchers start two frames after PostInject. A delivery that is already due buys
        // through BuyUpgrade, which indexes the level cells, so Init must have filled them by
        // then.
        UniRx.Observable.TimerFrame(2).Subscribe(__ => {
            for (int i = 0; i < 24; i++)
            {
                // The lambdas need their own copy of the index. The for variable is shared across
                // iterations, so without the copy every watcher would see its final value.
                var j = i;

                SafeUpgradesDostavka[i].WhateverBind((date, connections) =>
                {
                    // An empty slot does nothing.
                    if (date.Ticks == 0)
                    {
                        return;
                    }
                    
                    // A past date, or fastDelivery, buys at once and clears the slot, so the
                    // upgrade is bought only once.
                    if (date < DateTime.Now || fastDelivery)
                    {
                        BuyUpgrade(j,UpgradeType.Safe);
                        SafeUpgradesDostavka[j].value = new DateTime();
                    }
                    else
                    {
                        // Otherwise the code polls every 0.2 s. First ends the stream at the first
                        // tick where the date has passed, so exactly one purchase follows. The
                        // subscription is kept in connections.
                        connections.add = Observable.Interval(TimeSpan.FromSeconds(.2f))
                                .First(l => date < DateTime.Now || fastDelivery).
                                Subscribe(_ => {
                                    BuyUpgrade(j, UpgradeType.Safe);
                                    SafeUpgradesDostavka[j].value = new DateTime();
                                });
                        }
                }); 
                // Same watcher for passive upgrades, sharing the index copy j.
                PassiveUpgradeDostavka[i].WhateverBind((date, connections) =>
                {
                    if (date.Ticks == 0)
                    {
                        return;
                    }
                    
                    if (date < DateTime.Now || fastDelivery)
                    {
                        BuyUpgrade(j,UpgradeType.Passive);
                        PassiveUpgradeDostavka[j].value = new DateTime();
                    }
                    else
                    {
                        connections.add = Observable.Interval(TimeSpan.FromSeconds(.2f))
                                .First(l => date < DateTime.Now || fastDelivery)
                                .Subscribe(_ =>
                                   {
                                       BuyUpgrade(j, UpgradeType.Passive);
                                       PassiveUpgradeDostavka[j].value = new DateTime();
                                   });
                    }
                }); 
            }           
        });
        
        
        // These poll plain fields every frame. DistinctUntilChanged means subscribers only hear of
        // actual changes.
        ReactiveDoubleEarning = Observable.EveryUpdate().Select(l => doubleEarning).DistinctUntilChanged().ToReadOnlyReactiveProperty();
        CurrentBillUpgrade    = Observable.EveryUpdate().Select(l => GetCurrentBillUpgrade()).DistinctUntilChanged().ToReactiveProperty();
        // The game data must be loaded before any price or amount method runs.
        UpgradesData = GameDataLoader.getGameData();
        SoundEnabled = Observable.EveryUpdate().Select(_ => soundEnabled).DistinctUntilChanged().ToReadOnlyReactiveProperty();
        ReactiveMoney = new Cell<double>(money);
        // A UniRx ReactiveProperty sends its current value to each new subscriber, so a saved step
        // between 0 and 6 shows its message again at startup.
        FirstBay = new ReactiveProperty<int>(FirstbaySinc);
        FirstBay.Subscribe(val =>
        {
            Debug.Log("Messaga");
            FirstbaySinc = val;
            // Only steps 0 to 6 have message keys, from first_congrats_0 to first_congrats_6.
            if(val >= 0 && val <= 6)
                TutorialPlayer.startShowTramp(LocalizationManager.GetString("first_congrats_" + val));
        });
        
        ReactiveMoney.Bind(d => money = d);
        
        
        // Once a second the bucket earns bucketIncome per hour for the time since savingStartTime,
        // and is then clamped to between 0 and bucketSize. Example: 60 per hour over one second
        // adds 60 / 3600 ≈ 0.0167. Moving savingStartTime forward makes each second count only
        // once.
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            var hour = (Utils.GetCurrentTime() - savingStartTime) / 3600.0f;
            currentBucket += bucketIncome * hour;
            if (currentBucket > bucketSize)
            {
                currentBucket = bucketSize;
            }
            else if (currentBucket < 0)
            {
                currentBucket = 0;
            }
            savingStartTime = Utils.GetCurrentTime();
        });
    }

    private static double[] _billSizes;
    /// <summary>
    /// Built on first read and cached: 72 values in a 1-2-5 series across 24 powers of ten.
    /// Example: the first six are 1, 2, 5, 10, 20, 50, and index 69 is 10^23.
    /// </summary>
    public static double[] billSizes
    {
        get
        {
            if (_billSizes == null)
            {
                _billSizes = new double[72];

                double currentValue = 1;
                for (int i = 0; i < 72; i++)
                {
                    switch (i % 3)
                    {
                        case 0:
                            // The first entry stays 1. Each later index divisible by 3 moves up
                            // one power of ten.
                            if (i > 0)
                            {
                                currentValue *= 10;
                            }
                            _billSizes[i] = currentValue;
                            break;
                        case 1:
                            _billSizes[i] = currentValue * 2;
                            break;
                        case 2:
                            _billSizes[i] = currentValue * 5;
                            break;
                    }
                }
            }
            return _billSizes;
        }
    }

    /// <summary>
    /// While the tutorial plays, the data is saved straight away, skipping the session_end stamp
    /// and the delivery tick copy.
    /// </summary>
    public void SaveStats()
    {
        if (TutorialPlayer.Playing.Value)
        {
            var emptyStat = new GlobalStat();
            emptyStat.LoadDefaults();
            PersistentData.Save<GlobalStat>(this, "data");
            return;
        }

        session_end = DateTime.Now;
        // The delivery cells are not saved, so their dates are turned back into ticks before
        // writing.
        SafeUpgradesDostavkaSerializable   = SafeUpgradesDostavka.Select(timeCell => timeCell.value.Ticks).ToList();
        PassiveUpgradesDostavkaSerializable = PassiveUpgradeDostavka.Select(timeCell => timeCell.value.Ticks).ToList();
        PersistentData.Save<GlobalStat>(this, "data");
    }

    /// <summary>
    /// Reports only for an authenticated user. The leaderboard id comes from Params, and the result
    /// of the report is ignored.
    /// </summary>
    public void ReportSwipeChain()
    {
        if (Social.localUser.authenticated)
        {
            string lid = Params.Resolve("google_leaderboards");

            Social.ReportScore(max_combo_chain, lid, success => { });
        }
    }

   static string savePath => Application.persistentDataPath + "/" + "data" + ".dat";

    /// <summary>
    /// First tries the load with the flag set, and if that succeeds it deletes the file at
    /// savePath. Otherwise it loads with the flag cleared, and falls back to defaults. The level
    /// cell lists come back empty, so Init must run before purchases.
    /// </summary>
    public static GlobalStat LoadStats()
    {
        var result = PersistentData.Load<GlobalStat>("data", true);
        if (result != null)
        {
            File.Delete(savePath);
        }
        else
        {
            result = PersistentData.Load<GlobalStat>("data", false);
        }

        if (result == null)
        {
            result = new GlobalStat();
            result.LoadDefaults();
        }

        if (result.receiptsForVerify == null)
        {
            result.receiptsForVerify = new List<ReceiptForVerify>();
        }
        result.purchaseTime = 0;
        result.PassiveUpgradeLevels = new List<Cell<int>>();
        result.SafeUpgradesLevels   = new List<Cell<int>>();
        result.BillUpgradesLevels   = new List<Cell<int>>();

        return result;
    }

    /// <summary>
    /// One tenth of the join reward. Example: a join reward of 7200 gives 720.
    /// </summary>
    public double GetFriendReward()
    {
        return GetJoinReward() / 10;
    }

    /// <summary>
    /// Example: passiveIncome 10 and a bill size of 2 give (10 + 2 * 5) * 360 = 7200. passiveIncome
    /// already includes the active boosts.
    /// </summary>
    public double GetJoinReward()
    {
        double reward = ( passiveIncome + GetCurrentBillSize() * 5 ) * 360;	// приб\час * 24 * 15
        return reward;
    }

    /// <summary>
    /// Half of the join reward. Example: 7200 gives 3600.
    /// </summary>
    public double GetLoginReward()
    {
        return GetJoinReward() / 2;
    }

    /// <summary>
    /// Example: a bill size of 2 and passiveIncome 10 give 1800 * (10 + 10) + 20000 = 56000.
    /// </summary>
    public double GetBequestReward()
    {
        double reward = 1800 * ( GetCurrentBillSize() * 5 + passiveIncome ) + 20000;
        return reward;
    }

    /// <summary>
    /// Pack 1 gives five times the base and pack 2 twenty times. Pack 0 and any other value give
    /// the base.
    /// </summary>
    public double GetBequestReward( int pack )
    {
        switch (pack)
        {
            case 0:
                return GetBequestReward();
            case 1:
                return GetBequestReward() * 5;
            case 2:
                return GetBequestReward() * 20;
            default:
                return GetBequestReward();
        }
    }

    /// <summary>
    /// Does nothing while a boost is active. Otherwise it adds an ad-list entry ending i time units
    /// from now, default 600. DoubleRevenueListCheck clears doubleEarning once that list empties,
    /// which allows the next start.
    /// </summary>
    public void StartDoubleEarning( int i = 600 )
    {
        if (!doubleEarning)
        {
            ads_revenue_end_time_list.Add(Utils.GetCurrentTime() + i);
            CheckDoubleErning = false;
            doubleEarning     = true;
        }
    }

    public enum UpgradeType
    {
        Passive,
        Safe,
        Bill
    }

    /// <summary>
    /// Asks for a second tap before resetting. The first call shows the prompt and moves 1 to 0.
    /// The second moves 0 to -1, which resets the counter to 1, wipes and saves the progress, hides
    /// the table and restarts the tutorial.
    /// </summary>
    private int resetTapConter = 1;
    public void ResetProgress()
    {
        if (resetTapConter == 1)
            Message.Show(LocalizationManager.GetString("reset_tap"));
        if (resetTapConter >= 0)
            resetTapConter -= 1;
        if (resetTapConter < 0)
        {
            resetTapConter = 1;
            LoadDefaults();
            SaveStats();
            GuiController.ShowTable.Value = false;
            TutorialPlayer.StartTutor();
        }
    }

    /// <summary>
    /// Wipes the data and redraws, but does not save or restart the tutorial.
    /// </summary>
    public void ClearProgress()
    {
        LoadDefaults();
        GameController.UpdateVisuals();
    }

    /// <summary>
    /// On a fresh instance the cells are still null or empty, so only the plain fields are set. On
    /// a live instance, the existing cells are also pushed to zero so anything bound to them sees
    /// the reset. Their binds index the fields, so they write into the new arrays.
    /// </summary>
    private void LoadDefaults()
    {
        long currentTime = Utils.GetCurrentTime();

        if (SafeUpgradesDostavka != null)
        {
            SafeUpgradesDostavkaSerializable   = new List<long>();
            PassiveUpgradesDostavkaSerializable = new List<long>();
            for (int i = 0; i < 30; i++)
            {
                SafeUpgradesDostavkaSerializable.Add(0);
                PassiveUpgradesDostavkaSerializable.Add(0);
                
                SafeUpgradesDostavka[i].value    = new DateTime();
                PassiveUpgradeDostavka[i].value = new DateTime();
            }
        }

        FirstbaySinc = -1;
        passiveUpgradesLevels = new int[24];
        safeUpgradesLevels = new int[24];
        billUpgradesLevels = new int[24];

        for (int i = 0; i < 24; i++)
        {
            passiveUpgradesLevels[i] = 0;
            safeUpgradesLevels[i] = 0;
            billUpgradesLevels[i] = 0;
            if (SafeUpgradesLevels.Count > i)
            {
                SafeUpgradesLevels[i].value = 0;
                PassiveUpgradeLevels[i].value = 0;
                BillUpgradesLevels[i].value = 0;
            }
        }

        // Bill upgrade 0 starts at level 1, which gives GetCurrentBillSize a nonzero base and
        // makes currentHolderNumber 1.
        billUpgradesLevels[0] = 1;
        if (BillUpgradesLevels.Count > 0)
            BillUpgradesLevels[0].value = 1;

        // This goes through the setter, so 50 is stored raw. cell is not reset here, so reads
        // still scale by 1.3^cell.
        bucketSize = 50;
        currentBucket = 0;
        bucketIncome = 0;
        // Starting accrual from now keeps time before the reset from filling the bucket.
        savingStartTime = currentTime;

        _passiveIncome = 0;

        lastBoughtUpgrade = string.Empty;

        money = 0;
        if (ReactiveMoney != null)
            ReactiveMoney.value = 0;
        soundEnabled = true;
        friendInvitedFB = false;

        showRateApp = true;

        double_revenue_end_time_list = new List<long>();
        twenty_revenue_end_time_list = new List<long>();
        ads_revenue_end_time_list    = new List<long>();
        tutor_played                = 0;
        free_mmm                   = true;
    }

    /// <summary>
    /// The number is clamped to 0 to 23, so out-of-range numbers read the nearest end.
    /// </summary>
    public int GetUpgradeLevel(int number, UpgradeType type)
    {
        number = Mathf.Clamp(number, 0, 23);

        switch (type)
        {
            case UpgradeType.Passive:
                return passiveUpgradesLevels[number];
            case UpgradeType.Safe:
                return safeUpgradesLevels[number];
            case UpgradeType.Bill:
                return billUpgradesLevels[number];
        }

        return 0;
    }

    /// <summary>
    /// Passive and safe prices are the base price times 1.4^level. A bill price doubles per level
    /// up to level 2. Example: base 100 costs 100 at level 0, 200 at level 1, and 400 at level 2 or
    /// above.
    /// </summary>
    public double GetUpgradePrice(int number, UpgradeType type)
    {
        number = Mathf.Clamp(number, 0, 23);

        switch (type)
        {
            case UpgradeType.Passive:
                return (UpgradesData.passiveUpgrades[number].price * Mathf.Pow(priceMultiplier, passiveUpgradesLevels[number]));
            case UpgradeType.Safe:
                return (UpgradesData.safeUpgrades[number].price * Mathf.Pow(priceMultiplier, safeUpgradesLevels[number]));
            case UpgradeType.Bill:
                double priceBU = UpgradesData.billUpgrades[number].price;
                int    levelBU = Mathf.Clamp(billUpgradesLevels[number], 0, 2);
                return priceBU * Mathf.Pow(2, levelBU);
        }

        return 0;
    }

    public static Color GetUpgradeColor(int number)
    {
        number = Mathf.Clamp(number, 0, upgradeColors.Length - 1);
        return upgradeColors[number];
    }

    /// <summary>
    /// Returns the first index among 0 to 22 whose level is below 3, or exactly 3 with a zero after
    /// it. Example: levels 3, 3, 1 give 2, and levels 3, 0 give 0. Index 23 is never returned, and
    /// 0 is the fallback.
    /// </summary>
    public int GetBillUpgradeNumber()
    {
        for (int i = 0; i < 23; i++)
        {
            if (billUpgradesLevels[i] < 3 || billUpgradesLevels[i] == 3 && billUpgradesLevels[i+1] == 0 )
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same search with a fallback of 23, turned into a flat index, three per upgrade. Example:
    /// index 2 at level 1 gives 3 * 2 + 1 - 1 = 6, and index 0 at level 3 gives 2.
    /// </summary>
    public int GetBillNumber()
    {
        int number = 23;
        for (int i = 0; i < 23; i++)
        {
            if (billUpgradesLevels[i] < 3 || billUpgradesLevels[i] == 3 && billUpgradesLevels[i+1] == 0 )
            {
                number = i;
                break;
            }
        }
        return 3 * number + billUpgradesLevels[number] - 1;
    }

    /// <summary>
    /// One past the highest index with a nonzero level, or 0 when none has one. Example: nonzero
    /// levels at 0 and 5 give 6.
    /// </summary>
    public int GetMaxSafeUpgrade()
    {
        int numb = 0;
        for (int i = 0; i < safeUpgradesLevels.Length; i++)
        {
            if (safeUpgradesLevels[i] > 0)
            {
                numb = i + 1;
            }
        }

        return  numb ;
    }

    public int GetMaxPassiveUpgrade()
    {
        int numb = 0;
        for (int i = 0; i < passiveUpgradesLevels.Length; i++)
        {
            if (passiveUpgradesLevels[i] > 0)
            {
                numb = i + 1;
            }
        }

        return  numb ;
    }

    /// <summary>
    /// Uses the same search as GetBillNumber. Levels 1, 2 and 3 give the amount times 1, 2 and 5.
    /// Any other level casts the amount to Int64 before multiplying by 5. Example: amount 10 at
    /// level 2 gives 20.
    /// </summary>
    public double GetCurrentBillSize()
    {
        int number = 23;

        for (int i = 0; i < 23; i++)
        {
            if (billUpgradesLevels[i] < 3 || billUpgradesLevels[i] == 3 && billUpgradesLevels[i+1] == 0 )
            {
                number = i;
                break;
            }
        }

        switch (billUpgradesLevels[number])
        {
            case 1:
                return UpgradesData.billUpgrades[number].amount;
            case 2:
                return UpgradesData.billUpgrades[number].amount * 2;
            case 3:
                return UpgradesData.billUpgrades[number].amount * 5;
            default:
                return (Int64) UpgradesData.billUpgrades[number].amount * 5;
        }
    }

    /// <summary>
    /// The bill case is shifted one level ahead of GetCurrentBillSize, giving the amount the next
    /// level would bring. Example: amount 10 at level 1 returns 20, which GetCurrentBillSize
    /// returns once the level reaches 2. Passive and safe amounts do not depend on level.
    /// </summary>
    public double GetUpgradeAmount(int number, UpgradeType type)
    {
        number = Mathf.Clamp(number, 0, 23);

        switch (type)
        {
            case UpgradeType.Passive:
                return UpgradesData.passiveUpgrades[number].amount;
            case UpgradeType.Safe:
                return UpgradesData.safeUpgrades[number].amount;
            case UpgradeType.Bill:
                switch (billUpgradesLevels[number])
                {
                    case 0:
                        return UpgradesData.billUpgrades[number].amount;
                    case 1:
                        return UpgradesData.billUpgrades[number].amount * 2;
                    case 2:
                        return UpgradesData.billUpgrades[number].amount * 5;
                    default:
                        return UpgradesData.billUpgrades[number].amount * 5;
                }
        }

        return 0;
    }

    /// <summary>
    /// The first index below level 3, or 24 when every upgrade has reached 3. CurrentBillUpgrade
    /// polls this every frame.
    /// </summary>
    public int GetCurrentBillUpgrade()
    {
        for (int i = 0; i < 24; i++)
        {
            if (billUpgradesLevels[i] < 3)
            {
                return i;
            }
        }

        return 24;
    }

    /// <summary>
    /// Splits a "type_number" key such as "passive_7" into the type and number 7. An empty key
    /// gives null, and an unknown type gives an empty string.
    /// </summary>
    public string GetLastUpgradeName()
    {
        if (lastBoughtUpgrade == string.Empty)
        {
            return null;
        }

        string[] param = lastBoughtUpgrade.Split(new[] { '_' });
        int      num   = int.Parse(param[1]);
        string   name  = string.Empty;
        switch (param[0])
        {
        case "bill":
            name = LocalizationManager.GetString(UpgradesData.billUpgrades[num].stringID);
            break;
        case "passive":
            name = LocalizationManager.GetString(UpgradesData.passiveUpgrades[num].stringID);
            break;
        case "safe":
            name = LocalizationManager.GetString(UpgradesData.safeUpgrades[num].stringID);
            break;
        }

        return name;
    }

    /// <summary>
    /// The icon key is the type prefix plus the number. An unknown type keeps the achievements
    /// icon.
    /// </summary>
    public Sprite GetSpriteOnMes()
    {
        if (lastBoughtUpgrade == string.Empty)
        {
            return null;
        }

        string[] param = lastBoughtUpgrade.Split(new[] { '_' });
        int      num   = int.Parse(param[1]);
        Sprite   spr   =  IconsProvider.Get("achievements_icon");
        switch (param[0])
        {
            case "bill":
            {
                spr = IconsProvider.Get("billUpgradeIcon" + num);
                break;
            }
            case "passive":
            {
                spr = IconsProvider.Get("passiveUpgradeIcon" + num);
                break;
            }
            case "safe":
            {
                spr = IconsProvider.Get("safeUpgradeIcon" + num);
                break;
            }
        }

        return spr;
    }

    /// <summary>
    /// Undoes one level of the last purchase and takes back the income it added. It does not refund
    /// money. Clearing the key makes a second call do nothing.
    /// </summary>
    public void DismissLastUpgrade()
    {
        if (string.IsNullOrEmpty(lastBoughtUpgrade))
        {
            return;
        }
        string[] param = lastBoughtUpgrade.Split(new[] { '_' });

        int num = int.Parse(param[1]);

        switch (param[0])
        {
        case "bill":
            BillUpgradesLevels[num].value--;
            GameController.UpdateHolder();
            GameController.UpdateBill();
            break;
        case "passive":
            _passiveIncome -= GetUpgradeAmount(num, UpgradeType.Passive);
            PassiveUpgradeLevels[num].value--;
            break;
        case "safe":
            // Capacity upgrades shrink the raw size, and the current bucket is cut down to the new
            // scaled cap. Other safe upgrades reduce raw income.
            if (UpgradesData.safeUpgrades[num].isCapacity)
            {
                _bucketSize -= GetUpgradeAmount(num, UpgradeType.Safe);
                if (currentBucket > bucketSize)
                {
                    currentBucket = bucketSize;
                }
            }
            else
            {
                _bucketIncome -= GetUpgradeAmount(num, UpgradeType.Safe);
            }
            SafeUpgradesLevels[num].value--;
            break;
        }
        lastBoughtUpgrade = string.Empty;
    }

    /// <summary>
    /// Adds a separate entry that ends one day ahead. Overlapping calls stack, so two entries give
    /// a factor of 4.
    /// </summary>
    public void DoubleRevenue()
    {
        double_revenue_end_time_list.Add(Utils.GetCurrentTime()+86400);
    }

    /// <summary>
    /// Keeps a single entry, extending it instead of stacking, so the ×20 factor never compounds.
    /// Example: an entry ending at T+30 becomes T+90 after a call with 60.
    /// </summary>
    public void TwentyRevenue( int sec )
    {
        mmm = false;
        if (twenty_revenue_end_time_list.Count == 0)
            twenty_revenue_end_time_list.Add(Utils.GetCurrentTime() + sec);
        else
            twenty_revenue_end_time_list[0] += sec;
    }


    /// <summary>
    /// Checks affordability against the balance plus packMoney, using the same price formulas as
    /// GetUpgradePrice, without changing any state. Example: money 100 and pack 50 can afford a
    /// cost of 140.
    /// </summary>
    public bool CheckUpgrade(int number, UpgradeType type, double packMoney)
    {
        number = Mathf.Clamp(number, 0, 23);

        double cost  = 0d;
        bool   state = false;
        var    m     = money + packMoney;

        switch (type)
        {
            case UpgradeType.Passive:
                cost = (UpgradesData.passiveUpgrades[number].price * Mathf.Pow(priceMultiplier, passiveUpgradesLevels[number]));
                if (cost <= m)
                    state = true;
                break;
            case UpgradeType.Safe:
                cost = (UpgradesData.safeUpgrades[number].price * Mathf.Pow(priceMultiplier, safeUpgradesLevels[number]));
                if (cost <= m)
                    state = true;
                break;
            case UpgradeType.Bill:
                cost = GetUpgradePrice(number, type);
                if (cost <= m)
                    state = true;
                break;
        }

        return state;
    }

    /// <summary>
    /// Applies a purchase: it checks the price, spends money, adds income, raises the level cell,
    /// advances the first-purchase step, records lastBoughtUpgrade and shows a message. It returns
    /// whether the purchase went through.
    /// </summary>
    public bool BuyUpgrade(int number, UpgradeType type)
    {
        number = Mathf.Clamp(number, 0, 23);

        double cost    = 0d;
        bool   success = false;
        switch (type)
        {
            case UpgradeType.Passive:
                cost = (UpgradesData.passiveUpgrades[number].price * Mathf.Pow(priceMultiplier, passiveUpgradesLevels[number]));
                // Passive numbers 4 and above go through whatever the balance.
                if (cost <= money || number >= 4)
                {
                    AnalyticsController.Instance.AgreGation(
                    "Business", GetUpgradeLevel(number, type) + 1, cost, number + 1
                    );
                    // Money is spent for numbers below 4, or when the level is still 0. Later
                    // levels of higher numbers add income without spending.
                    if (PassiveUpgradeLevels[number].value == 0 || number < 4)
                    {
                        this.SpendMoney(cost);
                        Debug.LogError("Spend1 Passive");
                    }
                    // Adds the base amount for each level, with no level scaling.
                    _passiveIncome += UpgradesData.passiveUpgrades[number].amount;

                    // Меняем уровень
                    PassiveUpgradeLevels[number].value++;
                    // Advances the first-purchase step below 6, outside the tutorial, while no
                    // step dialog is pending. From -1 any purchase advances. After that, only a
                    // first level does. This method sets CheckTrampDialog but never clears it.
                    if (FirstBay.Value < 6 && !TutorialPlayer.Playing.Value && !CheckTrampDialog)
                    {
                        if (FirstBay.Value < 0)
                        {
                            FirstBay.Value              += 1;
                            CheckTrampDialog = true;
                        }
                        else
                        if (FirstBay.Value >= 0 && PassiveUpgradeLevels[number].value == 1)
                        {
                            FirstBay.Value              += 1;
                            CheckTrampDialog = true;
                        }
                    }

                    AnalyticsController.Instance.UpdateCustomDimensions();
                    success = true;
                }

                break;
            case UpgradeType.Safe:
                cost = (UpgradesData.safeUpgrades[number].price * Mathf.Pow(priceMultiplier, safeUpgradesLevels[number]));

                // Safe numbers above 4 go through whatever the balance. Passive uses 4 and above,
                // so number 4 differs between the two.
                if (cost <= money || number > 4)
                {
                    AnalyticsController.Instance.AgreGation(
                    "Reputation", GetUpgradeLevel(number, type) + 1, cost, number + 1
                    );
                    // With no income yet, accrual restarts from now, so idle time before the first
                    // income upgrade fills nothing.
                    if (bucketIncome == 0)
                    {
                        savingStartTime = Utils.GetCurrentTime();
                    }

                    // Money is spent for numbers below 4, for a first level, or for upgrades that
                    // are not capacity. Later capacity levels of higher numbers are free.
                    if (number < 4 || SafeUpgradesLevels[number].value == 0 ||
                        !UpgradesData.safeUpgrades[number].isCapacity)
                    {
                        this.SpendMoney(cost);
                        Debug.LogError("Spend1 Safe");
                    }

                    if (UpgradesData.safeUpgrades[number].isCapacity)
                    {
                        _bucketSize += GetUpgradeAmount(number, UpgradeType.Safe);
                    }
                    else
                    {
                        _bucketIncome += GetUpgradeAmount(number, UpgradeType.Safe);
                    }

                    // Меняем уровень
                    SafeUpgradesLevels[number].value++;
                    if (FirstBay.Value < 6 && !TutorialPlayer.Playing.Value && !CheckTrampDialog)
                    {
                        if (FirstBay.Value < 0)
                        {
                            FirstBay.Value                        += 1;
                            CheckTrampDialog = true;
                        }
                        else
                        if (FirstBay.Value >= 0 && SafeUpgradesLevels[number].value == 1)
                        {
                            FirstBay.Value                        += 1;
                            CheckTrampDialog = true;
                        }
                    }


                    AnalyticsController.Instance.UpdateCustomDimensions();
                    success = true;
                }
                break;
            case UpgradeType.Bill:
                cost = GetUpgradePrice(number, type);
                // Bill upgrades always need the full balance and always spend.
                if (cost <= money)
                {
                    this.SpendMoney(cost);
                    AnalyticsController.Instance.AgreGation(
                        "Building", GetUpgradeLevel(number, type) + 1, cost, number + 1
                    );
                    Debug.LogError("Spend1 Bill");
                    // Меняем уровень
                    BillUpgradesLevels[number].value++;
                    // Any bill purchase advances the step, with no first-level check.
                    if (FirstBay.Value < 6 && !TutorialPlayer.Playing.Value && !CheckTrampDialog)
                    {
                        FirstBay.Value              += 1;
                        CheckTrampDialog = true;
                    }
                    AnalyticsController.Instance.UpdateCustomDimensions();
                    success = true;
                }

                break;
        }

        if (success)
        {
            switch (type)
            {
                case UpgradeType.Bill:
                    // Builds keys such as "bill_3", which GetLastUpgradeName, GetSpriteOnMes and
                    // DismissLastUpgrade later split on '_'.
                    lastBoughtUpgrade = "bill_";
                    break;
                case UpgradeType.Passive:
                    lastBoughtUpgrade = "passive_";
                    break;
                case UpgradeType.Safe:
                    lastBoughtUpgrade = "safe_";
                    break;
            }
            lastBoughtUpgrade += number;

            AudioController.PlayPurchaseSound();
            if (type == UpgradeType.Passive)
            {
                // Repeat levels of passive upgrades above index 4, with mmm off and a multiplier
                // below 2, get the win message with an icon. Everything else gets the standard
                // message.
                if (number > 4 && passiveUpgradesLevels[number] > 1 && !mmm && GameController.multiplier < 2)
                {
                    Message.ShowUpgradeWin(GetSpriteOnMes(), GetLastUpgradeName());
                }
                else
                    Message.ShowUpgrade(lastBoughtUpgrade, GetLastUpgradeName());
            }
            else if (type == UpgradeType.Safe)
            {
                if (number >= 4 && safeUpgradesLevels[number] > 1 && !mmm && GameController.multiplier < 2 && UpgradesData.safeUpgrades[number].isCapacity)
                {
                    Message.ShowUpgradeWin(GetSpriteOnMes(), GetLastUpgradeName());
                }
                else
                    Message.ShowUpgrade(lastBoughtUpgrade, GetLastUpgradeName());
            }
            else
            {
                Message.ShowUpgrade(lastBoughtUpgrade, GetLastUpgradeName());
            }
        }

        // Redraws even when the purchase failed.
        GameController.UpdateVisuals();
        return success;
    }

    /// <summary>
    /// Levels never go below 0, so true means every slot of that kind has at least one level.
    /// </summary>
    public bool AllBuyed(UpgradeType upgType)
    {
        var levels = billUpgradesLevels;

        switch (upgType)
        {
            case UpgradeType.Bill:
                levels = billUpgradesLevels;
                break;
            case UpgradeType.Passive:
                levels = passiveUpgradesLevels;
                break;
            case UpgradeType.Safe:
                levels = safeUpgradesLevels;
                break;
        }

        // Any zero level makes the product 0 and the result false. A null array leaves it at 1,
        // which returns true. The product is a double, so many levels can't overflow it to 0.
        double a = 1;
        if (levels != null)
            foreach (int l in levels)
                a *= l;
        return a > 0;
    }

    /// <summary>
    /// Runs forever, once a second, and creates ReactiveEndTime on entry, so that stays null until
    /// the coroutine starts. Entries strictly before now are removed, which lowers the boost
    /// multipliers.
    /// </summary>
    public IEnumerator DoubleRevenueListCheck()
    {
        ReactiveEndTime = Observable.EveryUpdate().Select(s => endTime).DistinctUntilChanged().ToReactiveProperty();
        while (true)
        {
            yield return new WaitForSeconds(1);
            double_revenue_end_time_list.RemoveAll(t => t < Utils.GetCurrentTime());
            ads_revenue_end_time_list.RemoveAll(t => t < Utils.GetCurrentTime());

            if (ads_revenue_end_time_list.Count != 0)
            {
                // Time left on the first ad entry. Example: 125 gives 2 minutes and 5 seconds,
                // shown as "2" plus the localized min text, a colon, then "5" plus the sec text.
                long counter = ads_revenue_end_time_list[0] - Utils.GetCurrentTime();
                int  cel     = (int) counter / 60;
                endTime = string.Format( "{0:00}:{1:00}", 
                                         Mathf.Floor( counter / 60 ) + LocalizationManager.GetString( "min" ), 
                                         ( counter - cel * 60)   + LocalizationManager.GetString( "sec" )
                                       ) ;
                // With fewer than RevenuErningMinutes whole minutes left, currently 5, the flag is
                // raised. StartDoubleEarning clears it.
                if (cel < RevenuErningMinutes)
                {
                    CheckDoubleErning = true;
                }
            }
            else
            {
                // An empty ad list ends the boost, which lets StartDoubleEarning start a new one.
                doubleEarning = false;
            }
        }
    }

    /// <summary>
    /// Every half second, removes expired ×20 entries, which drops passiveIncome back once the
    /// boost ends.
    /// </summary>
    public IEnumerator TwentyRevenueListCheck()
    {
        bool red_blinker = false;
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            twenty_revenue_end_time_list.RemoveAll(t => t < Utils.GetCurrentTime());
            if (twenty_revenue_end_time_list.Count > 0)
            {
                long max_t = 0;
                foreach (long t in twenty_revenue_end_time_list)
                {
                    if (t > max_t)
                        max_t = t;
                }
                // Seconds left until the latest entry ends. At 10 or fewer the flag flips each
                // half second, and above that it stays false.
                long counter = max_t - Utils.GetCurrentTime();
                if (counter <= 10)
                {
                    red_blinker = !red_blinker;
                }
                else
                {
                    red_blinker = false;
                }
            }
            
        }
    }

    /// <summary>
    /// Builds one cell per level and binds it to write back into its array slot. Cells are
    /// appended, so list indexes match array indexes only when the lists start empty, as LoadStats
    /// leaves them.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < passiveUpgradesLevels.Length; i++)
        {
            PassiveUpgradeLevels.Add(new Cell<int>(passiveUpgradesLevels[i]));
            // Each bind needs its own copy of the index, because the for variable is shared across
            // iterations.
            var ti = i;
            PassiveUpgradeLevels[i].Bind(level => { passiveUpgradesLevels[ti] = level; });
        }

        for (int i = 0; i < safeUpgradesLevels.Length; i++)
        {
            SafeUpgradesLevels.Add(new Cell<int>(safeUpgradesLevels[i]));
            var ti = i;
            SafeUpgradesLevels[i].Bind(level => { safeUpgradesLevels[ti] = level; });
        }

        for (int i = 0; i < billUpgradesLevels.Length; i++)
        {
            BillUpgradesLevels.Add(new Cell<int>(billUpgradesLevels[i]));
            var ti = i;
            BillUpgradesLevels[i].Bind(level => { billUpgradesLevels[ti] = level; });
        }
    }
}
