/*
 * Runs a blocking Execute on its own STA background thread and reports the outcome to the
 * transaction's listener. Start launches the thread. Stop swaps in a null listener, raises a stop
 * flag and waits up to 10 seconds before falling back to Thread.Abort. The background thread turns
 * exceptions into a Failure outcome and reports nothing when aborted or stopped. Otherwise it
 * completes through the base class, which notifies the listener.
 */
using System.Diagnostics;
using System.Threading;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.StateControl.Exceptions;

namespace RtuAdmin.App.Framework.Transactions
{
    public abstract class BlockingOperationTransaction<TResult> : TransactionReturningValueBase<TResult>
    {
        private bool _stopFlag;
        private Thread _thread;
        private bool _threadRunning;

        protected BlockingOperationTransaction(ITransactionListener<TResult> listener, string transactionName, ILogger logger) 
            : base(listener, transactionName, logger)
        {
            // A Thread object can be started only once, so each transaction instance runs Execute
            // at most once.
            _thread = new Thread(BackgroundThread) {Name = "BlockingOperation"};
            _thread.SetApartmentState(ApartmentState.STA);
        }


        public override void Start()
        {
            Logger.Trace("Starting transaction");
            if (_threadRunning)
            {
                throw new RtuAdminInvalidStateException("Starting a transaction that is already started");
            }
            _threadRunning = true;
            _thread.Start();
        }

        public override void Stop()
        {
            base.Stop();
            // base.Stop runs first, so even if the thread finishes while this method waits, its
            // completion reaches only the null listener.
            if (_threadRunning && _thread != null && _thread.IsAlive)
            {
                Logger.Info("Stopping transaction");
                _stopFlag = true;
                var timeout = System.TimeSpan.FromSeconds(10.0);
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                // Polls every millisecond until the background thread clears _threadRunning or 10
                // seconds pass.
                while (_threadRunning && (stopWatch.Elapsed < timeout))
                {
                    Thread.Sleep(1);
                }
                if (_threadRunning)
                {
                    // Falls back to aborting the thread without waiting; the 3 seconds only go
                    // along as the abort's state object. This is the case caught as
                    // ThreadAbortException below.
                    _thread.Abort(System.TimeSpan.FromSeconds(3.0));
                }
                stopWatch.Stop();
                _thread = null;
            }
        }

        private void BackgroundThread(object state)
        {
            BlockingMethodOutcome<TResult> outcomeValue;
            try
            {
                Logger.Trace("Starting");
                outcomeValue = Execute();
            }
            catch (ThreadAbortException)
            {
                Logger.Warn("Aborted");
                _threadRunning = false;
                // ResetAbort cancels the automatic rethrow, so the thread ends quietly and no
                // completion is reported.
                Thread.ResetAbort();
                return;
            }
            catch (System.Exception exception)
            {
                Logger.ErrorException("Exception during transaction.", exception);
                outcomeValue = new BlockingMethodOutcome<TResult>()
                {
                    Outcome = Outcome.Failure,
                    Message = exception.Message
                };
            }

            Logger.Trace("Operation completed: {0}", outcomeValue);
            // Cleared before OnCompleted, because OnCompleted calls Stop on this same thread;
            // while _threadRunning is true, Stop would wait on the very thread calling it.
            _threadRunning = false;
            // After Stop the listener has already been replaced, so the result is dropped here.
            if (_stopFlag)
            {
                return;
            }
            OnCompleted(outcomeValue.Outcome, outcomeValue.Message, outcomeValue.ReturnValue);
        }

        protected abstract BlockingMethodOutcome<TResult> Execute();

        public class BlockingMethodOutcome<T>
        {
            public Outcome Outcome;
            public string Message = string.Empty;
            public T ReturnValue;

            public override string ToString()
            {
                return string.Format("{0}, '{1}', {2}", Outcome, Message, ReturnValue);
            }

            /// <summary>
            /// Lets Execute return a bare Outcome. For example, Outcome.Failure becomes that
            /// outcome with the message "Completed" and a default ReturnValue.
            /// </summary>
            public static implicit operator BlockingMethodOutcome<T>(Outcome rhs)
            {
                return new BlockingMethodOutcome<T>()
                {
                    Message = "Completed",
                    Outcome = rhs,
                    ReturnValue = default(T)
                };
            }
        }

        protected class VoidBlockingMethodOutcome : BlockingMethodOutcome<VoidType> 
        {
            public VoidBlockingMethodOutcome()
            {
                // Fills ReturnValue for transactions that produce no result.
                ReturnValue = VoidType.NoValue;
            }
        }
    }
}
