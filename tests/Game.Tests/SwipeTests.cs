/*
 * Tests of the swipe mechanic. Each test starts a game whose tutorial is already played, drives it
 * with swipes, frames and waits, and then checks the money, the multiplier and combo, the hidden
 * UI, the boost music volume and the bottom panel's position. Started resets the shared hidden
 * flag before each combo test. Swipes repeats the player's swipe, Digits reads numbers back off
 * the screen text, and SwipeFrom drives raw touch input so a test can check where a swipe may
 * start.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SwipeTests
    {
        [Fact]
        public void SwipeUpPaysTheBillValue()
        {
            // Disposing the game asserts that the engine raised no exceptions during the test.
            using var t = TestGame.AfterTutorial();
            var before = t.Stat.money;
            var bill = t.Stat.currentBillSize;
            t.Player.Swipe();
            // The third argument compares to 6 decimal places, so one plain swipe must add exactly
            // one bill at x1.
            Assert.Equal(before + bill, t.Stat.money, 6);
        }

        static TestGame Started()
        {
            // UIHidder.hidden is a static value, so a test that left it true would make the later
            // checks on it start from the wrong state.
            UIHidder.hidden.Value = false;
            var t = TestGame.AfterTutorial();
            t.Player.Wait(1);
            return t;
        }

        static void Swipes(TestGame t, int count)
        {
            for (int i = 0; i < count; i++)
                t.Player.Swipe();
        }

        /// <summary>The last character of each screen line under this path, in order: one digit per line.</summary>
        static string Digits(TestGame t, string path) =>
            string.Concat(t.Player.Screen().Split('\n').Where(l => l.Contains(path)).Select(l => l[^1]));

        [Fact]
        public void QuickSwipesReachX2AndTheMoneyIsShown()
        {
            using var t = Started();
            var bill = t.Stat.currentBillSize;
            // The first four swipes pay at x1 and the fifth reaches x2 and is paid at it: 4 × 1 +
            // 1 × 2 = 6 bills.
            Swipes(t, 5);
            Assert.Equal(2, t.Controller.multiplier);
            Assert.Equal(6 * bill, t.Stat.money, 6);
            Assert.True(t.Logged("Sound: multiplier"));
            Assert.Contains("smult_x2(Clone)", t.Player.Screen());
            // One frame lets both money displays update before the screen is read.
            t.Player.Frames(1);
            Assert.Equal(t.Stat.money.ToString(), Digits(t, "TopPanel/slot"));
            Assert.Equal(t.Stat.money.ToString(), Digits(t, "MoneyCounter/counter"));
        }

        [Fact]
        public void ComboClimbsX2X3X5AndHidesTheUiThenSlowSwipeAndPauseDropIt()
        {
            using var t = Started();
            var bill = t.Stat.currentBillSize;
            var boost = t.Game.Installer.AudioController.BoostMusicSource;
            var bottom = (RectTransform)t.Game.Installer.BottomPanel.transform;
            Swipes(t, 5);
            Assert.Equal(2, t.Controller.multiplier);
            // Nineteen more swipes keep x2, and the 25th swipe is the first paid at x3.
            Swipes(t, 19);
            Assert.Equal(2, t.Controller.multiplier);
            Swipes(t, 1);
            Assert.Equal(3, t.Controller.multiplier);
            Swipes(t, 20);
            Assert.Equal(5, t.Controller.multiplier);
            // 4 at x1, 20 at x2, 20 at x3, the last at x5.
            Assert.Equal((4 + 40 + 60 + 5) * bill, t.Stat.money, 6);
            Assert.True(UIHidder.hidden.Value);
            Swipes(t, 10);
            // After ten more swipes at x5, the bottom panel sits twice its own height below its
            // rest position and the boost track plays at half volume.
            Assert.Equal(-2 * bottom.sizeDelta.y, bottom.anchoredPosition.y, 1);
            Assert.Equal(0.5f, boost.volume, 2);

            var money = t.Stat.money;
            // A slow swipe: this bill goes 20 frames (just over 0.33 s) after the last, before the 0.2 s poll can drop it.
            t.Player.Frames(13);
            t.Player.Swipe();
            // The slow swipe drops the multiplier to 1 and the combo to 0, and it is itself paid
            // at x1.
            Assert.Equal(1, t.Controller.multiplier);
            Assert.Equal(0, t.Controller.currentCombo);
            Assert.Equal(money + bill, t.Stat.money, 6);

            Swipes(t, 5);
            Assert.Equal(2, t.Controller.multiplier);
            // After a second and a half without a swipe, the game returns to x1, silences the
            // boost track, shows the UI again and puts the bottom panel back.
            t.Player.Wait(1.5f);
            Assert.Equal(1, t.Controller.multiplier);
            Assert.Equal(0f, boost.volume, 2);
            Assert.False(UIHidder.hidden.Value);
            Assert.Equal(0f, bottom.anchoredPosition.y, 1);
        }

        [Fact]
        public void GoldenBillRunsX20UntilTheTwentyListEmpties()
        {
            using var t = Started();
            var bill = t.Stat.currentBillSize;
            var gc = t.Controller;
            gc.SetGoldBill();
            // This sets the private gold_bill field by reflection. If GameController has no such
            // field, GetField returns null and the SetValue call throws.
            typeof(GameController).GetField("gold_bill", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gc, true);
            var countdown = gc.mmm_countdown_5s.gameObject;

            var money = t.Stat.money;
            t.Player.Swipe();
            Assert.Equal(20, gc.multiplier);
            Assert.Equal(money + 20 * bill, t.Stat.money, 6);
            Assert.Equal(1, t.Stat.gold_bill_num);
            Assert.Single(t.Stat.twenty_revenue_end_time_list);
            Assert.True(countdown.activeSelf);
            Assert.True(UIHidder.hidden.Value);
            Assert.True(t.Logged("Sound: mmm") && t.Logged("Sound: countdown5"));

            t.Player.Wait(1);
            // The golden swipe and these two later ones are all paid at x20: 3 × 20 = 60 bills.
            Swipes(t, 2);
            Assert.Equal(20, gc.multiplier);
            Assert.Equal(money + 60 * bill, t.Stat.money, 6);

            // The boost's end time passes (as 5 s of the wall clock would).
            t.Stat.twenty_revenue_end_time_list[0] = Utils.GetCurrentTime() - 1;
            // A second of frames lets the game find the expired end time, remove it and end the
            // x20.
            t.Player.Wait(1);
            Assert.Empty(t.Stat.twenty_revenue_end_time_list);
            Assert.Equal(1, gc.multiplier);
            Assert.False(UIHidder.hidden.Value);
            money = t.Stat.money;
            t.Player.Swipe();
            Assert.Equal(money + bill, t.Stat.money, 6);
            // Four more seconds pass before the countdown object is checked as inactive.
            t.Player.Wait(4);
            Assert.False(countdown.activeSelf);
        }

        /// <summary>A swipe up that starts at this point of the screen.</summary>
        static void SwipeFrom(TestGame t, float x, float y)
        {
            // The finger goes down, moves 40 up on each of five frames (200 in all), then lifts:
            // seven frames per swipe.
            var start = new Vector2(x, y);
            Input.Press(start);
            t.Player.Frames(1);
            for (int i = 1; i <= 5; i++)
            {
                Input.Move(start + new Vector2(0, 40 * i));
                t.Player.Frames(1);
            }
            Input.Release();
            t.Player.Frames(1);
        }

        [Fact]
        public void TouchOverUiOrWithTheTableOpenStartsNoGrip()
        {
            using var t = Started();
            var bill = t.Stat.currentBillSize;
            // At the left edge just above the open table's top (no UI there, open or not); then over the bottom panel.
            const float edge = 10, aboveTable = 980, bottomPanel = 60;
            SwipeFrom(t, edge, aboveTable);
            // Money starts at zero after Started, as the 6 × bill check above shows, so a balance
            // of one bill means only this first swipe was paid.
            Assert.Equal(bill, t.Stat.money, 6);
            SwipeFrom(t, Host.Scene.Width / 2f, bottomPanel);
            Assert.Equal(bill, t.Stat.money, 6);
            // With the abacus table open, the same starting point that paid before must now pay
            // nothing.
            t.Player.Click("abacus");
            SwipeFrom(t, edge, aboveTable);
            Assert.Equal(bill, t.Stat.money, 6);
        }
    }
}
