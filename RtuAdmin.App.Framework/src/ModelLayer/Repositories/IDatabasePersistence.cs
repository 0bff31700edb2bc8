/*
 * Generic contract for loading IEntity items from an open OLE DB connection and reloading them
 * later without one.
 */
using System.Data.OleDb;
using RtuAdmin.App.Framework.DataLayer;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public interface IDatabasePersistence<T> where T : IEntity
    {
        void Load(OleDbConnection conn);
        void Reload();
    }
}
