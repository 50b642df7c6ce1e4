namespace TalreBex.Storage
{
    /// <summary>
    /// Counts of one download: all items, items done and items in progress. Every Set or Cancel
    /// raises Changed.
    /// </summary>
    public class DownloadBucketProgress : IProgress
    {
        public DownloadBucketProgress()
        {
        }

        /// <summary>
        /// A step whose size is already known, e.g. 1 for a single request.
        /// </summary>
        public DownloadBucketProgress(int allItemsCount)
        {
            AllItemsCount = allItemsCount;
        }

        public event LEventHandler<IProgress> Changed;

        public int AllItemsCount { get; private set; }

        public int DoneItemsCount { get; private set; }

        public int InProgressItemsCount { get; private set; }

        public bool IsCanceled { get; private set; }

        public void Cancel()
        {
            IsCanceled = true;
            OnChanged();
        }

        public void Set(int allItemsCount, int doneItemsCount, int inProgressItemsCount)
        {
            AllItemsCount = allItemsCount;
            DoneItemsCount = doneItemsCount;
            InProgressItemsCount = inProgressItemsCount;
            OnChanged();
        }

        private void OnChanged()
        {
            var changed = Changed;
            if (changed != null)
            {
                changed(this);
            }
        }
    }
}
