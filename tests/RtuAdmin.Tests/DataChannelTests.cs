using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using NDependencyInjection;
using NDependencyInjection.interfaces;
using Renci.SshNet;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.DataLink;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.Framework.Protocols.SSH;
using RtuAdmin.Framework.Protocols.SSH.Transactions;
using Xunit;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The connect-and-run workflow and the driver layers under it, over a transport the test
    /// stands in for: a stand-in RTU answers the driver's connection and file transactions.
    /// </summary>
    public class DataChannelTests
    {
        private const string ConfigurationPath = "/usr/kingfisher/data/data.2.1";
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("DataChannelTests");

        [Fact]
        public void WorkflowConnectsRunsTheDependentWorkflowAndDisconnects()
        {
            var rtu = new StandInRtu();
            rtu.Files[ConfigurationPath] = new byte[] {1, 2, 3};
            var dependent = new ReadFileWorkflowBuilder(ConfigurationPath, _logger);

            var system = new SystemDefinition();
            system.HasInstance(_logger).Provides<ILogger>();
            system.Broadcasts<IStateListener<ChannelState>>();
            system.HasInstance(new CompletionText()).Provides<ICompletionText>();
            system.HasSubsystem(new DataChannelWorkflowBuilder<RunActivityWorkflowRules>(_logger, new StandInDriverFactory(rtu, _logger),
                    dependent, new NullPreconnectActivity(), new NullPostconnectActivity()))
                .Provides<IWorkflowRules<WorkflowResult>>();
            var workflow = system.Get<IWorkflowRules<WorkflowResult>>().CreateWorkflow("Test");

            var listener = new CompletionListener();
            workflow.Begin(listener);

            Assert.True(listener.Completed.WaitOne(Patience), "The workflow did not finish.");
            Assert.Equal(WorkflowResult.Succeeded, workflow.End());
            Assert.Equal(new byte[] {1, 2, 3}, dependent.Activity.Value.ReadAllBytes());
            Assert.Equal(new[] {"Connect", "Read " + ConfigurationPath, "Disconnect"},
                rtu.Calls.Where(call => call != "Test").ToArray());
        }

        [Fact]
        public void FailedConnectLeavesTheChannelOpenButDisconnected()
        {
            var rtu = new StandInRtu {Reachable = false};
            var driver = new StandInDriverFactory(rtu, _logger).Create();
            var states = new ChannelStateRecorder();

            driver.DataChannel.Start(states);
            driver.DataChannel.Open();

            Assert.True(states.Seen(ChannelState.OpenDisconnected), "The failed connect was not reported.");
            Assert.DoesNotContain(ChannelState.OpenConnected, states.States);
            Assert.Equal("Connect", rtu.Calls.First());
            driver.DataChannel.Stop();
        }

        [Fact]
        public void LostConnectionDuringSshReadFailsUnlessToleranceIsTolerant()
        {
            // The session's link is down, as after the RTU drops it mid-job.
            var session = new SshNetSessionWrapper(new SshSession(new ConnectionInfo("127.0.0.1", "root",
                new PasswordAuthenticationMethod("root", "password"))));

            var unexpected = ReadOverSsh(session, ConnectionLostTolerance.Unexpected);
            var forbidden = ReadOverSsh(session, ConnectionLostTolerance.Forbidden);
            var tolerant = ReadOverSsh(session, ConnectionLostTolerance.Tolerant);

            Assert.Equal(Outcome.Failure, unexpected.Outcome);
            Assert.Equal(Outcome.Failure, forbidden.Outcome);
            Assert.Equal(Outcome.Success, tolerant.Outcome);
            Assert.Equal(0, tolerant.Value.Length);
        }

        private TransactionResult<IFile> ReadOverSsh(ISshNetSessionWrapper session, ConnectionLostTolerance tolerance)
        {
            var listener = new TransactionResultListener<IFile>();
            new SshNetReadFileTransaction(session, ConfigurationPath, listener, new Cp30DeviceInfo(), tolerance, _logger,
                NLog.LogLevel.Debug).Start();
            Assert.True(listener.Completed.WaitOne(Patience), "The read did not finish.");
            return listener.Result;
        }

        /// <summary>
        /// The RTU at the far end of the link: it answers connects while reachable and serves its
        /// files, and keeps the order of the requests it got.
        /// </summary>
        public class StandInRtu
        {
            private readonly List<string> _calls = new List<string>();

            public StandInRtu()
            {
                Reachable = true;
                Files = new Dictionary<string, byte[]>();
            }

            public bool Reachable { get; set; }
            public Dictionary<string, byte[]> Files { get; private set; }

            public IList<string> Calls
            {
                get
                {
                    lock (_calls)
                    {
                        return _calls.ToList();
                    }
                }
            }

            public void Record(string call)
            {
                lock (_calls)
                {
                    _calls.Add(call);
                }
            }
        }

        /// <summary>
        /// Builds drivers the way the KF and SSH factories do, with the stand-in transactions as the
        /// protocol.
        /// </summary>
        public class StandInDriverFactory : IProtocolDriverChannelFactory
        {
            private readonly ILogger _logger;
            private readonly StandInRtu _rtu;

            public StandInDriverFactory(StandInRtu rtu, ILogger logger)
            {
                _rtu = rtu;
                _logger = logger;
            }

            public string Name => "StandIn";

            public IProtocolDriver Create()
            {
                return new ProtocolDriverChannelFactory(new StandInProtocolDriverBuilder(_rtu), Name, new Cp30DeviceInfo(),
                    new NullProtocolDriver(_logger), _logger).Create();
            }
        }

        public class StandInProtocolDriverBuilder : ISubsystemBuilder
        {
            private readonly StandInRtu _rtu;

            public StandInProtocolDriverBuilder(StandInRtu rtu)
            {
                _rtu = rtu;
            }

            public void Build(ISystemDefinition system)
            {
                system.HasInstance(_rtu).Provides<StandInRtu>();
                new ProtocolDriverComponentsBuilder<OneAtATimeTransactionsQueue, MasterSlavePollingDataLinkController>(
                    new TransactionChannelsBuilder()).Build(system);
            }

            private class TransactionChannelsBuilder : ISubsystemBuilder
            {
                public void Build(ISystemDefinition system)
                {
                    system.HasSingleton<NullDataStream>().Provides<IDataStream>();
                    system.HasSingleton<StandInConnectionTransactions>().Provides<IConnectionTransactions>();
                    system.HasSingleton<StandInFileTransactions>().Provides<IFileTransferTransactions>();
                    system.HasSingleton<NullSystemOperationTransactions>().Provides<ISystemOperationTransactions>();
                }
            }
        }

        /// <summary>
        /// Connect and test are queued and answered by the RTU; disconnect completes at once, as in
        /// the KF and SSH drivers.
        /// </summary>
        public class StandInConnectionTransactions : IConnectionTransactions
        {
            private readonly ILogger _logger;
            private readonly StandInRtu _rtu;
            private readonly ITransactionsController _transactionsController;

            public StandInConnectionTransactions(ITransactionsController transactionsController, StandInRtu rtu, ILogger logger)
            {
                _transactionsController = transactionsController;
                _rtu = rtu;
                _logger = logger;
                SyncRoot = new object();
            }

            public object SyncRoot { get; private set; }

            public void Connect(ITransactionListener<VoidType> listener)
            {
                _transactionsController.Enqueue(new RtuTransaction<VoidType>(_rtu, "Connect", listener, _logger,
                    () => _rtu.Reachable ? Outcome.Success : Outcome.Failure, () => VoidType.NoValue));
            }

            public void Disconnect(ITransactionListener<VoidType> listener)
            {
                _rtu.Record("Disconnect");
                listener.OnCompleted(new VoidTransactionResult(new NullTransaction(), Outcome.Success, "Closed"));
            }

            public void TestConnection(ITransactionListener<VoidType> listener)
            {
                _transactionsController.Enqueue(new RtuTransaction<VoidType>(_rtu, "Test", listener, _logger,
                    () => _rtu.Reachable ? Outcome.Success : Outcome.Failure, () => VoidType.NoValue));
            }
        }

        public class StandInFileTransactions : IFileTransferTransactions
        {
            private readonly ILogger _logger;
            private readonly StandInRtu _rtu;
            private readonly ITransactionsController _transactionsController;

            public StandInFileTransactions(ITransactionsController transactionsController, StandInRtu rtu, ILogger logger)
            {
                _transactionsController = transactionsController;
                _rtu = rtu;
                _logger = logger;
                SyncRoot = new object();
            }

            public int MaxPathLength => 255;
            public string DcpPrefix => "~";
            public object SyncRoot { get; private set; }

            public void ReadFile(string sourcePath, ITransactionListener<IFile> listener, ReadFileMode readFileMode,
                ConnectionLostTolerance connectionLostTolerance, NLog.LogLevel logLevel)
            {
                _transactionsController.Enqueue(new RtuTransaction<IFile>(_rtu, "Read " + sourcePath, listener, _logger,
                    () => _rtu.Files.ContainsKey(sourcePath) ? Outcome.Success : Outcome.Failure,
                    () => new FileInMemory(_rtu.Files.ContainsKey(sourcePath) ? _rtu.Files[sourcePath] : new byte[0], sourcePath)));
            }

            public void SendFile(IFile file, string destination, ITransactionListener<Outcome> listener,
                ConnectionLostTolerance connectionLostTolerance)
            {
                _transactionsController.Enqueue(new RtuTransaction<Outcome>(_rtu, "Send " + destination, listener, _logger,
                    () => Outcome.Success, () => Outcome.Success));
            }
        }

        /// <summary>
        /// A request to the RTU; the answer comes back on another thread, as a device's reply does.
        /// </summary>
        public class RtuTransaction<T> : TransactionReturningValueBase<T>
        {
            private readonly Func<Outcome> _answer;
            private readonly StandInRtu _rtu;
            private readonly Func<T> _value;

            public RtuTransaction(StandInRtu rtu, string name, ITransactionListener<T> listener, ILogger logger,
                Func<Outcome> answer, Func<T> value) : base(listener, name, logger)
            {
                _rtu = rtu;
                _answer = answer;
                _value = value;
            }

            public override void Start()
            {
                _rtu.Record(Name);
                ThreadPool.QueueUserWorkItem(_ => OnCompleted(_answer(), "Answered", _value()));
            }
        }

        /// <summary>
        /// The dependent workflow: reads one file from the RTU over the connected data channel.
        /// </summary>
        public class ReadFileWorkflowBuilder : ISubsystemBuilder
        {
            private readonly ILogger _logger;
            private readonly string _path;

            public ReadFileWorkflowBuilder(string path, ILogger logger)
            {
                _path = path;
                _logger = logger;
            }

            public ReadRtuDataFileActivity Activity { get; private set; }

            public void Build(ISystemDefinition system)
            {
                Activity = new ReadRtuDataFileActivity(_path, new NullReportListener(), system.Get<IDataChannel>(),
                    ReadFileMode.Text, _logger);
                new RunActivityWorkflowRulesBuilder(Activity).Build(system);
            }
        }

        private class NullReportListener : IWorkflowReportListener
        {
            public void Report(WorkflowReport report)
            {
            }
        }

        private class CompletionText : ICompletionText
        {
            public CompletionText()
            {
                Inconclusive = "Inconclusive";
            }

            public string Failed => "Failed";
            public string Inconclusive { get; set; }
            public string Succeeded => "Succeeded";
        }

        private class CompletionListener : IActivityListener<WorkflowResult>
        {
            public readonly ManualResetEvent Completed = new ManualResetEvent(false);

            public void OnCompleted(IActivity<WorkflowResult> activity)
            {
                Completed.Set();
            }

            public void OnProgress(IActivityProgress progress)
            {
            }

            public void OnProgress(string stepName, IProgress progress)
            {
            }
        }

        private class ChannelStateRecorder : IStateListener<ChannelState>
        {
            private readonly List<ChannelState> _states = new List<ChannelState>();

            public IList<ChannelState> States
            {
                get
                {
                    lock (_states)
                    {
                        return _states.ToList();
                    }
                }
            }

            public void OnStateChange(ChannelState value)
            {
                lock (_states)
                {
                    _states.Add(value);
                    Monitor.PulseAll(_states);
                }
            }

            public bool Seen(ChannelState state)
            {
                var deadline = DateTime.UtcNow + Patience;
                lock (_states)
                {
                    while (!_states.Contains(state))
                    {
                        var left = deadline - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero || !Monitor.Wait(_states, left))
                        {
                            return _states.Contains(state);
                        }
                    }
                    return true;
                }
            }
        }

        private class TransactionResultListener<T> : ITransactionListener<T>
        {
            public readonly ManualResetEvent Completed = new ManualResetEvent(false);

            public TransactionResult<T> Result { get; private set; }

            public void OnCompleted(TransactionResult<T> value)
            {
                Result = value;
                Completed.Set();
            }

            public void OnProgressUpdate(TransactionProgress value)
            {
            }
        }
    }
}
