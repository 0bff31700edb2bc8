/*
 * Reconciles the RTU folders under a project's ISaGRAF directory with the folder names stored for
 * each RTU in the project database. Migrate first removes every disk folder that an RTU names
 * exactly, and keeps path-to-RTUID entries for RTUs whose folder is absent. Three
 * RegexMatchStrategy passes then work on both shared dictionaries, either renaming a disk folder
 * or rewriting an RTU's stored name. RTUs still unmatched are reported as one error, and disk
 * folders still left over are deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Migration.Exceptions;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator000400RtuISaGRAFDirectoriesCheck : IDatabaseMigrator
	{
		readonly string _projectPath;
		readonly IReport _report;
		readonly ILogger _logger;

		public Migrator000400RtuISaGRAFDirectoriesCheck(string projectPath, IReport report, ILogger logger)
		{
			_projectPath = projectPath;
			_report = report;
			_logger = logger;
		}

		#region IDatabaseMigrator Members

		public virtual string Description
		{
			get { return "Check RTU ISaGRAF folder names."; }
		}

		public virtual SchemaVersion ToVersion
		{
			get { return new SchemaVersion(0, 4, 0); }
		}

		public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
		{
			string isaGraphFolder = conn.GetISaGRAFDirectory(_projectPath);
			IDictionary<string, int> unmatchedFolders = GetAllExistingISaGRAFFolders(isaGraphFolder);

			// Must run before the passes, since it strips exactly matched disk folders and builds
			// the RTU side that they compare against.
			IDictionary<string, int> unmatchedRtuFolders = FindUnmatchedRtuFolders(conn, isaGraphFolder, unmatchedFolders);
			var changeRtuISaGRAFFolderAction = new ChangeRtuISaGRAFFolderAction(unmatchedRtuFolders, conn, isaGraphFolder, _logger);

			// The result group is the path minus a final dot-and-digits suffix:
			// '...\ISaGRAF\Pump.3' gives '...\ISaGRAF\Pump', while a name with no such suffix does
			// not match.
			var duplicateCapture = new RegexFormatter(@"^(?<result>.*)(?:\.\d+)$");
			bool matched = RunStrategies(unmatchedFolders, unmatchedRtuFolders, duplicateCapture, OnFolderMatchesRtu, changeRtuISaGRAFFolderAction.OnRtuMatchesFolder);

			if (unmatchedRtuFolders.Count > 0)
			{
				_report.Error("Could not find project folders for {0} RTUs. Please contact support.", unmatchedRtuFolders.Count);
			}

			foreach (string orphanRtuFolder in unmatchedFolders.Keys)
			{
				DeleteRtuFolder(orphanRtuFolder);
			}
		}

		/// <summary>
		/// Polls every 10 ms for up to 30 s until the folder stops showing as existing. Every
		/// failure, including the timeout thrown below, is caught, logged and reported, so the
		/// remaining folders are still attempted.
		/// </summary>
		private void DeleteRtuFolder(string orphanRtuFolder)
		{
			_logger.Debug("Deleting orphaned RTU folder '{0}'.", orphanRtuFolder);

			try
			{
				Directory.Delete(orphanRtuFolder, true);

				var sw = Stopwatch.StartNew();
				TimeSpan maxWaitTime = TimeSpan.FromSeconds(30);

				while(sw.Elapsed < maxWaitTime)
				{
					if(!Directory.Exists(orphanRtuFolder))
					{
						sw.Stop();
						break;
					}
					Thread.Sleep(10);
				}

				if(sw.Elapsed >= maxWaitTime)
				{
					throw new RaMigrationException(string.Format("Unable to delete folder '{0}'.", orphanRtuFolder));
				}
			}
			catch (Exception ex)
			{
				_logger.ErrorException("Exception while removing orphaned RTU folders.", ex);
				_report.Error("Could not remove unused folder '{0}'.", orphanRtuFolder);
			}
		}

		/// <summary>
		/// The first two passes swap the dictionaries and pass the suffix formatter with
		/// NullFormatter, while the third uses the suffix formatter for both sides. Because |= is
		/// used, every pass runs even after an earlier one matches.
		/// </summary>
		private bool RunStrategies(IDictionary<string, int> unmatchedFolders, IDictionary<string, int> unmatchedRtuFolders, RegexFormatter formatter, Action<string, string> onLhsMatchAction, Action<string, string> onRhsMatchAction)
		{
			bool matched = false;
			matched |= new RegexMatchStrategy(unmatchedFolders, unmatchedRtuFolders, formatter, new NullFormatter(), onLhsMatchAction, _report, _logger).Run();
			matched |= new RegexMatchStrategy(unmatchedRtuFolders, unmatchedFolders, formatter, new NullFormatter(), onRhsMatchAction, _report, _logger).Run();
			matched |= new RegexMatchStrategy(unmatchedRtuFolders, unmatchedFolders, formatter, formatter, onRhsMatchAction, _report, _logger).Run();
			return matched;
		}

		#endregion

		void OnFolderMatchesRtu(string existingFolder, string newFolderName)
		{
			_logger.Debug("Renaming ISaGRAF folder to match database");
			var folderInfo = new DirectoryInfo(existingFolder);
			folderInfo.MoveTo(newFolderName);
		}

		static IDictionary<string, int> GetAllExistingISaGRAFFolders(string isaGraphFolder)
		{
			var foldersFound = new Dictionary<string, int>();

			// Gives full paths, so RTU names are combined with the same root before lookup. Throws
			// if the root is missing.
			string[] allIsaGraphFolders = Directory.GetDirectories(isaGraphFolder);
			foreach (string folderName in allIsaGraphFolders)
			{
				foldersFound.Add(folderName, -1);
			}

			return foldersFound;
		}

		/// <summary>
		/// Keys use the default case-sensitive comparer, so 'Rtu1' on disk does not satisfy 'RTU1'.
		/// If two RTUs name one existing folder, the second is recorded as missing; two missing
		/// RTUs with one name make Add throw.
		/// </summary>
		IDictionary<string, int> FindUnmatchedRtuFolders(MigratingProjectConnection conn, string isaGraphFolder, IDictionary<string, int> unmatchedFolders)
		{
			var rtusUnmatchingFolders = new Dictionary<string, int>();

			foreach (DataRow rtusRow in conn.GetRtuRows())
			{
				int rtuId = (int)rtusRow["RTUID"];
				string rtuIsaGrafFolderName = Path.Combine(isaGraphFolder, conn.GetRtuIsaGrafName(rtuId));

				if (unmatchedFolders.ContainsKey(rtuIsaGrafFolderName))
				{
					unmatchedFolders.Remove(rtuIsaGrafFolderName);
				}
				else
				{
					_logger.Warn("Expected RTU {0} folder '{1}' does not exist.", rtuId, rtuIsaGrafFolderName);
					rtusUnmatchingFolders.Add(rtuIsaGrafFolderName, rtuId);
				}
			}

			return rtusUnmatchingFolders;
		}

		#region Nested type: ChangeRtuISaGRAFFolderAction

		private class ChangeRtuISaGRAFFolderAction
		{
			readonly IDictionary<string, int> _rtuByFolderLookup;
			readonly MigratingProjectConnection _conn;
			readonly string _isaGraphFolder;
			readonly ILogger _logger;

			public ChangeRtuISaGRAFFolderAction(IDictionary<string, int> rtuByFolderLookup, MigratingProjectConnection conn, string isaGraphFolder, ILogger logger)
			{
				_rtuByFolderLookup = rtuByFolderLookup;
				_conn = conn;
				_isaGraphFolder = isaGraphFolder;
				_logger = logger;
			}

			public void OnRtuMatchesFolder(string rtuFolder, string existingFolder)
			{
				// Root 'C:\P\ISaGRAF' and folder 'C:\P\ISaGRAF\Pump.3' give 'Pump.3', which
				// becomes the name stored for the RTU looked up below.
				string isagraphName = existingFolder.Substring(_isaGraphFolder.Length).TrimStart('\\');
				_logger.Debug("Changing RTU ISaGRAF folder name in database to match existing folder: '{0}'", isagraphName);
				int rtuId = _rtuByFolderLookup[rtuFolder];
				_conn.UpdateRtuISaGRAFFolder(rtuId, isagraphName);
			}
		}

		#endregion
	}
}
