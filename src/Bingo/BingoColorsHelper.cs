/*
 * Maps between bingo letters and fifteen-number bands of the 1 to 75 range: B 1-15, I 16-30, N
 * 31-45, G 46-60, O 61-75.
 */
namespace Bingo
{
    public static class BingoColorsHelper
    {
        /// <summary>
        /// Lower bound of the letter's band; an unknown value returns 1.
        /// </summary>
        public static int GetFromRndValueByColor(BingoColors color)
        {
            switch (color)
            {
                case BingoColors.B:
                    return 1;
                case BingoColors.I:
                    return 16;
                case BingoColors.N:
                    return 31;
                case BingoColors.G:
                    return 46;
                case BingoColors.O:
                    return 61;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Upper bound of the band; an unknown value also returns 1, giving the range 1 to 1.
        /// </summary>
        public static int GetToRndValueByColor(BingoColors color)
        {
            switch (color)
            {
                case BingoColors.B:
                    return 15;
                case BingoColors.I:
                    return 30;
                case BingoColors.N:
                    return 45;
                case BingoColors.G:
                    return 60;
                case BingoColors.O:
                    return 75;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Any value not in 1 to 60 falls through to O, including 0, negatives and numbers above
        /// 75; for example 47 gives G and 90 gives O.
        /// </summary>
        public static BingoColors GetColorByValue(int value)
        {
            if (value >= 1 && value <= 15)
                return BingoColors.B;

            if (value >= 16 && value <= 30)
                return BingoColors.I;

            if (value >= 31 && value <= 45)
                return BingoColors.N;

            if (value >= 46 && value <= 60)
                return BingoColors.G;
            
            return BingoColors.O;
        }
    }
}
