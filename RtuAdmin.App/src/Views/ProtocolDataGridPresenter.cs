/*
 * Fills and maintains a DataGridView listing the protocols that can be enabled on one port.
 * InitProtocolDataGrid sizes the columns named by a prefix ("Ser" adds a MasterOnly column),
 * filters the RTU's protocols for this port and processor, and adds one row per protocol through
 * AddProtocolViewRow. CellClick then handles clicks in the checkbox column. It recomputes
 * AtLeastOneProtocolSelected, keeps Kingfisher and VRRP checked on non-serial ports when the
 * column is "Use", and switches the serial MasterOnly cell between a checkbox and blank text. The
 * checkbox column name given to the constructor decides which of these rules apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Properties;
using RtuAdmin.App.Protocols;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Views
{
    public class ProtocolDataGridPresenter
    {
        private readonly string _checkboxColumnName;
        private readonly ILogger _logger;
        private readonly IPortData _port;
        private readonly IProject _project;
        private readonly IRtu _rtu;
        private readonly IEnumerable<ProtocolData> _rtuProtocols;
        private readonly DataGridView _view;

        public ProtocolDataGridPresenter(IPortData port, IProject project, IEnumerable<ProtocolData> rtuProtocols, IRtu rtu, DataGridView view, string checkboxColumnName, ILogger logger)
        {
            _port = port;
            _project = project;
            _rtuProtocols = rtuProtocols;
            _rtu = rtu;
            _view = view;
            _checkboxColumnName = checkboxColumnName;
            _logger = logger.GetChild("Protocols");
        }

        /// <summary>
        /// CellClick recomputes this over all rows; it stays false until the first click in the
        /// checkbox column.
        /// </summary>
        public bool AtLeastOneProtocolSelected { get; private set; }

        public bool Enabled
        {
            get { return _view.Enabled; }
            set { _view.Enabled = value; }
        }

        /// <summary>
        /// Returns true only when the click changed whether any protocol is checked. Clicks in
        /// other columns return false and change no state.
        /// </summary>
        public bool CellClick(object sender, DataGridViewCellEventArgs e)
        {
            _logger.Info("Cell clicked");
            var view = (DataGridView) sender;

            var cancelCommit = false;
            if (view.Columns[e.ColumnIndex].Name.Equals(_checkboxColumnName))
            {
                var origState = AtLeastOneProtocolSelected;
                // Reset here, then ORed with each row's checkbox value below.
                AtLeastOneProtocolSelected = false;
                foreach(DataGridViewRow row in view.Rows)
                {
                    var cell = (DataGridViewCheckBoxCell)row.Cells[_checkboxColumnName];
                    // Convert.ToBoolean turns the 0 that AddProtocolViewRow stores into false.
                    var value = Convert.ToBoolean(cell.Value);
                    if (_checkboxColumnName == "SerUse")
                    {
                        var protocolType = (RtuProtocolType)row.Cells["SerProtocolType"].Value;
                        // Checked Loopback or DNP rows get a MasterOnly checkbox; every other
                        // serial row gets a blank text cell.
                        if (_checkboxColumnName.Equals("SerUse") &&
                            (protocolType == RtuProtocolType.Loopback || protocolType == RtuProtocolType.DNP) &&
                            value)
                        {
                            var typeName = row.Cells["SerMasterOnly"].GetType().Name;
                            // The cell is replaced only while it is still a text cell, so an
                            // existing checkbox keeps its value on later clicks.
                            if (typeName.Equals("DataGridViewTextBoxCell"))
                            {
                                row.Cells["SerMasterOnly"] = new DataGridViewCheckBoxCell();
                                row.Cells["SerMasterOnly"].Value = false;
                            }
                        }
                        else
                        {
                            row.Cells["SerMasterOnly"] = new DataGridViewTextBoxCell();
                            row.Cells["SerMasterOnly"].Value = "";
                        }
                    }
                    else if (_checkboxColumnName == "Use")
                    {
                        var protocolType = (RtuProtocolType) row.Cells["ProtocolType"].Value;
                        // On non-serial ports, Kingfisher and VRRP are checked again if cleared,
                        // so they always count towards the selection.
                        if (EthernetProtocolIsAlwaysSelected(protocolType))
                        {
                            if (!value)
                            {
                                _logger.Debug("Forcing protocol {0} selection.", protocolType);
                                cell.Value = true;
                                value = true;
                            }
                        }
                    }
                    AtLeastOneProtocolSelected |= value;
                }
                // Compares with the state before the click; unchecking the last checked row flips
                // true to false and returns true.
                cancelCommit = (origState != AtLeastOneProtocolSelected);
            }
            return cancelCommit;
        }

        /// <summary>
        /// True only for the "Use" column on non-serial ports, and only for Kingfisher and VRRP.
        /// </summary>
        public bool EthernetProtocolIsAlwaysSelected(RtuProtocolType protocolType)
        {
            return _checkboxColumnName == "Use" && (_port.PortType != RTUPortType.Serial &&
                   (protocolType == RtuProtocolType.Kingfisher ||
                    protocolType == RtuProtocolType.VRRP));
        }

        /// <summary>
        /// Expects the grid to have columns prefix+"Use", prefix+"Image" and prefix+"ProtocolName",
        /// plus prefix+"MasterOnly" when the prefix is "Ser".
        /// </summary>
        public void InitProtocolDataGrid(string prefix, bool showKingfisher)
        {
            _view.Columns[prefix + "Use"].Width = 30;
            _view.Columns[prefix + "Use"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            _view.Columns[prefix + "Use"].Resizable = DataGridViewTriState.False;
            _view.Columns[prefix + "Image"].Width = 30;
            _view.Columns[prefix + "Image"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            _view.Columns[prefix + "Image"].Resizable = DataGridViewTriState.False;
            _view.Columns[prefix + "ProtocolName"].FillWeight = 100;
            _view.Columns[prefix + "ProtocolName"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _view.Columns[prefix + "ProtocolName"].Resizable = DataGridViewTriState.False;

            if (prefix.Equals("Ser"))
            {
                _view.Columns[prefix + "MasterOnly"].Width = 100;
                _view.Columns[prefix + "MasterOnly"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                _view.Columns[prefix + "MasterOnly"].Resizable = DataGridViewTriState.False;
            }

            _view.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            // For RTU, Virtual and VirtualX ports, the component's Ethernet protocol list limits
            // which protocols appear; other ports have no filter.
            var filter = (_port.Category == PortCategory.RTU || _port.Category == PortCategory.Virtual || _port.Category == PortCategory.VirtualX)
                ? _project.CompClass.GetComponentEthProtocolTypesList(_port.ComponentType)
                : null;
            foreach (var protocol in _rtuProtocols)
            {
                if (filter != null && !filter.Contains(protocol.ProtocolType))
                {
                    continue;
                }

                // Kingfisher rows are still added when showKingfisher is false, but they are
                // hidden.
                var visible = showKingfisher || protocol.ProtocolType != RtuProtocolType.Kingfisher;
                // Only protocols on this RTU's processor that are usable on the port are listed,
                // and VRRP also needs an Ethernet port.
                if (protocol.ProtConfig.ProcessorId == _rtu.ProcessorId && protocol.CanUseOnPort(_port))
                {
                    if (protocol.ProtocolType != RtuProtocolType.VRRP || _port.PortType == RTUPortType.Ethernet)
                    {
                        // Kingfisher is listed under the brand's base protocol name instead of its
                        // own name.
                        if (protocol.ProtocolType == RtuProtocolType.Kingfisher)
                        {
                            AddProtocolViewRow(ToolboxApplication.Brand.BaseProtocol, protocol.ProtocolType, protocol.ProtocolDesc, protocol.PreInstalled, protocol.ProtocolId, visible);
                            continue;
                        }
                        AddProtocolViewRow(protocol.ProtocolName, protocol.ProtocolType, protocol.ProtocolDesc, protocol.PreInstalled, protocol.ProtocolId, visible);
                    }
                }
            }

            // Rows are sorted by name and the first one is selected, so a non-empty grid starts
            // with a selection.
            _view.Sort(_view.Columns[prefix + "ProtocolName"], ListSortDirection.Ascending);
            if (_view.Rows.Count > 0)
            {
                _view.Rows[0].Selected = true;
            }
        }

        /// <summary>
        /// Each row gets two unchecked (0) checkbox cells, the 16x16 protocol icon, the name with
        /// the description as its tooltip, and text cells for type, description, preinstalled flag
        /// and id.
        /// </summary>
        private void AddProtocolViewRow(string name, RtuProtocolType protType, string desc, bool preInstalled, int protID, bool visible)
        {
            var cell0 = new DataGridViewCheckBoxCell {Value = 0};
            var cell1 = new DataGridViewCheckBoxCell {Value = 0};
            var cell2 = new DataGridViewImageCell {ValueIsIcon = true, Value = new System.Drawing.Icon(Resources.protocolIcon, new System.Drawing.Size(16, 16))};
            var cell3 = new DataGridViewTextBoxCell {Value = name};
            cell3.ToolTipText = desc;
            var cell4 = new DataGridViewTextBoxCell {Value = protType};
            var cell5 = new DataGridViewTextBoxCell {Value = desc};
            var cell6 = new DataGridViewTextBoxCell {Value = preInstalled};
            var cell7 = new DataGridViewTextBoxCell {Value = protID};
            var row = new DataGridViewRow();
            // Cells are added by position, so this order must match the grid's column order; cell1
            // is added last.
            row.Cells.Add(cell0);
            row.Cells.Add(cell2);
            row.Cells.Add(cell3);
            row.Cells.Add(cell4);
            row.Cells.Add(cell5);
            row.Cells.Add(cell6);
            row.Cells.Add(cell7);
            row.Cells.Add(cell1);
            _view.Rows.Add(row);
            // The name and image cells become read-only once the row is in the grid, while the
            // checkboxes stay editable.
            cell2.ReadOnly = true;
            cell3.ReadOnly = true;
            row.Selected = false;
            // Hides the row rather than removing it, as with Kingfisher when showKingfisher is
            // false.
            row.Visible = visible;
        }
    }
}
