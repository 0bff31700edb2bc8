/*
 * Passes a key-down event to its handlers in the given order and stops as soon as one marks it
 * handled, so earlier handlers take precedence.
 */
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    public class KeyHandlerService : IKeyHandler
    {
        readonly IKeyHandler[] _keyHandlers;

        public KeyHandlerService(params IKeyHandler[] keyHandlers)
        {
            _keyHandlers = keyHandlers;
        }

        public void OnKeyDown(KeyEventArgs e)
        {
            foreach (var h in _keyHandlers)
            {
                if (e.Handled)
                    return;
                h.OnKeyDown(e);
            }
        }
    }
}
