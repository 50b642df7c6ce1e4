using System.Collections.ObjectModel;

namespace Bingo
{
    public static class ReadOnlyCollectionHelper
    {
        /// <summary>
        /// What a round shows before its logic exists.
        /// </summary>
        public static ReadOnlyCollection<T> GetEmptyReadOnlyCollection<T>()
        {
            return new ReadOnlyCollection<T>(new T[0]);
        }
    }
}
