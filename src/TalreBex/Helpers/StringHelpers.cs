namespace TalreBex.Helpers
{
    public static class StringHelpers
    {
        /// <summary>
        /// Null and "" count as the same value, so AreEqualWithNullEmpty(null, "") is true.
        /// </summary>
        public static bool AreEqualWithNullEmpty(this string a, string b)
        {
            if (string.IsNullOrEmpty(a))
            {
                return string.IsNullOrEmpty(b);
            }
            return a == b;
        }
    }
}
