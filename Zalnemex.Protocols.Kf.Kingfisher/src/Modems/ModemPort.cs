using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Zalnemex.Protocols.Kf.Kingfisher.Modems
{
    /// <summary>
    /// A serial port with a Hayes-style modem behind it. Open opens the line, sends the init string
    /// and dials the phone number, trying up to ConnectAttempts times and waiting WaitSeconds for
    /// CONNECT each time. It throws when no call is made, leaving the port closed.
    /// </summary>
    public class ModemPort : SerialPort
    {
        private readonly string _phoneNumber;
        private readonly string _initString;
        private readonly int _connectAttempts;
        private readonly int _waitSeconds;

        public ModemPort(string phoneNumber, string portName, int baudRate, Parity parity, int dataBits,
                         StopBits stopBits, Handshake handshake, string initString, int connectAttempts,
                         int waitSeconds)
            : base(portName, baudRate, parity, dataBits, stopBits)
        {
            Handshake = handshake;
            _phoneNumber = phoneNumber;
            _initString = initString;
            _connectAttempts = connectAttempts;
            _waitSeconds = waitSeconds;
        }

        public new void Open()
        {
            base.Open();
            try
            {
                for (int attempt = 0; attempt < Math.Max(1, _connectAttempts); attempt++)
                {
                    if (!string.IsNullOrEmpty(_initString) && Command(_initString, 5) != "OK")
                    {
                        continue;
                    }
                    if (Command("ATDT" + _phoneNumber, Math.Max(1, _waitSeconds)) == "CONNECT")
                    {
                        DiscardInBuffer();
                        return;
                    }
                }
                throw new IOException("No connection to " + _phoneNumber + " on " + PortName);
            }
            catch
            {
                Close();
                throw;
            }
        }

        /// <summary>
        /// Sends one command line and returns the first final reply seen within the time allowed
        /// ("OK", "CONNECT", "NO CARRIER", "BUSY", "NO DIALTONE", "NO ANSWER" or "ERROR"), or null.
        /// </summary>
        private string Command(string command, int seconds)
        {
            DiscardInBuffer();
            Write(command + "\r");
            var replies = new[] {"CONNECT", "NO CARRIER", "NO DIALTONE", "NO ANSWER", "BUSY", "ERROR", "OK"};
            var received = "";
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                received += ReadExisting();
                foreach (var reply in replies)
                {
                    if (received.Contains(reply))
                    {
                        return reply;
                    }
                }
                Thread.Sleep(50);
            }
            return null;
        }
    }
}
