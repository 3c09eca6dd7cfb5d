/*
 * Builds the table for one slot machine. It sets the art bundle path from the machine's name, the
 * sprite name of each symbol id, how often each symbol sits on the left, center and right reels,
 * the minimum spins per reel, the pay table keyed by symbol sequences, and the low wins in
 * Tier1Winnings. Every machine gets the same numbers, and only SymbolsBundle differs.
 */
using System.Collections.Generic;

namespace Assets.Config
{
    /// <summary>
    /// A slot machine: its symbols, reels, combinations and wins. The four machines share one table and differ
    /// by their symbols' art (bundle).
    /// </summary>
    public class MachineConfig
    {
        private static readonly string[] MachineNames = { "Classic", "Sweets", "Beach", "Wizardry" };

        public MachineConfig(int machine)
        {
            // For machine 1 this gives "variants/textures/symbols/sweets"; a machine outside 0 to
            // 3 makes GetMachineName throw IndexOutOfRangeException before any property is set.
            SymbolsBundle = "variants/textures/symbols/" + GetMachineName(machine).ToLower();

            SymbolSprites = new Dictionary<int, string>
            {
                { 0, "cherry" }, { 1, "lemon" }, { 2, "orange" }, { 3, "plum" }, { 4, "bell" }, { 5, "melon" }, { 6, "bar" },
                { 7, "double_bar" }, { 8, "triple_bar" }, { 9, "seven" }, { 10, "free_spin" }, { 11, "diamond" }, { 12, "jackpot" }
            };

            // symbol id: how many of it on the reel
            SymbolsReelLeft = new Dictionary<int, int>
            {
                { 0, 6 }, { 1, 6 }, { 2, 5 }, { 3, 5 }, { 4, 4 }, { 5, 4 }, { 6, 3 }, { 7, 2 }, { 8, 2 }, { 9, 1 }, { 10, 3 }, { 11, 1 }, { 12, 1 }
            };
            // The left reel holds 43 symbols, the center 43 and the right 42, so a seven (id 9) is
            // one stop in 43 on the left and one in 42 on the right.
            SymbolsReelCenter = new Dictionary<int, int>
            {
                { 0, 4 }, { 1, 6 }, { 2, 6 }, { 3, 5 }, { 4, 4 }, { 5, 4 }, { 6, 3 }, { 7, 3 }, { 8, 2 }, { 9, 1 }, { 10, 3 }, { 11, 1 }, { 12, 1 }
            };
            SymbolsReelRight = new Dictionary<int, int>
            {
                { 0, 3 }, { 1, 6 }, { 2, 6 }, { 3, 6 }, { 4, 5 }, { 5, 4 }, { 6, 3 }, { 7, 2 }, { 8, 2 }, { 9, 1 }, { 10, 2 }, { 11, 1 }, { 12, 1 }
            };

            // The minimum spin counts rise from left to right: 20, 25, 30.
            MinimumSpinsReelLeft = 20;
            MinimumSpinsReelCenter = 25;
            MinimumSpinsReelRight = 30;
            ReelFieldSize = 250;

            // combination: value in bets; -1 one free spin, -2 three free spins, -3 the jackpot.
            // Checked from the last to the first; combinations shorter than three count anywhere on the line.
            SymbolCombinations = new Dictionary<int[], int>
            {
                { new[] { 0 }, 1 },
                { new[] { 0, 0 }, 3 },
                { new[] { 10, 10 }, -1 },
                { new[] { 0, 0, 0 }, 5 },
                { new[] { 1, 1, 1 }, 8 },
                { new[] { 2, 2, 2 }, 10 },
                { new[] { 3, 3, 3 }, 12 },
                { new[] { 6, 7, 8 }, 15 },
                { new[] { 4, 4, 4 }, 15 },
                { new[] { 5, 5, 5 }, 20 },
                { new[] { 6, 6, 6 }, 25 },
                { new[] { 7, 7, 7 }, 40 },
                { new[] { 8, 8, 8 }, 60 },
                { new[] { 10, 10, 10 }, -2 },
                { new[] { 11, 11, 11 }, 100 },
                { new[] { 9, 9, 9 }, 200 },
                { new[] { 12, 12, 12 }, -3 }
            };

            // the wins that a long run without one brings
            Tier1Winnings = new[]
            {
                new[] { 0, 0, 0 },
                new[] { 1, 1, 1 },
                new[] { 2, 2, 2 },
                new[] { 3, 3, 3 }
            };

            BigWinMinAmount = 50;
        }

        public static string GetMachineName(int machine)
        {
            return MachineNames[machine];
        }

        public string SymbolsBundle { get; set; }
        public Dictionary<int, string> SymbolSprites { get; set; }
        /// <summary>
        /// Keys are the symbol ids of SymbolSprites and of the Symbol enum; values are copies of
        /// that symbol on the reel.
        /// </summary>
        public Dictionary<int, int> SymbolsReelLeft { get; set; }
        public Dictionary<int, int> SymbolsReelCenter { get; set; }
        public Dictionary<int, int> SymbolsReelRight { get; set; }
        public int MinimumSpinsReelLeft { get; set; }
        public int MinimumSpinsReelCenter { get; set; }
        public int MinimumSpinsReelRight { get; set; }
        public int ReelFieldSize { get; set; }
        /// <summary>
        /// The keys are int arrays, which compare by reference, so a lookup with a newly built
        /// array finds nothing and a combination has to be matched by walking the entries. {6, 7,
        /// 8} is bar, double bar, triple bar in that order, paying 15 like three bells.
        /// </summary>
        public Dictionary<int[], int> SymbolCombinations { get; set; }
        /// <summary>
        /// Three of a kind of ids 0 to 3 (cherry, lemon, orange, plum), which the pay table values
        /// at 5, 8, 10 and 12 bets.
        /// </summary>
        public int[][] Tier1Winnings { get; set; }
        public int BigWinMinAmount { get; set; }
    }
}
