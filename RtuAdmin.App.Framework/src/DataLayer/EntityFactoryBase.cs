/*
 * Supplies the parameter-only Create overload by passing a fresh EntityToken to the abstract
 * Create that subclasses implement.
 */
using RtuAdmin.App.Framework.LegacyInterop;

namespace RtuAdmin.App.Framework.DataLayer
{
    public abstract class EntityFactoryBase<T> : IEntityFactory<T>
    {
        public T Create(object param = null)
        {
            return Create(new EntityToken(), param); 
        }
        public abstract T Create(EntityToken token, object param = null);
    }
}
