namespace Assets.Helpers
{
    public static class RandomHelper
    {
        /// <summary>
        /// A random number in [0, max).
        /// </summary>
        public static int RandomNumber(int max)
        {
            return UnityEngine.Random.Range(0, max);
        }

        /// <summary>
        /// Picks a value by probability: each row is {value, cumulative probability}, the last row's probability 1.
        /// </summary>
        public static int RandomP(float[,] values)
        {
            var random = UnityEngine.Random.value;
            for (int i = 0; i < values.GetLength(0); i++)
            {
                if (random < values[i, 1])
                {
                    return (int)values[i, 0];
                }
            }
            return (int)values[values.GetLength(0) - 1, 0];
        }
    }
}
