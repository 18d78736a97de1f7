/*
 * Starts games after the tutorial from a saved discount state (type, start time and payer flag)
 * and checks the sale banner, the donate table, purchase rewards and the discount window rules.
 * Start lets ten frames pass so that startup work, such as choosing the discount, is done before
 * anything is checked. Results are read from the stat, the discount script and the log lines
 * written by the store.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class DonateTests
    {
        static TestGame Start(Action<GlobalStat> setup)
        {
            var t = TestGame.AfterTutorial(setup);
            t.Player.Frames(10);
            return t;
        }

        /// <summary>
        /// Builds a setup that saves the discount type, a start time hoursAgo in the past and the
        /// payer flag into the stat before the game reads it.
        /// </summary>
        static Action<GlobalStat> Discount(DiscountType type, double hoursAgo, bool payer = false) => s =>
        {
            s.CurrentDiscount = type;
            s.TimeStartDiscount = DateTime.Now.AddHours(-hoursAgo);
            s.inappPurchased = payer;
        };

        [Fact]
        public void BannerOpensDonateTableWithTheSaleAndTheStoreAnswersUnpaid()
        {
            // One hour past a saved start with no type, a non-payer is given the melon sale.
            using var t = Start(Discount(DiscountType.None, 1));
            Assert.Equal(DiscountType.CutAmelon_NonPayer, t.Stat.CurrentDiscount);
            t.Player.Click("discount");
            Assert.Equal(TableButtons.StatkaPoTableViev.Donate, t.Game.TableButtons.StatusTableButtons.Value);
            var cells = UnityEngine.Object.FindObjectsOfType<DonateCell>();
            Assert.Equal(16, cells.Length);
            var melon = cells.Single(c => c.name == "cut_a_melon");
            Assert.True(melon.DiscountLayer.activeSelf);
            // On sale the cost line shows the _SELL price and the discount line the normal price,
            // and the two must differ.
            Assert.Equal(Purchaser.PriceFormatted("CUT_A_MELON_SELL").value, melon.CostText.text);
            Assert.Equal(Purchaser.PriceFormatted("CUT_A_MELON").value, melon.DiscountText.text);
            Assert.NotEqual(melon.CostText.text, melon.DiscountText.text);

            // The button buys the _SELL product, and the store stub declines the payment.
            t.Player.Click("cut_a_melon/button");
            Assert.True(t.Logged("OnPurchaseFailed: FAIL. Product: 'CUT_A_MELON_SELL', PurchaseFailureReason: PaymentDeclined"));

            // With the connection down the store is not asked.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                // Waiting 6 s before the lottery click, still offline, ends with the store never
                // asked and the check-connection message shown.
                t.Player.Wait(6);
                t.Player.Click("lottery/button");
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
            Assert.False(t.Logged("sku purchase LOTTERY"));
            Assert.Equal(LocalizationManager.GetString("message_check_internet"), t.Game.Installer.Message.IconText.text);
        }

        // Bequest offers pay GetBequestReward times their factor, three times that during a payer bonus (which
        // ends the discount); the _SELL variants never triple and always end it.
        [Theory]
        [InlineData("LOTS_OF_MONEY", DiscountType.None, 1, false)]
        [InlineData("LOTS_OF_MONEY", DiscountType.Hillary, 3, true)]
        [InlineData("BLESSING", DiscountType.LotsOfMoney, 240, true)]
        [InlineData("HILLARY", DiscountType.CutAmelon_NonPayer, 320, false)]
        [InlineData("CUT_A_MELON_SELL", DiscountType.CutAmelon_NonPayer, 20, true)]
        [InlineData("HILLARY_SELL", DiscountType.Blessing, 320, true)]
        public void BequestOffersPayTheirFactor(string sku, DiscountType discount, double factor, bool ends)
        {
            // With no discount the start is 4 h back, past the 3 h window; the other rows start 1
            // h back, inside it.
            using var t = Start(Discount(discount, discount == DiscountType.None ? 4 : 1));
            var money = t.Stat.money;
            var reward = t.Stat.GetBequestReward();
            Purchaser.instance.ApplyPurchase(sku, "");
            Assert.Equal(money + reward * factor, t.Stat.money);
            // Ending the discount moves its start more than 3 h back; with no discount it was
            // already 4 h back.
            Assert.Equal(ends || discount == DiscountType.None, (DateTime.Now - t.Stat.TimeStartDiscount).TotalHours > 3);
        }

        [Fact]
        public void OtherProductsGrantWhatTheyName()
        {
            using var t = Start(null);
            var p = Purchaser.instance;
            var hard = t.Stat.hardMoney.value;
            foreach (var sku in "HARD_PACK1 HARD_PACK2 HARD_PACK3 HARD_PACK4 HARD_PACK5 MMM MALL CELL PRESS PRESS".Split(' '))
                p.ApplyPurchase(sku, "");
            // The stat's hard money rises by the first four packs only: 300 + 1000 + 2000 + 5000.
            Assert.Equal(hard + 300 + 1000 + 2000 + 5000, t.Stat.hardMoney.value);
            Assert.True(t.Stat.fastDelivery && t.Stat.mmm);
            // PRESS was bought twice, so press is 2 while mall and cell are 1.
            Assert.Equal((1, 1, 2), (t.Stat.mall, t.Stat.cell, t.Stat.press));
        }

        [Fact]
        public void ValidatorRefusesSoAPaidPurchaseGrantsNothing()
        {
            // The store of an earlier scene answered that scene's purchaser; this one's initializes it again.
            using (var earlier = Start(null)) { }
            using var t = Start(null);
            // A new scene's purchaser logs its own store initialization, even after the earlier
            // scene's store.
            Assert.True(t.Logged("OnInitialized: PASS"));
            var hard = t.Stat.hardMoney.value;
            t.Player.Click("toilet");
            // payWith is a static store flag, put back in the finally block so later tests see
            // unpaid answers again.
            UnityPurchasing.payWith = true;
            try { t.Player.Click("hard_pack1/button"); }
            finally { UnityPurchasing.payWith = false; }
            Assert.True(t.Logged("CrossPlatformValidator: receipt refused"));
            // The payment went through but the receipt was refused, so no hard money and no payer
            // flag are given.
            Assert.False(Purchaser.instance.ValidPurchase);
            Assert.Equal(hard, t.Stat.hardMoney.value);
            Assert.False(t.Stat.inappPurchased);
        }

        [Fact]
        public void OffersMatchTheRunningDiscount()
        {
            using var t = TestGame.AfterTutorial();
            var d = t.Game.Installer.DiscountScript;
            foreach (var type in Enum.GetValues<DiscountType>())
            {
                d.CurrentDiscountType.Value = type;
                foreach (var sku in new[] { "LOTS_OF_MONEY", "CUT_A_MELON", "LOTTERY", "BLESSING", "HILLARY", "MMM" })
                {
                    // Every type numbered 4 or above is a payer bonus on each product but MMM, and
                    // a sale only pairs a NonPayer type with its own product.
                    var bonus = (int)type >= 4 && sku != "MMM";
                    var sale = type == DiscountType.CutAmelon_NonPayer && sku == "CUT_A_MELON" || type == DiscountType.Lottery_NonPayer && sku == "LOTTERY";
                    Assert.Equal((bonus, sale, bonus || sale), (d.IsBonus(sku), d.IsDiscount(sku), d.IsBonusOrDiscount(sku)));
                }
            }
        }

        // A window lasts 3 hours from TimeStartDiscount and a new one starts 51 hours after it: a payer gets a
        // random payer type, a non-payer the melon sale, then the lottery sale from then on.
        [Theory]
        [InlineData(DiscountType.None, 1, false, DiscountType.CutAmelon_NonPayer)]
        [InlineData(DiscountType.None, 1, true, DiscountType.LotsOfMoney)]
        [InlineData(DiscountType.CutAmelon_NonPayer, 4, false, DiscountType.None)]
        [InlineData(DiscountType.CutAmelon_NonPayer, 52, false, DiscountType.Lottery_NonPayer)]
        [InlineData(DiscountType.Lottery_NonPayer, 52, false, DiscountType.Lottery_NonPayer)]
        [InlineData(DiscountType.Hillary, 52, true, DiscountType.LotsOfMoney)]
        public void DiscountWindowStartsEndsAndRotates(DiscountType saved, double hoursAgo, bool payer, DiscountType expected)
        {
            using var t = TestGame.AfterTutorial(Discount(saved, hoursAgo, payer));
            t.Player.Wait(0.5f);
            var d = t.Game.Installer.DiscountScript;
            var type = d.CurrentDiscountType.Value;
            // A payer's type is random, so only its range 4 to 8 is checked, while expected still
            // decides whether a window is active.
            if (payer)
                Assert.InRange((int)type, 4, 8);
            else
                Assert.Equal(expected, type);
            var active = expected != DiscountType.None;
            Assert.Equal(active, d.IsActive.Value);
            // The banner sits at x -69 while active and slides out to 500 when not.
            Assert.Equal(active ? -69 : 500, ((RectTransform)d.transform).anchoredPosition.x, 1);
            if (!active) return;
            // A window started 1 h ago has just under 2 h left, which truncates to 1; a rotated
            // window starts now, so just under 3 h truncates to 2.
            Assert.Equal(hoursAgo > 51 ? 2 : 1, (int)d.TimeText.Value.TotalHours);
            Assert.True(t.Logged(LocalizationManager.GetString(payer ? "DiscountTram2" : "DiscountTram1")));

            // Turning the discount off slides the banner back out within half a second.
            t.Controller.DiscountDisable();
            t.Player.Wait(0.5f);
            Assert.False(d.IsActive.Value);
            Assert.Equal(500, ((RectTransform)d.transform).anchoredPosition.x, 1);
        }
    }
}
