/*
 * Drives the tutorial through TestGame the way a player would: it reads each text, swipes until a
 * money step's sum is reached, and follows the arrow to a menu and a table cell to buy. The
 * helpers build on each other: PlayToFirstButtonStep runs Read and Collect twice, and Buy runs
 * Read before following the arrow. The first test plays every step, checks the analytics events
 * and upgrade levels, then opens a second TestGame on the same save directory to show the tutorial
 * does not start again. The other tests cover the reading delay, the locked-sum message, the close
 * button, first-purchase congratulations and the discount dialog, which all use the tutorial
 * panel.
 */
using System;
using System.Linq;
using LocalyticsUnity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial a fresh save starts with, played as a new player plays it, and the later dialogs that
    /// use its panel.
    /// </summary>
    public class TutorialTests
    {
        public TutorialTests()
        {
            // UIHidder.hidden is static, so it outlives a single test; clearing it here starts
            // each test with the UI shown.
            UIHidder.hidden.Value = false;
        }

        /// <summary>The text the tutorial panel shows (empty once tapped away).</summary>
        static string Said(TestGame t) => t.Game.Installer.TutorchikPanel.TutorialText.Value;

        /// <summary>
        /// Gives null rather than throwing when the arrow has no target.
        /// </summary>
        static string Arrow(TestGame t) => t.Game.Installer.TutorialArrow.TargetGameObject.Value?.name;

        /// <summary>
        /// Expected panel text for a localization id, run through FormatString with a fixed 10000
        /// so it can be compared with Said.
        /// </summary>
        static string Text(string id) => LocalizationManager.GetString(id).FormatString(10000);

        /// <summary>Reads the text for its two seconds, taps it away and lets the panel's backdrop fade.</summary>
        static void Read(TestGame t)
        {
            // 2.1 s is just past the two seconds a text must stay; the second test shows that a
            // tap after one second leaves the text in place.
            t.Player.Wait(2.1f);
            t.Player.Tap();
            t.Player.Wait(0.5f);
        }

        static void Collect(TestGame t, double money)
        {
            // Swipes until the target is reached, but at most 300 times, so a step that stops
            // paying fails the assert instead of looping forever.
            for (int i = 0; i < 300 && t.Stat.money < money; i++)
                t.Player.Swipe();
            Assert.True(t.Stat.money >= money);
        }

        /// <summary>A Button step: its menu, its cell once the table has filled, then the given button.</summary>
        static void Buy(TestGame t, string menu, string cell, string then)
        {
            // The step's text has to be tapped away before the arrow moves to the menu.
            Read(t);
            Assert.Equal(menu, Arrow(t));
            t.Player.Click(menu);
            t.Player.Wait(1);
            Assert.Equal(cell, Arrow(t));
            // The Click result is asserted so that a cell whose button cannot be clicked fails
            // here rather than at a later level check.
            Assert.True(t.Player.Click(cell + "/button"));
            // Either the menu button again or closeMenu; both end the step, as the third test
            // shows.
            t.Player.Click(then);
            t.Player.Wait(1);
        }

        /// <summary>
        /// Ends at the abacus Button step after two text-and-money steps, the first needing 50 and
        /// the second 200.
        /// </summary>
        static void PlayToFirstButtonStep(TestGame t)
        {
            Read(t);
            Collect(t, 50);
            Read(t);
            Collect(t, 200);
        }

        [Fact]
        public void AFreshSavePlaysTheThirteenStepsAndTheNextStartSkipsThem()
        {
            // Both analytics event lists are static, so they are cleared before the Tutorial step
            // events are counted.
            AppsFlyer.events.Clear();
            Localytics.events.Clear();
            string save;
            using (var t = new TestGame())
            {
                // Kept so that the second TestGame loads the state this one leaves behind.
                save = t.SaveDir;
                Assert.Equal(Text("tutor_1"), Said(t));
                PlayToFirstButtonStep(t);
                Assert.False(t.Game.Installer.TutorchikPanel.Hand.activeSelf);
                Buy(t, "abacus", "billUpgradeIcon0", "abacus");
                Read(t);
                Collect(t, 80);
                Buy(t, "case", "passiveUpgradeIcon0", "case");
                Read(t);
                Read(t);
                Collect(t, 200);
                Buy(t, "safe", "safeUpgradeIcon0", "safe");
                Read(t);
                Collect(t, 200);
                // The toilet step's cell is the mmm purchase, which starts the boost checked
                // through the multiplier below.
                Buy(t, "toilet", "mmm", "toilet");
                Read(t);
                t.Player.Swipe();
                Assert.Equal(20, t.Controller.multiplier);
                // The boost's 30 s end passes.
                t.Stat.twenty_revenue_end_time_list[0] = Utils.GetCurrentTime() - 1;
                t.Player.Wait(1);
                Assert.Equal(Text("tutor_15"), Said(t));
                Read(t);
                t.Player.Click("abacus");

                Assert.False(t.Game.TutorialPlayer.Playing.Value);
                Assert.Equal(1, t.Stat.tutor_played);
                // After the three Buy steps, the bill upgrade reads level 2 and the passive and
                // safe upgrades read level 1.
                Assert.Equal(new[] { 2, 1, 1 }, new[] { t.Stat.billUpgradesLevels[0], t.Stat.passiveUpgradesLevels[0], t.Stat.safeUpgradesLevels[0] });
                // Each step sends one Tutorial event, and their Step number attributes must read
                // "1" to "13" in that order.
                Assert.Equal(Enumerable.Range(1, 13).Select(n => n.ToString()),
                    Localytics.events.Where(e => e.name == "Tutorial").Select(e => e.attributes["Step number"]));
                Assert.Contains(AppsFlyer.events, e => e.name == "ts_TutorialStat");
                // The last abacus click leaves the table open, so closeMenu is needed before play
                // goes on.
                Assert.True(t.Game.GuiController.ShowTable.Value);
                t.Player.Click("closeMenu");
                // The finished tutorial earns an achievement, whose window is shared away first.
                t.Player.Wait(2);
                Assert.True(t.Player.Click("fb"));
                t.Player.Wait(1);
                var money = t.Stat.money;
                t.Player.Swipe();
                Assert.True(t.Stat.money > money);
                Engine.Quit();
            }
            using (var again = new TestGame(saveDir: save))
            {
                // On reload the tutorial is not playing, the panel is empty and the bought level
                // is kept.
                Assert.False(again.Game.TutorialPlayer.Playing.Value);
                Assert.True(string.IsNullOrEmpty(Said(again)));
                Assert.Equal(2, again.Stat.billUpgradesLevels[0]);
            }
        }

        [Fact]
        public void TextsWaitTwoSecondsAndMenuPressesDuringABillStepShowTheLockedSum()
        {
            using var t = new TestGame();
            t.Player.Wait(1);
            // This tap comes after only one second, so the first text stays.
            t.Player.Tap();
            Assert.Equal(Text("tutor_1"), Said(t));
            Read(t);
            Collect(t, 50);
            Read(t);
            t.Player.Click("case");
            // The message names this step's sum: the first Bill step's press handler is gone.
            Assert.Equal(LocalizationManager.GetString("locked") + " 200$", t.Game.Installer.Message.IconText.text);
            // The menu press is refused, so the table stays closed.
            Assert.False(t.Game.GuiController.ShowTable.Value);
        }

        [Fact]
        public void TheCloseButtonEndsAButtonStepAndClosesTheTable()
        {
            using var t = new TestGame();
            PlayToFirstButtonStep(t);
            Buy(t, "abacus", "billUpgradeIcon0", "closeMenu");
            // Leaving through closeMenu still keeps the purchase and moves on to the next text.
            Assert.Equal(2, t.Stat.billUpgradesLevels[0]);
            Assert.False(t.Game.GuiController.ShowTable.Value);
            Assert.Equal(Text("tutor_7"), Said(t));
            Read(t);
            var money = t.Stat.money;
            t.Player.Swipe();
            Assert.True(t.Stat.money > money);
        }

        [Fact]
        public void PurchasesAfterTheTutorialStepTheCongratulationsOncePerTableClose()
        {
            // Starts past the tutorial with enough money that none of the purchases below fails.
            using var t = TestGame.AfterTutorial(stat => stat.money = 100000);
            t.Player.Click("abacus");
            t.Player.Click("billUpgradeIcon0/button");
            Assert.Equal(Text("first_congrats_0"), Said(t));
            t.Player.Click("billUpgradeIcon0/button");
            // A second purchase while the table is still open leaves FirstBay at 0.
            Assert.Equal(0, t.Stat.FirstBay.Value);
            Read(t);
            Assert.True(string.IsNullOrEmpty(Said(t)));

            t.Player.Click("closeMenu");
            t.Player.Click("case");
            t.Player.Click("passiveUpgradeIcon0/button");
            Assert.Equal(Text("first_congrats_1"), Said(t));
            t.Player.Click("closeMenu");
            t.Player.Click("case");
            // A second level of a business is no first purchase; a new business is.
            t.Player.Click("passiveUpgradeIcon0/button");
            Assert.Equal(1, t.Stat.FirstBay.Value);
            t.Player.Click("passiveUpgradeIcon1/button");
            Assert.Equal(2, t.Stat.FirstBay.Value);
            // FirstbaySinc ends at the same count as FirstBay.
            Assert.Equal(2, t.Stat.FirstbaySinc);
        }

        [Fact]
        public void TheDiscountDialogOpensTheShopOnceTappedAway()
        {
            using var t = TestGame.AfterTutorial(stat =>
            {
                // A discount timer started an hour ago with no discount current makes the dialog
                // appear within the first frames.
                stat.TimeStartDiscount = DateTime.Now.AddHours(-1);
                stat.CurrentDiscount = DiscountType.None;
            });
            t.Player.Frames(2);
            Assert.Equal(Text("DiscountTram1"), Said(t));
            Read(t);
            Assert.True(t.Game.GuiController.ShowTable.Value);
            // Tapping the dialog away opens the table on its Donate tab.
            Assert.Equal(TableButtons.StatkaPoTableViev.Donate, t.Game.TableButtons.StatusTableButtons.Value);
        }
    }
}
