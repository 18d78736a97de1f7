/*
 * Checks what the game reports to Localytics, GameAnalytics and AppsFlyer, which here keep their
 * events, dimensions and profile fields in static collections. It also checks what the game writes
 * to and reads from its save folder. xUnit builds a new instance of the class for every test, so
 * the constructor empties those collections and each test sees only what its own game sent.
 * Spending is keyed by category, level band and upgrade, and session totals are sent and then
 * cleared when a session ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameAnalyticsSDK;
using LocalyticsUnity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveAndAnalyticsTests
    {
        public SaveAndAnalyticsTests()
        {
            Localytics.events.Clear();
            Localytics.customDimensions.Clear();
            Localytics.profileAttributes.Clear();
            GameAnalytics.events.Clear();
            AppsFlyer.events.Clear();
        }

        /// <summary>
        /// Returns the attributes of each Localytics event with that name, in the order they were
        /// sent.
        /// </summary>
        static List<Dictionary<string, string>> Sent(string name) => Localytics.events.Where(e => e.name == name).Select(e => e.attributes).ToList();

        [Fact]
        public void AFirstRunReportsInstallSessionLoadingAndTutorialSteps()
        {
            using var t = new TestGame();
            // Signed in to Facebook before analytics starts, with the profile not loaded yet.
            t.Game.Container.Resolve<FbController>().Connected.Value = true;
            t.Player.Wait(2.5f);
            t.Player.Tap();
            for (int i = 0; i < 50; i++)
                t.Player.Swipe();

            // Two loading stages are expected in this order. A first run sends Install once and
            // numbers its session 1 without ending one.
            Assert.Equal(new[] { "Game screen", "Loading game" }, Sent("Loading stage").Select(a => a["Stage"]));
            Assert.Single(Sent("Install"));
            Assert.Equal("1", Sent("Session start").Single()["Stat: Session num"]);
            Assert.Empty(Sent("Session end"));
            Assert.Equal("1", Sent("Tutorial").First()["Step number"]);
            Assert.Contains(GameAnalytics.events, e => e.id == "Tutorial Step 1");
            Assert.Contains(AppsFlyer.events, e => e.name == "launch");
        }

        [Fact]
        public void SessionEndSendsTheSessionsTotalsAndSpendingThenClearsThem()
        {
            // install = 1 and a session end a minute ago make this a later launch, one that is not
            // expected to send Session start on its own.
            using var t = TestGame.AfterTutorial(s => { s.install = 1; s.money = 2000; s.session_end = DateTime.Now.AddMinutes(-1); });
            Assert.Empty(Sent("Session start"));
            t.Player.Swipe();
            t.Player.Click("case");
            t.Player.Click("passiveUpgradeIcon0/button");
            t.Player.Click("passiveUpgradeIcon0/button");
            t.Player.Click("passiveUpgradeIcon1/button");
            t.Player.Pause();
            var stat = t.Stat;
            // Totals are read while paused, before Resume clears them. Moving session_end back 301
            // s makes the pause longer than 300 s, so Resume is expected to end the session and
            // start a new one.
            var (inc, dec, click) = (stat.money_inc_total, stat.money_dec_total, stat.money_inc_click_row);
            stat.session_end = stat.session_end.AddSeconds(-301);
            t.Player.Resume();

            var end = Sent("Session end").Single();
            Assert.Equal(stat.currentBillSize, click);
            Assert.Equal((inc.ToString("0.0"), dec.ToString("0.0"), click.ToString("0.0")),
                (end["Total money inc +0"], end["Total money dec +0"], end["Click clear +0"]));
            // Two clicks on business 0 and one on business 1 trace the key. The first buy of
            // business 0 is level band 1 and its second is band 2-5, while business 1 shows as
            // upgrade number 2.
            Assert.Equal(new[] { "Business 1 1", "Business 2-5 1", "Business 1 2" },
                Sent("Money dec").Select(a => a["Category"] + " " + a["Level"] + " " + a["Upgrade num"]));
            Assert.Equal((0d, 0d, 0d, 0), (stat.money_inc_total, stat.money_dec_total, stat.money_inc_click_row, stat.MoneyDecDictMain.Count));
            Assert.Single(Sent("Session start"));
        }

        [Fact]
        public void SpendingIsKeyedByCategoryLevelBandAndUpgrade()
        {
            using var t = TestGame.AfterTutorial(s => s.vkProfile = new VKProfileInfo { vkId = "42" });
            t.Game.VkConnector.Login();
            // Levels sit at each band edge: 1, 2-5, 6-10, 11-25 and 26+. The middle bands get two
            // calls each (count 2, money 20) and the end bands one (count 1, money 10). The VK
            // login supplies the social id VK 42.
            foreach (var level in new[] { 1, 2, 5, 6, 10, 11, 25, 26 })
                t.Controller.AnalyticsController.AgreGation("Building", level, 10, 3);

            var spent = t.Stat.MoneyDecDictMain.Select(p => $"{p.Key} {p.Value.KeyLvl} {p.Value.UpgLvl} {p.Value.ActionCount} {p.Value.Money} {p.Value.SocialID}");
            Assert.Equal(new[]
            {
                "Building_1_3 1 3 1 10 VK 42", "Building_2-5_3 2-5 3 2 20 VK 42", "Building_6-10_3 6-10 3 2 20 VK 42",
                "Building_11-25_3 11-25 3 2 20 VK 42", "Building_26+_3 26+ 3 1 10 VK 42"
            }, spent);
        }

        [Fact]
        public void CustomDimensionsFallIntoTheirBuckets()
        {
            using var t = TestGame.AfterTutorial();
            // Dimensions 3, 6, 7 and 8 band the session number, payments, real revenue and friends
            // invited. For example, session 6 falls in 6-10 and 801 in 800+, 11 payments in 11-20,
            // revenue 29.9 in 20-30 and 30 in 30+, while session 0 shows as 1.
            var cases = new (int session, int payments, double cash, int friends, string dims)[]
            {
                (0, 0, 0, 0, "1 0 0 0"), (5, 11, 0.4, 2, "5 11-20 0-0.5 2-5"), (6, 30, 29.9, 100, "6-10 30+ 20-30 100+"),
                (801, 10, 30, 1, "800+ 10 30+ 1")
            };
            foreach (var c in cases)
            {
                (t.Stat.session_num, t.Stat.paymentCount, t.Stat.totalRealRevenueGain, t.Stat.totalFriendsInvited) = (c.session, c.payments, c.cash, c.friends);
                t.Controller.AnalyticsController.UpdateCustomDimensions();
                Assert.Equal(c.dims, string.Join(" ", new[] { 3, 6, 7, 8 }.Select(i => Localytics.customDimensions[i])));
            }
        }

        [Fact]
        public void TheVkProfileFillsTheProfileFieldsAndDimensions()
        {
            using var language = new Language("ru_RU.UTF-8");
            using var t = TestGame.AfterTutorial();
            t.Player.Click("Settings");
            t.Player.Click("settings_vk_join/button");

            Assert.Equal("234234", t.Stat.vkProfile.vkId);
            Assert.Equal(new object[] { "30", "Male", "234234" }, new[] { "Age", "Gender", "Social ID" }.Select(k => Localytics.profileAttributes[k]));
            Assert.Equal(new[] { "25-35", "Male", "vk" }, new[] { 4, 5, 9 }.Select(i => Localytics.customDimensions[i]));
            // GameAnalytics is checked from its second dimension on; it bands age 30 as 26-30,
            // where Localytics uses 25-35.
            Assert.Equal(new[] { "26-30", "Male" }, GameAnalytics.customDimensions.Skip(1));
        }

        [Fact]
        public void UsdRevenueIsBookedWithTheStoreCutAndNoConversion()
        {
            using var t = TestGame.AfterTutorial();
            t.Game.Installer.GetComponent<Purchaser>().ApplyPurchase("DOUBLE_MONEY", "Root: No");
            t.Player.Frames(2);

            var revenue = Localytics.events.Single(e => e.name == "Revenue");
            // 209 is 2.99 less a 30 % store cut, in cents: 2.99 * 0.7 = 2.093, booked as 209. With
            // one payment, dimension 6 reads 1 and 2.093 falls in the 2-3 revenue band.
            Assert.Equal(("Double your cash", "Root: No", 209L), (revenue.attributes["Name"], revenue.attributes["Hacked"], revenue.customerValueIncrease));
            Assert.Equal(2.99 * 0.7, t.Stat.totalRealRevenueGain, 4);
            Assert.Equal(("2-3", "1"), (Localytics.customDimensions[7], Localytics.customDimensions[6]));
            Assert.Contains(GameAnalytics.events, e => e.category == "business" && e.id == "USD:shop:Double your cash:cash" && e.value == 209);
            Assert.False(t.Logged("WWW "));
        }

        [Fact]
        public void RevenueWhoseRateCannotBeFetchedIsBookedUnconvertedAndSentWithoutAProfile()
        {
            using var t = TestGame.AfterTutorial();
            t.Game.Container.Resolve<FbController>().Connected.Value = true;
            // ReactiveCurrency is static, so it is restored in finally even if the purchase
            // throws.
            var currency = Purchaser.ReactiveCurrency.value;
            Purchaser.ReactiveCurrency.value = "RUB";
            try
            {
                Purchaser.instance.ApplyPurchase("DOUBLE_MONEY", "Root: No");
                t.Player.Frames(2);
            }
            finally { Purchaser.ReactiveCurrency.value = currency; }

            // The failed rate fetch leaves the same 209 and 2.093 as the USD case, so the amount
            // is booked as it stands.
            Assert.True(t.Logged("WWW ") && t.Logged("currency convertion failed"));
            Assert.Equal(209L, Localytics.events.Single(e => e.name == "Revenue").customerValueIncrease);
            Assert.Equal(2.99 * 0.7, t.Stat.totalRealRevenueGain, 4);
        }

        [Fact]
        public void APlayedSessionComesBackAfterPauseQuitAndStart()
        {
            string dir;
            double money;
            DateTime due;
            // Business 4 starts at level 1, and its click leaves it at 1 with a due time stored.
            // That time must still lie ahead after the quit and come back unchanged from the save.
            using (var t = TestGame.AfterTutorial(s => { s.money = 1e7; s.passiveUpgradesLevels[4] = 1; }))
            {
                dir = t.SaveDir;
                t.Player.Swipe();
                t.Player.Click("case");
                t.Player.Click("passiveUpgradeIcon0/button");
                t.Player.Click("passiveUpgradeIcon4/button");
                t.Player.Pause();
                t.Player.Resume();
                (money, due) = (t.Stat.money, t.Stat.PassiveUpgradeDostavka[4].value);
                Engine.Quit();
            }
            Assert.True(due > DateTime.Now);
            using (var t = new TestGame(saveDir: dir))
            {
                // Up to 2 extra money allows for income paid between the quit and this check.
                Assert.InRange(t.Stat.money, money, money + 2);
                Assert.Equal(new[] { 1, 0, 0, 0, 1 }, t.Stat.passiveUpgradesLevels.Take(5));
                Assert.Equal(due, t.Stat.PassiveUpgradeDostavka[4].value);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SavesEveryMinuteOutsideTheTutorialIntoAFolderNotThereYet(bool tutorial)
        {
            // The path lies two folders below a fresh temporary folder, so the save must create
            // missing folders. Nothing is written by 59 s, and data.xml exists at 61 s only
            // outside the tutorial.
            var dir = Path.Combine(Directory.CreateTempSubdirectory("game-test").FullName, "new", "save");
            using var t = new TestGame(tutorial: tutorial, saveDir: dir);
            t.Player.Wait(59);
            Assert.False(Directory.Exists(dir));
            t.Player.Wait(2);
            Assert.Equal(!tutorial, File.Exists(Path.Combine(dir, "data.xml")));
        }

        [Fact]
        public void OlderSaveFilesAreReadOnceThenDeleted()
        {
            var dir = Directory.CreateTempSubdirectory("game-test").FullName;
            string F(string name) => Path.Combine(dir, name);
            // PersistentData writes to the folder named by this variable, so both saves below land
            // in dir.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
            var stat = GlobalStat.LoadStats();
            stat.tutor_played = 1;
            stat.money = 777;
            PersistentData.Save(stat, "data");
            // The older save with 777 is renamed to data.dat, and a newer data.xml holding 1 is
            // written. Loading 777 shows that the .dat file is the one read.
            File.Move(F("data.xml"), F("data.dat"));
            stat.money = 1;
            PersistentData.Save(stat, "data");
            var infoType = typeof(AchievementController).GetNestedType("AchievementsInfo", BindingFlags.NonPublic);
            // AchievementsInfo is private and nested, so it is built and saved by reflection under
            // the old name achiv, then renamed to the older extension.
            var info = Activator.CreateInstance(infoType, true);
            ((Dictionary<string, bool>)infoType.GetField("achieved").GetValue(info))["gold_1m"] = true;
            typeof(PersistentData).GetMethod("Save").MakeGenericMethod(infoType).Invoke(null, new[] { info, "achiv" });
            File.Move(F("achiv.xml"), F("achiv.dat"));

            using var t = new TestGame(saveDir: dir);
            Assert.Equal(777, t.Stat.money);
            Assert.False(File.Exists(F("data.dat")) || File.Exists(F("achiv.dat")));
            // The pause saves the loaded 777 as data and writes the achievements under their new
            // name.
            t.Player.Pause();
            Assert.Equal(777, PersistentData.Load<GlobalStat>("data", false).money);
            Assert.Contains("gold_1m", File.ReadAllText(F("achievements.xml")));
        }

        [Fact]
        public void ResetProgressWipesAndSavesOnTheSecondTap()
        {
            using var t = TestGame.AfterTutorial(s => { s.money = 5000; s.passiveUpgradesLevels[0] = 3; });
            t.Player.Click("Settings");
            t.Player.Click("settings_new_game/button");
            // The first tap only shows the reset_tap prompt and keeps the money. The second wipes
            // the save, including tutor_played, so the tutorial plays again.
            Assert.Equal(LocalizationManager.GetString("reset_tap"), t.Game.Installer.Message.IconText.text);
            Assert.True(t.Stat.money >= 5000);

            t.Player.Click("settings_new_game/button");
            var saved = PersistentData.Load<GlobalStat>("data", false);
            Assert.Equal((0d, 0, 0), (saved.money, saved.passiveUpgradesLevels[0], saved.tutor_played));
            Assert.Equal(0, t.Stat.passiveUpgradesLevels[0]);
            Assert.True(t.Game.TutorialPlayer.Playing.Value);
        }
    }
}
