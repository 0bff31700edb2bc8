/*
 * Covariant factory that creates entities from a token and an optional parameter.
 */
using RtuAdmin.App.Framework.LegacyInterop;

namespace RtuAdmin.App.Framework.DataLayer
{
    public interface IEntityFactory<out T> : IFactory<T>
    {
        T Create(EntityToken token, object param = null);
    }
}
