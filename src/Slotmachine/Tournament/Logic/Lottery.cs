/*
 * Random helpers sharing one System.Random: a weighted pick from a list, ascending points spread
 * over a range with a minimum gap, and a bounded integer draw.
 */
using System;
using System.Collections.Generic;

namespace Slotmachine.Tournament.Logic
{
    public static class Lottery
    {
        private static readonly System.Random Random2 = new System.Random();

        public static T Random<T>(IList<T> itemProbabilities, Func<T, double> probabilityFn) where T : class
        {
            if (itemProbabilities == null)
            {
                throw new Exception("itemProbabilities is null");
            }
            if (itemProbabilities.Count == 0)
            {
                throw new Exception("itemProbabilities is empty");
            }
            // Weights need not sum to 1: the draw is scaled by their total and matched against
            // running sums, so weights 1 and 3 with a draw of 0.5 give point 2, below the second
            // running sum 4, picking the second item. If no running sum exceeds the point, as when
            // all weights are 0, the last item is returned.
            double point = Random2.NextDouble();
            double sum = 0d;
            List<double> probabilities = new List<double>();
            for (int i = 0; i < itemProbabilities.Count; i++)
            {
                double probability = probabilityFn(itemProbabilities[i]);
                sum += probability;
                probabilities.Add(probability);
            }
            point *= sum;
            sum = 0d;
            for (int i = 0; i < probabilities.Count; i++)
            {
                sum += probabilities[i];
                if (point < sum)
                {
                    return itemProbabilities[i];
                }
            }
            return itemProbabilities[itemProbabilities.Count - 1];
        }

        public static List<double> GeneratePoints(int pointsCount, int fromRange, int toRange, int minDelta)
        {
            List<double> points = new List<double>();
            double sum = 0d;
            for (int i = 0; i < pointsCount; i++)
            {
                double value = Random2.NextDouble();
                sum += value;
                points.Add(value);
            }
            int range = toRange - fromRange;
            // The range left after reserving minDelta between neighbours is shared out by the
            // random values. Example: 3 points, 0 to 100, minDelta 10 and values 0.2, 0.5, 0.3
            // give scale 80 and points 16, 66, 100. When scale falls below 1, points are spaced
            // evenly from fromRange to toRange.
            double scale = (range - (pointsCount - 1) * minDelta) / sum;
            double step = minDelta;
            if (scale < 1d)
            {
                step = (double)range / (double)(pointsCount - 1);
                scale = 0d;
            }
            double offset = 0d;
            for (int i = 0; i < pointsCount; i++)
            {
                offset += points[i] * scale;
                points[i] = fromRange + offset + step * i;
            }
            return points;
        }

        public static int RandomFromRange(int fromValue, int toValue)
        {
            // The upper bound is exclusive.
            return Random2.Next(fromValue, toValue);
        }
    }
}
