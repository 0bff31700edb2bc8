using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.Framework.Protocols.KfZalnemex
{
    /// <summary>
    /// The units a search has found, one row each with its icon, address and how it is reached.
    /// A busy bar shows while ActiveCircle is set.
    /// </summary>
    public class RtuStatusTable : UserControl
    {
        private readonly DataGridView _grid;
        private readonly ProgressBar _busyBar;
        private readonly BindingList<RtuStatusTableItem> _items = new BindingList<RtuStatusTableItem>();

        public RtuStatusTable()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false
            };
            _grid.Columns.Add(new DataGridViewImageColumn {DataPropertyName = "RtuImage", HeaderText = "", Width = 20});
            _grid.Columns.Add(new DataGridViewTextBoxColumn {DataPropertyName = "RtuAddressStr", HeaderText = "RTU"});
            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                DataPropertyName = "ConnectAddress",
                HeaderText = "Connection",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            });
            _grid.DataSource = _items;
            _grid.CellContentClick += (sender, e) => OnCellEvent(CellContentClick, e);
            _grid.CellContentDoubleClick += (sender, e) => OnCellEvent(CellContentDoubleClick, e);

            _busyBar = new ProgressBar {Dock = DockStyle.Bottom, Height = 6, Style = ProgressBarStyle.Marquee, Visible = false};

            Controls.Add(_grid);
            Controls.Add(_busyBar);
        }

        public event EventHandler<DataGridViewCellEventArgs> CellContentClick;

        public event EventHandler<DataGridViewCellEventArgs> CellContentDoubleClick;

        public bool ActiveCircle
        {
            get { return _busyBar.Visible; }
            set { _busyBar.Visible = value; }
        }

        /// <summary>
        /// The unit of the current row, or null when the table is empty.
        /// </summary>
        public RtuStatusTableItem SelectedRtu
        {
            get { return _grid.CurrentRow == null ? null : (RtuStatusTableItem) _grid.CurrentRow.DataBoundItem; }
        }

        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Lists the unit that sent the response. Searches report from their own threads, so the
        /// row is added on the control's thread.
        /// </summary>
        public void Add(KFResponseEventArgs response)
        {
            var item = new RtuStatusTableItem
            {
                RtuAddress = response.InitiatingRTU,
                IpAddress = response.Address,
                Com = response.Com,
                Bps = response.Bps
            };

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => _items.Add(item)));
            }
            else
            {
                _items.Add(item);
            }
        }

        private void OnCellEvent(EventHandler<DataGridViewCellEventArgs> handler, DataGridViewCellEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
