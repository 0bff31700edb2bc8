/*
 * Builds a step-based workflow around a data channel. At the beginning it starts a
 * DataChannelLifecycleController with the channel, the workflow and the state broadcaster, and the
 * steps then react to ChannelState events. The path runs Starting, the preconnect activity,
 * connecting through Open, the postconnect activity with the channel as context, and then a
 * composite step that runs the inner workflow T. Completion steps Close the channel and wait for
 * it to fall back to Started. Only after success is the channel also Stopped and awaited.
 */
namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    using System;
    using NDependencyInjection.interfaces;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.DataChannels.States;

    using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
    using IxvoRio.NWorkflow;


    // Base workflow used as the inner workflow to a data channel control workflow.
    //
    // Workflow:
    //  Preconnect -> CanConnect? -> Connect -> OnConnect
    //
    public class DataChannelWorkflow<T> : WorkflowRules<WorkflowResult>, IDataChannelWorkflowRules
        where T : IWorkflowRules<WorkflowResult>
    {
        /// <summary>
        /// Steps are found by name, so each constant and string used in TransitionTo must match its
        /// AddStep exactly. Renaming one side alone breaks the routing.
        /// </summary>
        private const string ConnectingToRTUStep = "Connecting to the RTU";
        private const string UnableToConnectStep = "Unable to connect to the RTU\nWill continue when connection found\nCheck if plugged in.";
        private readonly IDataChannel _dataChannel;

        private readonly ICompletionText _completionText;
        private readonly IPostconnectActivity _postconnectActivity;
        private readonly IPreconnectActivity _preconnectActivity;
        private readonly IBroadcaster<IStateListener<ChannelState>> _stateBroadcaster;
        private readonly ILogger _logger;


        public DataChannelWorkflow(IDataChannel dataChannel, IBroadcaster<IStateListener<ChannelState>> stateBroadcaster, ISystemDefinition system, IPreconnectActivity preconnectActivity,
                                   IPostconnectActivity postconnectActivity, ICompletionText completionText)
            : base("Data channel", system)
        {
            _dataChannel = dataChannel;
            _stateBroadcaster = stateBroadcaster;
            _preconnectActivity = preconnectActivity;
            _postconnectActivity = postconnectActivity;
            _completionText = completionText;
            // The logger comes from the system definition rather than the constructor, so the
            // definition must supply one.
            _logger = system.Get<ILogger>();
        }


        protected override void BuildWorkflow()
        {
            base.BuildWorkflow();

            // The step entered first is "Starting", which must match the AddStep name below.
            OnBegin.EnterStep("Starting")
                   .Then.Start(new DataChannelLifecycleController(_dataChannel, Workflow, _stateBroadcaster, _logger));

            using (var starting = AddStep<Outcome>("Starting"))
            {
                // Started moves on to the step named after the preconnect activity. Any other
                // result goes to the failed completion step.
                starting.OnEvent(ChannelState.Started).TransitionTo(_preconnectActivity.Name);
                starting.OnAnyUnhandledResult.TransitionTo(_completionText.Failed);
                starting.Duration.IsExpectedToBe(1);
            }

            using (var checkCanConnectStep = AddStep<Outcome>(_preconnectActivity.Name))
            {
                checkCanConnectStep.OnEntry.Start(_preconnectActivity);
                // WaitForever from preconnect means go on and connect. The other mapped results
                // end the workflow here: Terminate as Terminated, Redo as Failed, and both Failed
                // and Ok as Inconclusive.
                checkCanConnectStep.OnResult(Outcome.WaitForever).TransitionTo(ConnectingToRTUStep);
                checkCanConnectStep.OnResult(Outcome.Terminate).Exit(WorkflowResult.Terminated);
                checkCanConnectStep.OnResult(Outcome.Redo).Exit(WorkflowResult.Failed);
                checkCanConnectStep.OnResult(Outcome.Failed).Exit(WorkflowResult.Inconclusive);
                checkCanConnectStep.OnResult(Outcome.Ok).Exit(WorkflowResult.Inconclusive);
                checkCanConnectStep.ProgressAvailable = false;
            }

            using (var connectStep = AddStep<Outcome>(ConnectingToRTUStep))
            {
                // The channel is opened on entry, and the step then waits for the state the
                // channel reports.
                connectStep.OnEntry.Invoke(() => _dataChannel.Open());
                // The postconnect activity is given the channel before its step is entered.
                connectStep.OnEvent(ChannelState.OpenConnected).InvokeFunction(() => _postconnectActivity.SetContext(_dataChannel)).Then.TransitionTo(_postconnectActivity.Name);
                // OpenDisconnected is not a failure. It moves to a waiting step that still reacts
                // to a later OpenConnected.
                connectStep.OnEvent(ChannelState.OpenDisconnected).TransitionTo(UnableToConnectStep);
                connectStep.OnEvent(ChannelState.Closing).TransitionTo(_completionText.Failed);
                // Started here means the channel fell back from opening, and this is treated as
                // failure.
                connectStep.OnEvent(ChannelState.Started).TransitionTo(_completionText.Failed);
                connectStep.OnEvent(WorkflowResult.Terminated).Exit(WorkflowResult.Terminated);
                connectStep.ProgressAvailable = false;
            }

            using (var connectingIssueStep = AddStep<Outcome>(UnableToConnectStep))
            {
                connectingIssueStep.OnEvent(ChannelState.Started).TransitionTo(_completionText.Failed);
                // Closing while waiting goes to the plain Closing step, which exits Terminated
                // once Started arrives.
                connectingIssueStep.OnEvent(ChannelState.Closing).TransitionTo("Closing");
                connectingIssueStep.OnEvent(WorkflowResult.Terminated).Exit(WorkflowResult.Terminated);
                connectingIssueStep.OnEvent(ChannelState.OpenConnected).InvokeFunction(() => _postconnectActivity.SetContext(_dataChannel)).Then.TransitionTo(_postconnectActivity.Name);
                connectingIssueStep.ProgressAvailable = false;
            }

            using (var postconnectStep = AddStep<Outcome>(_postconnectActivity.Name))
            {
                postconnectStep.OnEntry.Start(_postconnectActivity);
                // WaitForever from postconnect means run the main workflow; Rejected (files not
                // prepared) closes the connection and fails as the main workflow's Rejected does;
                // other results exit as for preconnect.
                postconnectStep.OnResult(Outcome.WaitForever).TransitionTo("_Running");
                postconnectStep.OnResult(Outcome.Rejected).TransitionTo("Closing the connection");
                postconnectStep.OnResult(Outcome.Terminate).Exit(WorkflowResult.Terminated);
                postconnectStep.OnResult(Outcome.Redo).Exit(WorkflowResult.Failed);
                postconnectStep.OnResult(Outcome.Failed).Exit(WorkflowResult.Inconclusive);
                postconnectStep.OnResult(Outcome.Ok).Exit(WorkflowResult.Inconclusive);
                // A Terminated event also ends this step while the postconnect activity is still
                // running.
                postconnectStep.OnEvent(WorkflowResult.Terminated).Exit(WorkflowResult.Terminated);
                postconnectStep.ProgressAvailable = false;
            }

            // The composite step runs T as the main workflow. Its name must match the "_Running"
            // target used by postconnect.
            using (var mainStep = AddCompositeStep<T, WorkflowResult>("_Running"))
            {
                mainStep.OnResult(WorkflowResult.Succeeded).TransitionTo(_completionText.Succeeded);
                mainStep.OnResult(WorkflowResult.Inconclusive).TransitionTo(_completionText.Inconclusive);
                mainStep.OnResult(WorkflowResult.Terminated).Exit(WorkflowResult.Terminated);
                // Failed and any other unmapped result go to "Closing the connection", which
                // closes the channel and then ends Failed.
                mainStep.OnAnyUnhandledResult.TransitionTo("Closing the connection");
                // A Closing event mid-run abandons the inner workflow. The workflow then waits in
                // Closing and exits Terminated.
                mainStep.OnEvent(ChannelState.Closing).TransitionTo("Closing");
            }

            using (Progress.AlternativeFlows)
            {
                using (var succeededStep = AddStep<Outcome>(_completionText.Succeeded))
                {
                    // After success the channel is closed. Once it reports Started, the workflow
                    // goes on to stop it.
                    succeededStep.OnEntry.Invoke(() => _dataChannel.Close());
                    succeededStep.OnEvent(ChannelState.Started).TransitionTo("_Stopping_Succeeded");
                    succeededStep.ProgressAvailable = false;
                }

                using (var inconclusiveStep = AddStep<Outcome>(_completionText.Inconclusive))
                {
                    inconclusiveStep.OnEntry.Invoke(() => _dataChannel.Close());
                    // An inconclusive run exits Succeeded once the channel is back to Started, and
                    // the channel is not stopped.
                    inconclusiveStep.OnEvent(ChannelState.Started).Exit(WorkflowResult.Succeeded);
                    inconclusiveStep.ProgressAvailable = false;
                }

                using (var closingStep = AddStep<Outcome>("Closing the connection"))
                {
                    // The 2-second timer starts before Close is invoked, so the close itself
                    // counts against it. Both a Started event and the timeout lead to the failed
                    // completion step.
                    closingStep.OnEntry.StartTimer(TimeSpan.FromSeconds(2)).Then.Invoke(() => _dataChannel.Close());
                    closingStep.OnEvent(ChannelState.Started).TransitionTo(_completionText.Failed);
                    closingStep.OnTimeout.TransitionTo(_completionText.Failed);
                    closingStep.ProgressAvailable = false;
                }

                using (var failedStep = AddStep<Outcome>(_completionText.Failed))
                {
                    // Exits Failed as soon as it is entered. Several steps route here on
                    // unexpected events, results or timeouts.
                    failedStep.OnEntry.Exit(WorkflowResult.Failed);
                }

                using (var closingStep = AddStep<Outcome>("Closing"))
                {
                    closingStep.OnEvent(ChannelState.Started).Exit(WorkflowResult.Terminated);
                    closingStep.ProgressAvailable = false;
                }
            }

            using (var stoppingStep = AddStep<Outcome>("_Stopping_Succeeded"))
            {
                // Stop must produce Stopped within 15 seconds for a Succeeded exit. A timeout goes
                // to the failed completion step instead.
                stoppingStep.OnEntry.StartTimer(TimeSpan.FromSeconds(15)).Then.Invoke(() => _dataChannel.Stop());
                stoppingStep.OnEvent(ChannelState.Stopped).Exit(WorkflowResult.Succeeded);
                stoppingStep.OnTimeout.TransitionTo(_completionText.Failed);
                stoppingStep.ProgressAvailable = false;
                stoppingStep.Duration.IsExpectedToBe(1);
            }
        }
    }
}
