/*
 * Exercises VK login, group join, wall post, profile parsing and friend invites through the
 * AndroidJavaClass call log and native replies. It also covers Facebook sharing and achievement
 * reporting through Social. Native replies travel as name~json through Player.Send to the
 * Callbacks object. Device sets LANG and, optionally, the Android platform, and empties the shared
 * logs. On Dispose it restores both, resets the IsLoggedIn answer and sign-in acceptance, and
 * reloads the strings, so one test's device does not leak into the next.
 */
using System;
using System.Linq;
using LocalyticsUnity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>VK (through the Android connector and its native answers), Facebook sharing, achievements.</summary>
    public class SocialTests
    {
        /// <summary>The device's language and platform for one test, and the stand-in records it starts from.</summary>
        sealed class Device : IDisposable
        {
            /// <summary>
            /// Read when the Device is built, before its constructor changes them, so Dispose can
            /// put them back.
            /// </summary>
            readonly string lang = Environment.GetEnvironmentVariable("LANG");
            readonly RuntimePlatform platform = Application.platform;

            public Device(string lang, bool android = false)
            {
                Environment.SetEnvironmentVariable("LANG", lang);
                if (android) Application.platform = RuntimePlatform.Android;
                // The call log, the progress and score reports and the Localytics events are
                // static, so each test's counts start from zero here.
                AndroidJavaClass.calls.Clear();
                Social.progressReports.Clear();
                Social.scoreReports.Clear();
                Localytics.events.Clear();
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("LANG", lang);
                Application.platform = platform;
                AndroidJavaClass.SetAnswer("IsLoggedIn", false);
                Social.signInAccepted = true;
                LocalizationManager.Initialize();
            }
        }

        /// <summary>
        /// Gives one entry per logged call to the named method, with its arguments joined by
        /// commas.
        /// </summary>
        static string[] Java(string method) =>
            AndroidJavaClass.calls.Where(c => c.method == method).Select(c => string.Join(",", c.args)).ToArray();

        /// <summary>
        /// A reply without ~ is logged as not found, as the error test checks.
        /// </summary>
        static void Native(TestGame t, string text) => t.Player.Send("Callbacks", "Event", text);

        /// <summary>
        /// Counts progress reports whose id matches the achievement's Android id, so an unlock
        /// reported once counts 1.
        /// </summary>
        static int Reports(TestGame t, string id) =>
            Social.progressReports.Count(r => r.achievementID == t.Stat.UpgradesData.achievements[id].androidId);

        static int Unlocks(string id) => Localytics.events.Count(e => e.name == "Achievement" && e.attributes["Name"] == id);

        /// <summary>
        /// Three friends, 101 to 103. The friends_app reply of [102] marks Boris as already in the
        /// app, which is why he is never listed.
        /// </summary>
        const string Friends = "friends~{\"response\":{\"count\":3,\"items\":["
            + "{\"id\":101,\"first_name\":\"Anna\",\"last_name\":\"Ivanova\",\"photo_100\":\"a.jpg\"},"
            + "{\"id\":102,\"first_name\":\"Boris\",\"last_name\":\"Orlov\",\"photo_100\":\"b.jpg\"},"
            + "{\"id\":103,\"first_name\":\"Vera\",\"last_name\":\"Sokolova\",\"photo_100\":\"v.jpg\"}]}}";

        [Fact]
        public void VkPaysLoginJoinAndWallPostAndPostsTheAchievement()
        {
            using var device = new Device("ru_RU.UTF-8", android: true);
            using var t = TestGame.AfterTutorial();
            var money = t.Stat.money;
            var join = t.Stat.GetJoinReward();
            t.Player.Wait(2.5f);
            t.Player.Click("vk");
            // The vk click only asks Java to log in; nothing is posted until the native login
            // reply arrives.
            Assert.Single(Java("Login"));
            Assert.Empty(Java("PostAchievement"));

            AndroidJavaClass.SetAnswer("IsLoggedIn", true);
            // With IsLoggedIn answering true, the login reply posts the already unlocked
            // achievement and pays half the join reward at once.
            Native(t, "login~{\"access_token\":\"t\",\"user_id\":\"42\"}");
            Assert.Contains(LocalizationManager.GetString("ach_eachItemInCategory_name"), Java("PostAchievement").Single());
            Assert.Equal(money + join / 2, t.Stat.money);

            t.Player.Click("Settings");
            t.Player.Click("settings_vk_join/button");
            t.Player.Click("j_up_do");
            Assert.Equal(new[] { Params.Resolve("vk_group_id") }, Java("JoinGroup"));
            // The group join is paid in full, but only after a delay: money is unchanged at once
            // and the reward is added after 1.1 s.
            Native(t, "join_group~{\"response\":1}");
            Assert.Equal(money + join / 2, t.Stat.money);
            t.Player.Wait(1.1f);
            Assert.Equal(money + join / 2 + join, t.Stat.money);
            Assert.Contains(string.Format(LocalizationManager.GetString("vk_join_reward_template"), join), t.Player.Screen());

            // The wall post window is shown over the table and closed by its button or by posting.
            var wall = t.Game.WindowManager.GetWindow<WallPostWindow>();
            t.Player.Click("settings_vk_post/button");
            Assert.True(wall.isShown);
            t.Player.Click("close_post");
            Assert.False(wall.isShown);
            t.Player.Click("settings_vk_post/button");
            // Posting makes a second PostAchievement call. After 1.1 s it pays another half reward
            // and the window is hidden.
            t.Player.Click("post");
            Assert.Equal(2, Java("PostAchievement").Length);
            t.Player.Wait(1.1f);
            Assert.Equal(money + join / 2 + join + join / 2, t.Stat.money);
            Assert.False(wall.isShown || wall.gameObject.activeSelf);
        }

        [Fact]
        public void FacebookSharesTheAchievementAndCloses()
        {
            using var device = new Device("en_US.UTF-8");
            using var t = TestGame.AfterTutorial();
            var fb = t.Game.Container.Resolve<FbController>();
            var window = t.Game.WindowManager.GetWindow<AchievementWindow>();
            t.Player.Wait(2.5f);
            Assert.True(window.isShown);
            t.Player.Click("fb");
            var a = t.Stat.UpgradesData.achievements["eachItemInCategory"];
            // The share carries the title, the English name, the localized description and the
            // image link of the achievement.
            Assert.Equal(("Achievement unlocked", a.NameEn, LocalizationManager.GetString(a.descriptionStringId), new Uri(a.urlFbImage)), fb.Shares.Single());
            Assert.False(window.isShown);
        }

        [Fact]
        public void AchievementsReportWhatPlayReachesOnceAndRememberIt()
        {
            using var device = new Device("en_US.UTF-8");
            string save;
            // A money_sum of 99,990 is just short of the 100,000 that the swipes below cross to
            // unlock gold_100k.
            using (var t = TestGame.AfterTutorial(s => s.money = s.money_sum = 99_990))
            {
                save = t.SaveDir;
                var window = t.Game.WindowManager.GetWindow<AchievementWindow>();
                // Past the 17 s at which Start signs in (and starts reporting) once more.
                t.Player.Wait(20);
                Assert.Equal((1, 1), (Reports(t, "eachItemInCategory"), Unlocks("eachItemInCategory")));
                t.Player.Click("fb");
                while (t.Stat.money_sum < 100_000)
                    t.Player.Swipe();
                t.Player.Wait(4);
                Assert.Equal((1, 1), (Reports(t, "gold_100k"), Unlocks("gold_100k")));
                Assert.True(window.isShown);
                Assert.Equal(LocalizationManager.GetString("ach_gold_100k_name"), window.name.text);
                // The last score report sends the longest combo chain to the leaderboard id from
                // Params.
                Assert.Equal((t.Stat.max_combo_chain, Params.Resolve("google_leaderboards")), Social.scoreReports.Last());

                t.Player.Click("fb");
                t.Player.Click("Settings");
                t.Player.Click("settings_achievements/button");
                t.Player.Click("settings_leaderboards/button");
                Assert.True(t.Logged("ShowAchievementsUI") && t.Logged("ShowLeaderboardUI"));
                t.Player.Pause();
            }
            // The second game reuses the save written on pause. With the reports cleared, an empty
            // list after 20 s shows that the reported achievements were remembered.
            Social.progressReports.Clear();
            using (var again = new TestGame(saveDir: save))
            {
                again.Player.Wait(20);
                Assert.Empty(Social.progressReports);
            }
        }

        [Fact]
        public void ProfileReplyIsParsedAndAnErrorReplyGivesNone()
        {
            using var device = new Device("ru_RU.UTF-8", android: true);
            using var t = TestGame.AfterTutorial();
            var vk = t.Game.VkConnector;
            AndroidJavaClass.SetAnswer("IsLoggedIn", true);
            t.Player.Frames(30);
            Assert.True(vk.Connected.Value);

            // Clears the stored profile, asks for it, feeds the reply and returns what the
            // callback got. It stays null if the callback never runs or passes null.
            VKProfileInfo Ask(string reply)
            {
                VKProfileInfo got = null;
                vk.VkProfile.Value = null;
                vk.GetUserProfile(p => got = p);
                Native(t, "user_profile~" + reply);
                return got;
            }

            Assert.Null(Ask("{\"error\":{\"error_code\":5,\"error_msg\":\"User authorization failed\"}}"));
            var full = Ask("{\"response\":[{\"id\":42,\"first_name\":\"Ivan\",\"last_name\":\"Petrov\",\"sex\":2,"
                + "\"country\":{\"id\":1,\"title\":\"Russia\"},\"bdate\":\"12.5.1990\"}]}");
            // Age is the current year minus the birth year, 1990 here, whatever the day and month.
            // Sex 2 is Male, 1 Female and 0 Unknown. Missing names and country come back empty,
            // and a birth date with no year gives age 0.
            Assert.Equal(("42", "Ivan", "Petrov", "Russia", VKProfileInfo.Gender.Male, DateTime.Now.Year - 1990),
                (full.vkId, full.firstName, full.lastName, full.country, full.gender, full.age));
            // The parsed profile is the same object the stats keep.
            Assert.Same(full, t.Stat.vkProfile);
            var sparse = Ask("{\"response\":[{\"id\":7,\"first_name\":\"Anna\",\"sex\":1}]}");
            Assert.Equal(("7", "", "", VKProfileInfo.Gender.Female, 0), (sparse.vkId, sparse.lastName, sparse.country, sparse.gender, sparse.age));
            Assert.Equal(VKProfileInfo.Gender.Unknown, Ask("{\"response\":[{\"id\":8,\"sex\":0}]}").gender);
            Assert.Equal(0, Ask("{\"response\":[{\"id\":9,\"bdate\":\"12.5\"}]}").age);
        }

        [Fact]
        public void ErrorRepliesPayNothingAndTheGroupPaysOnce()
        {
            using var device = new Device("ru_RU.UTF-8", android: true);
            using var t = TestGame.AfterTutorial();
            var money = t.Stat.money;
            var join = t.Stat.GetJoinReward();
            t.Player.Click("Settings");
            t.Player.Click("settings_vk_join/button");
            // An error reply and a reply with no ~ both pay nothing and leave VK disconnected.
            Native(t, "login~{\"error\":\"user_denied\"}");
            Native(t, "login");
            Assert.True(t.Logged("~ not found: login"));
            t.Player.Frames(30);
            Assert.False(t.Game.VkConnector.Connected.Value);
            Assert.Equal(money, t.Stat.money);

            // Once IsLoggedIn answers true, the connector connects within 30 frames and pays half
            // the join reward without any login reply.
            AndroidJavaClass.SetAnswer("IsLoggedIn", true);
            t.Player.Frames(30);
            Assert.Equal(money + join / 2, t.Stat.money);

            // Each join opens the settings row, confirms, feeds the reply and waits past the 1.1 s
            // payout delay.
            void Join(string reply)
            {
                t.Player.Click("settings_vk_join/button");
                t.Player.Click("j_up_do");
                Native(t, "join_group~" + reply);
                t.Player.Wait(1.1f);
            }

            Join("{\"error\":{\"error_code\":6,\"error_msg\":\"Too many requests per second\"}}");
            Assert.Contains(LocalizationManager.GetString("error_connect"), t.Player.Screen());
            Assert.Equal(money + join / 2, t.Stat.money);
            Join("{\"response\":1}");
            // A second successful join pays nothing more, so the join reward is paid once.
            Join("{\"response\":1}");
            Assert.Equal(money + join / 2 + join, t.Stat.money);
        }

        [Fact]
        public void InviteListsOnlyNewFriendsAndPaysEachOnceWithinTheLimit()
        {
            using var device = new Device("ru_RU.UTF-8", android: true);
            // Two invites are left. The trace below pays for 101 and 103, then records 104 without
            // pay, leaving 0 available and 2 invited.
            using var t = TestGame.AfterTutorial(s => s.friendInviteAvailable = 2);
            var vk = t.Game.Installer.BarygaVkController;
            var reward = t.Stat.GetFriendReward();
            AndroidJavaClass.SetAnswer("IsLoggedIn", true);
            t.Player.Frames(30);
            var money = t.Stat.money;
            t.Player.Click("Settings");

            string[] List()
            {
                t.Player.Click("settings_vk_invite/button");
                Native(t, Friends);
                Native(t, "friends_app~{\"response\":[102]}");
                t.Player.Wait(1);
                return t.Game.WindowManager.GetWindow<InviteFriendsWindow>().content.GetComponentsInChildren<UnityEngine.UI.Text>().Select(x => x.text).ToArray();
            }

            void Invite(string reply)
            {
                // Clicks a friend(Clone) row; on the first list this invites 101, Anna.
                t.Player.Click("friend(Clone)");
                Native(t, "invite_friend~" + reply);
            }

            // A failed friends request opens no list.
            t.Player.Click("settings_vk_invite/button");
            Native(t, "friends~{\"error\":{\"error_code\":6,\"error_msg\":\"Too many requests per second\"}}");
            Native(t, "friends_app~{\"response\":[102]}");
            Assert.False(t.Game.WindowManager.GetWindow<InviteFriendsWindow>().isShown);

            Assert.Equal(new[] { "Anna Ivanova", "Vera Sokolova" }, List());
            Invite("{\"response\":{\"success\":1}}");
            Assert.Equal(new[] { "101" }, Java("InviteFriend"));
            Assert.Equal((money + reward, 1), (t.Stat.money, t.Stat.friendInviteAvailable));

            // An invited friend drops out of the list, so only Vera is left.
            Assert.Equal(new[] { "Vera Sokolova" }, List());
            Invite("{\"error\":{\"error_code\":15,\"error_msg\":\"Access denied\"}}");
            t.Player.Wait(2);
            Assert.Contains(LocalizationManager.GetString("error_connect"), t.Player.Screen());
            Assert.Equal((money + reward, 1), (t.Stat.money, t.Stat.friendInviteAvailable));

            // Direct calls bypass the list. 101 again pays nothing and is kept only once, 103 uses
            // the last invite, and 104 is stored in the id list but paid nothing because none are
            // left.
            vk.InviteFriend(new FriendInfo { id = "101" });
            Native(t, "invite_friend~{\"response\":{\"success\":1}}");
            vk.InviteFriend(new FriendInfo { id = "103" });
            Native(t, "invite_friend~{\"response\":{\"success\":1}}");
            vk.InviteFriend(new FriendInfo { id = "104" });
            Native(t, "invite_friend~{\"response\":{\"success\":1}}");
            Assert.Equal((money + 2 * reward, 0, 2), (t.Stat.money, t.Stat.friendInviteAvailable, t.Stat.totalFriendsInvited));
            Assert.Equal(new[] { "101", "103", "104" }, t.Stat.InvVkListOfId);

            t.Player.Wait(4);
            // With no invites left, asking to invite shows the limit message.
            vk.InviteFriends();
            t.Player.Frames(2);
            Assert.Contains(LocalizationManager.GetString("vk_invite_limit_reached"), t.Player.Screen());
        }

        [Fact]
        public void AchievementQueueSignsInOnceAndReportsOneAtATimeAwayFromSwipesAndMmm()
        {
            using var device = new Device("en_US.UTF-8");
            // A refused sign-in is logged once and nothing is reported. money_sum of 99,990 plus
            // 20 passes 100,000, so gold_100k is due.
            Social.signInAccepted = false;
            using var t = TestGame.AfterTutorial(s => s.money_sum = 99_990);
            t.Stat.AddMoney(20);
            t.Player.Wait(4);
            Assert.Single(Debug.lines, l => l.Contains("sign-in cancelled"));
            Assert.Empty(Social.progressReports);

            Social.signInAccepted = true;
            // Reports go out one at a time. At 18 s only eachItemInCategory has been sent, and 3 s
            // later gold_100k is still waiting.
            t.Player.Wait(14);
            Assert.Equal((1, 0), (Reports(t, "eachItemInCategory"), Reports(t, "gold_100k")));
            t.Player.Wait(3);
            Assert.Equal(0, Reports(t, "gold_100k"));

            // Nothing is reported while mmm is set, nor within a second of a swipe; gold_100k goes
            // out one second after that.
            t.Stat.mmm = true;
            t.Player.Click("fb");
            t.Player.Wait(2);
            Assert.Equal(0, Reports(t, "gold_100k"));
            t.Stat.mmm = false;
            t.Player.Swipe();
            t.Player.Wait(1);
            Assert.Equal(0, Reports(t, "gold_100k"));
            t.Player.Wait(1);
            Assert.Equal((1, 1), (Reports(t, "eachItemInCategory"), Reports(t, "gold_100k")));
        }
    }
}
