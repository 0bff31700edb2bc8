using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Workspaces
{
    /// <summary>
    /// The workspace shown for the root node and for views that have nothing for the selected
    /// node: the branding's workspace picture, centred.
    /// </summary>
    public class WelcomeWorkspace : UserControl
    {
        public WelcomeWorkspace()
        {
            BackColor = SystemColors.Window;
            var picture = new PictureBox
            {
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.CenterImage,
                Image = ToolboxApplication.Brand.WorkspaceBitmap
            };
            Controls.Add(picture);
        }
    }
}
