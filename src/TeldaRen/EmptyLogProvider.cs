/*
 * Discards every log call, including its level, text and metadata.
 */
using System.Collections.Generic;

namespace TeldaRen
{
    public class EmptyLogProvider : ILogProvider
    {
        public void Log(LogLevel logLevel, string tag, string text, Dictionary<string, string> meta)
        {
        }
    }
}
