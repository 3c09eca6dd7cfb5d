/*
 * Plays the slot machine screen and the machine picker with the reels forced to chosen symbols. It
 * checks how bets, lines, payouts, free spins, the jackpot, auto-spin, the paytable and leaving
 * the machine change the balance, Settings and analytics. Only and Reels give each reel a single
 * symbol with weight 20, so every spin lands one known combination and expected balances can be
 * worked out by hand. Calling phone.Start() again restarts the game on the same phone, and later
 * assertions rely on Settings surviving that restart, such as the remembered lines and bet.
 * Player.Tap returns a message naming what blocked the press, and Player.Hold returns null when
 * the hold went through.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Config;
using Assets.Services;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Tests
{
    public class MachineTests
    {
        /// <summary>
        /// Reel weights are keyed by symbol index. With a single entry, every stop on that reel
        /// shows that symbol.
        /// </summary>
        static Dictionary<int, int> Only(int symbol)
        {
            return new Dictionary<int, int> { { symbol, 20 } };
        }

        /// <summary>
        /// Used in the OpenMachine callback to change the MachineConfig, so all three reels, and
        /// with them every spin's outcome, are fixed.
        /// </summary>
        static void Reels(MachineConfig machine, int left, int center, int right)
        {
            machine.SymbolsReelLeft = Only(left);
            machine.SymbolsReelCenter = Only(center);
            machine.SymbolsReelRight = Only(right);
        }

        [Fact]
        public void ASpinTakesTheBetAndPaysEachLineByTheMachinesCombinations()
        {
            using (var phone = new Phone().Start())
            {
                // a single cherry anywhere on the line
                phone.OpenMachine(0, m => Reels(m, 1, 0, 1));
                // BetMore raises the bet from 1 to 2 on the single default line.
                phone.Tap("BetMore");
                phone.Spin();
                // Cherries (symbol 0) on the center reel between two symbol 1s pay one cherry:
                // 1000 - 2 bet + 1 × 2 = 1000.
                Assert.Equal(1000 - 2 + 1 * 2, phone.Balance);
                // Each bet feeds the jackpot; here the 2-coin bet adds 0.1 to the 10000 starting
                // pot.
                Assert.Equal(10000.1f, Settings.Load("Jackpot", 0f));
                // After the win animation the labels show a win of 2 and a balance of 1000.
                phone.Wait(5);
                Assert.Equal("2", phone.Text("WinValue"));
                Assert.Equal("1000", phone.Text("BalanceValue"));
                Assert.Contains("  ReelCenter: [cherry] [cherry] [cherry]\n", phone.Screen);

                // any bars, on five lines
                phone.Start();
                // The restart keeps the bet of 2, and four taps on Lines take the count from 1 to
                // 5.
                phone.OpenMachine(0, m => Reels(m, 8, 6, 7));
                for (var i = 0; i < 4; i++)
                    phone.Tap("Lines");
                phone.Spin();
                // Three different bar symbols pay 15 times the bet on each line: 1000 - 5 × 2 + 5
                // × 15 × 2 = 1140. That counts as a big win, so exactly one BigWin event is
                // logged.
                Assert.Equal(1000 - 5 * 2 + 5 * 15 * 2, phone.Balance);
                Assert.Equal(1, Analytics.Events.Count(e => e.Key == "BigWin"));
                Assert.True(phone.Text("BigWinText") != null);
            }
        }

        [Fact]
        public void ThreeOfAKindFreeSpinsAndTheJackpot()
        {
            using (var phone = new Phone().Start())
            {
                phone.OpenMachine(0, m => Reels(m, 9, 9, 9));
                phone.Spin();
                // Three of symbol 9 pay 200 times the 1-coin bet.
                Assert.Equal(1000 - 1 + 200, phone.Balance);
                phone.Wait(6);
                // The big-win overlay spells the amount with spaced digits and blocks Spin until
                // BigWinOk is tapped.
                Assert.Equal("2 0 0", phone.Text("BigWinText"));
                Assert.Equal("Overlay covers Spin", Player.Tap("Spin"));
                phone.Tap("BigWinOk");
                Assert.Null(phone.Text("BigWinText"));
            }
            using (var phone = new Phone().Start())
            {
                // 10, 3, 10 awards one free spin instead of coins. The first spin costs 1 (999),
                // and the second spin is taken free, so the balance stays 999 and the total-bet
                // field still shows x1.
                phone.OpenMachine(0, m => Reels(m, 10, 3, 10));
                phone.Spin();
                Assert.Equal("You have won 1 free spin!", phone.Text("PopupText"));
                Assert.Equal("x1", phone.Text("TotalBetValue"));
                phone.Tap("PopupOk");
                phone.Spin();
                Assert.Equal(999, phone.Balance);
                Assert.Equal("x1", phone.Text("TotalBetValue"));
            }
            // The callback sets the pot to 20000. Three of symbol 12 pay it out, the pot then
            // resets to 10000, and a Jackpot event records the amount.
            using (var phone = new Phone().Start(() => Settings.Save("Jackpot", 20000f)))
            {
                phone.OpenMachine(0, m => Reels(m, 12, 12, 12));
                phone.Spin();
                Assert.Equal(1000 - 1 + 20000, phone.Balance);
                Assert.Equal(10000f, Settings.Load("Jackpot", 0f));
                Assert.Equal(20000, Analytics.Events.Single(e => e.Key == "Jackpot").Value["Amount"]);
                phone.Wait(6);
                // After six seconds the jackpot overlay shows the amount with spaced digits.
                Assert.Equal("JACKPOT!", phone.Text("JackpotTitle"));
                Assert.Equal("2 0 0 0 0", phone.Text("JackpotText"));
            }
        }

        [Fact]
        public void TooManySpinsWithoutATier1WinForceOne()
        {
            using (var phone = new Phone().Start(() =>
            {
                // A counter of 19, already past the limit of 10, forces the next spin to be a
                // tier-1 win. That win pays 5, 8, 10 or 12 coins on top of the 999 left after the
                // bet.
                Settings.Save("SpinsWithoutTier1WinLimit", 10);
                Settings.Save("SpinsWithoutTier1Win", 19);
            }))
            {
                phone.OpenMachine();
                phone.Spin();
                Assert.Contains(phone.Balance - 999, new[] { 5, 8, 10, 12 });
                // The forced win resets the counter to 0 and moves the limit from 10 to 20.
                Assert.Equal(0, Settings.Load("SpinsWithoutTier1Win", -1));
                Assert.Equal(20, Settings.Load("SpinsWithoutTier1WinLimit", 0));
            }

            // past the last fixed limit, the next one is drawn from 20, 30 and 40
            var limits = new HashSet<int>();
            // For each of six seeds, a counter past the limit of 40 forces a win and sets a new
            // limit. The collected limits must all be among 20, 30 and 40 and include at least two
            // different values, so the choice depends on the seed.
            for (var seed = 1; seed <= 6; seed++)
            {
                using (var phone = new Phone { Seed = seed }.Start(() =>
                {
                    Settings.Save("SpinsWithoutTier1WinLimit", 40);
                    Settings.Save("SpinsWithoutTier1Win", 49);
                }))
                {
                    phone.OpenMachine();
                    phone.Spin();
                    Assert.Equal(0, Settings.Load("SpinsWithoutTier1Win", -1));
                    limits.Add(Settings.Load("SpinsWithoutTier1WinLimit", 0));
                }
            }
            Assert.Subset(new HashSet<int> { 20, 30, 40 }, limits);
            Assert.True(limits.Count > 1);
        }

        [Fact]
        public void ThePickerBrowsesUnlocksWhenThereAreFundsAndOpensAMachine()
        {
            using (var phone = new Phone().Start())
            {
                // The picker opens on the first machine, so ArrowLeft is disabled, and the jackpot
                // reads 10000 in spaced digits.
                phone.Tap("Start");
                Assert.Equal("1 0 0 0 0", phone.Text("Jackpot"));
                Assert.False(phone.CanTap("ArrowLeft"));
                Assert.Contains("MachineType: [machine_classic]", phone.Screen);
                phone.Tap("ArrowRight");
                Assert.Contains("MachineType: [machine_sweets]", phone.Screen);
                // The second machine costs 3000, more than the starting 1000, so Unlock only opens
                // the not-enough-funds popup and the balance is not touched. Unlock stays disabled
                // while that popup is open.
                Assert.Equal("3 0 0 0", phone.Text("Price"));
                Assert.False(phone.CanTap("Play"));
                phone.Tap("Unlock");
                Assert.Equal("Not enough funds", phone.Text("PopupTitle"));
                Assert.False(phone.CanTap("Unlock"));
                phone.Tap("PopupOk");
                Assert.True(phone.CanTap("Unlock"));
                Assert.Equal(1000, phone.Balance);

                // With 5000 seeded, unlocking costs 3000 and leaves 2000.
                phone.Start(() => Settings.Save("TotalBalance", 5000));
                phone.Tap("Start");
                phone.Tap("ArrowRight");
                phone.Tap("Unlock");
                Assert.Equal("You unlocked new machine. Your max bet has raised to 20. Have fun!", phone.Text("PopupText"));
                Assert.Equal(2000, phone.Balance);
                phone.Tap("PopupOk");
                // Two more arrows reach the fourth machine, which is the last, so ArrowRight is
                // disabled there.
                phone.Tap("ArrowRight");
                phone.Tap("ArrowRight");
                Assert.Contains("MachineType: [machine_wizardry]", phone.Screen);
                Assert.False(phone.CanTap("ArrowRight"));

                phone.Start();
                // Index 1 is the sweets machine. Its bet cycle runs 1, 2, 5, 10, 20, so four
                // BetMore taps reach the raised maximum of 20.
                phone.OpenMachine(1);
                Assert.StartsWith("scene: MachineScene", phone.Screen);
                Assert.Equal("Sweets", Analytics.Events.Last(e => e.Key == "SceneLoad").Value["MachineType"]);
                for (var i = 0; i < 4; i++)
                    phone.Tap("BetMore");
                Assert.Equal("20", phone.Text("BetValue"));
            }
        }

        [Fact]
        public void LinesAndBetCycleAndAreRemembered()
        {
            using (var phone = new Phone().Start())
            {
                phone.OpenMachine();
                // Two taps take the lines from 1 to 3, which lights six payline indicators.
                phone.Tap("Lines");
                phone.Tap("Lines");
                Assert.Equal("3", phone.Text("LinesValue"));
                Assert.Equal(6, Object.FindObjectsOfType<PaylineIndicator>().Count(p => p.IsActive));
                // BetLess from 1 wraps to 10 (total 10 × 3 = 30), and BetMore from 10 wraps back
                // to 1. Two more taps give 5 and a total of 5 × 3 = 15.
                phone.Tap("BetLess");
                Assert.Equal("10", phone.Text("BetValue"));
                Assert.Equal("30", phone.Text("TotalBetValue"));
                phone.Tap("BetMore");
                Assert.Equal("1", phone.Text("BetValue"));
                phone.Tap("BetMore");
                phone.Tap("BetMore");
                Assert.Equal("15", phone.Text("TotalBetValue"));
                // Lines goes 3, 4, 5 and then wraps to 1; one more tap makes 2.
                for (var i = 0; i < 3; i++)
                    phone.Tap("Lines");
                Assert.Equal("1", phone.Text("LinesValue"));
                phone.Tap("Lines");

                // After the restart the last lines (2) and bet (5) come back, giving a total of
                // 10.
                phone.Start();
                phone.OpenMachine(0, m => Reels(m, 1, 0, 1));
                Assert.Equal("2", phone.Text("LinesValue"));
                Assert.Equal("5", phone.Text("BetValue"));
                Assert.Equal("10", phone.Text("TotalBetValue"));

                // a tap on Lines while the winning lines blink leaves the selected lines lit
                phone.Spin();
                // Waits for the win display to start before Lines is tapped.
                phone.Wait(5);
                phone.Tap("Lines");
                Assert.Contains("  Top Middle Bottom TopRight MiddleRight BottomRight: [payline_active]\n", phone.Screen);
            }
        }

        [Fact]
        public void AutoSpinRunsUntilTappedOutOfCoinsOrABigWin()
        {
            using (var phone = new Phone().Start())
            {
                // These reels pay nothing, which the second block relies on to drain 3 coins to 0.
                phone.OpenMachine(0, m => Reels(m, 1, 2, 3));
                var spin = Object.FindObjectOfType<Assets.Scripts.MachineScene.SpinButton>();
                // Holding Spin for 0.8 seconds switches to auto-spin; null means the hold was not
                // blocked.
                Assert.Null(Player.Hold("Spin", 0.8f));
                Assert.Contains("Spin: [spin_auto]", phone.Screen);
                phone.Wait(20);
                Assert.True(spin.SpinCount >= 4);
                // A tap stops auto-spin. After five seconds for the running spin to finish, the
                // count must not grow over the next ten seconds.
                Player.Tap("Spin");
                phone.Wait(5);
                var spins = spin.SpinCount;
                phone.Wait(10);
                Assert.Equal(spins, spin.SpinCount);
                Assert.Contains("Spin: [spin]", phone.Screen);
            }
            using (var phone = new Phone().Start(() => Settings.Save("TotalBalance", 3)))
            {
                phone.OpenMachine(0, m => Reels(m, 1, 2, 3));
                // With 3 coins and a 1-coin bet, auto-spin runs out after three losing spins and
                // turns itself off.
                Player.Hold("Spin", 0.8f);
                phone.Wait(30);
                Assert.Equal(0, phone.Balance);
                Assert.Contains("Spin: [spin]", phone.Screen);
            }
            using (var phone = new Phone().Start())
            {
                phone.OpenMachine(0, m => Reels(m, 9, 9, 9));
                // A big win on the first spin stops auto-spin, leaving SpinCount at 1 with the
                // overlay shown.
                Player.Hold("Spin", 0.8f);
                phone.Wait(30);
                Assert.Equal(1, Object.FindObjectOfType<Assets.Scripts.MachineScene.SpinButton>().SpinCount);
                Assert.NotNull(phone.Text("BigWinText"));
            }
        }

        [Fact]
        public void ThePaytableListsEveryCombinationWithItsValue()
        {
            // With Country US, TopLeft opens the paytable, whereas the default phone in the shop
            // test gets the coin shop from the same button.
            using (var phone = new Phone { Country = "US" }.Start())
            {
                phone.OpenMachine();
                phone.Tap("TopLeft");
                var values = Object.FindObjectsOfType<PaytableSymbolScript>().Select(p => p.Text.text).ToList();
                Assert.Equal(17, values.Count);
                Assert.Equal("JACKPOT", values[0]);
                Assert.Equal("200 x BET", values[1]);
                Assert.Contains("3 x FREE SPIN", values);
                // Skip(14) takes the last three of the 17 entries.
                Assert.Equal(new[] { "1 x FREE SPIN", "3 x BET", "1 x BET" }, values.Skip(14));
                Assert.Contains("SymbolCenter: [double_bar]", phone.Screen);
                phone.Tap("PaytableClose");
                // Closing removes every paytable entry and gives Spin back.
                Assert.Empty(Object.FindObjectsOfType<PaytableSymbolScript>());
                Assert.True(phone.CanTap("Spin"));
            }
            using (var phone = new Phone().Start())
            {
                phone.OpenMachine();
                // The paytable also opens from the menu, and closing it returns to the menu, which
                // is still open.
                phone.Tap("Menu");
                phone.Tap("MN_PaytableButton");
                Assert.Equal(17, Object.FindObjectsOfType<PaytableSymbolScript>().Length);
                phone.Tap("PaytableClose");
                Assert.True(phone.CanTap("MN_PaytableButton"));
            }
        }

        [Fact]
        public void LeavingTheMachineGoesBackToTheMainMenuAndReportsTheVisit()
        {
            // AdFill false makes the video fail to load, which is reported as a VideoAdEvents
            // Error.
            using (var phone = new Phone { AdFill = false }.Start())
            {
                phone.OpenMachine();
                phone.Spin();
                // After one spin and three minutes, leaving through the menu logs a SceneLeave
                // with the machine, a spin count of 1 and the current balance, plus one video
                // request and its error.
                phone.Wait(180);
                phone.Tap("Menu");
                phone.Tap("MN_MainMenuButton");
                Assert.StartsWith("scene: MainMenu", phone.Screen);
                var leave = Analytics.Events.Single(e => e.Key == "SceneLeave").Value;
                Assert.Equal("Classic", leave["MachineType"]);
                Assert.Equal(1, leave["Spins"]);
                Assert.Equal(phone.Balance, leave["Coins"]);
                var ads = Analytics.Events.Where(e => e.Key == "VideoAdEvents").Select(e => e.Value).ToList();
                Assert.Equal(1, ads.Single(e => (string)e["Type"] == "Request")["Count"]);
                Assert.Equal("Failed to load", ads.Single(e => (string)e["Type"] == "Error")["Message"]);

                // On the main menu the free-coins popup has opened by itself and must be closed
                // before going back in.
                phone.Tap("FreeCoinsClose");
                phone.OpenMachine();
                // With nothing open on the machine, Back asks whether to exit, and OK leaves.
                phone.Back();
                Assert.Equal("\n\nExit to menu?", phone.Text("PopupTitle"));
                phone.Tap("PopupOk");
                Assert.StartsWith("scene: MainMenu", phone.Screen);
            }
        }

        [Fact]
        public void BackClosesTheTopmostPopupThenAsksToLeave()
        {
            using (var phone = new Phone().Start())
            {
                // Unlock without enough funds opens a popup. The first Back closes only that
                // popup, and the second leaves the picker.
                phone.Tap("Start");
                phone.Tap("ArrowRight");
                phone.Tap("Unlock");
                phone.Back();
                Assert.Null(phone.Text("PopupTitle"));
                Assert.StartsWith("scene: MachinePicker", phone.Screen);
                phone.Back();
                Assert.StartsWith("scene: MainMenu", phone.Screen);

                phone.Tap("FreeCoinsClose");
                phone.OpenMachine();
                // On the machine each Back closes one layer: shop, paytable, then the menu. With
                // nothing open it asks whether to exit, and Back on that question dismisses it and
                // stays on the machine.
                phone.Tap("TopLeft");
                phone.Back();
                Assert.Null(phone.Text("Coins1000Price"));
                phone.Tap("Menu");
                phone.Tap("MN_PaytableButton");
                phone.Back();
                Assert.Empty(Object.FindObjectsOfType<PaytableSymbolScript>());
                Assert.True(phone.CanTap("MN_MainMenuButton"));
                phone.Back();
                Assert.False(phone.CanTap("MN_MainMenuButton"));
                Assert.Null(phone.Text("PopupTitle"));
                phone.Back();
                Assert.Equal("\n\nExit to menu?", phone.Text("PopupTitle"));
                phone.Back();
                Assert.Null(phone.Text("PopupTitle"));
                Assert.StartsWith("scene: MachineScene", phone.Screen);
                Assert.True(phone.CanTap("Spin"));
            }
        }
    }
}
