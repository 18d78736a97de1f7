/*
 * Drives a TestGame through its Player and checks passive income, its boost multipliers, and the
 * safe's fill, gauge, window and payout against GlobalStat fields and the text the Player reads
 * off the screen. WithPassive and Started both start past the tutorial. WithPassive leaves exactly
 * one business bought and no money. Started leaves the achievement window shared away, so later
 * clicks reach the safe. Each test holds its game in a using, so the game is disposed when the
 * test ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class IncomeAndSafeTests
    {
        /// <summary>
        /// Times are in the game's own clock. Now - 3600 is one hour back, as the safe test shows
        /// by finding 36 saved at 36 an hour.
        /// </summary>
        static long Now => Utils.GetCurrentTime();

        /// <summary>A game after the tutorial that has bought the first business (1 a second) with its price.</summary>
        static TestGame WithPassive(Action<GlobalStat> setup = null)
        {
            // The hidden flag is static and outlives a game, so each helper resets it before
            // building one; the oligarch test does the same by hand.
            UIHidder.hidden.Value = false;
            var t = TestGame.AfterTutorial(setup);
            // Adding exactly 80 and then expecting nothing left pins the first business price at
            // 80. The income tests therefore start from zero, and every amount counted later was
            // paid during the test.
            t.Stat.AddMoney(80);
            Assert.True(t.Stat.BuyUpgrade(0, GlobalStat.UpgradeType.Passive));
            Assert.Equal(0, t.Stat.money, 6);
            return t;
        }

        /// <summary>A game after the tutorial whose first achievement window (up about 1.6 s in) is shared away.</summary>
        static TestGame Started(Action<GlobalStat> setup = null)
        {
            UIHidder.hidden.Value = false;
            var t = TestGame.AfterTutorial(setup);
            t.Player.Wait(2.2f);
            Assert.True(t.Player.Click("fb"));
            return t;
        }

        [Fact]
        public void PassiveIncomeIsPaidAndDropsFallIntoTheDestroyer()
        {
            using var t = WithPassive();
            var lastY = new Dictionary<Rigidbody, float>();
            // 600 frames at an income of 1 a second should pay close to 10, hence the 9.4 to 10.01
            // range checked after the loop.
            for (int i = 0; i < 600; i++)
            {
                t.Player.Frames(1);
                var alive = UnityEngine.Object.FindObjectsOfType<Rigidbody>();
                // One drop at a time for this income; each one that went was taken at the destroyer (y -9).
                Assert.True(alive.Length <= 1);
                // A destroyed Unity object tests false, so this picks the bodies gone since they
                // were recorded, and their last y must lie between -10 and -7. Gone bodies stay in
                // the dictionary and are checked again on later frames against the same value.
                foreach (var gone in lastY.Keys.Where(b => !b))
                    Assert.InRange(lastY[gone], -10f, -7f);
                foreach (var b in alive)
                    lastY[b] = b.transform.position.y;
            }
            Assert.InRange(t.Stat.money, 9.4, 10.01);
            Assert.True(lastY.Count >= 4, "drops spawned: " + lastY.Count);
            Assert.Contains("TopPanel/MoneyIncome: $1 / SEC", t.Player.Screen());
        }

        [Fact]
        public void IncomeDisplayFollowsEachChangeWithOneSubscriptionUntilDestroyed()
        {
            using var t = WithPassive();
            var income = t.Controller.calculatedIncome;
            // Reads the private observers list of the UniRx ReactiveProperty by reflection to
            // count its subscriptions, so it relies on that field name.
            var observers = (System.Collections.IList)typeof(ReactiveProperty<double>)
                .GetField("observers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(income);
            var before = observers.Count;
            t.Stat.AddMoney(1000);
            for (int i = 0; i < 3; i++)
            {
                Assert.True(t.Stat.BuyUpgrade(0, GlobalStat.UpgradeType.Passive));
                t.Player.Wait(0.6f);
            }
            Assert.Equal(before, observers.Count);
            Assert.Contains("TopPanel/MoneyIncome: $4 / SEC", t.Player.Screen());

            var display = UnityEngine.Object.FindObjectOfType<MoneyDisplay>();
            // Unity's Destroy takes effect at the end of the frame, so the wait comes before the
            // count. The count must then drop by exactly the display's one subscription.
            UnityEngine.Object.Destroy(display);
            t.Player.Wait(0.6f);
            Assert.Equal(before - 1, observers.Count);
        }

        /// <summary>
        /// Each row gives the expected ratio of money paid to the base passive share. One ad boost
        /// doubles it, two double-revenue boosts give 4, one twenty boost gives 20, and mall level
        /// 2 gives 1.69, which is 1.3 squared. The last row multiplies them all.
        /// </summary>
        [Theory]
        [InlineData(1, 0, 0, 0, 2.0)]
        [InlineData(0, 2, 0, 0, 4.0)]
        [InlineData(0, 0, 1, 0, 20.0)]
        [InlineData(1, 1, 1, 2, 2 * 2 * 20 * 1.69)]
        public void PassiveBoostsMultiplyThePayout(int ads, int doubles, int twenty, int mall, double factor)
        {
            using var t = WithPassive(s =>
            {
                // Repeat adds that many end times, each an hour ahead, so a zero count adds none
                // and leaves the boost off.
                s.ads_revenue_end_time_list.AddRange(Enumerable.Repeat(Now + 3600, ads));
                s.double_revenue_end_time_list.AddRange(Enumerable.Repeat(Now + 3600, doubles));
                s.twenty_revenue_end_time_list.AddRange(Enumerable.Repeat(Now + 3600, twenty));
                s.mall = mall;
            });
            var s = t.Stat;
            t.Player.Wait(2);
            Assert.True(s.money_inc_passive_row > 0);
            Assert.Equal(factor, s.money / s.money_inc_passive_row, 3);
            // Each boost books only what it adds, so the shares add up to what was paid.
            var shares = s.money_inc_passive_row + s.money_inc_from_ads + s.money_inc_from_double_revenue + s.money_inc_mmm + s.money_inc_mall;
            Assert.Equal(s.money, shares, 3);
        }

        [Fact]
        public void SafeFillsTheGaugeAndWindowAndTheGrabPaysItOut()
        {
            using var t = Started(s =>
            {
                // At 36 an hour from an hour ago the safe holds 36. The upper bound leaves room
                // for the 2.2 s that Started waits, about 0.02 more.
                s.bucketIncome = 36;
                s.savingStartTime = Now - 3600;
            });
            Assert.InRange(t.Stat.currentBucket, 36, 36.2);
            var gauge = UnityEngine.Object.FindObjectOfType<Bucket>().Content.rectTransform;
            // 36 of 50 is 0.72 of the way; the expected height is 89 * 8 / 11, about 64.73,
            // checked to three places.
            Assert.Equal(89 * 8 / 11f, gauge.sizeDelta.y, 3);

            t.Player.Click("bucket");
            var safe = t.Game.WindowManager.GetWindow<SafeWindow>();
            Assert.True(safe.isShown);
            var screen = t.Player.Screen();
            Assert.Contains("SafeWindow/SavingsText: $36/50", screen);
            Assert.Contains("SafeWindow/IncomeText: $36 / hour", screen);
            // There are ten progress_green children. For 36 of 50, the seven with indices 3 to 9
            // are active and 0 to 2 are not.
            var lit = Enumerable.Range(0, 10).Where(i => safe.transform.Find("progress_green").GetChild(i).gameObject.activeSelf);
            Assert.Equal(Enumerable.Range(3, 7), lit);

            t.Player.Wait(0.5f);
            var money = t.Stat.money;
            var bucket = t.Stat.currentBucket;
            t.Player.Click("safe_grab");
            Assert.Equal(money + bucket, t.Stat.money, 6);
            Assert.False(safe.isShown);
            // After the grab the safe starts again from empty; at 36 an hour, 1.1 s adds only
            // about 0.011.
            t.Player.Wait(1.1f);
            Assert.InRange(t.Stat.currentBucket, 0, 0.1);

            // A destroyed gauge is no longer drawn.
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<Bucket>());
            t.Player.Frames(1);
            var height = gauge.sizeDelta.y;
            t.Stat.currentBucket = 36;
            t.Player.Frames(2);
            Assert.Equal(height, gauge.sizeDelta.y);
        }

        [Fact]
        public void SafeUpgradesAddTheirAmountOnTopOfTheCellBoost()
        {
            using var t = Started(s => { s.cell = 1; s.money = 1e9; });
            var s = t.Stat;
            // Slot 0 raises the hourly income and slot 1 the capacity. The amounts are read before
            // buying and each slot is bought twice, so with the base capacity of 50 the expected
            // size is 1.3 * (50 + 2 * capacity).
            var (income, capacity) = (s.GetUpgradeAmount(0, GlobalStat.UpgradeType.Safe), s.GetUpgradeAmount(1, GlobalStat.UpgradeType.Safe));
            foreach (var slot in new[] { 0, 0, 1, 1 })
                Assert.True(s.BuyUpgrade(slot, GlobalStat.UpgradeType.Safe));
            Assert.Equal(1.3f * 2 * income, s.bucketIncome, 3);
            Assert.Equal(1.3f * (50 + 2 * capacity), s.bucketSize, 3);
        }

        [Fact]
        public void AnOligarchGameSwipesAndShowsTheSafeOnItsSmoothGaugeAndGoldBar()
        {
            UIHidder.hidden.Value = false;
            using var t = TestGame.AfterTutorial(s => s.currentBucket = 25, OligarchType.Oligarch);
            t.Player.Wait(3);
            Assert.True(t.Player.Click("fb"));
            t.Player.Wait(1);
            var money = t.Stat.money;
            t.Player.Swipe();
            Assert.Equal(money + t.Stat.currentBillSize, t.Stat.money, 6);
            // Half full: the gauge sits halfway between 21 and 67, the bar at 8 of its 17 steps.
            Assert.Equal(44, UnityEngine.Object.FindObjectOfType<Bucket>().Content.rectTransform.sizeDelta.y, 2);
            t.Player.Click("bucket");
            Assert.Equal(8 / 17f * 373.9f, t.Game.Installer.SafeProgressGold.rectTransform.sizeDelta.x, 2);
        }

        /// <summary>
        /// The rows trace the clamp. 100 hours at 36 an hour is 3600, capped at the base 50. With
        /// cell 2 the cap is 50 * 1.3 * 1.3 = 84.5, and the 34.5 above 50 is booked as deposit. A
        /// start 100 hours in the future fills nothing.
        /// </summary>
        [Theory]
        [InlineData(100, 0, 50, 0)]
        [InlineData(100, 2, 84.5, 34.5)]
        [InlineData(-100, 0, 0, 0)]
        public void SafeFillIsClampedAndTheGrabIsSplitByTheCellLevel(int hoursAgo, int cell, double filled, double deposit)
        {
            using var t = Started(s =>
            {
                s.bucketIncome = 36;
                s.savingStartTime = Now - hoursAgo * 3600L;
                s.cell = cell;
            });
            Assert.Equal(filled, t.Stat.currentBucket, 3);
            t.Player.Click("bucket");
            t.Player.Wait(0.5f);
            t.Player.Click("safe_grab");
            Assert.Equal(filled, t.Stat.money, 3);
            Assert.Equal(deposit, t.Stat.money_inc_deposit, 3);
            Assert.Equal(filled - deposit, t.Stat.money_inc_safe_row, 3);
        }

        [Fact]
        public void SafeWindowClosesOrOpensTheSafeTableAndNeverOpensInTheTutorial()
        {
            using (var t = Started())
            {
                var safe = t.Game.WindowManager.GetWindow<SafeWindow>();
                t.Player.Click("bucket");
                t.Player.Wait(0.5f);
                t.Player.Click("close_safe");
                Assert.False(safe.isShown);
                Assert.False(t.Game.GuiController.ShowTable.Value);

                t.Player.Wait(0.6f); // the closed window is put away after 0.5 s
                // and is no longer redrawn until it opens again.
                var savings = safe.SavingsText.text;
                // Setting the bucket while the window is put away must leave its text alone;
                // reopening redraws it from the new value of 7.
                t.Stat.currentBucket = 7;
                t.Player.Frames(2);
                Assert.Equal(savings, safe.SavingsText.text);
                t.Player.Click("bucket");
                Assert.StartsWith("$7/", safe.SavingsText.text);
                t.Player.Wait(0.5f);
                t.Player.Click("safe_get_bigger");
                Assert.False(safe.isShown);
                Assert.True(t.Game.GuiController.ShowTable.Value);
                Assert.Equal(TableButtons.StatkaPoTableViev.Safe, t.Game.TableButtons.StatusTableButtons.Value);
            }
            // A plain TestGame, unlike AfterTutorial, is expected to be in the tutorial, where the
            // bucket click must not show the safe.
            using (var t = new TestGame())
            {
                t.Player.Click("bucket");
                Assert.False(t.Game.WindowManager.GetWindow<SafeWindow>().isShown);
            }
        }
    }
}
