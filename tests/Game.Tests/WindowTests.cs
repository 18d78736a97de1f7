/*
 * Tests when the rate prompt appears, at launch and after MMM boosts, and how WindowManager stacks
 * windows over the shared Darken backdrop. Each test uses TestGame.AfterTutorial to start past the
 * tutorial with chosen stats. Sibling indices check that the backdrop sits directly under the
 * topmost shown window and moves down as windows close. Waits of 0.6 s let the show and hide
 * animations run, because a close pressed too soon is ignored and a window's GameObject
 * deactivates only after hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rate prompt and the window stack.</summary>
    public class WindowTests
    {
        /// <summary>
        /// The prompt counts as open only while the RateScreen GameObject is active.
        /// </summary>
        static bool RateOpen(TestGame t) => t.Game.WindowManager.GetWindow<RateScreen>().gameObject.activeSelf;

        [Fact]
        public void SixthLaunchAsksToRateAndRateNowOpensTheStoreForGood()
        {
            using var t = TestGame.AfterTutorial(stat => stat.launches = 5);
            Assert.True(RateOpen(t));
            t.Player.Click("rate_now");
            // Checks the log for the store URL that rate_now opens.
            Assert.True(t.Logged("OpenURL: market://details?id="));
            // needShowRateApp is cleared, so later launches no longer ask.
            Assert.False(t.Stat.needShowRateApp);
            t.Player.Wait(0.6f);
            Assert.False(RateOpen(t));
        }

        /// <summary>
        /// The second row is the one that opens; every other row changes exactly one condition from
        /// it and so keeps the prompt closed.
        /// </summary>
        [Theory]
        [InlineData(4, true, false, false, false)] // fifth launch
        [InlineData(5, true, false, false, true)]
        [InlineData(5, false, false, false, false)] // rated already
        [InlineData(5, true, true, false, false)] // in the tutorial
        [InlineData(5, true, false, true, false)] // an MMM boost is running
        public void RatePromptOnLaunch(int launches, bool needShow, bool tutorial, bool mmm, bool opens)
        {
            using var t = TestGame.AfterTutorial(stat =>
            {
                stat.launches = launches;
                stat.needShowRateApp = needShow;
                // A tutor_played of 0 means the tutorial is still in progress.
                stat.tutor_played = tutorial ? 0 : 1;
                stat.mmm = mmm;
            });
            Assert.Equal(opens, RateOpen(t));
        }

        [Fact]
        public void RateLaterResetsTheLaunchCountAndAsksAgainLater()
        {
            using var t = TestGame.AfterTutorial(stat => stat.launches = 7);
            t.Player.Click("rate_later");
            // rate_later sets the launch count back to 0 but keeps needShowRateApp set and opens
            // no URL.
            Assert.Equal(0, t.Stat.launches);
            Assert.True(t.Stat.needShowRateApp);
            Assert.False(t.Logged("OpenURL"));
        }

        [Theory]
        [InlineData(1, false, 2)]
        [InlineData(2, true, 3)] // the third boost
        [InlineData(5, true, 0)] // the sixth: the count starts again
        public void RatePromptAfterEveryThirdMmmBoost(int boostsBefore, bool opens, int countAfter)
        {
            // From a count of 1 a boost makes it 2 with no prompt; from 2 it becomes 3 and
            // prompts; from 5 it prompts and the count goes back to 0.
            using var t = TestGame.AfterTutorial(stat => stat.CheckMMMforRaateAs = boostsBefore);
            // Grants the boost through the purchase handler, with no store involved.
            Purchaser.instance.ApplyPurchase("MMM", "");
            t.Player.Swipe();
            t.Stat.twenty_revenue_end_time_list[0] = Utils.GetCurrentTime() - 1; // the boost's 60 s are over
            // Gives the prompt time to appear after the boost has ended.
            t.Player.Wait(7.5f);
            Assert.Equal(opens, RateOpen(t));
            Assert.Equal(countAfter, t.Stat.CheckMMMforRaateAs);
            // The static hidden flag is reset so later tests in the same process start with the UI
            // shown.
            UIHidder.hidden.Value = false;
        }

        /// <summary>
        /// In Unity a higher sibling index is drawn later, so it appears on top of lower ones.
        /// </summary>
        static int Index(Component c) => c.transform.GetSiblingIndex();

        [Fact]
        public void BucketOpensTheSafeWindowOverTheBackdropAndItsCloseButtonClosesIt()
        {
            using var t = TestGame.AfterTutorial();
            var safe = t.Game.WindowManager.GetWindow<SafeWindow>();
            t.Player.Click("bucket");
            Assert.True(safe.isShown);
            Assert.True(safe.GetComponent<Animator>().GetBool("shown"));
            // The backdrop sits directly under the safe window.
            Assert.Equal(Index(safe) - 1, Index(t.Game.Installer.Darken));

            t.Player.Wait(0.6f);
            t.Player.Click("close_safe");
            Assert.False(safe.isShown);
            Assert.False(safe.GetComponent<Animator>().GetBool("shown"));
            t.Player.Wait(0.6f);
            Assert.False(safe.gameObject.activeSelf);
            // Once the window has hidden and deactivated, the backdrop is turned off.
            Assert.False(t.Game.Installer.Darken.enabled);
        }

        [Fact]
        public void StackedWindowsCloseTopFirstWithTheBackdropUnderTheTopmost()
        {
            using var t = TestGame.AfterTutorial();
            var manager = t.Game.WindowManager;
            var darken = t.Game.Installer.Darken;
            var safe = manager.GetWindow<SafeWindow>();
            var more = manager.GetWindow<MoreMoneyWindow>();
            t.Player.Wait(0.5f);
            t.Player.Click("bucket");
            t.Player.Click("close_safe"); // too soon after the show: ignored
            Assert.True(safe.isShown);

            var closed = 0;
            // The callback counts closes, to show that closing the window runs it exactly once.
            manager.ShowWindow<MoreMoneyWindow>(() => closed++);
            t.Player.Frames(2);
            Assert.Equal(Index(more) - 1, Index(darken));
            // The safe window stays under the backdrop, so it is covered while the other window is
            // on top.
            Assert.True(Index(safe) < Index(darken));
            Assert.True(darken.enabled);

            t.Player.Wait(0.6f);
            // Only the topmost window closes; the backdrop then moves back directly under the safe
            // window.
            manager.CloseTopmost();
            Assert.Equal(1, closed);
            Assert.False(more.isShown);
            Assert.True(safe.isShown);
            Assert.Equal(Index(safe) - 1, Index(darken));

            t.Player.Click("close_safe");
            t.Player.Click("close_safe"); // nothing left open: no effect
            Assert.False(WindowManager.AnyWindowShowed());
            Assert.Equal(1, closed);
        }

        [Fact]
        public void AchievementsReachedAtOnceShowOneWindowAfterTheOtherThenTheGameGoesOn()
        {
            using var language = new Language("en_US.UTF-8");
            using var t = TestGame.AfterTutorial(s => s.money_sum = 300_000); // the tutorial's, 100K and 250K
            var window = t.Game.WindowManager.GetWindow<AchievementWindow>();
            // Three achievements come due at once; each window appears within 2.5 s and has to be
            // shared away with fb before the next one shows.
            for (int shown = 0; shown < 3; shown++)
            {
                t.Player.Wait(2.5f);
                Assert.True(window.gameObject.activeSelf && window.isShown);
                t.Player.Click("fb");
            }
            t.Player.Wait(1);
            // Once the last window is gone, the backdrop is off and swiping earns money again.
            Assert.False(t.Game.Installer.Darken.enabled);
            var money = t.Stat.money;
            t.Player.Swipe();
            Assert.True(t.Stat.money > money);
        }
    }
}
