using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using IxvoRio.NWorkflow;
using RtuAdmin.App;
using RtuAdmin.App.Download;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Uploading.ServiceReport.Views;
using RtuAdmin.App.Views;
using RtuAdmin.Framework.Protocols.SSH;
using RtuAdmin.Framework.Protocols.SSH.Transactions;
using Xunit;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The RTU's SSH side, through the program's own commands in the real main window, against the
    /// SSH stand-in (stubs/SshRtu: OpenSSH on 127.0.0.1:22 in a private mount namespace). The
    /// project reaches the RTU over TCP/IP at 127.0.0.1 with "Always use Kingfisher" off.
    /// </summary>
    [Collection("Start")]
    public class SshRtuTests : IClassFixture<SshRtuTests.SshStandIn>
    {
        private static readonly TimeSpan Patience = TimeSpan.FromMinutes(3);
        private readonly SshStandIn _rtu;
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("SshRtuTests");

        public SshRtuTests(SshStandIn rtu)
        {
            _rtu = rtu;
        }

        // Upload > Service Report: the folder is chosen, the RTU's diag.sh report is read over SCP
        // and saved there, and the completion dialog names the file.
        [Fact]
        public void ServiceReportIsCreatedOnTheRtuAndSavedInTheChosenFolder()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_rtu.Root, "reports")).FullName;
            new SettingsInterop().PreviousServiceReportPath = folder;

            RunApp((form, rtu) =>
            {
                form.BeginInvoke(new Action(() => form.Presenter.Operations.Upload.UploadServiceReportCommand.Execute(rtu)));
                Click(WaitForForm(x => x.Modal && !(x is UploadServiceReportCompletedView) && FindButton(x, "OK") != null), "OK");

                var completed = (UploadServiceReportCompletedView) WaitForForm(x => x is UploadServiceReportCompletedView);
                string report = Directory.GetFiles(folder).Single();
                Assert.Contains(report, (string) completed.Invoke(new Func<string>(() => completed.Message)));
                Assert.Contains("Service report of", File.ReadAllText(report));
                Click(completed, "OK");
            });
        }

        // Download > Configuration (built first, as with ISaGRAF installed), once the user has said
        // OK to its warning: the package and its audit file go over SCP, the RTU's updater unpacks
        // it and reports 200, and the progress dialog ends with no error.
        [Fact]
        public void ConfigurationDownloadIsUnpackedByTheRtuUpdater()
        {
            RunApp((form, rtu) =>
            {
                var presenter = form.Presenter;
                var system = presenter.GetSystemDefinition();
                system.Broadcasts<IWorkflowReportListener>();
                system.HasSubsystem(new DataChannelPostConnectPolicyActivityBuilder(PermissionID.Download, false)).Provides<IPostconnectActivity[]>();
                var deviceInfo = new Cp30DeviceInfo();
                deviceInfo.Updater.SetMode(new Cp30UpdaterConfigurationModeInfo());
                system.HasInstance(deviceInfo).Provides<Cp30DeviceInfo>().Provides<IDeviceInfo>().Provides<ICp30DeviceInfo>();
                DownloadAndUpdateTask task = new ConfigurationDownloaderFactory(system, presenter.PortConfigDialogFactory, presenter.CurrentProjectService,
                        presenter.GetCurrentAccessControl(), presenter.SelectByDiscoveryController, _logger)
                    .Create(rtu, ConfigDownloadMode.ConfigMinimum, "Configuration", true);
                // The user's OK to the warning box: the task goes on as its listener does.
                var prompt = typeof(DownloadAndUpdateTask).GetField("_getPermissionToDownloadActivity", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(task);
                typeof(PromptUserActivity).GetField("_outcome", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(prompt, PermissionOutcome.PermissionGranted);
                ((IActivityListener<PermissionOutcome>) task).OnCompleted(null);

                Form progress = WaitForForm(x => x is TransactionProgressView && FindButton(x, "OK").Visible);
                Assert.Equal("", (string) progress.Invoke(new Func<string>(() => Descendants(progress).OfType<TextBox>().Single().Text)));
                Assert.Equal("200 Update complete", File.ReadAllText(_rtu.Path("/usr/kingfisher/var/update.txt")).Trim());
                Assert.True(File.Exists(_rtu.Path("/usr/config/rtu.txt")), "The package was not unpacked on the RTU.");
                Click(progress, "OK");
            });
        }

        // Upload > Configuration: the RTU's configuration files are read over SCP and its project
        // archive is opened as the current project.
        [Fact]
        public void ConfigurationUploadOpensTheRtusProject()
        {
            RunApp((form, rtu) =>
            {
                Directory.CreateDirectory(_rtu.Path("/usr/config"));
                // Zipped on the command thread, where nothing of the program rewrites the project's files meanwhile.
                form.Presenter.CurrentProject.Invoke(() => new FastZip().CreateZip(_rtu.Path("/usr/config/project.zip"), rtu.Project.ProjectPath, true, null)).Wait();

                form.BeginInvoke(new Action(() => form.Presenter.Operations.Upload.UploadConfigurationCommand.Execute(rtu)));

                var deadline = DateTime.UtcNow + Patience;
                while (!form.Presenter.CurrentProject.ProjectPath.Contains("Uploaded ") && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(500);
                }
                Assert.Contains("Uploaded ", form.Presenter.CurrentProject.ProjectPath);
                Assert.NotNull(form.Presenter.CurrentProject.Rtus.FindRtu("Pump Station"));
            });
        }

        // Upload > Configuration of an RTU that holds no project (the empty project.zip a
        // configuration-only download leaves): the files are read and the RTU's info shown, the
        // upload ends as not successful and the current project stays.
        [Fact]
        public void ConfigurationUploadOfAnRtuWithoutItsProjectEndsAsNotSuccessful()
        {
            RunApp((form, rtu) =>
            {
                Directory.CreateDirectory(_rtu.Path("/usr/config"));
                File.WriteAllText(_rtu.Path("/usr/config/project.zip"), "");
                File.WriteAllText(_rtu.Path("/usr/config/info.txt"), "RtuName=Pump Station\n");

                form.BeginInvoke(new Action(() => form.Presenter.Operations.Upload.UploadConfigurationCommand.Execute(rtu)));

                Form progress = WaitForForm(x => x is TransactionProgressView && FindButton(x, "OK").Visible);
                Assert.Equal("Sorry, the upload was not successful.", (string) progress.Invoke(new Func<string>(() => Descendants(progress).OfType<TextBox>().Single().Text)));
                Assert.Same(rtu.Project, form.Presenter.CurrentProject);
                Click(progress, "OK");
                Click(WaitForForm(x => x is ProjectInfoForm), "OK");
            });
        }

        // Upload > Service Report keeps the standard output of the RTU's diag.sh as the report: a
        // long output that the RTU ends at once is read to its last line.
        [Fact]
        public void LongCommandOutputIsReadToItsLastLine()
        {
            var device = new Cp30DeviceInfo();
            var session = new SshSession(new Renci.SshNet.ConnectionInfo("127.0.0.1", device.UserName,
                new Renci.SshNet.PasswordAuthenticationMethod(device.UserName, device.Password)));
            session.Connect();
            try
            {
                var runner = new SshNetCommandRunner<ExecuteCommandResult>(new SshNetSessionWrapper(session), TimeSpan.FromMinutes(1),
                    new NullTransactionListener<ExecuteCommandResult>(), _logger);
                runner.Run("seq 1 200000");
                Assert.EndsWith("\n200000\n", runner.Response.StandardOutput);
            }
            finally
            {
                session.Disconnect();
            }
        }

        /// <summary>
        /// Runs the job in the program the stand-in's fixture started, on the RTU of its current
        /// project.
        /// </summary>
        private void RunApp(Action<MainForm, Rtu> job)
        {
            job(_rtu.Form, _rtu.Form.Presenter.CurrentProject.Rtus.FindRtu("Pump Station"));
        }

        /// <summary>
        /// A project with one RTU whose Ethernet port and connection are 127.0.0.1.
        /// </summary>
        private static string MakeProject(string root)
        {
            var logger = ZenmezoLogger.GetRootLogger("SshRtuTests");
            string folder = FeatureTests.NewProjectFolder(root);
            var queue = FeatureTests.NewCommandQueue(logger);
            ToolboxProject project = FeatureTests.OpenProject(folder, queue, logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
            project.Database.Save(project.DbPath);
            project.Ports.ParamTable.Select("Name = 'IPAddress'").Single()["Val"] = "127.0.0.1";
            new ConnectionSetupParams(project.Database.TblProjectParam)
            {
                ConnectionType = ConnectionSetupType.TcpIp, IpAddress = "127.0.0.1", AlwaysUseKingfisher = false
            };
            rtu.IsaGraf.Setup(true);
            IsaGrafTests.MakeProjectDatabase(rtu.IsaGraf.GetIsaSystem(rtu.ProcessorId).DBConnectionPath);
            project.Database.Save(project.DbPath);
            // As a save by the program: the manifest that opening checks the files against.
            new ProjectManifestFactory(logger).Create(folder, queue.SynchronizingObject).BuildAndWrite();
            project.Close();
            return folder;
        }

        /// <param name="failure">The exception that ended the program's start, if any: reported at once.</param>
        private static Form WaitForForm(Func<Form, bool> match, Func<Exception> failure = null)
        {
            var deadline = DateTime.UtcNow + Patience;
            while (DateTime.UtcNow < deadline)
            {
                Exception ended = failure?.Invoke();
                if (ended != null)
                {
                    throw new InvalidOperationException("The program's start failed.", ended);
                }
                Form found = OpenForms().FirstOrDefault(x => (bool) x.Invoke(new Func<bool>(() => match(x))));
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(200);
            }
            throw new TimeoutException("No such form; open forms: " + string.Join(", ", OpenForms().Select(x => x.GetType().Name)));
        }

        private static Form[] OpenForms()
        {
            try
            {
                return Application.OpenForms.Cast<Form>().ToArray();
            }
            catch (InvalidOperationException)
            {
                return new Form[0];
            }
        }

        private static void Click(Form form, string text)
        {
            form.Invoke(new Action(() => FindButton(form, text).PerformClick()));
        }

        private static Button FindButton(Control control, string text)
        {
            return Descendants(control).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == text);
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(x => new[] {x}.Concat(Descendants(x)));
        }

        /// <summary>
        /// The SSH stand-in, started with its script for the test class and ended with it. The RTU
        /// port 22 is fixed in the program, so nothing else may listen on 127.0.0.1:22.
        /// </summary>
        public class SshStandIn : IDisposable
        {
            private readonly Process _process;
            private Thread _ui;
            private Exception _failure;

            public SshStandIn()
            {
                Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sshrtu-" + Guid.NewGuid().ToString("N"));
                Assert.False(Listening(), "Something already listens on 127.0.0.1:22; the SSH stand-in needs that port.");
                string script = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SshRtu/start"));
                _process = Process.Start(new ProcessStartInfo(script) {UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true});
                try
                {
                    var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(30);
                    while (!Listening() && !_process.HasExited && DateTime.UtcNow < deadline)
                    {
                        Thread.Sleep(200);
                    }
                    Assert.True(Listening(), "The SSH stand-in did not start: " + (_process.HasExited ? _process.StandardError.ReadToEnd() : "timed out"));

                    string folder = MakeProject(Root);
                    // The program's single-copy check fails a start when another process of the
                    // machine ends while it counts them; as a user would, the test starts it again once.
                    for (var tries = 1; Form == null; tries++)
                    {
                        _failure = null;
                        _ui = new Thread(() =>
                        {
                            try
                            {
                                RtuAdminProgram.Run(new[] {"-t", folder});
                            }
                            catch (Exception e)
                            {
                                _failure = e;
                            }
                        }) {IsBackground = true};
                        _ui.SetApartmentState(ApartmentState.STA);
                        _ui.Start();
                        try
                        {
                            Form = (MainForm) WaitForForm(x => x is MainForm && x.IsHandleCreated && x.Visible, () => _failure);
                        }
                        catch (InvalidOperationException e) when (tries == 1 && e.InnerException.StackTrace.Contains("AnotherAppProcessRunning"))
                        {
                        }
                    }
                    var projectDeadline = DateTime.UtcNow + Patience;
                    while (Form.Presenter.CurrentProject?.Rtus.FindRtu("Pump Station") == null && DateTime.UtcNow < projectDeadline)
                    {
                        Thread.Sleep(200);
                    }
                }
                catch
                {
                    // A start that fails leaves no stand-in behind on the port.
                    if (!_process.HasExited)
                    {
                        _process.Kill();
                    }
                    throw;
                }
            }

            /// <summary>The program, started on a new project with one RTU.</summary>
            public MainForm Form { get; private set; }

            public string Root { get; private set; }

            /// <summary>A path of the RTU's file system, as seen from outside its namespace.</summary>
            public string Path(string rtuPath)
            {
                return "/proc/" + _process.Id + "/root" + rtuPath;
            }

            public void Dispose()
            {
                // The jobs leave the projects changed (the RTU policy merge, the build); they are
                // closed unsaved, so that closing the window asks nothing.
                foreach (ToolboxProject project in Form.Presenter.Projects.ToList())
                {
                    Form.Invoke(new Action(() =>
                    {
                        Form.Presenter.Projects.Remove(project);
                        project.Close();
                    }));
                }
                Form.BeginInvoke(new Action(Form.Close));
                bool ended = _ui.Join(Patience);
                _process.Kill();
                _process.WaitForExit();
                Directory.Delete(Root, true);
                Assert.True(ended && _failure == null, "The program did not end: " + _failure);
            }

            private static bool Listening()
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect("127.0.0.1", 22);
                        return true;
                    }
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
