using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Moq;
using NDependencyInjection;
using RtuAdmin.App;
using RtuAdmin.App.Commands;
using RtuAdmin.App.Download;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Downloading.Workflows;
using RtuAdmin.App.Downloading.Workflows.Activities;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Protocols.Parsers;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.Users.Controllers;
using RtuDevice;
using Xunit;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The device jobs against the RTU stand-in (stubs/RtuDevice), started here on a loopback
    /// address of its own; the project points at it by its connection settings (TCP/IP, that
    /// address, always Kingfisher), as a user sets them in the Connection dialog.
    /// </summary>
    public class RtuDeviceJobsTests : IDisposable
    {
        private const int RtuNumber = 7;
        private const int Firmware = 1900;
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);
        private readonly string _root = Path.Combine(Path.GetTempPath(), "rtu-device-" + Guid.NewGuid().ToString("N"));
        private readonly string _deviceRoot;
        private readonly ToolboxProject _project;
        private readonly Rtu _rtu;
        private readonly KingfisherDevice _device;

        public RtuDeviceJobsTests()
        {
            var logger = ZenmezoLogger.GetRootLogger("RtuDeviceJobsTests");
            _deviceRoot = Path.Combine(_root, "rtu");
            Directory.CreateDirectory(_deviceRoot);
            File.WriteAllText(Path.Combine(_deviceRoot, "modules.txt"), "0 1 60 0 0 0 0 1 2 2 1\n0 2 9 0 0 10 0\n");
            File.WriteAllText(Path.Combine(_deviceRoot, "eventlog.txt"), "1765600000 PUMP1_RUN 1\n1765600060 TANK_LEVEL 742\n");
            string address = "127.0.0." + new Random().Next(20, 250);
            _device = new KingfisherDevice(_deviceRoot, IPAddress.Parse(address), 4058, Firmware, RtuNumber);
            _device.Start();

            _project = FeatureTests.OpenProject(FeatureTests.NewProjectFolder(_root), FeatureTests.NewCommandQueue(logger), logger);
            _rtu = _project.Rtus.AddImportedRTU(_project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", RtuNumber, 174);
            new ConnectionSetupParams(_project.Database.TblProjectParam)
            {
                ConnectionType = ConnectionSetupType.Tcp,
                IpAddress = address,
                AlwaysUseKingfisher = true
            };
        }

        public void Dispose()
        {
            _project.Close();
            _device.Dispose();
            Directory.Delete(_root, true);
        }

        // Sends a request the way the program's views do: the answer's handler is attached
        // first, and taken off again once the answer is in.
        private static T Await<T>(Action<EventHandler<T>> add, Action<EventHandler<T>> remove, Func<bool> send) where T : EventArgs
        {
            T received = null;
            var done = new ManualResetEventSlim();
            EventHandler<T> handler = (s, e) =>
            {
                received = e;
                done.Set();
            };
            add(handler);
            try
            {
                Assert.True(send(), "The request was not sent.");
                Assert.True(done.Wait(Patience), "The RTU gave no answer.");
            }
            finally
            {
                remove(handler);
            }
            return received;
        }

        // Tools > Status: the status dialog asks for the RTU's status, then each slot's module.
        [Fact]
        public void StatusGivesTheFirmwareAndTheModulesOfTheRtu()
        {
            KfInitialiser kf = _rtu.GetKFInitialiser();
            try
            {
                Assert.True(kf.KFInitialized);
                var status = Await<KFStatusEventArgs>(h => kf.KFProt.KFReqRTUStatusResponse += h, h => kf.KFProt.KFReqRTUStatusResponse -= h, kf.KFProt.RegRTUStatus);
                Assert.Equal(Firmware, status.FirmwareVersion);
                Assert.Equal(RtuNumber, status.InitiatingRTU);

                var module = Await<KFReqModuleInfoEventArgs>(h => kf.KFProt.KFReqModuleInfoResponse += h, h => kf.KFProt.KFReqModuleInfoResponse -= h, () => kf.KFProt.ReqModuleInfo(0, 2));
                Assert.Equal(KFResult.KF_OK, module.KFProtocolResult);
                Assert.Equal((int)RTUModuleType.DI10, module.Module.cardID);
            }
            finally
            {
                kf.UninitKF();
            }
        }

        // Tools > Status of an RTU that has stopped answering: the access check Status runs first
        // shows in its progress window the wait its data channel is in (until the RTU answers
        // again), not an unseen wait; closing the project, the RTU's lifecycle scope, ends it and its running bar.
        [Fact]
        public void StatusCheckOfAnRtuThatStoppedAnsweringShowsItsWait()
        {
            KfInitialiser kf = _rtu.GetKFInitialiser();
            Await<KFStatusEventArgs>(h => kf.KFProt.KFReqRTUStatusResponse += h, h => kf.KFProt.KFReqRTUStatusResponse -= h, kf.KFProt.RegRTUStatus);
            _device.Dispose();
            Form owner = null;
            var handle = IntPtr.Zero;
            var shown = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                owner = new Form();
                owner.Shown += (sender, e) => { handle = owner.Handle; shown.Set(); };
                Application.Run(owner);
            }) {IsBackground = true};
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.Wait(Patience), "The owner window was not shown.");
            var window = Mock.Of<IOwningWindow>(x => x.Handle == handle && x.InvokeRequired && x.Dispatcher == new WinFormDispatcher(owner));
            var system = new SystemDefinition();
            system.HasInstance(window).Provides<IOwningWindow>();
            system.HasInstance(Mock.Of<IAuthenticationService>()).Provides<IAuthenticationService>();
            system.HasInstance(Mock.Of<ISecurityPolicyController>()).Provides<ISecurityPolicyController>();
            system.HasInstance(Mock.Of<IAccessControllerFactory>()).Provides<IAccessControllerFactory>();
            system.HasInstance(Mock.Of<INavigationController>()).Provides<INavigationController>();
            system.HasInstance(new Clock()).Provides<IClock>();
            var check = new SynchronousMergeRtuPolicyCommand(() => _rtu, () => system, kf, window, _project.LifecycleBroadcaster, ZenmezoLogger.GetRootLogger("RtuDeviceJobsTests"));
            var run = System.Threading.Tasks.Task.Run(() => check.Execute(null));

            string shownText = "";
            Form view = null;
            for (var deadline = DateTime.UtcNow + Patience; !shownText.StartsWith("Unable to connect") && DateTime.UtcNow < deadline; Thread.Sleep(200))
            {
                view = (Form) owner.Invoke(new Func<Form>(() => Application.OpenForms.OfType<TransactionProgressView>().FirstOrDefault()));
                shownText = view == null ? "" : (string) view.Invoke(new Func<string>(() => FeatureTests.Descendants(view).OfType<Label>().First().Text));
            }
            _project.Close();
            Assert.True(run.Wait(Patience), "The check did not end when the project closed.");
            // The running bar stops once the check has ended.
            Assert.NotEqual(ProgressBarStyle.Marquee, (ProgressBarStyle) view.Invoke(new Func<ProgressBarStyle>(() => FeatureTests.Descendants(view).OfType<ProgressBar>().Single().Style)));
            owner.Invoke(new Action(owner.Close));
            kf.Close();
            Assert.False(check.Succeeded);
            Assert.Equal("Unable to connect to the RTU\nWill continue when connection found\nCheck if plugged in.", shownText);
        }

        // Tools > Restart: a cold start answered is "The RTU is restarting".
        [Fact]
        public void RestartIsAnswered()
        {
            KfInitialiser kf = _rtu.GetKFInitialiser();
            try
            {
                var reply = Await<KFResponseEventArgs>(h => kf.KFProt.KFRestartRTUResponse += h, h => kf.KFProt.KFRestartRTUResponse -= h, () => kf.KFProt.RestartRTU(false));
                Assert.Equal(RxResult.RESPONSE_VALID, reply.CommResult);
                Assert.True(File.Exists(Path.Combine(_deviceRoot, "tmp/.restarted")));
            }
            finally
            {
                kf.UninitKF();
            }
        }

        // Event Log workspace: Count, Retrieve, Clear, Count again.
        [Fact]
        public void EventLogIsCountedRetrievedAndCleared()
        {
            KfInitialiser kf = _rtu.GetKFInitialiser();
            try
            {
                var count = (KFSendNumberEventArgs)Await<KFResponseEventArgs>(h => kf.KFProt.KFSendEventNumResponse += h, h => kf.KFProt.KFSendEventNumResponse -= h, kf.KFProt.GetNumEvents);
                Assert.Equal(2, count.Number);

                var events = Await<KFSendEventsEventArgs>(h => kf.KFProt.KFGetEventsStartResponse += h, h => kf.KFProt.KFGetEventsStartResponse -= h, () => kf.KFProt.GetEventsStart(null));
                Assert.Equal(new[] {"PUMP1_RUN", "TANK_LEVEL"}, events.RTUEvents.ConvertAll(x => x.VariableName.Trim()));
                Assert.Equal("742", events.RTUEvents[1].Value);
                Assert.Equal(0, events.EventsRemaining);

                var cleared = Await<KFResponseEventArgs>(h => kf.KFProt.KFClearEventLogResponse += h, h => kf.KFProt.KFClearEventLogResponse -= h, kf.KFProt.ClearEventLog);
                Assert.Equal(KFResult.KF_OK, cleared.KFProtocolResult);
                count = (KFSendNumberEventArgs)Await<KFResponseEventArgs>(h => kf.KFProt.KFSendEventNumResponse += h, h => kf.KFProt.KFSendEventNumResponse -= h, kf.KFProt.GetNumEvents);
                Assert.Equal(0, count.Number);
            }
            finally
            {
                kf.UninitKF();
            }
        }

        // Comms Analyzer: Start asks the RTU to report its link's traffic; another master's status
        // request and the RTU's answer come back as Rx and Tx packets the capture parser names.
        [Fact]
        public void CommsAnalyzerReceivesTheRtusRxAndTxPackets()
        {
            KfInitialiser kf = _rtu.GetKFInitialiser();
            var packets = new List<KfCommsAnalyserDataArgs>();
            try
            {
                var analyser = new KfCommsAnalyser(kf.KFProt);
                analyser.SetResponseDelegate((args, rx) =>
                {
                    lock (packets)
                    {
                        packets.AddRange(new[] {args}.OfType<KfCommsAnalyserDataArgs>());
                    }
                });
                Assert.True(analyser.Request(true, 1, 1));
                Thread.Sleep(500);
                using (var master = new UdpClient())
                {
                    var request = KfUtil.ComposeKfMessage(null, 0, RtuNumber, 3, 0, 1, KFFuncCodes.ReqRTUStatus);
                    KfUtil.AppendCRC(request);
                    master.Send(request, request.Length, new IPEndPoint(IPAddress.Parse(new ConnectionSetupParams(_project.Database.TblProjectParam).IpAddress), 4058));
                }
                for (int i = 0; i < 100 && !HasAnswer(packets); i++)
                {
                    Thread.Sleep(100);
                }
            }
            finally
            {
                kf.UninitKF();
            }

            lock (packets)
            {
                var described = packets.Select(x => x.Mode + " " + ProtocolFinder.GetParser(0, x.Data).GetDescription()).ToList();
                Assert.Contains("RX ReqRTUStatus", described);
                Assert.Contains("TX SendRTUStatus", described);
            }
        }

        // Download > Configuration (without building first: the files of an earlier Build are
        // taken): the files are packed, sent over Kingfisher, and the RTU told to update. The RTU
        // does not own the address it is reached on, so the update runs without progress feedback
        // and the download ends as successful.
        [Fact]
        public void ConfigurationDownloadSendsTheFilesAndTheRtuUpdatesItself()
        {
            string built = Path.Combine(_project.ProjectPath, "download", _rtu.Name, "rtunet");
            Directory.CreateDirectory(built);
            foreach (var name in new[] {"rtu.txt", "routes.txt", "termservroute.txt", "protocols.txt"})
            {
                File.WriteAllText(Path.Combine(built, name), "# " + name + " of " + _rtu.Name + "\n");
            }
            var workflow = CreateConfigurationDownload(null);
            var completed = new CompletionListener();
            workflow.Begin(completed);

            Assert.True(completed.Done.Wait(TimeSpan.FromSeconds(120)), "The download did not finish.");
            Assert.Equal(WorkflowResult.Succeeded, workflow.End());
            Assert.Contains("RtuNumber=" + RtuNumber, File.ReadAllText(Path.Combine(_deviceRoot, "usr/config/info.txt")));
            Assert.Equal("# rtu.txt of Pump Station\n", File.ReadAllText(Path.Combine(_deviceRoot, "usr/config/rtu.txt")));
            Assert.StartsWith("200", File.ReadAllText(Path.Combine(_deviceRoot, "usr/kingfisher/var/update.txt")));
        }

        // Download > Configuration of an RTU whose configuration was never built: its one "Error
        // creating" box (taken here as the user's OK) ends the preparing of files, and the
        // download ends as failed with nothing sent.
        [Fact]
        public void ConfigurationDownloadOfFilesNeverBuiltEndsAsFailed()
        {
            var boxes = new List<Delegate>();
            var boxDispatcher = new DelegatingDispatcher(boxes.Add);
            var workflow = CreateConfigurationDownload(Mock.Of<IOwningWindow>(x => x.Dispatcher == boxDispatcher));
            var completed = new CompletionListener();
            workflow.Begin(completed);

            Assert.True(completed.Done.Wait(TimeSpan.FromSeconds(120)), "The download did not finish.");
            Assert.Equal(WorkflowResult.Failed, workflow.End());
            Assert.Single(boxes);
            Assert.False(File.Exists(Path.Combine(_deviceRoot, "usr/kingfisher/var/usr.tgz")), "Files were sent.");
        }

        /// <summary>
        /// The configuration download's workflow, put together as Download > Configuration does,
        /// over Kingfisher to the stand-in. The boxes of the preparing of files go to boxOwner,
        /// when one is given.
        /// </summary>
        private IActivity<WorkflowResult> CreateConfigurationDownload(IOwningWindow boxOwner)
        {
            var logger = ZenmezoLogger.GetRootLogger("RtuDeviceJobsTests");
            var deviceInfo = new Cp30DeviceInfo {IpAddress = new IpAddress(new ConnectionSetupParams(_project.Database.TblProjectParam).IpAddress)};
            deviceInfo.Updater.SetMode(new Cp30UpdaterConfigurationModeInfo());
            var dispatcher = new DelegatingDispatcher(x => x.DynamicInvoke());
            var view = Mock.Of<IOwningWindow>(x => x.Dispatcher == dispatcher);
            var system = new SystemDefinition();
            system.HasInstance(deviceInfo).Provides<Cp30DeviceInfo>().Provides<IDeviceInfo>().Provides<ICp30DeviceInfo>();
            system.HasInstance(new ConfigurationDownloadCompletionText()).Provides<ICompletionText>();
            system.HasInstance(view).Provides<System.Windows.Forms.IWin32Window>().Provides<IOwningWindow>();
            system.HasInstance<Rtu>(_rtu).Provides<IRtu>().Provides<Rtu>();
            system.HasFactory<TestTargetRtuMatchActivity>().Provides<TestTargetRtuMatchActivity>();
            system.HasInstance(Mock.Of<IWorkflowReportListener>()).Provides<IWorkflowReportListener>();
            var jobDescriptor = new DownloadJobDescriptor {OutcomeOnUnableToReconnect = Outcome.FailedWithInconclusiveResult, ProgressAvailable = false};
            var files = new ConfigDownLoadFiles(ConfigDownloadMode.ConfigMinimum, false, _rtu, 1, null, Mock.Of<ICurrentContextService>(),
                Mock.Of<IBackupService>(), view, Mock.Of<INavigationController>(), () => system, Mock.Of<ISelectByDiscoveryController>(), logger);
            var postconnect = new SequentialPrePostconnectActivities("Connected, preparing files", logger,
                new BuildFilesActivity(files, new HostInfo(), logger, Mock.Of<IWorkflowReportListener>(), jobDescriptor, boxOwner ?? view));
            var channelFactory = new ProtocolDriverChannelFactoryFactory(deviceInfo, Mock.Of<IAuthenticationService>(), logger).GetProtocolDriverChannelFactory(_rtu, null);

            return new DownloadAndUpdateWorkflowFactory(dispatcher, channelFactory, new HostInfo(), logger,
                deviceInfo, postconnect, system, jobDescriptor).Create().CreateWorkflow("Download_Configuration");
        }

        private static bool HasAnswer(List<KfCommsAnalyserDataArgs> packets)
        {
            lock (packets)
            {
                return packets.Any(x => x.Data[6] == (byte)KFFuncCodes.SendRTUStatus);
            }
        }

        private class CompletionListener : IActivityListener<WorkflowResult>
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

            public void OnCompleted(IActivity<WorkflowResult> activity)
            {
                Done.Set();
            }

            public void OnProgress(IActivityProgress progress)
            {
            }

            public void OnProgress(string stepName, IProgress progress)
            {
            }
        }
    }
}
