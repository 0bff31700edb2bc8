/*
 * Holds a builder and returns it from Then, so fluent chains can continue on it.
 */
namespace IxvoRio.NWorkflow.Scopes
{
    public class ThenScope<T>
    {
        private readonly T _inner;

        public ThenScope(T inner)
        {
            _inner = inner;
        }

        public T Then
        {
            get { return _inner; }
        }
    }
}
