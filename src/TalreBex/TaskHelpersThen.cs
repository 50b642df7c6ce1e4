/*
 * Chains asynchronous steps onto tasks by attaching a ContinueWith continuation and returning the
 * Task of a fresh TaskCompletionSource, which receives the final outcome. The SThen family runs
 * its step whatever the earlier task's outcome was. The OkTask and Ok families run it only after
 * success, and pass faults (unwrapped from AggregateException) and cancellation straight through.
 * For steps that return a task, TcsContinue copies that task's outcome into the source; steps that
 * return a plain value or nothing complete the source directly. Continuations run on the scheduler
 * passed in or, when it is null, on DefaultScheduler, which starts as UnityThread.Scheduler.
 */
using System;
using System.Threading.Tasks;

namespace TalreBex
{
    public static class TaskHelpersThen
    {
        /// <summary>
        /// Read each time a method receives a null scheduler, so assigning another scheduler here
        /// changes where every later continuation from this class runs; continuations already
        /// attached keep the scheduler they were given.
        /// </summary>
        public static TaskScheduler DefaultScheduler = UnityThread.Scheduler;

        #region SThen
        /// <summary>
        /// Runs the step once the task has finished in any state and hands it the finished task, so
        /// the step must inspect IsFaulted, IsCanceled or Result itself. A fault in the earlier
        /// task reaches the returned task only if the step passes it on. The class constraints
        /// match TcsContinue&lt;T&gt;, which accepts only reference-type results, so
        /// Task&lt;int&gt; and similar cannot be chained here.
        /// </summary>
        public static Task<TNewResult> SThen<T, TNewResult>(this Task<T> task, Func<Task<T>, Task<TNewResult>> continuationFunction, TaskScheduler scheduler = null)
            where T : class where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            // Nothing completes this source until the step's returned task has finished and
            // TcsContinue has copied its outcome in, so the caller waits for the whole chain, not
            // just the first task.
            var tcs = new TaskCompletionSource<TNewResult>();
            // ContinueWith is used without continuation options, so this runs after success, fault
            // or cancellation alike; the continuation's own task is discarded.
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    // The step's task is forwarded with TcsContinue's default scheduler, so that
                    // forwarding continuation runs on DefaultScheduler even when a different
                    // scheduler was passed in. A null return from the step makes the ContinueWith
                    // inside TcsContinue throw NullReferenceException, which the catch below turns
                    // into a fault.
                    continuationFunction(doneTask).TcsContinue(tcs);                   
                }
                catch (Exception e)
                {
                    // Catches exceptions the step throws before returning a task; otherwise they
                    // would only fault the discarded ContinueWith task and the returned task would
                    // never complete.
                    tcs.TrySetException(e);
                }

            }, scheduler); // do not forget scheduler
            return tcs.Task;
        }

        /// <summary>
        /// Same as the generic version but for a task without a result; the step receives the
        /// finished Task and its Task&lt;TNewResult&gt; supplies the value.
        /// </summary>
        public static Task<TNewResult> SThen<TNewResult>(this Task task, Func<Task, Task<TNewResult>> continuationFunction, TaskScheduler scheduler = null)
             where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    continuationFunction(doneTask).TcsContinue(tcs);

                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler); // do not forget scheduler
            return tcs.Task;
        }

        /// <summary>
        /// Variant whose step returns a plain Task; the outcome is copied into a
        /// TaskCompletionSource&lt;object&gt; whose Task is returned typed as Task, so on success
        /// its hidden result is null.
        /// </summary>
        public static Task SThenVoid<T>(this Task<T> task, Func<Task<T>, Task> continuationFunction, TaskScheduler scheduler = null)
            where T : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    // Because the step's task is non-generic, this call resolves to the
                    // TcsContinue overload that sets a null result on success.
                    continuationFunction(doneTask).TcsContinue(tcs);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler); // do not forget scheduler
            return tcs.Task;
        }

        /// <summary>
        /// Result-less form of SThenVoid: it continues after any outcome of the earlier task and
        /// completes once the step's task does.
        /// </summary>
        public static Task SThenVoid(this Task task, Func<Task, Task> continuationFunction, TaskScheduler scheduler = null)
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    continuationFunction(doneTask).TcsContinue(tcs);
                }
                catch (Exception e)
                {
                    // Same guard against a synchronous throw as in SThen; the exception becomes
                    // the single fault of the returned task.
                    tcs.TrySetException(e);
                }

            }, scheduler); // do not forget scheduler
            return tcs.Task;
        }
        #endregion

        #region TcsContinue
        /// <summary>
        /// Copies the final state of a non-generic task into the source, checking for a fault
        /// first, then cancellation, then success with null. Only Try methods are used, so a source
        /// that has already completed keeps its first outcome and later calls change nothing.
        /// </summary>
        public static void TcsContinue(this Task task, TaskCompletionSource<object> tcs, TaskScheduler scheduler = null)
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            task.ContinueWith(t =>
            {
                // A finished task is in exactly one of the faulted, canceled or succeeded states,
                // so reaching the else branch means success.
                if (t.IsFaulted)
                {
                    // Passing InnerExceptions rather than the AggregateException keeps a single
                    // layer of wrapping. For example, a step that fails with
                    // InvalidOperationException yields a returned task whose Exception holds that
                    // InvalidOperationException directly, not an AggregateException nested inside
                    // another.
                    tcs.TrySetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(null);
                }
            }, scheduler);
        }

        /// <summary>
        /// Generic form of the same three-way copy; on success it moves t.Result across, which is
        /// safe to read here because the task is known to have completed successfully.
        /// </summary>
        public static void TcsContinue<T>(this Task<T> task, TaskCompletionSource<T> tcs, TaskScheduler scheduler = null) where T : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.TrySetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(t.Result);
                }
            }, scheduler);
        }
        #endregion

        #region ToUnityThread
        /// <summary>
        /// Returns a task with the same outcome as the given one, with that outcome set from a
        /// continuation run by UnityThread.Scheduler regardless of DefaultScheduler. The
        /// continuation is queued to that scheduler even if the task has already completed.
        /// </summary>
        public static Task ToUnityThread(this Task task)
        {
            var tcs = new TaskCompletionSource<object>();
            task.TcsContinue(tcs, UnityThread.Scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Typed form; the result object is passed through unchanged, and only the scheduler that
        /// sets it differs.
        /// </summary>
        public static Task<T> ToUnityThread<T>(this Task<T> task) where T : class
        {
            var tcs = new TaskCompletionSource<T>();
            task.TcsContinue(tcs, UnityThread.Scheduler);
            return tcs.Task;
        }
        #endregion


        #region OkTaskResult

        /// <summary>
        /// Success-only chaining: the step runs only if the task ran to completion, and a fault or
        /// cancellation is copied to the returned task without calling the step. For example, if
        /// the task faults with TimeoutException, the step is skipped and the returned task faults
        /// with that TimeoutException.
        /// </summary>
        public static Task<TNewResult> OkTaskResult<T, TNewResult>(this Task<T> task, Func<Task<T>, Task<TNewResult>> continuationFunction, TaskScheduler scheduler = null)
            where T : class where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    // These status checks repeat TcsContinue's logic inline because the step must
                    // be skipped, not just forwarded, when the earlier task did not succeed.
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        // On success the step still receives the whole finished task, whose Result
                        // can be read without blocking or throwing.
                        continuationFunction(doneTask).TcsContinue(tcs);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions the step throws before returning a task fault the returned task
                    // here, including the NullReferenceException from a null return.
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Non-generic source task; the step receives the finished task, returns
        /// Task&lt;TNewResult&gt;, and is skipped on fault or cancellation.
        /// </summary>
        public static Task<TNewResult> OkTaskResult<TNewResult>(this Task task, Func<Task, Task<TNewResult>> continuationFunction, TaskScheduler scheduler = null)
             where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        continuationFunction(doneTask).TcsContinue(tcs);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Success-only chain whose step returns a plain Task; the returned task completes when the
        /// step's task does and carries no usable result.
        /// </summary>
        public static Task OkTaskVoid<T>(this Task<T> task, Func<Task<T>, Task> continuationFunction, TaskScheduler scheduler = null)
            where T : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        continuationFunction(doneTask).TcsContinue(tcs);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Non-generic source with a step that returns a plain Task; faults and cancellation bypass
        /// the step.
        /// </summary>
        public static Task OkTaskVoid(this Task task, Func<Task, Task> continuationFunction, TaskScheduler scheduler = null)
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        continuationFunction(doneTask).TcsContinue(tcs);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Overload that unwraps the value: the step receives doneTask.Result instead of the task.
        /// Result is read only in the success branch, so a faulted task never throws from it here.
        /// </summary>
        public static Task<TNewResult> OkTaskResult<T, TNewResult>(this Task<T> task, Func<T, Task<TNewResult>> continuationFunction, TaskScheduler scheduler = null)
            where T : class where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        // If the earlier result is null, the step still runs with null; nothing
                        // here checks it.
                        continuationFunction(doneTask.Result).TcsContinue(tcs);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// The step takes no argument, so all it learns of the earlier task is that it succeeded.
        /// </summary>
        public static Task<TNewResult> OkTaskResult<TNewResult>(this Task task, Func<Task<TNewResult>> continuationFunction, TaskScheduler scheduler = null)
             where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        continuationFunction().TcsContinue(tcs);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Form that passes the earlier result to a step returning a plain Task.
        /// </summary>
        public static Task OkTaskVoid<T>(this Task<T> task, Func<T, Task> continuationFunction, TaskScheduler scheduler = null)
            where T : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        continuationFunction(doneTask.Result).TcsContinue(tcs);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Argument-less form with a step returning a plain Task; it is the last of the overloads
        /// whose step returns a task.
        /// </summary>
        public static Task OkTaskVoid(this Task task, Func<Task> continuationFunction, TaskScheduler scheduler = null)
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        continuationFunction().TcsContinue(tcs);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }
        #endregion


        #region Ok
        /// <summary>
        /// Synchronous success-only variant: the step returns a value rather than a task, and that
        /// value becomes the returned task's result at once, with no second continuation.
        /// </summary>
        public static Task<TNewResult> OkResult<T, TNewResult>(this Task<T> task, Func<Task<T>, TNewResult> continuationFunction, TaskScheduler scheduler = null)
            where T : class where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        // A step that throws lands in the catch below, so the returned task faults
                        // with that exception instead of completing.
                        var result = continuationFunction(doneTask);
                        tcs.TrySetResult(result);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Non-generic source; the step receives the finished task and its return value becomes the
        /// result.
        /// </summary>
        public static Task<TNewResult> OkResult<TNewResult>(this Task task, Func<Task, TNewResult> continuationFunction, TaskScheduler scheduler = null)
             where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        var result = continuationFunction(doneTask);
                        tcs.TrySetResult(result);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Success-only side effect: the action runs with the finished task, then the returned task
        /// succeeds with a null hidden result.
        /// </summary>
        public static Task OkVoid<T>(this Task<T> task, Action<Task<T>> continuationFunction, TaskScheduler scheduler = null)
            where T : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        // The result is set only after the action returns, so an action that
                        // throws skips the next line and the catch faults the source instead.
                        continuationFunction(doneTask);
                        tcs.TrySetResult(null);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Non-generic source with an action that receives the finished task.
        /// </summary>
        public static Task OkVoid(this Task task, Action<Task> continuationFunction, TaskScheduler scheduler = null)
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        continuationFunction(doneTask);
                        tcs.TrySetResult(null);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Maps the earlier result to a new one after success. For example, a Task&lt;string&gt;
        /// that finishes with "abc" and the step s =&gt; s + "!" yield a Task&lt;string&gt; that
        /// finishes with "abc!".
        /// </summary>
        public static Task<TNewResult> OkResult<T, TNewResult>(this Task<T> task, Func<T, TNewResult> continuationFunction, TaskScheduler scheduler = null)
           where T : class where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        // Result is read only in this success branch, where it holds the value
                        // directly.
                        var result = continuationFunction(doneTask.Result);
                        tcs.TrySetResult(result);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Argument-less synchronous form; the earlier task's success only decides whether the step
        /// is called.
        /// </summary>
        public static Task<TNewResult> OkResult<TNewResult>(this Task task, Func<TNewResult> continuationFunction, TaskScheduler scheduler = null)
             where TNewResult : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<TNewResult>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        var result = continuationFunction();
                        tcs.TrySetResult(result);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Runs the action with the earlier result and then completes with null.
        /// </summary>
        public static Task OkVoid<T>(this Task<T> task, Action<T> continuationFunction, TaskScheduler scheduler = null)
           where T : class
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        continuationFunction(doneTask.Result);
                        tcs.TrySetResult(null);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        /// <summary>
        /// Argument-less action form: the action runs after success, then the returned task
        /// completes.
        /// </summary>
        public static Task OkVoid(this Task task, Action continuationFunction, TaskScheduler scheduler = null)
        {
            if (scheduler == null)
            {
                scheduler = DefaultScheduler;
            }
            var tcs = new TaskCompletionSource<object>();
            task.ContinueWith((doneTask) =>
            {
                try
                {
                    if (doneTask.IsFaulted)
                    {
                        tcs.TrySetException(doneTask.Exception.InnerExceptions);
                    }
                    else if (doneTask.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        // If the action throws, the TrySetResult on the next line is skipped and
                        // the catch faults the returned task.
                        continuationFunction();
                        tcs.TrySetResult(null);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }

            }, scheduler);
            return tcs.Task;
        }

        #endregion

    }

}
