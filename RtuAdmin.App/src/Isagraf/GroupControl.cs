using System.Data;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.IsaGrafCs;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// Picks the ISaGRAF group of a symbol by its display name. A name typed that no group has
    /// yet becomes a new group when RefGroup is read; the owning form accepts or reverts the
    /// groups table.
    /// </summary>
    public class GroupControl : UserControl
    {
        private readonly ComboBox _groupCombo;
        private GroupTable _groups;
        private int _refGroup;

        public GroupControl()
        {
            _groupCombo = new ComboBox {Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDown, Sorted = true};
            Controls.Add(_groupCombo);
            Size = new Size(190, 23);
        }

        /// <summary>
        /// Before Setup the value is only kept, and shown once the groups are known.
        /// </summary>
        public int RefGroup
        {
            get
            {
                if (_groups == null)
                {
                    return _refGroup;
                }

                var name = _groupCombo.Text.Trim();
                return name.Length == 0 ? GroupTable.UNGROUPED_GROUP : _groups.GetRefGroupFromSingleTextLine(name);
            }
            set
            {
                _refGroup = value;
                if (_groups != null)
                {
                    _groupCombo.Text = value == GroupTable.UNGROUPED_GROUP ? "" : _groups.GetSingleTextLine(value);
                }
            }
        }

        public void Setup(GroupTable groups, ToolboxSymbol symbol, ILogger logger)
        {
            Setup(groups, logger);
            RefGroup = symbol.RefGroup;
        }

        public void Setup(GroupTable groups, ILogger logger)
        {
            _groups = groups;
            _groupCombo.Items.Clear();
            foreach (DataRow row in groups.Table.Select("", "", DataViewRowState.CurrentRows))
            {
                var name = groups.GetSingleTextLine((int) row["RefGroup"]);
                if (name.Length > 0 && !_groupCombo.Items.Contains(name))
                {
                    _groupCombo.Items.Add(name);
                }
            }

            RefGroup = _refGroup;
        }
    }
}
