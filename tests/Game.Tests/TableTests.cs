/*
 * Tests of the upgrade tables and the settings table. Each test seeds the save through
 * AfterTutorial's setup, then clicks objects by name. The tests check levels, spending, prices,
 * price labels and messages. They also cover the order in which bill slots open, the timed
 * delivery of higher levels, speeding a delivery up with crystals, and the two-tap new game.
 * Levels picks the level array for an upgrade type, so one theory can set levels for any type.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Type = GlobalStat.UpgradeType;

namespace Game.Tests
{
    public class TableTests
    {
        /// <summary>
        /// Returns the stat's own array, so writes made during setup go into the saved stat. Any
        /// type other than Bill or Passive gets the safe array.
        /// </summary>
        static int[] Levels(GlobalStat s, Type type) =>
            type == Type.Bill ? s.billUpgradesLevels : type == Type.Passive ? s.passiveUpgradesLevels : s.safeUpgradesLevels;

        [Fact]
        public void CaseButtonOpensBusinessTableAndACellClickBuys()
        {
            using var t = TestGame.AfterTutorial(s => s.money = 1000);
            t.Player.Click("case");
            Assert.Equal(TableButtons.StatkaPoTableViev.Passive, t.Game.TableButtons.StatusTableButtons.Value);
            var abacus = t.Game.Installer.BottomPanel.bottomAbacus.GetComponent<Image>();
            // The abacus button is gray while the business table is open and turns white again
            // once the table closes.
            Assert.Equal(Color.gray, abacus.color);

            // Buying level 1 of passive slot 0 raises money_dec_total, the running total spent, to
            // 80.
            t.Player.Click("passiveUpgradeIcon0/button");
            Assert.Equal(1, t.Stat.GetUpgradeLevel(0, Type.Passive));
            Assert.Equal(80, t.Stat.money_dec_total);
            var cell = UnityEngine.Object.FindObjectsOfType<UpgradeCell>().Single(c => c.name == "passiveUpgradeIcon0");
            // After the purchase, the cell's label shows the price of the next level, formatted by
            // GetNumberRepresentation and prefixed with "$".
            Assert.Equal("$" + t.Stat.GetUpgradePrice(0, Type.Passive).GetNumberRepresentation(), cell.Price.text);
            var message = t.Game.Installer.Message;
            // The purchase message begins with the localized "bought" text and shows the bought
            // item's sprite as its icon.
            Assert.StartsWith(LocalizationManager.GetString("message_bought"), message.IconText.text);
            Assert.True(message.Icon.enabled);
            Assert.Equal("passiveUpgradeIcon0", message.Icon.sprite.name);

            // Taking the purchase back takes its level back, so the next purchase is level 1 again.
            t.Stat.DismissLastUpgrade();
            Assert.Equal(0, t.Stat.GetUpgradeLevel(0, Type.Passive));
            t.Player.Click("passiveUpgradeIcon0/button");
            Assert.Equal(1, t.Stat.GetUpgradeLevel(0, Type.Passive));

            t.Player.Click("closeMenu");
            Assert.False(t.Game.GuiController.ShowTable.Value);
            Assert.Equal(Color.white, abacus.color);
        }

        [Fact]
        public void SettingsTableTogglesSoundAndOpensAchievements()
        {
            using var t = TestGame.AfterTutorial();
            t.Player.Click("Settings");
            // Sound is switched off both in the stat and on the background music source.
            t.Player.Click("settings_sound/button");
            Assert.False(t.Stat.soundEnabled);
            Assert.True(t.Game.Installer.AudioController.BgMusicSource.mute);
            t.Player.Click("settings_achievements/button");
            Assert.True(t.Logged("ShowAchievementsUI"));

            // A Russian device also offers the VK entries.
            t.Player.Click("closeMenu");
            // LANG is restored in finally, so the variable goes back to its old value even if
            // rebuilding the buttons throws.
            var lang = Environment.GetEnvironmentVariable("LANG");
            Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
            // The settings buttons are rebuilt while LANG names a Russian locale; the click below
            // relies on the VK join button that this rebuild adds.
            try { t.Game.TableButtons.SetSettingsButtons(); }
            finally { Environment.SetEnvironmentVariable("LANG", lang); }
            t.Player.Click("settings_vk_join/button");
            Assert.True(t.Game.WindowManager.GetWindow<JoinGroupWindows>().gameObject.activeSelf);
        }

        [Fact]
        public void NewGameNeedsTwoTaps()
        {
            using var t = TestGame.AfterTutorial(s => s.money = 5000);
            t.Player.Click("Settings");
            t.Player.Click("settings_new_game/button");
            Assert.Equal(5000, t.Stat.money);
            // The first tap only shows the reset prompt and leaves the money untouched.
            Assert.Equal(LocalizationManager.GetString("reset_tap"), t.Game.Installer.Message.IconText.text);
            t.Player.Click("settings_new_game/button");
            Assert.Equal(0, t.Stat.money);
            Assert.True(t.Game.TutorialPlayer.Playing.Value);
            // The second tap resets the money, starts the tutorial again and saves tutor_played as
            // 0.
            Assert.Equal(0, PersistentData.Load<GlobalStat>("data", false).tutor_played);
        }

        [Fact]
        public void EverySlotBoughtCountsAsAllBoughtWhateverTheLevels()
        {
            // All passive slots are at level 4. Every safe slot is also at 4 except slot 23, which
            // stays at 0, so only the safe table counts as not fully bought.
            using var t = TestGame.AfterTutorial(s => { Array.Fill(s.passiveUpgradesLevels, 4); Array.Fill(s.safeUpgradesLevels, 4); s.safeUpgradesLevels[23] = 0; });
            Assert.True(t.Stat.AllBuyed(Type.Passive));
            Assert.False(t.Stat.AllBuyed(Type.Safe));
        }

        // Bill: x1, x2, then x4 at any higher level; passive and safe: x1.4 per level.
        [Theory]
        [InlineData(Type.Bill, 0, 1100.0)]
        [InlineData(Type.Bill, 3, 4400.0)]
        [InlineData(Type.Passive, 2, 880 * 1.96)]
        [InlineData(Type.Safe, 3, 2200 * 2.744)]
        public void PriceGrowsWithLevel(Type type, int level, double price)
        {
            // Bill slot 0 is set to level 3 before slot 1's level is written. For the Bill case,
            // Levels writes into the same bill array.
            using var t = TestGame.AfterTutorial(s => { s.billUpgradesLevels[0] = 3; Levels(s, type)[1] = level; });
            // A precision of 0 compares the prices rounded to whole numbers.
            Assert.Equal(price, t.Stat.GetUpgradePrice(1, type), 0);
        }

        [Fact]
        public void BillSlotsOpenInOrderAndOnlyWithTheMoney()
        {
            using var t = TestGame.AfterTutorial(s => { s.money = 300; s.billUpgradesLevels[0] = 2; });
            t.Player.Click("abacus");
            // With only 300 money, the click leaves slot 0 at level 2.
            t.Player.Click("billUpgradeIcon0/button");
            Assert.Equal(2, t.Stat.GetUpgradeLevel(0, Type.Bill));

            t.Stat.AddMoney(1e6);
            t.Player.Click("billUpgradeIcon1/button");
            // Slot 1 stays closed while slot 0 is at level 2, even with a million in hand.
            Assert.Equal(0, t.Stat.GetUpgradeLevel(1, Type.Bill));
            t.Player.Click("billUpgradeIcon0/button");
            t.Player.Click("billUpgradeIcon0/button");
            // Two clicks bring slot 0 to level 3.
            Assert.Equal(3, t.Stat.GetUpgradeLevel(0, Type.Bill));
            t.Player.Click("billUpgradeIcon1/button");
            t.Player.Click("billUpgradeIcon2/button");
            // Slot 1 opens to level 1, but slot 2 stays at 0 while slot 1 is only at level 1.
            Assert.Equal(new[] { 3, 1, 0 }, t.Stat.billUpgradesLevels.Take(3));
        }

        // Passive slots from 4 and safe capacity slots above 4 are delivered from their second level on: paid at the
        // order, bought by GlobalStat's watcher when the time is due, without paying again.
        [Theory]
        [InlineData(Type.Passive, 4, "case")]
        [InlineData(Type.Safe, 5, "safe")]
        public void SecondLevelIsDeliveredAndPaidAtTheOrder(Type type, int slot, string button)
        {
            // Setting the slot to level 1 makes the next click order level 2.
            using var t = TestGame.AfterTutorial(s => { s.money = 1e9; Levels(s, type)[slot] = 1; });
            t.Player.Click(button);
            // The price is read before the click because the order changes the next price.
            var price = t.Stat.GetUpgradePrice(slot, type);
            // The cell path is built from the type name, for example "passiveUpgradeIcon4/button"
            // for Passive slot 4.
            t.Player.Click(type.ToString().ToLower() + "UpgradeIcon" + slot + "/button");
            var delivery = (type == Type.Passive ? t.Stat.PassiveUpgradeDostavka : t.Stat.SafeUpgradesDostavka)[slot];
            Assert.Equal(1, t.Stat.GetUpgradeLevel(slot, type));
            Assert.Equal(price, t.Stat.money_dec_total);
            // The order pays at once but keeps level 1; the delivery is due 28 to 30 seconds
            // later, and one notification shows the same countdown.
            Assert.InRange((delivery.value - DateTime.Now).TotalSeconds, 28, 30);
            Assert.InRange(t.Game.TableButtons.NotificationDictionary.Single().Value, 28, 30);

            delivery.value = DateTime.Now.AddSeconds(0.5);
            // Frames run without waiting for the wall clock, so five of them cannot reach a
            // delivery half a second away.
            t.Player.Frames(5);
            Assert.Equal(1, t.Stat.GetUpgradeLevel(slot, type));
            // The real sleep lets DateTime.Now pass the delivery time; the following frames let
            // the watcher raise the level to 2 without charging again.
            System.Threading.Thread.Sleep(700);
            t.Player.Frames(20);
            Assert.Equal(2, t.Stat.GetUpgradeLevel(slot, type));
            Assert.Equal(price, t.Stat.money_dec_total);
            Assert.Empty(t.Game.TableButtons.NotificationDictionary);
        }

        [Fact]
        public void SpeedUpPaysCrystalsOrOffersAPack()
        {
            // A delivery 59.5 minutes away costs 85 crystals.
            Assert.Equal(85, SpeedUpWindow.CalculateCost(DateTime.Now.AddMinutes(59.5)));
            using var language = new Language("ru_RU.UTF-8"); // the crystal event names the item in English
            using var t = TestGame.AfterTutorial(s => { s.money = 1e9; s.passiveUpgradesLevels[4] = 1; s.passiveUpgradesLevels[5] = 1; });
            t.Player.Click("case");
            t.Player.Click("passiveUpgradeIcon4/button");
            // The first click orders level 2 and the second opens the speed-up for that pending
            // delivery, so the stat records slot 4, level 1 and the slot's title id.
            t.Player.Click("passiveUpgradeIcon4/button");
            Assert.Equal((4, 1, "passive_upgrade_4"), (t.Stat.buttonID, t.Stat.UPGLvl, t.Stat.ButtonTitleId));
            var cost = SpeedUpWindow.CalculateCost(t.Stat.PassiveUpgradeDostavka[4].value);
            Assert.Equal(cost.ToString(), t.Game.Installer.SpeedUpCost.text);
            t.Player.Click("speed_up_do");
            // Crystals start at 200 here, and the cost follows the time left on slot 4's delivery.
            Assert.Equal(200 - cost, t.Stat.hardMoney.value);
            // The analytics event names the item in English while the game shows it in Russian.
            Assert.Equal("Coffee shop", LocalyticsUnity.Localytics.events.Last(e => e.name == "Crystal dec").attributes["Name"]);
            Assert.Equal("Кофейня", LocalizationManager.GetString("passive_upgrade_4"));
            Assert.Equal(2, t.Stat.GetUpgradeLevel(4, Type.Passive));

            // 20 hours cost 467 crystals, more than the 169 left: the 1000-crystal pack (2) is offered.
            t.Player.Click("passiveUpgradeIcon5/button");
            // The delivery is pushed 20 hours out before the speed-up is opened.
            t.Stat.PassiveUpgradeDostavka[5].value = DateTime.Now.AddHours(20);
            t.Player.Click("passiveUpgradeIcon5/button");
            t.Player.Click("speed_up_do");
            var more = t.Game.WindowManager.GetWindow<MoreMoneyWindow>();
            Assert.True(more.isShown);
            Assert.Equal("1000", more.packText.text);
            t.Player.Click("buy_pack");
            // Buying the offered pack starts a store purchase of the HARD_PACK2 item.
            Assert.True(t.Logged("sku purchase HARD_PACK2"));
        }
    }
}
