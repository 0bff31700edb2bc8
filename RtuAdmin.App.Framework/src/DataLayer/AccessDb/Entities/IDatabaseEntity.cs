/*
 * Contract for entities backed by a DataTable row: load, synchronise, ensure a row exists, reload,
 * pre-save, and named parameters.
 */
using System.Data;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
    /// <summary>
    /// The self-referencing constraint types EntityParameter&lt;T&gt; to the implementing entity.
    /// </summary>
    public interface IDatabaseEntity<T> where T : IDatabaseEntity<T>, IEntity
    {
        void LoadFrom(DataRow row);
        void SynchroniseFromRow(DataRow row);
        void EnsureRowAssigned(DataTable table);
        void Reload();
        void PreSave();
        void Attach(EntityParameter<T> parameter);
        EntityParameter<T> SetParam(string name, object value);
    }
}
