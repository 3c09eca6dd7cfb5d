using System;
using UnityEngine;

namespace Assets.Model
{
    /// <summary>
    /// A bonus: 1 coins, 2 free spins, 3 a percentage more on every win for some minutes.
    /// </summary>
    public class Bonus
    {
        public int Type { get; set; }
        public int Amount { get; set; }
        public int Minutes { get; set; }
        public string Text { get; set; }
        public bool Given { get; set; }

        /// <summary>
        /// When a timed bonus ends, in the game's time.
        /// </summary>
        public float EndTime { get; set; }

        public TimeSpan TimeLeft
        {
            get { return TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(EndTime - Time.time))); }
        }

        public bool Done
        {
            get { return TimeLeft <= TimeSpan.Zero; }
        }
    }
}
