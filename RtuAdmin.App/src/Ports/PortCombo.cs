using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App.Framework.LegacyInterop;

namespace RtuAdmin.App.Ports
{
    /// <summary>
    /// A drop-down of the ports of an RTU's processor, as the communications analyzer picks the
    /// port to capture: each item is the port's data, shown as module, slot, port and name.
    /// </summary>
    public class PortCombo : ComboBox
    {
        public PortCombo()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// The slot of the selected port, or -1 when none is selected.
        /// </summary>
        public int SelectedSlot => SelectedItem is PortData portData ? portData.SlotNumber : -1;

        public PortData GetSelectedPortData()
        {
            return SelectedItem as PortData;
        }

        /// <summary>
        /// Lists the ports stored for the RTU and processor and selects the first.
        /// </summary>
        public void Setup(Rtu rtu, int processorId, LegacyEntitiesInterop legacyInterop)
        {
            Items.Clear();
            Items.AddRange(PortCollection.GetPortData(rtu, processorId).Cast<object>().ToArray());
            if (Items.Count > 0)
            {
                SelectedIndex = 0;
            }
        }
    }
}
