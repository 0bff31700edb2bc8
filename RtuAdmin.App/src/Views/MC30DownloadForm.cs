using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace RtuAdmin.App
{
    /// <summary>
    /// Tools > Download MC30 firmware: asks for the firmware file and the serial port the module
    /// is on.
    /// </summary>
    public class MC30DownloadForm : Form
    {
        private readonly TextBox _fileTextBox;
        private readonly ComboBox _portCombo;
        private readonly Button _okButton;

        public MC30DownloadForm(string serialPort, string firmwareFile, string moduleName)
        {
            Text = "Download " + moduleName + " Firmware";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 120);

            Controls.Add(new Label {Text = "Firmware file:", Location = new Point(10, 14), AutoSize = true});
            _fileTextBox = new TextBox {Location = new Point(100, 10), Width = 230, Text = firmwareFile ?? ""};
            var browseButton = new Button {Text = "Browse...", Location = new Point(335, 9), Width = 75};
            browseButton.Click += (s, e) => Browse();
            Controls.Add(new Label {Text = "Serial port:", Location = new Point(10, 48), AutoSize = true});
            _portCombo = new ComboBox {Location = new Point(100, 44), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList};
            _portCombo.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            if (!string.IsNullOrEmpty(serialPort) && !_portCombo.Items.Contains(serialPort))
            {
                _portCombo.Items.Add(serialPort);
            }
            _portCombo.SelectedItem = serialPort;
            _okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(254, 86)};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(335, 86)};
            Controls.AddRange(new Control[] {_fileTextBox, browseButton, _portCombo, _okButton, cancelButton});
            AcceptButton = _okButton;
            CancelButton = cancelButton;

            _fileTextBox.TextChanged += (s, e) => UpdateOk();
            _portCombo.SelectedIndexChanged += (s, e) => UpdateOk();
            UpdateOk();
        }

        public string FirmwareFile => _fileTextBox.Text;

        public string SerialPort => _portCombo.SelectedItem as string;

        private void Browse()
        {
            using (var dialog = new OpenFileDialog {FileName = FirmwareFile, CheckFileExists = true})
            {
                if (File.Exists(FirmwareFile))
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(FirmwareFile);
                }
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _fileTextBox.Text = dialog.FileName;
                }
            }
        }

        private void UpdateOk()
        {
            _okButton.Enabled = File.Exists(FirmwareFile) && SerialPort != null;
        }
    }
}
