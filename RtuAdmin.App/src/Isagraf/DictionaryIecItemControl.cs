using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.IsaGrafCs;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// The IEC page of a variable: the input it maps to (IEC points are monitored values) and its
    /// IEC group, 0 to 16.
    /// </summary>
    public class DictionaryIecItemControl : DictionaryModbusItemControl
    {
        private readonly NumericUpDown _groupNumeric;

        public DictionaryIecItemControl(Rtu rtu, IIsaGrafDataSet isaDataSet, ToolboxSymbol symbol, ILogger logger)
            : base(rtu, isaDataSet, symbol, DataDirection.Input)
        {
            Controls.Add(new Label {AutoSize = true, Location = new Point(20, 83), Text = "Group:"});
            _groupNumeric = new NumericUpDown {Location = new Point(20, 100), Width = 90, Minimum = 0, Maximum = 16};
            Controls.Add(_groupNumeric);
            var group = Symbol.IecParams.Group;
            _groupNumeric.Value = group < 0 ? 0 : (group > 16 ? 16 : group);
        }

        public void SaveParams()
        {
            var iecParams = Symbol.IecParams;
            iecParams.Group = (int) _groupNumeric.Value;
            iecParams.Save();
        }
    }
}
