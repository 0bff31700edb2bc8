/*
 * Shows the protocols an RTU port can run in a grid, with a Use checkbox on each row, and puts the
 * selected row's description into a label the caller supplies. Setup must be called after
 * construction. It stores the port, RTU and protocol list that both row-building passes read, then
 * adds and sorts the rows, and finally ticks each row whose type is among the port's selected
 * protocols. Hidden columns hold the type, description, pre-installed flag and ID, which are
 * looked up by column name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Ports;

namespace RtuAdmin.App.Protocols
{
	public class ProtocolTable : DataGridView
	{
		private DataGridViewTextBoxColumn Description;
		private DataGridViewImageColumn Image;
		private DataGridViewTextBoxColumn PreInstalled;
		private DataGridViewTextBoxColumn ProtName;
		private DataGridViewTextBoxColumn ProtocolID;
		private DataGridViewTextBoxColumn ProtocolType;
		private DataGridViewCheckBoxColumn Use;
		private Label _descriptionLabel;
		private PortData _port;
		private ToolboxProject _project;
		private Rtu _rtu;
		private List<ProtocolData> _rtuProts;
		private int _rtuid;
		
		public ProtocolTable() {
			InitializeComponent();
		}

		/// <summary>
		/// Order matters here. The label is stored before the rows are built, so selecting the
		/// first row can already fill it, and the checkboxes are set only after the rows exist.
		/// </summary>
		public void Setup(PortData port, ToolboxProject project, int rtuid, List<ProtocolData> protocols, Label descriptionLabel) {
			_rtuid = rtuid;
			_project = project;
			_rtu = _project.Rtus.FindRtu(_rtuid);
			_rtuProts = protocols;
			_port = port;
			_descriptionLabel = descriptionLabel;

			InitProtDataGridView();
			SetupUseCheckboxes();
		}

		/// <summary>
		/// Cells are added by position, so their order must match the column order in
		/// InitializeComponent. The Use cell starts at 0, which shows as unchecked.
		/// </summary>
		private void AddProtViewRow(string Name, RtuProtocolType ProtType, string Desc, bool PreInstalled, int ProtID) {
			var useCell = new DataGridViewCheckBoxCell();
			useCell.Value = 0;
			var imgCell = new DataGridViewImageCell();
			// The 16x16 icon goes in as a bitmap: Mono's grid cannot paint Icon values.
			imgCell.Value = new Icon(Properties.Resources.protocolIcon, new Size(16, 16)).ToBitmap();
			var nameCell = new DataGridViewTextBoxCell();
			nameCell.Value = Name;
			var typeCell = new DataGridViewTextBoxCell();
			typeCell.Value = ProtType;
			var descCell = new DataGridViewTextBoxCell();
			descCell.Value = Desc;
			var presetCell = new DataGridViewTextBoxCell();
			presetCell.Value = PreInstalled;
			var idCell = new DataGridViewTextBoxCell();
			idCell.Value = ProtID;
			var protRow = new DataGridViewRow();
			protRow.Cells.Add(useCell);
			protRow.Cells.Add(imgCell);
			protRow.Cells.Add(nameCell);
			protRow.Cells.Add(typeCell);
			protRow.Cells.Add(descCell);
			protRow.Cells.Add(presetCell);
			protRow.Cells.Add(idCell);
			Rows.Add(protRow);
			imgCell.ReadOnly = true;
			nameCell.ReadOnly = true;
			useCell.ReadOnly = false;
			protRow.Selected = false;
		}

		private void InitProtDataGridView() {
			Columns["Use"].Width = 30;
			Columns["Use"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			Columns["Use"].Resizable = DataGridViewTriState.False;
			Columns["Image"].Width = 30;
			Columns["Image"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			Columns["Image"].Resizable = DataGridViewTriState.False;
			Columns["ProtocolName"].FillWeight = 100;
			Columns["ProtocolName"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			Columns["ProtocolName"].Resizable = DataGridViewTriState.False;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// Rows come from the caller's list. Each protocol must also pass the port check below
			// to get a row.
			foreach (var proto in _rtuProts) {
				//only add the protocol if it is applicable to the processor on the rtu that's being configured
				if (proto.ProtConfig.ProcessorId == _rtu.ProcessorId) {
					if (proto.CanUseOnPort(_port)) {
						AddProtViewRow(proto.ProtocolName, proto.ProtocolType, proto.ProtocolDesc,
								proto.PreInstalled, proto.ProtocolId);
					}
				}
			}
			// Sorting first makes the row selected next the alphabetically first one. Selecting it
			// raises SelectionChanged, which shows that row's description.
			Sort(Columns["ProtocolName"], ListSortDirection.Ascending);
			if (Rows.Count > 0) {
				Rows[0].Selected = true;
			}
		}

		private void InitializeComponent() {
			Use = new DataGridViewCheckBoxColumn();
			Image = new DataGridViewImageColumn();
			ProtName = new DataGridViewTextBoxColumn();
			ProtocolType = new DataGridViewTextBoxColumn();
			Description = new DataGridViewTextBoxColumn();
			PreInstalled = new DataGridViewTextBoxColumn();
			ProtocolID = new DataGridViewTextBoxColumn();
			((ISupportInitialize) (this)).BeginInit();
			SuspendLayout();
			//
			// Use
			//
			Use.HeaderText = "";
			Use.Name = "Use";
			//
			// Image
			//
			Image.HeaderText = "";
			Image.Name = "Image";
			//
			// ProtName
			//
			ProtName.HeaderText = "Name";
			ProtName.Name = "ProtocolName";
			//
			// ProtocolType
			//
			ProtocolType.HeaderText = "protocol type";
			ProtocolType.Name = "ProtocolType";
			ProtocolType.Visible = false;
			//
			// Description
			//
			Description.HeaderText = "Description";
			Description.Name = "Description";
			Description.Visible = false;
			//
			// PreInstalled
			//
			PreInstalled.HeaderText = "PreInstalled";
			PreInstalled.Name = "PreInstalled";
			PreInstalled.Visible = false;
			//
			// ProtocolID
			//
			ProtocolID.HeaderText = "ProtocolID";
			ProtocolID.Name = "ProtocolID";
			ProtocolID.Visible = false;
			//
			// this
			//
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeColumns = false;
			AllowUserToResizeRows = false;
			BackgroundColor = Color.White;
			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			Columns.AddRange(new DataGridViewColumn[] {Use, Image, ProtName, ProtocolType, Description, PreInstalled, ProtocolID});
			GridColor = Color.White;
			MultiSelect = false;
			RowHeadersVisible = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			CellClick += ProtocolTable_CellClick;
			SelectionChanged += ProtocolTable_SelectionChanged;
			((ISupportInitialize) (this)).EndInit();
			ResumeLayout(false);
		}

		private void ProtocolTable_CellClick(object sender, DataGridViewCellEventArgs e)
		{
		}

		private void ProtocolTable_SelectionChanged(object sender, EventArgs e)
		{
			if (_descriptionLabel != null) {
				// MultiSelect is off, so at most one row is selected. With none selected, the
				// label is cleared.
				if (SelectedRows.Count > 0) {
					var dgvRow = SelectedRows[0];
					var desc = (string) dgvRow.Cells["Description"].Value;
					_descriptionLabel.Text = desc;
				}
				else {
					_descriptionLabel.Text = "";
				}
			}
		}

		private void SetupUseCheckboxes() {
			var linkedlist = _port.PortConfig.SelectedProtocols;
			// Each stored value ticks every row whose hidden type converts to it; for example,
			// value 5 ticks any row of type 5. Values that match no row are ignored, and a
			// repeated value just ticks the same rows again.
			foreach (int value in linkedlist) {
				foreach (DataGridViewRow dgvr in Rows) {
					var typeCell = (DataGridViewTextBoxCell) dgvr.Cells["ProtocolType"];
					var protTypeId = Convert.ToInt32(typeCell.Value);
					if (protTypeId == value)
						dgvr.Cells["Use"].Value = true;
				}
			}
			foreach (DataGridViewRow dgvr in Rows) {
				var protTypeId = Convert.ToInt32(dgvr.Cells["ProtocolType"].Value);

				//SCALE RTU DNP3 MASTER/SLAVE can only be used on the Ethernet port
				var isScaleRtuDnp3 = (protTypeId == 1 || protTypeId == 26);
				// Every row's read-only state is set here, so rows of other types stay editable. A
				// locked row keeps whatever tick the loop above gave it.
				dgvr.Cells["Use"].ReadOnly = isScaleRtuDnp3;
			}
		}
	}
}
