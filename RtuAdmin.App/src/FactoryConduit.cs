/*
 * Forwards Create to a factory supplied later through SetTarget, so this object can be handed out
 * before its target exists.
 */
using RtuAdmin.App.Framework;

namespace RtuAdmin.App
{
    public class FactoryConduit<T> : IFactory<T>
    {
        private IFactory<T> _inner;


        public T Create(object param = null)
        {
            return _inner.Create(param);
        }

        public void SetTarget(IFactory<T> inner)
        {
            _inner = inner;
        }
    }
}
