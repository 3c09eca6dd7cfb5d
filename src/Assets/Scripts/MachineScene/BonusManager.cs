/*
 * Draws a bonus of one of three types and keeps it as the current bonus until another is drawn.
 * Coins and free spins go straight to the GUI manager. The win percentage runs for some minutes,
 * with a badge that counts down once a second. The ad helper's reward event triggers the giving on
 * the main thread. CloseAndClean detaches that handler and stops the countdown.
 */
using System;
using System.Collections;
using Assets.Config;
using Assets.Helpers;
using Assets.Helpers.DoOnMainThread;
using Assets.Model;
using UnityEngine;

namespace Assets.Scripts.MachineScene
{
    /// <summary>
    /// Draws the bonuses and gives them: coins, free spins, or a percentage more on every win for some minutes.
    /// </summary>
    public class BonusManager : MonoBehaviour
    {
        public GuiManager GuiManager;
        public AdHelper AdHelper;

        private Coroutine _countdown;

        public Bonus CurrentBonus { get; private set; }
        public Bonus CurrentTimedBonus { get; private set; }

        void Start()
        {
            AdHelper.OnReward += AdHelper_OnReward;
        }

        /// <summary>
        /// Draws a bonus of a random type; a smaller one when it is given without a video.
        /// </summary>
        public Bonus DrawBonus(bool smaller)
        {
            // The drawn type goes through the same switch as an explicit one: 1 is coins, 2 is
            // free spins, and any other value is the win percentage.
            return DrawBonus(RandomHelper.RandomNumber(3) + 1, smaller);
        }

        public Bonus DrawBonus(int type, bool smaller)
        {
            var bonus = new Bonus { Type = type };
            switch (type)
            {
                case 1:
                    // The conditional covers the whole product. A smaller bonus is a flat 50;
                    // otherwise it is 100 times the factor, so a factor of 2 gives 200 coins.
                    bonus.Amount = smaller ? 50 : 100 * (RandomHelper.RandomNumber(3) + 1);
                    bonus.Text = string.Format("{0} coins", bonus.Amount);
                    break;
                case 2:
                    // A smaller bonus is 3 spins; otherwise it is 5 times the factor, so a factor
                    // of 2 gives 10.
                    bonus.Amount = smaller ? 3 : 5 * (RandomHelper.RandomNumber(2) + 1);
                    bonus.Text = string.Format("{0} free spins", bonus.Amount);
                    break;
                default:
                    // The amount is a percentage: 10 when smaller, otherwise 10 times the factor,
                    // so a factor of 3 gives 30% for 5 minutes.
                    bonus.Amount = smaller ? 10 : 10 * (RandomHelper.RandomNumber(3) + 1);
                    bonus.Minutes = smaller ? 3 : 5;
                    bonus.Text = string.Format("{0}% more on every win for {1} minutes", bonus.Amount, bonus.Minutes);
                    break;
            }
            // Drawing replaces the current bonus, so one not yet given is dropped.
            CurrentBonus = bonus;
            return bonus;
        }

        public string GetBonusName(int type)
        {
            // Every type but 1 and 2 is named WinPercentage, matching DrawBonus's default case.
            return type == 1 ? "Coins" : type == 2 ? "FreeSpins" : "WinPercentage";
        }

        /// <summary>
        /// Gives the current bonus, once.
        /// </summary>
        public IEnumerator CheckReward()
        {
            var bonus = CurrentBonus;
            // Given is set before the half-second wait, so a second call during it returns at once
            // and a bonus is given at most once.
            if (bonus == null || bonus.Given)
            {
                yield break;
            }
            bonus.Given = true;

            // let the popup close first
            yield return new WaitForSeconds(0.5f);

            switch (bonus.Type)
            {
                case 1:
                    GuiManager.AddWinningValue(bonus.Amount, true, false);
                    break;
                case 2:
                    GuiManager.AddFreeSpins(bonus.Amount);
                    break;
                default:
                    // EndTime is in game seconds: 5 minutes at Time.time 100 gives 400.
                    bonus.EndTime = Time.time + bonus.Minutes * 60;
                    CurrentTimedBonus = bonus;
                    // A new timed bonus replaces the old one, so only one countdown updates the
                    // badge.
                    if (_countdown != null)
                    {
                        StopCoroutine(_countdown);
                    }
                    _countdown = StartCoroutine(Countdown(bonus));
                    break;
            }
        }

        private IEnumerator Countdown(Bonus bonus)
        {
            while (!bonus.Done)
            {
                // D2 pads to two digits, so 30% with 4 minutes 5 seconds left shows "+30%" above
                // "04:05".
                GuiManager.ShowBonusBadge(string.Format("+{0}%\n{1:D2}:{2:D2}", bonus.Amount, bonus.TimeLeft.Minutes, bonus.TimeLeft.Seconds));
                yield return new WaitForSeconds(1f);
            }
            GuiManager.HideBonusBadge();
        }

        private void AdHelper_OnReward(object sender, EventArgs e)
        {
            // The reward is started on GuiManager, so StopAllCoroutines in CloseAndClean does not
            // stop a reward already under way.
            ExecuteOnMainThread.Enqueue(() => GuiManager.StartCoroutine(CheckReward()));
        }

        public void CloseAndClean()
        {
            AdHelper.OnReward -= AdHelper_OnReward;
            StopAllCoroutines();
            // The countdown stopped with the other coroutines, so the timed bonus is dropped as
            // well.
            CurrentTimedBonus = null;
        }
    }
}
