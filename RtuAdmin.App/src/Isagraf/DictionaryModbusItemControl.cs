using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.IsaGrafCs;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// The Modbus page of a variable: the physical I/O point it maps to. Discrete inputs and
    /// input registers map to inputs, coils and holding registers to outputs; only points that are
    /// free or already mapped to this variable are offered.
    /// </summary>
    public class DictionaryModbusItemControl : UserControl
    {
        protected readonly ToolboxSymbol Symbol;
        private readonly ComboBox _ioMapCombo;

        public DictionaryModbusItemControl(Rtu rtu, IIsaGrafDataSet isaDataSet, ToolboxSymbol symbol)
            : this(rtu, isaDataSet, symbol, GetModbusDirection(symbol))
        {
        }

        protected DictionaryModbusItemControl(Rtu rtu, IIsaGrafDataSet isaDataSet, ToolboxSymbol symbol, DataDirection direction)
        {
            Symbol = symbol;
            Size = new Size(385, 300);
            Controls.Add(new Label {AutoSize = true, Location = new Point(20, 23), Text = "I/O mapping:"});
            _ioMapCombo = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(20, 40), Width = 330};
            Controls.Add(_ioMapCombo);

            _ioMapCombo.Items.Add("No Mapping");
            _ioMapCombo.SelectedIndex = 0;
            _ioMapCombo.DisplayMember = "Description";
            var mappableSymbols = ToolboxIoSymbols.FindAllToolboxIoSymbols(rtu, isaDataSet, direction, symbol.RefDefType);
            if (mappableSymbols != null)
            {
                foreach (var ioSym in mappableSymbols)
                {
                    if (ioSym.IsUnattached || ioSym.RefSymbols == symbol.RefSymbols)
                    {
                        var index = _ioMapCombo.Items.Add(ioSym);
                        if (ioSym.RefSymbols == symbol.RefSymbols)
                        {
                            _ioMapCombo.SelectedIndex = index;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null for "No Mapping".
        /// </summary>
        public ToolboxIoSymbol SelectedIoSymbol
        {
            get { return _ioMapCombo.SelectedIndex > 0 ? (ToolboxIoSymbol) _ioMapCombo.SelectedItem : null; }
        }

        /// <summary>
        /// The register letter follows the prefix: D and I are read by the master, C and H written.
        /// </summary>
        private static DataDirection GetModbusDirection(ToolboxSymbol symbol)
        {
            var varType = symbol.GetVarType("MOD");
            return varType.StartsWith("C", StringComparison.Ordinal) || varType.StartsWith("H", StringComparison.Ordinal)
                       ? DataDirection.Output
                       : DataDirection.Input;
        }
    }
}
