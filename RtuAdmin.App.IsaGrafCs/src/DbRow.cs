using System.Data;

namespace RtuAdmin.App.IsaGrafCs
{
	/// <summary>
	/// Provides basic funtions of database table row.
	/// </summary>
	public class DbRow
	{
		///<summary>
		/// The DataRow.
		///</summary>
		protected DataRow _row = null;
		///<summary>
		/// The DataTable.
		///</summary>
		protected DataTable _table = null;

		///<summary>
		/// Initializes a new instance of the DbRow class.
		///</summary>
		public DbRow()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DbRow"/> class.
		/// </summary>
		/// <param name="table">The database table.</param>
		public DbRow(DataTable table)
		{
			_table = table;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DbRow"/> class.
		/// </summary>
		/// <param name="row">The database table row.</param>
		public DbRow(DataRow row)
		{
			_row = row;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DbRow"/> class.
		/// </summary>
		/// <param name="table">The database table.</param>
		/// <param name="row">The database table row.</param>
		public DbRow(DataTable table, DataRow row)
		{
			_row = row;
			// The row is not checked to belong to this table; both are kept exactly as given, null
			// included.
			_table = table;
		}

		/// <summary>
		/// Gets the database row.
		/// </summary>
		/// <value>
		/// The row.
		/// </value>
		public virtual System.Data.DataRow Row
		{
			// Returns null until a row is supplied through a constructor or by a derived class;
			// callers reading columns must check for that.
			get { return _row; }
			// Only derived types may swap the row, and the table is left as it was, so the two can
			// end up unrelated.
			protected set { _row = value; }
		}

		/// <summary>
		/// Gets or sets the database table.
		/// </summary>
		/// <value>
		/// The table.
		/// </value>
		public DataTable Table
		{
			get { return _table; }
			set { _table = value; }
		}
	}		// class DbRow
}
