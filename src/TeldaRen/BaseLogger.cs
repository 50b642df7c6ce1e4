/*
 * Turns arguments into one line of text and passes it, with a metadata map, to whichever
 * ILogProvider the injected getter returns, when the injected level filter allows it. The Log,
 * Debug and Error families all lead into LogTag, LogTagFormat or LogTagMeta. Each of these catches
 * exceptions from filtering, formatting or the provider and reports them to Unity's error log with
 * a "LoggerException " prefix. LLogger's Unity log handler drops that prefix, so a failure is not
 * logged again. baseMeta is edited by SetParameter and RemoveParameter, merged with per-call maps
 * by MergeMeta, and copied into child loggers.
 */
using System;
using System.Collections.Generic;

namespace TeldaRen
{
    public class BaseLogger
    {
        /// <summary>
        /// Stays null until a map is passed in or SetParameter adds a first key, so providers
        /// receive null when nothing was set.
        /// </summary>
        private Dictionary<string, string> baseMeta;
        private readonly Func<ILogProvider> getLogProvider;
        private readonly Func<LogLevel, bool> isEnableLogLevel;

        public BaseLogger(Func<ILogProvider> getLogProvider, Func<LogLevel, bool> isEnableLogLevel)
        {
            this.getLogProvider = getLogProvider;
            this.isEnableLogLevel = isEnableLogLevel;
        }

        /// <summary>
        /// Keeps the given dictionary itself, so later SetParameter and RemoveParameter calls
        /// change the caller's instance.
        /// </summary>
        public BaseLogger(Func<ILogProvider> getLogProvider, Func<LogLevel, bool> isEnableLogLevel, Dictionary<string, string> meta)
            : this(getLogProvider, isEnableLogLevel)
        {
            baseMeta = meta;
        }


        public void SetParameter(string key, string value)
        {
            // A null value removes the key instead of storing null.
            if (value == null)
            {
                RemoveParameter(key);
                return;
            }
            if (baseMeta == null)
                baseMeta = new Dictionary<string, string>();
            if (baseMeta.ContainsKey(key))
                baseMeta[key] = value;
            else
                baseMeta.Add(key, value);
        }

        public void RemoveParameter(string key)
        {
            if (baseMeta == null)
                return;
            if (!baseMeta.ContainsKey(key))
                return;
            baseMeta.Remove(key);
        }

        /// <summary>
        /// Strings pass through unchanged, and exceptions use ToString, which includes the stack
        /// trace. Anything else goes through LLogger.Serializer, or ToString when no serializer is
        /// set. With no serializer, a null element throws NullReferenceException, which the Log
        /// methods catch and report.
        /// </summary>
        private static string GetString(object obj)
        {
            if (obj is string)
            {
                return obj.ToString();
            }

            var exa = obj as AggregateException;
            if (exa != null)
            {
                return exa.ToString();
            }

            var ex = obj as Exception;
            if (ex != null)
            {
                return ex.ToString();
            }

            var serializer = LLogger.Serializer;
            return serializer != null ? serializer.Serialize(obj) : obj.ToString();
        }

        /// <summary>
        /// Joins the pieces with single spaces. For example, with no serializer, ("Loaded", 3)
        /// gives "Loaded 3".
        /// </summary>
        private static string GetText(params object[] objs)
        {
            var message = string.Empty;
            if (objs == null)
                return message;
            for (int i = 0; i < objs.Length; i++)
            {
                if (message.Length > 0)
                    message += " ";
                message += GetString(objs[i]);
            }
            return message;
        }

        /// <summary>
        /// Used only on the error path. An element that fails to convert is skipped, but it still
        /// leaves its separating space, and the rest of the text is kept for the report.
        /// </summary>
        private static string GetTextSafe(params object[] objs)
        {
            var message = string.Empty;
            try
            {
                if (objs != null)
                {
                    for (int i = 0; i < objs.Length; i++)
                    {
                        if (message.Length > 0)
                            message += " ";
                        try
                        {
                            message += GetString(objs[i]);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return message;
        }

        /// <summary>
        /// Arguments become strings before formatting, so specifiers such as {0:N2} have no effect
        /// on them. A null argument array yields an empty string rather than the format itself.
        /// </summary>
        private static string GetTextFormat(string format, params object[] objs)
        {
            if (objs == null)
                return string.Empty;
            object[] result = new object[objs.Length];
            for (int i = 0; i < objs.Length; i++)
            {
                result[i] = GetString(objs[i]);
            }
            return String.Format(format, result);
        }

        public void LogTag(LogLevel logLevel, string tag, params object[] objs)
        {
            try
            {
                // The level is checked first, so filtered messages are never converted. Here the
                // live baseMeta is passed as is, not a copy.
                if (isEnableLogLevel(logLevel))
                    getLogProvider().Log(logLevel, tag, GetText(objs), baseMeta);
            }
            catch (Exception e)
            {
                try
                {
                    // The inner catch means a failed report is dropped silently, and logging never
                    // throws to the caller.
                    UnityEngine.Debug.LogErrorFormat("LoggerException {1} {0}", e, GetTextSafe(objs));
                }
                catch
                {
                    // ignored
                }
            }
        }

        public void LogTagFormat(LogLevel logLevel, string tag, string format, params object[] objs)
        {
            try
            {
                if (isEnableLogLevel(logLevel))
                    getLogProvider().Log(logLevel, tag, GetTextFormat(format, objs), baseMeta);
            }
            catch (Exception e)
            {
                try
                {
                    UnityEngine.Debug.LogErrorFormat("LoggerException {1} {2} {0}", e, GetTextSafe(objs), format);
                }
                catch
                {
                    // ignored
                }
            }
        }

        public void LogTagMeta(LogLevel logLevel, string tag, Dictionary<string, string> meta, params object[] objs)
        {
            try
            {
                // Only this path merges maps. Per-call keys override base keys in a fresh copy,
                // while LogTag and LogTagFormat pass baseMeta directly.
                if (isEnableLogLevel(logLevel))
                    getLogProvider().Log(logLevel, tag, GetText(objs), MergeMeta(meta));
            }
            catch (Exception e)
            {
                try
                {
                    UnityEngine.Debug.LogErrorFormat("LoggerException {1} {2} {0}", e, GetTextSafe(objs), meta);
                }
                catch
                {
                    // ignored
                }
            }
        }

        public void Log(LogLevel logLevel, params object[] objs)
        {
            // A null tag lets providers print the text with no prefix.
            LogTag(logLevel, null, objs);
        }

        public void LogFormat(LogLevel logLevel, string format, params object[] objs)
        {
            LogTagFormat(logLevel, null, format, objs);
        }

        public void LogMeta(LogLevel logLevel, Dictionary<string, string> meta, params object[] objs)
        {
            LogTagMeta(logLevel, null, meta, objs);
        }

        public void DebugTag(string tag, params object[] objs)
        {
            LogTag(LogLevel.Debug, tag, objs);
        }

        public void DebugTagFormat(string tag, string format, params object[] objs)
        {
            LogTagFormat(LogLevel.Debug, tag, format, objs);
        }

        public void DebugTagMeta(string tag, Dictionary<string, string> meta, params object[] objs)
        {
            LogTagMeta(LogLevel.Debug, tag, meta, objs);
        }

        public void Debug(params object[] objs)
        {
            Log(LogLevel.Debug, objs);
        }

        public void DebugFormat(string format, params object[] objs)
        {
            LogFormat(LogLevel.Debug, format, objs);
        }

        public void DebugMeta(Dictionary<string, string> meta, params object[] objs)
        {
            LogMeta(LogLevel.Debug, meta, objs);
        }

        public void ErrorTag(string tag, params object[] objs)
        {
            LogTag(LogLevel.Error, tag, objs);
        }

        public void ErrorTagFormat(string tag, string format, params object[] objs)
        {
            LogTagFormat(LogLevel.Error, tag, format, objs);
        }

        public void ErrorTagMeta(string tag, Dictionary<string, string> meta, params object[] objs)
        {
            LogTagMeta(LogLevel.Error, tag, meta, objs);
        }

        public void Error(params object[] objs)
        {
            Log(LogLevel.Error, objs);
        }

        public void ErrorFormat(string format, params object[] objs)
        {
            LogFormat(LogLevel.Error, format, objs);
        }

        public void ErrorMeta(Dictionary<string, string> meta, params object[] objs)
        {
            LogMeta(LogLevel.Error, meta, objs);
        }

        /// <summary>
        /// Builds a new map in which per-call keys override base keys. For example, base {UserId:7,
        /// screen:menu} with meta {screen:shop} gives {UserId:7, screen:shop}. It returns null only
        /// when both maps are null.
        /// </summary>
        protected Dictionary<string, string> MergeMeta(Dictionary<string, string> meta)
        {
            if (meta == null && baseMeta == null)
                return null;
            var result = new Dictionary<string, string>();
            if (baseMeta != null)
            {
                foreach (var pair in baseMeta)
                {
                    result.Add(pair.Key, pair.Value);
                }
            }
            if (meta != null)
            {
                foreach (var pair in meta)
                {
                    if (result.ContainsKey(pair.Key))
                        result[pair.Key] = pair.Value;
                    else
                        result.Add(pair.Key, pair.Value);
                }
            }
            return result;
        }


        /// <summary>
        /// The child shares the provider getter, so provider changes reach it, and it takes the
        /// parent's filter unless one is given. Its base map is a snapshot, so later SetParameter
        /// calls on the parent do not reach the child.
        /// </summary>
        public BaseLogger CreateChildLogger(Dictionary<string, string> meta, Func<LogLevel, bool> isEnableLogLevelFunc = null)
        {
            return new BaseLogger(getLogProvider, isEnableLogLevelFunc ?? isEnableLogLevel, MergeMeta(meta));
        }
    }
}
