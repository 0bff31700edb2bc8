/*
 * Runs a supplied action when a key-down event matches one exact key and modifier combination, and
 * marks the event handled so later handlers skip it.
 */
using System;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    public class DelegatingKeyHandler : IKeyHandler
    {
        readonly Keys _keyCode;
        readonly Keys _modifiers;
        readonly Action _action;

        public DelegatingKeyHandler(Keys keyCode, Keys modifiers, Action action)
        {
            _keyCode = keyCode;
            _modifiers = modifiers;
            _action = action;
        }

        public void OnKeyDown(KeyEventArgs e)
        {
            // Modifiers must match exactly, so a Ctrl+S handler does not fire for Ctrl+Shift+S.
            if (e.KeyCode == _keyCode && e.Modifiers == _modifiers)
            {
                _action();
                e.Handled = true;
            }
        }
    }
}
