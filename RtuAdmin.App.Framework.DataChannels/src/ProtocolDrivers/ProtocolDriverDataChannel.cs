/*
 * Presents a protocol driver as an IDataChannel whose Open, Close and Start are handled by its
 * current state object. A ProtocolDriverChannelStateController coordinates the data link
 * controller, the three transaction channels and the lower data channel, and begins in
 * InitialState. File and system operations are exposed as the channel objects themselves.
 */
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers.States;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.StateControl;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers
{
    public class ProtocolDriverDataChannel : IDataChannel, IDataChannelStateControl
    {
        private readonly IDataLinkController _dataLinkController;
        private readonly ILogger _logger;
        private readonly IStateController<IDataChannelState, ChangePropagationDirection> _stateController;

        public ProtocolDriverDataChannel(IDataLinkController dataLinkController,
            IConnectionTransactionsChannel connectionTransactionsChannel, IFileTransactionsChannel fileTransactionsChannel,
            ISystemTransactionsChannel systemTransactionsChannel, IDataChannel lowerDataChannel, ILogger logger)
        {
            SyncRoot = new object();
            _dataLinkController = dataLinkController;
            _logger = logger;
            FileTransfer = fileTransactionsChannel;
            SystemOperations = systemTransactionsChannel;
            var stateController = new ProtocolDriverChannelStateController(dataLinkController,
                new ITransactionsChannel[] {connectionTransactionsChannel, fileTransactionsChannel, systemTransactionsChannel},
                lowerDataChannel, _logger);
            _stateController = stateController;
            // There is no previous state at construction, hence the null; the initial state
            // propagates downward.
            _stateController.ChangeStateTo(null, new InitialState(stateController, _logger), ChangePropagationDirection.Down);
        }

        public void Close()
        {
            _stateController.CurrentState.Close();
        }

        public void Open()
        {
            _stateController.CurrentState.Open();
        }

        public void Start(IStateListener<ChannelState> stateListener)
        {
            _stateController.CurrentState.Start(stateListener);
        }

        /// <summary>
        /// The state is stopped before the data link controller, whose Stop also stops the
        /// transactions controller.
        /// </summary>
        public void Stop()
        {
            _stateController.CurrentState.Stop();
            _dataLinkController.Stop();
        }

        public IFileTransferTransactions FileTransfer { get; private set; }
        public ISystemOperationTransactions SystemOperations { get; private set; }
        /// <summary>
        /// A private lock object for this channel, separate from the locks of the controllers.
        /// </summary>
        public object SyncRoot { get; private set; }
    }
}
