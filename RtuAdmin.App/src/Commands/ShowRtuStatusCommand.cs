/*
 * Shows the status of an RTU. Connection parameters come either from the caller or from a modal
 * connection setup dialog. Off the window thread, it opens a Kingfisher connection, merges the RTU
 * policy synchronously and closes that connection. If the merge succeeded, it opens a second
 * connection and hands it to the status dialog activity. A static busy flag, set in Execute, makes
 * a second Execute return early while a run is in progress. The flag is cleared on cancel, after a
 * failed merge, on an exception in Run, or when the dialog activity reports completion through the
 * IActivityListener callback.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Views.Ports;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;


namespace RtuAdmin.App.Commands
{
    public sealed class ShowRtuStatusCommand : WinformCommandBase, IActivityListener<Outcome>, IStepProgressListener
    {
        /// <summary>
        /// Static, so it is shared by every instance of this command. It is set inside the lock in
        /// Execute and cleared by OnCompleted or by the failed-merge branch in Run.
        /// </summary>
        private static bool SingletonBusy = false;

        private readonly IFactory<IConnectionSettings> _connectionSettingsFactory;
        private readonly ICurrentContextService _contextService;
        private readonly Func<Rtu> _getRtu;
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly IChangedBroadcaster<ILifecycleScope> _lifecycle;
        private readonly ILogger _logger;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parent;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;

        private readonly IRtuLoader _rtuLoader;
        private readonly RtuTypes _rtuType;
        private readonly ISelectByDiscoveryController _selectByDiscoveryController;
        /// <summary>
        /// Per-instance lock held while SingletonBusy is checked and set in Execute.
        /// </summary>
        private readonly object _syncRoot = new object();


        public ShowRtuStatusCommand(Func<Rtu> getRtu, Func<ISystemDefinition> getSystem, RtuTypes rtuType,
            PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService,
            IOwningWindow parent, INavigationController navigationController,
            IChangedBroadcaster<ILifecycleScope> lifecycle, ISelectByDiscoveryController selectByDiscoveryController,
            IFactory<IConnectionSettings> connectionSettingsFactory, IRtuLoader rtuLoader, ILogger logger)
        {
            _logger = logger.GetChild("RtuStatus");
            _getRtu = getRtu;
            _getSystem = getSystem;
            _rtuType = rtuType;
            _portConfigDialogFactory = portConfigDialogFactory;
            _contextService = contextService;
            _parent = parent;
            _navigationController = navigationController;
            _lifecycle = lifecycle;
            _selectByDiscoveryController = selectByDiscoveryController;
            _connectionSettingsFactory = connectionSettingsFactory;
            _rtuLoader = rtuLoader;
        }


        public override void Execute(object parameter)
        {
            lock (_syncRoot)
            {
                // A rejected call returns without touching IsBusy or SingletonBusy, so the run
                // already in progress keeps its flags.
                if (!CanExecute || SingletonBusy)
                {
                    _logger.Warn("Can not execute (busy)");
                    return;
                }
                SingletonBusy = true;
            }

            IsBusy = true;
            _logger.Info("Execute");

            // A KFInitParams parameter skips the setup dialog; any other value, including null,
            // shows it.
            var kfInitParams = parameter as KFInitParams;
            if (kfInitParams == null)
            {
                var dlg = new ConnectionSetupForm(_connectionSettingsFactory.Create(null), ToolboxApplication.Brand,
                    _selectByDiscoveryController, CseLogger.GetRootLogger("Root.UI"))
                {
                    VisibleTargetRtuPanel = true,
                    TopMost = true
                };
                var result = dlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    kfInitParams = new KFInitParams
                    {
                        ComPort = dlg.ComPort,
                        ConnType = dlg.ConnectionType,
                        RepeatRate = dlg.RepeatRate,
                        SystemID = dlg.SystemId,
                        AlwaysUseKingfisher = dlg.AlwaysUseKingfisher,
                        InitRTU = dlg.NetAddress,
                        TargetRTU = 0,
                        ViaRTU = dlg.Via,
                        Bps = dlg.Bps,
                        IpAddress = dlg.IpAddress,
                        Timeout = dlg.Timeout,
                        Retries = dlg.Retries,
                        Modem = dlg.ModemSettingsValue
                    };
                    // Without modem settings, ModemEnabled is false; otherwise it copies the
                    // settings' Enabled value.
                    if (kfInitParams.Modem == null)
                        kfInitParams.ModemEnabled = false;
                    else
                        kfInitParams.ModemEnabled = kfInitParams.Modem.Enabled;
                }
                else
                {
                    // Cancelling clears the flags set above, because no Run will follow to clear
                    // them.
                    OnCompleted();
                    return;
                }
            }

            // Run must not execute on the window thread, since SynchronousMergeRtuPolicyCommand
            // throws when InvokeRequired is false. Off the window thread, Run executes on the
            // caller's thread and blocks it. On the window thread, a new thread is started
            // instead.
            if (_parent.InvokeRequired)
            {
                Run(kfInitParams);
            }
            else
            {
                // Run logs the exception and clears the flags before rethrowing; nothing above
                // this thread can handle it.
                var thread = new Thread(p => { try { Run(p); } catch (Exception) { } })
                             {
                                 Priority = ThreadPriority.AboveNormal,
                                 Name = "RTU status"
                             };
                thread.Start(kfInitParams);
            }
        }


        /// <summary>
        /// Blocks its thread until the merge finishes, then returns once the dialog activity has
        /// been started, not when the dialog closes.
        /// </summary>
        private void Run(object parameter)
        {
            try
            {
                KFInitParams kfInitParams = parameter as KFInitParams;
                KfInitialiser kfInitialiser = KfInitialiser.InitKF(kfInitParams, _logger, true);

                var command = new SynchronousMergeRtuPolicyCommand(_getRtu, _getSystem, kfInitialiser, _parent,
                    _lifecycle, _logger);
                command.Execute(null);
                // Closed before the second InitKF below, so the dialog gets a fresh connection
                // built from the same parameters.
                kfInitialiser.Close();

                // The flags are cleared here because no activity will call back after a failed
                // merge. A failure while SingletonBusy is already false leaves the flags as they
                // are and does nothing further.
                if (!command.Succeeded && SingletonBusy)
                {
                    SingletonBusy = false;
                    IsBusy = false;
                    return;
                }

                if (command.Succeeded)
                {
                    kfInitialiser = KfInitialiser.InitKF(kfInitParams, _logger, true);
                    var activity = new ShowRtuStatusDialogActivity(_getRtu, _getSystem, kfInitialiser, _rtuType,
                        _portConfigDialogFactory, _contextService, _parent, _navigationController,
                        _selectByDiscoveryController, _rtuLoader, _logger);
                    // With this command as listener, the flags stay set until the activity calls
                    // IActivityListener.OnCompleted, which ShowRtuStatusDialog does in its finally
                    // block.
                    activity.Begin(this);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while showing RTU status.", ex);
                OnCompleted();
                throw;
            }
        }


        /// <summary>
        /// Resets both busy flags; called from the cancel path in Execute, the exception path in
        /// Run and the activity callback.
        /// </summary>
        private void OnCompleted()
        {
            SingletonBusy = false;
            IsBusy = false;
        }


        /// <summary>
        /// Step and activity progress reports are both ignored; the command reacts only to activity
        /// completion.
        /// </summary>
        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
        }


        void IActivityListener<Outcome>.OnProgress(IActivityProgress progress)
        {
        }


        /// <summary>
        /// Called by ShowRtuStatusDialogActivity when the dialog has finished or could not be
        /// posted, releasing the busy flags.
        /// </summary>
        void IActivityListener<Outcome>.OnCompleted(IActivity<Outcome> activity)
        {
            OnCompleted();
        }
    }
}
