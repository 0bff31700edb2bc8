using System;
using NLog;

namespace Zalnemex.Utilities.Logging
{
    /// <summary>
    /// Named logger in NLog's style: message methods take a format and its arguments. Child
    /// loggers are named "parent.child".
    /// </summary>
    public interface ILogger
    {
        string Name { get; }

        ILogger GetChild(string name);
        ILogger GetChildFormatted(string format, params object[] args);

        void Trace(string message, params object[] args);
        void Debug(string message, params object[] args);
        void Debug<T1, T2>(string message, T1 arg1, T2 arg2);
        void Info(string message, params object[] args);
        void Warn(string message, params object[] args);
        void Error(string message, params object[] args);
        void Log(LogLevel level, string message, params object[] args);

        void DebugException(string message, Exception exception);
        void WarnException(string message, Exception exception);
        void ErrorException(string message, Exception exception);

        /// <summary>
        /// Logs a message followed by the bytes of the buffer in hex, e.g.
        /// <c>LogBuffer(data).Trace("Received")</c>.
        /// </summary>
        BufferLogger LogBuffer(byte[] buffer, int length = -1);

        /// <summary>
        /// Scopes that log when they take longer than a limit, e.g.
        /// <c>using (logger.ProcessorLoading.Debug("Loading", 4000).Enter())</c>.
        /// </summary>
        ProcessorLoadingLogger ProcessorLoading { get; }
    }
}
