using System.Collections.Generic;

namespace Assets.Helpers
{
    public static class ListExtensions
    {
        /// <summary>
        /// Puts the items in a random order.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                Swap(list, i, RandomHelper.RandomNumber(i + 1));
            }
        }

        /// <summary>
        /// Moves apart equal items that stand side by side, where another place allows it.
        /// </summary>
        public static void Shuffle2<T>(this IList<T> list)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int i = 1; i < list.Count; i++)
            {
                for (int tries = 0; tries < list.Count && comparer.Equals(list[i], list[i - 1]); tries++)
                {
                    var j = RandomHelper.RandomNumber(list.Count);
                    if (!comparer.Equals(list[j], list[i - 1]))
                    {
                        Swap(list, i, j);
                    }
                }
            }
        }

        private static void Swap<T>(IList<T> list, int i, int j)
        {
            var item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }
}
