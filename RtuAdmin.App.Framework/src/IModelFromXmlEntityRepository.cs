/*
 * A repository of T that Load fills and Clear empties, neither taking arguments.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework
{
    public interface IModelFromXmlEntityRepository<T> : IRepository<T>, IHoldableNotifier where T : IEntity
    {
        void Load();
        void Clear();
    }
}
