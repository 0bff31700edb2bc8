/*
 * Tracks whether the link to the device is up by watching every transaction outcome, and polls the
 * device whenever the link goes quiet. Start stores the state listener, moves to Started and
 * issues a Connect. Each completed transaction then sets OpenConnected on success or
 * OpenDisconnected on failure, and re-arms a one-shot idle timer. When that timer fires, it sends
 * TestConnection or Connect, unless the transactions controller is still busy. Close sends a
 * Disconnect through the nested closing strategy, but only while connected. State changes happen
 * under SyncRoot, while flushing and listener notification happen after the lock is released.
 */
using System;
using System.Timers;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.App.Framework.Workflows;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;
using Timer = System.Timers.Timer;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers
{
    public class MasterSlavePollingDataLinkController : IDataLinkController, ISynchronisable, ITransactionOutcomeListener
    {
        /// <summary>
        /// Idle poll interval while the last outcome was a success; the 10 second period below is
        /// used in every other state.
        /// </summary>
        private readonly TimeSpan _connectedIdlePeriod = TimeSpan.FromSeconds(5);
        private readonly IConnectionTransactions _connectionTransactions;
        private readonly TimeSpan _disconnectedIdlePeriod = TimeSpan.FromSeconds(10);
        /// <summary>
        /// SynchronizingObject makes Elapsed run on the "DataLink" dispatcher thread rather than on
        /// a thread-pool thread.
        /// </summary>
        private readonly Timer _idleTimer;
        private readonly ILogger _logger;

        private readonly ITransactionsController _transactionsController;
        private IStateListener<ConnectionState> _stateListener;
        /// <summary>
        /// Stays Unknown until Start; outcomes arriving before then are ignored because IsRunning
        /// is false.
        /// </summary>
        private ConnectionState _state = ConnectionState.Unknown;
        private readonly SingleThreadDispatcher _idleTimerDispatcher;

        public MasterSlavePollingDataLinkController(IConnectionTransactions connectionTransactions,
            ITransactionsController transactionsController, ILogger logger)
        {
            _connectionTransactions = connectionTransactions;
            _logger = logger.GetChild("MasterSlavePollingDataLinkController");
            _transactionsController = transactionsController;

            SyncRoot = new object();

            _idleTimerDispatcher = new SingleThreadDispatcher(_logger, "DataLink");
            _idleTimer = new Timer {SynchronizingObject = _idleTimerDispatcher};
            _idleTimer.Elapsed += OnIdleTimeout;
        }

        /// <summary>
        /// True only once an outcome has set one of the two open states; it decides whether the
        /// idle timer is re-armed after an outcome.
        /// </summary>
        private bool IsOpen
        {
            get { return _state == ConnectionState.OpenConnected || _state == ConnectionState.OpenDisconnected; }
        }

        /// <summary>
        /// Outcomes are ignored in Unknown, Closing and Stopped, so the Disconnect's own outcome
        /// cannot move a closing link back to an open state.
        /// </summary>
        private bool IsRunning
        {
            get
            {
                return _state != ConnectionState.Unknown && _state != ConnectionState.Closing && _state != ConnectionState.Stopped;
            }
        }

        /// <summary>
        /// Receives every transaction outcome, including those of polls this class sends itself.
        /// The timer is stopped first so that an idle poll cannot fire while the state is being
        /// updated.
        /// </summary>
        void ITransactionOutcomeListener.OnCompleted(Outcome outcome, ITransaction transaction)
        {
            bool notify = false;

            lock (SyncRoot)
            {
                _idleTimer.Stop();
                if (IsRunning)
                {
                    // For example, a Connect that succeeds from Started gives OpenConnected and
                    // notifies; a later success leaves the state unchanged and notifies nobody.
                    ConnectionState newState = outcome == Outcome.Success ? ConnectionState.OpenConnected : ConnectionState.OpenDisconnected;

                    if (newState != _state)
                    {
                        _logger.Debug("Data link state changed to {0} following transaction {1} with outcome {2}.", newState, transaction.Name, outcome);
                        _state = newState;
                        notify = true;
                    }
                }
            }

            // Notification runs outside the lock, so the listener and Flush can call back into
            // this object without holding SyncRoot.
            if (notify)
            {
                // On a drop to OpenDisconnected, pending transactions are failed before the
                // listener hears of the change.
                if (_state == ConnectionState.OpenDisconnected)
                {
                    _logger.Info("Disconnected");
                    _transactionsController.Flush();
                }
                _stateListener.OnStateChange(_state);
            }

            // Re-arming after every outcome lets the interval follow the new state: 5 s when
            // connected, 10 s when disconnected.
            if (IsOpen)
            {
                StartIdleTimer();
            }
        }

        public void Start(IStateListener<ConnectionState> stateListener)
        {
            _logger.Debug("Start.");
            lock (SyncRoot)
            {
                _stateListener = stateListener;
                _state = ConnectionState.Started;
            }


            // Called outside the lock; because the state is Started, this issues a Connect, whose
            // outcome then sets the first open state.
            TestConnection();
        }

        public void Stop()
        {
            _logger.Debug("Stop.");
            lock (SyncRoot)
            {
                // A null listener is passed because nothing waits for the close. The state is then
                // forced to Stopped, so a later OnClosed from the closing strategy keeps it
                // Stopped.
                Close(new NullCompletedListenerSimple());
                _state = ConnectionState.Stopped;
                _idleTimer.Stop();
                _idleTimerDispatcher.Close();
                _transactionsController.Stop();
            }
        }

        public object SyncRoot { get; private set; }

        /// <summary>
        /// Returns to Started (unless stopped) so that later outcomes can open the link again; the
        /// timer is stopped so no poll follows the close.
        /// </summary>
        private void OnClosed()
        {
            if (_state != ConnectionState.Stopped)
            {
                _state = ConnectionState.Started;
            }
            _idleTimer.Stop();
        }

        public void Close(ICompletedListener listener)
        {
            _logger.Debug("Close.");
            // In any state but OpenConnected there is no link to tear down, so the listener
            // completes synchronously.
            if (_state != ConnectionState.OpenConnected)
            {
                OnClosed();
                listener.OnCompleted();
                return;
            }

            _state = ConnectionState.Closing;
            // Queued transactions are failed before the Disconnect is enqueued, so none of them
            // runs on a link that is closing.
            _transactionsController.Flush();
            _logger.Debug("Use Closing strategy.");
            var dataLinkClosingStrategy = new DataLinkClosingStrategy(this, _connectionTransactions, listener);
            dataLinkClosingStrategy.Start();
        }

        /// <summary>
        /// Runs on the dispatcher thread. While a transaction is active the poll is postponed by
        /// one more idle period, so polls never interleave with real traffic.
        /// </summary>
        private void OnIdleTimeout(object sender, ElapsedEventArgs e)
        {
            if (_transactionsController.IsBusy)
            {
                _logger.Trace("Busy. Idle timer restarted.");
                StartIdleTimer();
                return;
            }

            TestConnection();
        }

        private void StartIdleTimer()
        {
            lock (SyncRoot)
            {
                _idleTimer.Stop();
                // AutoReset false makes each arming one-shot, so a new poll is only scheduled
                // after an outcome or a busy retry.
                _idleTimer.AutoReset = false;
                _idleTimer.Interval =
                    (_state == ConnectionState.OpenConnected ? _connectedIdlePeriod : _disconnectedIdlePeriod)
                        .TotalMilliseconds;
                _idleTimer.Start();
            }
        }

        /// <summary>
        /// OpenConnected sends a keep-alive test; Closing sends nothing; every other state tries to
        /// connect. Results go to a null listener, because the outcome is handled through
        /// OnCompleted instead.
        /// </summary>
        private void TestConnection()
        {
            if (_state == ConnectionState.OpenConnected)
            {
                _connectionTransactions.TestConnection(new NullTransactionListener<VoidType>());
            }
            else
            {
                if (_state != ConnectionState.Closing)
                {
                    _connectionTransactions.Connect(new NullTransactionListener<VoidType>());
                }
            }
        }

        /// <summary>
        /// Sends a Disconnect with itself as the listener. When that completes, it returns the
        /// controller to a closed state before telling the caller's listener. Progress reports are
        /// ignored.
        /// </summary>
        private class DataLinkClosingStrategy : ITransactionListener<VoidType>
        {
            private readonly IConnectionTransactions _connectionTransactions;
            private readonly ICompletedListener _listener;
            private readonly MasterSlavePollingDataLinkController _dataLinkController;

            public DataLinkClosingStrategy(MasterSlavePollingDataLinkController dataLinkController,
                IConnectionTransactions connectionTransactions, ICompletedListener listener)
            {
                _dataLinkController = dataLinkController;
                _connectionTransactions = connectionTransactions;
                _listener = listener;
            }

            public void Start()
            {
                _connectionTransactions.Disconnect(this);
            }

            public void OnCompleted(TransactionResult<VoidType> value)
            {
                _dataLinkController.OnClosed();
                _listener.OnCompleted();
            }

            public void OnProgressUpdate(TransactionProgress value)
            {
            }
        }
    }
}
