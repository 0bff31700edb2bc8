/*
 * Shows the connection setup dialog for the open project, filled from the project's parameter
 * table, and copies the edited values back into the parameter object when the user confirms.
 * Before showing it, the code checks the stored serial port against the ports present on this
 * machine and adjusts what is displayed when that port has gone. IsBusy is held true for the whole
 * dialog and cleared in a finally block, so an exception still releases it.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Presenters;
using RtuAdmin.App.Views;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using Zalnemex.Utilities.Tables;

namespace RtuAdmin.App.Commands
{
    public class ShowConnectionSettingsWinFormCommand : WinformCommandBase
    {
        private readonly ILogger _logger;
        private readonly ICurrentProjectService _currentProjectService;
        private readonly IMainFormPresenter _presenter;

        public ShowConnectionSettingsWinFormCommand(ICurrentProjectService currentProjectService,
            IMainFormPresenter presenter, ILogger logger)
        {
            _currentProjectService = currentProjectService;
            _presenter = presenter;
            _logger = logger;
        }

        /// <summary>
        /// Enabled only when the base conditions hold, the presenter reports the UI is not busy,
        /// and a project is open.
        /// </summary>
        protected override bool GetCanExecute()
        {
            return base.GetCanExecute() && !_presenter.UiIsBusy && _currentProjectService.Project != null;
        }

        public override void Execute(object parameter)
        {
            // Guards against the project being closed between the enabled check and execution.
            if (_currentProjectService.Project == null)
            {
                return;
            }

            try
            {
                // Marks the command busy while the modal dialog is open.
                IsBusy = true;

                var connectionView = new ConnectionSetupForm(new AppConnectionSettings(), ToolboxApplication.Brand,
                                                             _presenter.SelectByDiscoveryController,
                                                             ZenmezoLogger.GetRootLogger("Root.UI"));

                var connectionSetupParams = new ConnectionSetupParams(
                    _currentProjectService.Project.Database.TblProjectParam);

                // Fix for missing comPort.
                string comPort = connectionSetupParams.Com;
                // The stored port name is matched exactly and case-sensitively against the ports
                // the system reports now.
                string[] portNames = SerialPort.GetPortNames();
                bool foundComPort = false;
                foreach (string comPortName in portNames)
                {
                    if (comPortName.Equals(comPort))
                    {
                        foundComPort = true;
                    }
                }

                ConnectionSetupType connectionType = connectionSetupParams.ConnectionType;
                {
                    string comPortToDisplay = connectionSetupParams.Com;
                    // Only a missing port changes anything. With stored COM3 and present ports
                    // COM1 and COM4, the dialog shows COM1; with no ports at all, the stored name
                    // is kept.
                    if (!foundComPort)
                    {
                        // If the com port is no longer in the list, select the first value in the list
                        if (portNames.Length > 0)
                        {
                            comPortToDisplay = portNames[0];
                        }

                        // If the connection type is set to serial port, but there are no serial com ports available, change connection type
                        if (connectionType == ConnectionSetupType.SerialPort && portNames.Length == 0)
                        {
                            connectionType = ConnectionSetupType.PrimaryPort;
                        }
                    }

                    // These substitutions affect only the dialog's starting values;
                    // connectionSetupParams keeps its stored values unless the user confirms.
                    connectionView.ConnectionType = connectionType;
                    connectionView.IpAddress = connectionSetupParams.IpAddress;
                    connectionView.Bps = connectionSetupParams.Bps;
                    connectionView.ComPort = comPortToDisplay;
                    connectionView.NetAddress = connectionSetupParams.NetworkAddress;
                    connectionView.Via = connectionSetupParams.Via;
                    connectionView.Timeout = connectionSetupParams.Timeout;
                    connectionView.Retries = connectionSetupParams.Retries;
                    connectionView.RepeatRate = connectionSetupParams.RepeatRate;
                    connectionView.ModemSettingsValue = connectionSetupParams.Modem;
                    connectionView.AlwaysUseKingfisher = connectionSetupParams.AlwaysUseKingfisher;

                    DialogResult dialogResult = connectionView.ShowDialog();
                    // On OK every field is copied back from the dialog, including any substituted
                    // port or connection type the user accepted. Cancel leaves the parameters
                    // untouched.
                    if (dialogResult == DialogResult.OK)
                    {
                        connectionSetupParams.ConnectionType = connectionView.ConnectionType;
                        connectionSetupParams.IpAddress = connectionView.IpAddress;
                        connectionSetupParams.Bps = connectionView.Bps;
                        connectionSetupParams.Com = connectionView.ComPort;
                        connectionSetupParams.NetworkAddress = connectionView.NetAddress;
                        connectionSetupParams.Via = connectionView.Via;
                        connectionSetupParams.Timeout = connectionView.Timeout;
                        connectionSetupParams.Retries = connectionView.Retries;
                        connectionSetupParams.RepeatRate = connectionView.RepeatRate;
                        connectionSetupParams.Modem = connectionView.ModemSettingsValue;
                        connectionSetupParams.AlwaysUseKingfisher = connectionView.AlwaysUseKingfisher;
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
