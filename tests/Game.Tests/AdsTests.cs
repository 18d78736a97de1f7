/*
 * Drives a running game through its Player (waits, frames, clicks, taps, pause and resume) and
 * checks the ads and the local notifications through the stat, the log and the windows. The
 * interstitial's due time is set by reflection on AdsManager's private field, so a test need not
 * play out the real interval. Application.platform and Application.internetReachability are
 * static, so each test that changes them puts them back in a finally block and later tests start
 * on LinuxPlayer with a LAN connection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AdToApp;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Ads and the local notifications set on pause.</summary>
    public class AdsTests
    {
        /// <summary>Moves the interstitial's due time (wall clock), by default to just past.</summary>
        static void AdDue(double secondsFromNow = -1) =>
            typeof(AdsManager).GetField("needShowAdsTime", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(AdsManager.instance, DateTime.Now.AddSeconds(secondsFromNow));

        /// <summary>Lets the tutorial's achievement window come up and shares it away (it covers the screen).</summary>
        static void CloseAchievement(TestGame t)
        {
            // Three seconds lets the achievement window open; clicking "fb" then removes it, so
            // later clicks and window checks are not blocked by it.
            t.Player.Wait(3);
            t.Player.Click("fb");
        }

        [Fact]
        public void ReadyVideoIsOfferedAndItsRewardDoublesEarnings()
        {
            using var t = TestGame.AfterTutorial();
            CloseAchievement(t);
            t.Player.Wait(59); // 60 s of play
            var offer = t.Game.WindowManager.GetWindow<ShowVideoWindow>();
            Assert.True(offer.isShown);

            // Clicking play hides the offer at once and counts the video in adsShown, but the
            // doubling comes only with the reward.
            t.Player.Click("play");
            Assert.False(offer.isShown);
            Assert.Equal(1, t.Stat.adsShown); // the video started
            Assert.False(t.Stat.doubleEarning);
            // The stub video takes about 5 s, so 5.1 s covers play, reward and close; the one
            // entry in ads_revenue_end_time_list is the doubling window the reward opened.
            t.Player.Wait(5.1f); // it plays, rewards and closes
            Assert.True(t.Stat.doubleEarning);
            Assert.False(AdToAppBinding.isInterstitialDisplayed());
            Assert.Single(t.Stat.ads_revenue_end_time_list);
        }

        [Fact]
        public void InterstitialWaitsForItsTimeAndBlocksAdsUntilClosedOrTouched()
        {
            using var t = TestGame.AfterTutorial();
            t.Player.Wait(1.5f); // the ads are loaded
            Assert.Equal(0, t.Stat.adsShown); // 15 s after the tutorial first

            // Two frames after moving the due time give AdsManager an update in which it sees the
            // interstitial as due.
            AdDue();
            t.Player.Frames(2);
            Assert.Equal(1, t.Stat.adsShown);
            // Showing an interstitial moves interstitial_index on, and forceBlockAds stays raised
            // while it is on screen.
            Assert.Equal(1, t.Stat.interstitial_index);
            Assert.True(AdsManager.forceBlockAds);

            AdDue(); // index 1: a video, and the "hate ads" dialog
            t.Player.Frames(2);
            // While the first ad blocks, a second due time shows nothing.
            Assert.Equal(1, t.Stat.adsShown);
            t.Player.Wait(5); // the ad closes by itself
            Assert.False(AdsManager.forceBlockAds);
            t.Player.Frames(2);
            Assert.Equal(1, t.Stat.adsShown); // the interval starts again on close
            AdDue();
            t.Player.Frames(2);
            Assert.Equal(2, t.Stat.adsShown);
            // The second ad shown is the one at index 1, so the tutorial panel carries the "hate
            // ads" text.
            Assert.Equal(LocalizationManager.GetString("hate_ads"), t.Game.Installer.TutorchikPanel.TutorialText.Value);

            t.Player.Wait(2.1f); // the dialog holds touches for 2 s
            // After the 2 s hold a tap closes the dialog, and the test expects ads to be unblocked
            // again.
            t.Player.Tap();
            Assert.False(AdsManager.forceBlockAds);
        }

        [Theory]
        [InlineData("purchased", false)]
        [InlineData("tutorial", false)]
        [InlineData("clock moved back", true)]
        public void InterstitialRules(string situation, bool shown)
        {
            // "tutorial" starts a fresh game that is still in the tutorial; the other rows skip
            // it, with inappPurchased set only for "purchased".
            using var t = situation == "tutorial" ? new TestGame()
                : TestGame.AfterTutorial(stat => stat.inappPurchased = situation == "purchased");
            t.Player.Wait(1.5f);
            // A due time more than twice the interval (120 s) away is taken as a clock change.
            AdDue(situation == "clock moved back" ? 1000 : -1);
            // Three frames give the manager time to act on the due time; only the clock row
            // expects an ad.
            t.Player.Frames(3);
            Assert.Equal(shown ? 1 : 0, t.Stat.adsShown);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnOpenTableShowsTheBannerButNotToAPayer(bool payer)
        {
            using var t = TestGame.AfterTutorial(stat => stat.inappPurchased = payer);
            t.Player.Click("case");
            // Opening the table with "case" logs showBanner only for a non-payer, while closing it
            // logs removeAllBanners in both rows.
            Assert.Equal(!payer, t.Logged("AdToApp: showBanner"));
            t.Player.Click("closeMenu");
            Assert.True(t.Logged("AdToApp: removeAllBanners"));
        }

        [Fact]
        public void CompletedVideoDoublesEarningsForFiveMinutesOnceAtATime()
        {
            using var t = TestGame.AfterTutorial();
            var bill = t.Stat.currentBillSize;
            CloseAchievement(t);
            for (int video = 0; video < 2; video++)
            {
                // ShowVideo is called straight after a load, so the second video plays while the
                // first one's doubling still runs.
                t.Player.Wait(1.1f); // a video is loaded
                AdsManager.instance.ShowVideo();
                t.Player.Wait(5.1f);
            }
            var ends = t.Stat.ads_revenue_end_time_list;
            // One end time after two videos: a second reward does not stack a second window.
            Assert.Single(ends);
            // Five minutes is 300 s; 299 allows for the second or so that passes between the
            // reward and this check.
            Assert.InRange(ends[0] - Utils.GetCurrentTime(), 299, 300);

            var money = t.Stat.money;
            // With doubling on, one swipe adds twice the bill read before the videos, compared to
            // six decimals.
            t.Player.Swipe();
            Assert.Equal(money + 2 * bill, t.Stat.money, 6);

            // Putting the end one second in the past and waiting a little over a second lets the
            // game drop the window, so the next swipe adds a single bill.
            ends[0] = Utils.GetCurrentTime() - 1;
            t.Player.Wait(1.1f);
            Assert.False(t.Stat.doubleEarning);
            money = t.Stat.money;
            t.Player.Swipe();
            Assert.Equal(money + bill, t.Stat.money, 6);
        }

        [Fact]
        public void OfflineThereIsNoOfferAndPlayAsksToCheckTheConnection()
        {
            try
            {
                using var t = TestGame.AfterTutorial();
                Application.internetReachability = NetworkReachability.NotReachable;
                CloseAchievement(t);
                t.Player.Wait(59);
                // With no connection, 59 s of play brings up no offer window.
                Assert.False(WindowManager.AnyWindowShowed());

                // The offer is opened by hand to check what play does offline; the 0.6 s lets it
                // finish opening.
                t.Game.WindowManager.ShowWindow<ShowVideoWindow>(null);
                t.Player.Wait(0.6f);
                t.Player.Click("play");
                t.Player.Wait(0.5f);
                // The message text may wrap, so its line breaks are turned into spaces before
                // comparing.
                Assert.Equal(LocalizationManager.GetString("message_check_internet"), t.Game.Installer.Message.IconText.text.Replace("\n", " "));
                t.Player.Wait(5.1f);
                // The time a video would need passes without any reward.
                Assert.False(t.Stat.doubleEarning);
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>The notifications set in the log: group → (delay, title, body).</summary>
        static (int group, long delay, string title)[] Scheduled() => Debug.lines
            .Select(l => Regex.Match(l, @"^LocalNotification: set group (\d+) in (-?\d+) s: (.*) / "))
            .Where(m => m.Success)
            .Select(m => (int.Parse(m.Groups[1].Value), long.Parse(m.Groups[2].Value), m.Groups[3].Value)).ToArray();

        static TestGame OnAndroid(Action<GlobalStat> setup = null)
        {
            // The platform is set before the game is built; the callers put it back in their
            // finally blocks.
            Application.platform = RuntimePlatform.Android;
            return TestGame.AfterTutorial(setup);
        }

        [Fact]
        public void PausingSetsRemindersAndResumingCancelsThem()
        {
            try
            {
                using var t = OnAndroid();
                // Clearing the log first leaves only the lines the pause writes for Scheduled to
                // parse.
                Debug.lines.Clear();
                t.Player.Pause();
                Assert.Equal(new[] { 4, 5, 6, 7 }, Scheduled().Select(n => n.group));
                Debug.lines.Clear();
                t.Player.Resume();
                Assert.True(t.Logged("LocalNotification: cancel all"));
                Assert.Empty(Scheduled());
            }
            finally { Application.platform = RuntimePlatform.LinuxPlayer; }
        }

        [Fact]
        public void RemindersComeOnDays1_3_7_14AndForEachDeliveryAndTheFullSafe()
        {
            try
            {
                using var t = OnAndroid(stat => stat.bucketIncome = 25);
                t.Stat.PassiveUpgradeDostavka[5].value = DateTime.Now.AddSeconds(1000);
                t.Stat.currentBucket = 10;
                Debug.lines.Clear();
                t.Player.Pause();
                var set = Scheduled();
                var now = DateTime.Now;
                // Seconds until ten o'clock tomorrow; at 22:00 that is 12 h, or 43200 s, and the
                // range allows for the seconds between the pause and this line.
                var day1 = (long)(now.Date.AddDays(1).AddHours(10) - now).TotalSeconds;
                Assert.InRange(set[0].delay, day1 - 2, day1 + 1);
                // The first four lines are the daily reminders: 2, 6 and 13 days after the first
                // give days 3, 7 and 14.
                Assert.Equal(new long[] { 2, 6, 13 }.Select(d => d * 86400), set.Skip(1).Take(3).Select(n => n.delay - set[0].delay));
                var delivery = Assert.Single(set, n => n.group == 3);
                Assert.Equal(LocalizationManager.GetString(t.Stat.UpgradesData.passiveUpgrades[5].stringID), delivery.title);
                // Delivery 5 was set 1000 s ahead, so its reminder is due within the few seconds
                // before the pause.
                Assert.InRange(delivery.delay, 997, 1000);
                // 40 at 25 an hour is 1.6 h, and 1.6 × 3600 = 5760 s.
                Assert.Equal(5760, Assert.Single(set, n => n.group == 2).delay); // 40 left at 25 an hour

                t.Player.Resume();
                // The platform is checked at the pause itself, so switching it while the game runs
                // is enough to stop the reminders.
                Application.platform = RuntimePlatform.LinuxPlayer;
                Debug.lines.Clear();
                t.Player.Pause();
                Assert.Empty(Scheduled()); // only on a mobile platform
            }
            finally { Application.platform = RuntimePlatform.LinuxPlayer; }
        }
    }
}
