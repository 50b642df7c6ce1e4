/*
 * Writes the tag, a space and the text to standard output, ignoring level and metadata. A null tag
 * prints the text alone.
 */
using System;
using System.Collections.Generic;

namespace TeldaRen
{
    public class ConsoleLogProvider : ILogProvider
    {
        public void Log(LogLevel logLevel, string tag, string text, Dictionary<string, string> meta)
        {
            tag = tag == null ? String.Empty : tag + " ";
            Console.WriteLine(tag + text);
        }
    }
}
