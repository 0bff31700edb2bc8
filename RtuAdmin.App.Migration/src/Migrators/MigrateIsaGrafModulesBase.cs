/*
 * Base for migrators that visit every ISaGRAF module folder listed in a project database. Migrate
 * first builds three lookups from the project tables: slot id to RTU id, RTU id to RTU type, and
 * slot id plus component number to module type. Then, for each module row, it resolves the RTU and
 * calls MigrateModule when the subclass's ModuleRequiresMigration accepts the folder. The
 * protected helpers read those lookups, so they work only once Migrate has filled them.
 * GetModuleProjectConnectionString points at the module's own PRJLIBRARY.MDB under the project
 * path.
 */
using System.Data;
using Zalnemex.Utilities.Logging;
using System.Collections.Generic;
using System.Data.OleDb;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Migration.Exceptions;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Base class for migrating ISaGraf Modules
    /// </summary>
    public abstract class MigrateIsaGrafModulesBase
    {
        private readonly string _projectPath;
        protected readonly ILogger Logger;
        /// <summary>
        /// These three lookups are null until Migrate fills them, and each call to Migrate rebuilds
        /// them.
        /// </summary>
        private Dictionary<int, RtuTypes> _rtuIdToTypeLookup;
        private Dictionary<int, int> _projectSlotIdToRTULookup;
        private Dictionary<int, Dictionary<int, RTUModuleType>> _projectSlotIdToModuleType;

        /// <summary>
        /// Returns true if the module needs to migrated (ie of a specified type or version)
        /// </summary>
        protected abstract bool ModuleRequiresMigration(string moduleIsaGrafFolderName,
            MigratingProjectConnection conn);

        protected MigrateIsaGrafModulesBase(string projectPath, ILogger logger)
        {
            _projectPath = projectPath;
            Logger = logger;
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            // The lookups are built before the loop because overrides of MigrateModule query them
            // through the helpers.
            _projectSlotIdToRTULookup = conn.GetSlotIdToRTULookup();
            _rtuIdToTypeLookup = GetRTUIdToTypeLookup(conn);
            _projectSlotIdToModuleType = GetSlotAndComponentNumToComponentType(conn);

            DataRowCollection rows = GetIsaGrafModuleRows(conn);

            foreach (DataRow row in rows)
            {
                var projectSlotId = (int) row["SlotID"];
                var moduleIsaGrafFolderName = (string) row["Val"];

                // A slot with no RTU entry throws KeyNotFoundException and stops the whole
                // migration.
                int rtuId = _projectSlotIdToRTULookup[projectSlotId];
                string rtuName = conn.GetRtuName(rtuId);
                string rtuIsaGrafName = conn.GetRtuIsaGrafName(rtuId);

                // The result of MigrateModule is not used here.
                if (ModuleRequiresMigration(moduleIsaGrafFolderName, conn))
                {
                    Logger.Debug("Migrating RTU '{0}' module at {1}.", rtuName, moduleIsaGrafFolderName);
                    MigrateModule(rtuName, rtuIsaGrafName, moduleIsaGrafFolderName, projectSlotId, conn);
                }
                else
                {
                    Logger.Debug("Skiped, migrating module at {0}.", moduleIsaGrafFolderName);
                }
            }
        }

        private DataRowCollection GetIsaGrafModuleRows(MigratingProjectConnection conn)
        {
            return conn.GetModuleIsaGrafFolderRows();
        }
        
        /// <summary>
        /// Keyed by project-wide slot id; an unknown slot or component number throws
        /// KeyNotFoundException.
        /// </summary>
        protected RTUModuleType GetG30ModuleType(int projectSlotId, int componentNumber)
        {
            return _projectSlotIdToModuleType[projectSlotId][componentNumber];
        }

        /// <summary>
        /// Converts a slot number that is relative to the RTU into the project SlotID by joining
        /// Slot to its backplane row. It then reads the same component map that GetG30ModuleType
        /// uses.
        /// </summary>
        protected RTUModuleType GetCp30ModuleType(int rtuId, int rtuSlotNumber, int componentNumber, MigratingProjectConnection conn)
        {
            var rows =
                GetRows(
                    string.Format(
                        @"SELECT s.SlotID FROM Slot as s
      inner join BP as bp on bp.BPID = s.BPID
      where bp.RTUID = {0} and s.SlotNumber = {1}", rtuId, rtuSlotNumber), conn);

            // Zero matching slots and several matching slots both fail, so the slot number must be
            // unique within the RTU.
            if (rows.Count != 1)
            {
                var msg = string.Format("Unable to find slot for RTU ID {0} in slot {1}.", rtuId, rtuSlotNumber);

                Logger.Error(msg);

                throw new RaMigrationException(msg);
            }

            var projectSlotId = (int) rows[0]["SlotID"];

            try
            {
                return _projectSlotIdToModuleType[projectSlotId][componentNumber];
            }
            catch (KeyNotFoundException exception)
            {
                // The missing key is logged in detail, but the thrown exception carries only a
                // general message.
                Logger.ErrorException("Exception while reading module type.", exception);

                throw new RaMigrationException("There was an error migrating this project to the current version.");
            }
        }

        protected int GetRtuId(int moduleSlotId)
        {
            return _projectSlotIdToRTULookup[moduleSlotId];
        }

        protected RtuTypes GetRtuType(int rtuId)
        {
            return _rtuIdToTypeLookup[rtuId];
        }

        private Dictionary<int, RtuTypes> GetRTUIdToTypeLookup(
            MigratingProjectConnection conn)
        {
            return conn.MapFields<RtuTypes>("RTUID", "RTUType", "RTU");
        }

        protected DataRowCollection GetRows(string sql, MigratingProjectConnection conn)
        {
            return DbUtil.GetRows(sql, conn.OleDbConnection);
        }

        private Dictionary<int, Dictionary<int, RTUModuleType>> GetSlotAndComponentNumToComponentType(
            MigratingProjectConnection conn)
        {
            // Placeholder components are excluded. Rows (5, 0, X) and (5, 1, Y) give {5: {0: X, 1:
            // Y}}, and a repeated pair of slot and component number makes Add throw.
            var retVal = new Dictionary<int, Dictionary<int, RTUModuleType>>();

            DataRowCollection slotIdAndType =
                GetRows(
                    string.Format(
                        @"SELECT [SlotID], [ComponentType], [ComponentNumber] FROM [Component] where [ComponentType] <> {0}",
                        (int)RTUModuleType.ctRTU_Placeholder), conn);

            foreach (DataRow row in slotIdAndType)
            {
                int slotId = (int) row["SlotID"];
                int componentNumber = (int) row["ComponentNumber"];
                var componentType = (RTUModuleType) row["ComponentType"];

                if (retVal.ContainsKey(slotId) == false)
                {
                    retVal.Add(slotId, new Dictionary<int, RTUModuleType>());
                }

                retVal[slotId].Add(componentNumber, componentType);
            }

            return retVal;
        }

        /// <summary>
        /// The default does nothing and returns false; overrides may call it first.
        /// </summary>
        protected virtual bool MigrateModule(string rtuName, string rtuIsaGrafName, string moduleIsaGrafFolderName, int moduleSlotId, MigratingProjectConnection conn)
        {
            return false;
        }

        protected string GetModuleProjectConnectionString(string rtuIsaGrafName, string moduleIsaGrafFolderName)
        {
            // With project path C:\P, RTU ISaGRAF name R1 and folder M2 this yields
            // C:\P\ISaGRAF\R1\M2\PRJLIBRARY.MDB. OLE DB Services=-4 turns off pooling and
            // transaction auto-enlistment.
            return
                string.Format(
                    @"Provider=Microsoft.Jet.OLEDB.4.0; OLE DB Services=-4; Data Source={0}\ISaGRAF\{1}\{2}\PRJLIBRARY.MDB",
                    _projectPath, rtuIsaGrafName, moduleIsaGrafFolderName);
        }
    }
}
