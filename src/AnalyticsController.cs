/*
 * Collects gameplay, ad, purchase and session statistics from the shared GlobalStat and reports
 * them to Localytics, GameAnalytics and AppsFlyer from one persistent component. Start sets up the
 * SDKs. Once the game calls GameLoadComplete, CheckSession and SendSessionStartEvent close the
 * previous session with SendSessionEnd and then tag the new one. Most events begin with
 * StandartStatData, which adds the session number, progress levels and a social ID. Large money
 * amounts are split by AddStinkyAttribute or rescaled by SendStinkyResourceEvent before sending.
 * AgreGation collects spending in GlobalStat.MoneyDecDictMain, SendMoneyDec sends and clears it,
 * and user segments become custom dimensions through the bucket tables and DimFromDict.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class AnalyticsController : MonoBehaviour
{
    /// <summary>
    /// Seconds of absence after which a new session is counted. CheckSession compares against it,
    /// and LocalyticsInit derives the SDK session timeout from it.
    /// </summary>
    public const int LocalyticsSessionTimeout = 300;

    /// <summary>
    /// Either "fb" or "vk", chosen from the localization language in Awake and again in Start. It
    /// decides which login is watched, which profile feeds the dimensions and which social ID
    /// StandartStatData adds. Any other language leaves the serialized value in place.
    /// </summary>
    public string Social;

    /// <summary>
    /// Gates only the "#LOC", currency and AppsFlyer debug logs; most other Debug.Log calls run
    /// regardless of it.
    /// </summary>
    public bool loggingEnabled;

    /// <summary>
    /// Gate that lets CheckSession start a new session. It is cleared when a session start fires or
    /// a session end is sent, and set again by GameLoadComplete or 200 seconds after
    /// SendSessionEnd.
    /// </summary>
    public bool checksession;

    /// <summary>
    /// Real time since startup, captured in Start and sent as the value of the "Loading screen"
    /// design event.
    /// </summary>
    public float time;

    /// <summary>
    /// Singleton reference set by the first instance in Awake; any later instance destroys its own
    /// object.
    /// </summary>
    public static AnalyticsController Instance;

    [Inject]
    private FbController fbConnector;

    [System.NonSerialized]
    [Inject]
    public GlobalStat GlobalStat;

    /// <summary>
    /// Moment at which Start finished SDK setup; it stays at its default in the editor, where Start
    /// exits early.
    /// </summary>
    private System.DateTime timeLoaded;

    /// <summary>
    /// Per-SDK switches. Each one takes effect only where a method tests it, so ad, crystal and
    /// revenue events reach Localytics whatever localyticsEnabled holds, and AppsFlyer setup in
    /// Start ignores appsFlyerEnabled.
    /// </summary>
    public bool localyticsEnabled = true;

    public bool mixpanelEnabled = true;

    public bool flurryEnabled = true;

    public bool appsFlyerEnabled = true;

    public bool gameanalyticsEnabled = true;

    public bool CheckLoad;
    [Inject]
    public GameController GameController;

    [Inject]
    public BarygaVkController BarygaVkController;

    [Inject]
    public IVkConnector VkConnector;

    /// <summary>
    /// Zeroes the per-session income counters and the ad counts. SendSessionEnd calls it last,
    /// after every report that reads these values, so calling it earlier would send zeros. Totals
    /// such as money, session_num and payment data are left unchanged.
    /// </summary>
    public void ClearSessionData()
    {
        GlobalStat.money_inc_total = 0.0;
        GlobalStat.money_dec_total = 0.0;
        GlobalStat.money_inc_click = 0.0;
        GlobalStat.money_inc_click_row = 0.0;
        GlobalStat.bill_click_count = 0.0;
        GlobalStat.money_inc_passive = 0.0;
        GlobalStat.money_inc_passive_row = 0.0;
        GlobalStat.money_inc_safe = 0.0;
        GlobalStat.money_inc_safe_row = 0.0;
        GlobalStat.money_inc_from_double_revenue = 0.0;
        GlobalStat.money_inc_press = 0.0;
        GlobalStat.money_inc_mall = 0.0;
        GlobalStat.money_inc_from_ads = 0.0;
        GlobalStat.money_inc_mmm = 0.0;
        GlobalStat.money_inc_deposit = 0.0;
        GlobalStat.money_inc_doublemoney = 0.0;
        GlobalStat.money_inc_lostofmoney = 0.0;
        GlobalStat.money_inc_cutamelon = 0.0;
        GlobalStat.money_inc_lottery = 0.0;
        GlobalStat.money_inc_invite_friends = 0.0;
        GlobalStat.money_inc_join_group = 0.0;
        GlobalStat.money_inc_login_vk = 0.0;
        GlobalStat.interstitial_shown_request = 0;
        GlobalStat.adsShown = 0;
    }
    /// <summary>
    /// One aggregated spending bucket, marked serializable so it can be kept in
    /// GlobalStat.MoneyDecDictMain. AgreGation creates and updates buckets, and SendMoneyDec turns
    /// each one into a "Money dec" event.
    /// </summary>
    [System.Serializable]
    public class MoneyDecAgregation
    {
        public string category;

        /// <summary>
        /// Level bucket label produced by Keylvl, such as "2-5".
        /// </summary>
        public string KeyLvl;

        public double Money;

        /// <summary>
        /// Holds the last argument passed to AgreGation, and is sent as "Upgrade num".
        /// </summary>
        public int UpgLvl;

        /// <summary>
        /// Number of AgreGation calls merged into this bucket.
        /// </summary>
        public int ActionCount;

        /// <summary>
        /// Social ID with an "FB " or "VK " prefix; it stays empty when no connected profile was
        /// seen.
        /// </summary>
        public string SocialID;
    }
    /// <summary>
    /// Builds the aggregation key from the category, a level bucket and ubpLvl, joined by
    /// underscores. Levels map to 1, 2-5, 6-10, 11-25 or 26+. For example, ("pu", 7, 3) gives
    /// "pu_6-10_3" and ("su", 30, 1) gives "su_26+_1". A level below 1 reaches the final branch and
    /// returns the bare category, so all such calls share one key.
    /// </summary>
    public string ChoseKeyDict(string category, int lvl, int ubpLvl)
    {
        string key = category;

        if (lvl == 1)
        {
            key = category + "_" + lvl + "_" + ubpLvl;
            return key;
        }
        else if (lvl > 1 && lvl <= 5)
        {
            key = category + "_" + 2 + "-" + 5 + "_" + ubpLvl;
            return key;
        }
        else if (lvl > 5 && lvl <= 10)
        {
            key = category + "_" + 6 + "-" + 10 + "_" + ubpLvl;
            return key;
        }
        else if (lvl > 10 && lvl <= 25)
        {
            key = category + "_" + 11 + "-" + 25 + "_" + ubpLvl;
            return key;
        }
        else if (lvl > 25)
        {
            key = category + "_" + 26 + "+" + "_" + ubpLvl;
            return key;
        }
        else { return key; }
    }
    /// <summary>
    /// Returns only the level bucket label, using the same ranges as ChoseKeyDict; 12 gives
    /// "11-25". Levels below 1 return "1", whereas ChoseKeyDict returns the category alone for
    /// them.
    /// </summary>
    public string Keylvl(int lvl)
    {
        string key = "1";

        if (lvl == 1)
        {
            key = lvl.ToString();
            return key;
        }
        else if (lvl > 1 && lvl <= 5)
        {
            key = 2 + "-" + 5;
            return key;
        }
        else if (lvl > 5 && lvl <= 10)
        {
            key = 6 + "-" + 10;
            return key;
        }
        else if (lvl > 10 && lvl <= 25)
        {
            key = 11 + "-" + 25;
            return key;
        }
        else if (lvl > 25)
        {
            key = 26 + "+";
            return key;
        }
        else { return key; }
    }

    /// <summary>
    /// Adds one spending action to the bucket whose key combines the category, the level bucket of
    /// upgLVL, and LVL. A new bucket starts with a count of 1; an existing one adds the amount and
    /// increments its count. Buckets keep accumulating until SendMoneyDec sends and clears them.
    /// Example: the calls ("bu", 3, 100, 2) and ("bu", 4, 50, 2) both land in "bu_2-5_2", giving
    /// ActionCount 2 and Money 150.
    /// </summary>
    public void AgreGation(string Category, int upgLVL, double money, int LVL)
    {

        // An empty dictionary is replaced as well as a missing one, so a deserialized empty
        // instance is swapped for a fresh object before use.
        if (GlobalStat.MoneyDecDictMain == null || GlobalStat.MoneyDecDictMain.Count < 1)
        {
            GlobalStat.MoneyDecDictMain = new SerializableDictionary<string, MoneyDecAgregation>();
            Debug.Log("Dictionary created");
        }
        // upgLVL chooses the level bucket and LVL becomes the key suffix and UpgLvl.
        string key = ChoseKeyDict(Category, upgLVL, LVL);
        if (!GlobalStat.MoneyDecDictMain.ContainsKey(key))
        {

            GlobalStat.MoneyDecDictMain.Add(key, new MoneyDecAgregation()
            {
                ActionCount = 1,
                category = Category,
                KeyLvl = Keylvl(upgLVL),
                Money = money,
                UpgLvl = LVL,
                SocialID = string.Empty
            });

            Debug.Log("Element Added ");
        }
        else
        {
            // Only the count and money change here; the category, level label and UpgLvl keep the
            // values set when the bucket was created.
            GlobalStat.MoneyDecDictMain[key].ActionCount++;
            GlobalStat.MoneyDecDictMain[key].Money += money;
            Debug.Log("Element removed");
        }

        // The bucket's social ID is refreshed on every call. The VK check runs second, so when
        // both networks are connected the VK ID wins.
        if (fbConnector.Connected.Value && GlobalStat.FbProfile != null && GlobalStat.FbProfile.Id != null)
        {
            GlobalStat.MoneyDecDictMain[key].SocialID = "FB " + GlobalStat.FbProfile.Id;
        }

        if (VkConnector.Connected.Value && GlobalStat.vkProfile != null && GlobalStat.vkProfile.vkId != null)
        {
            GlobalStat.MoneyDecDictMain[key].SocialID = "VK " + GlobalStat.vkProfile.vkId;
        }

        // Logs every key on each call, so the log output grows with the number of buckets.
        foreach (var item in GlobalStat.MoneyDecDictMain)
        {
            Debug.Log(" dict contains " + item.Key);
            Debug.Log("key dict " + item.Value.KeyLvl + " ");
        }
    }
    /// <summary>
    /// Sets Social from the language, then keeps a single persistent instance. A later copy
    /// destroys its own GameObject and returns, while the first copy survives scene loads.
    /// </summary>
    void Awake()
    {
        if (LocalizationManager.GetLanguage() == "english")
        {
            Social = "fb";
            Debug.Log("awake vk");
        }
        else if (LocalizationManager.GetLanguage() == "russian")
        {
            Social = "vk";
            Debug.Log("awake fb");
        }

        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Coroutine that waits one frame and then, on a device only, does the startup reporting. It
    /// initializes AppsFlyer and Localytics, sets the custom dimensions, sends the loading-screen
    /// "Loading stage" event and starts watching the login for the chosen network. Any exception
    /// during setup is caught and logged, so a failing SDK call ends the remaining setup without
    /// disabling the component.
    /// </summary>
    private IEnumerator Start()
    {
        // Defers setup to the next frame, after the first frame's Awake and Start calls have run.
        yield return null;
        try
        {
            // In the editor nothing below runs, so no SDK is touched.
            if (Application.isEditor) yield break;

            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
            AppsFlyer.trackAppLaunch();

            Debug.Log("appsflyer initialized");
            if (LocalizationManager.GetLanguage() == "english")
            {
                Social = "fb";
            }
            else if (LocalizationManager.GetLanguage() == "russian")
            {
                Social = "vk";
            }

            // LocalyticsInit opens the session before UpdateCustomDimensions and the first tagged
            // event call into Localytics.
            LocalyticsInit();
            UpdateCustomDimensions();


            time = Time.realtimeSinceStartup;

            // StandartStatData may already add a social ID. The two checks below add one only if
            // it is still missing, trying Facebook first.
            Dictionary<string, string> dict = StandartStatData(true);
            dict.Add("Stage", "Loading game");
            dict.Add("Time", Time.realtimeSinceStartup.ToString("0.00"));

            if (fbConnector.Connected.Value && GlobalStat.FbProfile != null && GlobalStat.FbProfile.Id != null && !dict.ContainsKey("Social ID"))
            {
                dict.Add("Social ID", GlobalStat.FbProfile.Id);
            }

            if (VkConnector.Connected.Value && GlobalStat.vkProfile != null && GlobalStat.vkProfile.vkId != null && !dict.ContainsKey("Social ID"))
            {
                dict.Add("Social ID", GlobalStat.vkProfile.vkId);
            }

            SendLocalyticsEvent("Loading stage", dict);

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Loading screen", time);

            timeLoaded = System.DateTime.Now;
            // Starts the login watch only for the chosen network; any other Social value just
            // logs.
            switch (this.Social)
            {
                case "vk":
                    WatchVKLogin();
                    break;
                case "fb":
                    WatchFbLogin();
                    break;
                default:
                    {
                        Debug.Log("Все очень плохо");
                    }
                    break;
            }
            if (loggingEnabled) Debug.Log("#LOC CustomerID " + LocalyticsUnity.Localytics.CustomerId);
        }
        catch (System.Exception ex)
        {
            if (!Application.isEditor) Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Registers for Localytics messaging and analytics events, opens a session, and hooks the four
    /// logging handlers below.
    /// </summary>
    private void LocalyticsInit()
    {
        LocalyticsUnity.Localytics.RegisterForMessagingEvents();
        LocalyticsUnity.Localytics.RegisterForAnalyticsEvents();
        LocalyticsUnity.Localytics.PushDisabled = false;
        LocalyticsUnity.Localytics.TestModeEnabled = false;
        LocalyticsUnity.Localytics.OpenSession();
        LocalyticsUnity.Localytics.LoggingEnabled = true;

        // Sets the SDK timeout to 299.9 seconds, just under the 300 seconds that CheckSession
        // requires before it counts a new session.
        LocalyticsUnity.Localytics.SessionTimeoutInterval = LocalyticsSessionTimeout - 0.1f;

        LocalyticsUnity.Localytics.OnLocalyticsSessionWillClose += HandleOnLocalyticsSessionWillClose;
        LocalyticsUnity.Localytics.OnLocalyticsSessionWillOpen += HandleOnLocalyticsSessionWillOpen;
        LocalyticsUnity.Localytics.OnLocalyticsSessionDidOpen += HandleOnLocalyticsSessionDidOpen;
        LocalyticsUnity.Localytics.OnLocalyticsDidTagEvent += HandleOnLocalyticsDidTagEvent;
    }
    /// <summary>
    /// Called when the game screen is ready. It counts a new session in GlobalStat.session_num,
    /// reports the elapsed real time as the "Game screen" loading stage, and then lets CheckSession
    /// decide whether a session start is due. It does nothing in the editor, so session_num does
    /// not advance there.
    /// </summary>
    public void GameLoadComplete()
    {
        if (Application.isEditor) return;

        GlobalStat.session_num++;
        float loadingTime = Time.realtimeSinceStartup;
        var dict = StandartStatData();
        dict.Add("Stage", "Game screen");
        dict.Add("Time", loadingTime.ToString("0.00"));
        SendLocalyticsEvent("Loading stage", dict);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Loading game", loadingTime);

        checksession = true;
        CheckSession();
    }

    /// <summary>
    /// Starts a new session only when at least LocalyticsSessionTimeout seconds have passed since
    /// GlobalStat.session_end and the checksession gate is open. Example: a session_end 10 minutes
    /// ago gives 600, which is at least 300, so with the gate open SendSessionStartEvent runs once.
    /// The gate is cleared first, so a repeated call does nothing.
    /// </summary>
    private void CheckSession()
    {
        if ((System.DateTime.Now - GlobalStat.session_end).TotalSeconds >= LocalyticsSessionTimeout && checksession)
        {
            checksession = false;
            SendSessionStartEvent();
        }
    }

    /// <summary>
    /// Formats the tagged event's attributes for the debug log. {"Stage":"Loading game"} becomes "
    /// {Stage=Loading game, }", including the trailing separator.
    /// </summary>
    private void HandleOnLocalyticsDidTagEvent(string eventName, Dictionary<string, string> attributes, long customerValueIncrease)
    {
        string extra = " {";
        foreach (var pair in attributes)
        {
            extra += pair.Key;
            extra += "=";
            extra += pair.Value + ", ";
        }
        extra += "}";

        if (loggingEnabled) Debug.Log("#LOC TagEvent: " + eventName + extra + " CLV=" + customerValueIncrease);
    }

    private void HandleOnLocalyticsSessionDidOpen(bool isFirst, bool isUpgrade, bool isResume)
    {
        if (loggingEnabled) Debug.Log("#LOC OnSessionDidOpen isfirst=" + isFirst + " isUpgrade=" + isUpgrade + " isResume=" + isResume);
    }

    private void HandleOnLocalyticsSessionWillOpen(bool isFirst, bool isUpgrade, bool isResume)
    {
        if (loggingEnabled) Debug.Log("#LOC OnSessionWillOpenisfirst=" + isFirst + " isUpgrade=" + isUpgrade + " isResume=" + isResume);
    }

    private void HandleOnLocalyticsSessionWillClose()
    {
        if (loggingEnabled) Debug.Log("#LOC OnSessionWillClose");
    }

    /// <summary>
    /// Builds the common attributes most events start from: session number, highest passive and
    /// safe upgrade, and building number (bill number plus one). With isFirst false it reports
    /// session_num minus one, which SendMoneyDec uses for the session being closed. It also re-runs
    /// the login watch for Social on every call; outside the editor, each WatchVKLogin run requests
    /// the VK profile again once connected.
    /// </summary>
    public Dictionary<string, string> StandartStatData(bool isFirst = true)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();



        if (isFirst)
        {
            dictionary.Add("Stat: Session num", GlobalStat.session_num.ToString());
        }
        else
        {
            dictionary.Add("Stat: Session num", (GlobalStat.session_num - 1).ToString());
        }

        dictionary.Add("Stat: Business", GlobalStat.GetMaxPassiveUpgrade().ToString());
        dictionary.Add("Stat: Reputation", GlobalStat.GetMaxSafeUpgrade().ToString());
        dictionary.Add("Stat: Building", (GlobalStat.GetBillNumber() + 1).ToString());
        if (Social == "vk")
            WatchVKLogin();
        if (Social == "fb")
            WatchFbLogin();
        // Adds the chosen network's social ID when its profile has one. Every path returns the
        // same dictionary; the early returns only skip adding the ID.
        switch (Social)
        {
            case "vk":
                if (GlobalStat.vkProfile != null)
                {
                    if (GlobalStat.vkProfile.vkId == null)
                    {
                        Debug.Log("SNOVA LOGI(");
                        return dictionary;
                    }

                    if (!dictionary.ContainsKey("Social ID"))
                    {
                        dictionary.Add("Social ID", GlobalStat.vkProfile.vkId);
                    }
                }
                break;
            case "fb":
                if (GlobalStat.FbProfile != null && GlobalStat.FbProfile.Id != null)
                {
                    if (!dictionary.ContainsKey("Social ID"))
                    {
                        dictionary.Add("Social ID", GlobalStat.FbProfile.Id);
                    }
                }
                else
                {
                    return dictionary;
                }
                break;
            default:
                {
                    return dictionary;
                }

        }
        return dictionary;

    }

    /// <summary>
    /// After game init, resuming the app re-runs CheckSession while the gate is open, so a long
    /// pause can start a new session.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (GameController.initComplited)
        {
            if (pause)
            {

            }
            else
            {
                if (checksession)
                    CheckSession();

            }
        }
    }

    /// <summary>
    /// Reports the finished session: the session number minus one, the social ID from EventSocial,
    /// split money totals per source, the join-group amount, invite income and the length in
    /// minutes. It then resets session_start, flushes the spending buckets and keeps the session
    /// gate closed for 200 seconds. Next it sends GameAnalytics source events and the interstitial
    /// counts, clears the per-session counters, and stores the current money in money_end_total.
    /// </summary>
    public void SendSessionEnd()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();

        dictionary.Add("Session num", (GlobalStat.session_num - 1).ToString());
        if (GlobalStat.EventSocial != null)
        {
            if (!dictionary.ContainsKey("Social ID"))
                dictionary.Add("Social ID", GlobalStat.EventSocial);
            else if (GlobalStat.EventSocial != null)
                dictionary["Social ID"] = GlobalStat.EventSocial;
        }

        checksession = false;

        // Each call writes three keys, "<name> +0", "<name> +12" and "<name> +24", holding the
        // amount in its magnitude band.
        AddStinkyAttribute(dictionary, "Total money inc", GlobalStat.money_inc_total);
        AddStinkyAttribute(dictionary, "Total money dec", GlobalStat.money_dec_total);

       
        AddStinkyAttribute(dictionary, "Passive clear", GlobalStat.money_inc_passive_row);
        AddStinkyAttribute(dictionary, "Click clear", GlobalStat.money_inc_click_row);
        AddStinkyAttribute(dictionary, "Safe clear", GlobalStat.money_inc_safe_row);

        AddStinkyAttribute(dictionary, "Ad watch", GlobalStat.money_inc_from_ads);
        AddStinkyAttribute(dictionary, "MMM", GlobalStat.money_inc_mmm);
        AddStinkyAttribute(dictionary, "Double earning speed", GlobalStat.money_inc_from_double_revenue);
        AddStinkyAttribute(dictionary, "Shopping Mall", GlobalStat.money_inc_mall);
        AddStinkyAttribute(dictionary, "Money Press", GlobalStat.money_inc_press);
        AddStinkyAttribute(dictionary, "Bank Depositary", GlobalStat.money_inc_deposit);
        AddStinkyAttribute(dictionary, "Double your cash", GlobalStat.money_inc_doublemoney);
        AddStinkyAttribute(dictionary, "Get bequest", GlobalStat.money_inc_lostofmoney);
        AddStinkyAttribute(dictionary, "Win in a Lottery", GlobalStat.money_inc_lottery);
        AddStinkyAttribute(dictionary, "Get much bigger cash", GlobalStat.money_inc_cutamelon);

        dictionary.Add("+0 Join group", GlobalStat.money_inc_join_group.ToString("0.0"));

        // Total income minus every tracked source. A remainder beyond ±1 is only logged; nothing
        // is sent for it.
        double confirm = GlobalStat.money_inc_total
                             
                       - GlobalStat.money_inc_click_row
                       - GlobalStat.money_inc_safe_row
                       - GlobalStat.money_inc_passive_row
                       
                      
                       - GlobalStat.money_inc_cutamelon
                       - GlobalStat.money_inc_deposit
                       - GlobalStat.money_inc_doublemoney
                       - GlobalStat.money_inc_from_ads
                       - GlobalStat.money_inc_from_double_revenue
                       - GlobalStat.money_inc_invite_friends
                       - GlobalStat.money_inc_join_group
                       - GlobalStat.money_inc_login_vk
                       - GlobalStat.money_inc_lostofmoney
                       - GlobalStat.money_inc_lottery
                       - GlobalStat.money_inc_mall
                       - GlobalStat.money_inc_mmm
                       - GlobalStat.money_inc_press
                       ;
        if (confirm > 1 || confirm < -1)
        {
            Debug.Log("confirm is not null");
        }
        dictionary.Add("invite friend", GlobalStat.money_inc_invite_friends.ToString());
        
        // Length uses the stored session_end and session_start as an absolute number of minutes,
        // so their order does not matter; 30 seconds apart gives "0.5".
        System.DateTime now = GlobalStat.session_end;
        System.TimeSpan difference = now.Subtract(GlobalStat.session_start);
        double days1 = difference.TotalMinutes;
        double result = System.Math.Abs(GlobalStat.session_end.Subtract(GlobalStat.session_start).TotalMinutes);
        dictionary.Add("Session length", result.ToString("0.0"));

        SendLocalyticsEvent("Session end", dictionary);

        // Starts timing the next session here, before the spending flush and the counter reset
        // below.
        GlobalStat.session_start = System.DateTime.Now;

        SendMoneyDec();

        // Re-opens the session gate 200 seconds later through a UniRx timer, so CheckSession
        // cannot start another session straight after this one ends.
        Observable.Timer(System.TimeSpan.FromSeconds(200)).Subscribe(l => checksession = true);

        if (gameanalyticsEnabled)
        {
            // Sent as source flows; SendStinkyResourceEvent rescales and labels each amount.
            SendStinkyResourceEvent(false, GlobalStat.money_inc_passive_row, "action", "Passive");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_click_row, "action", "Click");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_safe_row, "action", "Safe");

            SendStinkyResourceEvent(false, GlobalStat.money_inc_from_ads, "action", "Adwatch");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_mall, "inapp", "Shopping Mall Golden");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_press, "inapp", "Money Press");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_deposit, "inapp", "Bank Depository");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_mmm, "inapp", "MMM");

            SendStinkyResourceEvent(false, GlobalStat.money_inc_doublemoney, "inapp", "Double your cash");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_from_double_revenue, "inapp", "Double earning speed");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_lostofmoney, "inapp", "Get bequest");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_lottery, "inapp", "Win a Lottery");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_cutamelon, "inapp", "Get much bigger cash");

            SendStinkyResourceEvent(false, GlobalStat.money_inc_join_group, "action", "Join group");
            SendStinkyResourceEvent(false, GlobalStat.money_inc_invite_friends, "action", "Invite friend");
        }

        SendInterstitialRequestes(GlobalStat.interstitial_shown_request, GlobalStat.adsShown);

        // Has to stay after every send above that reads these counters.
        ClearSessionData();

        GlobalStat.money_end_total = GlobalStat.money;

    }

    /// <summary>
    /// Sends one "Money dec" event per stored bucket. Each event carries the previous session's
    /// number, category, level label, action count, upgrade number and split money. The dictionary
    /// is then cleared, so each bucket is sent once. A null or empty dictionary sends nothing.
    /// </summary>
    public void SendMoneyDec()
    {
        if (GlobalStat.MoneyDecDictMain != null && GlobalStat.MoneyDecDictMain.Count > 0)
        {
            foreach (var item in GlobalStat.MoneyDecDictMain)
            {
                if (item.Value == null) continue;

                Dictionary<string, string> dict = StandartStatData(false);
                MoneyDecAgregation value = item.Value;
                dict.Add("Category", value.category);
                dict.Add("Level", value.KeyLvl);
                dict.Add("Action count", value.ActionCount.ToString());
                dict.Add("Upgrade num", value.UpgLvl.ToString());
                // A social ID captured by AgreGation replaces any ID that StandartStatData added.
                if (!string.IsNullOrEmpty(value.SocialID))
                {
                    if (!dict.ContainsKey("Social ID"))
                        dict.Add("Social ID", value.SocialID);
                    else
                        dict["Social ID"] = value.SocialID;
                }
                AddStinkyAttribute(dict, "Money", value.Money);

                SendLocalyticsEvent("Money dec", dict);

            }


            Debug.Log(GlobalStat);
            Debug.Log(GlobalStat.MoneyDecDictMain);

            GlobalStat.MoneyDecDictMain.Clear();
        }
    }

    /// <summary>
    /// Sends the interstitial request and shown counts with the current session number, and skips
    /// the event when both are zero. A VK profile takes priority over a Facebook one for the social
    /// ID, and the connection state is not checked here.
    /// </summary>
    private void SendInterstitialRequestes(int value, int wasShown)
    {
        if (value == 0 && wasShown == 0)
        {
            return;
        }

        Dictionary<string, string> dict = new Dictionary<string, string>()
        {
            { "Session num", GlobalStat.session_num.ToString() },
            { "Query count", value.ToString() },
            { "Shown count", wasShown.ToString() }
        };

        if (GlobalStat.vkProfile != null || GlobalStat.FbProfile != null)
        {


            if (GlobalStat.vkProfile != null && !dict.ContainsKey("Social ID"))
            {
                dict.Add("Social ID", GlobalStat.vkProfile.vkId);
            }
            else if (GlobalStat.FbProfile != null && !dict.ContainsKey("Social ID"))
            {
                dict.Add("Social ID", GlobalStat.FbProfile.Id);
            }
        }

        SendLocalyticsEvent("Interstitial Test", dict);
    }

    /// <summary>
    /// Sends a GameAnalytics resource event with an amount that fits a float. The value is divided
    /// by 1e10 while it is at least 1e10, adding 9 to power each time, and the currency name gets
    /// one "x" per step plus one. Example: 3.5e21 becomes 3.5e11 and then 35, with power 18 and
    /// currency "xxx". Anything below 1e10, negatives included, stays as it is with currency "x".
    /// sink chooses the sink flow, otherwise the source flow.
    /// </summary>
    public void SendStinkyResourceEvent(bool sink, double value, string type, string name)
    {
        int power = 0;
        bool isFull = false;
        while (!isFull)
        {
            isFull = value / 1e+10 < 1;
            if (!isFull)
            {
                power += 9;
                value /= 1e+10;
            }
        }

        var currencyName = string.Empty;
        for (int i = 0; i <= power; i += 9)
        {
            currencyName += "x";
        }

        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(sink ? GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink : GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, currencyName, (float)value, type, name);
    }

    /// <summary>
    /// Stores the absolute value of number under exactly one of three keys chosen by magnitude,
    /// writing 0.0 to the other two. Values below 1e13 go raw into "+0", values below 1e25 are
    /// divided by 1e13 into "+12", and larger ones are divided by 1e25 into "+24". Example: -2.5e14
    /// becomes 2.5e14 and writes "+0"=0.0, "+12"=25.0, "+24"=0.0. Keys are set through the indexer,
    /// so existing ones are overwritten.
    /// </summary>
    public void AddStinkyAttribute(Dictionary<string, string> dict, string name, double number)
    {
        if (number < 0)
        {
            number *= -1;
        }

        var zero = 0.0;
        var twelve = 0.0;
        var twentyFour = 0.0;

        if (number < 1e13)
        {
            zero = number;
        }
        else if (number < 1e25)
        {
            twelve = (number / 1e13);
        }
        else
        {
            twentyFour = (number / 1e25);
        }


        dict["" + name + " +0"] = zero.ToString("0.0");
        dict["" + name + " +12"] = twelve.ToString("0.0");
        dict["" + name + " +24"] = twentyFour.ToString("0.0");

    }

    /// <summary>
    /// Reports one upgrade purchase. For a "bu" purchase with upgrade 2 at level 1 it calls
    /// SendEarnEvent. Localytics gets a "Money dec" event whose category name comes from the codes
    /// pu, su and bu. GameAnalytics gets a start and a complete progression plus a sink resource
    /// event labelled "upgrade X level".
    /// </summary>
    public void SendMoneyDecEvent(string category, double money, int upgrade_num, int level)
    {
        if (appsFlyerEnabled)
        {
            if (category == "bu")
            {

                if (upgrade_num == 2 && level == 1)
                {
                    SendEarnEvent();
                }
            }
        }

        if (localyticsEnabled)
        {
            Dictionary<string, string> dict = StandartStatData();

            string categoryName = null;
            // Only these three codes get a name.
            switch (category)
            {
                case "pu":
                    categoryName = "Business";
                    break;
                case "su":
                    categoryName = "Reputation";
                    break;
                case "bu":
                    categoryName = "Building";
                    break;
            }

            if (fbConnector.Connected.Value && GlobalStat.FbProfile != null && GlobalStat.FbProfile.Id != null && !dict.ContainsKey("Social ID"))
            {
                dict.Add("Social ID", GlobalStat.FbProfile.Id);
            }

            if (VkConnector.Connected.Value && GlobalStat.vkProfile != null && GlobalStat.vkProfile.vkId != null && !dict.ContainsKey("Social ID"))
            {
                dict.Add("Social ID", GlobalStat.vkProfile.vkId);
            }
            dict.Add("Category", categoryName);
            dict.Add("Upgrade num", upgrade_num.ToString());
            dict.Add("Level", level.ToString());
            AddStinkyAttribute(dict, "Money", money);
            SendLocalyticsEvent("Money dec", dict);
        }

        if (gameanalyticsEnabled)
        {
            switch (category)
            {
                case "pu":
                    {
                        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart,
                                   "Business", upgrade_num.ToString(), level.ToString());

                        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete,
                                    "Business", upgrade_num.ToString(), level.ToString());

                        SendStinkyResourceEvent(true, money, "Business", upgrade_num.ToString() + " X " + level.ToString());

                    }
                    break;
                case "su":
                    {
                        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart,
                           "Reputation", upgrade_num.ToString(), level.ToString());

                        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete,
                            "Reputation", upgrade_num.ToString(), level.ToString());
                        SendStinkyResourceEvent(true, money, "Reputation", upgrade_num.ToString() + " X " + level.ToString());

                    }
                    break;
                // Buildings also send a "Heavy Action test" progression: its start is keyed by
                // upgrade and building number, its complete by building number and "0". They also
                // set custom dimension 01 from heavyActionDim for upgrade_num.
                case "bu":
                    {
                        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart,
                        "Building", upgrade_num.ToString(), level.ToString());

                        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart
                            , "Heavy Action test", upgrade_num.ToString(), (GlobalStat.GetBillNumber() + 1).ToString());

                        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete,
                            "Building", upgrade_num.ToString(), level.ToString());

                        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete
                            , "Heavy Action test", (GlobalStat.GetBillNumber() + 1).ToString(), "0");
                        SendStinkyResourceEvent(true, money, "Building", upgrade_num.ToString() + " X " + level.ToString());
                        // DimFromDict returns null for upgrade numbers below 1, the smallest key.
                        GameAnalyticsSDK.GameAnalytics.SetCustomDimension01(DimFromDict(upgrade_num, heavyActionDim));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Reports the tutorial step and elapsed seconds to each enabled SDK; the GameAnalytics design
    /// event name includes the step number.
    /// </summary>
    public void SendTutorEvent(int step, System.TimeSpan time)
    {
        if (localyticsEnabled)
        {
            Dictionary<string, string> dict = StandartStatData();
            dict.Add("Step number", step.ToString());
            dict.Add("Time", time.TotalSeconds.ToString());
            SendLocalyticsEvent("Tutorial", dict);
        }

        if (gameanalyticsEnabled)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial Step " + step.ToString(), (float)time.TotalSeconds);
        }
    }

    /// <summary>
    /// Loading is "Failed" only for AdvertState.Failed; Closed, Clicked and Finished all count as
    /// "Loaded". An empty source is reported as "Unknown" to Localytics but used as it is in the
    /// design event name.
    /// </summary>
    public void SendVideoEvent(string source, AdvertState status)
    {
        Dictionary<string, string> dict = StandartStatData();
        dict.Add("Category", "Ad2App Video");
        dict.Add("Provider name", string.IsNullOrEmpty(source) ? "Unknown" : source);
        dict.Add("Status", status.ToString());
        dict.Add("Loading", status == AdvertState.Failed ? "Failed" : "Loaded");
        SendLocalyticsEvent("Advertisment", dict);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent((source + " Video " + status));
    }

    /// <summary>
    /// Reports a crystal gain. The count arrives as a string and is passed through unchanged to
    /// both SDKs.
    /// </summary>
    public void CrystalsInc(string category, string name, string CrystalCount)
    {
        Dictionary<string, string> dict = StandartStatData();
        dict.Add("Category", category);
        dict.Add("Name ", name);
        dict.Add("Crystals Count", CrystalCount);
        SendLocalyticsEvent("Crystal inc", dict);
        Debug.Log("Crystal inc sending. Category " + category + " count " + CrystalCount);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Crystal inc " + category + " " + name);

    }

    public void CrystalDec(string type, string name, string category, string upgrNum, string level, double crystals)
    {
        Dictionary<string, string> dict = StandartStatData();
        dict.Add("Type ", type);
        dict.Add("Category", category);
        dict.Add("Name", name);
        dict.Add("Upgrade num", upgrNum);
        dict.Add("Level", level);
        // Formatted with the current culture, so the decimal separator follows the device locale.
        dict.Add("Crystals Count", crystals.ToString(System.Globalization.CultureInfo.CurrentCulture));

        if (GlobalStat.FbProfile != null && fbConnector.Connected.Value && GlobalStat.FbProfile.Id != null && !dict.ContainsKey("Social ID"))
        {
            dict.Add("Social ID", GlobalStat.FbProfile.Id);
        }

        if (GlobalStat.vkProfile != null && VkConnector.Connected.Value && GlobalStat.vkProfile.vkId != null && !dict.ContainsKey("Social ID"))
        {
            dict.Add("Social ID", GlobalStat.vkProfile.vkId);
        }

        SendLocalyticsEvent("Crystal dec", dict);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Crystal dec " + category + " " + name);
    }

    /// <summary>
    /// Normalizes "image" and "video" to capitalized names. "Rewarded" or "reward" is filed under
    /// the video category; any other type goes under "Ad2App Int " plus the type. The design event
    /// joins type and state with no separator, so source "X", type "image" and Closed give "X int
    /// ImageClosed".
    /// </summary>
    public void SendInterstitialEvent(string source, string type, AdvertState state)
    {
        if (type == "image")
        {
            type = "Image";
        }

        if (type == "video")
        {
            type = "Video";
        }

        Dictionary<string, string> dict = StandartStatData();
        dict.Add("Category", (type == "Rewarded" || type == "reward") ? "Ad2App Video" : ("Ad2App Int " + type));
        dict.Add("Provider name", string.IsNullOrEmpty(source) ? "Unknown" : source);
        dict.Add("Loading", state == AdvertState.Failed ? "Failed" : "Loaded");
        dict.Add("Status", state.ToString());

        if (fbConnector.Connected.Value && GlobalStat.FbProfile != null && GlobalStat.FbProfile.Id != null && !dict.ContainsKey("Social ID"))
        {
            dict.Add("Social ID", GlobalStat.FbProfile.Id);
        }

        if (VkConnector.Connected.Value && GlobalStat.vkProfile != null && GlobalStat.vkProfile.vkId != null && !dict.ContainsKey("Social ID"))
        {
            dict.Add("Social ID", GlobalStat.vkProfile.vkId);
        }

        SendLocalyticsEvent("Advertisment", dict);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(source + " int " + type + state.ToString());
    }

    /// <summary>
    /// Banner counterpart of SendVideoEvent, except that source is sent as given even when empty.
    /// </summary>
    public void SendBannerEvent(string source, AdvertState status)
    {
        Dictionary<string, string> dict = StandartStatData();
        dict.Add("Category", "Ad2App Banner");
        dict.Add("Provider name", source);
        dict.Add("Status", status.ToString());
        dict.Add("Loading", status == AdvertState.Failed ? "Failed" : "Loaded");

        if (fbConnector.Connected.Value && GlobalStat.FbProfile != null && GlobalStat.FbProfile.Id != null && !dict.ContainsKey("Social ID"))
        {
            dict.Add("Social ID", GlobalStat.FbProfile.Id);
        }

        if (VkConnector.Connected.Value && GlobalStat.vkProfile != null && GlobalStat.vkProfile.vkId != null && !dict.ContainsKey("Social ID"))
        {
            dict.Add("Social ID", GlobalStat.vkProfile.vkId);
        }

        SendLocalyticsEvent("Advertisment", dict);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(source + " Banner " + status);
    }

    /// <summary>
    /// Outside the editor, drops a stored VK profile that has no ID, then waits for the first true
    /// value from the connector's Connected stream. It then fetches the profile, stores it in
    /// GlobalStat, copies the present fields into Localytics profile attributes and refreshes the
    /// custom dimensions.
    /// </summary>
    public void WatchVKLogin()
    {
        if (Application.isEditor) return;

        if (GlobalStat.vkProfile != null && string.IsNullOrEmpty(GlobalStat.vkProfile.vkId))
        {
            GlobalStat.vkProfile = null;
        }
        VkConnector.Connected.First(b => b).Subscribe(_ =>
        {
            VkConnector.GetUserProfile(info =>
            {
                GlobalStat.vkProfile = info;
                SetProfile("Gender", info.gender.ToString());
                if (info.firstName != null)
                    SetProfile("First name", info.firstName);
                if (info.lastName != null)
                    SetProfile("Lst name", info.lastName);
                // An age of 0 is treated as unknown and is not sent.
                if (info.age != 0)
                    SetProfile("Age", info.age.ToString());
                if (info.country != null)
                    SetProfile("Country", info.country);
                if (info.town != null)
                    SetProfile("Town", info.town);
                if (info.vkId != null)
                    SetProfile("Social ID", info.vkId);
                UpdateCustomDimensions();
            });
        }
        );
    }

    /// <summary>
    /// Synchronous counterpart of WatchVKLogin. It uses the Facebook profile already in GlobalStat,
    /// and only while the connector reports connected; unlike the VK path it also runs in the
    /// editor. Any non-null gender other than "male" is sent as "Female".
    /// </summary>
    public void WatchFbLogin()
    {
        if (GlobalStat.FbProfile != null && string.IsNullOrEmpty(GlobalStat.FbProfile.Id))
        {
            GlobalStat.FbProfile = null;
        }
        if (fbConnector.Connected.Value && GlobalStat.FbProfile != null)
        {
            var info = GlobalStat.FbProfile;
            if (info.gender != null)
                SetProfile("Gender", info.gender.Equals("male") ? "Male" : "Female");
            if (info.firstName != null)
                SetProfile("First name", info.firstName);
            if (info.lastName != null)
                SetProfile("Lst name", info.lastName);
            if (info.age != null)
                SetProfile("Age", info.age);
            if (info.locale != null)
                SetProfile("Country", info.locale);
            if (info.Id != null)
                SetProfile("Social ID", info.Id);
            UpdateCustomDimensions();
        }
    }

    /// <summary>
    /// Bucket tables for DimFromDict, where each key is the lower bound of its label and values
    /// below the smallest key get null. This table buckets VK age for the Localytics Age dimension;
    /// ages from 57 up give "57+".
    /// </summary>
    private static readonly Dictionary<int, string> ageDimDict = new Dictionary<int, string>
    {
        { 1, "1-10" },
        { 11, "11-18" },
        { 19, "19-24" },
        { 25, "25-35" },
        { 36, "36-56" },
        { 57, "57+" }
    };

    /// <summary>
    /// Age buckets for GameAnalytics dimension 02 in UpdateVk; ages from 46 up give "46+".
    /// </summary>
    private static readonly Dictionary<int, string> ageDimDictGameAnalytics = new Dictionary<int, string>
    {
        { 0, "0-15" },
        { 16, "16-20" },
        { 21, "21-25" },
        { 26, "26-30" },
        { 31, "31-35" },
        { 36, "36-40" },
        { 41, "41-45" },
        { 46, "46+" }
    };

    /// <summary>
    /// Upgrade-number buckets for GameAnalytics dimension 01. Values 19 to 22 share a label, and 23
    /// and above all give "23-24".
    /// </summary>
    private static readonly Dictionary<int, string> heavyActionDim = new Dictionary<int, string>
    {
        { 1, "1" },
        { 2, "2" },
        { 3, "3" },
        { 4, "4" },
        { 5, "5" },
        { 6, "6" },
        { 7, "7" },
        { 8, "8" },
        { 9, "9" },
        { 10, "10" },
        { 11, "11" },
        { 12, "12" },
        { 13, "13" },
        { 14, "14" },
        { 15, "15" },
        { 16, "16" },
        { 17, "17" },
        { 18, "18" },
        { 19, "19-22" },
        { 23, "23-24" }
    };



    /// <summary>
    /// Payment-count buckets. Values 21 to 29 give "21-30", and 30 and above give "30+", so 30
    /// itself is "30+".
    /// </summary>
    private static readonly Dictionary<int, string> paymentDimDict = new Dictionary<int, string>
    {
        { 0, "0" },
        { 1, "1" },
        { 2, "2" },
        { 3, "3" },
        { 4, "4" },
        { 5, "5" },
        { 6, "6" },
        { 7, "7" },
        { 8, "8" },
        { 9, "9" },
        { 10, "10" },
        { 11, "11-20" },
        { 21, "21-30" },
        { 30, "30+" }
    };

    /// <summary>
    /// Session-number buckets. Both 0 and 1 map to "1", and 801 and above map to "800+".
    /// </summary>
    private static readonly Dictionary<int, string> sessionNumDict = new Dictionary<int, string>
    {
        { 0, "1" },
        { 1, "1" },
        { 2, "2" },
        { 3, "3" },
        { 4, "4" },
        { 5, "5" },
        { 6, "6-10" },
        { 11, "11-25" },
        { 26, "26-50" },
        { 51, "51-100" },
        { 101, "101-200" },
        { 201, "201-400" },
        { 401, "401-800" },
        { 801, "800+" }
    };

    /// <summary>
    /// Real-revenue buckets in USD. The tiny key separates exactly 0 from any positive amount, so
    /// 0.3 gives "0-0.5".
    /// </summary>
    private static readonly Dictionary<double, string> cashDimDict = new Dictionary<double, string>
    {
        { 0, "0" },
        { 0.0000000001, "0-0.5" },
        { 0.5, "0.5-1" },
        { 1, "1-1.5" },
        { 1.5, "1.5-2" },
        { 2, "2-3" },
        { 3, "3-5" },
        { 5, "5-10" },
        { 10, "10-20" },
        { 20, "20-30" },
        { 30, "30+" }
    };

    /// <summary>
    /// Invited-friends buckets; 100 and above give "100+".
    /// </summary>
    private static readonly Dictionary<int, string> friendInviteDimDict = new Dictionary<int, string>
    {
        { 0, "0" },
        { 1, "1" },
        { 2, "2-5" },
        { 6, "6-10" },
        { 11, "11-25" },
        { 26, "26-50" },
        { 51, "51-100" },
        { 100, "100+" }
    };

    /// <summary>
    /// Returns the label of the last entry, in enumeration order, whose key is at most number. With
    /// keys listed in ascending order, that is the bucket containing number. Example: 7 with
    /// sessionNumDict matches keys 0 to 6 but not 11, giving "6-10". A number below every key
    /// returns null.
    /// </summary>
    private static string DimFromDict(int number, Dictionary<int, string> dict)
    {
        string value = null;
        foreach (var pair in dict)
        {
            if (pair.Key <= number)
            {
                value = pair.Value;
            }
        }
        return value;
    }

    /// <summary>
    /// Same lookup for double keys, used with cashDimDict.
    /// </summary>
    private static string DimFromDict(double number, Dictionary<double, string> dict)
    {
        string value = null;
        foreach (var pair in dict)
        {
            if (pair.Key <= number)
            {
                value = pair.Value;
            }
        }
        return value;
    }



    /// <summary>
    /// Sets dimensions from the stored VK profile, labelling the listed IDs "Developer" in place of
    /// their gender. With GameAnalytics enabled it sets dimension 02 to the age bucket, or
    /// "Unknown" for age 0, and dimension 03 to the gender. Without a profile, both become
    /// "Unknown" and nothing goes to Localytics. With a profile, Localytics gets the social network
    /// when either connector is connected, the age bucket when known, and the gender unless it is
    /// unknown.
    /// </summary>
    private void UpdateVk()
    {
        VKProfileInfo info = GlobalStat.vkProfile;
        bool Developer = false;

        if (info != null)
        {
            switch (info.vkId)
            {
                case "100000001":
                    Debug.Log("gender developer id: " + info.vkId);
                    Developer = true;
                    break;
                case "100000002":
                    Debug.Log("gender developer id: " + info.vkId);
                    Developer = true;
                    break;
                case "100000003":
                    Debug.Log("gender developer id: " + info.vkId);
                    Developer = true;
                    break;
                case "100000004":
                    Debug.Log("gender developer id: " + info.vkId);
                    Developer = true;
                    break;
                case "100000005":
                    Debug.Log("gender developer id: " + info.vkId);
                    Developer = true;
                    break;
            }
        }




        if (gameanalyticsEnabled)
        {
            if (info != null)
            {
                // Ages of 0 and above always find a bucket, since the smallest key is 0, and
                // negative ages get null. The age check below is what turns 0 into "Unknown".
                var availableGADimensions = DimFromDict(info.age, ageDimDictGameAnalytics);
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension02(!string.IsNullOrEmpty(availableGADimensions) && info.age != 0 ? availableGADimensions : "Unknown");
                Debug.Log("#GA Age " + info.age + "(" + availableGADimensions + ")");

                if (Developer)
                {
                    GameAnalyticsSDK.GameAnalytics.SetCustomDimension03("Developer");
                }
                else if (info.gender != VKProfileInfo.Gender.Unknown)
                    GameAnalyticsSDK.GameAnalytics.SetCustomDimension03(info.gender == VKProfileInfo.Gender.Male ? "Male" : "Female");
                else
                    GameAnalyticsSDK.GameAnalytics.SetCustomDimension03("Unknown");
            }
            else
            {
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension02("Unknown");
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension03("Unknown");
            }
        }


        if (info == null) return;

        if (Social != null)
        {
            if (VkConnector.Connected.Value || fbConnector.Connected.Value)
            {
                Debug.Log("Social Net " + Social);
                SetCustomDim(CustomDimensions.SocialNet, Social);
            }
        }

        if (info.age != 0)
        {
            SetCustomDim(CustomDimensions.Age, DimFromDict(info.age, ageDimDict));
        }

        if (Developer)
        {
            SetCustomDim(CustomDimensions.Gender, "Developer");
        }
        else if (info.gender != VKProfileInfo.Gender.Unknown)
        {
            SetCustomDim(CustomDimensions.Gender, info.gender.ToString());
        }
    }

    /// <summary>
    /// Facebook counterpart of UpdateVk. Age is already a string and is used as it is for both
    /// SDKs, and any non-null gender other than "male" counts as "Female".
    /// </summary>
    private void updateFB()
    {
        var info = GlobalStat.FbProfile;
        bool Developer = false;

        if (info != null)
        {
            switch (info.Id)
            {
                case "100000000000001":
                    Debug.Log("gender developer id: " + info.Id);
                    Developer = true;
                    break;
                case "100000000000002":
                    Debug.Log("gender developer id: " + info.Id);
                    Developer = true;
                    break;
            }
        }

        if (gameanalyticsEnabled)
        {

            if (info != null)
            {
                var availableGADimensions = info.age;
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension02(!string.IsNullOrEmpty(availableGADimensions) && info.age != null ? availableGADimensions : "Unknown");
                Debug.Log("#GA Age " + info.age + "(" + availableGADimensions + ")");

                if (Developer)
                {
                    GameAnalyticsSDK.GameAnalytics.SetCustomDimension03("Developer");
                }
                else if (info.gender != null)
                    GameAnalyticsSDK.GameAnalytics.SetCustomDimension03(info.gender.Equals("male") ? "Male" : "Female");
                else
                    GameAnalyticsSDK.GameAnalytics.SetCustomDimension03("Unknown");
            }
            else
            {
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension02("Unknown");
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension03("Unknown");
            }
        }


        if (info == null) return;

        if (info.age != null)
        {
            SetCustomDim(CustomDimensions.Age, info.age);
        }

        if (Social != null)
        {
            if (VkConnector.Connected.Value || fbConnector.Connected.Value)
            {
                Debug.Log("Social Net " + Social);
                SetCustomDim(CustomDimensions.SocialNet, Social);
            }
        }

        if (Developer)
        {
            SetCustomDim(CustomDimensions.Gender, "Developer");
        }
        else if (info.gender != null)
        {
            SetCustomDim(CustomDimensions.Gender, info.gender.Equals("male") ? "Male" : "Female");

        }
    }

    /// <summary>
    /// Outside the editor, recomputes every Localytics custom dimension from GlobalStat: session,
    /// payment, revenue and invite buckets, plus building, passive and safe levels as plain
    /// numbers. It sets GameAnalytics dimension 01 from the bill upgrade number, then adds the
    /// profile-based dimensions for the chosen network.
    /// </summary>
    public void UpdateCustomDimensions()
    {
        if (Application.isEditor) return;

        SetCustomDim(CustomDimensions.SessionNumber, DimFromDict(GlobalStat.session_num, sessionNumDict));
        SetCustomDim(CustomDimensions.PaymentCount, DimFromDict(GlobalStat.paymentCount, paymentDimDict));
        SetCustomDim(CustomDimensions.GetCash, DimFromDict(GlobalStat.totalRealRevenueGain, cashDimDict));
        SetCustomDim(CustomDimensions.NumberOfInvitedFriends, DimFromDict(GlobalStat.totalFriendsInvited, friendInviteDimDict));
        SetCustomDim(CustomDimensions.Bu, (GlobalStat.GetBillNumber() + 1).ToString());
        SetCustomDim(CustomDimensions.Pu, GlobalStat.GetMaxPassiveUpgrade().ToString());
        SetCustomDim(CustomDimensions.Su, GlobalStat.GetMaxSafeUpgrade().ToString());
        GameAnalyticsSDK.GameAnalytics.SetCustomDimension01(DimFromDict(GlobalStat.GetBillUpgradeNumber(), heavyActionDim));
        if (Social == "vk")
        {
            UpdateVk();
        }
        else if (Social == "fb")
        {
            updateFB();
        }

    }

    /// <summary>
    /// Refreshes all dimensions and stores the invite total as a profile attribute.
    /// </summary>
    public void FriendInvetedChanged()
    {
        UpdateCustomDimensions();

        SetProfile("Number of invited friends", GlobalStat.totalFriendsInvited);
    }

    /// <summary>
    /// Convert.ToInt64 rounds to the nearest whole number with halves going to even, so 12.5 is
    /// stored as 12 and 13.5 as 14.
    /// </summary>
    public void ProfileSend()
    {
        SetProfile("Get Cash", System.Convert.ToInt64(GlobalStat.CounRealMoney));
    }
    /// <summary>
    /// Updates only the revenue bucket dimension; SendRevenue and SendAdsRevenue call it after
    /// adding revenue.
    /// </summary>
    public void RevenueChanged()
    {
        if (Application.isEditor) return;

        SetCustomDim(CustomDimensions.GetCash, DimFromDict(GlobalStat.totalRealRevenueGain, cashDimDict));
    }

    /// <summary>
    /// Stores the payment count attribute and its bucket. In the purchase path, SendDonateEvent has
    /// already incremented the count before SendRevenue calls this.
    /// </summary>
    public void PaymentCountChanged()
    {
        SetProfile("Payment count", GlobalStat.paymentCount);
        SetCustomDim(CustomDimensions.PaymentCount, DimFromDict(GlobalStat.paymentCount, paymentDimDict));
    }

    /// <summary>
    /// Achievement event made of the common attributes plus the achievement name.
    /// </summary>
    public void SendAchievementUnlocked(string achievementName)
    {
        var param = StandartStatData();
        param["Name"] = achievementName;
        SendLocalyticsEvent("Achievement", param);
    }

    /// <summary>
    /// Ad lifecycle states; only Failed is reported as a failed load.
    /// </summary>
    public enum AdvertState
    {
        Closed,
        Clicked,
        Failed,
        Finished
    }

    /// <summary>
    /// Each member's integer value is the Localytics custom dimension index, from Bu at 0 to
    /// SocialNet at 9. Reordering or inserting members changes which dimension receives each value.
    /// </summary>
    private enum CustomDimensions
    {
        Bu, Su, Pu, SessionNumber, Age, Gender,
        PaymentCount, GetCash, NumberOfInvitedFriends,
        SocialNet
    }

    /// <summary>
    /// Logs one Localytics dimension and sets it by its enum index.
    /// </summary>
    private void SetCustomDim(CustomDimensions dim, string value)
    {
        Debug.Log("Localytics setting custom dim: " + dim + " " + (int)dim + " to value: " + value);
        LocalyticsUnity.Localytics.SetCustomDimension((int)dim, value);
    }
    /// <summary>
    /// Sets the name and age attributes only when Localytics is enabled, skipping null arguments.
    /// </summary>
    public void SendUserProfile(string first_name, string last_name, string age)
    {
        if (localyticsEnabled)
        {
            if (first_name != null)
            {
                SetProfile("First name", first_name);
            }
            if (last_name != null)
            {
                SetProfile("Last name", last_name);
            }
            if (age != null)
            {
                SetProfile("Age", age);
            }
        }

    }

    public void SendDonateEvent(string offer, string revenue, string currency, string curCrystal, string origin, string bonusType, string jailbroken, string Detail)
    {
        if (Application.isEditor) return;

        GlobalStat.paymentCount++;
        GlobalStat.CounRealMoney += System.Convert.ToDouble(revenue);
        ProfileSend();
        Debug.Log("String revenu " + revenue);
        StartCoroutine(SendRevenue(offer, curCrystal, revenue, currency, true, origin, bonusType, jailbroken, Detail));
    }

    /// <summary>
    /// Only builds the exchange-rate query string for one currency code; ConvertCurrencyCoro makes
    /// the request.
    /// </summary>
    private string MakeCurrenciesRequest(string currency)
    {
        var url = string.Format(
            "http://apilayer.net/api/live?access_key=YOUR_APILAYER_ACCESS_KEY&currencies={0}",
            currency);
        if (loggingEnabled) Debug.Log("currency request for " + currency);
        return url;
    }
    public void FriendInvited()
    {
        UpdateCustomDimensions();
    }
    /// <summary>
    /// Converts revenue to USD with a rate lookup and always hands the result to callback. USD
    /// skips the request. For any other currency, the quote for USD paired with that currency is
    /// read and the amount is divided by it, so 10 with a quote of 0.8 gives 12.5.
    /// </summary>
    private IEnumerator ConvertCurrencyCoro(string currency, float revenue, System.Action<float> callback)
    {
        float usdRevenue = revenue;
        if (currency != "USD")
        {
            WWW request = new WWW(MakeCurrenciesRequest(currency));
            yield return request;
            if (loggingEnabled) Debug.Log("currency response: " + request.text);
            // A failed request, or a reply with no rate for the currency, leaves the revenue unconverted.
            var usdFromCurr = string.IsNullOrEmpty(request.error) ? SimpleJSON.JSON.Parse(request.text)["quotes"]["USD" + currency].AsFloat : 0f;
            if (usdFromCurr > 0)
            {
                usdRevenue = (1.0f / usdFromCurr) * usdRevenue;
            }
            else
            {
                Debug.LogError("currency convertion failed");
            }
            request.Dispose();
        }
        callback(usdRevenue);
    }

    /// <summary>
    /// Reports ad revenue that is already in USD. Converting with "USD" returns the amount
    /// unchanged; it is then added to totalRealRevenueGain and sent as a "Revenue" event with the
    /// Cur label.
    /// </summary>
    private IEnumerator SendAdsRevenue(string name, float revenueUSD, string Cur)
    {
        float revenue = revenueUSD;
        Debug.Log("revenue before: " + revenue);
        yield return StartCoroutine(ConvertCurrencyCoro("USD", revenue, val => revenue = val));
        Debug.Log("revenue after: " + revenue);

        GlobalStat.totalRealRevenueGain += revenue;

        RevenueChanged();

        Dictionary<string, string> param = StandartStatData();
        param.Add("Type", "Advertisment");
        param.Add("Name", name);
        param.Add("Cash", revenue.ToString());
        param.Add("Currency = ", Cur);


        if (fbConnector.Connected.Value && GlobalStat.FbProfile != null && GlobalStat.FbProfile.Id != null && !param.ContainsKey("Social ID"))
        {
            param.Add("Social ID", GlobalStat.FbProfile.Id);
        }

        if (VkConnector.Connected.Value && GlobalStat.vkProfile != null && GlobalStat.vkProfile.vkId != null && !param.ContainsKey("Social ID"))
        {
            param.Add("Social ID", GlobalStat.vkProfile.vkId);
        }

        SendLocalyticsEvent("Revenue", param);
        int revenueRounded = (int)(revenue * 100);
    }

    /// <summary>
    /// The single exit point for Localytics events in this class. clv is the customer value
    /// increase and is 0 unless given.
    /// </summary>
    private void SendLocalyticsEvent(string name, Dictionary<string, string> dict, long clv = 0)
    {
        var logString = "localytics sending event: " + name + " " + (clv > 0 ? "ltv:" + clv + " " : string.Empty);
        foreach (KeyValuePair<string, string> entry in dict)
        {
            logString += string.Format(entry.Key.ToString() + ":" + entry.Value.ToString() + " ");
        }



        LocalyticsUnity.Localytics.TagEvent(name, dict, clv);
    }

    /// <summary>
    /// Reports a purchase. It updates the payment attributes, converts revenue to USD, keeps 70
    /// percent when storeDebuff is set and adds the result to totalRealRevenueGain. It then sends a
    /// "Revenue" event with the amount floored to cents: 4.99 USD becomes 3.493, so Cash is "3.49"
    /// and the customer value is 349. The first purchase sets "Purchase dates", and later ones add
    /// the date to that set; GameAnalytics gets a business event in cents.
    /// </summary>
    private IEnumerator SendRevenue(string offer, string curCristal, string revenue, string currency, bool storeDebuff,
                                        string origin, string bonusType, string jailbroken, string Detail)
    {
        PaymentCountChanged();

        float usdRevenue = float.Parse(revenue);
        Debug.Log("revenue before: " + usdRevenue);
        yield return StartCoroutine(ConvertCurrencyCoro(currency, usdRevenue, val => usdRevenue = val));
        Debug.Log("revenue after: " + usdRevenue);

        if (storeDebuff)
        {
            usdRevenue *= 0.7f;
        }

        Debug.Log("Store Debuf " + usdRevenue);

        GlobalStat.totalRealRevenueGain += usdRevenue;

        RevenueChanged();

        Dictionary<string, string> param = StandartStatData();
        param.Add("Type", "Inapp");
        param.Add("Name", offer);



        // Floors to whole cents, so the sent amount is never rounded up.
        int x = Mathf.FloorToInt(usdRevenue * 100);
        Debug.Log(" a " + x);
        float z = x / 100f;
        param.Add("Cash", (z).ToString("F"));
        Debug.Log(" Cash " + z.ToString() + " Cash " + z.ToString("F"));
        param.Add("Currency", curCristal);
        param.Add("Detail", Detail);
        param.Add("Hacked", jailbroken);
        if (fbConnector.Connected.Value && GlobalStat.FbProfile != null && GlobalStat.FbProfile.Id != null && !param.ContainsKey("Social ID"))
        {
            param.Add("Social ID", GlobalStat.FbProfile.Id);
        }

        if (VkConnector.Connected.Value && GlobalStat.vkProfile != null && GlobalStat.vkProfile.vkId != null && !param.ContainsKey("Social ID"))
        {
            param.Add("Social ID", GlobalStat.vkProfile.vkId);
        }
        // Customer value increase, in cents.
        SendLocalyticsEvent("Revenue", param, Mathf.FloorToInt(usdRevenue * 100));


        Debug.Log("===========GlobalStat.inappPurchased=========" + GlobalStat.inappPurchased);
        // inappPurchased marks the first purchase, which sets the attribute; later purchases add
        // to it instead. This class sets the flag here and never clears it.
        if (!GlobalStat.inappPurchased)
        {
            GlobalStat.inappPurchased = true;
            SetProfile("Purchase dates", System.DateTime.UtcNow.ToShortDateString());
        }
        else
        {
            LocalyticsUnity.Localytics.AddProfileAttributesToSet("Purchase dates", new string[] { System.DateTime.UtcNow.Date.ToShortDateString() },
                LocalyticsUnity.Localytics.ProfileScope.Application);
        }

        if (gameanalyticsEnabled)
        {
            // The int cast truncates toward zero, which matches the floored cents above for
            // positive amounts.
            GameAnalyticsSDK.GameAnalytics.NewBusinessEvent("USD", (int)(usdRevenue * 100), origin, offer, "cash");
            Debug.Log("#GA Business Event: " + ((int)(usdRevenue * 100)).ToString() +
                ", itemType " + bonusType + ", offer " + offer + ", origin " + origin);
        }

    }
    /// <summary>
    /// Only logs, outside the editor and when logging is on. SendMoneyDecEvent calls it for
    /// building upgrade 2 at level 1.
    /// </summary>
    public void SendEarnEvent()
    {
        if (Application.isEditor) return;

        if (loggingEnabled) Debug.Log("appsflyer gazelki called");
    }

    /// <summary>
    /// Begins a session. After install it first closes the previous session with SendSessionEnd; on
    /// the first run it sends the install event instead. It then sets the session dimension, tags
    /// "Session start" with the common attributes and loading time, sends a GameAnalytics design
    /// event with the session number, and asks AppsFlyer for conversion data.
    /// </summary>
    public void SendSessionStartEvent()
    {
        // The two checks read install in turn. SendSessionEnd leaves it unchanged, and
        // SendInstallEvent sets it to 1 only after the first check, so only one branch runs per
        // call.
        if (GlobalStat.install != 0)
            SendSessionEnd();
        if (GlobalStat.install == 0)
        {
            SendInstallEvent();
        }


        SetCustomDim(CustomDimensions.SessionNumber, DimFromDict(GlobalStat.session_num, sessionNumDict));
        int localsession_num = GlobalStat.session_num;

        Dictionary<string, string> dictionary = StandartStatData();
        dictionary.Add("Loading time", Time.realtimeSinceStartup.ToString("0.00"));
        // EventSocial, when set, overrides any ID that StandartStatData added.
        if (GlobalStat.EventSocial != null)
        {
            if (!dictionary.ContainsKey("Social ID"))
                dictionary.Add("Social ID", GlobalStat.EventSocial);
            else
                dictionary["Social ID"] = GlobalStat.EventSocial;
        }

        SendLocalyticsEvent("Session start", dictionary);
        Dictionary<int, string> sessionNumDict2 = new Dictionary<int, string>
    {
        { 1, "1-5" },
        { 6, "6-10" },
        { 11, "11-25" },
        { 26, "26-50" },
        { 51, "51-100" },
        { 101, "101-200" },
        { 201, "201+" }
    };
        if (gameanalyticsEnabled)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Session start", localsession_num);
            var availableDimension2 = DimFromDict(localsession_num, sessionNumDict);
        }


        // Passes this object's name and a handler method name for the conversion-data result.
        AppsFlyer.loadConversionData(name, "onConversationDataReceived");



    }


    /// <summary>
    /// Guarded by install in SendSessionStartEvent. It marks the install and the first run,
    /// refreshes the dimensions, starts session and purchase timing, stores the device identifier
    /// as customer_id, and sends "Install" with no attributes.
    /// </summary>
    public void SendInstallEvent()
    {
        GlobalStat.install = 1;
        GlobalStat.IsFirst = true;
        UpdateCustomDimensions();
        GlobalStat.session_start = System.DateTime.Now;
        GlobalStat.lastPurchaseTime = System.DateTime.Now;
        GlobalStat.customer_id = SystemInfo.deviceUniqueIdentifier;


        Dictionary<string, string> param = new Dictionary<string, string>();

        if (localyticsEnabled)
        {
            SendLocalyticsEvent("Install", param);
        }

        if (gameanalyticsEnabled)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Install");
        }
    }

    /// <summary>
    /// Reports a game restart with the common attributes only.
    /// </summary>
    public void SendGameStartOver()
    {
        var dict = StandartStatData();
        SendLocalyticsEvent("Start over", dict);
    }


    /// <summary>
    /// Receives the AppsFlyer conversion data requested in SendSessionStartEvent and only logs it.
    /// </summary>
    public void onConversationDataReceived(string message)
    {
        Debug.Log("CONVERS_DATA " + message);
    }


    /// <summary>
    /// Numeric profile attribute at application scope, used for counts such as payments and
    /// invites.
    /// </summary>
    public void SetProfile(string field, long value)
    {
        Debug.Log("Localytics set profile field: " + field + " to: " + value);
        LocalyticsUnity.Localytics.SetProfileAttribute(field, value, LocalyticsUnity.Localytics.ProfileScope.Application);
    }

    /// <summary>
    /// Text profile attribute at application scope.
    /// </summary>
    public void SetProfile(string field, string value)
    {
        Debug.Log("Localytics set profile field: " + field + " to: " + value);
        LocalyticsUnity.Localytics.SetProfileAttribute(field, value, LocalyticsUnity.Localytics.ProfileScope.Application);
    }



    /// <summary>
    /// Error counterpart of onConversationDataReceived; it only logs.
    /// </summary>
    public void onConversationDataError(string message)
    {
        Debug.Log("CONVERS_ERROR " + message);
    }
}
