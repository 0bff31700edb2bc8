using System.IO;
using System.Windows.Forms;

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Shows the text of an information file (the info.txt of an uploaded RTU).
    /// </summary>
    public class ProjectInfoControl : UserControl
    {
        private readonly TextBox _textBox;

        public ProjectInfoControl()
        {
            _textBox = new TextBox {Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill};
            Controls.Add(_textBox);
        }

        public void LoadFile(string infoPath)
        {
            _textBox.Text = File.Exists(infoPath) ? File.ReadAllText(infoPath) : "";
        }
    }
}
