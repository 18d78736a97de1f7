using Xunit;

namespace Game.Tests
{
    public class SwipeTests
    {
        [Fact]
        public void SwipeUpPaysTheBillValue()
        {
            using var t = TestGame.AfterTutorial();
            var before = t.Stat.money;
            var bill = t.Stat.currentBillSize;
            t.Player.Swipe();
            Assert.Equal(before + bill, t.Stat.money, 6);
        }
    }
}
