/*
 * Decorates an inner data channel with a state machine and exposes the file-transfer and
 * system-operation transaction channels. The constructor builds a DataChannelStateController over
 * the inner channel and both transaction channels, then enters InitialState. Open, Close, Start
 * and Stop each log and delegate to whatever state is current, so what they do depends on that
 * state. SyncRoot is taken from the controller, so callers share the state machine's lock.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.StateControl;

namespace RtuAdmin.App.Framework.DataChannels
{
    public class DataChannel : IDataChannel, IDataChannelStateControl
    {
        private readonly ILogger _logger;
        private readonly IStateController<IDataChannelState, ChangePropagationDirection> _stateController;

        public DataChannel(IDataChannel innerDataChannel, IFileTransactionsChannel fileTransfers, ISystemTransactionsChannel systemOperationTransactions, ILogger logger)
        {
            _logger = logger.GetChild("DataChannel");
            FileTransfer = fileTransfers;
            SystemOperations = systemOperationTransactions;
            // Both transaction channels go to the controller alongside the inner channel, so the
            // states it creates can act on them.
            var stateController = new DataChannelStateController(innerDataChannel, _logger, new ITransactionsChannel[] { fileTransfers, systemOperationTransactions });
            SyncRoot = stateController.SyncRoot;
            _stateController = stateController;
            // There is no previous state yet, so null is passed; Down is the direction used when a
            // change starts from this layer.
            _stateController.ChangeStateTo(null, new InitialState(stateController, _logger), ChangePropagationDirection.Down);
        }

        public void Close()
        {
            _logger.Debug("Closing");
            // States derived from StateBase throw
            // RtuAdminDataChannelInvalidStateTransitionException for operations they do not
            // override.
            _stateController.CurrentState.Close();
        }

        public IFileTransferTransactions FileTransfer { get; private set; }

        public void Open()
        {
            _logger.Debug("Opening");
            _stateController.CurrentState.Open();
        }

        public void Start(IStateListener<ChannelState> stateListener)
        {
            _logger.Debug("Starting");
            _stateController.CurrentState.Start(stateListener);
        }

        public void Stop()
        {
            _logger.Debug("Stopping");
            _stateController.CurrentState.Stop();
        }

        public object SyncRoot { get; private set; }
        public ISystemOperationTransactions SystemOperations { get; private set; }
    }
}
