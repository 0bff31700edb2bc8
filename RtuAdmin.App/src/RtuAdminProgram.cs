/*
 * Starts the WinForms application on a thread it names as the UI thread. It prepares folders and
 * logging, hooks handlers for unhandled exceptions, logs startup details, and runs
 * ToolboxApplication until it returns. Any exception escaping Run is logged, flushed and rethrown.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using NLog;
using Zalnemex.Utilities.Logging;
using ILogger = Zalnemex.Utilities.Logging.ILogger;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Utilities;
using RtuAdmin.Revision;

namespace RtuAdmin.App
{
	public static class RtuAdminProgram
	{
		/// <summary>
		/// The thread name is the only marker of the UI thread, so both assertions work only after
		/// Run has named the current thread.
		/// </summary>
		private const string MainUiThreadName = "MainUI";
		/// <summary>
		/// Set once in Run; the exception handlers read it.
		/// </summary>
		private static ILogger Logger;

		[STAThread]
		public static void Run(string[] args)
		{
			try
			{
				Thread.CurrentThread.Name = MainUiThreadName;

				var folders = new ApplicationFolders();
				folders.Initialise();

				Logger = CseLogger.GetRootLogger("App");

				Application.ThreadException += ThreadException;
				// WinForms requires this call before any control is created, so it must stay ahead
				// of ToolboxApplication.Run.
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
				AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

				Logger.Info("-------- Application starting --------");
				var revisionInfo = new ApplicationRevisionInfo();
				Logger.Info("{0} {1}. File version {2}", revisionInfo.ProductName, revisionInfo.InformationalVersion,
					revisionInfo.FileVersion);
				Logger.Debug("UTC time: {0}", DateTime.UtcNow.ToShortTimeString());
				Logger.Info("Host: {0}", Environment.MachineName);

				new ToolboxApplication(Logger).Run(args);

				Logger.Info("-------- Application closed --------");
			}
			catch (Exception e)
			{
				// Logger is still null if the failure happened before it was set, so this call then
				// throws in its place.
				Logger.ErrorException("Exception thrown.", e);
				LogManager.Flush();
				// A bare rethrow keeps the original stack trace.
				throw;
			}
		}

		public static void AssertIsRunningInUiThread()
		{
			if (Thread.CurrentThread.Name != MainUiThreadName)
			{
				throw new RtuAdminException("UI thread required.");
			}
		}

		public static void AssertIsNotRunningInUiThread()
		{
			if (Thread.CurrentThread.Name == MainUiThreadName)
			{
				throw new RtuAdminException("Should not be running in the UI thread.");
			}
		}

		private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Logger.ErrorException("Un-handled current domain exception.", (Exception) e.ExceptionObject);
			// Flushing here ensures buffered log entries are written before the process may
			// terminate.
			LogManager.Flush();
		}

		private static void ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Logger.ErrorException("Thread exception.", e.Exception);
			LogManager.Flush();
		}
	}
}
