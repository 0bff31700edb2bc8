using System;
using NLog;

namespace Zalnemex.Utilities.Logging
{
    /// <summary>
    /// Wraps a logger so that everything above trace level is written at debug level.
    /// </summary>
    public class DebugOnlyLogger : ILogger
    {
        private readonly ILogger _logger;

        public DebugOnlyLogger(ILogger logger)
        {
            _logger = logger;
        }

        public string Name
        {
            get { return _logger.Name; }
        }

        public ILogger GetChild(string name)
        {
            return new DebugOnlyLogger(_logger.GetChild(name));
        }

        public ILogger GetChildFormatted(string format, params object[] args)
        {
            return new DebugOnlyLogger(_logger.GetChildFormatted(format, args));
        }

        public void Trace(string message, params object[] args)
        {
            _logger.Trace(message, args);
        }

        public void Debug(string message, params object[] args)
        {
            _logger.Debug(message, args);
        }

        public void Debug<T1, T2>(string message, T1 arg1, T2 arg2)
        {
            _logger.Debug(message, arg1, arg2);
        }

        public void Info(string message, params object[] args)
        {
            _logger.Debug(message, args);
        }

        public void Warn(string message, params object[] args)
        {
            _logger.Debug(message, args);
        }

        public void Error(string message, params object[] args)
        {
            _logger.Debug(message, args);
        }

        public void Log(LogLevel level, string message, params object[] args)
        {
            _logger.Log(level == LogLevel.Trace ? LogLevel.Trace : LogLevel.Debug, message, args);
        }

        public void DebugException(string message, Exception exception)
        {
            _logger.DebugException(message, exception);
        }

        public void WarnException(string message, Exception exception)
        {
            _logger.DebugException(message, exception);
        }

        public void ErrorException(string message, Exception exception)
        {
            _logger.DebugException(message, exception);
        }

        public BufferLogger LogBuffer(byte[] buffer, int length = -1)
        {
            return new BufferLogger(this, buffer, length);
        }

        public ProcessorLoadingLogger ProcessorLoading
        {
            get { return new ProcessorLoadingLogger(this); }
        }
    }
}
