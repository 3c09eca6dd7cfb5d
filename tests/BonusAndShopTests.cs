/*
 * Drives a simulated phone through the bonus popup, the coin and bonus shops and the out-of-coins
 * card draw, and checks widget texts, Settings values, analytics events and static flags. Each
 * test starts a Phone and, where needed, seeds Settings in the Start callback before the game
 * reads them. It then taps named widgets and moves time forward with Wait. WaitForBonusOffer waits
 * out the bonus timer and returns the offer text, and AssertGiven parses that text to check that
 * the matching reward arrived. The assertions assume a starting balance of 1000 coins and read
 * statics such as GameDirector.AdPlaying and StandInStore.Pays directly.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Assets;
using Assets.Config;
using Assets.Services;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BonusAndShopTests
    {
        /// <summary>Checks that the bonus the offer named was given.</summary>
        static void AssertGiven(Phone phone, string offer, int balanceBefore)
        {
            // The first run of digits in the offer is taken as the amount, so "Take 500 coins"
            // gives 500.
            var amount = int.Parse(Regex.Match(offer, @"\d+").Value);
            // The offer wording decides the reward kind. Coins add to the balance (1000 before
            // plus 500 gives 1500). Free spins show as "x" plus the count in the total-bet field.
            // Anything else is checked as a percentage bonus whose badge begins with "+N%".
            if (offer.Contains(" coins"))
                Assert.Equal(balanceBefore + amount, phone.Balance);
            else if (offer.Contains(" free spins"))
                Assert.Equal("x" + amount, phone.Text("TotalBetValue"));
            else
                Assert.StartsWith("+" + amount + "%", phone.Text("BonusBadgeLabel"));
        }

        /// <summary>
        /// Moves time forward by the wait in minutes plus two seconds so the bonus fill has
        /// completed before Bonus is tapped, then returns the popup text, which holds the offer.
        /// With 2 minutes the wait is 122 seconds.
        /// </summary>
        static string WaitForBonusOffer(Phone phone, float minutes)
        {
            phone.Wait(minutes * 60 + 2);
            phone.Tap("Bonus");
            return phone.Text("PopupText");
        }

        [Fact]
        public void TheBonusFillsOverTheWaitThenIsGivenAfterTheVideo()
        {
            using (var phone = new Phone().Start())
            {
                phone.OpenMachine();
                // Tapping the bonus while it is still loading only shows the please-wait popup.
                phone.Tap("BonusLoading");
                Assert.Equal("Wait till the progress bar is full to get a bonus!", phone.Text("PopupText"));
                phone.Tap("PopupOk");
                // 58 seconds of a three-minute wait is about 0.322 of the bar, hence the 0.32 to
                // 0.34 range. The bonus cannot be tapped yet.
                phone.Wait(58);
                Assert.InRange(Object.FindObjectsOfType<Image>().Single(i => i.name == "BonusFill").fillAmount, 0.32f, 0.34f);
                Assert.False(phone.CanTap("Bonus"));

                // With the earlier 58 seconds this makes 180 seconds in total, which fills the
                // bar.
                var offer = WaitForBonusOffer(phone, 2);
                Assert.Matches("^Would you like to get .+ for watching a short video\\?$", offer);
                Assert.Equal("WATCH!", phone.Text("PopupOkLabel"));
                // Accepting starts the video. AdPlaying is set and button sounds stay muted until
                // the video ends five seconds later, when the reward is paid and the loading state
                // returns.
                phone.Tap("PopupOk");
                Assert.True(GameDirector.AdPlaying);
                Assert.True(AudioManager.Instance.ButtonTapSound.mute);
                phone.Wait(5);
                Assert.False(GameDirector.AdPlaying);
                Assert.False(AudioManager.Instance.ButtonTapSound.mute);
                AssertGiven(phone, offer, 1000);
                Assert.True(phone.CanTap("BonusLoading"));
            }
        }

        [Fact]
        public void WithoutAVideoTheBonusIsGivenAnywayAndBoughtBonusesNeedNone()
        {
            // With AdFill false no video can load, so the offer becomes a plain gift, and PopupIap
            // cannot be tapped in this popup.
            using (var phone = new Phone { AdFill = false, Country = "US" }.Start())
            {
                phone.OpenMachine();
                var offer = WaitForBonusOffer(phone, 3);
                Assert.Matches("^There is currently no bonus video to watch, but we won't leave you with nothing! Take .+ and enjoy the game!$", offer);
                Assert.False(phone.CanTap("PopupIap"));
                phone.Tap("PopupOk");
                AssertGiven(phone, offer, 1000);
            }
            // The Start callback seeds two prepaid bonuses and a one-minute wait, so the offer
            // shows the remaining count and skips the video.
            using (var phone = new Phone().Start(() =>
            {
                Settings.Save("FreeBonuses", 2);
                Settings.Save("BonusWaitTime", 1f);
            }))
            {
                phone.OpenMachine();
                var offer = WaitForBonusOffer(phone, 1);
                Assert.Matches("^Would you like to get .+\\? \\(2 bonuses left\\)$", offer);
                Assert.Equal("Sure!", phone.Text("PopupOkLabel"));
                phone.Tap("PopupOk");
                Assert.False(GameDirector.AdPlaying);
                AssertGiven(phone, offer, 1000);
                // Taking a prepaid bonus uses one of them, so 2 becomes 1.
                Assert.Equal(1, Settings.Load("FreeBonuses", 0));
            }
        }

        [Fact]
        public void ATimedPercentageBonusRaisesWinsWhileItsBadgeCountsDown()
        {
            using (var phone = new Phone().Start(() =>
            {
                Settings.Save("FreeBonuses", 20);
                Settings.Save("BonusWaitTime", 1f);
            }))
            {
                // With one symbol per reel every spin lands the same combination, which the
                // balance check below treats as paying exactly the bet back.
                phone.OpenMachine(0, m =>
                {
                    m.SymbolsReelLeft = new System.Collections.Generic.Dictionary<int, int> { { 0, 20 } };
                    m.SymbolsReelCenter = new System.Collections.Generic.Dictionary<int, int> { { 1, 20 } };
                    m.SymbolsReelRight = new System.Collections.Generic.Dictionary<int, int> { { 2, 20 } };
                });
                // BetLess wraps the bet from 1 to 10, so each spin costs 10 coins.
                phone.Tap("BetLess");
                string offer;
                // Offers are declined with PopupCancel until one is a percentage bonus, waiting a
                // minute for each new offer.
                while (!(offer = WaitForBonusOffer(phone, 1)).Contains("% more"))
                    phone.Tap("PopupCancel");
                phone.Tap("PopupOk");
                var percent = int.Parse(Regex.Match(offer, @"\d+").Value);
                // The badge shows the percent and a countdown of about five minutes, so right
                // after it starts it reads 05:xx or 04:xx.
                Assert.Matches("^\\+" + percent + "%\\n0[45]:\\d\\d$", phone.Text("BonusBadgeLabel"));

                var before = phone.Balance;
                phone.Spin();
                // Worked case: a 10-coin bet, a 10-coin win and the bonus added with integer
                // division, so 25 percent adds 2 and 15 percent adds 1.
                Assert.Equal(before - 10 + 10 + 10 * percent / 100, phone.Balance);
                phone.Tap("BonusBadge");
                Assert.Matches("^\\n\\n04:\\d\\d$", phone.Text("PopupTitle"));
                phone.Tap("PopupOk");

                // After 300 seconds the bonus has run out and the badge is gone, so the same
                // winning spin leaves the balance unchanged.
                phone.Wait(300);
                Assert.Null(phone.Text("BonusBadgeLabel"));
                before = phone.Balance;
                phone.Spin();
                Assert.Equal(before, phone.Balance);
            }
        }

        [Fact]
        public void TheShopListsThePacksAndAPurchaseIsDeclinedUnlessTheStorePays()
        {
            using (var phone = new Phone().Start())
            {
                phone.OpenMachine();
                // TopLeft opens the coin shop for this default phone.
                phone.Tap("TopLeft");
                Assert.Equal("$0.99", phone.Text("Coins1000Price"));
                // The pack texts show promotions applied to the base amounts; for example, 7000
                // plus 20 percent gives 8400.
                Assert.Equal("8400 (+20%)", phone.Text("Coins7000Amount"));
                Assert.Equal("108% more", phone.Text("Coins7000More"));
                Assert.Equal("20000 (was 15000)", phone.Text("Coins15000Amount"));
                Assert.Equal("60000 (+10000)", phone.Text("Coins50000Amount"));
                // While StandInStore.Pays is false the purchase is declined, the log shows the
                // error and the balance stays 1000.
                phone.Tap("Coins1000Buy");
                Assert.Equal("Error: Payment was declined.", phone.Text("CoinsShopLog"));
                Assert.Equal(1000, phone.Balance);

                StandInStore.Pays = true;
                // Once the store pays, the 7000 pack credits its promoted 8400, so 1000 + 8400 =
                // 9400, and the Purchase event names the PercentMore promotion.
                phone.Tap("Coins7000Buy");
                Assert.Equal("Purchase ended successfully.", phone.Text("CoinsShopLog"));
                Assert.Equal(9400, phone.Balance);
                Assert.Equal("PercentMore", Analytics.Events.Single(e => e.Key == "Purchase").Value["Promotion"]);
                phone.Tap("CoinsShopClose");

                // 180 seconds fills the bonus timer so Bonus opens its popup, and PopupIap from
                // there opens the bonus shop.
                phone.Wait(180);
                phone.Tap("Bonus");
                phone.Tap("PopupIap");
                Assert.Equal("$1.99", phone.Text("Bonuses50Price"));
                Assert.Equal("99% more", phone.Text("Bonuses500More"));
                // Buying 50 bonuses stores that count and sets BonusWaitTime to 2. Closing the
                // shop returns to the pending offer, which now needs no video and uses one bonus,
                // leaving 49.
                phone.Tap("Bonuses50Buy");
                Assert.Equal(50, Settings.Load("FreeBonuses", 0));
                Assert.Equal(2f, Settings.Load("BonusWaitTime", 0f));
                phone.Tap("BonusShopClose");
                Assert.EndsWith("? (50 bonuses left)", phone.Text("PopupText"));
                phone.Tap("PopupOk");
                Assert.False(GameDirector.AdPlaying);
                Assert.Equal(49, Settings.Load("FreeBonuses", 0));
            }
        }

        [Fact]
        public void OnAmazonUndergroundSpinningWithoutCoinsOffersACardDraw()
        {
            // The callback empties the balance, so with this store value tapping Spin opens the
            // card draw instead of spinning.
            using (var phone = new Phone { Store = AndroidStore.AmazonUnderground }.Start(() => Settings.Save("TotalBalance", 0)))
            {
                phone.OpenMachine();
                phone.Tap("Spin");
                Assert.Equal("Out of coins? Pick a card!", phone.Text("DrawCoinsText"));
                phone.Tap("Card2");
                var won = int.Parse(phone.Text("DrawCoinsWin"));
                Assert.Equal(won, phone.Balance);
                // The three cards hold 50, 100 and 200 in some order. Sorting the labels makes the
                // check independent of order, and the picked card shows the amount won.
                Assert.Equal(new[] { "100", "200", "50" }, new[] { "Card1Label", "Card2Label", "Card3Label" }.Select(phone.Text).OrderBy(t => t));
                Assert.Equal(won.ToString(), phone.Text("Card2Label"));
                // After one pick the other cards are locked, and closing the draw gives Spin back.
                Assert.False(phone.CanTap("Card1"));
                phone.Tap("DrawCoinsClose");
                Assert.Null(phone.Text("DrawCoinsText"));
                Assert.True(phone.CanTap("Spin"));
            }
        }
    }
}
