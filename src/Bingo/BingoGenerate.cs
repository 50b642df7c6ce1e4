using System;
using System.Collections.Generic;
using System.Linq;

namespace Bingo
{
    /// <summary>
    /// A card cell with the number of the call that brings its ball.
    /// </summary>
    public class RefTimeSpot
    {
        public int BallNumber;
        public TalreBex.Helpers.Randoms.RefPosition Position;
    }

    /// <summary>
    /// Builds a round's ball order and the numbers of the player's cards so that each card gets the
    /// outcome its restriction asks for. A ball number is an index into Balls (0 is the first
    /// call). Card numbers are [row, column]: column c takes the numbers of the letter
    /// (BingoColors)c and the free centre stays 0. Each card first gets a window of calls for every
    /// cell (its pattern's last cell exactly at the win ball, the others before it, one cell of
    /// every other pattern after it), then each cell a number whose window fits, and the order
    /// puts every number inside its window.
    /// </summary>
    public class BingoGenerate
    {
        public const int BallsCount = 75;
        private const int AttemptsCount = 100;
        private const int CenterIndex = 2;
        private const int Size = BingoRoundLogic.Card.RowsCount;

        private readonly IList<BingoPattern> patterns;
        private readonly int lastWinBallNumber;
        /// <summary>
        /// The window of calls each number may come in, by number; a window of one call is also
        /// kept in exactBalls by ball number.
        /// </summary>
        private readonly int[] ballFrom = new int[BallsCount + 1];
        private readonly int[] ballTo = new int[BallsCount + 1];
        private readonly byte[] exactBalls = new byte[BallsCount];

        private BingoGenerate(IList<BingoPattern> patterns, int lastWinBallNumber)
        {
            this.patterns = patterns;
            this.lastWinBallNumber = lastWinBallNumber;
            for (int number = 1; number <= BallsCount; number++)
            {
                ballTo[number] = BallsCount - 1;
            }
        }

        /// <summary>
        /// Tries new random draws until every card meets its restriction; throws
        /// BingoGenerateException when none does.
        /// </summary>
        public static BingoGenerateResult Generate(IList<BingoPattern> patterns, IList<CardRestriction> restrictions, int lastWinBallNumber)
        {
            for (int i = 0; i < AttemptsCount; i++)
            {
                BingoGenerateResult result = new BingoGenerate(patterns, lastWinBallNumber).TryGenerate(restrictions);
                if (result != null)
                {
                    return result;
                }
            }
            throw new BingoGenerateException("Can't generate balls for the cards' restrictions");
        }

        private BingoGenerateResult TryGenerate(IList<CardRestriction> restrictions)
        {
            var cardsNumbers = new List<byte[,]>();
            var orders = new List<OrderFillResult>();
            var masks = new List<bool[,]>();
            foreach (CardRestriction restriction in restrictions)
            {
                var order = new OrderFillResult { PatternIndex = -1, WinBallNumber = -1, BonusWinBallNumber = -1 };
                var mask = new bool[Size, Size];
                var cellFrom = new int[Size, Size];
                var cellTo = new int[Size, Size];
                Helpers.ForEachGeneric(cellTo, (v, r, c) => cellTo[r, c] = BallsCount - 1);
                if (!SetCellWindows(restriction, order, mask, cellFrom, cellTo))
                {
                    return null;
                }
                byte[,] numbers = GetNumbers(cellFrom, cellTo);
                if (numbers == null)
                {
                    return null;
                }
                cardsNumbers.Add(numbers);
                orders.Add(order);
                masks.Add(mask);
            }
            AddMinDaubs(restrictions, cardsNumbers);
            List<byte> balls = GetBalls();
            if (balls == null)
            {
                return null;
            }
            for (int i = 0; i < restrictions.Count; i++)
            {
                if (!IsRestrictionMet(restrictions[i], masks[i], cardsNumbers[i], balls))
                {
                    return null;
                }
            }
            for (int i = 0; i < restrictions.Count; i++)
            {
                restrictions[i].FreeSpotsMask = restrictions[i].FreeSpotsCount > 0 ? masks[i] : null;
            }
            return new BingoGenerateResult { Balls = balls, Orders = orders, CardsNumbers = cardsNumbers };
        }

        /// <summary>
        /// A booster win through FreeSpotsCount free spots completes its pattern at
        /// BingoWithFreeSpotsNumber once the spots (cells of the pattern, kept in mask) are free;
        /// without them it completes at BingoWithoutFreeSpotsNumber, or misses the spots until
        /// after the last win ball. A plain win completes at BingoWithoutFreeSpotsNumber. A loss
        /// leaves MissCellsCount cells (a set that breaks every pattern) uncalled by the last win
        /// ball.
        /// </summary>
        private bool SetCellWindows(CardRestriction restriction, OrderFillResult order, bool[,] mask, int[,] cellFrom, int[,] cellTo)
        {
            int spotsCount = restriction.FreeSpotsCount;
            int winBall = spotsCount > 0 ? restriction.BingoWithFreeSpotsNumber : restriction.BingoWithoutFreeSpotsNumber;
            if (winBall < 0)
            {
                return SetLoseCellWindows(restriction.MissCellsCount, cellFrom, cellTo);
            }
            int maskBall = -1;
            if (spotsCount > 0 && restriction.BingoWithoutFreeSpotsNumber >= 0)
            {
                maskBall = Math.Max(restriction.BingoWithoutFreeSpotsNumber, winBall);
            }
            int patternIndex = GetRandomIndex(patterns.Count, i => GetWinCells(patterns[i].Mask, spotsCount, winBall, maskBall).Count > 0);
            if (patternIndex < 0)
            {
                return false;
            }
            bool[,] pattern = patterns[patternIndex].Mask;
            List<TalreBex.Helpers.Randoms.RefPosition[]> winCells = GetWinCells(pattern, spotsCount, winBall, maskBall);
            TalreBex.Helpers.Randoms.RefPosition[] cells = winCells[Random.Shared.Next(winCells.Count)];
            Helpers.ForEach(pattern, (v, r, c) => cellTo[r, c] = v && !IsCenter(r, c) ? winBall - 1 : cellTo[r, c]);
            SetExactCell(cells[0], winBall, cellFrom, cellTo);
            for (int i = 1; i < cells.Length; i++)
            {
                mask[cells[i].RowIndex, cells[i].ColumnIndex] = true;
                if (maskBall > winBall)
                {
                    cellTo[cells[i].RowIndex, cells[i].ColumnIndex] = maskBall - 1;
                }
                else if (maskBall < 0)
                {
                    cellFrom[cells[i].RowIndex, cells[i].ColumnIndex] = lastWinBallNumber + 1;
                    cellTo[cells[i].RowIndex, cells[i].ColumnIndex] = BallsCount - 1;
                }
            }
            int blockBall = winBall + 1;
            if (spotsCount > 0 && maskBall > winBall)
            {
                SetExactCell(cells[1], maskBall, cellFrom, cellTo);
                blockBall = maskBall + 1;
            }
            else if (spotsCount > 0 && maskBall < 0)
            {
                blockBall = lastWinBallNumber + 1;
            }
            order.PatternIndex = patternIndex;
            order.WinBallNumber = spotsCount > 0 ? maskBall : winBall;
            order.BonusWinBallNumber = spotsCount > 0 ? winBall : -1;
            return SetBlockCellWindows(patternIndex, blockBall, cellFrom, cellTo);
        }

        /// <summary>
        /// The choices of the pattern's cell called at the win ball followed by its free spots,
        /// the first spot being the one called at the win without them when that comes later. A
        /// ball already given to another card needs its column.
        /// </summary>
        private List<TalreBex.Helpers.Randoms.RefPosition[]> GetWinCells(bool[,] pattern, int spotsCount, int winBall, int maskBall)
        {
            var res = new List<TalreBex.Helpers.Randoms.RefPosition[]>();
            var cells = new List<TalreBex.Helpers.Randoms.RefPosition>();
            Helpers.ForEach(pattern, (v, r, c) =>
            {
                if (v && !IsCenter(r, c))
                {
                    cells.Add(new TalreBex.Helpers.Randoms.RefPosition { RowIndex = r, ColumnIndex = c });
                }
            });
            if (cells.Count <= spotsCount)
            {
                return res;
            }
            foreach (TalreBex.Helpers.Randoms.RefPosition winCell in cells.FindAll(p => IsColumnFit(p.ColumnIndex, winBall)))
            {
                List<TalreBex.Helpers.Randoms.RefPosition> spots = cells.FindAll(p => p != winCell).OrderBy(p => Random.Shared.Next()).ToList();
                if (spotsCount > 0 && maskBall > winBall)
                {
                    TalreBex.Helpers.Randoms.RefPosition maskCell = spots.Find(p => IsColumnFit(p.ColumnIndex, maskBall));
                    if (maskCell == null)
                    {
                        continue;
                    }
                    spots.Remove(maskCell);
                    spots.Insert(0, maskCell);
                }
                res.Add(new[] { winCell }.Concat(spots.Take(spotsCount)).ToArray());
            }
            return res;
        }

        private bool IsColumnFit(int column, int ballNumber)
        {
            return exactBalls[ballNumber] == 0 || GetColumn(exactBalls[ballNumber]) == column;
        }

        private static void SetExactCell(TalreBex.Helpers.Randoms.RefPosition cell, int ballNumber, int[,] cellFrom, int[,] cellTo)
        {
            cellFrom[cell.RowIndex, cell.ColumnIndex] = ballNumber;
            cellTo[cell.RowIndex, cell.ColumnIndex] = ballNumber;
        }

        /// <summary>
        /// Every pattern but the winning one gets a cell outside it that is called at blockBall or
        /// later, so no other pattern completes first.
        /// </summary>
        private bool SetBlockCellWindows(int patternIndex, int blockBall, int[,] cellFrom, int[,] cellTo)
        {
            if (blockBall >= BallsCount)
            {
                return false;
            }
            bool[,] pattern = patterns[patternIndex].Mask;
            var isBlocked = new bool[patterns.Count];
            isBlocked[patternIndex] = true;
            for (int i = GetRandomIndex(patterns.Count, j => !isBlocked[j]); i >= 0; i = GetRandomIndex(patterns.Count, j => !isBlocked[j]))
            {
                TalreBex.Helpers.Randoms.RefPosition position = TalreBex.Helpers.Randoms.GetRandom2DOption(patterns[i].Mask,
                    (v, r, c) => v && !pattern[r, c] && !IsCenter(r, c));
                cellFrom[position.RowIndex, position.ColumnIndex] = blockBall;
                for (int j = 0; j < patterns.Count; j++)
                {
                    isBlocked[j] = isBlocked[j] || patterns[j].Mask[position.RowIndex, position.ColumnIndex];
                }
            }
            return true;
        }

        /// <summary>
        /// The uncalled cells are one cell in every row and column that also breaks the diagonals
        /// and the corners (five cells at least), plus random ones up to the count. A count of 0
        /// only asks that no pattern completes by the last win ball.
        /// </summary>
        private bool SetLoseCellWindows(int missCellsCount, int[,] cellFrom, int[,] cellTo)
        {
            List<int[]> blockSets = GetBlockSets();
            int blockSetIndex = GetRandomIndex(blockSets.Count, i => true);
            if (blockSetIndex < 0 || (missCellsCount > 0 && missCellsCount < Size) || lastWinBallNumber + 1 >= BallsCount)
            {
                return false;
            }
            int[] columns = blockSets[blockSetIndex];
            var isMissed = new bool[Size, Size];
            for (int r = 0; r < Size; r++)
            {
                isMissed[r, columns[r]] = true;
            }
            for (int i = Size; i < missCellsCount; i++)
            {
                TalreBex.Helpers.Randoms.RefPosition position = TalreBex.Helpers.Randoms.GetRandom2DOption(isMissed,
                    (v, r, c) => !v && !IsCenter(r, c));
                if (position == null)
                {
                    return false;
                }
                isMissed[position.RowIndex, position.ColumnIndex] = true;
            }
            Helpers.ForEach(isMissed, (v, r, c) =>
            {
                if (v)
                {
                    cellFrom[r, c] = lastWinBallNumber + 1;
                }
                else if (missCellsCount > 0)
                {
                    cellTo[r, c] = lastWinBallNumber;
                }
            });
            return true;
        }

        /// <summary>
        /// The column of each row for the five-cell sets that break every pattern.
        /// </summary>
        private List<int[]> GetBlockSets()
        {
            var res = new List<int[]>();
            foreach (IEnumerable<int> permutation in GetPermutations(Enumerable.Range(0, Size).ToList()))
            {
                int[] columns = permutation.ToArray();
                if (columns[CenterIndex] == CenterIndex)
                {
                    continue;
                }
                if (patterns.All(p => Enumerable.Range(0, Size).Any(r => p.Mask[r, columns[r]])))
                {
                    res.Add(columns);
                }
            }
            return res;
        }

        private static IEnumerable<IEnumerable<int>> GetPermutations(List<int> items)
        {
            if (items.Count == 0)
            {
                yield return Enumerable.Empty<int>();
                yield break;
            }
            foreach (int item in items)
            {
                foreach (IEnumerable<int> rest in GetPermutations(items.Where(i => i != item).ToList()))
                {
                    yield return new[] { item }.Concat(rest);
                }
            }
        }

        /// <summary>
        /// Gives each cell a number of its column whose window still fits the cell's window, the
        /// narrowest windows first, and narrows the number's window to it. Numbers already in use on
        /// another card are preferred half the time, since the calls have room for only 75 balls.
        /// </summary>
        private byte[,] GetNumbers(int[,] cellFrom, int[,] cellTo)
        {
            var numbers = new byte[Size, Size];
            var isUsed = new bool[BallsCount + 1];
            var cells = new List<TalreBex.Helpers.Randoms.RefPosition>();
            Helpers.ForEachGeneric(numbers, (v, r, c) =>
            {
                if (!IsCenter(r, c))
                {
                    cells.Add(new TalreBex.Helpers.Randoms.RefPosition { RowIndex = r, ColumnIndex = c });
                }
            });
            foreach (TalreBex.Helpers.Randoms.RefPosition cell in cells.OrderBy(p => cellTo[p.RowIndex, p.ColumnIndex] - cellFrom[p.RowIndex, p.ColumnIndex]).ThenBy(p => Random.Shared.Next()))
            {
                int from = cellFrom[cell.RowIndex, cell.ColumnIndex];
                int to = cellTo[cell.RowIndex, cell.ColumnIndex];
                var color = (BingoColors)cell.ColumnIndex;
                var candidates = new List<byte>();
                for (int number = BingoColorsHelper.GetFromRndValueByColor(color); number <= BingoColorsHelper.GetToRndValueByColor(color); number++)
                {
                    if (isUsed[number] || Math.Max(ballFrom[number], from) > Math.Min(ballTo[number], to))
                    {
                        continue;
                    }
                    if (from == to && exactBalls[from] != 0 && exactBalls[from] != number)
                    {
                        continue;
                    }
                    candidates.Add((byte)number);
                }
                List<byte> shared = candidates.FindAll(n => ballFrom[n] >= from && ballTo[n] <= to && (ballFrom[n] > 0 || ballTo[n] < BallsCount - 1));
                if (shared.Count > 0 && Random.Shared.Next(2) == 0)
                {
                    candidates = shared;
                }
                if (candidates.Count == 0)
                {
                    return null;
                }
                byte chosen = candidates[Random.Shared.Next(candidates.Count)];
                numbers[cell.RowIndex, cell.ColumnIndex] = chosen;
                isUsed[chosen] = true;
                ballFrom[chosen] = Math.Max(ballFrom[chosen], from);
                ballTo[chosen] = Math.Min(ballTo[chosen], to);
                if (from == to)
                {
                    exactBalls[from] = chosen;
                }
            }
            return numbers;
        }

        /// <summary>
        /// So that the booster meter can fill before a scripted booster win, brings enough cells of
        /// the player's cards before MinDaubsOnNumber, as far as the calls leave room.
        /// </summary>
        private void AddMinDaubs(IList<CardRestriction> restrictions, List<byte[,]> cardsNumbers)
        {
            var cells = new List<byte>();
            foreach (byte[,] numbers in cardsNumbers)
            {
                Helpers.ForEachGeneric(numbers, (v, r, c) =>
                {
                    if (v != 0)
                    {
                        cells.Add(v);
                    }
                });
            }
            foreach (CardRestriction restriction in restrictions.Where(r => r.MinDaubsValue > 0).OrderBy(r => r.MinDaubsOnNumber))
            {
                int ballNumber = restriction.MinDaubsOnNumber;
                foreach (byte number in cells.OrderBy(n => Random.Shared.Next()))
                {
                    if (cells.Count(n => ballTo[n] <= ballNumber) >= restriction.MinDaubsValue)
                    {
                        break;
                    }
                    int earlyNumbersCount = Enumerable.Range(1, BallsCount).Count(n => ballTo[n] <= ballNumber);
                    if (ballTo[number] > ballNumber && ballFrom[number] <= ballNumber && earlyNumbersCount <= ballNumber)
                    {
                        ballTo[number] = ballNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Each call takes, among the numbers whose window is open, the one with the lowest random
        /// key drawn inside its window, unless that leaves the rest no way to meet their windows
        /// (checked by earliest deadline first).
        /// </summary>
        private List<byte> GetBalls()
        {
            var keys = new double[BallsCount + 1];
            var left = new List<byte>();
            for (int number = 1; number <= BallsCount; number++)
            {
                keys[number] = ballFrom[number] + Random.Shared.NextDouble() * (ballTo[number] - ballFrom[number] + 1);
                left.Add((byte)number);
            }
            var balls = new List<byte>();
            for (int ballNumber = 0; ballNumber < BallsCount; ballNumber++)
            {
                int current = ballNumber;
                byte next = 0;
                foreach (byte number in left.Where(n => ballFrom[n] <= current && ballTo[n] >= current).OrderBy(n => keys[n]).ToList())
                {
                    left.Remove(number);
                    if (CanFill(left, ballNumber + 1))
                    {
                        next = number;
                        break;
                    }
                    left.Add(number);
                }
                if (next == 0)
                {
                    return null;
                }
                balls.Add(next);
            }
            return balls;
        }

        private bool CanFill(List<byte> left, int ballNumber)
        {
            var rest = new List<byte>(left);
            for (; ballNumber < BallsCount; ballNumber++)
            {
                int best = -1;
                for (int i = 0; i < rest.Count; i++)
                {
                    if (ballFrom[rest[i]] <= ballNumber && (best < 0 || ballTo[rest[i]] < ballTo[rest[best]]))
                    {
                        best = i;
                    }
                }
                if (best < 0 || ballTo[rest[best]] < ballNumber)
                {
                    return false;
                }
                rest.RemoveAt(best);
            }
            return true;
        }

        private bool IsRestrictionMet(CardRestriction restriction, bool[,] mask, byte[,] numbers, List<byte> balls)
        {
            int bingoBall = GetBingoBallNumber(numbers, balls, null);
            if (restriction.FreeSpotsCount > 0)
            {
                if (GetBingoBallNumber(numbers, balls, mask) != restriction.BingoWithFreeSpotsNumber)
                {
                    return false;
                }
                return restriction.BingoWithoutFreeSpotsNumber < 0
                    ? bingoBall > lastWinBallNumber
                    : bingoBall == Math.Max(restriction.BingoWithoutFreeSpotsNumber, restriction.BingoWithFreeSpotsNumber);
            }
            if (restriction.BingoWithoutFreeSpotsNumber >= 0)
            {
                return bingoBall == restriction.BingoWithoutFreeSpotsNumber;
            }
            int missCellsCount = 0;
            Helpers.ForEachGeneric(numbers, (v, r, c) =>
            {
                if (v != 0 && balls.IndexOf(v) > lastWinBallNumber)
                {
                    missCellsCount++;
                }
            });
            return bingoBall > lastWinBallNumber && (restriction.MissCellsCount <= 0 || missCellsCount == restriction.MissCellsCount);
        }

        /// <summary>
        /// The call at which the card first completes a pattern, with the free centre and the
        /// freeCells free.
        /// </summary>
        private int GetBingoBallNumber(byte[,] numbers, List<byte> balls, bool[,] freeCells)
        {
            int res = BallsCount;
            foreach (BingoPattern pattern in patterns)
            {
                int last = -1;
                Helpers.ForEach(pattern.Mask, (v, r, c) =>
                {
                    if (v && numbers[r, c] != 0 && (freeCells == null || !freeCells[r, c]))
                    {
                        last = Math.Max(last, balls.IndexOf(numbers[r, c]));
                    }
                });
                res = Math.Min(res, last);
            }
            return res;
        }

        private static int GetColumn(byte number)
        {
            return (int)BingoColorsHelper.GetColorByValue(number);
        }

        private static bool IsCenter(int rowIndex, int columnIndex)
        {
            return rowIndex == CenterIndex && columnIndex == CenterIndex;
        }

        /// <summary>
        /// A random index below count that passes the filter; -1 when none does.
        /// </summary>
        private static int GetRandomIndex(int count, Func<int, bool> filter)
        {
            List<int> indexes = Enumerable.Range(0, count).Where(filter).ToList();
            return indexes.Count == 0 ? -1 : indexes[Random.Shared.Next(indexes.Count)];
        }

        /// <summary>
        /// The outcome BingoRoundLogic asks for one player card; ball numbers are -1 where they do
        /// not apply. For a win through FreeSpotsCount free spots, Generate puts the spots in
        /// FreeSpotsMask ([row, column]); it is null otherwise.
        /// </summary>
        public class CardRestriction
        {
            /// <summary>
            /// The call by which the scripted booster has to be on the card.
            /// </summary>
            public int FreeSpotsReadyNumber;
            public int BingoWithFreeSpotsNumber;
            public int BingoWithoutFreeSpotsNumber;
            /// <summary>
            /// At least MinDaubsValue cells of the player's cards are called by MinDaubsOnNumber,
            /// DaubStep being the daubs for one booster.
            /// </summary>
            public int MinDaubsOnNumber;
            public int MinDaubsValue;
            public int DaubStep;
            public int MissCellsCount;
            public int FreeSpotsCount;
            public bool[,] FreeSpotsMask;
        }

        /// <summary>
        /// Where a card's scripted win lies: the index of its pattern (-1 for a losing card), the
        /// call of the win without the booster and the call of the win with it (-1 where none).
        /// </summary>
        public class OrderFillResult
        {
            public int PatternIndex;
            public int WinBallNumber;
            public int BonusWinBallNumber;
        }

        /// <summary>
        /// The 75 balls in call order, and per player card its order result and its numbers.
        /// </summary>
        public class BingoGenerateResult
        {
            public List<byte> Balls;
            public IList<OrderFillResult> Orders;
            public IList<byte[,]> CardsNumbers;
        }

        public static class Helpers
        {
            public static void ForEach(bool[,] cells, Action<bool, int, int> action)
            {
                ForEachGeneric(cells, action);
            }

            /// <summary>
            /// Calls the action with each value and its row and column.
            /// </summary>
            public static void ForEachGeneric<T>(T[,] cells, Action<T, int, int> action)
            {
                for (int r = 0; r < cells.GetLength(0); r++)
                {
                    for (int c = 0; c < cells.GetLength(1); c++)
                    {
                        action(cells[r, c], r, c);
                    }
                }
            }

            /// <summary>
            /// The cells still to daub of the patterns (all when null) whose remaining balls all
            /// come by lastBallNumber, each once, by ascending call.
            /// </summary>
            public static List<RefTimeSpot> GetAbledToDaubs(bool[,] daubed, BingoRoundLogic.Card card, List<byte> balls, IList<BingoPattern> patterns, int lastBallNumber)
            {
                var res = new List<RefTimeSpot>();
                foreach (BingoPattern pattern in patterns ?? BingoPattern.Standard)
                {
                    var spots = new List<RefTimeSpot>();
                    ForEach(pattern.Mask, (v, r, c) =>
                    {
                        if (v && !daubed[r, c])
                        {
                            spots.Add(new RefTimeSpot
                            {
                                BallNumber = balls.IndexOf(card.Cells[r, c].Number),
                                Position = new TalreBex.Helpers.Randoms.RefPosition { RowIndex = r, ColumnIndex = c }
                            });
                        }
                    });
                    if (spots.Exists(s => s.BallNumber < 0 || s.BallNumber > lastBallNumber))
                    {
                        continue;
                    }
                    res.AddRange(spots.FindAll(s => !res.Exists(o => o.Position.RowIndex == s.Position.RowIndex && o.Position.ColumnIndex == s.Position.ColumnIndex)));
                }
                res.Sort((a, b) => a.BallNumber.CompareTo(b.BallNumber));
                return res;
            }
        }
    }
}
