/*
 * Runs a data channel as a workflow activity. Begin subscribes to the state broadcaster and starts
 * the channel with this object as its listener, so every ChannelState change is then fired into
 * the workflow as an event. Cancel undoes this once: it reports Inconclusive to the workflow and
 * stops the channel. Both methods lock on the workflow's sync root, so they serialise with the
 * workflow's own calls.
 */
using System;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.Exceptions;

namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    public class DataChannelLifecycleController : IActivity<WorkflowResult>, IStateListener<ChannelState>
    {
        private readonly IDataChannel _dataChannel;
        private readonly IBroadcaster<IStateListener<ChannelState>> _stateBroadcaster;
        private readonly global::Zalnemex.Utilities.Logging.ILogger _logger;
        private readonly IWorkflow<WorkflowResult> _workflow;
        private bool _running;

        public DataChannelLifecycleController(IDataChannel dataChannel, IWorkflow<WorkflowResult> workflow,
            IBroadcaster<IStateListener<ChannelState>> stateBroadcaster, global::Zalnemex.Utilities.Logging.ILogger logger)
        {
            _dataChannel = dataChannel;
            _workflow = workflow;
            _stateBroadcaster = stateBroadcaster;
            _logger = logger;
            SyncRoot = workflow.SyncRoot;
        }

        public void Begin(IActivityListener<WorkflowResult> listener)
        {
            lock (SyncRoot)
            {
                _running = true;
                _stateBroadcaster.AddListeners(this);
                _dataChannel.Start(this);
            }
        }

        public void Cancel()
        {
            lock (SyncRoot)
            {
                // Because of this check, a second Cancel, or a Cancel before Begin, does nothing.
                if (_running)
                {
                    _running = false;
                    _stateBroadcaster.RemoveListeners(this);
                    // A failure while firing the event is logged rather than thrown, so the
                    // channel is still stopped below.
                    try
                    {
                        _workflow.FireEvent(WorkflowResult.Inconclusive);
                    }
                    catch (Exception e)
                    {
                        _logger.ErrorException("Exception firing cancelled event.", e);
                    }
                    _dataChannel.Stop();
                }
            }
        }

        public WorkflowResult End()
        {
            // End always throws; results reach the workflow only through the events fired above.
            throw new RtuAdminException();
        }

        public void OnEvent(object value)
        {
            // don't care
        }

        public object SyncRoot { get; private set; }

        void IStateListener<ChannelState>.OnStateChange(ChannelState value)
        {
            _workflow.FireEvent(value);
        }
    }
}
