/*
 * Holds the global logging state: the active provider, the minimum level, the serializer, the
 * error callback and the shared BaseLogger in Current. Current reads CurrentProvider and
 * MinimalLogLevel through lambdas on every call, so assigning either field takes effect at once
 * for Current and every logger derived from it. The static constructor installs UnityLogProvider.
 * The unhandled-exception, process-exit and Unity-log handlers turn events into entries, and they
 * return early while UnityLogProvider is current.
 */
using System;

namespace TeldaRen
{
    public class LLogger
    {
        public static ILogProvider CurrentProvider;
        /// <summary>
        /// The lambda reads the field on each call instead of capturing one provider, which is why
        /// swapping CurrentProvider needs no new logger.
        /// </summary>
        private static readonly Func<ILogProvider> GetLogProvider = () => CurrentProvider;
        public static LogLevel MinimalLogLevel = LogLevel.Debug;
        public static ISerializer Serializer = null;
        public static Action<string> OnErrorLog;
        /// <summary>
        /// A level passes when it is MinimalLogLevel or after it: Trace and Debug let Debug and
        /// Error through, Warning and Error only Error.
        /// </summary>
        static readonly Func<LogLevel, bool> IsEnableLogLevel =
            logLevel =>
            {
                return logLevel >= MinimalLogLevel;
            };

        public static BaseLogger Current;

        public static void Init()
        {
            Current.DebugTag("events", "Log:Init");
        }

        private static void CurrentDomain_DomainUnload(object sender, EventArgs e)
        {
            Current.DebugTag("Events", "OnDomainUnload");
        }

        private static void CurrentDomain_UnhandledException(object sender,
            UnhandledExceptionEventArgs e)
        {
            if (CurrentProvider is UnityLogProvider)
                return;
            Current.ErrorTag("Events", "CurrentDomain_UnhandledException", e.ExceptionObject);
        }

        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            if (CurrentProvider is UnityLogProvider)
                return;
            Current.DebugTag("Events", "CurrentDomain_ProcessExit");
        }

        private static void Application_logMessageReceived(string condition,
            string stackTrace, UnityEngine.LogType type)
        {
            // While UnityLogProvider is active, forwarding would send Unity's own console output
            // back into Debug.Log in a loop.
            if (CurrentProvider is UnityLogProvider)
                return;
            if (condition.IndexOf("Skipping profile frame", StringComparison.Ordinal) > -1)
                return;
            // Drops BaseLogger's own failure reports, which carry this prefix, so a broken
            // provider is not fed its own errors.
            if (condition.IndexOf("LoggerException ", StringComparison.Ordinal) > -1)
                return;
            var level = LogLevel.Debug;
            switch (type)
            {
                case UnityEngine.LogType.Error:
                    level = LogLevel.Error;
                    break;
                case UnityEngine.LogType.Assert:
                    level = LogLevel.Error;
                    break;
                case UnityEngine.LogType.Warning:
                    level = LogLevel.Debug;
                    break;
                case UnityEngine.LogType.Log:
                    level = LogLevel.Debug;
                    break;
                case UnityEngine.LogType.Exception:
                    level = LogLevel.Error;
                    break;
                default:
                    level = LogLevel.Debug;
                    break;
            }
            // This goes through Log without a tag, so the handler name becomes the first word of
            // the text, followed by the message and the stack trace.
            Current.Log(level, "Application_logMessageReceived", condition, stackTrace);
        }

        static LLogger()
        {

            var IS_WIN = true;
            IS_WIN = true;
            if (!IS_WIN)
            {
                CurrentProvider = new EmptyLogProvider();
                Current = new BaseLogger(GetLogProvider, IsEnableLogLevel);
                return;
            }
            CurrentProvider = new UnityLogProvider();
            Current = new BaseLogger(GetLogProvider, IsEnableLogLevel);

        }
    }
}
