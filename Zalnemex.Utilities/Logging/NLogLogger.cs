using System;
using NLog;

namespace Zalnemex.Utilities.Logging
{
    /// <summary>
    /// ILogger over an NLog logger of the same name.
    /// </summary>
    public class NLogLogger : ILogger
    {
        private readonly Logger _logger;

        public NLogLogger(string name)
        {
            _logger = LogManager.GetLogger(name);
        }

        public string Name
        {
            get { return _logger.Name; }
        }

        public ILogger GetChild(string name)
        {
            return new NLogLogger(Name + "." + name);
        }

        public ILogger GetChildFormatted(string format, params object[] args)
        {
            return GetChild(string.Format(format, args));
        }

        public void Trace(string message, params object[] args)
        {
            Log(LogLevel.Trace, message, args);
        }

        public void Debug(string message, params object[] args)
        {
            Log(LogLevel.Debug, message, args);
        }

        public void Debug<T1, T2>(string message, T1 arg1, T2 arg2)
        {
            Log(LogLevel.Debug, message, arg1, arg2);
        }

        public void Info(string message, params object[] args)
        {
            Log(LogLevel.Info, message, args);
        }

        public void Warn(string message, params object[] args)
        {
            Log(LogLevel.Warn, message, args);
        }

        public void Error(string message, params object[] args)
        {
            Log(LogLevel.Error, message, args);
        }

        public void Log(LogLevel level, string message, params object[] args)
        {
            if (args == null || args.Length == 0)
                _logger.Log(level, message);
            else
                _logger.Log(level, message, args);
        }

        public void DebugException(string message, Exception exception)
        {
            _logger.Log(LogLevel.Debug, exception, message);
        }

        public void WarnException(string message, Exception exception)
        {
            _logger.Log(LogLevel.Warn, exception, message);
        }

        public void ErrorException(string message, Exception exception)
        {
            _logger.Log(LogLevel.Error, exception, message);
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
