/*
 * Writes cached capture packets to a new file, one CSV row per packet, using the inherited
 * WritePacket. The public Export checks that the path's parent directory exists, creates the file,
 * and picks the packets by mode: all of them, the newest N, or an explicit list of indexes. It
 * then flushes and closes the file. It returns false when the path is null, the directory is
 * missing, the mode is none of the three, or a packet write fails. Exceptions are logged and
 * rethrown.
 */
using System;
using System.IO;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Capture
{
    public class CaptureExporter : CaptureWriter
    {
        private readonly ILogger _logger;

        public CaptureExporter(ILogger logger)
        {
            _logger = logger.GetChild("Exporter");
        }

        public bool Export(string path, CaptureCache cache, CaptureRangeMode mode, int numNewest, int[] indexes)
        {
            var result = false;

            try
            {
                if (path != null && Directory.Exists(FileUtil.GetParent(path)))
                {
                    FileStream fs = File.Create(path);

                    if (fs != null)
                    {
                        var numObjects = (int) cache.ObjectCount;

                        switch (mode)
                        {
                            case CaptureRangeMode.ALL:
                                // With an empty cache the range is 0 to -1, so nothing is written
                                // and the result is true.
                                result = Export(fs, cache, 0, numObjects - 1);
                                break;

                            case CaptureRangeMode.NEWEST:
                                // Math.Max clamps the start at 0. With 100 packets and numNewest
                                // 10 it writes 90 to 99; with numNewest 500 it writes 0 to 99.
                                result = Export(fs, cache, Math.Max(0, numObjects - numNewest), numObjects - 1);
                                break;

                            case CaptureRangeMode.SELECTED:
                                result = Export(fs, cache, indexes);
                                break;
                        }

                        fs.Flush();
                        fs.Close();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while exporting capture.", e);
                throw;
            }

            return result;
        }

        private bool Export(FileStream fs, CaptureCache cache, int[] indexes)
        {
            var result = true;

            // Every index is attempted even after a failure, and the returned value comes from the
            // final write. An empty array returns true.
            foreach (int i in indexes)
            {
                result = WritePacket(fs, cache, i);
            }

            return result;
        }

        private bool Export(FileStream fs, CaptureCache cache, int firstIndex, int lastIndex)
        {
            var result = true;

            // Stops at the first packet that fails or is missing.
            for (var i = firstIndex; i <= lastIndex && result != false; i++)
            {
                result = WritePacket(fs, cache, i);
            }

            return result;
        }

        private bool WritePacket(FileStream fs, CaptureCache cache, int index)
        {
            var result = false;

            var packet = cache.Get((ulong) index);
            // A cache miss counts as a failure, and nothing is written for that index.
            if (packet != null)
            {
                result = WritePacket(fs, packet);
            }

            return result;
        }
    }
}
