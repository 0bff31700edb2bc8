/*
 * Reconciles module rows in the project database with the module folders that exist under each
 * RTU's ISaGRAF directory. It gathers all module folders on disk, then strikes out every folder
 * that a module row names. Rows whose folder is absent are collected together with their component
 * ids. Three RegexMatchStrategy passes then try to pair the leftovers, first by renaming a folder
 * on disk to a module's expected path and then by pointing a module row at an existing folder,
 * once plainly and once with the trailing "_n" pattern applied on both sides. Whatever is still in
 * either map afterwards is reported.
 */
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Check's which Module's have broken ISaGRAF session reference and restores them 
    /// Helps to upgrade older projects.
    /// </summary>
    public class Migrator000410ModuleISaGRAFDirectoriesCheck : IDatabaseMigrator
    {
        private readonly string _projectPath;
        private readonly IReport _report;
        private readonly ILogger _logger;

        public Migrator000410ModuleISaGRAFDirectoriesCheck(string projectPath, IReport report, ILogger logger)
        {
            _projectPath = projectPath;
            _report = report;
            _logger = logger;
        }

        public virtual string Description
        {
            get { return "Check Module ISaGRAF folder names."; }
        }

        public virtual SchemaVersion ToVersion
        {
            get { return new SchemaVersion(0, 4, 10); }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            bool updated = false;

            // Root ISaGRAF directory that holds one folder per RTU.
            string isaGraphFolder = conn.GetISaGRAFDirectory(_projectPath);

            #region Fetch various values

            // Only the keys, which are full folder paths, matter; every value is -1.
            IDictionary<string, int> rtuFolders = GetAllExistingISaGRAFFolders(isaGraphFolder, conn);
            // Must run after the scan, because it removes each claimed folder from rtuFolders and
            // leaves only folders that no module names.
            IDictionary<string, int> missingModuleFolders = FindUnmatchedModuleFolders(conn, rtuFolders);

            // Shares the missingModuleFolders instance so that the callback can turn a module's
            // expected path back into its component id.
            ChangeModuleISaGRAFFolderAction action = new ChangeModuleISaGRAFFolderAction(missingModuleFolders,
                                                                                         conn, _logger);

            // Captures the text before a final underscore-and-digits suffix, so "...\PUMP_2" gives
            // "...\PUMP"; a name without such a suffix does not match.
            RegexFormatter duplicateCapture = new RegexFormatter(@"^(?<result>.*)(?:_\d+)$");

            #endregion

            // Perform matching process

            updated |= new RegexMatchStrategy(rtuFolders, missingModuleFolders, duplicateCapture, new NullFormatter(),
                                              OnFolderMatchesModule, _report, _logger).Run();

            // The pass before this one renames folders on disk through OnFolderMatchesModule. This
            // pass leaves the folders alone and rewrites the module's folder name in the database
            // instead.
            updated |= new RegexMatchStrategy(missingModuleFolders, rtuFolders, duplicateCapture, new NullFormatter(),
                                              action.OnModuleMatchesFolder, _report, _logger).Run();

            // Same direction and callback as the previous pass, but the suffix pattern is also
            // used as the second formatter.
            updated |= new RegexMatchStrategy(missingModuleFolders, rtuFolders, duplicateCapture, duplicateCapture,
                                              action.OnModuleMatchesFolder, _report, _logger).Run();


            // These counts are read after all three passes, from the same map instances the passes
            // were given.
            if (missingModuleFolders.Count > 0)
            {
                _report.Error("Could not find project folders for {0} modules. Please contact support.", missingModuleFolders.Count);
            }

            if (rtuFolders.Count > 0)
            {
                _report.Warn("There are {0} folders in the project that do match any modules. These may have been manually added but they should be checked.",
                    rtuFolders.Count);
            }
        }

        private void OnFolderMatchesModule(string existingFolder, string newFolderName)
        {
            _logger.Debug("Renaming ISaGRAF folder to match database");

            // MoveTo receives the module's expected full path as the destination and throws if
            // something already exists there.
            DirectoryInfo directoryInfo = new DirectoryInfo(existingFolder);

            directoryInfo.MoveTo(newFolderName);
        }

        /// <summary>
        /// An RTU whose folder does not exist on disk is skipped.
        /// </summary>
        private static IDictionary<string, int> GetAllExistingISaGRAFFolders(string isaGraphFolder, MigratingProjectConnection conn)
        {
            var rowDictionary = new Dictionary<string, int>();

            foreach (DataRow row in conn.GetRtuRows())
            {
                int currentRtuId = (int)row["RTUID"];

                string rtuFolder = Path.Combine(isaGraphFolder, conn.GetRtuIsaGrafName(currentRtuId));

                // An RTU without a folder on disk adds no entries here.
                if (!System.IO.Directory.Exists(rtuFolder))
                {
                    continue;
                }

                foreach (var moduleFolder in System.IO.Directory.GetDirectories(rtuFolder))
                {
                    // Add throws if the same path appears twice, for example when two RTUs share
                    // an ISaGRAF name.
                    rowDictionary.Add(moduleFolder, -1);
                }
            }

            return rowDictionary;
        }

        /// <summary>
        /// Mutates unmatchedFolders as a side effect, removing every path that a module row names.
        /// </summary>
        private IDictionary<string, int> FindUnmatchedModuleFolders(MigratingProjectConnection conn, IDictionary<string, int> unmatchedFolders)
        {
            Dictionary<int, int> projectSlotIdToRTULookup = conn.GetSlotIdToRTULookup();

            var missingFolders = new Dictionary<string, int>();

            foreach (DataRow componentRow in conn.GetModuleIsaGrafFolderRows())
            {
                int componentId = (int)componentRow["ComponentID"];
                int moduleSlotId = (int)componentRow["SlotID"];

                // Every module slot must map to an RTU, or KeyNotFoundException ends the
                // migration.
                int rtuId = projectSlotIdToRTULookup[moduleSlotId];

                // For a hit, this path must have the same string form as the paths from
                // Directory.GetDirectories, since the keys compare with the default case-sensitive
                // comparer.
                var rtuFolder = conn.GetRtuDirectory(_projectPath, rtuId);

                var rtuModuleFolderFullPath = Path.Combine(rtuFolder, (string)componentRow["Val"]);

                // check if the rtu module folder exists and remove it from the dictionary
                if (unmatchedFolders.ContainsKey(rtuModuleFolderFullPath))
                {
                    unmatchedFolders.Remove(rtuModuleFolderFullPath);
                }
                else
                {
                    _logger.Warn("Expected module folder '{1}' does not exist.", componentId, rtuModuleFolderFullPath);

                    // Two module rows that expect the same path make Add throw.
                    missingFolders.Add(rtuModuleFolderFullPath, componentId);
                }
            }

            return missingFolders;
        }

        /// <summary>
        /// Callback for the second and third passes; it turns a matched module path into a database
        /// update of that component's folder name.
        /// </summary>
        private class ChangeModuleISaGRAFFolderAction
        {
            private readonly IDictionary<string, int> _componentByFolderLookup;
            private readonly MigratingProjectConnection _conn;
            private readonly ILogger _logger;

            public ChangeModuleISaGRAFFolderAction(IDictionary<string, int> componentByFolderLookup,
                MigratingProjectConnection conn, ILogger logger)
            {
                _componentByFolderLookup = componentByFolderLookup;
                _conn = conn;
                _logger = logger;
            }

            public void OnModuleMatchesFolder(string rtuFolder, string existingFolder)
            {
                // Keeps only the last path segment, so "C:\P\ISaGRAF\R1\PUMP_2\" gives "PUMP_2";
                // the trailing backslash is trimmed first so that the last part is not empty.
                var pathParts = existingFolder.TrimEnd('\\').Split('\\');

                string newFolderName = pathParts[pathParts.Length - 1];

                _logger.Debug("Changing Module ISaGRAF folder name in database to match existing folder: '{0}'", newFolderName);

                // The first argument is a key of the missing-module map, that is the module's
                // expected path, not an RTU folder.
                int componentId = _componentByFolderLookup[rtuFolder];

                _conn.UpdateModuleISaGRAFFolder(componentId, newFolderName);
            }
        }
    }
}
