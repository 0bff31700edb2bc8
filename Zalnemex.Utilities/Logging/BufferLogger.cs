using System.Text;

namespace Zalnemex.Utilities.Logging
{
    /// <summary>
    /// Logs a message with the bytes of a buffer appended in hex.
    /// </summary>
    public class BufferLogger
    {
        private readonly ILogger _logger;
        private readonly byte[] _buffer;
        private readonly int _length;

        public BufferLogger(ILogger logger, byte[] buffer, int length)
        {
            _logger = logger;
            _buffer = buffer ?? new byte[0];
            _length = length < 0 || length > _buffer.Length ? _buffer.Length : length;
        }

        public void Trace(string message, params object[] args)
        {
            _logger.Trace("{0} [{1}]: {2}", string.Format(message, args), _length, ToHex());
        }

        private string ToHex()
        {
            var text = new StringBuilder(_length * 3);
            for (int i = 0; i < _length; i++)
            {
                if (i > 0)
                    text.Append(' ');
                text.Append(_buffer[i].ToString("X2"));
            }
            return text.ToString();
        }
    }
}
