/*
 * Connects an entity to one DataRow of a DataTable and keeps its named parameters. A row is bound
 * once, through LoadFrom, SynchroniseFromRow or EnsureRowAssigned. Subclasses move fields with
 * SaveTo (entity to row) and UpdateFrom (row to entity), and each load or save through them sets
 * EntityState to Clean. OwnsDataRow decides whether the entity creates and deletes its own row or
 * finds an existing row by key. OnDeleted marks the entity Deleted, notifies and closes its
 * subscription, deletes its parameters and, for owned rows, deletes the row.
 */
namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using LegacyInterop;
    using global::Zalnemex.Utilities.Logging;
    using Subscriptions;
    using Utilities.Logging;

    [Serializable]
    public abstract class DatabaseEntityBase<T, TImage> : EntityBase<T, TImage>, IDatabaseEntity<T>
        where T : IEntity, IRestorable<TImage>, IDatabaseEntity<T>
        where TImage : EntityBase<T, TImage>.SerializableImageBase
    {
        protected readonly ILogger Logger;
        /// <summary>
        /// Holds one parameter per name; Attach keeps the first parameter registered for a name.
        /// </summary>
        private readonly Dictionary<string, EntityParameter<T>> _params = new Dictionary<string, EntityParameter<T>>();

        protected DatabaseEntityBase(ISubscriptionService subscriptionService, EntityToken token,ILogger logger)
            : base(subscriptionService, token)
        {
            Logger = logger;
        }

        /// <summary>
        /// Once set, the row is never replaced: LoadFrom throws, and SynchroniseFromRow demands the
        /// same instance.
        /// </summary>
        private DataRow Row { get; set; }

        protected abstract string PrimaryKeyColumnName { get; }

        public abstract void Delete();

        /// <summary>
        /// An unknown name is created through SetParam with default(TV). So
        /// GetParam&lt;int&gt;("Count") on a fresh entity makes a parameter from a boxed 0 and
        /// raises a change notification.
        /// </summary>
        public EntityParameter<T> GetParam<TV>(string name)
        {
            if (!_params.ContainsKey(name))
            {
                SetParam(name, default(TV));
            }

            return _params[name];
        }

        public EntityParameter<T>[] Params
        {
            get { return _params.Values.ToArray(); }
        }

        /// <summary>
        /// When false, PreSave and Save(row) only read from the row, and EnsureRowAssigned searches
        /// the table by PersistenceId instead of creating a row.
        /// </summary>
        protected virtual bool OwnsDataRow
        {
            get { return false; }
        }

        public void PreSave()
        {
            if (OwnsDataRow)
            {
                SaveTo(Row);
            }
        }

        public void Attach(EntityParameter<T> param)
        {
            if (!_params.ContainsKey(param.Name))
            {
                _params.Add(param.Name, param);
                NotifyChanged();
            }
        }

        /// <summary>
        /// Valid only for an unbound entity; a second call throws.
        /// </summary>
        public void LoadFrom(DataRow row)
        {
            if (Row != null)
            {
                throw new InvalidOperationException();
            }

            Row = row;
            Update();
        }

        /// <summary>
        /// The first call adopts the row, takes PersistenceId from the key column and reloads every
        /// field. Later calls must pass the same row instance and only refresh PersistenceId.
        /// </summary>
        public void SynchroniseFromRow(DataRow row)
        {
            if (Row == null)
            {
                Row = row;
                PersistenceId = (int)Row[PrimaryKeyColumnName];
                Reload();
            }
            else
            {
                if (!ReferenceEquals(Row, row))
                    throw new InvalidOperationException("Multiple data row instances being used.");
                PersistenceId = (int)Row[PrimaryKeyColumnName];
            }
        }

        public void EnsureRowAssigned(DataTable dataTable)
        {
            if (Row == null && EntityState != EntityState.Deleted)
            {
                if (OwnsDataRow)
                {
                    // NewRow must put an int into the key column, for example from an
                    // auto-increment column, or the cast on the next line fails on DBNull.
                    Row = dataTable.NewRow();
                    PersistenceId = (int)Row[PrimaryKeyColumnName];
                    SaveTo(Row);
                    dataTable.Rows.Add(Row);
                }
                else
                {
                    // Builds a filter such as "ParamID = 42" from the key column name and
                    // PersistenceId. When nothing matches, Row stays null and only warnings are
                    // logged.
                    Row = dataTable.Select(string.Format("{0} = {1}", PrimaryKeyColumnName, PersistenceId)).FirstOrDefault();
                    if (Row == null)
                    {
                        string typeName = ChildLogNamer.GetCsharpTypeName(GetType());
                        Logger.Warn("Cannot find row for {0}", GetType().Name);
                        Logger.Warn("(in more detail) no row with {0} = '{1}' in table '{2}' for type {3}", PrimaryKeyColumnName, PersistenceId, dataTable.TableName, typeName);
                    }
                    else
                    {
                        SaveTo(Row);
                    }
                }
            }
        }

        /// <summary>
        /// With no row bound, the entity keeps its current field values.
        /// </summary>
        public void Reload()
        {
            if (EntityState == EntityState.Deleted)
                throw new InvalidOperationException("Reloading an entity that has been deleted.");
            if (Row != null)
            {
                // A row that has been removed from the table makes the entity delete itself, with
                // nothing left to update from.
                if ((Row.RowState == DataRowState.Deleted) || (Row.RowState == DataRowState.Detached))
                {
                    Delete();
                    return;
                }
                PersistenceId = (int)Row[PrimaryKeyColumnName];
            }
            Update();
        }

        /// <summary>
        /// Needs a bound row. Save(DataRow) reads that row's state and throws for a deleted entity
        /// or row.
        /// </summary>
        public void Save()
        {
            Save(Row);
        }

        /// <summary>
        /// A new name creates a parameter through GetNewParameter with the raw value. For an
        /// existing name the value is compared as a string, so setting 5 where "5" is stored
        /// returns the parameter without a notification. Here the value must not be null, because
        /// ToString is called on it.
        /// </summary>
        public EntityParameter<T> SetParam(string name, object value)
        {
            EntityParameter<T> param;
            if (!_params.ContainsKey(name))
            {
                param = GetNewParameter(name, value);
                _params.Add(name, param);
                NotifyChanged();
                return param;
            }
            param = _params[name];
            var newValue = value.ToString();
            if (string.Equals(param.Value, newValue, StringComparison.InvariantCulture)) return param;
            param.Value = newValue;
            NotifyChanged();
            return param;
        }

        private void Update()
        {
            if (Row != null)
            {
                UpdateFrom(Row);
                EntityState = EntityState.Clean;
                Subscription.NotifyChanged();
            }
        }

        /// <summary>
        /// The state check makes repeat calls do nothing.
        /// </summary>
        public override void OnDeleted()
        {
            if (EntityState != EntityState.Deleted)
            {
                EntityState = EntityState.Deleted;

                Subscription.NotifyChanged();
                Subscription.Close();
                
                // The parameters are copied and the dictionary cleared first, so the loop never
                // walks _params while the parameter deletions run.
                var attachedParams = _params.Values.ToArray();
                _params.Clear();
                foreach (var param in attachedParams)
                {
                    param.Delete();
                }

                if (OwnsDataRow)
                {
                    // For a row still in the Added state, DataRow.Delete removes it from the table
                    // instead of marking it Deleted.
                    if ((Row != null) && (Row.RowState != DataRowState.Deleted))
                    {
                        Row.Delete();
                    }
                }
            }
        }

        protected abstract EntityParameter<T> GetNewParameter(string name, object value);

        /// <summary>
        /// An owning entity writes its fields first and then reads them back; any other entity only
        /// reads. Unlike Update, this sets Clean without a subscription notification.
        /// </summary>
        public void Save(DataRow row)
        {
            if ((EntityState == EntityState.Deleted) || (row.RowState == DataRowState.Deleted)
                || (row.RowState == DataRowState.Detached)) throw new InvalidOperationException("Saving an entity that has been deleted.");
            if (OwnsDataRow)
            {
                SaveTo(row);
            }
            UpdateFrom(row);
            EntityState = EntityState.Clean;
        }

        protected abstract void SaveTo(DataRow row);

        protected abstract void UpdateFrom(DataRow row);

        /// <summary>
        /// DBNull maps to default(T1), so a null int column gives 0 and a null string column gives
        /// null. Other values are unboxed, so T1 must match the stored type exactly.
        /// </summary>
        protected T1 Get<T1>(DataRow row, string columnName)
        {
            var obj = row[columnName];
            return obj is DBNull
                       ? default(T1)
                       : (T1) obj;
        }

        protected DateTime GetDateTime(DataRow row, string columnName)
        {
            return (DateTime) row[columnName];
        }

        protected DateTime? GetNullableDateTime(DataRow row, string columnName)
        {
            // The column holds text, which is parsed with the current culture's date format.
            return (row[columnName] is DBNull) ? (DateTime?) null : DateTime.Parse((string) row[columnName]);
        }
    }
}
