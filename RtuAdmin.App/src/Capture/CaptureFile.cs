/*
 * Writes capture packets to a rolling series of CSV files in the rules' base folder. Each file is
 * named from the RTU name and the local time it was created. WritePacket opens a file on first use
 * and opens a fresh one once the rules' file duration has passed since the current file started;
 * it flushes after every row. NewFile closes the current stream, creates the folder if needed, and
 * queues each new path. When the queue holds more paths than the rules keep, the oldest files are
 * deleted. CloseFile releases the stream, and the next write then starts a new file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalnemex.Utilities;

namespace RtuAdmin.App.Capture
{
    public class CaptureFile : CaptureWriter
    {
        private readonly CaptureFileRules _rules;
        /// <summary>
        /// Holds paths created by this instance, oldest first; 10 is only the starting capacity.
        /// Files left over from earlier instances are never queued, so they are never deleted here.
        /// </summary>
        private readonly Queue<string> _fileQueue = new Queue<string>(10);
        /// <summary>
        /// Local time at which the current file was created; the rollover duration is measured from
        /// it.
        /// </summary>
        private DateTime _fileStartTime;
        private FileStream _fs;
        private string _rtuName = "RTU";

        public CaptureFile(CaptureFileRules rules)
        {
            _rules = rules;
        }

        public string RtuName
        {
            set { _rtuName = value; }
        }

        private string FileName
        {
            get
            {
                DateTime d = DateTime.Now;
                object[] parms = {
                                     _rtuName, d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second
                                 };
                // Produces "<name> yyyyMMdd HHmmss.csv", with month, day and time parts padded to
                // two digits. Two files started within the same second get the same name, and
                // File.Create truncates the earlier one.
                var filename = string.Format("{0} {1}{2:00}{3:00} {4:00}{5:00}{6:00}.csv", parms);

                filename = FileUtil.GetSafeFilename(filename);

                return filename;
            }
        }

        public void CloseFile()
        {
            if (_fs != null)
            {
                _fs.Close();
                _fs.Dispose();
                _fs = null;
            }
        }

        public bool WritePacket(CapturePacket packet)
        {
            var result = false;

            if (_fs == null)
            {
                _fs = NewFile();
            }
            else
            {
                // Rollover is checked only when a packet arrives, so a file stays open past its
                // duration while no packets come in.
                TimeSpan span = DateTime.Now - _fileStartTime;

                if (span >= _rules.GetFileDuration())
                {
                    _fs = NewFile();
                }
            }

            result = WritePacket(_fs, packet);

            // Flushing each row keeps the file current on disk while it remains open.
            _fs.Flush();

            return result;
        }

        private void Enqueue(string filepath)
        {
            _fileQueue.Enqueue(filepath);

            // With NumFilesToKeep at 5, creating the sixth file dequeues and deletes the first.
            while (_fileQueue.Count > _rules.NumFilesToKeep)
            {
                string path = _fileQueue.Dequeue();

                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private FileStream NewFile()
        {
            try
            {
                // Closing first keeps the previous file's handle from staying open when _fs is
                // replaced.
                CloseFile();

                _fileStartTime = DateTime.Now;

                if (!Directory.Exists(_rules.BaseFilePath))
                {
                    Directory.CreateDirectory(_rules.BaseFilePath);
                }

                if (Directory.Exists(_rules.BaseFilePath))
                {
                    var path = _rules.BaseFilePath + "\\" + FileName;
                    _fs = File.Create(path);
                    if (_fs != null)
                    {
                        Enqueue(path);
                    }
                }
            }
            catch (Exception)
            {
                // Clearing _fs makes the next WritePacket try to create a new file instead of
                // reusing a broken stream.
                _fs = null;
                throw;
            }

            return _fs;
        }
    }
}
