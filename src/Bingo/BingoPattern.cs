/*
 * Builds the standard winning masks once, when the type is first used. One loop over the card size
 * makes a fresh row mask and column mask for each index and fills both diagonals in the same pass;
 * the four corners are set afterwards. The result, twelve patterns for a 5x5 card, is wrapped
 * read-only so callers cannot add or remove patterns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bingo
{
    /// <summary>
    /// A winning shape on a card: Mask[row, column] marks the cells it needs. Standard holds the
    /// game's shapes, every row, every column, both diagonals and the four corners.
    /// </summary>
    public class BingoPattern
    {
        public static readonly ReadOnlyCollection<BingoPattern> Standard = CreateStandard();

        public BingoPattern(bool[,] mask)
        {
            Mask = mask;
        }

        public bool[,] Mask { get; private set; }

        private static ReadOnlyCollection<BingoPattern> CreateStandard()
        {
            // Cards are square (RowsCount and ColumnsCount are both 5), so the row count alone
            // sizes every mask.
            const int size = BingoRoundLogic.Card.RowsCount;
            var patterns = new List<BingoPattern>();
            var diagonal = new bool[size, size];
            var backDiagonal = new bool[size, size];
            var corners = new bool[size, size];
            for (int i = 0; i < size; i++)
            {
                var row = new bool[size, size];
                var column = new bool[size, size];
                for (int j = 0; j < size; j++)
                {
                    row[i, j] = true;
                    column[j, i] = true;
                }
                patterns.Add(new BingoPattern(row));
                patterns.Add(new BingoPattern(column));
                diagonal[i, i] = true;
                // This marks the mirrored column: with size 5, i = 0 marks column 4 and i = 4
                // marks column 0.
                backDiagonal[i, size - 1 - i] = true;
            }
            corners[0, 0] = corners[0, size - 1] = corners[size - 1, 0] = corners[size - 1, size - 1] = true;
            patterns.Add(new BingoPattern(diagonal));
            patterns.Add(new BingoPattern(backDiagonal));
            patterns.Add(new BingoPattern(corners));
            return patterns.AsReadOnly();
        }
    }
}
