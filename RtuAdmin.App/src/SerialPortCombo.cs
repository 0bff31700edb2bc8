using System.IO.Ports;
using System.Windows.Forms;

namespace RtuAdmin.App
{
    /// <summary>
    /// A drop-down of the serial ports of this computer.
    /// </summary>
    public class SerialPortCombo : ComboBox
    {
        public SerialPortCombo()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Lists the ports present now and selects the first.
        /// </summary>
        public void Init()
        {
            Items.Clear();
            Items.AddRange(SerialPort.GetPortNames());
            if (Items.Count > 0)
            {
                SelectedIndex = 0;
            }
        }
    }
}
