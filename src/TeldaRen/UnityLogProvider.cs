/*
 * Sends entries to the Unity console: Debug level through Debug.Log and every other level through
 * Debug.LogError. The tag and a space come first, and metadata is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeldaRen
{
    public class UnityLogProvider : ILogProvider
    {
        public void Log(LogLevel logLevel, string tag, string text, Dictionary<string, string> meta)
        {
            if (logLevel == LogLevel.Debug)
            {
                tag = tag == null ? string.Empty : tag + " ";
                Debug.Log(tag + text);
            }
            else
            {
                tag = tag == null ? string.Empty : tag + " ";
                Debug.LogError(tag + text);
            }
        }
    }
}
