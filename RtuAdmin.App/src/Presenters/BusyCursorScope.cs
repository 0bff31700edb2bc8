/*
 * Shows the wait cursor while alive, wrapping another disposable scope. Dispose releases that
 * scope first, then restores the cursor captured at construction.
 */
using System;
using System.Windows.Forms;

namespace RtuAdmin.App.Presenters
{
    internal class BusyCursorScope : IDisposable
    {
        private readonly IDisposable _innerScope;
        private readonly Cursor _priorCursor;

        public BusyCursorScope(IDisposable innerScope)
        {
            _innerScope = innerScope;
            _priorCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            _innerScope.Dispose();
            Cursor.Current = _priorCursor;
        }
    }
}
