using System.IO;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// The compiled help file beside the application, opened at its start page or at an index
    /// keyword (a topic heading).
    /// </summary>
    public class UserGuide
    {
        private readonly Control _parent;
        private readonly string _helpFile;

        public UserGuide(Control parent, string helpFileName)
        {
            _parent = parent;
            _helpFile = Path.Combine(Application.StartupPath, helpFileName);
        }

        public void Show()
        {
            Help.ShowHelp(_parent, _helpFile);
        }

        public void Show(string keyword)
        {
            Help.ShowHelp(_parent, _helpFile, HelpNavigator.KeywordIndex, keyword);
        }
    }
}
