using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration
{
    /// <summary>
    /// Checks the version of the application that last saved a project against this one.
    /// </summary>
    public class VersionChecker
    {
        private readonly IOwningWindow _parent;
        private readonly string _programName;
        private readonly string _programVersion;
        private readonly string _savedByVersion;

        public VersionChecker(string programName, string savedByVersion, string programVersion, IOwningWindow parent)
        {
            _programName = programName;
            _savedByVersion = savedByVersion;
            _programVersion = programVersion;
            _parent = parent;
        }

        /// <summary>
        /// A project saved by a newer version is opened only when the user agrees. Returns false
        /// when the user declines.
        /// </summary>
        public bool Check()
        {
            if (!(new AppVersion(_savedByVersion) > new AppVersion(_programVersion)))
            {
                return true;
            }
            var text = string.Format(
                "This project was saved by version {0} of {1}, which is newer than this version ({2}).\r\n\r\nDo you want to open it anyway?",
                _savedByVersion, _programName, _programVersion);
            var answer = DialogResult.No;
            _parent.Dispatcher.Invoke(() => answer = MessageBox.Show(_parent, text, _programName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning));
            return answer == DialogResult.Yes;
        }
    }
}
