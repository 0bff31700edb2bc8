using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Properties;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Fills the port list of the module dialog: one row per port of the module, holding its icon,
    /// the port data, its type, number, card slot and location on the module.
    /// </summary>
    public class PortListViewPresenter
    {
        private readonly DataGridView _view;
        private readonly Module _module;
        private readonly ComboBox _slotCombo;
        private readonly ToolboxProject _project;
        private readonly ILegacyEntitiesInterop _legacyInterop;
        private readonly ILogger _logger;

        public PortListViewPresenter(DataGridView view, Module module, ComboBox slotCombo, ToolboxProject project,
            ILegacyEntitiesInterop legacyInterop, ILogger logger)
        {
            _view = view;
            _module = module;
            _slotCombo = slotCombo;
            _project = project;
            _legacyInterop = legacyInterop;
            _logger = logger;
        }

        /// <summary>
        /// Adds the card slot and location columns and a row for each port of the module on the
        /// processor being edited.
        /// </summary>
        public void InitDataGridView()
        {
            if (!_view.Columns.Contains("CardSlotNumber"))
            {
                _view.Columns.Add(new DataGridViewTextBoxColumn {Name = "CardSlotNumber", HeaderText = "Card", Visible = false});
            }
            if (!_view.Columns.Contains("PortNumberExt"))
            {
                _view.Columns.Add(new DataGridViewTextBoxColumn {Name = "PortNumberExt", HeaderText = "Location", SortMode = DataGridViewColumnSortMode.Automatic});
            }
            _view.Rows.Clear();
            Rtu rtu = _module.RTU;
            foreach (IPortData portData in PortCollection.GetPortData(rtu, rtu.ProcessorId).Where(x => x.ComponentId == _module.Id))
            {
                // The rows are edited and saved through the port's stored model, not the bare one
                // that GetPortData gives.
                portData.Model = _legacyInterop.Ports.GetById(portData.PortId);
                AddPortsViewRow(portData.PortNumber, portData.Name, portData);
            }
        }

        public void AddPortsViewRow(int portNumber, string name, IPortData portData)
        {
            int index = _view.Rows.Add();
            DataGridViewRow row = _view.Rows[index];
            // The port's icon goes in as a bitmap: Mono's grid cannot paint Icon values.
            row.Cells["Image"].Value = Resources.PortsIcon.ToBitmap();
            row.Cells["PortData"].Value = portData;
            row.Cells["PortType"].Value = name;
            row.Cells["PortNumber"].Value = portNumber.ToString();
            row.Cells["CardSlotNumber"].Value = portData.CardSlotNumber.ToString();
            row.Cells["PortNumberExt"].Value = portData.LocationOnModule;
        }
    }
}
