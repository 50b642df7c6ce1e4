using System;
using System.Collections.Generic;

namespace TalreBex.Helpers
{
    /// <summary>
    /// The lotteries behind the server's probability tables: weighted picks, picks among cells,
    /// ranges and single chances, all drawn from the shared thread-safe generator.
    /// </summary>
    public static class Randoms
    {
        /// <summary>
        /// A cell of a two-dimensional table.
        /// </summary>
        public class RefPosition
        {
            public int RowIndex { get; set; }
            public int ColumnIndex { get; set; }
        }

        /// <summary>
        /// Draws one of the options that pass the filter, each with a chance proportional to its
        /// weight: weights 1 and 3 give 25% and 75%. Options with no positive weight never win;
        /// with none left the result is default(T).
        /// </summary>
        public static T GetRandomOption<T>(IList<T> options, Func<T, bool> filter, Func<T, double> weight)
        {
            if (options == null)
            {
                return default(T);
            }
            var candidates = new List<T>();
            var weights = new List<double>();
            double total = 0;
            for (int i = 0; i < options.Count; i++)
            {
                var option = options[i];
                if (!filter(option))
                {
                    continue;
                }
                var optionWeight = weight(option);
                if (!(optionWeight > 0))
                {
                    continue;
                }
                candidates.Add(option);
                weights.Add(optionWeight);
                total += optionWeight;
            }
            if (candidates.Count == 0)
            {
                return default(T);
            }
            var roll = Random.Shared.NextDouble() * total;
            for (int i = 0; i < candidates.Count; i++)
            {
                roll -= weights[i];
                if (roll < 0)
                {
                    return candidates[i];
                }
            }
            // Rounding can leave the roll at the very end of the range.
            return candidates[candidates.Count - 1];
        }

        /// <summary>
        /// One of the cells for which filter(cell, row, column) holds, each equally likely; null
        /// when none does.
        /// </summary>
        public static RefPosition GetRandom2DOption<T>(T[,] cells, Func<T, int, int, bool> filter)
        {
            var candidates = new List<RefPosition>();
            for (int row = 0; row < cells.GetLength(0); row++)
            {
                for (int column = 0; column < cells.GetLength(1); column++)
                {
                    if (filter(cells[row, column], row, column))
                    {
                        candidates.Add(new RefPosition { RowIndex = row, ColumnIndex = column });
                    }
                }
            }
            if (candidates.Count == 0)
            {
                return null;
            }
            return candidates[Random.Shared.Next(candidates.Count)];
        }

        /// <summary>
        /// min up to max - 1 (max excluded, so RandomRange(0, list.Count) is an index); min when
        /// max is not above it.
        /// </summary>
        public static int RandomRange(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return Random.Shared.Next(min, max);
        }

        /// <summary>
        /// min up to max.
        /// </summary>
        public static float RandomRange(float min, float max)
        {
            return min + (float)Random.Shared.NextDouble() * (max - min);
        }

        /// <summary>
        /// min up to max, both included: GetRandomInt(-2, 2) gives one of -2, -1, 0, 1, 2.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return Random.Shared.Next(min, max + 1);
        }

        /// <summary>
        /// True with the given chance: 0.1 is true one time in ten, 0 never, 1 always.
        /// </summary>
        public static bool GetRandomResult(double chance)
        {
            return Random.Shared.NextDouble() < chance;
        }

        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }
    }
}
