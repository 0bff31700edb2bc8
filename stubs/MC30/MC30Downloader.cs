// Stand-in for the MC30 module's firmware loader (a device protocol over a serial port, not part of
// this source): compiled into RtuAdmin; it reports the loader as not available.
using System;
using System.IO;
using System.Windows.Forms;

namespace RtuAdmin.App
{
    /// <summary>
    /// Stand-in for the MC30 module's firmware loader (a device protocol over a serial port that
    /// is not part of this source). It checks the file and the port, shows the step in the
    /// transfer dialog, and then reports that the module's loader protocol is not available.
    /// </summary>
    public class MC30Downloader
    {
        private readonly string _serialPort;
        private readonly SimpleFileTransferDlg _status;
        private readonly Form _window;

        public MC30Downloader(string serialPort, SimpleFileTransferDlg status, Form window)
        {
            _serialPort = serialPort;
            _status = status;
            _window = window;
        }

        public void Download(string firmwareFile)
        {
            try
            {
                if (!File.Exists(firmwareFile))
                {
                    throw new FileNotFoundException("Firmware file not found.", firmwareFile);
                }
                _status.SetStatus("Connecting to the module on " + _serialPort + "...");
                throw new NotSupportedException("The MC30 firmware loader is not available, so the firmware can't be sent to the module.");
            }
            finally
            {
                _window.Close();
            }
        }
    }
}
