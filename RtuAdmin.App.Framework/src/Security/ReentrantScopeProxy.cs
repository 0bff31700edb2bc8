/*
 * Stands in for a reentrant scope that may not exist yet. Enter calls made before Set are counted,
 * and Set replays them on the real scope; once a scope is set, every call is forwarded to it.
 */
using RtuAdmin.App.Framework.Exceptions;

namespace RtuAdmin.App.Framework.Security
{
    public class ReentrantScopeProxy : IReentrantScope
    {
        int _entryCount;
        IReentrantScope _inner;

        public void Dispose()
        {
            if (_inner != null)
            {
                _inner.Dispose();
                _inner = null;
            }
        }

        public void Enter()
        {
            if (_inner != null)
            {
                _inner.Enter();
                return;
            }
            // With no inner scope, entries are only counted, e.g. two Enters leave the count at 2.
            ++_entryCount;
        }

        public void Leave()
        {
            if (_inner != null)
            {
                _inner.Leave();
                return;
            }
            // A Leave with no matching earlier Enter throws.
            if (_entryCount == 0)
            {
                throw new RtuAdminException();
            }
            --_entryCount;
        }

        public void Set(IReentrantScope inner)
        {
            _inner = inner;
            // Replays the pending entries: after two Enters, Set calls inner.Enter twice and the
            // count drops to 0.
            while (_entryCount > 0)
            {
                _inner.Enter();
                --_entryCount;
            }
        }
    }
}
