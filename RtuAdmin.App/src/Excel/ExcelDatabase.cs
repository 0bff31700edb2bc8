using System;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using RtuAdmin.App.Framework.Excel;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Excel
{
    /// <summary>
    /// An .xls workbook opened through the OLE DB Excel driver: each sheet is a table named
    /// "[Sheet$]" whose first row holds the column names. Subclasses read and write the sheets;
    /// import runs on the caller's thread, export on a worker so the progress dialog stays live.
    /// </summary>
    public class ExcelDatabase
    {
        protected readonly IDisplayer _displayer;
        protected readonly ICancelable _cancelable;
        protected readonly ILogger _logger;
        private readonly string _filePath;

        public ExcelDatabase(string filePath, IDisplayer displayer, ICancelable cancelable, ILogger logger)
        {
            _filePath = filePath;
            _displayer = displayer;
            _cancelable = cancelable;
            _logger = logger;
            Connection = new OleDbConnection(
                "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";Extended Properties=\"Excel 8.0;HDR=YES\"");
        }

        public OleDbConnection Connection { get; private set; }

        public IDisplayer Displayer
        {
            get { return _displayer; }
        }

        public ICancelable Cancelable
        {
            get { return _cancelable; }
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        public virtual bool Read(ImportMode mode)
        {
            return false;
        }

        public virtual bool Write()
        {
            return false;
        }

        public bool ImportFromSpreadsheet(ImportMode mode)
        {
            return Read(mode);
        }

        /// <summary>
        /// The export fills a copy of the template workbook shipped beside the program
        /// (Excel\Dictionary.xls: the Dictionary sheet's headers and its 'Dummy' row), made over
        /// the chosen file.
        /// </summary>
        public void ExportToSpreadsheet()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Excel", "Dictionary.xls"), _filePath, true);
            new Thread(() => Write()) {Name = "ExcelExport", IsBackground = true}.Start();
        }

        protected void Open()
        {
            Connection.Open();
        }

        protected void Close()
        {
            Connection.Close();
        }

        /// <summary>
        /// Appends one row to the sheet; the values go in as parameters, one for each field from
        /// the first (fields past the last value are left empty).
        /// </summary>
        public int Insert(string[] fields, object[] values, string table)
        {
            using (var cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "INSERT INTO [" + table + "$] ([" + string.Join("],[", fields, 0, values.Length) + "]) VALUES (" +
                                  string.Join(",", MakeMarkers(values.Length)) + ")";
                AddParameters(cmd, values);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets the fields of the rows that match the where clause; the values go in as
        /// parameters, one for each field from the first (fields past the last value are left as
        /// they are).
        /// </summary>
        public int Update(string[] fields, object[] values, string table, string where)
        {
            using (var cmd = Connection.CreateCommand())
            {
                var sets = new string[values.Length];
                for (var i = 0; i < values.Length; i++)
                {
                    sets[i] = "[" + fields[i] + "]=?";
                }

                cmd.CommandText = "UPDATE [" + table + "$] SET " + string.Join(",", sets) + " WHERE " + where;
                AddParameters(cmd, values);
                return cmd.ExecuteNonQuery();
            }
        }

        private static string[] MakeMarkers(int count)
        {
            var markers = new string[count];
            for (var i = 0; i < count; i++)
            {
                markers[i] = "?";
            }

            return markers;
        }

        private static void AddParameters(OleDbCommand cmd, object[] values)
        {
            for (var i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? (object) System.DBNull.Value);
            }
        }
    }
}
