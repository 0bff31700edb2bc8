/*
 * Shows the WinForms wait cursor for the life of a using block. Dispose restores whichever cursor
 * was current when the scope began.
 */
using System;
using System.Windows.Forms;

namespace RtuAdmin.App.Framework
{
    public class WaitCursorScope : IDisposable
    {
        private readonly Cursor _originalCursor;

        public WaitCursorScope()
        {
            _originalCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Implemented explicitly, so it is reached through IDisposable, as a using block does.
        /// </summary>
        void IDisposable.Dispose()
        {
            Cursor.Current = _originalCursor;
        }
    }
}
