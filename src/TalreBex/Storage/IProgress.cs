/*
 * Tracks counts of all, done and in-progress items, set together through Set, with cancellation
 * and a Changed event.
 */
using System;
using TalreBex;

namespace TalreBex.Storage
{
    public interface IProgress
    {
        event LEventHandler<IProgress> Changed;

        int AllItemsCount { get; }

        int DoneItemsCount { get; }

        int InProgressItemsCount { get; }

        bool IsCanceled { get; }

        void Cancel();

        void Set(int allItemsCount, int doneItemsCount, int inProgressItemsCount);
    }
}
