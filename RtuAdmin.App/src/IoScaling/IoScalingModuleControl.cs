using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RtuAdmin.App.Modules;

namespace RtuAdmin.App.IoScaling
{
    /// <summary>
    /// The Scaling tab of the module dialog: one row per real analog channel of the module, with
    /// the minimum, maximum and units its value is scaled to. IoScalings gives the items with the
    /// values typed; before Setup there are none.
    /// </summary>
    public class IoScalingModuleControl : UserControl
    {
        private readonly DataGridView _grid;
        private List<IoScalingItem> _items = new List<IoScalingItem>();

        public IoScalingModuleControl()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                RowHeadersVisible = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            _grid.Columns.Add(new DataGridViewTextBoxColumn {Name = "Channel", HeaderText = "Channel", ReadOnly = true});
            _grid.Columns.Add(new DataGridViewTextBoxColumn {Name = "Minimum", HeaderText = "Minimum", ValueType = typeof(int)});
            _grid.Columns.Add(new DataGridViewTextBoxColumn {Name = "Maximum", HeaderText = "Maximum", ValueType = typeof(int)});
            _grid.Columns.Add(new DataGridViewTextBoxColumn {Name = "Units", HeaderText = "Units", ValueType = typeof(string)});
            // A value that is not a whole number stays in the cell until it is corrected.
            _grid.DataError += (s, e) => e.Cancel = true;
            Controls.Add(_grid);
        }

        public List<IoScalingItem> IoScalings
        {
            get
            {
                _grid.EndEdit();
                for (int i = 0; i < _items.Count; i++)
                {
                    DataGridViewRow row = _grid.Rows[i];
                    _items[i].MinValueInt = Convert.ToInt32(row.Cells["Minimum"].Value);
                    _items[i].MaxValueInt = Convert.ToInt32(row.Cells["Maximum"].Value);
                    _items[i].Units = Convert.ToString(row.Cells["Units"].Value);
                }
                return _items;
            }
        }

        public void Setup(Module module)
        {
            _items = ((ToolboxProject) module.Project).IoScalings.GetIoScalingItems(module);
            _grid.Rows.Clear();
            foreach (IoScalingItem item in _items)
            {
                _grid.Rows.Add(item.Name, item.MinValueInt, item.MaxValueInt, item.Units);
            }
        }
    }
}
