/*
 * A two-column grid of a checkbox and a name, bound to a private DataTable whose Use and Name
 * columns hold the state. Names fills the table, Uses and Used read and write the checkbox flags,
 * and a click on a cell's content either toggles that row or, in radio mode, makes the clicked row
 * the only checked one.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
	public class CheckboxTable:DataGridView
	{
		private readonly DataTable _table=new DataTable("fred");
		private bool _radioMode;
        private DataGridViewTextBoxColumn nameCol;
        private DataGridViewCheckBoxColumn useCol;

		public CheckboxTable()
		{
			// Kept off on both sides of the designer setup so binding _table adds no generated
			// columns beside useCol and nameCol.
			AutoGenerateColumns = false;
			InitializeComponent();
			AutoGenerateColumns = false;
			CustomInit();
		}


	    public string[] Names
		{
			get
			{
				var names = new string[_table.Rows.Count];

				var c = 0;
				foreach (DataRow row in _table.Rows)
				{
					names[c] = (string) row["Name"];
					c++;
				}

				return names;
			}
			set
			{
				while (Columns.Count > 2)
				{
					Columns.RemoveAt(2);
				}
                // Only the first assignment builds the schema and binds it; later assignments
                // append rows to the existing table rather than replacing them.
                if (DataSource == null)
                {
                    _table.Rows.Clear();
                    _table.Columns.Clear();
                    _table.Columns.Add("Use", typeof(bool));

                    _table.Columns.Add("Name", typeof(string));

                    DataSource = _table;
                }

                foreach (var s in value)
				{
					_table.Rows.Add(new object[] { false, s });
				}
			}
		}

		public bool RadioMode
		{
			get { return _radioMode; }
			set
			{
				_radioMode = value;
			}
		}

		public int Used
		{
			get
			{
				var uses = Uses;

				for (var i = 0; i < uses.Length; i++)
				{
					if (uses[i])
					{
						return i;
					}
				}

				return -1;
			}

			set
			{
				// Every flag is cleared except the one at value, e.g. value 2 over four rows gives
				// false, false, true, false; an out-of-range value clears them all.
				var bools = new bool[_table.Rows.Count];

				for (int n = Math.Min(_table.Rows.Count, Rows.Count), i = 0; i < n; i++)
				{
					bools[i] = i == value;
					if (i == value && !Rows[i].Selected)
					{
						Rows[i].Selected = true;
					}
				}

				Uses = bools;
			}
		}

	    public bool[] Uses
		{
			get
			{
				var b = new bool[_table.Rows.Count];

				var c = 0;
				foreach (DataRow row in _table.Rows)
				{
					b[c] = (bool) row["Use"];
					c++;
				}

				return b;
			}
			set
			{
				// Extra flags beyond the row count are ignored, and rows beyond the array keep
				// their current value.
				for (int n = Math.Min(value.Length, _table.Rows.Count), i = 0; i < n; i++)
				{
					_table.Rows[i]["Use"] = value[i];
				}
			}
		}

	    private void CheckboxTable_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// useCol is read-only, so checkbox state changes only through these writes to the
			// bound table.
			if (e.RowIndex >= 0 && e.RowIndex < Rows.Count)
			{
				
					if (_radioMode)
					{
						Used = e.RowIndex;
					}
					else
					{
						if (e.RowIndex >= 0)
						{
							var b = (bool) _table.Rows[e.RowIndex]["Use"];
							_table.Rows[e.RowIndex]["Use"] = !b;
						}
					}
				
			}
		}

	    private void CheckboxTable_VisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
			{
				// Reselects the first checked row each time the grid is shown; -1 means nothing is
				// checked.
				var u = Used;
				if (u >= 0)
				{
					Rows[u].Selected = true;
				}
			}
		}

	    private void CustomInit()
		{
			DataSource = null;
		}

	    private void InitializeComponent()
		{
            this.useCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.nameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // useCol
            // 
            this.useCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.useCol.DataPropertyName = "Use";
            this.useCol.HeaderText = "";
            this.useCol.Name = "useCol";
            this.useCol.ReadOnly = true;
            this.useCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.useCol.Width = 50;
            // 
            // nameCol
            // 
            this.nameCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameCol.DataPropertyName = "Name";
            this.nameCol.HeaderText = "Name";
            this.nameCol.Name = "nameCol";
            this.nameCol.ReadOnly = true;
            this.nameCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CheckboxTable
            // 
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeColumns = false;
            this.AllowUserToResizeRows = false;
            this.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.useCol,
            this.nameCol});
            this.MultiSelect = false;
            this.RowHeadersVisible = false;
            this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ShowEditingIcon = false;
            this.Size = new System.Drawing.Size(348, 212);
            this.VisibleChanged += new System.EventHandler(this.CheckboxTable_VisibleChanged);
            this.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.CheckboxTable_CellClick);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}
	}
}
