/*
 * Runs one slot-machine round on three reels. A spin charges the bet, may force a Tier 1 win,
 * spins the reels, reads the symbols on each selected payline and reports winnings, free spins or
 * a jackpot to the GUI. Spin is a coroutine that waits on the right reel and then calls
 * CheckPaylines, which fills the per-round fields that DisplayWinningValue and
 * AnimateWinningPaylines read. PrepareToSpin has to run before the next Spin, because
 * ResetWinningValue and StopWinningAnimations act on what the previous round left behind. A count
 * of spins without a Tier 1 win is persisted through Settings and drives the forced-win logic.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.MachineScene;
using Assets.Model.Enums;
using Assets.Helpers;
using Assets.Model;
using Assets.Config;
using Assets.Services;
using UnityEngine.Analytics;

public class MachineManager : MonoBehaviour
{
    public GuiManager GuiManager;
    public Reel ReelLeft;
    public Reel ReelCenter;
    public Reel ReelRight;
    public PaylineIndicators PaylineIndicators;

    /// <summary>
    /// Order here is the order in which wins are found and animated. It holds Middle until Start
    /// loads the saved payline count.
    /// </summary>
    private List<Payline> _selectedPaylines = new List<Payline>() { Payline.Middle };
    /// <summary>
    /// Maps each winning payline to the reel indices (0 left, 1 center, 2 right) whose symbols
    /// formed the combination.
    /// </summary>
    private Dictionary<Payline, List<int>> _thisRoundWins;
    private int _thisRoundWinsValue;
    private int _thisRoundWinFreeSpins;
    private bool _wonJackpot;
    /// <summary>
    /// Gives the row read on each reel, left to right, as an index into the arrays from
    /// GetAllVisibleSymbols. Top reads row 2 on every reel, and TopCross reads 2, 1, 0.
    /// </summary>
    private Dictionary<Payline, int[]> _paylinePositions = new Dictionary<Payline, int[]>
    {
        { Payline.Middle, new int[3]{ 1, 1, 1 } },
        { Payline.Top, new int[3]{ 2, 2, 2 } },
        { Payline.Bottom, new int[3]{ 0, 0, 0 } },
        { Payline.TopCross, new int[3]{ 2, 1, 0 } },
        { Payline.BottomCross, new int[3]{ 0, 1, 2 } }
    };

    private int _spinsWithoutTier1Win;
    /// <summary>
    /// Start replaces this initializer with the saved value, which defaults to 10.
    /// </summary>
    private int _spinsWithoutTier1WinLimit = 30;

    private Coroutine _winningPaylines;
    /// <summary>
    /// AnimateWinningPaylines checks this before each blink, so a stop request also ends the loop
    /// between waits.
    /// </summary>
    private bool _breakWinningAnimations;

    void Start()
    {
        _spinsWithoutTier1WinLimit = Settings.Load("SpinsWithoutTier1WinLimit", 10);
        _spinsWithoutTier1Win = Settings.Load("SpinsWithoutTier1Win", 0);
        // Restores the saved payline count; ChangePaylines also refreshes the indicators.
        ChangePaylines(Settings.Load("Paylines", 1));
    }

    public void PrepareToSpin()
    {
        StopWinningAnimations();
        ResetWinningValue();
    }

    public IEnumerator Spin()
    {
        // A failed bet turns off auto spin, and the round ends with no reel movement and no
        // payline check.
        if (!Bet())
        {
            GuiManager.SpinButton.DisableAutoSpin();
            yield break;
        }
        var combination = SetWinningCombination();

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySound(SoundType.Spinning);
        }

        var currentBetIndex = GuiManager.GetCurrentBetIndex();
        var maxBetIndex = GuiManager.GetMaxBetIndex();
        // Rows passed to the reels: 3 once Bottom is selected (3 or more lines), 2 with Top (2
        // lines), otherwise 1.
        var activeSpots = _selectedPaylines.Contains(Payline.Bottom) ? 3 : _selectedPaylines.Contains(Payline.Top) ? 2 : 1;
        ReelLeft.Spin(combination.Item1[0], combination.Item2[0], currentBetIndex, maxBetIndex, activeSpots);
        ReelCenter.Spin(combination.Item1[1], combination.Item2[1], currentBetIndex, maxBetIndex, activeSpots);
        ReelRight.Spin(combination.Item1[2], combination.Item2[2], currentBetIndex, maxBetIndex, activeSpots);
        // Only the right reel is awaited: the spinning sound stops after its first wait, and the
        // payline check runs after its second.
        yield return ReelRight.IsNotStoppingYet();
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.SpinningSound.Stop();
        }

        yield return ReelRight.IsSpinning();

        CheckPaylines();
    }

    /// <summary>
    /// Counts outside 1 to 5 keep the current selection but still refresh the indicators.
    /// </summary>
    public void ChangePaylines(int lines)
    {
        switch (lines)
        {
            case 1: _selectedPaylines = new List<Payline>() { Payline.Middle }; break;
            case 2: _selectedPaylines = new List<Payline>() { Payline.Top, Payline.Middle }; break;
            case 3: _selectedPaylines = new List<Payline>() { Payline.Top, Payline.Middle, Payline.Bottom }; break;
            case 4: _selectedPaylines = new List<Payline>() { Payline.TopCross, Payline.Top, Payline.Middle, Payline.Bottom }; break;
            case 5: _selectedPaylines = new List<Payline>() { Payline.TopCross, Payline.Top, Payline.Middle, Payline.Bottom, Payline.BottomCross }; break;
        }
        ActivatePaylines();
    }

    public void ActivatePaylines()
    {
        PaylineIndicators.SetAllActive(false);
        foreach (var payline in _selectedPaylines)
        {
            PaylineIndicators.SetActive(true, payline);
        }
    }

    private void CheckPaylines()
    {
        var left = ReelLeft.GetAllVisibleSymbols();
        var center = ReelCenter.GetAllVisibleSymbols();
        var right = ReelRight.GetAllVisibleSymbols();
        // Resets every per-round result before evaluating, so the display and animation see only
        // this round's lines.
        _thisRoundWins = new Dictionary<Payline, List<int>>();
        _thisRoundWinsValue = 0;
        _thisRoundWinFreeSpins = 0;
        _wonJackpot = false;
        _winningPaylines = null;

        foreach (var payline in _selectedPaylines)
        {
            var symbols = new Symbol[]{ left[_paylinePositions[payline][0]], center[_paylinePositions[payline][1]], right[_paylinePositions[payline][2]] };
            CheckWinnings(symbols, payline);
        }

        // The animation starts after all lines are checked so it sees the full win map. The handle
        // lets StopWinningAnimations cancel it.
        _winningPaylines = StartCoroutine(AnimateWinningPaylines());
        DisplayWinningValue();
    }

    /// <summary>
    /// Takes one of two paths. Three identical symbols look up the config entry whose key is that
    /// symbol repeated. Otherwise, mixed or shorter keys are tried from the end of the config list
    /// backwards, and the first that fits is the only win saved for this payline.
    /// </summary>
    private void CheckWinnings(Symbol[] symbols, Payline payline)
    {
        if (symbols.Distinct().Count() == 1)
        {
            _thisRoundWins[payline] = Enumerable.Range(0, symbols.Count()).ToList();
            var combinationProper = GlobalSettings.Instance.CurrentMachineConfig.SymbolCombinations.FirstOrDefault(s => s.Key.Distinct().Count() == 1 && s.Key.Length == symbols.Length && s.Key[0] == (int)symbols[0]);
            SaveWinning(combinationProper.Key, combinationProper.Value);
        }
        else
        {
            var sym = symbols.Select(s1 => (int)s1);
            foreach (var combination in GlobalSettings.Instance.CurrentMachineConfig.SymbolCombinations.Where(c => c.Key.Distinct().Count() > 1 || c.Key.Count() < sym.Count()).Reverse())
            {
                var testSym = new List<int>(sym);
                foreach (var t in combination.Key)
                {
                    // Every reel showing the key symbol is marked, not just one, so a repeated
                    // symbol that the key lacks breaks the length match.
                    for (int i = 0; i < testSym.Count; i++)
                    {
                        if (testSym[i] == t)
                        {
                            testSym[i] = -1;
                        }
                    }
                }
                // Collects the marked positions. Example with symbols [4, 4, 7]: key [4, 4] marks
                // positions 0 and 1, giving [0, 1], a match. Key [4] also marks both 4s, giving 2
                // positions against a length of 1, so it fails. Key [4, 7] marks all three and
                // fails too.
                var winningSymbolsLocations = testSym.Select((b, i) => { return b == -1 ? i : -1; }).Where(i => i != -1).ToList();
                if (winningSymbolsLocations.Count == combination.Key.Length)
                {
                    _thisRoundWins[payline] = winningSymbolsLocations;
                    SaveWinning(combination.Key, combination.Value);
                    break;
                }
            }
        }
        
    }

    /// <summary>
    /// A negative value is a code for a special prize, not credits. The key is then compared
    /// element by element with each Tier 1 combination; a full match resets the count of spins
    /// without a Tier 1 win and saves it at once.
    /// </summary>
    private void SaveWinning(int[] key, int val)
    {
        if (val < 0)
        {
            SpecialPrize(val);
        }
        else
        {
            _thisRoundWinsValue += val;
        }
        int tmp = 0;
        foreach (var tier1 in GlobalSettings.Instance.CurrentMachineConfig.Tier1Winnings)
        {
            tmp = 0;
            for (int i = 0; i < key.Length; i++)
            {
                if (tier1[i] == key[i])
                {
                    tmp++;
                }
                else
                {
                    break;
                }
            }
            // Reaching tier1.Length needs a key as long as the Tier 1 entry and identical to it,
            // since a mismatch breaks out early.
            if (tmp == tier1.Length)
            {
                _spinsWithoutTier1Win = 0;
                Settings.Save("SpinsWithoutTier1Win", _spinsWithoutTier1Win);
                break;
            }
        }
    }

    /// <summary>
    /// -1 gives one free spin, -2 gives three, and -3 gives the jackpot; any other negative code
    /// adds nothing.
    /// </summary>
    private void SpecialPrize(int val)
    {
        if (val == -1)
        {
            _thisRoundWinFreeSpins += 1;
        }
        else if (val == -2)
        {
            _thisRoundWinFreeSpins += 3;
        }
        else if (val == -3)
        {
            _wonJackpot = true;
        }
    }

    /// <summary>
    /// Returns the symbols to force and the row on each reel where they go. Forcing starts only
    /// once the count of spins without a Tier 1 win passes the limit, and each extra spin lowers
    /// the chance argument. Example: limit 10 and a count of 13 give 10 - 3 = 7.
    /// </summary>
    private Tuple<int[], int[]> SetWinningCombination()
    {
        if (_spinsWithoutTier1Win > _spinsWithoutTier1WinLimit)
        {
            var chance = 10 - (_spinsWithoutTier1Win - _spinsWithoutTier1WinLimit);
            var isWinning = RandomHelper.RandomNumber(chance);
            // A result of 0 forces a win and raises the limit for the next run of losses: 10 to 20
            // to 30 to 40. Any other limit is redrawn by RandomP from the 20/30/40 table.
            if (isWinning == 0)
            {
                if (_spinsWithoutTier1WinLimit == 10)
                {
                    _spinsWithoutTier1WinLimit = 20;
                }
                else if (_spinsWithoutTier1WinLimit == 20)
                {
                    _spinsWithoutTier1WinLimit = 30;
                }
                else if (_spinsWithoutTier1WinLimit == 30)
                {
                    _spinsWithoutTier1WinLimit = 40;
                }
                else
                {
                    _spinsWithoutTier1WinLimit = RandomHelper.RandomP(new float[,]{
                        {20f, 0.2f},
                        {30f, 0.5f},
                        {40f, 1f}
                    });
                }
                Settings.Save("SpinsWithoutTier1WinLimit", _spinsWithoutTier1WinLimit);
                // Picks a random Tier 1 combination on a random selected payline, so CheckPaylines
                // evaluates that line. The count is not increased on this path; SaveWinning resets
                // it when the win is read back.
                var tmpCombination = RandomHelper.RandomNumber(GlobalSettings.Instance.CurrentMachineConfig.Tier1Winnings.Length);
                var tmpPayline = _selectedPaylines[RandomHelper.RandomNumber(_selectedPaylines.Count)];
                return new Tuple<int[], int[]>(GlobalSettings.Instance.CurrentMachineConfig.Tier1Winnings[tmpCombination], _paylinePositions[tmpPayline]);
            }
        }
        // The count grows only on unforced spins, and only Cleanup or a Tier 1 win saves it.
        // Unforced spins pass the reels -1 symbols with zero rows.
        _spinsWithoutTier1Win += 1;
        return new Tuple<int[], int[]>(new int[3]{ -1, -1, -1 }, new int[3] { 0, 0, 0 });
    }

    /// <summary>
    /// Blinks each winning payline and pulses its winning cells in turn, ten passes at 1.2 s per
    /// win. Two winning lines therefore run about 24 s unless stopped. Indicators are switched off
    /// first and restored when the loop ends.
    /// </summary>
    private IEnumerator AnimateWinningPaylines()
    {
        PaylineIndicators.SetAllActive(false);
        _breakWinningAnimations = false;
        if (_thisRoundWins.Count > 0)
        {
            for (int i = 0; i < 10; i++)
            {
                foreach (var win in _thisRoundWins)
                {
                    if (_breakWinningAnimations)
                    {
                        yield break;
                    }
                    PaylineIndicators.Blink(win.Key);
                    // Pulses only the reels listed in the win, each at that payline's row.
                    if (win.Value.Contains(0))
                    {
                        ReelLeft.Pulse(_paylinePositions[win.Key][0]);
                    }
                    if (win.Value.Contains(1))
                    {
                        ReelCenter.Pulse(_paylinePositions[win.Key][1]);
                    }
                    if (win.Value.Contains(2))
                    {
                        ReelRight.Pulse(_paylinePositions[win.Key][2]);
                    }
                    yield return new WaitForSeconds(1.2f);
                }
            }
        }
        ActivatePaylines();
    }

    /// <summary>
    /// Also works when nothing is animating: the null check skips StopCoroutine, and the remaining
    /// calls only reset indicators and pulses.
    /// </summary>
    public void StopWinningAnimations()
    {
        _breakWinningAnimations = true;

        if (_winningPaylines != null)
        {
            StopCoroutine(_winningPaylines);
        }
        _winningPaylines = null;
        ActivatePaylines();
        PaylineIndicators.BlinkStop();
        ReelLeft.PulseStop();
        ReelCenter.PulseStop();
        ReelRight.PulseStop();
    }

    private void DisplayWinningValue()
    {
        // The jackpot takes priority over a big win; either one turns off auto spin.
        if (_thisRoundWinsValue > 0 || _wonJackpot)
        {
            GuiManager.AddWinningValue(_thisRoundWinsValue, false, _wonJackpot);
            if (_wonJackpot)
            {
                GuiManager.SpinButton.DisableAutoSpin();
                GuiManager.Jackpot();
            }
            else if (_thisRoundWinsValue >= GlobalSettings.Instance.CurrentMachineConfig.BigWinMinAmount)
            {
                GuiManager.SpinButton.DisableAutoSpin();
                GuiManager.BigWin();
                Analytics.CustomEvent("BigWin", new Dictionary<string, object>
                {
                    { "Amount", _thisRoundWinsValue }
                });
            }
        }

        if (_thisRoundWinFreeSpins > 0)
        {
            GuiManager.SpinButton.DisableAutoSpin();
            var tmp = _thisRoundWinFreeSpins > 1 ? "spins" : "spin";
            // The free-spin popup and sound are skipped when a jackpot or big win is already
            // shown, but the free spins are still added.
            if (!_wonJackpot && _thisRoundWinsValue < GlobalSettings.Instance.CurrentMachineConfig.BigWinMinAmount)
            {
                StartCoroutine(GuiManager.ShowPopup(GuiManager.BonusHeader, "You won!", string.Format("You have won {0} free {1}!", _thisRoundWinFreeSpins, tmp), 2, PopupType.Info));
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySound(SoundType.SmallWin);
                }
            }
            
            GuiManager.AddFreeSpins(_thisRoundWinFreeSpins);
        }

        // Auto play is continued here only after a round that won nothing at all.
        if (_thisRoundWinsValue <= 0 && !_wonJackpot && _thisRoundWinFreeSpins <= 0)
        {
            StartCoroutine(GuiManager.CheckAutoPlay());
        }
    }

    /// <summary>
    /// Reads the previous round's results, so it must run before CheckPaylines overwrites them.
    /// </summary>
    private void ResetWinningValue()
    {
        if (_thisRoundWinsValue > 0 || _wonJackpot)
        {
            GuiManager.ResetWinningValue();
        }
    }

    private bool Bet()
    {
        if (GuiManager.CanBet())
        {
            GuiManager.Bet();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Persists the count of spins without a Tier 1 win; Spin keeps it only in memory.
    /// </summary>
    public void Cleanup()
    {
        Settings.Save("SpinsWithoutTier1Win", _spinsWithoutTier1Win);
    }
}
