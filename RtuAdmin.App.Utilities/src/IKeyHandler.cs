using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Handles a key press; sets Handled when it has acted on it.
    /// </summary>
    public interface IKeyHandler
    {
        void OnKeyDown(KeyEventArgs e);
    }
}
