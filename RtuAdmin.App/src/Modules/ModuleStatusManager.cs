/*
 * Keeps a fixed table of 64 module status dialog slots and closes every open dialog on request,
 * nulling each slot so that later calls skip it.
 */
using RtuAdmin.App.Views;

namespace RtuAdmin.App.Modules
{
    public class ModuleStatusManager
    {
        private readonly ModuleStatusDlg[] _openStatusDialogs = new ModuleStatusDlg[64];

        public ModuleStatusManager(Rtu rtu)
        {
        }

        public void CloseModuleStatusDialogs()
        {
            for (var i = 0; i < _openStatusDialogs.Length; i++)
            {
                var dialog = _openStatusDialogs[i];
                if (dialog != null)
                {
                    dialog.Close();
                    _openStatusDialogs[i] = null;
                }
            }
        }
    }
}
