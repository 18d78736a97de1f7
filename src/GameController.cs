/*
 * Runs the main swipe-for-money scene. Touch input grabs the current bill, and dragging it upward
 * past a set distance sends it away. Each send pays the bill's value times a combo multiplier.
 * Every frame, Update adds passive income and spawns falling drops at a rate tied to recent
 * income. Initialize must run first: it builds the bill and holder, loads the city and starts the
 * looping coroutines for network polling, discounts, achievements, city speed and autosave. Most
 * persistent state lives in the injected GlobalStat. The fields multiplier, currentCombo and
 * lastSwipeTime are shared by SendMoney, AddBillMoney, SetCitySpeed and GoldBillMMM. Pausing or
 * quitting schedules local notifications and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using UniRx;


public class GameController : SceneController
{
	/// <summary>
	/// Positions and distances used by the bill animations and by the drop and income timers. The
	/// three fields without readonly are static and are changed by Initialize for the Tramp type,
	/// so the change holds for the rest of the run. Another Initialize call would scale
	/// moneyBillDistance again.
	/// </summary>
	private static class Constants
	{
		/// <summary>
		/// Local resting position of the bill under the finger. ReleaseMoneyCoroutine returns the
		/// bill here, and every new bill instance starts here.
		/// </summary>
		public static Vector3 defaultBillPosition = new Vector3(0.0f, -1.3f, 5.0f);

		/// <summary>
		/// Local target that a sent bill flies toward in SendMoneyCoroutine, shifted by one unit
		/// left or right on a sideways swipe.
		/// </summary>
		public static Vector3 finalBillPosition = new Vector3(0.0f, 7.0f, 2.0f);

		/// <summary>
		/// Upward drag, in world units from the grip point, that triggers SendMoney. It is 0.8, or
		/// 0.8 × 0.8 = 0.64 after Initialize for Tramp.
		/// </summary>
		public static float moneyBillDistance = 0.8f;

		/// <summary>
		/// While multiplier is above 1, a send less than 0.33 s after the previous one keeps the
		/// combo going. SetCitySpeed also drops multiplier back to 1 after this much idle time,
		/// unless multiplier is 20.
		/// </summary>
		public static readonly float makecomboSwipeTime = 0.33f;

		/// <summary>
		/// At multiplier 1, a send less than 0.5 s after the previous one increments currentCombo;
		/// a slower send resets it.
		/// </summary>
		public static readonly float staycomboSwipeTime = 0.5f;
		
		public static readonly int multipliedClick = 100;

		/// <summary>
		/// Length of Update's window for turning intervalIncome and intervalSwipes into per-second
		/// rates.
		/// </summary>
		public static readonly float timedUpdateInterval = 1.0f;

		/// <summary>
		/// Update pays passive income in steps of this many seconds. Each step pays passiveIncome ×
		/// 0.5.
		/// </summary>
		public static readonly float passiveIncomeInterval = 0.5f;

		public static readonly float achieveUpdateInterval = 5.0f;

		public static readonly Vector3 cityPosition = new Vector3(0.0f, 2.5f, 9.0f);
	}
	public GameObject InappBayFx;
	public Text DiscountText;
	public GameObject DiscountObject;
	
	/// <summary>
	/// Reassigned to a random int every 0.2 s by the Interval subscription set up in Initialize.
	/// </summary>
	[NonSerialized]
	public static Cell<long> secondTaktGenerator = new Cell<long>();

	public bool initComplited;
	/// <summary>
	/// Cached reachability, refreshed every 5 s by InternetCor through isNetwork. CheckInternetMain
	/// reads this cache, not the live state.
	/// </summary>
	public bool CheckInternetStat;
	/// <summary>
	/// Reactive copy of CheckInternetStat, written in the same branches of isNetwork.
	/// </summary>
	public ReactiveProperty<bool> checkForPrise = new ReactiveProperty<bool>(false);

	/// <summary>
	/// Routes a message to the Unity log level matching its type. It prints nothing until
	/// GlobalStat.LogEnabled is set, which Initialize does.
	/// </summary>
	public void Logger(string str, CastomLogType type = CastomLogType.Normal)
	{
		if (!GlobalStat.LogEnabled)
			return;

		switch (type)
		{
			case CastomLogType.Normal:
				Debug.Log(str);
				break;
			case CastomLogType.Warning:
				Debug.LogWarning(str);
				break;
			case CastomLogType.Error:
				Debug.LogError(str);
				break;
			default:
				Debug.LogError("Uncorrect Type Error, please select correct type");
				break;
		}


	}

	/// <summary>
	/// Answers from the cached flag, so the result can be up to about 5 s stale. When the flag is
	/// false it also shows the localized no-internet message before returning.
	/// </summary>
	public bool CheckInternetMain()
	{
		if (CheckInternetStat)
		{
			Debug.LogError("Internet Connected");
			return true;
		}

		Debug.LogError("InternetDisconected");
		Message.Show(LocalizationManager.GetString("message_check_internet"));

		return false;
	}

	/// <summary>
	/// Polls reachability every 5 s for as long as the coroutine's host object stays active.
	/// </summary>
	private IEnumerator InternetCor()
	{
		while (true)
		{
			isNetwork();
			yield return new WaitForSeconds(5f);
		}
		
	}

	/// <summary>
	/// Autosaves every 60 s but skips the save while the tutorial is playing. Initialize starts
	/// this loop 60 s after setup, so the first save happens about a minute in.
	/// </summary>
	private IEnumerator SavingGame()
	{
		while (true)
		{
			if (!TutorialPlayer.Playing.Value)
				GlobalStat.SaveStats();
			yield return new WaitForSeconds(60);
		}
	}
	
	/// <summary>
	/// The first branch handles NotReachable and the second handles the two reachable values.
	/// Together they cover every NetworkReachability value, so exactly one branch runs.
	/// </summary>
	public void isNetwork()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("RunNotNetwork");
			CheckInternetStat = false;
			checkForPrise.Value = false;
		}
		
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
		    Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
		{
			CheckInternetStat = true;
			checkForPrise.Value = true;
		}
	}
	/// <summary>
	/// Click income per second over the last timed window. Update recomputes it and uses it to size
	/// the drop spawn rate.
	/// </summary>
	public ReactiveProperty<double> calculatedIncome = new DoubleReactiveProperty();

	/// <summary>
	/// Overwritten by UpdateBill with the first sprite found in the current bill's folder.
	/// </summary>
	public Sprite billDefault;

	public Sprite billGripped;

	public GameObject billSample;

	public GameObject goldBillSample;

	/// <summary>
	/// UpdateHolder swaps its sprite, and UpdateBill sets its local position from
	/// trampHolderOffsets.
	/// </summary>
	public SpriteRenderer holder;

	public MoneyCounter moneyCounter;

	public MoneyPack packSprite;

	/// <summary>
	/// Parent for spawned drops, and the fallback parent for bills when UseMoneyParent is off.
	/// </summary>
	public Transform content;

	public Transform moneyParent;

	[Inject("topBack")]
	public Image topBack;

	public bool tutorial;

	public bool analytics;

	public Transform mmm_countdown_5s;

	public Transform mmm_countdown_60s;

	public GameObject popTextSample;

	public static string deviceName;

	public static string countryName;

	public long MoneyDecCut;

	[Inject]
	public WindowManager WindowManager;

	public Material pinchMaterial;

	public Material defaultMaterial;

	/// <summary>
	/// Recomputed every frame in Update, ranging from 0 to 15: up to 10 from click income and up to
	/// 5 from passive income.
	/// </summary>
	private int maxMoneyDrops;

	private SpriteRenderer city;

	/// <summary>
	/// UpdateBill refreshes the sprites of these two drop templates to match the current bill.
	/// </summary>
	public GameObject dropSample0;

	public GameObject dropSample1;

	public GameObject mmmDrop0;

	public GameObject mmmDrop1;

	public GameObject goldDrop;

	public GameObject diamondDrop;

	public GameObject smult_x2;

	public GameObject smult_x3;

	public GameObject smult_x5;

	public GameObject smult_x20;

	public GameObject mult_X2;

	public GameObject mult_X3;

	public GameObject mult_X5;

	public GameObject mult_MMM;

	/// <summary>
	/// Number of live drops. SpawnMoneyDrop increments it and DestroyMoneyDrop decrements it.
	/// Update compares it against maxMoneyDrops × multiplier to cap spawning.
	/// </summary>
	private int dropsCount;

	private float lastDropSpawned;

	[HideInInspector]
	public float lastSwipeTime;

	[HideInInspector]
	public int currentCombo;

	private int multipliedClickCounter;

	/// <summary>
	/// Set in this class only to 1, 2, 3, 5 or 20, where 20 lasts for the duration of a GoldBillMMM
	/// run. SetCitySpeed and ShowMultiplierText react only to these values.
	/// </summary>
	public int multiplier = 1;

	/// <summary>
	/// The bill currently under the finger. SendMoney hands it to the fly-away coroutine and
	/// replaces it with a fresh instance.
	/// </summary>
	private GameObject billInstance;

	/// <summary>
	/// Sends counted within the current timed window. Update turns the count into swipeRate and
	/// resets it.
	/// </summary>
	private int intervalSwipes;

	private float swipeRate;

	private float achieveUpdateTime;

	private double timedUpdateTime;

	/// <summary>
	/// Click money added during the current timed window. Update divides it into calculatedIncome
	/// and then clears it.
	/// </summary>
	private double intervalIncome;

	private float passiveIncomeTime;

	private float lastUpdateTime;

	/// <summary>
	/// True from StartGrip until the bill is sent or released. Drag and end events are ignored
	/// while it is false.
	/// </summary>
	private bool grip;

	/// <summary>
	/// Set when the gold bill replaces the normal one. The next send consumes it in AddBillMoney.
	/// </summary>
	private bool gold_bill;

	/// <summary>
	/// Blocks another gold bill. It is set when one is consumed and cleared 30 s after a
	/// GoldBillMMM run finishes.
	/// </summary>
	private bool goldbill_cooldown;

	/// <summary>
	/// World point where the grip began. Drag deltas are measured from it.
	/// </summary>
	private Vector2 gripWorldPosition;

	private Camera mainCamera;

	[Inject]
	private TableButtons tableB;

	public UIHidder BoottomUIHider;

	public UIHidder TopUIHider;

	public Transform Bucket;

	/// <summary>
	/// Initialize backdates last_tap_time by this amount.
	/// </summary>
	public float tapTimeout;

	private float last_tap_time;

	/// <summary>
	/// Seconds between drops at multiplier 1. For example, maxMoneyDrops = 6 gives 1.2 / 6 = 0.2 s,
	/// and Update divides that by up to 5. When maxMoneyDrops is 0 the float division gives
	/// infinity, and the dropsCount &lt; 0 test in Update fails as well, so nothing spawns.
	/// </summary>
	private float dropSpawnTime
	{
		get
		{
			return 1.2f / maxMoneyDrops;
		}
	}

	public ParticleSystem goldCash;

	public CityNode cityNode;

	[Inject]
	public TutorialPlayer TutorialPlayer;

	[Inject, NonSerialized]
	public GlobalStat GlobalStat;

	/// <summary>
	/// Initialize replaces this table with the same entries plus DiscountType.None mapped to 0.
	/// </summary>
	public Dictionary<DiscountType, int> PurchaseDict = new Dictionary<DiscountType, int>
		{
			{DiscountType.LotsOfMoney, 4},
			{DiscountType.CutAmelon, 6},
			{DiscountType.CutAmelon_NonPayer, 6},
			{DiscountType.Lottery, 5},
			{DiscountType.Lottery_NonPayer, 5},
			{DiscountType.Blessing, 2},
			{DiscountType.Hillary,3}
		};

	/// <summary>
	/// Published discount slot, set by setDiscountParametrs and reset to 0 by ClearItems.
	/// </summary>
	public ReactiveProperty<int> Position = new ReactiveProperty<int>(0);

	public ReactiveProperty<string> DiscountName = new ReactiveProperty<string>();

	public ReactiveProperty<bool> DiscountActive = new ReactiveProperty<bool>(false);

	[Inject, NonSerialized]
	public DiscountScript DiscountScript;

	[Inject]
	public TutorchikPanel TutorchikPanel;

	[Inject]
	public AnalyticsController AnalyticsController;

	[Inject]
	public GuiController GuiController;

	[Inject]
	public Message Message;

	[Inject]
	private OligarchParameters OligarchParameters;

	/// <summary>
	/// Seconds of non-tutorial time since the rewarded-video window was last offered. Update offers
	/// it once this passes 600, so the starting value of 540 allows the first offer after about 60
	/// s of play.
	/// </summary>
	public float delayShowWindow = 540f;

	/// <summary>
	/// Countdown to the next video-window check. Update resets it to 5 each time it goes below
	/// zero.
	/// </summary>
	private float checkDelay;

	/// <summary>
	/// Length in seconds of the MMM run that SendMoney starts while GlobalStat.mmm is set.
	/// </summary>
	public int MMMTime = 60;

	/// <summary>
	/// The current bill name split on '_'. Elements 1 and 0 are joined as "[1]-[0]" to look up the
	/// offset and UV tables. StartGrip reads element 1, so UpdateBill must have run once, as
	/// Initialize does, before any grip.
	/// </summary>
	private string[] currentBillName = new[] { string.Empty };

	/// <summary>
	/// Holder x position keyed by the "[1]-[0]" form of the bill name. UpdateBill uses it for every
	/// oligarch type. A bill whose key is missing makes the dictionary indexer throw
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<string, float> trampHolderOffsets = new Dictionary<string, float>
	{
		{ "dollar_1_crumbled", -2.5763f },
		{ "dollar_2_crumbled", -2.5763f },
		{ "dollar_5_crumbled", -2.5763f },
		{ "1-61", -2.4f },
		{ "10-61", -2.4f },
		{ "100-61", -2.32222f },
		{ "25-61", -2.38444f },
		{ "3-61", -2.38444f },
		{ "5-61", -2.32222f },
		{ "100-93", -2.51926f },
		{ "1000-93", -2.42593f },
		{ "10000-93", -2.43111f },
		{ "200-93", -2.37407f },
		{ "500-93", -2.49333f },
		{ "5000-93", -2.41037f },
		{ "50000-93", -2.45185f },
		{ "10-97", -2.45185f },
		{ "100-97", -2.47778f },
		{ "1000-97", -2.5763f },
		{ "5-97", -2.41037f },
		{ "50-97", -2.45185f },
		{ "500-97", -2.38444f },
		{ "5000-97", -2.5763f },
		{ "1-Dollar", -2.5763f },
		{ "10-Dollar", -2.5763f },
		{ "100-Dollar", -2.5763f },
		{ "2-Dollar", -2.5763f },
		{ "20-Dollar", -2.5763f },
		{ "5-Dollar", -2.5763f },
		{ "50-Dollar", -2.5763f },
		{ "10-Euro", -2.5763f },
		{ "100-Euro", -2.42593f },
		{ "20-Euro", -2.41037f },
		{ "200-Euro", -2.42074f },
		{ "5-Euro", -2.5763f },
		{ "50-Euro", -2.42593f },
		{ "500-Euro", -2.42074f },
		{ "dollar_1", -2.5763f },
		{ "dollar_10", -2.5763f },
		{ "dollar_100", -2.5763f },
		{ "dollar_1000", -2.49852f },
		{ "dollar_10000", -2.48296f },
		{ "dollar_100000", -2.47259f },
		{ "dollar_10000_2", -2.49333f },
		{ "dollar_1000_2", -2.48296f },
		{ "dollar_10_2", -2.47778f },
		{ "dollar_1_2", -2.49333f },
		{ "dollar_2", -2.5763f },
		{ "dollar_20", -2.5763f },
		{ "dollar_2_2", -2.47778f },
		{ "dollar_3", -2.47778f },
		{ "dollar_5", -2.5763f },
		{ "dollar_50", -2.5763f },
		{ "dollar_500", -2.45704f },
		{ "dollar_5000", -2.45185f },
		{ "dollar_5000_2", -2.5037f },
		{ "dollar_500_2", -2.45704f },
		{ "euro_10", -2.5763f },
		{ "euro_100", -2.5763f },
		{ "euro_20", -2.5763f },
		{ "euro_200", -2.5763f },
		{ "euro_5", -2.5763f },
		{ "euro_50", -2.5763f },
		{ "euro_500", -2.5763f },
		{ "pound_10", -2.5763f },
		{ "pound_20", -2.5763f },
		{ "pound_5", -2.5763f },
		{ "pound_50", -2.5763f }
	};

	/// <summary>
	/// Pack x offset keyed by the holder name that UpdateHolder builds, used only for Tramp. The
	/// pack sits 0.35 to the left of the value; for example, "3_100" gives 1.48 − 0.35 = 1.13.
	/// </summary>
	private Dictionary<string, float> trampMoneyOffsets = new Dictionary<string, float>
	{
		{ "1_1", 1.55f },
		{ "1_2", 1.55f },
		{ "1_5", 1.55f },
		{ "0_99.9kbb", 1.6f },
		{ "0_199kbb", 1.6f },
		{ "0_499kbb", 1.6f },
		{ "2_10", 1.55f },
		{ "2_20", 1.39f },
		{ "2_50", 1.39f },
		{ "3_100", 1.48f },
		{ "3_200", 1.48f },
		{ "3_500", 1.48f },
		{ "4_1k", 1.5f },
		{ "4_2k", 1.61f },
		{ "4_5k", 1.61f },
		{ "5_10k", 1.61f },
		{ "5_20k", 1.61f },
		{ "5_50k", 1.61f },
		{ "6_100k", 1.62f },
		{ "6_200k", 1.62f },
		{ "6_500k", 1.62f },
		{ "7_1m", 1.41f },
		{ "7_2m", 1.41f },
		{ "7_5m", 1.48f },
		{ "8_10m", 1.48f },
		{ "8_20m", 1.46f },
		{ "8_50m", 1.46f },
		{ "9_100m", 1.41f },
		{ "9_200m", 1.41f },
		{ "9_500m", 1.41f },
		{ "10_1b", 1.44f },
		{ "10_2b", 1.44f },
		{ "10_5b", 1.65f },
		{ "11_10b", 1.65f },
		{ "11_20b", 1.65f },
		{ "11_50b", 1.65f },
		{ "12_100b", 1.66f },
		{ "12_200b", 1.66f },
		{ "12_500b", 1.66f },
		{ "13_1kb", 1.63f },
		{ "13_2kb", 1.63f },
		{ "13_5kb", 1.66f },
		{ "14_10kb", 1.63f },
		{ "14_20kb", 1.63f },
		{ "14_50kb", 1.63f },
		{ "15_100kb", 1.67f },
		{ "15_200kb", 1.67f },
		{ "15_500kb", 1.6f },
		{ "16_1mb", 1.63f },
		{ "16_2mb", 1.66f },
		{ "16_5mb", 1.63f },
		{ "17_10mb", 1.63f },
		{ "17_20mb", 1.63f },
		{ "17_50mb", 1.63f },
		{ "18_100mb", 1.68f },
		{ "18_200mb", 1.68f },
		{ "18_500mb", 1.68f },
		{ "19_1.99kbb", 1.64f },
		{ "19_1bb", 1.61f },
		{ "19_2bb", 1.61f },
		{ "19_4.99kbb", 1.61f },
		{ "19_5bb", 1.61f },
		{ "19_9.99kbb", 1.61f },
		{ "19_10bb", 1.61f },
		{ "19_19.9kbb", 1.6f },
		{ "19_20bb", 1.64f },
		{ "19_49.9kbb", 1.6f },
		{ "19_50bb", 1.61f },
		{ "19_100bb", 1.65f },
		{ "19_200bb", 1.55f },
		{ "19_500bb", 1.61f },
		{ "19_1000bb", 1.63f },
	};

	/// <summary>
	/// Value fed to the bill material's "UvSize" float on each grip, keyed like trampHolderOffsets.
	/// Every bill that can be gripped needs an entry here, or StartGrip throws on lookup.
	/// </summary>
	private Dictionary<string, float> uvSizesx = new Dictionary<string, float>
	{
		{ "1-61", 0.283307f },
		{ "10-61", 0.283307f },
		{ "100-61", 0.294686f },
		{ "25-61", 0.285024f },
		{ "3-61", 0.285024f },
		{ "5-61", 0.294686f },
		{ "100-93", 0.26409f },
		{ "1000-93", 0.279294f },
		{ "10000-93", 0.278491f },
		{ "200-93", 0.286634f },
		{ "500-93", 0.268116f },
		{ "5000-93", 0.282051f },
		{ "50000-93", 0.275281f },
		{ "10-97", 0.275641f },
		{ "100-97", 0.271268f },
		{ "1000-97", 0.243676f },

		{ "5-97", 0.28135f },
		{ "50-97", 0.275281f },
		{ "500-97", 0.285714f },
		{ "5000-97", 0.243676f },

		{ "1-Dollar", 0.243676f },
		{ "10-Dollar", 0.243676f },
		{ "100-Dollar", 0.243676f },
		{ "2-Dollar", 0.243676f },
		{ "20-Dollar", 0.243676f },
		{ "5-Dollar", 0.243676f },
		{ "50-Dollar", 0.243676f },

		{ "10-Euro", 0.243676f },
		{ "100-Euro", 0.278939f },
		{ "20-Euro", 0.282051f },
		{ "200-Euro", 0.280096f },
		{ "5-Euro", 0.243676f },
		{ "50-Euro", 0.279647f },
		{ "500-Euro", 0.280096f },

		{ "dollar_1", 0.243676f },
		{ "dollar_10", 0.243676f },
		{ "dollar_100", 0.243676f },
		{ "dollar_1000", 0.268429f },
		{ "dollar_10000", 0.270465f },
		{ "dollar_100000", 0.272071f },

		{ "dollar_10000_2", 0.268489f },
		{ "dollar_1000_2", 0.270465f },
		{ "dollar_10_2", 0.271268f },
		{ "dollar_1_2", 0.269231f },

		{ "dollar_2", 0.243676f },
		{ "dollar_20", 0.243676f },
		{ "dollar_2_2", 0.271268f },
		{ "dollar_3", 0.271268f },
		{ "dollar_5", 0.243676f },
		{ "dollar_50", 0.243676f },
		{ "dollar_500", 0.27484f },
		{ "dollar_5000", 0.27492f },
		{ "dollar_5000_2", 0.267255f },
		{ "dollar_500_2", 0.27484f },

		{ "euro_10", 0.243676f }, 
		{ "euro_100", 0.243676f }, 
		{ "euro_20", 0.243676f }, 
		{ "euro_200", 0.243676f }, 
		{ "euro_5", 0.243676f }, 
		{ "euro_50", 0.243676f }, 
		{ "euro_500", 0.243676f }, 

		{ "pound_10", 0.243676f }, 
		{ "pound_20", 0.243676f }, 
		{ "pound_5", 0.243676f }, 
		{ "pound_50", 0.243676f }
	};

	[Inject]
	public AudioController AudioController;

	/// <summary>
	/// One-time scene setup. Each coroutine it starts loops forever on this component, so calling
	/// it twice would run every loop twice.
	/// </summary>
	public void Initialize()
	{
		// Refreshes secondTaktGenerator with a random int on a 0.2 s timer.
		Observable.Interval(TimeSpan.FromSeconds(0.2)).Subscribe((l => { secondTaktGenerator.value = UnityEngine.Random.Range(int.MinValue, int.MaxValue); }));

		StartCoroutine(InternetCor());

		// Backdates the last tap time so that a timeout measured from it has already elapsed at
		// startup.
		last_tap_time = Utils.GetCurrentTime() - tapTimeout;

		InputManager.instance.inputEvent.Add(InputHandler);
		// Tramp gets a shorter send distance and shifts both the rest and target positions to x =
		// −1.3. These are static values shared by every later bill.
		if (OligarchParameters.OligarchType == OligarchType.Tramp)
		{
			Constants.moneyBillDistance *= 0.8f;
			Constants.finalBillPosition.x = Constants.defaultBillPosition.x = -1.3f;
		}

		// Keeps the player loop, and with it passive income and the timers, running while the app
		// is unfocused.
		Application.runInBackground = true;

		mainCamera = Camera.main;
		// Creates a provisional bill; UpdateBill a few lines below destroys it and creates the
		// real one.
		billInstance = UnityEngine.Object.Instantiate(billSample);

		// Bills sit under the pack's parent when UseMoneyParent is set, otherwise under content.
		// If that parent is null, the bill stays at the scene root.
		Transform packParent = OligarchParameters.UseMoneyParent ? packSprite.transform.parent : content;
		if (packParent)
		{
			billInstance.transform.parent = packParent;
			billInstance.transform.localScale = Vector3.one;
		}

		billInstance.transform.localPosition = Constants.defaultBillPosition;
		// UpdateHolder runs before UpdateBill because UpdateBill then positions the holder from
		// the bill name.
		UpdateHolder();
		UpdateBill();

		LoadCity();

		GlobalStat.lastAdShown = Time.time;
		GlobalStat.LogEnabled = true;

		
		
		// Removes notifications scheduled at the last pause or quit, since the player is back.
		CancelNotification();

		// Stores "Root: Yes" or "Root: No" from the file-presence check.
		GlobalStat.CheatsStatus = CheckJailBroken();
		StartCoroutine(GlobalStat.DoubleRevenueListCheck());
		StartCoroutine(GlobalStat.TwentyRevenueListCheck());
		StartCoroutine(AchievementReporter());

		// On the first run with the tutorial enabled, progress is wiped before the tutorial
		// starts.
		if (tutorial)
		{
            if (GlobalStat.tutor_played == 0)
            {
                GlobalStat.ClearProgress();
                TutorialPlayer.StartTutor();
            }
		}

		else
		{
			TutorchikPanel.Hand.gameObject.SetActive(false);
		}

		GlobalStat.showRateApp = true;

		// This is always true because it was just assigned above. From the sixth launch on,
		// outside the tutorial (started just above), every launch tries the rate screen.
		if (GlobalStat.showRateApp)
		{
			if (++GlobalStat.launches >= 6 && !TutorialPlayer.Playing.Value)
			{
				Debug.LogError("Ya pitalsa otkrit RateUp");
				OpenRateScreen();
			}
		}

		// Starts the 0.2 s loop that decays multiplier and sets music and city speed.
		StartCoroutine(SetCitySpeed());
		BoottomUIHider.StartMultiplierWatcher();
		TopUIHider.StartMenuWatcher();



		// A start time more than 1000 days old, including an unset DateTime, is moved to now and
		// then backdated by DiscountDisable. No discount shows, and the next one begins about 48 h
		// later, when the 51 h check in DiscountCoro fires.
		if ((DateTime.Now - GlobalStat.TimeStartDiscount).TotalDays > 1000)
		{
			GlobalStat.TimeStartDiscount = DateTime.Now;
			DiscountDisable();
		}

		PurchaseDict = new Dictionary<DiscountType, int>
		{
			{DiscountType.LotsOfMoney, 4},
			{DiscountType.CutAmelon, 6},
			{DiscountType.CutAmelon_NonPayer, 6},
			{DiscountType.Lottery, 5},
			{DiscountType.Lottery_NonPayer, 5},
			{DiscountType.Blessing, 2},
			{DiscountType.Hillary,3},
			{DiscountType.None,0}
		};


		AnalyticsController.CheckLoad = true;
		AnalyticsController.GameLoadComplete();
		Debug.Log("Loading complited");
		StartCoroutine(DiscountCoro());

		initComplited = true;
		// The autosave loop starts 60 s after setup, not immediately.
		Observable.Timer(TimeSpan.FromSeconds(60)).Subscribe(t =>
		{
			StartCoroutine(SavingGame());
		});
	}
	
	/// <summary>
	/// Reports whether any of the listed jailbreak-related paths exists on disk. The loop checks
	/// every path without stopping early, and the result is a string rather than a bool.
	/// </summary>
	public string CheckJailBroken()
	{
		string[] paths = {
			"/Applications/Cydia.app",
			"/private/var/lib/cydia",
			"/private/var/tmp/cydia.log",
			"/System/Library/LaunchDaemons/com.saurik.Cydia.Startup.plist",
			"/usr/libexec/sftp-server",
			"/usr/bin/sshd",
			"/usr/sbin/sshd",
			"/Applications/FakeCarrier.app",
			"/Applications/SBSettings.app",
			"/Applications/WinterBoard.app",
		};
		string isItRoot = "No";
		for (int i = 0; i < paths.Length; ++i)
		{
			if (File.Exists(paths[i])) 
				isItRoot = "Yes";
		}
		isItRoot = "Root: " + isItRoot;
		return isItRoot;
	}
	
	

	/// <summary>
	/// Runs every 0.1 s (every frame while the tutorial plays, doing nothing) and drives a cycle
	/// anchored at TimeStartDiscount. A discount is active from 0 to 3 h after the start; past 51
	/// h, a new cycle starts from now. That gives a 3 h window followed by a 48 h gap. A negative
	/// difference, such as after the clock moves back, counts as inactive.
	/// </summary>
	public IEnumerator DiscountCoro()
	{
		while (true)
		{
			if (TutorialPlayer.Playing.Value)
			{
				yield return 0;
				continue;
			}
			var diff = DateTime.Now - GlobalStat.TimeStartDiscount; 
			if (diff.TotalSeconds < 0 || diff.TotalHours > 3)
			{
				// Only the UI-facing type is cleared. GlobalStat.CurrentDiscount keeps its value,
				// so the rotation below can advance from it.
				DiscountScript.IsActive.Value = false;
				DiscountScript.CurrentDiscountType.Value = DiscountType.None;
			}
			else
			{
				DiscountScript.IsActive.Value = true;
				// Remaining time. For example, 1 h 20 min into the window shows 1 h 40 min.
				DiscountScript.TimeText.Value = TimeSpan.FromHours(3) - diff;
				// A type is chosen only on the first active tick of a cycle. Later ticks find
				// CurrentDiscount already set and keep it.
				if (GlobalStat.CurrentDiscount.Equals(DiscountType.None))
				{
					if (GlobalStat.inappPurchased)
					{
						// Random.Range with int bounds excludes the maximum, so this casts 4, 5,
						// 6, 7 or 8 to DiscountType.
						GlobalStat.CurrentDiscount = (DiscountType) UnityEngine.Random.Range(4, 9);
						TutorialPlayer.startShowADSTramp(LocalizationManager.GetString("DiscountTram2"));

					}
					else
					{
						GlobalStat.CurrentDiscount = DiscountType.CutAmelon_NonPayer;
						TutorialPlayer.startShowADSTramp(LocalizationManager.GetString("DiscountTram1"));
					}
					DiscountScript.CurrentDiscountType.Value = GlobalStat.CurrentDiscount;
				}
			}
				

			// On the tick that crosses 51 h, the branch above has already marked the discount
			// inactive. This block then restarts the cycle, so the next tick sees a difference
			// near zero and reactivates the discount with the type chosen here.
			if (diff.TotalHours > 51)
			{
				GlobalStat.TimeStartDiscount = DateTime.Now;
				if(GlobalStat.inappPurchased)
				{
					TutorialPlayer.startShowADSTramp(LocalizationManager.GetString("DiscountTram2"));
					GlobalStat.CurrentDiscount = (DiscountType)UnityEngine.Random.Range(4, 9);
				}
				else
				{
					TutorialPlayer.startShowADSTramp(LocalizationManager.GetString("DiscountTram1"));
					// Players without a purchase step from None to CutAmelon_NonPayer to
					// Lottery_NonPayer, then stay on Lottery_NonPayer. A stored payer type is
					// replaced by a random value from 4 to 8.
					switch (GlobalStat.CurrentDiscount)
					{
						case DiscountType.None:
							GlobalStat.CurrentDiscount = DiscountType.CutAmelon_NonPayer;
							break;
						case DiscountType.CutAmelon_NonPayer:
							GlobalStat.CurrentDiscount = DiscountType.Lottery_NonPayer;
							break;
						case DiscountType.Lottery_NonPayer:
							GlobalStat.CurrentDiscount = DiscountType.Lottery_NonPayer;
							break;
						case DiscountType.LotsOfMoney:
						case DiscountType.CutAmelon:
						case DiscountType.Lottery:
						case DiscountType.Blessing:
						case DiscountType.Hillary:
							GlobalStat.CurrentDiscount = (DiscountType) UnityEngine.Random.Range(4, 9);
							break;
						default:
							break;
					}
				}

				DiscountScript.CurrentDiscountType.Value = GlobalStat.CurrentDiscount;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Backdates the start just past 3 h so the next DiscountCoro tick sees the discount as
	/// expired. The 51 h restart then follows about 48 h later.
	/// </summary>
	public void DiscountDisable()
	{
		GlobalStat.TimeStartDiscount = DateTime.Now.Subtract(TimeSpan.FromHours(3.0001f));
	}
	
	/// <summary>
	/// Publishes a discount to the reactive fields, mirrors it into GlobalStat and shows the
	/// localized tramp message for LicalizationID.
	/// </summary>
	private void setDiscountParametrs(Discount disc,string nameInApp,int position,string LicalizationID)
	{
		DiscountName.Value = nameInApp;
		Position.Value = position;
		DiscountActive.Value = true;
		GlobalStat.DiscountStatus = true;
		GlobalStat.DiscountName = DiscountName.Value;
		TutorialPlayer.startShowADSTramp(LocalizationManager.GetString(LicalizationID));
	}

	/// <summary>
	/// Reverses setDiscountParametrs, records now as the last purchase time and hides the discount
	/// object.
	/// </summary>
	private void ClearItems()
	{
		DiscountActive.Value = false;
		GlobalStat.lastPurchaseTime = DateTime.Now;
		GlobalStat.DiscountStatus = false;
		GlobalStat.DiscountName = null;
		Position.Value = 0;
		DiscountObject.SetActive(false);
	}

	/// <summary>
	/// Both this method and the HARD variant only activate the purchase effect object.
	/// </summary>
	public void StartInapFxCoro(double reward)
	{
		InappBayFx.SetActive(true);
	}
	
	public void StartInapFxCoroHARD(double reward)
	{
		InappBayFx.SetActive(true);
	}


	/// <summary>
	/// Clears all scheduled local notifications, only on mobile platforms.
	/// </summary>
	private void CancelNotification() {
		if (Application.isMobilePlatform) {
			LocalNotificationManager.CancelAllNotification();
		}
	}


	/// <summary>
	/// Schedules re-engagement notifications, skipped in the editor. Delays are in seconds from
	/// now.
	/// </summary>
	private void InitNotifications() {
		if (Application.isEditor) {
			return;
		}
		
		if (Application.isMobilePlatform) 
		{
			DateTime currentTime = DateTime.Now;
			// Today at 10:00 plus one day is always tomorrow at 10:00. The first delay therefore
			// falls between 14 h and 38 h; at 15:00 it is 19 h, or 68400 s.
			DateTime nextTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10, 0, 0);
			
			nextTime = nextTime.AddDays(1d);
			// Convert.ToInt32 rounds the double seconds to the nearest int.
			int timeUntilNextTime = Convert.ToInt32((nextTime - currentTime).TotalSeconds);
			
			
			Debug.Log(" currentTime " + currentTime + " NextTime " + nextTime + " Secunds to notif " + timeUntilNextTime);
			Debug.Log("Step");
			LocalNotificationManager.CancelAllNotification();
			LocalNotificationManager.SetNotification(GlobalStat.PushMessages.day1, timeUntilNextTime, GlobalStat.PushMessages.title, 4);
			// The later messages add 2, 6 and 13 days (172800, 518400 and 1123200 s) to the first
			// delay.
			LocalNotificationManager.SetNotification(GlobalStat.PushMessages.day3, 172800 + timeUntilNextTime, GlobalStat.PushMessages.title, 5);
			LocalNotificationManager.SetNotification(GlobalStat.PushMessages.day7, 518400 + timeUntilNextTime, GlobalStat.PushMessages.title, 6);
			LocalNotificationManager.SetNotification(GlobalStat.PushMessages.day14, 1123200 + timeUntilNextTime, GlobalStat.PushMessages.title, 7);

			// One notification per table entry: the entry's value is the delay in seconds and its
			// key is the title. All of them use id 3.
			foreach (KeyValuePair<string, long> kvalue in tableB.NotificationDictionary)
			{
				LocalNotificationManager.SetNotification(LocalizationManager.GetString("dostavka_notif"), Convert.ToInt32(kvalue.Value), kvalue.Key, 3);
			}
			
			// Estimates when the bucket fills. For example, bucket size 100, current 40 and income
			// 20 per hour give (100 − 40) / 20 = 3 h, or 10800 s. A bucket that is already full
			// uses 3600 s.
			if (GlobalStat.bucketIncome > 0f)
			{
				int safetyTime = 3600;
				if (GlobalStat.currentBucket < GlobalStat.bucketSize)
				{
					safetyTime = Mathf.RoundToInt((float)((GlobalStat.bucketSize - GlobalStat.currentBucket) / GlobalStat.bucketIncome) * 3600f);
				}
				LocalNotificationManager.SetNotification(GlobalStat.PushMessages.safe, safetyTime, GlobalStat.PushMessages.title, 2);
			}
		}
	}


	/// <summary>
	/// Reloads the holder, bill and city after the bill or city level changes.
	/// </summary>
	public void UpdateVisuals()
	{
		UpdateHolder();
		UpdateBill();
		 
		LoadCity();
	}
	

	/// <summary>
	/// Handles every input event. Nothing happens while the tutorial blocks raycasts. A start over
	/// a UI element, or while the table UI is shown, does not grip. A move while gripping drags the
	/// bill and may send it. An end while gripping counts the release and snaps the bill back.
	/// </summary>
	private void InputHandler(InputEventDescriptor inputEvent)
	{

		bool UIShowed = GuiController.ShowTable.Value;
		if (TutorialPlayer.blockRaycast)
		{
			return;
		}
		AdsManager.TryWakeUp();
		
		if (inputEvent.type == InputEventDescriptor.Type.InputStart)
		{
			// Only start events are tested against the UI, so a drag that began on the bill
			// continues even over UI elements.
			if (EventSystem.current.IsPointerOverGameObject(inputEvent.FingerId)) return;
		}
		
		switch (inputEvent.type)
		{
		case InputEventDescriptor.Type.InputStart:
			if (!UIShowed)
				StartGrip(inputEvent.inputPosition);
			break;
		case InputEventDescriptor.Type.InputChanged:
		{
			if (grip)
			{
				// The implicit conversion to Vector2 drops the depth; only x and y deltas matter.
				Vector2 tapscr = mainCamera.ScreenToWorldPoint(inputEvent.inputPosition);
				Vector2 delta = tapscr-gripWorldPosition;

				// The bill follows the finger only upward and only vertically. A downward drag
				// leaves it at the last raised position.
				if (delta.y > 0.0f)
				{
					billInstance.transform.localPosition = (Constants.defaultBillPosition + new Vector3(0.0f, delta.y));
				}

				// For example, gripping at world y = 0 and dragging to y = 0.9 gives 0.9 > 0.8,
				// which sends the bill. SendMoney clears grip, so further moves are ignored until
				// a new start event.
				if (delta.y > Constants.moneyBillDistance)
				{
					SendMoney(delta.x);
				}
			}
		}
			break;
		case InputEventDescriptor.Type.InputEnd:
			if (grip)
			{
				GlobalStat.countr++;
				ReleaseMoney();
			}
			break;
		default:
			inputEvent.type = InputEventDescriptor.Type.InputEnd;
			break;
		}
		last_tap_time = Utils.GetCurrentTime();
	}

	/// <summary>
	/// Picks the holder sprite from the holder number (capped at 19) and the lowercased bill size.
	/// Resources.Load returns null for a missing asset, which makes the next line throw.
	/// </summary>
	public void UpdateHolder()
	{
		var holderNumber = GlobalStat.currentHolderNumber >= 19 ? 19 : GlobalStat.currentHolderNumber;
		string holderName = holderNumber + "_" + GlobalStat.GetCurrentBillSize().GetNumberRepresentation().ToLower();
		GameObject sampleHolder = Resources.Load<GameObject>("Textures/MoneyHolders/" + holderName + ".png");
		holder.sprite = sampleHolder.GetComponent<SpriteRenderer>().sprite;
		if (OligarchParameters.OligarchType == OligarchType.Tramp)
		{
			Vector3 packPosition = packSprite.transform.parent.localPosition;
			// Only Tramp moves the pack. The holder name must be a key in trampMoneyOffsets.
			packPosition.x = trampMoneyOffsets[holderName] - 0.35f;
			packSprite.transform.parent.localPosition = packPosition;
		}
	}

	/// <summary>
	/// Reloads every bill-dependent visual from the current bill name. The name is split on '_'
	/// into part 0 (folder) and part 1 (denomination); a name like "93_500" loads
	/// "Textures/money/default93/500-93" and uses the key "500-93".
	/// </summary>
	public void UpdateBill()
	{
		// Bill numbers past the end of billNames use the last name.
		int index = Mathf.Clamp(GlobalStat.GetBillNumber(), 0, GlobalStat.billNames.Length - 1);
		string[] name = GlobalStat.billNames[index].Split('_');
		currentBillName = name;
		// The folder must yield at least three sprites: index 0 is the bill, and indices 1 and 2
		// go to the pack.
		Sprite[] billSprites = Resources.LoadAll<Sprite>("Textures/money/default" + name[0] + "/" + name[1] + "-" + name[0]);
		billDefault = billSprites[0];
		packSprite.UpdateSprite(billDefault, billSprites[1], billSprites[2]);
		billSample.GetComponent<SpriteRenderer>().sprite = billDefault;
		// The old instance is destroyed before a new one is made from the updated sample, so the
		// held bill takes the new sprite at once.
		if (billInstance)
			UnityEngine.Object.Destroy(billInstance);
		billInstance = UnityEngine.Object.Instantiate(billSample);

		Transform packParent = OligarchParameters.UseMoneyParent ? packSprite.transform.parent : content;
		if (packParent)
		{
			billInstance.transform.parent = packParent;
			billInstance.transform.localScale = Vector3.one;
		}

		holder.transform.localPosition = new Vector3(trampHolderOffsets[currentBillName[1] + "-" + currentBillName[0]],
			-2.44f, -5);
		billInstance.transform.localPosition = Constants.defaultBillPosition;

		// The two drop templates load "<part1>-1" and "<part1>-2" from the matching drop folder.
		var drop1 = Resources.Load<GameObject>("Textures/money/drop" + name[0] + "/" + name[1] + "-1.png");
		var drop2 = Resources.Load<GameObject>("Textures/money/drop" + name[0] + "/" + name[1] + "-2.png");
		dropSample0.GetComponent<SpriteRenderer>().sprite = drop1.GetComponent<SpriteRenderer>().sprite;
		dropSample1.GetComponent<SpriteRenderer>().sprite = drop2.GetComponent<SpriteRenderer>().sprite;
	}

	/// <summary>
	/// Replaces the held bill with the gold one at the rest position. The gold bill stays until it
	/// is sent, after which SendMoney creates a normal bill again.
	/// </summary>
	public void SetGoldBill()
	{
		if (billInstance)
			UnityEngine.Object.Destroy(billInstance);

		billInstance = UnityEngine.Object.Instantiate(goldBillSample);

		Transform packParent = OligarchParameters.UseMoneyParent ? packSprite.transform.parent : content;
		if (packParent)
		{
			billInstance.transform.parent = packParent;
			billInstance.transform.localScale = Vector3.one;
		}

		billInstance.transform.localPosition = Constants.defaultBillPosition;
	}

	/// <summary>
	/// Level 0 leaves the city untouched; UpdadeCity below applies the level without that check.
	/// </summary>
	public void LoadCity()
	{
		if (GlobalStat.currentCityLevel == 0)
			return;

	 
		cityNode.SetCityLevel(GlobalStat.currentCityLevel);

	}

	public void UpdadeCity(){
		cityNode.SetCityLevel(GlobalStat.currentCityLevel);
	}

	IEnumerator UpdateCityLevel(SpriteRenderer cityRenderer)
	{
		float startTime = Time.time;
		const float processTime = 1.0f;
		float deltaTime = 0.0f;

		while (deltaTime < processTime)
		{
			float ratio = deltaTime / processTime;
			cityRenderer.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f), ratio);

			yield return null;

			deltaTime = Time.time - startTime;
		}

		cityRenderer.color = Color.white;
		if (city)
			UnityEngine.Object.Destroy(city.gameObject);
		city = cityRenderer;
	}

	
	/// <summary>
	/// Shows the rate window when GlobalStat.needShowRateApp is set and MMM is not running. A
	/// stored show time in the future is first clamped to now. CheckMMMforRaateAs is reset once it
	/// reaches 6, which restarts the MMM-based prompts in GoldBillMMM.
	/// </summary>
	public void OpenRateScreen()
	{
		Debug.LogError("RateScreenController.TryShowRateUsWindow");
		if (GlobalStat.lastShowRateUsWindow > DateTime.Now)
		{
			Debug.LogError("RateScreenController.TryShowRateUsWindow1");
			GlobalStat.lastShowRateUsWindow = DateTime.Now;
		}
		if (GlobalStat.CheckMMMforRaateAs >= 6)
			GlobalStat.CheckMMMforRaateAs = 0;
		Debug.LogError("RateScreenController.TryShowRateUsWindow2");
		var TimeSpan = DateTime.Now - GlobalStat.lastShowRateUsWindow;
		Debug.LogError("RateScreenController.TryShowRateUsWindow3");
		Debug.LogError("RateScreenController.TryShowRateUsWindow 4" + GlobalStat.needShowRateApp);

        if (GlobalStat.needShowRateApp && !GlobalStat.mmm)
		{


			Debug.LogError("Checkout lol");
			RateScreen rateScreen = WindowManager.instance.GetWindow<RateScreen>();
			rateScreen.gameObject.SetActive(true);

			GlobalStat.lastShowRateUsWindow = DateTime.Now;
			Debug.LogError(GlobalStat.lastShowRateUsWindow + " NeedShow RatUp" + GlobalStat.needShowRateApp +
			               " RateStat" + GlobalStat.showRateApp);
		}
	}


	private IEnumerator changeColorCoroutine(Color color)
	{
		float processTime = Constants.timedUpdateInterval * 0.9f;
		float startTime = Time.time;
		Color startColor = topBack.color;
		float deltaTime = 0.0f;

		while (deltaTime < processTime)
		{
			float ratio = deltaTime / processTime;
			topBack.color = Color.Lerp(startColor, color, ratio);

			yield return null;

			deltaTime = Time.time - startTime;
		}
	}


	/// <summary>
	/// Every frame, it refreshes the counter, rolls the timed window, sizes the drop rate, pays
	/// passive income, spawns a drop if allowed and, every 5 s of non-tutorial time, considers
	/// offering the rewarded-video window.
	/// </summary>
	private void Update()
	{
		moneyCounter.UpdateCounter();
		if (Time.time - timedUpdateTime > Constants.timedUpdateInterval)
		{
			// With the 1 s window, income per second equals the money added in that window.
			calculatedIncome.Value = intervalIncome / Constants.timedUpdateInterval;
			timedUpdateTime = Time.time;

			intervalIncome = 0.0f;

			swipeRate = intervalSwipes / Constants.timedUpdateInterval;
			intervalSwipes = 0;
		}

		// Click drops reach 10 at 100 income per second; passive drops reach 5 at 200. For
		// example, 250 and 50 give 10 and 1.25, which truncate to 10 + 1 = 11. Fractions between 0
		// and 1 are raised to 1, so any income gives at least one drop.
		float incomeClickDrops = Mathf.Clamp01((float)calculatedIncome.Value/100.0f)*10;
		float incomePassiveDrops = 5* Mathf.Clamp01((float)GlobalStat.passiveIncome / 200.0f);
		if (incomeClickDrops > 0 && incomeClickDrops < 1)
			incomeClickDrops = 1;
		if (incomePassiveDrops > 0 && incomePassiveDrops < 1)
			incomePassiveDrops = 1;
		maxMoneyDrops = (int)incomeClickDrops+(int)incomePassiveDrops;

		if (Time.time - passiveIncomeTime > Constants.passiveIncomeInterval)
		{
			passiveIncomeTime = Time.time;

			// The money actually credited is passiveIncome × 0.5. The chain below only splits
			// just_passiveIncome into per-buff statistics.
			double income = GlobalStat.passiveIncome * Constants.passiveIncomeInterval;
			GlobalStat.AddMoney(income);

			GlobalStat.money_inc_passive += income;

			// Each stage multiplies the running value and books the increase to its own counter.
			// For example, a base of 10 with one ads entry and mall = 1 gives ads +10 (total 20)
			// and mall 20 × 0.3 = +6.
			double passiveIncomeBonused = GlobalStat.just_passiveIncome * Constants.passiveIncomeInterval;
			double buff_multiplier = passiveIncomeBonused;

			GlobalStat.money_inc_passive_row += passiveIncomeBonused;
			
			if (!GlobalStat.CheckDoubleErning)
			{
				buff_multiplier = Mathf.Pow(2, GlobalStat.ads_revenue_end_time_list.Count) * passiveIncomeBonused;
				GlobalStat.money_inc_from_ads += buff_multiplier - passiveIncomeBonused;
				passiveIncomeBonused = buff_multiplier;
			}
			else
			{
				// Mathf.Pow(1, n) is 1, so this branch adds 0 to money_inc_from_ads.
				buff_multiplier = Mathf.Pow(1, GlobalStat.ads_revenue_end_time_list.Count) * passiveIncomeBonused;
				GlobalStat.money_inc_from_ads += buff_multiplier - passiveIncomeBonused;
				passiveIncomeBonused = buff_multiplier;
			}

			buff_multiplier = Mathf.Pow(2, GlobalStat.double_revenue_end_time_list.Count) * passiveIncomeBonused;
			GlobalStat.money_inc_from_double_revenue += buff_multiplier - passiveIncomeBonused;
			passiveIncomeBonused = buff_multiplier;

			buff_multiplier = passiveIncomeBonused * (Mathf.Pow(20, GlobalStat.twenty_revenue_end_time_list.Count));
			GlobalStat.money_inc_mmm += buff_multiplier - passiveIncomeBonused;
			passiveIncomeBonused = buff_multiplier;

			buff_multiplier = passiveIncomeBonused * Mathf.Pow(1.3f, GlobalStat.mall);
			GlobalStat.money_inc_mall += buff_multiplier - passiveIncomeBonused;
			passiveIncomeBonused = buff_multiplier;
		}
		
		// The drop cap and rate scale with multiplier up to 5. During MMM (multiplier 20) spawning
		// behaves as at ×5.
		float localMultiplier = multiplier;
		if (localMultiplier > 5)
		{
			localMultiplier = 5;
		}
		if (dropsCount < maxMoneyDrops*localMultiplier && Time.time - lastDropSpawned > dropSpawnTime / localMultiplier)
		{
			SpawnRandomDrop();
		}
		if (checkDelay < 0)
		{
			checkDelay = 5;
			// The offer needs over 600 s since the last one, no active double earning, no ad wait,
			// no tutorial, no other window open, and a loaded, undisplayed "Rewarded"
			// interstitial. The callback passed to ShowWindow resets delayShowWindow to 0.
			if (delayShowWindow > 600f &&  !GlobalStat.doubleEarning && AdsManager.TimeWait <= 0f && !TutorialPlayer.Playing.Value
				&& !WindowManager.AnyWindowShowed() && AdToApp.AdToAppBinding.hasInterstitial("Rewarded") && !AdToApp.AdToAppBinding.isInterstitialDisplayed()) {
				ShowVideoWindow showVideoWindow = WindowManager.instance.GetWindow<ShowVideoWindow>();
				showVideoWindow.Show();
				WindowManager.instance.ShowWindow(showVideoWindow, () => { delayShowWindow = 0f; });
				
				
			}
		}

		// Both timers pause while the tutorial plays.
		if (!TutorialPlayer.Playing.Value)
		{
			checkDelay -= Time.deltaTime;
			delayShowWindow += Time.deltaTime;
		}
	}


	/// <summary>
	/// Picks a drop type from 0–99, with thresholds shifting by 2 × multiplier. At ×1 the split is
	/// under 58 bill (58%), 58–77 gold (20%) and the rest diamond (22%). At ×20 the thresholds are
	/// 20 and 40, so the split is 20%, 20% and 60%.
	/// </summary>
	private void SpawnRandomDrop()
	{
		int randomValue = UnityEngine.Random.Range(0, 100);
		if (randomValue < 60 - multiplier*2)
		{
			SpawnMoneyDrop(dropSample0, dropSample1);
		}
		else if (randomValue < 80 - multiplier * 2)
		{
			SpawnMoneyDrop(goldDrop, goldDrop);
		}
		else
		{
			SpawnMoneyDrop(diamondDrop, diamondDrop);
		}
	}


	/// <summary>
	/// Spawns one drop and restarts the spawn timer. A null drop1 always uses drop0; otherwise each
	/// is chosen with equal chance.
	/// </summary>
	private void SpawnMoneyDrop(GameObject drop0, GameObject drop1)
	{
		lastDropSpawned = Time.time;

		GameObject instance = UnityEngine.Object.Instantiate(UnityEngine.Random.value < 0.5f || !drop1 ? drop0 : drop1);
		if (content)
			instance.transform.parent = content;
		int localMultiplier=multiplier;
		if (localMultiplier > 5)
		{
			localMultiplier = 5;
		}
		// Scale is random between 0.35 and 0.35 + 1 / 1.6 = 0.975.
		instance.transform.localScale = Vector3.one * (UnityEngine.Random.value / 1.6f + 0.35f);
		instance.GetComponent<Rigidbody>().AddTorque(new Vector3(0, 0, UnityEngine.Random.value < 0.5 ? 3 : -3), ForceMode.Impulse);
		
		var pos = instance.GetComponent<Transform>().localPosition;
	
		// The downward impulse is multiplier − 1: zero at ×1 and 19 at ×20.
		instance.GetComponent<Rigidbody>().AddForce(0, -(multiplier - 1), 0, ForceMode.Impulse);
		// Horizontal spawn point is random within the middle 80% of the screen, at the top edge.
		float randomWidth = UnityEngine.Random.Range(Screen.width / 10f, Screen.width - Screen.width / 10f);
		Vector3 spawnPointInCameraCoord = mainCamera.ScreenToWorldPoint(new Vector3(randomWidth, Screen.height));
		instance.transform.localPosition = new Vector3(spawnPointInCameraCoord.x, spawnPointInCameraCoord.y, 7.0f);

		dropsCount++;
	}

	/// <summary>
	/// Every drop removed through this method frees one slot under the cap in Update.
	/// </summary>
	public void DestroyMoneyDrop(GameObject drop)
	{
		UnityEngine.Object.Destroy(drop);
		dropsCount--;
	}

	/// <summary>
	/// Begins a grip. It records the world point, shrinks the bill slightly and sets the material's
	/// "UvSize" for the current bill. Reading .material gives this renderer its own material copy,
	/// so other bills keep their value.
	/// </summary>
	private void StartGrip(Vector2 _gripPosition)
	{
		gripWorldPosition = mainCamera.ScreenToWorldPoint(_gripPosition);
		grip = true;

		SpriteRenderer billSprite = billInstance.GetComponent<SpriteRenderer>() ?? billInstance.GetComponentInChildren<SpriteRenderer>();
		
		billInstance.transform.localScale = new Vector3(0.975f, 0.975f, 1.0f);

		billSprite.material.SetFloat("UvSize", uvSizesx[currentBillName[1] + "-" + currentBillName[0]]) ;
	}

	private void StopGrip()
	{
		grip = false;
	}

	/// <summary>
	/// Ends a grip without sending: the bill returns to full scale and slides back to rest over 0.2
	/// s.
	/// </summary>
	private void ReleaseMoney()
	{
		StopGrip();

		SpriteRenderer billSprite = billInstance.GetComponent<SpriteRenderer>();
		billInstance.transform.localScale = Vector3.one;
		StartCoroutine(ReleaseMoneyCoroutine());
	}

	/// <summary>
	/// Each frame it moves whatever billInstance refers to at that moment. If a send replaces the
	/// bill mid-slide, the new bill is the one moved.
	/// </summary>
	private IEnumerator ReleaseMoneyCoroutine()
	{
		float startTime = Time.time;
		const float processTime = 0.2f;
		Vector3 startMoneyPosition = billInstance.transform.localPosition;
		float deltaTime = Time.time - startTime;

		while (deltaTime < processTime)
		{
			billInstance.transform.localPosition = Vector3.Lerp(startMoneyPosition, Constants.defaultBillPosition, deltaTime / processTime);
			deltaTime = Time.time - startTime;

			yield return null;
		}

		billInstance.transform.localPosition = Constants.defaultBillPosition;
	}


	/// <summary>
	/// Sends the held bill. A coroutine flies the old bill away while a fresh bill appears at rest.
	/// The method then updates the combo from the gap since the last send, starts MMM if the global
	/// flag is set, and pays out.
	/// </summary>
	private void SendMoney(float gripDelta)
	{
		StopGrip();

		StartCoroutine(SendMoneyCoroutine(billInstance.transform, gripDelta));

		billInstance = UnityEngine.Object.Instantiate(billSample);

		Transform packParent = OligarchParameters.UseMoneyParent ? packSprite.transform.parent : content;
		if (packParent)
		{
			billInstance.transform.parent = packParent;
			billInstance.transform.localScale = Vector3.one;
		}

		billInstance.transform.localPosition = Constants.defaultBillPosition;

		float time = Time.time;
		float delta = time - lastSwipeTime;

		// For example, at ×1 with sends 0.4 s apart, each gap is under 0.5, so the combo grows.
		// AddBillMoney raises the multiplier to ×2 once the combo reaches 4.
		if (multiplier == 1)
		{
			if (delta < Constants.staycomboSwipeTime)
			{
				currentCombo++;
			}
			else
			{
				currentCombo = 0;
				GlobalStat.max_combo_chain = 0;
			}
		}
		else {
			// Above ×1 the allowed gap shrinks to 0.33 s. A slower send resets the combo and drops
			// the multiplier to 1, except during MMM (×20).
			if (delta < Constants.makecomboSwipeTime)
			{
				currentCombo++;
				GlobalStat.max_combo_chain++;
				GlobalStat.ReportSwipeChain();
			}
			else
			{
				currentCombo = 0;
				if (multiplier < 20)
					multiplier = 1;
				GlobalStat.max_combo_chain = 0;
				GlobalStat.ReportSwipeChain();
			}
		}
		

		lastSwipeTime = time;



		// Every send made while GlobalStat.mmm is set starts another GoldBillMMM run of MMMTime
		// seconds.
		if (GlobalStat.mmm)
		{
			StartCoroutine(GoldBillMMM(MMMTime));
			StartCoroutine(ShowMultiplierAnimation(mult_MMM));
			AudioController.PlayMmmSound();
		}

		AddBillMoney();

		AudioController.PlayWooshSound();

		intervalSwipes++;
	}

	/// <summary>
	/// Every 0.2 s, it drops the multiplier to 1 after more than 0.33 s without a send (except at
	/// ×20), then sets boost music volume and city speed to match. A multiplier outside 1, 2, 3, 5
	/// and 20 leaves the previous settings in place.
	/// </summary>
	private  IEnumerator SetCitySpeed()
	{
		while(true)
		{
			float swipePeriod = Time.time - lastSwipeTime;
			if (swipePeriod > Constants.makecomboSwipeTime)
				if (multiplier < 20)
					multiplier = 1;
			switch (multiplier)
			{
				case 1:
					AudioController.SetBoostMusicVolume(0.0f);
					cityNode.SetCitySpeed(0.1f);
					break;
				case 2:
					AudioController.SetBoostMusicVolume(0.2f);
					cityNode.SetCitySpeed(0.2f);
					break;
				case 3:
					AudioController.SetBoostMusicVolume(0.3f);
					cityNode.SetCitySpeed(0.3f);
					break;
				case 5:
					AudioController.SetBoostMusicVolume(0.5f);
					cityNode.SetCitySpeed(0.5f);
					break;
				case 20:
					AudioController.SetBoostMusicVolume(1f);
					cityNode.SetCitySpeed(1);
					break;
			}

			yield return new WaitForSeconds(0.2f);
		}
	}
	/// <summary>
	/// Moves the multiplier up at most one step per call, because each step resets the combo: 4
	/// combos at ×1 give ×2, 20 at ×2 give ×3, and 20 at ×3 give ×5. It then handles a pending gold
	/// bill and the tutorial prompts, pays out, updates statistics and may roll a new gold bill.
	/// </summary>
	private void AddBillMoney()
	{


		if (currentCombo >= 4 && multiplier == 1)
		{
			multiplier = 2;
			currentCombo = 0;
			StartCoroutine(ShowMultiplierAnimation(mult_X2));
			AudioController.PlayMultiplierSound();
		}
		if (currentCombo >= 20 && multiplier == 2)
		{
			multiplier = 3;
			StartCoroutine(ShowMultiplierAnimation(mult_X3));
			AudioController.PlayMultiplierSound();
			currentCombo = 0;
		}
		if (currentCombo >= 20 && multiplier == 3)
		{
			multiplier = 5;
			StartCoroutine(ShowMultiplierAnimation(mult_X5));
			AudioController.PlayMultiplierSound();
			currentCombo = 0;
		}
		// A gold bill on screen is consumed by this send and starts a 5 s MMM run.
		if (!goldbill_cooldown&& gold_bill)
		{
			gold_bill = false;
			StartCoroutine(GoldBillMMM(5));
			goldbill_cooldown = true;
			GlobalStat.gold_bill_num++;
		}

		// In the combo tutorial at ×1, the pop text alternates between tutor_2 and tutor_3 by
		// combo parity. The first higher multiplier shows tutor_4 and the x2 text, then ends the
		// wait. Tramp gets no pop text.
		if (TutorialPlayer.waitforcombo)
		{
			if (multiplier == 1)
			{
				int result;
				Math.DivRem(currentCombo, 2, out result);
				if (result == 0 && OligarchParameters.OligarchType!=OligarchType.Tramp)
					ShowPopText(LocalizationManager.GetString("tutor_2"), 0.7f);

				if (result == 1 && OligarchParameters.OligarchType != OligarchType.Tramp)
					ShowPopText(LocalizationManager.GetString("tutor_3"), 0.7f);
			}
			else
			{
				if (OligarchParameters.OligarchType != OligarchType.Tramp)
					ShowPopText(LocalizationManager.GetString("tutor_4"), 0.7f);
				ShowMultiplierText(2);
				TutorialPlayer.waitforcombo = false;
			}
		}
		else if (multiplier > 1)
		{
			ShowMultiplierText(multiplier);
			goldCash.Emit(multiplier*15);
		}

		if (multiplier < 0)
			multiplier = 1;

		// Credited money is the bill size times the multiplier; for example, 50 at ×3 credits 150.
		double moneyBonused = GlobalStat.currentBillSize * multiplier;
		GlobalStat.AddMoney(moneyBonused);

		GlobalStat.money_inc_click += moneyBonused;
		GlobalStat.bill_click_count++;

		// The statistics chain starts from the bill without the ×20 factor and adds that factor
		// back as a separate MMM share. For example, a base of 50 during MMM books 50 × 19 = 950
		// to money_inc_mmm.
		double currbillBonused = GlobalStat.GetCurrentBillSize() * (multiplier != 20 ? multiplier : 1);
		double multiplier_buff = currbillBonused;

		GlobalStat.money_inc_click_row += currbillBonused;

		if (!GlobalStat.CheckDoubleErning)
		{
			multiplier_buff = Mathf.Pow(2, GlobalStat.ads_revenue_end_time_list.Count) * currbillBonused;
			GlobalStat.money_inc_from_ads += multiplier_buff - currbillBonused;
			currbillBonused = multiplier_buff;
		}
		else
		{
			multiplier_buff = Mathf.Pow(1, GlobalStat.ads_revenue_end_time_list.Count) * currbillBonused;
			GlobalStat.money_inc_from_ads += multiplier_buff - currbillBonused;
			currbillBonused = multiplier_buff;
		}
		multiplier_buff = Mathf.Pow(2, GlobalStat.double_revenue_end_time_list.Count) * currbillBonused;
		GlobalStat.money_inc_from_double_revenue += multiplier_buff - currbillBonused;
		currbillBonused = multiplier_buff;


		multiplier_buff = currbillBonused * (multiplier == 20 ? 20 : 1);
		GlobalStat.money_inc_mmm += multiplier_buff - currbillBonused;
		currbillBonused = multiplier_buff;

		multiplier_buff = currbillBonused * Mathf.Pow(2, GlobalStat.press);
		GlobalStat.money_inc_press += multiplier_buff - currbillBonused;
		currbillBonused = multiplier_buff;

		// Feeds calculatedIncome, and through it the click-drop rate, in the next Update window.
		intervalIncome += moneyBonused;
		// No gold bill can appear during the first tutorial run.
		if (GlobalStat.tutor_played == 0 && tutorial)
			return;
		// Each send has a 1-in-1000 chance to show a gold bill, except during MMM, the tutorial or
		// the cooldown, or while one is already showing.
		if (!goldbill_cooldown && !gold_bill && UnityEngine.Random.Range(0, 1000) < 1 && !GlobalStat.mmm && !TutorialPlayer.Playing.Value)
		{
			SetGoldBill();
			gold_bill = true;
		}
	}

	/// <summary>
	/// Spawns floating text at a random point: x from −1.6 to 1.6, y from −2.0 to 1.2, z 4.5.
	/// </summary>
	public void ShowPopText(string message, float scale = 1.0f)
	{
		PopText popText = UnityEngine.Object.Instantiate(popTextSample).GetComponent<PopText>();
		popText.transform.position = new Vector3(UnityEngine.Random.Range(-1.6f, 1.6f), UnityEngine.Random.Range(-2.0f, 1.2f), 4.5f);
		popText.Init(message, scale);
	}

	/// <summary>
	/// Only 2, 3, 5 and 20 have a popup template. Any other value returns without spawning
	/// anything.
	/// </summary>
	public void ShowMultiplierText(int multiplier)
	{
		GameObject Multsample;
		switch (multiplier)
		{
			case 2:
				Multsample = smult_x2;
				break;
			case 3:
				Multsample = smult_x3;
				break;
			case 5:
				Multsample = smult_x5;
				break;
			case 20:
				Multsample = smult_x20;
				break;
			default:
				return;
		}
		PopMult popText = UnityEngine.Object.Instantiate(Multsample).GetComponent<PopMult>();
		popText.transform.position = new Vector3(UnityEngine.Random.Range(-1.6f, 1.6f), UnityEngine.Random.Range(-2.0f, 1.2f), 4.5f);
		popText.Init(1.0f);
	}

	/// <summary>
	/// Flies the given, already replaced, bill to the final position over 0.4 s while shrinking it
	/// to 0.6, then destroys it. The start depth is forced to 3.
	/// </summary>
	private IEnumerator SendMoneyCoroutine(Transform moneyTransform, float gripDelta)
	{
		float startTime = Time.time;
		const float processTime = 0.4f;
		Vector3 startMoneyPosition = new Vector3(moneyTransform.localPosition.x, moneyTransform.localPosition.y, 3.0f);
		Vector3 targetScale = new Vector3(0.6f, 0.6f, 1.0f);
		float randomRotation = UnityEngine.Random.value * 15.0f + 15.0f;
		Quaternion targetRotation = new Quaternion();
		Vector3 finalPosition = Constants.finalBillPosition;

		// A sideways drag of more than 0.5 world units shifts the target one unit that way and
		// tilts the bill 15–30° away from it. Smaller drags fly straight up.
		if (gripDelta > 0.5f)
		{
			finalPosition = finalPosition + new Vector3(1f, 0f, 0f);
			targetRotation = Quaternion.Euler(0.0f, 0.0f, -randomRotation);
		}
		else if (gripDelta < -0.5f)
		{
			finalPosition = finalPosition + new Vector3(-1f, 0f, 0f);
			targetRotation = Quaternion.Euler(0.0f, 0.0f, randomRotation);
		}
		float deltaTime = Time.time - startTime;

		while (deltaTime < processTime)
		{
			float ratio = deltaTime / processTime;
			moneyTransform.localPosition = Vector3.Lerp(startMoneyPosition, finalPosition, ratio);
			moneyTransform.localScale = Vector3.Lerp(Vector3.one, targetScale, ratio);
			moneyTransform.rotation =
				Quaternion.Lerp(Quaternion.Euler(Vector3.zero), targetRotation, ratio);
			deltaTime = Time.time - startTime;

			yield return null;
		}

		UnityEngine.Object.Destroy(moneyTransform.gameObject);
	}



	/// <summary>
	/// Pausing schedules notifications, stamps the session end when analytics tracks sessions, and
	/// saves. Resuming clears notifications and repeats the root check.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			InitNotifications();

			if (AnalyticsController.checksession)
			{
				GlobalStat.session_end = DateTime.Now;
			}

			GlobalStat.SaveStats();
		}
		else
		{
			CancelNotification();

			GlobalStat.CheatsStatus = CheckJailBroken();
		}
	}

	/// <summary>
	/// Spawns the multiplier banner and destroys it after 5 s. The MMM banner sits higher, at y =
	/// 1.4, but Tramp re-parents every banner under content at local zero.
	/// </summary>
	private IEnumerator ShowMultiplierAnimation(GameObject mult)
	{
		var pos = Vector3.zero;
		if (mult == mult_MMM)
			pos.y = 1.4f;
		GameObject m = Instantiate(mult, pos, transform.rotation) as GameObject;
		if (OligarchParameters.OligarchType == OligarchType.Tramp)
		{
			m.transform.parent = content;
			m.transform.localScale = Vector3.one;
			m.transform.localPosition = Vector3.zero;
		}

		Destroy(m, 5f);
		yield return null;
	}

	/// <summary>
	/// Runs an MMM period. It hides the UI, starts the ×20 revenue timer and countdown and sets
	/// multiplier to 20. The multiplier returns to 1 only once the twenty-revenue list is empty and
	/// GlobalStat.mmm is clear.
	/// </summary>
	private IEnumerator GoldBillMMM(int sec)
	{
		UIHidder.hidden.Value = true;
		GlobalStat.TwentyRevenue(sec);
		StartCoroutine(ShowMultiplierAnimation(mult_MMM));
		AudioController.PlayMmmSound();
		StartCoroutine(MMMCounter(sec));
		SpawnMoneyDrop(mmmDrop0, mmmDrop1);
		multiplier = 20;
		yield return StartCoroutine(WaitForMMM());
		multiplier = 1;
		yield return new WaitForSeconds(1);

		if (!TutorialPlayer.Playing.Value)
		{


			// Outside the tutorial, from the third finished MMM onward, the rate screen opens 5 s
			// later. OpenRateScreen resets the counter once it reaches 6, so the count starts
			// over.
			if (++GlobalStat.CheckMMMforRaateAs >= 3)
			{
				Observable.Timer(TimeSpan.FromSeconds(5)).Subscribe(l =>
				{
					OpenRateScreen();
				});
			}
		}
        currentCombo=0;

		// The gold-bill cooldown ends 30 s after each run finishes, including runs started by the
		// GlobalStat.mmm path.
		yield return new  WaitForSeconds(30);
		goldbill_cooldown = false;
	}

	/// <summary>
	/// Checks the end condition once per frame.
	/// </summary>
	private IEnumerator WaitForMMM()
	{
		while (GlobalStat.twenty_revenue_end_time_list.Count > 0 || GlobalStat.mmm)
			{
				yield return null;
			}
	}

	/// <summary>
	/// Every 3 s, reports every achievement whose threshold is currently met. Achievements already
	/// earned are reported again on each pass.
	/// </summary>
	private IEnumerator AchievementReporter()
	{
		while (true)
		{
			if (GlobalStat.money_sum >= 100000)
			{
				AchievementController.ReportAchievement("gold_100k");
			}
			if (GlobalStat.money_sum >= 250000)
			{
				AchievementController.ReportAchievement("gold_250k");
			}
			if (GlobalStat.money_sum >= 500000)
			{
				AchievementController.ReportAchievement("gold_500k");
			}
			if (GlobalStat.money_sum >= 750000)
			{
				AchievementController.ReportAchievement("gold_750k");
			}
			if (GlobalStat.money_sum >= 1000000)
			{
				AchievementController.ReportAchievement("gold_1m");
			}
			if (GlobalStat.money_sum >= 10000000)
			{
				AchievementController.ReportAchievement("gold_10m");
			}
			if (GlobalStat.money_sum >= 100000000)
			{
				AchievementController.ReportAchievement("gold_100m");
			}
			if (GlobalStat.money_sum >= 1000000000)
			{
				AchievementController.ReportAchievement("gold_1b");
			}
			if (GlobalStat.money_sum >= 10000000000)
			{
				AchievementController.ReportAchievement("gold_10b");
			}
			if (GlobalStat.money_sum >= 100000000000)
			{
				AchievementController.ReportAchievement("gold_100b");
			}
			if (GlobalStat.money_sum >= 1000000000000)
			{
				AchievementController.ReportAchievement("gold_100kb");
			}
			if (GlobalStat.gold_bill_num >= 1)
			{
				AchievementController.ReportAchievement("goldennote_1");
			}
			if (GlobalStat.gold_bill_num >= 7)
			{
				AchievementController.ReportAchievement("goldennote_7");
			}
			if (GlobalStat.gold_bill_num >= 15)
			{
				AchievementController.ReportAchievement("goldennote_15");
			}
			if (GlobalStat.gold_bill_num >= 60)
			{
				AchievementController.ReportAchievement("goldennote_60");
			}
			if (GlobalStat.gold_bill_num >= 120)
			{
				AchievementController.ReportAchievement("goldennote_120");
			}
			if (GlobalStat.gold_bill_num >= 200)
			{
				AchievementController.ReportAchievement("goldennote_200");
			}
			if (GlobalStat.gold_bill_num >= 350)
			{
				AchievementController.ReportAchievement("goldennote_350");
			}
			if (GlobalStat.gold_bill_num >= 500)
			{
				AchievementController.ReportAchievement("goldennote_500");
			}
			if (GlobalStat.gold_bill_num >= 700)
			{
				AchievementController.ReportAchievement("goldennote_700");
			}
			if (GlobalStat.gold_bill_num >= 1000)
			{
				AchievementController.ReportAchievement("goldennote_1000");
			}
			if (GlobalStat.gold_bill_num >= 1500)
			{
				AchievementController.ReportAchievement("goldennote_1500");
			}
			if (GlobalStat.gold_bill_num >= 3000)
			{
				AchievementController.ReportAchievement("goldennote_3000");
			}
			if (GlobalStat.GetCurrentBillSize() >= 1000000000)
			{
				AchievementController.ReportAchievement("swipe");
			}
			if (GlobalStat.bucketSize >= 1000000000)
			{
				AchievementController.ReportAchievement("case");
			}
			if (GlobalStat.tutor_played > 0)
			{
				AchievementController.ReportAchievement("eachItemInCategory");
			}
			if (GlobalStat.AllBuyed(GlobalStat.UpgradeType.Bill))
			{
				AchievementController.ReportAchievement("allItemsSwipe");
			}
			if (GlobalStat.AllBuyed(GlobalStat.UpgradeType.Passive))
			{
				AchievementController.ReportAchievement("allItemsPassiveIncome");
			}
			if (GlobalStat.AllBuyed(GlobalStat.UpgradeType.Safe))
			{
				AchievementController.ReportAchievement("allItemsCase");
			}
			yield return new WaitForSeconds(3);
		}
	}

	/// <summary>
	/// A run of 5 s or less uses the 5 s countdown effect and sound; longer runs use the 60 s ones.
	/// The effect is shown for the full duration and then hidden.
	/// </summary>
	private IEnumerator MMMCounter(float time)
	{
		Transform effect;
		if (time <= 5f)
		{
			effect = mmm_countdown_5s;
			AudioController.PlayMmm5sCountdownSound();
		}
		else
		{
			effect = mmm_countdown_60s;
			AudioController.PlayMmm60sCountdownSound();
		}

		effect.gameObject.SetActive(true);

		yield return new WaitForSeconds(time);

		effect.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same work as pausing, except that the session end is always stamped.
	/// </summary>
	public void OnApplicationQuit()
	{
		InitNotifications();
		GlobalStat.session_end = DateTime.Now;
		GlobalStat.SaveStats();
	}
}
