using System.Collections.Generic;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;

namespace RtuAdmin.App.Framework.DataChannels
{
    public class NullDataChannel : IDataChannel
    {
        /// <summary>
        /// Pending states for the current Notify call; only touched under SyncRoot.
        /// </summary>
        private readonly Queue<ChannelState> _notifications = new Queue<ChannelState>();
        private IStateListener<ChannelState> _stateListener;

        public NullDataChannel(ILogger logger)
        {
            FileTransfer = new NullFileTransfersChannel(logger);
            SystemOperations = new NullSystemOperationTransactionsChannel(logger);
            SyncRoot = new object();
        }

        public object SyncRoot { get; private set; }

        public IFileTransferTransactions FileTransfer { get; private set; }

        public ISystemOperationTransactions SystemOperations { get; private set; }

        public void Close()
        {
            // A listener reading this sequence sees the channel pass through Closing and end back
            // in Started, not Stopped.
            Notify(ChannelState.Closing, ChannelState.Started);
        }

        public void Open()
        {
            Notify(ChannelState.Opening, ChannelState.OpenConnected);
        }

        public void Start(IStateListener<ChannelState> stateListener)
        {
            // Stored before notifying so Notify has a listener to call.
            _stateListener = stateListener;
            Notify(ChannelState.Started);
        }

        public void Stop()
        {
            Notify(ChannelState.Stopped);
        }

        /// <summary>
        /// Clears the queue before enqueuing, so states still pending from an earlier call are
        /// dropped. If a listener calls back into this channel on the same thread, the re-entrant
        /// Notify replaces the remaining queue and drains it; the outer loop then finds it empty
        /// and stops.
        /// </summary>
        private void Notify(params ChannelState[] states)
        {
            lock (SyncRoot)
            {
                _notifications.Clear();
                foreach (var state in states)
                {
                    _notifications.Enqueue(state);
                }
            }

            // Each pass delivers one state; the loop ends when SendNextNotification finds the
            // queue empty.
            while (SendNextNotification())
            {
            }
        }

        private bool SendNextNotification()
        {
            lock (SyncRoot)
            {
                if (_notifications.Count > 0)
                {
                    // The listener runs while SyncRoot is held; Monitor locks are re-entrant, so
                    // same-thread calls back into this channel do not deadlock.
                    _stateListener.OnStateChange(_notifications.Dequeue());
                    return true;
                }
            }
            return false;
        }
    }
}
