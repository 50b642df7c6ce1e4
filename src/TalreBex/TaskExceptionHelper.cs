/*
 * Wraps an exception in an already-faulted task, generic or not, through a TaskCompletionSource.
 * This lets task-returning methods report errors without throwing.
 */
using System;
using System.Threading.Tasks;

namespace TalreBex
{
    public static class TaskExceptionHelper
    {
        public static Task<T> ToTask<T>(this Exception exception) where T : class
        {
            var completion = new TaskCompletionSource<T>();
            completion.SetException(exception);
            return completion.Task;
        }

        public static Task ToTask(this Exception exception)
        {
            var completion = new TaskCompletionSource<object>();
            completion.SetException(exception);
            return completion.Task;
        }
    }
}
