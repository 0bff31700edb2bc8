/*
 * Runs a policy merge against an RTU and then opens the status dialog for one of its modules. When
 * called on the window's thread, Execute moves the work to a new above-normal priority thread;
 * otherwise it runs the work inline. Run opens a connection, runs the synchronous merge and closes
 * the connection. If the merge failed, it stops there. Otherwise it opens a fresh connection,
 * builds the dialog and acts on the dialog's state: it reports a wrong or missing card, retries
 * through the open-status callback with RTU 0, or shows the dialog. IsBusy is set at the start of
 * Run and cleared on both of its normal exits.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using JetBrains.Annotations;
using NDependencyInjection;
using NDependencyInjection.interfaces;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Commands;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;


namespace RtuAdmin.App
{
    public class ShowModuleStatusCommand : WinformCommandBase
    {
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly IChangedBroadcaster<ILifecycleScope> _lifecycleScope;
        private readonly ILogger _logger;
        private readonly Module _module;
        private readonly Action<int, int> _openStatus;
        private readonly IOwningWindow _parent;
        private readonly int _processorId;
        private readonly ToolboxProject _project;
        private readonly Rtu _rtu;
        private readonly int _rtuNumber;


        public ShowModuleStatusCommand([NotNull] int processorId, [NotNull] int rtuNumber, [NotNull] Rtu rtu, [NotNull] Module module, [NotNull] ToolboxProject project, 
            [NotNull] Func<ISystemDefinition> getSystem, [NotNull] IOwningWindow parent, [NotNull] IChangedBroadcaster<ILifecycleScope> lifecycleScope, 
            [NotNull] Action<int, int> openStatus, [NotNull] ILogger logger)
        {
            _project = project;
            _processorId = processorId;
            _rtuNumber = rtuNumber;
            _rtu = rtu;
            _module = module;
            _getSystem = getSystem;
            _parent = parent;
            _lifecycleScope = lifecycleScope;
            _openStatus = openStatus;
            _logger = logger;
        }


        public override void Execute(object parameter)
        {
            // InvokeRequired is false on the window's own thread, so Run is moved to a separate
            // thread in that case.
            if (!_parent.InvokeRequired)
            {
                var thread = new Thread(Run)
                {
                    Priority = ThreadPriority.AboveNormal,
                    Name = "Module status"
                };
                thread.Start();
            }
            else
            {
                Run();
            }
        }

        private void Run()
        {
            IsBusy = true;
            var slotCard = _module.SlotCard;
            var kfInitialiser = ConnectionSetupParams.InitKFProtocol(_project, _rtu, _processorId, _rtuNumber, _logger, true);

            var doMergeCommand = new SynchronousMergeRtuPolicyCommand(() => _rtu, _getSystem, kfInitialiser, _parent, _lifecycleScope, _logger);
            doMergeCommand.Execute(null);
            // The merge connection is closed before a separate connection is opened for the
            // dialog.
            kfInitialiser.Close();

            if (!doMergeCommand.Succeeded)
            {
                IsBusy = false;
                return;
            }

            kfInitialiser = ConnectionSetupParams.InitKFProtocol(_project, _rtu, _processorId, _rtuNumber, _logger, true);
			var dlg = new ModuleStatusDlg(_project, _rtu.RtuType, _module.Type, slotCard, kfInitialiser,
				_module.Id, _module);

            // If initialisation failed, the else branch only shows the dialog with a "Connection
            // Failed" title.
            if (kfInitialiser.KFInitialized)
			{
				switch (dlg.DialogStatus)
				{
					case ModuleStatusDialogState.ModuleCheckError:
						string wrongCard = "Empty Slot";
						var retrievedModuleInfo = dlg.ModuleInfo.Module;

                        // With no module info, cardId is -1, which keeps the "Empty Slot" wording.
                        var cardId = retrievedModuleInfo != null ? retrievedModuleInfo.cardID : -1;

						if (cardId > 0)
						{
							// Added RSP status radio module Card IDs to distinquish from Mux radio modules
							if (_module.RtuType == RtuTypes.RSP)
								cardId += 100;

							// Example: card ID 5 on an RSP is looked up as module type 105.
							wrongCard = _project.CompClass.GetName((RTUModuleType)cardId);
						}

						string msg;
						// A non-default RtuType gets the card wording. The default gets slot
						// wording with a one-based slot number, so slot index 2 shows as slot 3.
						if (_module.RtuType != default(RtuTypes))
						{
							msg = "There is no " + _module.Name + " card.";
						}
						else
						{
							msg = "There is no " + _module.Name + " module in slot " + (_module.GetSlotNumber() + 1) + ".";
						}

						// If GetName returns null, the message has no detected-card line.
						if (wrongCard != null)
						{
							msg += "\n" + wrongCard + " detected.";
						}

                        var parentView = ToolboxApplication.RootForm;
                        // The message box is posted to the root form's dispatcher so it appears on
                        // that form's thread, and BeginInvoke lets Run continue without waiting.
                        parentView.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(parentView as IWin32Window, msg, ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }));

						break;

					case ModuleStatusDialogState.ConnectionError:
						// A failed connection to a nonzero target is retried once by calling the
						// open-status callback with RTU 0. A failure that was already against RTU
						// 0 shows the dialog marked as failed.
						if (kfInitialiser.KFProt.Comm.TargetRtu != 0)
						{
							kfInitialiser.KFProt.Comm.TargetRtu = 0;
							kfInitialiser.UninitKF();
							_openStatus(_processorId, 0);
						}
						else
						{
							dlg.Text = dlg.Text + " - Connection Failed";
							dlg.ShowDialog();

						}
						break;

					default:
						// Set only while the normal dialog is shown and reset after the switch.
						ToolboxApplication.RootForm.CommunicatingToRTU = true;
						dlg.ShowDialog();
						break;
				}

				ToolboxApplication.RootForm.CommunicatingToRTU = false;
				kfInitialiser.UninitKF();
			}
			else
			{
				dlg.Text = dlg.Text + " - Connection Failed";
				dlg.ShowDialog();
			}

            IsBusy = false;
        }
    }
}
