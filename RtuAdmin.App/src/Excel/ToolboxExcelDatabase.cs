/*
 * Imports and exports a spreadsheet for an RTU through an ExcelDictionary, with the base class's
 * Open and Close around each operation. Before a read, the RTU's current data set is backed up. If
 * the read throws or reports any symbol errors, that backup is restored, so a failed import leaves
 * the data set unchanged. Outcomes are reported to the displayer, and read errors also go to the
 * error callback.
 */
using System;
using System.Collections.Generic;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;
using RtuAdmin.Framework;
using RtuAdmin.Framework.Protocols;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Excel;
using RtuAdmin.App.Framework.Synchronisation;

namespace RtuAdmin.App.Excel
{
    public class ToolboxExcelDatabase : ExcelDatabase
    {
        /// <summary>
        /// Receives the symbol errors of a failed read; gets null when the read threw before the
        /// dictionary returned a list.
        /// </summary>
        public delegate void ErrorDelegate(List<ExcelSymbolError> errs);

        private readonly ExcelDictionary _dictionary;
        private readonly ErrorDelegate _errorDisplayer;
        private readonly ILogger _logger;
        private readonly Rtu _rtu;

        public ToolboxExcelDatabase(string filePath, Rtu rtu, IDisplayer displayer, ICancelable cancelable,
            ErrorDelegate errorDisplayer, ILogger logger)
            : base(filePath, displayer, cancelable, logger)
        {
            _rtu = rtu;
            _logger = logger;
            // The dictionary is given this instance, so it reads and writes through this database.
            _dictionary = new ExcelDictionary(this, _logger);
            _errorDisplayer = errorDisplayer;
        }

        public Rtu TheRtu
        {
            get { return _rtu; }
        }

        private void Backup()
        {
            if (_rtu != null)
            {
                // With no RTU, neither backup nor restore does anything.
                _rtu.CurrentIsaDataSet.Backup(CommandQueuePriority.Backup);
            }
        }

        public override bool Read(ImportMode mode)
        {
            var finished = false;

            List<ExcelSymbolError> errs = null;
            try
            {
                Backup();
                Open();
                try
                {
                    errs = _dictionary.Read(mode);
                    // Only an empty error list counts as success.
                    finished = errs.Count == 0;
                }
                finally
                {
                    // Close runs even when the dictionary throws; the outer catch then marks the
                    // read as failed.
                    Close();
                }
            }
            catch (Exception)
            {
                finished = false;
            }

            if (!finished)
            {
                Restore();
            }

            if (_displayer != null)
            {
                if (finished)
                {
                    _displayer.ShowFinished("Finished");
                }
                else
                {
                    _displayer.ShowError("Errors importing spreadsheet.\nImport canceled");
                    if (_errorDisplayer != null)
                    {
                        // BeginInvoke queues the callback on the root form's dispatcher, so it
                        // runs later on that thread rather than inside Read.
                        ToolboxApplication.RootForm.Dispatcher.BeginInvoke(new Action(() => _errorDisplayer(errs)));
                    }
                }
            }

            return finished;
        }

        private void Restore()
        {
            if (_rtu != null)
            {
                _rtu.CurrentIsaDataSet.Restore();
            }
        }

        public override bool Write()
        {
            var finished = true;
            try
            {
                Open();
                try
                {
                    _dictionary.Write();
                }
                finally
                {
                    Close();
                }
            }
            catch (Exception e)
            {
                if (_displayer != null)
                {
                    _displayer.ShowError(e.Message);
                }
                finished = false;
            }
            return finished;
        }
    }
}
