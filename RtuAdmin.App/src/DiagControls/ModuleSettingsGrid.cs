using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// Lists a module's settings as name/value rows that can be edited and added. These are the
    /// names the module writes to its configuration text ("module[&lt;slot&gt;].name = value"), so
    /// the I/O reference instances and the ISaGRAF folder name are left out. A name with a
    /// processor suffix (".&lt;id&gt;") is shown once, bare, with the value the processor uses.
    /// </summary>
    public class ModuleSettingsGrid : UserControl
    {
        private readonly int _processorId;
        private readonly DataGridView _grid;

        public ModuleSettingsGrid(SettingsDictionary settings, int processorId, string title)
        {
            _processorId = processorId;
            var titleLabel = new Label {Text = title, Dock = DockStyle.Top, Height = 20};
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                RowHeadersVisible = false,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            _grid.Columns.Add("Name", "Name");
            _grid.Columns.Add("Value", "Value");
            Controls.Add(_grid);
            Controls.Add(titleLabel);
            Size = new System.Drawing.Size(385, 380);

            foreach (string name in settings.Keys.Select(BareName).Distinct().Where(IsModuleSetting))
            {
                _grid.Rows.Add(name, settings.Get(name));
            }
        }

        /// <summary>
        /// The rows as settings of the processor; a row without a name is skipped and, of two rows
        /// with the same name, the first is kept.
        /// </summary>
        protected SettingsDictionary GetGridSettings()
        {
            var result = new SettingsDictionary(_processorId);
            foreach (DataGridViewRow row in _grid.Rows.Cast<DataGridViewRow>().Where(x => !x.IsNewRow))
            {
                string name = Convert.ToString(row.Cells["Name"].Value).Trim();
                if (name.Length > 0 && IsModuleSetting(name) && !result.ContainsExactKey(name))
                {
                    result.Add(name, Convert.ToString(row.Cells["Value"].Value));
                }
            }
            return result;
        }

        private static bool IsModuleSetting(string name)
        {
            return !name.StartsWith("RefInstance", StringComparison.Ordinal) && name != "isagraffoldername";
        }

        /// <summary>
        /// "Gain.5" is "Gain" for processor 5; a name whose last part is not a number stays whole.
        /// </summary>
        private static string BareName(string key)
        {
            int p = key.LastIndexOf('.');
            int id;
            return p > 0 && int.TryParse(key.Substring(p + 1), out id) ? key.Substring(0, p) : key;
        }
    }
}
