using System;
using System.Diagnostics;
using System.Threading;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Security;
using Process = System.Diagnostics.Process;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// Handles all aspects of opening an ISaGRAF database for RtuAdmin
    /// Can also load a .UIO file and open the database
    /// </summary>
    internal class ISaGRAFRunner
    {
        private readonly string _databasePath;
        private readonly IRtuLoader _rtuLoader;

        private readonly ILogger _logger;
        private readonly string _isaGrafDirectory;
        /// <summary>
        /// Static, so HasExited and the monitor see the most recently started process across all
        /// runner instances.
        /// </summary>
        private static Process IsaGrafProcess;
        private readonly IReentrantScope _whitelistScope;

        /// <summary>Static logging - for when we are closed and there is not an instance to the class</summary>
        protected static ILogger StaticLogger { get; private set; }

        /// <summary>
        /// Static constructor for this class
        /// </summary>
        static ISaGRAFRunner()
        {
            //There may be no instance during the logging - we still want it logged though
            StaticLogger = CseLogger.GetRootLogger("RtuAdmin.Static.ISaGRAF.Interop.Open");
        }

        /// <summary>
        /// Create a Runner 
        /// </summary>
        public ISaGRAFRunner(string databasePath, IReentrantScope whitelistScope, IRtuLoader rtuLoader, ILogger logger)
        {
            // A missing loader is rejected up front, because the monitor thread depends on it
            // after the workbench closes.
            if (rtuLoader == null)
                throw new RtuAdminException();

            _databasePath = databasePath;
            _rtuLoader = rtuLoader;

            _logger = logger.GetChild("Open");

            _whitelistScope = whitelistScope;

            _isaGrafDirectory = IsaGrafPropi.GetIsaGrafDirectory();
        }

        /// <summary>
        /// Whether the ISaGRAF process was started and has exited.
        /// </summary>
        public bool HasExited => IsaGrafProcess != null && IsaGrafProcess.HasExited;

        /// <summary>
        /// starts process of opening ISaGRAF
        /// </summary>
        public bool Start()
        {
            ProcessStartInfo info = new ProcessStartInfo();

            info.WorkingDirectory = _isaGrafDirectory;
            info.FileName = "DPM.exe";
            info.WindowStyle = ProcessWindowStyle.Normal;
            info.Arguments =  string.Format("\"{0}\"",_databasePath);

            // Entered before the process starts, so DPM.exe launches inside the whitelisting
            // scope.
            _whitelistScope.Enter();

            try
            {
                _logger.Info("Opening ISaGRAGF");
                IsaGrafProcess = Process.Start(info);
                if (IsaGrafProcess == null)
                {
                    _whitelistScope.Leave();
                    return false;
                }

                //Workaround for loading issues with the PRO (newly compiled) file
                IsaGrafPropi.Proload();
                
                //wait while its loading.
                int count = 0;
                // Polls every 400 ms until the process answers window messages; 75 polls is about
                // 30 seconds. An exited or null process ends the wait at once rather than timing
                // out.
                while (IsaGrafProcess != null && !IsaGrafProcess.HasExited && !IsaGrafProcess.Responding)
                {
                    count++;
                    Thread.Sleep(400);
                    
                    //Give up after about 30 seconds of not responding
                    if (count >= 75)
                    {
                        // The whitelist scope entered above is not left on this path, and no
                        // monitor thread is started, so the caller must handle the timeout.
                        return false; //want the caller to be responsibile for disabling asynchronous
                    }
                }

                // WaitForInputIdle throws InvalidOperationException for an exited process, so it
                // is only called while the process is still running.
                if (IsaGrafProcess != null && !IsaGrafProcess.HasExited)
                    IsaGrafProcess.WaitForInputIdle();

                IsaGrafPropi.RootRefresh();
                IsaGrafPropi.WaitWhileReadOnly(false);

                // The monitor thread owns the rest of the whitelist scope from here on; it leaves
                // the scope only after the project has been reloaded.
                Thread t = new Thread(MonitorIsaGraf) { Name = "IsaGrafPropi.MonitorIsaGraf from StartIsaGraf" };
                t.Start(_databasePath);

                return true;
            }
            catch (InvalidOperationException ex)
            {
                // Leaving here balances the Enter above, because no monitor thread will run to
                // leave the scope later.
                _whitelistScope.Leave();
                var message = ex.Message;

                return false;
            }
            catch (Exception)
            {
                _whitelistScope.Leave();
                throw;
            }
        }

        /// <summary>
        /// monitors the ISaGRAF database passed in.
        /// </summary>
        private void MonitorIsaGraf(object path)
        {
            //Make sure the database is already in Read-Only Mode (WAIT) before we continue to the rest of the app.
            IsaGrafPropi.SetReadOnly(true);
            
            //Wait until IsaGRAF (DPM.exe) is closed
            while (!IsaGrafProcess.HasExited)
            {
                Thread.Sleep(100);

                // A crash dialog is matched by its window title, so only error windows raised for
                // DPM are closed.
                Process[] werFault = Process.GetProcessesByName("WerFault"); //"System.Diagnostics.Process.start" works with "WerFault.exe" but process list finds just "WerFault" and everything is lower case

                //iterate thru list looking for the ISaGRAF Window
                foreach (Process process in werFault)
                {
                    if (process.MainWindowTitle == "DPM")
                    {
                        //Just kill off both process as we are just trying to close the program anyway
                        Process[] dpm = Process.GetProcessesByName("DPM");
                        // When several DPM processes run, only the first one returned is killed.
                        Process dpmProcess = dpm.Length > 0 ? dpm[0] : null;

                        KillProcess(dpmProcess, "DPM crashed while terminating - had to kill it not to cause an error message");
                        KillProcess(process, "Also closing ISaGRAF's error window!...");
                    }
                }
                // This extra pause while any error-reporting process exists gives DPM time to
                // finish loading before the next check.
                if (werFault.Length > 0)
                {
                    //Make sure that we don't kill DPM while it's still loading
                    Thread.Sleep(100);
                }
            }

            StaticLogger.Info("ISaGRAF closed.");

            //Load UIO or PRO

            Thread.Sleep(10);
            // Reloading happens only after DPM has exited, so the project files are no longer
            // being written when they are read.
            _rtuLoader.LoadRtu((string)path, _whitelistScope);


            //At this point we always need to have ISaGRAF Read-Only Mode set to false, so it is always in that state and 
            //we are not concerned about it anywhere else.
            IsaGrafPropi.SetReadOnly(false);

            //Leave whitelisting only after ISaGRAF is completely closed and the RTU has been loaded.
            _whitelistScope.Leave();
        }

        /// <summary>
        /// Kills a process, handling the process reference being null and ignoring errors
        /// </summary>
        /// <param name="process">process to kill, may be null</param>
        /// <param name="message">description of the reason for the kill</param>
        private static void KillProcess(Process process, string message)
        {
            if (process != null)
            {
                try
                {
                    // Kill can fail when the process has already exited or access is denied; such
                    // failures are ignored because the goal is only to close it.
                    process.Kill();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
