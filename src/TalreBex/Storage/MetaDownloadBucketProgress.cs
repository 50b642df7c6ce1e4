using System;
using System.Collections.Generic;

namespace TalreBex.Storage
{
    /// <summary>
    /// Several progresses seen as one, each counting by its weight: with weights 0.25 and 0.75,
    /// the first done and the second half done, the whole stands at 0.625. The weighted share is
    /// given as DoneItemsCount out of an AllItemsCount of Scale, so ProgressHelper reads it like
    /// any other progress and it can itself be a part of another one. Changed is raised whenever
    /// a part changes.
    /// </summary>
    public class MetaDownloadBucketProgress : IProgress
    {
        public const int Scale = 1000;

        private readonly List<IProgress> progresses;
        private readonly List<float> weights;

        public MetaDownloadBucketProgress(List<IProgress> progresses, List<float> weights)
        {
            this.progresses = progresses;
            this.weights = weights;
            foreach (var progress in progresses)
            {
                progress.Changed += OnPartChanged;
            }
        }

        public event LEventHandler<IProgress> Changed;

        public int AllItemsCount
        {
            get { return Scale; }
        }

        public int DoneItemsCount
        {
            get
            {
                float done = 0;
                for (int i = 0; i < progresses.Count; i++)
                {
                    done += weights[i] * ProgressHelper.GetProgress(progresses[i]);
                }
                return (int)Math.Round(done * Scale);
            }
        }

        /// <summary>
        /// The items in progress over all parts.
        /// </summary>
        public int InProgressItemsCount
        {
            get
            {
                var count = 0;
                foreach (var progress in progresses)
                {
                    count += progress.InProgressItemsCount;
                }
                return count;
            }
        }

        public bool IsCanceled { get; private set; }

        /// <summary>
        /// Cancels every part.
        /// </summary>
        public void Cancel()
        {
            IsCanceled = true;
            foreach (var progress in progresses)
            {
                progress.Cancel();
            }
        }

        /// <summary>
        /// The counts come from the parts, so they cannot be set here.
        /// </summary>
        public void Set(int allItemsCount, int doneItemsCount, int inProgressItemsCount)
        {
            throw new NotSupportedException("MetaDownloadBucketProgress takes its counts from its parts");
        }

        private void OnPartChanged(IProgress progress)
        {
            var changed = Changed;
            if (changed != null)
            {
                changed(this);
            }
        }
    }
}
