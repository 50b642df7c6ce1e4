using System.Collections.Generic;

namespace TeldaRen
{
    /// <summary>
    /// Ordered from the most verbose, so a minimal level lets itself and the levels after it
    /// through. Debug is 1 here, while ValidatorLogLevel.Debug is 2; the two enums do not convert
    /// by value.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Warning,
        Error
    }

    public interface ILogProvider
    {
        void Log( LogLevel logLevel, string tag, string text, Dictionary<string, string> meta );
    }
}
