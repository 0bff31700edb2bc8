/*
 * Runs the ISaGRAF command-line tool plci.exe against a working copy of a project's PrjLibrary.mdb
 * and then copies the result back. Update calls CopyIn, DoUpdate and CopyOut in that order and
 * stops at the first one that returns false. Each failure leaves a message in the static Error
 * field. CopyIn makes a fresh working folder under the ISaGRAF projects directory and places the
 * tdb file as updater.txt in the ISaGRAF directory, where plci.exe is started with that folder
 * name and that file. Every call shares Error and the single updater.txt location.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
  public class IsaGrafUpdater
  {
    #region Constants and Fields

    const string Baseupdaterfolder = "ToolboxUpdater";

    /// <summary>
    /// Message of the last failure; Update resets it to null at the start of each run.
    /// </summary>
    public static string Error = "";
    static string PLCI = IsaGrafPropi.GetIsaGrafDirectory() + "\\plci.exe";


    static string PRJLIBRARY = "PrjLibrary.mdb";
    static string UPDATERTDB = "updater.txt";

    private static readonly ILogger _staticLogger = CseLogger.GetRootLogger("ISaGRAF.Updater");
    #endregion

    #region Public Methods and Operators

    public static bool Update(string projectPath, string tdbPath)
    {
      _staticLogger.Debug("Updating project '{0}'.", projectPath);

      // CopyIn sets this to a folder name relative to the projects directory, and both DoUpdate
      // and CopyOut rebuild paths from it.
      string updateFolder = "";

      Error = null;
      bool result = false;
      result = IsaGrafUpdater.CopyIn(projectPath, tdbPath, out updateFolder);
      if (result) {
        result = IsaGrafUpdater.DoUpdate(updateFolder);
        if (result) {
          result = IsaGrafUpdater.CopyOut(projectPath, updateFolder);
        }
      }
      return result;
    }

    #endregion

    #region Helpers

    static bool CopyIn(string projectPath, string tdbPath, out string updateFolder)
    {
      bool result = false;

      string prjLibraryFile = null;
      string updateTdbFile = "";
      updateFolder = null;

      if (projectPath != null && Directory.Exists(projectPath)) {
        if (tdbPath != null && File.Exists(tdbPath)) {
          try {

            //
            // Clean out all old copies
            //
            string projectsFolder = IsaGrafPropi.GetIsaGrafProject51Directory();
            string folder = projectsFolder + "\\" + Baseupdaterfolder;

            // Removes leftover folders named ToolboxUpdater1 to ToolboxUpdater19 before a new
            // working folder is made.
            for (int i = 1; i < 20; i++) {
              FileUtil.DeleteFolder(folder + i);
            }

            //
            // Make a new updater folder
            //
            updateFolder = FileUtil.UniqueFilename(Baseupdaterfolder, projectsFolder);
            folder = projectsFolder + "\\" + updateFolder;
            Directory.CreateDirectory(folder);

            //
            // Copy project and tdb to new folder
            //
            prjLibraryFile = folder + "\\" + PRJLIBRARY;
            string sourcePrjLibraryFile = projectPath + "\\" + PRJLIBRARY;

            if (File.Exists(sourcePrjLibraryFile)) {
              File.Copy(sourcePrjLibraryFile, prjLibraryFile, true);
              if (File.Exists(tdbPath)) {
                // The tdb always goes to this fixed name in the ISaGRAF directory rather than the
                // working folder, which matches the -F argument built in DoUpdate.
                updateTdbFile = IsaGrafPropi.GetIsaGrafDirectory() + "\\" + UPDATERTDB;
                File.Copy(tdbPath, updateTdbFile, true);
                if (File.Exists(updateTdbFile)) {
                  result = true;
                }
                else {
                  Error = "\"" + updateTdbFile + "\" not found.";
                }
              }
              else {
                Error = "\"" + prjLibraryFile + "\" not found.";
              }
            }
            else {
              Error = "\"" + sourcePrjLibraryFile + "\" not found.";
            }
          }
          catch (Exception exc) {
            // Any exception during the copying, such as a locked or missing file, becomes a false
            // result with its message in Error.
            _staticLogger.ErrorException("Exception while updating ISaGRAF.", exc);
            Error = exc.Message;
          }
        }
        else {
          Error = "\"" + tdbPath + "\" not found.";
        }
      }
      else {
        Error = "\"" + projectPath + "\" not found.";
      }
      return result;
    }

    static bool CopyOut(string projectPath, string updateFolder)
    {
      bool result = false;

      try {
        string prjLibraryFile = IsaGrafPropi.GetIsaGrafProject51Directory() + "\\" + updateFolder + "\\" + PRJLIBRARY;
        if (File.Exists(prjLibraryFile)) {
          // Overwrites the project's own PrjLibrary.mdb with the updated copy; the working folder
          // is not deleted here.
          File.Copy(prjLibraryFile, projectPath + "\\" + PRJLIBRARY, true);
          result = true;
        }
        else {
          Error = "\"" + prjLibraryFile + "\" not found.";
        }
      }
      catch (Exception exc) {
        _staticLogger.ErrorException("Exception while outputting ISaGRAF update.", exc);
        Error = exc.Message;
      }
      return result;
    }

    static bool DoUpdate(string updateFolder)
    {
      bool result = false;

      ProcessStartInfo psi = new ProcessStartInfo();
      psi.WorkingDirectory = IsaGrafPropi.GetIsaGrafDirectory();
      psi.FileName = "plci.exe";
      psi.WindowStyle = ProcessWindowStyle.Normal;
      // For a working folder named ToolboxUpdater3 the arguments are "ToolboxUpdater3
      // -Fupdater.txt". The tool runs in the ISaGRAF directory, so it finds updater.txt there.
      psi.Arguments = updateFolder + " -F" + UPDATERTDB;
      try {
        var process = Process.Start(psi);
        if (process != null) {
          int timeout = 0;
          // Polls every 400 ms for up to 100 rounds, about 40 seconds, and then gives up without
          // stopping the process.
          while (!process.HasExited && (timeout++ < 100)) {
            Thread.Sleep(400);
          }
          if (timeout >= 100) {
            result = false;
            Error = "Timed out attempting to update project.";
          }
          else {
            result = true;
          }
          // Closes any process whose main window title starts with PLCI.LOG, whether the run timed
          // out or exited normally.
          foreach (Process p in Process.GetProcesses()){
            if (p.MainWindowTitle.StartsWith("PLCI.LOG")) {
              p.Kill();
            }
          }
        }
      }
      catch (Exception exc) {
        _staticLogger.ErrorException("Exception while running the ISaGRAF update.", exc);
        Error = exc.Message;
      }
      return result;
    }

    #endregion
  }
}
