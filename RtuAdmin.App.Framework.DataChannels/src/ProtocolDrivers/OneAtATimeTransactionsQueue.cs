/*
 * Runs transactions strictly one at a time, in arrival order, and keeps the device's minimum gap
 * between them. Enqueue adds under SyncRoot, then tries to start the next transaction. When an
 * outcome arrives for the active transaction, the active slot is cleared and the next one is
 * started. A NullTransaction placeholder, compared by Id, marks the queue as idle. If the previous
 * completion was more recent than MinimumDelayBetweenTransactions, the start is deferred to a
 * one-shot timer on its own dispatcher thread. Flush fails every queued transaction and the active
 * one with "Channel being closed."
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Transactions;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers
{
    public class OneAtATimeTransactionsQueue : ITransactionsController, ITransactionOutcomeListener, ISynchronisable
    {
        /// <summary>
        /// Starting warning threshold; it is also the value restored once the queue drains to two
        /// or fewer.
        /// </summary>
        private const int MaxExpectedItemsInQueue = 4;
        private readonly ModelLayer.IDeviceTimingInfo _deviceTiming;

        private readonly Timer _delayedTransactionStartTimer;
        private readonly ILogger _logger;
        /// <summary>
        /// Not running until the first completion, so the very first transaction starts with no
        /// delay.
        /// </summary>
        private readonly Stopwatch _timeSinceLastTransactionCompleted = new Stopwatch();
        private readonly Queue<ITransaction> _transactionsQueue = new Queue<ITransaction>();
        private readonly NullTransaction _nullTransaction;
        private readonly SingleThreadDispatcher _startTimerDispatcher;
        private ITransaction _activeTransaction;
        /// <summary>
        /// Doubles each time it is exceeded. With 5 items it warns and moves to 8; at 9 it warns
        /// and moves to 16; a queue of 2 resets it to 4.
        /// </summary>
        private int _itemsInQueueWarningThreshold;

        public OneAtATimeTransactionsQueue(ModelLayer.IDeviceTimingInfo deviceTiming, ILogger logger)
        {
            _deviceTiming = deviceTiming;
            _nullTransaction = new NullTransaction();
            _activeTransaction = _nullTransaction;
            _logger = logger.GetChild("Queue");
            _itemsInQueueWarningThreshold = MaxExpectedItemsInQueue;
            SyncRoot = new object();

            _startTimerDispatcher = new SingleThreadDispatcher(_logger, "TransactionsQueue");

            _delayedTransactionStartTimer = new Timer {AutoReset = false, SynchronizingObject = _startTimerDispatcher};
            _delayedTransactionStartTimer.Elapsed += OnDelayedTransactionStartTimerElapsed;
        }

        public bool IsBusy
        {
            // Busy means the active slot holds a real transaction and not the placeholder.
            get { return _activeTransaction.Id != _nullTransaction.Id; }
        }

        /// <summary>
        /// Every outcome restarts the gap stopwatch, but the queue only advances when the completed
        /// transaction is the active one, checked by reference.
        /// </summary>
        void ITransactionOutcomeListener.OnCompleted(Outcome outcome, ITransaction transaction)
        {
            _logger.Trace("Completed '{0}' transaction, ID {1}. {2} transactions in queue.", transaction.Name, transaction.Id,
                _transactionsQueue.Count);

            _timeSinceLastTransactionCompleted.Reset();
            _timeSinceLastTransactionCompleted.Start();

            if (ReferenceEquals(transaction, _activeTransaction))
            {
                _activeTransaction = _nullTransaction;
                CheckForNextTransaction();
            }
        }

        public object SyncRoot { get; private set; }

        public void Enqueue(ITransaction transaction)
        {
            lock (SyncRoot)
            {
                _transactionsQueue.Enqueue(transaction);
            }

            CheckForNextTransaction();
            WarnIfQueueGettingBig();
        }

        /// <summary>
        /// The timer is stopped first so that a deferred start cannot fire during or after the
        /// flush; the dispatcher is closed last.
        /// </summary>
        public void Stop()
        {
            _delayedTransactionStartTimer.Stop();
            Flush();
            _startTimerDispatcher.Close();
        }

        public void Flush()
        {
            // Items are copied out under the lock, but stopped and completed outside it, so their
            // completion handlers can re-enter the queue.
            var transactions = new List<ITransaction>();
            ITransaction activeTransaction;

            lock (SyncRoot)
            {
                _logger.Debug("Flushing. {0} transactions in the queue.", _transactionsQueue.Count);
                while (_transactionsQueue.Count > 0)
                {
                    transactions.Add(_transactionsQueue.Dequeue());
                }
                activeTransaction = _activeTransaction;
            }

            // When the queue is idle this is the placeholder, which is stopped and completed the
            // same way as a real transaction.
            activeTransaction.Stop();

            foreach (var transaction in transactions)
            {
                transaction.OnCompleted(Outcome.Failure, "Channel being closed.");
            }

            activeTransaction.OnCompleted(Outcome.Failure, "Channel being closed.");
            _activeTransaction = _nullTransaction;
        }

        private void CheckForNextTransaction()
        {
            // The placeholder means "nothing to start"; only a real dequeued transaction is
            // started, and that happens outside the lock.
            var nextTransaction = (ITransaction) _nullTransaction;

            lock (SyncRoot)
            {
                if (IsBusy)
                {
                    _logger.Info("Busy. Transaction queued. {0} transactions in the queue.", _transactionsQueue.Count);
                }

                // Claiming the active slot and dequeuing in one locked step lets only one caller
                // start the next transaction.
                if (!IsBusy && _transactionsQueue.Count > 0)
                {
                    _activeTransaction = _transactionsQueue.Dequeue();
                    nextTransaction = _activeTransaction;
                }
            }

            if (nextTransaction.Id != _nullTransaction.Id)
            {
                StartNextTransaction(nextTransaction);
            }
        }

        /// <summary>
        /// Starts whatever transaction is active when the delay ends, on the queue's dispatcher
        /// thread.
        /// </summary>
        private void OnDelayedTransactionStartTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _activeTransaction.Start();
        }

        private void StartNextTransaction(ITransaction transaction)
        {
            try
            {
                _logger.Trace("Starting transaction: {0} ({1})", transaction.Name, transaction.Id);

                // The stopwatch is stopped once checked, so the gap only applies again after the
                // next completion restarts it.
                if (_timeSinceLastTransactionCompleted.IsRunning)
                {
                    _timeSinceLastTransactionCompleted.Stop();

                    TimeSpan delayBeforeStartOfNextTransaction = _deviceTiming.MinimumDelayBetweenTransactions;
                    if (_timeSinceLastTransactionCompleted.Elapsed < delayBeforeStartOfNextTransaction)
                    {
                        // Example: a 200 ms minimum with the last completion 50 ms ago gives a 150
                        // ms timer before the start.
                        TimeSpan delayBeforeStart = delayBeforeStartOfNextTransaction -
                                                    _timeSinceLastTransactionCompleted.Elapsed;
                        _delayedTransactionStartTimer.Interval = delayBeforeStart.TotalMilliseconds;
                        _delayedTransactionStartTimer.Start();
                        return;
                    }
                }

                transaction.Start();
            }
            catch (Exception exception)
            {
                string message = string.Format("Exception when starting transaction '{0}'.", transaction);
                _logger.ErrorException(message, exception);
                // A transaction that throws on start is completed as ErrorFailure, and that
                // outcome frees the active slot for the next one.
                transaction.OnCompleted(Outcome.ErrorFailure, message);
            }
        }

        private void WarnIfQueueGettingBig()
        {
            int queueSize;
            lock (SyncRoot)
            {
                queueSize = _transactionsQueue.Count;
                if (queueSize > _itemsInQueueWarningThreshold)
                {
                    _logger.Warn("{0} transactions in queue.", queueSize);
                    _itemsInQueueWarningThreshold *= 2;
                }

                if (queueSize <= 2)
                {
                    _itemsInQueueWarningThreshold = MaxExpectedItemsInQueue;
                }
            }
        }
    }
}
