using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using OutlookStyleControls;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Protocols;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf.Views.Dictionary.ProtocolsTable
{
    /// <summary>
    /// The dictionary of one RTU: its ISaGRAF variables in an Outlook-style grid grouped by
    /// variable group, filtered by name, with new, edit and delete through DictionaryItemForm.
    /// The grid shows a copy of the symbol columns; each grid row keeps the index of its
    /// ISaGRAF Symbols row, which is the row the dialogs edit.
    /// </summary>
    public class DictionaryOutlookTable : UserControl
    {
        private const int ImageColumn = 0;
        private const int NameColumn = 1;
        private const int GroupColumn = 4;
        private const int KeyColumn = 5;

        private readonly OutlookGrid _grid;
        private readonly ILogger _logger;
        private readonly List<DataRow> _symbolRows = new List<DataRow>();
        private IAccessControl _accessControl;
        private string _filter;
        private IIsaGrafDataSet _isaDataSet;
        private Rtu _rtu;
        private DataTable _table;
        private bool _testMode;

        public DictionaryOutlookTable()
        {
            _logger = ZenmezoLogger.GetRootLogger("Dictionary");
            _grid = new OutlookGrid
                        {
                            Dock = DockStyle.Fill,
                            AllowUserToAddRows = false,
                            AllowUserToDeleteRows = false,
                            ReadOnly = true,
                            RowHeadersVisible = false,
                            SelectionMode = DataGridViewSelectionMode.FullRowSelect
                        };
            _grid.CellDoubleClick += GridCellDoubleClick;
            Controls.Add(_grid);
        }

        /// <summary>
        /// The Symbols row of the current grid row; null for a group row or no selection.
        /// </summary>
        public DataRow CurrentDataRow
        {
            get { return GetDataRow(CurrentGridRow); }
        }

        public DataGridViewRow CurrentGridRow
        {
            get { return _grid.CurrentRow; }
        }

        public bool GridFocused
        {
            get { return _grid.Focused; }
        }

        /// <summary>
        /// Icon of a variable in the grid: input or output I/O points get the module icons, all
        /// others the dictionary icon.
        /// </summary>
        public static int SymbolIconNum(ToolboxSymbol symbol)
        {
            if ((symbol != null) && symbol.IsIoSymbol)
            {
                if (symbol.RefDirection == DataDirection.INPUTDIRECTION)
                {
                    return (int) OutlookGridImages.InputModule;
                }

                if (symbol.RefDirection == DataDirection.OUTPUTDIRECTION)
                {
                    return (int) OutlookGridImages.OutputModule;
                }
            }

            return (int) OutlookGridImages.DICTIONARY;
        }

        public void Setup(Rtu rtu, IIsaGrafDataSet isaDataSet, string filter, IAccessControl accessControl)
        {
            _rtu = rtu;
            Setup(isaDataSet, filter, accessControl);
        }

        /// <summary>
        /// Rebuilds the grid from the data set's global variables whose name contains the filter.
        /// </summary>
        public void Setup(IIsaGrafDataSet isaDataSet, string filter, IAccessControl accessControl)
        {
            _isaDataSet = isaDataSet;
            _filter = filter ?? "";
            _accessControl = accessControl;
            if ((_isaDataSet == null) || (_isaDataSet.TblSymbols == null))
            {
                _grid.BindData(null, null);
                return;
            }

            _symbolRows.Clear();
            _table = new DataTable("Dictionary");
            _table.Columns.Add("Image", typeof (string));
            _table.Columns.Add("Name", typeof (string));
            _table.Columns.Add("Type", typeof (string));
            _table.Columns.Add("Description", typeof (string));
            _table.Columns.Add("Group", typeof (int));
            _table.Columns.Add("Key", typeof (int));
            _table.Columns.Add("Hook", typeof (int));
            _table.Columns.Add("MappingTrip", typeof (object));
            _table.Columns.Add("MappingClose", typeof (object));

            string nameFilter = _filter.Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]");
            DataRow[] rows = _isaDataSet.TblSymbols.Select(
                string.Format("RefScope = {0} AND Name LIKE '%{1}%'", IsaGrafSymbol.GLOBALSCOPE, nameFilter), "Name");
            foreach (DataRow row in rows)
            {
                var symbol = new ToolboxSymbol(_rtu, _isaDataSet, row, _logger);
                var displayRow = _table.NewRow();
                displayRow["Image"] = "GridViewImage." + SymbolIconNum(symbol);
                displayRow["Name"] = symbol.Name;
                displayRow["Type"] = _isaDataSet.GetRefDefName(symbol.RefDefType, 1, symbol.RefLibrary);
                displayRow["Description"] = symbol.Description;
                displayRow["Group"] = symbol.RefGroup;
                displayRow["Key"] = _symbolRows.Count;
                displayRow["Hook"] = symbol.Hook;
                displayRow["MappingTrip"] = (object) symbol.MappingTrip ?? DBNull.Value;
                displayRow["MappingClose"] = (object) symbol.MappingClose ?? DBNull.Value;
                _table.Rows.Add(displayRow);
                _symbolRows.Add(row);
            }

            _grid.BindData(_table, null);
            _grid.GroupTemplate = new OutlookgGridGroupGroup(_isaDataSet.Groups) {Column = _grid.Columns[GroupColumn]};
            _grid.GroupColumn = GroupColumn;
            _grid.SortInGroupColumn = NameColumn;
            _grid.SortDirection = ListSortDirection.Ascending;
            _grid.Sort();
            _grid.ExpandAll();
            _grid.Columns[KeyColumn].Visible = false;
            _grid.Columns[KeyColumn + 1].Visible = false;
            _grid.Columns[KeyColumn + 2].Visible = false;
            _grid.Columns[KeyColumn + 3].Visible = false;
            _grid.Columns[ImageColumn].HeaderText = "";
        }

        public void SetTestMode(bool testMode)
        {
            _testMode = testMode;
        }

        /// <summary>
        /// Opens a new-variable dialog; on OK the variable (or the variables of the multi tab) is
        /// added to the data set.
        /// </summary>
        public void AskNewRow()
        {
            AskNew(false);
        }

        /// <summary>
        /// Opens the new-variable dialog on its multi tab, for a series of protocol variables.
        /// </summary>
        public void AskNewProtocol()
        {
            AskNew(true);
        }

        public void EditCurrentRow()
        {
            DataRow row = CurrentDataRow;
            if (row == null)
            {
                return;
            }

            bool readOnly = (_accessControl != null) && !_accessControl.HasPermission(PermissionID.DictionaryEdit);
            using (var form = new DictionaryItemForm(_isaDataSet, row, _rtu, false, readOnly, _table, _logger) {EditMode = true})
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    Refresh(true);
                }
            }
        }

        /// <summary>
        /// Deletes the variables of the selected grid rows, after asking.
        /// </summary>
        public void DeleteSelectedRows()
        {
            if ((_accessControl != null) && !_accessControl.NotifyIfUserMayPerformOperation(PermissionID.DictionaryEdit))
            {
                return;
            }

            var rows = new List<DataRow>();
            foreach (DataGridViewRow gridRow in _grid.SelectedRows)
            {
                DataRow row = GetDataRow(gridRow);
                if (row != null)
                {
                    rows.Add(row);
                }
            }

            if ((rows.Count == 0) ||
                (!_testMode && (MessageBox.Show(this, "Delete " + rows.Count + " variable(s)?", "Dictionary",
                                                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)))
            {
                return;
            }

            foreach (DataRow row in rows)
            {
                new ToolboxSymbol(_rtu, _isaDataSet, row, _logger).Delete();
            }

            Refresh(true);
        }

        public void UnselectAllRows()
        {
            _grid.ClearSelection();
        }

        /// <summary>
        /// Adds the dictionary items of an RTU to its tree node's menu.
        /// </summary>
        public void AddRtuMenuItems(ToolStrip strip, int rtuNumber, IAccessControl accessControl)
        {
            bool mayEdit = accessControl.HasPermission(PermissionID.DictionaryEdit);
            var newItem = new ToolStripMenuItem("New Variable...", null, (s, e) => AskNewRow()) {Enabled = mayEdit && (_rtu != null) && (_rtu.Number == rtuNumber)};
            var protocolItem = new ToolStripMenuItem("New Protocol Variables...", null, (s, e) => AskNewProtocol()) {Enabled = mayEdit && (_rtu != null) && (_rtu.Number == rtuNumber)};
            strip.Items.Add(newItem);
            strip.Items.Add(protocolItem);
        }

        private void AskNew(bool multi)
        {
            if ((_isaDataSet == null) || (_rtu == null))
            {
                return;
            }

            DataRow row = _isaDataSet.Symbols.NewRow(_isaDataSet.RefResource);
            using (var form = new DictionaryItemForm(_isaDataSet, row, _rtu, true, _table, _logger) {EditMode = false})
            {
                if (multi)
                {
                    form.SelectedTab = DictionaryItemForm.MULTITAB;
                }

                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                var added = new LinkedList<ToolboxSymbol>();
                if (form.MultiItemControl != null)
                {
                    foreach (DataRow multiRow in form.MultiItemControl.GetMultiRows())
                    {
                        if (multiRow != null)
                        {
                            added.AddLast(AddSymbol(multiRow));
                        }
                    }
                }
                else
                {
                    added.AddLast(AddSymbol(row));
                }

                var dnpSymbols = new LinkedList<ToolboxSymbol>();
                foreach (ToolboxSymbol symbol in added)
                {
                    if (ProtocolVarInfos.DnpInfo.IsThisProtocol(symbol))
                    {
                        dnpSymbols.AddLast(symbol);
                    }
                }

                if (dnpSymbols.Count > 0)
                {
                    _rtu.IsaGraf.ApplyDefaultDnpSettings(dnpSymbols);
                }
            }

            Refresh(true);
        }

        private ToolboxSymbol AddSymbol(DataRow row)
        {
            var symbol = new ToolboxSymbol(_rtu, _isaDataSet, row, _logger);
            if (row.RowState == DataRowState.Detached)
            {
                _isaDataSet.Symbols.Add(symbol);
            }

            return symbol;
        }

        private void Refresh(bool rebuild)
        {
            if (rebuild)
            {
                Setup(_isaDataSet, _filter, _accessControl);
            }
        }

        private DataRow GetDataRow(DataGridViewRow gridRow)
        {
            var outlookRow = gridRow as OutlookGridRow;
            if ((gridRow == null) || ((outlookRow != null) && outlookRow.IsGroupRow))
            {
                return null;
            }

            int key;
            object value = gridRow.Cells.Count > KeyColumn ? gridRow.Cells[KeyColumn].Value : null;
            if ((value == null) || !int.TryParse(value.ToString(), out key) || (key < 0) || (key >= _symbolRows.Count))
            {
                return null;
            }

            return _symbolRows[key];
        }

        private void GridCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                EditCurrentRow();
            }
        }
    }
}
