using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Workspaces
{
    /// <summary>
    /// The modules of the selected RTU, one row each (slot, number, name, type, description). A
    /// click selects the module, a right click shows its menu, a double click opens its settings.
    /// The processor now being edited is shown bold.
    /// </summary>
    public class ModulesWorkspace : UserControl
    {
        private readonly Rtu _rtu;
        private readonly ProjectCollection _projects;
        private readonly IKeyHandler _keyHandler;
        private readonly IAuthenticationAndAccessService _accessControl;
        private readonly ILogger _logger;
        private readonly DataGridView _grid;

        public ModulesWorkspace(Rtu rtu, ProjectCollection projects, IKeyHandler keyHandler, IAuthenticationAndAccessService accessControl, ILogger logger)
        {
            _rtu = rtu;
            _projects = projects;
            _keyHandler = keyHandler;
            _accessControl = accessControl;
            _logger = logger.GetChild("Modules");

            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = SystemColors.Window
            };
            _grid.Columns.Add("ComponentID", "");
            _grid.Columns["ComponentID"].Visible = false;
            _grid.Columns.Add("Slot", "Slot");
            _grid.Columns.Add("Number", "Number");
            _grid.Columns.Add("Name", "Name");
            _grid.Columns.Add("Type", "Type");
            _grid.Columns.Add("Description", "Description");
            _grid.CellMouseDown += OnCellMouseDown;
            _grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) OpenProperties(); };
            _grid.KeyDown += (s, e) => _keyHandler.OnKeyDown(e);
            Controls.Add(_grid);

            LoadModules();
            BoldCurrentProcessor();
        }

        /// <summary>
        /// Shows the processor being edited (primary or secondary) bold.
        /// </summary>
        public void BoldCurrentProcessor()
        {
            int processorId = _rtu.ProcessorId;
            foreach (DataGridViewRow row in _grid.Rows)
            {
                bool current = Convert.ToInt32(row.Cells["ComponentID"].Value) == processorId;
                row.DefaultCellStyle.Font = current ? new Font(_grid.Font, FontStyle.Bold) : _grid.Font;
            }
        }

        private void LoadModules()
        {
            ModuleCollection modules = _projects.Current.Modules;
            foreach (int id in _rtu.GetModuleIds())
            {
                Module module = modules.GetModule(id);
                if (module == null || module.Deleted)
                {
                    continue;
                }
                _grid.Rows.Add(module.Id, module.GetSlotNumber() + 1, module.Number, module.Name,
                    _projects.Current.CompClass.GetLongName(module.Type), module.Description);
            }
            _grid.Sort(_grid.Columns["Slot"], System.ComponentModel.ListSortDirection.Ascending);
        }

        private Module SelectRow(int rowIndex)
        {
            _grid.Rows[rowIndex].Selected = true;
            Module module = _projects.Current.Modules.GetModule(Convert.ToInt32(_grid.Rows[rowIndex].Cells["ComponentID"].Value));
            _projects.Current.Modules.SelectedModule = module;
            ToolboxApplication.RootForm.SetMenus();
            return module;
        }

        private void OnCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            Module module = SelectRow(e.RowIndex);
            if (module != null && e.Button == MouseButtons.Right)
            {
                ContextMenuStrip menu = _projects.Current.Modules.MakeModuleContextMenuStrip(_accessControl);
                menu.Show(_grid, _grid.PointToClient(Cursor.Position));
            }
        }

        private void OpenProperties()
        {
            _logger.Info("Opening module properties.");
            _projects.Current.Modules.OpenProperties(ToolboxApplication.ReadOnly, _accessControl);
        }
    }
}
