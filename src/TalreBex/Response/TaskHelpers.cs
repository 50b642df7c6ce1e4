using System.Threading.Tasks;

namespace TalreBex.Response
{
    public static class TaskHelpers
    {
        /// <summary>
        /// The ResponseException a faulted task holds, or null when the task did not fault or
        /// failed for another reason.
        /// </summary>
        public static ResponseException GetResponseException(this Task task)
        {
            if (task == null || !task.IsFaulted)
            {
                return null;
            }
            foreach (var exception in task.Exception.Flatten().InnerExceptions)
            {
                var responseException = exception as ResponseException;
                if (responseException != null)
                {
                    return responseException;
                }
            }
            return null;
        }

        public static ResponseException GetResponseException<T>(this Task<T> task)
        {
            return GetResponseException((Task)task);
        }
    }
}
