/*
 * Turns an Error code or a Response<object> error payload into a ResponseException. The exception
 * is either returned directly or handed to TaskExceptionHelper to become a task. Error-based
 * overloads fill ErrorCode with the enum's numeric value and ErrorMessage with its name, and set
 * no data. IsError compares a task's ResponseException against an Error code. AssertNotNull chains
 * onto a task and substitutes a Fetch_Bad_Format error when the task finishes with a null result.
 */
using System;
using System.Threading.Tasks;
using TalreBex.Response;

namespace TalreBex.Errors
{
    public static class HelpersResponse
    {
        public static Task<T> ToTaskExeption<T>(this Error error, Exception relativeException = null) where T: class
        {
            // Example: Error.Fetch_Fail becomes ErrorCode (int)Error.Fetch_Fail and ErrorMessage
            // "Fetch_Fail". The relativeException, when given, travels inside the
            // ResponseException.
            return TaskExceptionHelper.ToTask<T>(new ResponseException(
                new Response<object>
                {
                    Data = null,
                    ErrorCode = (int) error,
                    ErrorMessage = error.ToString(),
                }, relativeException));
        }

        public static Task ToTaskExeption(this Error error, Exception relativeException = null)
        {
            return TaskExceptionHelper.ToTask(new ResponseException(
                new Response<object>
                {
                    Data = null,
                    ErrorCode = (int) error,
                    ErrorMessage = error.ToString(),
                }, relativeException));
        }

        public static ResponseException ToExeption(this Error error, Exception relativeException = null)
        {
            return new ResponseException(
                new Response<object>
                {
                    Data = null,
                    ErrorCode = (int) error,
                    ErrorMessage = error.ToString(),
                }, relativeException);
        }

        /// <summary>
        /// The two null checks turn a task without a ResponseException, or one without a
        /// ResponseError payload, into false. Otherwise only the numeric codes are compared.
        /// </summary>
        public static bool IsError<T>(this Task<T> task, Error error) where T : class
        {
            var responseError = TaskHelpers.GetResponseException(task);
            if (responseError == null)
            {
                return false;
            }
            if (responseError.ResponseError == null)
            {
                return false;
            }

            return responseError.ResponseError.ErrorCode == ((int) error);
        }

        public static bool IsError(this Task task, Error error)
        {
            var responseError = TaskHelpers.GetResponseException(task);
            if (responseError == null)
            {
                return false;
            }
            if (responseError.ResponseError == null)
            {
                return false;
            }

            return responseError.ResponseError.ErrorCode == ((int) error);
        }

        public static Task<T> AssertNotNull<T>(this Task<T> task) where T : class
        {
            // Pending tasks, faulted tasks and non-null results pass through unchanged. Only a
            // finished, non-faulted task whose Result is null is replaced with a Fetch_Bad_Format
            // failure.
            return task.SThen(parent =>
            {
                if (!parent.IsCompleted)
                {
                    return parent;
                }
                if (parent.IsFaulted)
                {
                    return parent;
                }
                if (parent.Result != null)
                {
                    return parent;
                }
                return HelpersResponse.ToTaskExeption<T>(Error.Fetch_Bad_Format);
            });
        }

        /// <summary>
        /// These overloads keep the caller's payload as it is, so its own ErrorCode and
        /// ErrorMessage reach IsError unchanged.
        /// </summary>
        public static Task<T> ToTaskExeption<T>(this Response<object> error, Exception relativeException = null) where T : class
        {
            return TaskExceptionHelper.ToTask<T>(new ResponseException(error, relativeException));
        }

        public static Task ToTaskExeption(this Response<object> error, Exception relativeException = null)
        {
            return TaskExceptionHelper.ToTask(new ResponseException(error, relativeException));
        }

        public static ResponseException ToExeption(this Response<object> error, Exception relativeException = null)
        {
            return new ResponseException(error, relativeException);
        }
    }
}
