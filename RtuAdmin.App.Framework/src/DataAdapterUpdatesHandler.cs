/*
 * Keeps in-memory entities in step with rows that an OleDb data adapter has just written. Each
 * public handler has the signature of the adapter's RowUpdated event for one table. Most of them
 * pass the row, its key column and the matching repository to the private generic OnRowUpdate.
 * That method finds the entity by the row's current key, copies the row into it, swaps a newly
 * inserted row's key for the identity the database assigned, and then reloads the entity. The
 * group, network list, protocol and param handlers only swap the key. The component handler also
 * rewrites references to a new component's key in the other tables of the same DataSet.
 */
using System.Data;
using System.Data.OleDb;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework
{
    public class DataAdapterUpdatesHandler
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly ILogger _logger;

        public DataAdapterUpdatesHandler(IEntityRepositories entityRepositories, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _logger = logger.GetChild("DataAdapter");
        }

        /// <summary>
        /// Reads the row's key as an int; the cast throws if the column is DBNull or holds another
        /// type. It then looks up the entity with that persistence id and copies the row's values
        /// into it. For an inserted row this runs before the key is replaced, so the lookup uses
        /// the row's provisional key.
        /// </summary>
        public static T InteropSynchronise<T>(DataRow row, string primaryKeyColumnName,
            IRepository<T> entityRepository) where T : IEntity, IDatabaseEntity<T>
        {
            var rowId = (int)row[primaryKeyColumnName];
            var entity = entityRepository.GetByPersistenceId(rowId);
            entity.SynchroniseFromRow(row);
            return entity;
        }

        public static void OnRowUpdate(string keyColumnName, OleDbRowUpdatedEventArgs e)
        {
            if (e.Row.RowState == DataRowState.Added)
            {
                using (var cmd = new OleDbCommand("SELECT @@IDENTITY", e.Command.Connection))
                {
                    e.Row[keyColumnName] = cmd.ExecuteScalar();
                    e.Row.AcceptChanges();
                }
            }
        }

        public void OnRowUpdateBackplane(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate(e, "BPID", _entityRepositories.Backplanes);
        }

        /// <summary>
        /// Ports, protocols, network and phone lists name their processor by key in a ProcessorId
        /// column, and parameters in the ".id" suffix of their names, which no relation carries, so
        /// a new component's real key is written there too (rows already inserted are saved again
        /// as modified).
        /// </summary>
        public void OnRowUpdateComponent(object sender, OleDbRowUpdatedEventArgs e)
        {
            // The provisional key must be read before OnRowUpdate overwrites it. Rows that are not
            // being inserted get 0, which skips the rewrite below.
            var tempId = e.Row.RowState == DataRowState.Added ? (int)e.Row["ComponentID"] : 0;
            OnRowUpdate(e, "ComponentID", _entityRepositories.Components);
            // Only negative provisional keys are rewritten. For example, with tempId -3 and
            // identity 57, rows whose ProcessorId is -3 get 57. A param named "X.-3" becomes
            // "X.57", keeping everything up to and including its last dot.
            if (tempId < 0)
            {
                var newId = (int)e.Row["ComponentID"];
                // Scans every table of the row's DataSet, so the row's table must belong to one.
                foreach (DataTable table in e.Row.Table.DataSet.Tables)
                {
                    if (table.Columns.Contains("ProcessorId"))
                        foreach (DataRow row in table.Select("ProcessorId = " + tempId))
                            row["ProcessorId"] = newId;
                    if (table.TableName.EndsWith("Param") && table.Columns.Contains("Name"))
                        foreach (DataRow param in table.Select("Name LIKE '%." + tempId + "'"))
                            param["Name"] = ((string)param["Name"]).Substring(0, ((string)param["Name"]).LastIndexOf('.') + 1) + newId;
                }
            }
        }

        public void OnRowUpdateGroup(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate("GroupId", e);
        }

        public void OnRowUpdateNetworkList(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate("NetworkListID", e);
        }

        public void OnRowUpdatePort(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate(e, "PortID", _entityRepositories.Ports);
        }

        public void OnRowUpdatePortParams(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate(e, "ParamID", _entityRepositories.PortParams);
        }

        public void OnRowUpdatePortPassThru(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate(e, "PortPassThruID", _entityRepositories.PortPassThrus);
        }

        public void OnRowUpdateProtocol(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate("ProtocolId", e);
        }

        public void OnRowUpdateRTU(object sender, OleDbRowUpdatedEventArgs e)
        {
            // Deleted RTU rows are ignored. Unlike the generic handler, detached rows are not
            // filtered out. The entity is synchronised for every other state, but the key is
            // replaced only for inserted rows.
            if (e.Row.RowState == DataRowState.Deleted)
            {
                return;
            }

            var rtu = InteropSynchronise(e.Row, "RTUID", _entityRepositories.Rtus);
            if (e.Row.RowState == DataRowState.Added)
            {
                OnRowUpdate("RTUID", e);
            }
            rtu.Reload();
        }

        public void OnRowUpdateSlot(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate(e, "SlotID", _entityRepositories.Slots);
        }

        public void ParamDataAdapter_OnRowUpdate(object sender, OleDbRowUpdatedEventArgs e)
        {
            OnRowUpdate("ParamID", e);
        }

        /// <summary>
        /// Deleted and detached rows are skipped; reading the current values of a deleted row
        /// throws. The order matters: the entity is synchronised under the provisional key first,
        /// then the key is replaced, then the entity reloads.
        /// </summary>
        private static void OnRowUpdate<T>(OleDbRowUpdatedEventArgs e, string primaryKeyColumnName,
            IDatabaseEntityRepository<T> entityRepository) where T : IEntity, IDatabaseEntity<T>
        {
            if (e.Row.RowState == DataRowState.Deleted || e.Row.RowState == DataRowState.Detached)
            {
                return;
            }

            var entity = InteropSynchronise(e.Row, primaryKeyColumnName, entityRepository);
            OnRowUpdate(primaryKeyColumnName, e);
            entity.Reload();
        }
    }
}
