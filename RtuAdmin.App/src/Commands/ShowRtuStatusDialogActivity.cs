/*
 * Shows the RTU status dialog as a workflow activity. Begin posts the dialog to the owning
 * window's dispatcher and returns at once, and the dialog then runs modally on the window thread.
 * The listener given to Begin is told of completion after the dialog or error message box closes,
 * when an exception escapes, or when posting to the dispatcher throws. End reports
 * Outcome.Complete and Cancel and OnEvent do nothing, so no result from the dialog reaches the
 * workflow.
 */
using System;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Context;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Views.Ports;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;


namespace RtuAdmin.App.Commands
{
    public class ShowRtuStatusDialogActivity : IxvoRio.NWorkflow.IActivity<IxvoRio.NWorkflow.Outcome>
    {
        private readonly ICurrentContextService _contextService;
        private readonly Func<ISystemDefinition> _getSystem;
        /// <summary>
        /// Connection handed on to RtuStatusDialog; this class does not close it.
        /// </summary>
        private readonly KfInitialiser _kfInitialiser;
        private readonly ILogger _logger;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parent;
        private readonly PortConfigDialogFactory _portConfigDialogFactory;
        private readonly IRtuLoader _rtuLoader;
        private readonly Func<Rtu> _getRtu;
        private readonly RtuTypes _rtuType;
        private readonly ISelectByDiscoveryController _selectByDiscoveryController;


        public ShowRtuStatusDialogActivity(Func<Rtu> getRtu, Func<ISystemDefinition> getSystem,
            KfInitialiser kfInitialiser, RtuTypes rtuType, PortConfigDialogFactory portConfigDialogFactory,
            ICurrentContextService contextService, IOwningWindow parent, INavigationController navigationController,
            ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, ILogger logger)
        {
            _getSystem = getSystem;
            _kfInitialiser = kfInitialiser;
            _rtuType = rtuType;
            _portConfigDialogFactory = portConfigDialogFactory;
            _contextService = contextService;
            _parent = parent;
            _navigationController = navigationController;
            _selectByDiscoveryController = selectByDiscoveryController;
            _rtuLoader = rtuLoader;
            _logger = logger;
            SyncRoot = new object();
            _getRtu = getRtu;
        }


        public object SyncRoot { get; private set; }


        public void Cancel()
        {
        }


        public void OnEvent(object value)
        {
        }


        public IxvoRio.NWorkflow.Outcome End()
        {
            return IxvoRio.NWorkflow.Outcome.Complete;
        }


        /// <summary>
        /// Callers must wait for the listener callback rather than for Begin to return, because the
        /// dialog has not been shown yet when it returns.
        /// </summary>
        public void Begin(IxvoRio.NWorkflow.IActivityListener<IxvoRio.NWorkflow.Outcome> listener)
        {
            ShowAsDialog(listener);
        }


        /// <summary>
        /// The cast throws if state is not an IActivityListener&lt;Outcome&gt;; Begin passes its
        /// listener here.
        /// </summary>
        private void ShowAsDialog(object state)
        {
            var listener = (IxvoRio.NWorkflow.IActivityListener<IxvoRio.NWorkflow.Outcome>) state;
            try
            {
                _parent.Dispatcher.BeginInvoke(new Action(() => ShowRtuStatusDialog(listener)));
            }
            catch (Exception)
            {
                // If the call cannot be posted, the listener is completed here so the caller's
                // busy flags do not stay set.
                listener.OnCompleted(this);
            }
        }


        private void ShowRtuStatusDialog(IxvoRio.NWorkflow.IActivityListener<IxvoRio.NWorkflow.Outcome> listener)
        {
            try
            {
                _logger.Info("Launching RTU status dialog");
                var dlg = new RtuStatusDialog(_kfInitialiser, _getRtu, _rtuType, _portConfigDialogFactory, _contextService,
                    _parent, _navigationController, _getSystem, _selectByDiscoveryController, _rtuLoader);
                // The dialog's constructor reports a connection failure through KFDlgStatus; in
                // that case a message box is shown and the dialog itself never is.
                if (dlg.KFDlgStatus == RTUStDlgState.KF_INIT_ERROR)
                {
                    string errMess = "Connection to RTU cannot be established.";
                    _logger.Info(errMess);
                    MessageBox.Show(_parent, errMess, ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                }
                else
                {
                    dlg.ShowDialog(_parent);
                    dlg.Dispose();
                }
                // Reached only when no exception was thrown; an exception leaves
                // CommunicatingToRTU as it was.
                ToolboxApplication.RootForm.CommunicatingToRTU = false;
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while showing RTU status.", ex);
                // The finally block below completes the listener before this exception leaves the
                // method on the window thread.
                throw;
            }
            finally
            {
                // Runs whether the dialog succeeded or threw, so ShowRtuStatusCommand gets its
                // OnCompleted call on both paths.
                listener.OnCompleted(this);
            }
        }
    }
}
