namespace TalreBex.Storage
{
    public static class ProgressHelper
    {
        /// <summary>
        /// The share done, from 0 to 1; 0 while the total is not known yet.
        /// </summary>
        public static float GetProgress(IProgress progress)
        {
            if (progress.AllItemsCount <= 0)
            {
                return 0;
            }
            return (float)progress.DoneItemsCount / progress.AllItemsCount;
        }

        /// <summary>
        /// Makes destination follow source: each change of source is copied into it, and a
        /// cancel of source cancels it. A null destination follows nothing.
        /// </summary>
        public static void Chain(IProgress source, IProgress destination)
        {
            if (destination == null)
            {
                return;
            }
            source.Changed += changed =>
            {
                destination.Set(changed.AllItemsCount, changed.DoneItemsCount, changed.InProgressItemsCount);
                if (changed.IsCanceled && !destination.IsCanceled)
                {
                    destination.Cancel();
                }
            };
        }
    }
}
