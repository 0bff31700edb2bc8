/*
 * Post-connect step that asks the RTU to improve its security by running an
 * ImproveRtuSecurityActivity on the channel passed to SetContext. SetContext must come before
 * Begin, because Begin builds the inner activity from the stored channel and listens to it itself.
 * When the inner activity completes, its outcome is kept, Canceled is turned into Success, and the
 * outer listener is notified. Progress from the inner activity is forwarded unchanged.
 */
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Transactions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    public class PostConnectImproveRtuSecurityActivity : IPostconnectActivity, IActivityListener<Outcome>
    {
        private IDataChannel _dataChannelPassedToSetContext;
        private IActivityListener<Outcome> _listenerPassedToBegin;
        private Outcome _outcome;

        // ReSharper disable once MemberCanBePrivate.Global
        public ILogger Logger { get; private set; }

        public PostConnectImproveRtuSecurityActivity(ILogger logger)
        {
            Logger = new DebugOnlyLogger(logger.GetChild("PostConn.ImproveRtuSecurity"));
            SyncRoot = new object();
        }

        /// <summary>
        /// Virtual factory, so a subclass can substitute the inner activity, for example with one
        /// that does not use a channel.
        /// </summary>
        public virtual ITransactionActivity<Outcome> NewImproveRtuSecurityActivity(IDataChannel dataChannel)
        {
            return new ImproveRtuSecurityActivity(dataChannel);
        }

        public void Cancel()
        {
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }

        public Outcome End()
        {
            return _outcome;
        }

        public void Begin(IActivityListener<Outcome> listener)
        {
            Logger.Trace("Begin");
            _listenerPassedToBegin = listener;
            var activity = NewImproveRtuSecurityActivity(_dataChannelPassedToSetContext);
            activity.Begin(this);
        }

        public Outcome SetContext(IDataChannel dataChannel)
        {
            _dataChannelPassedToSetContext = dataChannel;
            return Outcome.Success;
        }

        public string Name => "PostConnImproveRtuSecurity";

        void IActivityListener<Outcome>.OnCompleted(IActivity<Outcome> activity)
        {
            _outcome = activity.End();
            // A canceled inner activity is reported as Success, while Failed and other outcomes
            // pass through unchanged.
            if (_outcome == Outcome.Canceled)
            {
                _outcome = Outcome.Success;
            }
            _listenerPassedToBegin.OnCompleted(this);
        }

        void IActivityListener<Outcome>.OnProgress(IActivityProgress progress)
        {
            _listenerPassedToBegin.OnProgress(progress);
        }

        void IStepProgressListener.OnProgress(string stepName, IProgress progress)
        {
            _listenerPassedToBegin.OnProgress(stepName, progress);
        }
    }
}
