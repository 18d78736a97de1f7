/*
 * Keeps a record of which game achievements are unlocked, loads it when the object wakes and saves
 * it when the app pauses or quits. The static ReportAchievement method sends each id to a queue
 * after checking that the id is known, not yet unlocked and not already waiting. ReportCoroutine
 * then reports the queued ids one at a time through Unity's Social API. On success it marks the id
 * and shows an AchievementWindow. Start and TryLoginOnce sign the player in, and both start the
 * report loop once sign-in succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenject;

public class AchievementController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so that the static ReportAchievement can reach the scene's instance. Calls made
    /// before Awake would find it null.
    /// </summary>
    private static AchievementController inst;
    [Inject] public GameController GameController;

    [NonSerialized, Inject] public GlobalStat GlobalStat;
    /// <summary>
    /// Ids waiting to be reported, in order. An id stays here until Report finishes, so
    /// ReportAchievementInner's Contains check also stops an id from being queued again while it is
    /// being reported.
    /// </summary>
    private List<string> toReport = new List<string>();

    private AchievementsInfo info;
    private int reportedCount = 0;
    private bool loggedIn = false;
    private bool tried = false;
    /// <summary>
    /// Set before ReportProgress and cleared in its callback. Report polls it each frame to wait
    /// for the result.
    /// </summary>
    private bool reporting = false;
    private bool reportLoopRunning = false;

    /// <summary>
    /// Limits ReportAchievementInner to one automatic sign-in attempt for the life of this
    /// instance.
    /// </summary>
    [NonSerialized] private int tryCount = 0;

    private void Awake()
    {
        inst = this;
        ReadInfoFromDisk();
    }

    [PostInject]
    public void PostInject()
    {
       
    }
 
    /// <summary>
    /// Tries the "achiv" record first. If one is found, the file at savePath is deleted, and the
    /// data is later saved under "achievements" by SaveInfoData. If neither record loads, the code
    /// starts with an empty record.
    /// </summary>
    private void ReadInfoFromDisk()
    {
        info = PersistentData.Load<AchievementsInfo>("achiv", true);
        if (info != null)
        {
            File.Delete(savePath);
        }
        else
        {
            info = PersistentData.Load<AchievementsInfo>("achievements", false);
        }
        if (info == null)
        {
            info = new AchievementsInfo();
        }
    }

    private void SaveInfoData()
    { 
        PersistentData.Save(info, "achievements");

    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveInfoData();
        }
    }

    private void OnApplicationQuit()
    {
        SaveInfoData();
    }

    /// <summary>
    /// The path deleted in ReadInfoFromDisk.
    /// </summary>
    private static string savePath
    {
        get { return Application.persistentDataPath + "/achiv.dat"; }
    }

    /// <summary>
    /// Waits 2 seconds, activates Play Games on Android only, then waits 15 more seconds before
    /// signing in. Sign-in happens about 17 seconds after start, and only then does the report loop
    /// begin.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(2f);


        if (Application.platform == RuntimePlatform.Android)
        {
            var config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
        }

        yield return new WaitForSeconds(15f);

        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool ok) =>
            {
                loggedIn = ok;
                if (ok)
                {
                    StartCoroutine(ReportCoroutine());
                }
                tried = false;
            });
        }
        else
        {
            loggedIn = true;
            tried = false;

            StartCoroutine(ReportCoroutine());
        }

        yield return new WaitForSeconds(2f);
    }


    public static void ReportAchievement(string id)
    {
        inst.ReportAchievementInner(id);
    }

    /// <summary>
    /// Does nothing while a sign-in is already pending. The tried flag is cleared in the callback,
    /// so later calls can try again whether sign-in worked or failed. The action runs only when the
    /// user is signed in.
    /// </summary>
    private void TryLoginOnce(Action action)
    {
        if (tried)
        {
            return;
        }
        tried = true;
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool ok) =>
            {
                loggedIn = ok;
                if (ok)
                {
                    action();

                    StartCoroutine(ReportCoroutine());
                }
                tried = false;
            });
        }
        else
        {
            loggedIn = true;
            tried = false;

            action();

            StartCoroutine(ReportCoroutine());
        }
    }

    public void ShowAchievements()
    {
        TryLoginOnce(Social.ShowAchievementsUI);
    }
    
    public void ShowLiderboards()
    {
        TryLoginOnce(Social.ShowLeaderboardUI);
    }

    /// <summary>
    /// Ids that were queued while signed out stay in toReport. They are sent once some sign-in path
    /// starts ReportCoroutine.
    /// </summary>
    private void ReportAchievementInner(string id)
    {
        bool achieved = false;
        if (info.achieved.TryGetValue(id, out achieved) && achieved == true)
        {
            return;
        }

        GameData allData = GlobalStat.UpgradesData;
        if (!allData.achievements.ContainsKey(id))
        {
            Debug.LogError("achievement with id: " + id + " not found");
            return;
        }

        if (toReport.Contains(id))
        {
            return;
        }

        reportedCount++;

        // Only the first report while signed out triggers a login attempt. It passes an empty
        // action because no UI should be shown.
        if (!loggedIn && tryCount < 1)
        {
            tryCount++;
            TryLoginOnce(() => { });
        }

        toReport.Add(id);
    }
    
    private IEnumerator ReportCoroutine()
    {
        // Start, TryLoginOnce and ShowAchievements/ShowLiderboards each start this loop; only the
        // first runs, so no id is reported twice and no window is shown over another.
        if (reportLoopRunning) yield break;
        reportLoopRunning = true;
        var interval = 0.2f;
        for (;;)
        {
            // Waits until the player has been idle for at least 1.5 seconds. For example, after a
            // swipe at t=10 the next report can start no earlier than t=11.5, and the check
            // repeats every 0.2 seconds.
            if (toReport.Count > 0 && Time.time - GameController.lastSwipeTime >= 1.5 && !GlobalStat.mmm)
            {
                string id = toReport.First();

                yield return StartCoroutine(Report(id));

                // The id is removed even if reporting failed. It is not retried unless
                // ReportAchievement is called with it again.
                toReport.RemoveAt(0);
            }

            yield return new WaitForSeconds(interval);
        }
    }

    private IEnumerator Report(string id)
    {
        // In the editor nothing is sent and nothing is marked, so the id only leaves the queue.
        if (Application.isEditor)
        {
            yield break;
        }
        AchievementDescription achiv = GlobalStat.UpgradesData.achievements[id];
        reporting = true;
        Action<bool> callback = (bool ok) =>
        { 
            if (ok)
            {
                info.achieved[id] = true;
                AnalyticsController.Instance.SendAchievementUnlocked(achiv.id);
            }
            reporting = false;
        };
        Social.ReportProgress(achiv.androidId, 100f, callback);

        while (reporting) yield return null;

        // Only this method writes an entry, and only on success, so a failed report shows no
        // window.
        if (!info.achieved.ContainsKey(id)) yield break;

        WindowManager manager = FindObjectOfType<WindowManager>();
        AchievementWindow window = manager.GetWindow<AchievementWindow>();
        window.Init(achiv);
        // The coroutine waits for the window's callback, so the next queued id is not reported
        // while the window is still open.
        yield return StartCoroutine(this.DoAndWaitCallback(call => manager.ShowWindow(window, call)));
    }

    [Serializable]
    private class AchievementsInfo
    {
        /// <summary>
        /// Achievement id mapped to whether it is unlocked. It is persisted by SaveInfoData.
        /// </summary>
        public Dictionary<string, bool> achieved = new Dictionary<string, bool>();
    }
}
