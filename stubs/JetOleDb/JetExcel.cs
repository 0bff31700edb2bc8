// Stand-in for Jet's Excel ISAM (Extended Properties "Excel 8.0;HDR=YES"), compiled into RtuAdmin
// only off Windows: each sheet of the .xls workbook (read and written with NPOI) is a table named
// "[Sheet$]" whose columns are the sheet's first row, held in an SQLite database in memory that the
// code's SQL runs on; cells come back as Jet gives them (numbers as double, text as string, empty as
// null). When the connection closes after a change, the tables are written back to their sheets.
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    internal sealed class JetExcel
    {
        private readonly string _path;
        private readonly SqliteConnection _sqlite;
        private readonly IWorkbook _workbook;
        private readonly long _changesAfterLoad;

        public JetExcel(string path, SqliteConnection sqlite)
        {
            _path = path;
            _sqlite = sqlite;
            try
            {
                using (var file = File.OpenRead(path))
                {
                    _workbook = new HSSFWorkbook(file);
                }
            }
            catch (Exception e) when (!(e is IOException))
            {
                throw new OleDbException("External table is not in the expected format.", e);
            }
            for (int s = 0; s < _workbook.NumberOfSheets; s++)
            {
                Load(_workbook.GetSheetAt(s));
            }
            _changesAfterLoad = Changes();
        }

        /// <summary>
        /// Writes every sheet's table back, rows in the order they were read and then inserted, when
        /// a command has changed any.
        /// </summary>
        public void Save()
        {
            if (Changes() == _changesAfterLoad)
            {
                return;
            }
            for (int s = 0; s < _workbook.NumberOfSheets; s++)
            {
                var sheet = _workbook.GetSheetAt(s);
                using (var cmd = Command("SELECT * FROM " + Table(sheet) + " ORDER BY rowid"))
                using (var reader = cmd.ExecuteReader())
                {
                    for (int r = 1; reader.Read(); r++)
                    {
                        var row = sheet.GetRow(r) ?? sheet.CreateRow(r);
                        for (int c = 0; c < reader.FieldCount; c++)
                        {
                            SetCell(row, c, reader.GetValue(c));
                        }
                    }
                }
            }
            using (var file = File.Create(_path))
            {
                _workbook.Write(file);
            }
        }

        private void Load(ISheet sheet)
        {
            // Jet gives an empty sheet one column, F1.
            int width = 1;
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                width = Math.Max(width, sheet.GetRow(r)?.LastCellNum ?? 0);
            }
            var header = sheet.GetRow(0);
            var names = Enumerable.Range(0, width).Select(c => Value(header?.GetCell(c))?.ToString() ?? "F" + (c + 1)).ToArray();
            using (var create = Command("CREATE TABLE " + Table(sheet) + " (" + string.Join(", ", names.Select(n => "[" + n + "]")) + ")"))
            {
                create.ExecuteNonQuery();
            }
            string insert = "INSERT INTO " + Table(sheet) + " VALUES (" + string.Join(", ", names.Select(n => "?")) + ")";
            for (int r = 1; r <= sheet.LastRowNum; r++)
            {
                using (var cmd = Command(insert))
                {
                    var row = sheet.GetRow(r);
                    for (int c = 0; c < width; c++)
                    {
                        cmd.Parameters.Add(new SqliteParameter {Value = Value(row?.GetCell(c)) ?? DBNull.Value});
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static object Value(ICell cell)
        {
            var type = cell == null ? CellType.Blank : cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue.Length > 0 ? cell.StringCellValue : null;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }

        private static void SetCell(IRow row, int column, object value)
        {
            if (value == null || value is DBNull)
            {
                var old = row.GetCell(column);
                if (old != null)
                {
                    row.RemoveCell(old);
                }
                return;
            }
            var cell = row.GetCell(column) ?? row.CreateCell(column);
            if (value is string)
            {
                cell.SetCellValue((string) value);
            }
            else if (value is bool)
            {
                cell.SetCellValue((bool) value);
            }
            else
            {
                cell.SetCellValue(Convert.ToDouble(value));
            }
        }

        private static string Table(ISheet sheet)
        {
            return "[" + sheet.SheetName + "$]";
        }

        private long Changes()
        {
            using (var cmd = Command("SELECT total_changes()"))
            {
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        private SqliteCommand Command(string sql)
        {
            var cmd = _sqlite.CreateCommand();
            cmd.CommandText = sql;
            return cmd;
        }
    }
}
