/*
 * Loads one Access table into a shared DataSet over OleDb and binds each row to its entity from a
 * repository. Load must run first: it fills the table, sets the key column and feeds each row to
 * its entity. Reload, AssignEntityRows and PreSave then walk a snapshot of the repository's
 * entities.
 */
namespace RtuAdmin.App.Framework.ModelLayer
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Linq;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.DataLayer;
    using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
    using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
    using RtuAdmin.App.Framework.ModelLayer.Repositories;

    public class DatabasePersistenceService<T> : IDatabasePersistence<T>
        where T : class, IEntity, IDatabaseEntity<T>
    {
        private readonly ILogger _logger;
        private readonly string _primaryKeyColumnName;
        private readonly DataSet _projectDataSet;
        private readonly IDatabaseEntityRepository<T> _repository;
        private readonly string _tableName;
        private DataTable _dataTable;

        public DatabasePersistenceService(string tableName,
                                          string primaryKeyColumnName,
                                          DataSet projectDataSet,
                                          IDatabaseEntityRepository<T> repository,
                                          ILogger logger)
        {
            _tableName = tableName;
            _primaryKeyColumnName = primaryKeyColumnName;
            _projectDataSet = projectDataSet;
            _repository = repository;
            // Child logger is named after the table so log lines show which table they concern.
            _logger = logger.GetChild(tableName);
        }

        public void Reload()
        {
            // Rows are assigned before entities reload, so each entity reloads from a row attached
            // to the table.
            AssignEntityRows();
            ReloadEntities();
        }

        public void Load(OleDbConnection conn)
        {
            using (new ScopeTimeLogger(_logger.Trace, "Loading"))
            {
                using (var dataAdapter = new OleDbDataAdapter())
                {
                    // Closing brackets in the table name are doubled so the bracketed identifier
                    // cannot be ended early.
                    dataAdapter.SelectCommand = new OleDbCommand(string.Format("SELECT * FROM [{0}]", (_tableName ?? string.Empty).Replace("]", "]]")), conn);
                    dataAdapter.Fill(_projectDataSet, _tableName);

                    _dataTable = _projectDataSet.Tables[_tableName];
                    var column = _dataTable.Columns[_primaryKeyColumnName];
                    // New rows get temporary keys -1, -2, -3 and so on; OnRowUpdated later
                    // replaces them with the database identity value.
                    column.AutoIncrement = true;
                    column.AutoIncrementSeed = -1;
                    column.AutoIncrementStep = -1;
                    _dataTable.PrimaryKey = new[] { column };

                    dataAdapter.RowUpdated += OnRowUpdated;

                    _dataTable = _projectDataSet.Tables[_tableName];
                    foreach (DataRow row in _dataTable.Rows)
                    {
                        // Each loaded row's key selects the entity that reads its values from that
                        // row.
                        var persistenceId = (int)row[_primaryKeyColumnName];
                        var entity = _repository.GetByPersistenceId(persistenceId);
                        entity.LoadFrom(row);
                    }

                    // Marks all rows unchanged so freshly loaded data is not seen as pending
                    // changes.
                    _dataTable.AcceptChanges();
                    _repository.IsDirty = false;
                    _logger.Trace("Loaded {0} entities.", _dataTable.Rows.Count);
                }
            }
        }

        private void ReloadEntities()
        {
            foreach (var entity in _repository.GetAll().ToArray())
            {
                entity.Reload();
            }
        }

        public void AssignEntityRows()
        {
            // ToArray snapshots the entities so the repository can change while rows are being
            // assigned.
            foreach (var entity in _repository.GetAll().ToArray())
            {
                entity.EnsureRowAssigned(_dataTable);
            }
        }

        private void OnRowUpdated(object sender, OleDbRowUpdatedEventArgs e)
        {
            // Only inserted rows need their key replaced; @@IDENTITY is queried on the same
            // connection that ran the insert.
            if (e.Row.RowState == DataRowState.Added)
            {
                var identityCmd = new OleDbCommand("SELECT @@IDENTITY", e.Command.Connection);
                e.Row[_primaryKeyColumnName] = identityCmd.ExecuteScalar();
                // Accepting the row keeps the replaced key from counting as a new pending change.
                e.Row.AcceptChanges();
            }
        }

        public void PreSave()
        {
            foreach (var entity in _repository.GetAll().ToArray())
            {
                entity.PreSave();
            }
        }
    }
}
