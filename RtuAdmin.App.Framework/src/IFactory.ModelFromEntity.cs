/*
 * Builds a model from an entity, makes a placeholder from an id, and updates an existing model
 * from an entity.
 */
using RtuAdmin.App.Framework.DataLayer;

namespace RtuAdmin.App.Framework
{
    public interface IFactory<TModel, TEntity>
    {
        TModel Create(TEntity entity);
        TModel CreatePlaceholder(int id);
        void UpdateModel(TModel model, TEntity entity);
    }
}
