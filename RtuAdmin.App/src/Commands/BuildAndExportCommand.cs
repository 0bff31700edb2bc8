/*
 * Builds the project through the main view and, when the build reports success, lets the user save
 * a copy of the built configuration file. The command passes itself as the completion listener, so
 * OnCompleted is the continuation of Execute. The last successful export folder is kept in
 * application settings and becomes the next dialog's starting directory.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Properties;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Commands
{
    /// <summary>
    ///     Build and export command.
    /// </summary>
    public class BuildAndExportCommand : ICompletedListener<BuildResult>
    {
        private readonly ILogger _logger;
        private readonly IMainView _mainForm;

        public BuildAndExportCommand(IMainView mainForm, ILogger logger)
        {
            _mainForm = mainForm;
            _logger = logger.GetChild("BuildAndExportCommand");
        }

        public void Execute(object parameter)
        {
            _mainForm.Build(this);
        }

        public void OnCompleted(BuildResult buildResult)
        {
            if (buildResult.BuiltOk)
            {
                // The save dialog is shown through the main view's dispatcher with a synchronous
                // Invoke, so it runs on the UI thread whichever thread delivers the completion.
                // Failed builds show nothing.
                _mainForm.Dispatcher.Invoke(
                    new Action(
                        () => SaveBuiltConfigWhereUserAsks(buildResult.ConfigFilePathOrNull)));
            }
        }

        private void SaveBuiltConfigWhereUserAsks(string configFileBuiltAlready)
        {
            string previousOutputPath = PreviousBuildAndExportPath;
            var saveFileDialog = new SaveFileDialog
            {
                CheckFileExists = false,
                CheckPathExists = true,
                InitialDirectory = previousOutputPath,
                AddExtension = true,
                DefaultExt = ".tgz",
                OverwritePrompt = true,
                Filter = @"Configuration and Logic files (*.tgz)|*.tgz|All files (*.*)|*.*"
            };
            DialogResult result = saveFileDialog.ShowDialog(_mainForm);
            if (result == DialogResult.OK)
            {
                FileCopy(configFileBuiltAlready, saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Copies with overwrite allowed, since the dialog already asked. Only a successful copy
        /// updates the remembered folder, and any failure is logged and shown in a message box
        /// rather than thrown.
        /// </summary>
        public void FileCopy(string sourcePath, string targetPath)
        {
            string message = " configuration and logic for export in '" + targetPath + "'";
            try
            {
                File.Copy(sourcePath, targetPath, true);
                _logger.Info("Saved" + message);
                PreviousBuildAndExportPath = Path.GetDirectoryName(targetPath);
            }
            catch (Exception e)
            {
                _logger.WarnException("Failed to save" + message + "\r\n", e);
                _mainForm.ShowMessageBox(e.Message, "Can not save file",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Read and written straight through Settings.Default, so every reader of that setting sees
        /// the same folder.
        /// </summary>
        public string PreviousBuildAndExportPath
        {
            get { return Properties.Settings.Default.PreviousBuildAndExportPath; }
            set { Properties.Settings.Default.PreviousBuildAndExportPath = value; }
        }
    }
}
