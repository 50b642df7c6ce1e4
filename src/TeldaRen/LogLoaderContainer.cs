using System.Collections.Generic;

namespace TeldaRen
{
    /// <summary>
    /// Debug is 0 here, while ValidatorLogLevel.Debug is 2; the two enums do not convert by value.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Error
    }

    public interface ILogProvider
    {
        void Log( LogLevel logLevel, string tag, string text, Dictionary<string, string> meta );
    }
}
