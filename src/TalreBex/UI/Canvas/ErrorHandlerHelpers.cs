/*
 * Extension methods that attach a handler to a task. When the task has faulted, a canceled error
 * shows nothing, a connection error opens the connection-error popup, and any other error opens
 * the generic error popup. Every fault is logged. Exceptions thrown by the handler itself are
 * caught and logged, and the handler ends with a completed null result.
 */
using System;
using System.Threading.Tasks;
using TalreBex.Errors;
using TeldaRen;

namespace TalreBex.UI.Canvas
{
	public static class ErrorHandlerHelpers
	{
		public static Task UCatchError<T>(this Task<T> task, string description) where T : class
		{
			return task.SThenVoid(p =>
			{
                try
                {
					if (p.IsFaulted)
					{
						if (p.IsError(Error.Canceled))
						{
						}
						else if (p.IsError(Error.ConnectionError))
						{
							PopupHelper.ShowConnectionErrorPopup(description, p.Exception);
						}
						else
						{
							// With the description "load", the text is "Error load", then a
							// newline, then the exception's text.
							PopupHelper.ShowErrorPopup("Error " + description + "\n" + p.Exception);
						}

						LLogger.Current.Error("CatchedError", description, p.Exception);
					}
                }
                catch (Exception e)
                {
                    LLogger.Current.Error("UCatchError", e);
                }
				return Task.FromResult<object>(null);
			});
		}

		/// <summary>
		/// Same handling as the generic overload, for tasks without a result.
		/// </summary>
		public static Task UCatchError(this Task task, string description)
		{
			return task.SThen(p =>
			{
                try
                {
                    if (p.IsFaulted)
                    {
                        if (p.IsError(Error.Canceled))
                        {
                        }
                        else if (p.IsError(Error.ConnectionError))
                        {
                            PopupHelper.ShowConnectionErrorPopup(description, p.Exception);
                        }
                        else
                        {
                            PopupHelper.ShowErrorPopup("Error " + description + "\n" + p.Exception);
                        }

                        LLogger.Current.Error("CatchedError", description, p.Exception);
                    }
                }
                catch (Exception e)
				{
					LLogger.Current.Error("UCatchError", e);
				}
				return Task.FromResult<object>(null);
			});
		}
	}
}
