/*
 * Rewrites the DNP3 parameter strings of DNP-prefixed IO point symbols in each module's ISaGRAF
 * library database. MigrateModule runs the base step, then builds a connection to the module's
 * PRJLIBRARY.MDB and passes it to MigrateDnp3Symbols. That method reads the joined Param and
 * Symbols rows and detects the channel-offset format once for the whole set. It then hands each
 * validly named symbol's split values to the abstract MigrateParametersString and writes back any
 * changed string by Num. Subclasses read and change fields by position through the protected Get
 * and Set accessors.
 */
using System.Collections.Generic;
using System.Data;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
    public abstract class MigrateDnp3ParamatersStringsBase : MigrateIsaGrafModulesBase
    {
        /// <summary>
        /// Positions of the fields in a comma-separated DNP3 parameter string.
        /// </summary>
        private const int ClassIndex = 0;
        private const int StaticVarIndex = 1;
        private const int EventVarIndex = 2;
        private const int FrozClassIndex = 3;
        private const int FrozStaticVarIndex = 4;
        private const int FrozEventVarIndex = 5;

        private readonly IReport _report;

        /// <summary>
        /// Returns the new parameter string for one symbol. The caller compares it with the trimmed
        /// original and writes it only when they differ; a null result differs from any original
        /// and is stored as an empty string.
        /// </summary>
        internal abstract string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, DataType dataType, string type, DataDirection direction, int processorSlotId, MigratingProjectConnection projectDatabaseConnection, System.Data.OleDb.OleDbConnection isagrafDatabaseConnection);

        protected MigrateDnp3ParamatersStringsBase(string projectPath, IReport report, ILogger logger)
            : base(projectPath, logger)
        {
            _report = report;
        }

        protected static bool IsUnmigrated031001(string moduleIsaGrafFolderName, AppVersion projectFileVersion)
        {
            return moduleIsaGrafFolderName != "ISaGRAF_Project" 
                && projectFileVersion >= new AppVersion("3.10.1.25")
                && projectFileVersion < new AppVersion("3.11.0.1434");
        }

        /// <summary>
        /// Format is decided once for all rows of a module, so every symbol in that module is
        /// migrated with the same layout assumption.
        /// </summary>
        private static bool DetectChannelOffsetFormat(DataRowCollection paramStrings)
        {
            var paramLists = new List<string[]>();

            foreach (DataRow paramStringRow in paramStrings)
            {
                // A DBNull Val makes this cast throw InvalidCastException. Trimming first stops
                // outer spaces from sticking to the first or last field.
                string str = ((string)paramStringRow["Val"]).Trim();

                string[] paramValues = str.Split(',');

                paramLists.Add(paramValues);
            }

            return DnpObjectParameterFormating.IsChannelOffsetFormat(paramLists);
        }

        private bool MigrateDnp3Symbols(MigratingIsaGrafDatabseConnection isagrafDatabaseConnection, int moduleSlotId, MigratingProjectConnection projectDatabaseConnection)
        {
            bool updated = false;

            // Every row of the query below is limited to the boolean, integer and real IO point
            // type ids found in this module's own database.
            string idList = isagrafDatabaseConnection.GetIoDataTypeList();

            // The join links each symbol to its parameter row through Symbols.Hook = Param.Num, so
            // DNP symbols without a Param row are not returned.
            DataRowCollection paramRows = DbUtil.GetRows(string.Format(
                @"SELECT Param.Num, Param.Val, Symbols.Name, Symbols.RefDefType, Symbols.RefDirection 
                                              FROM Param
                                              INNER JOIN Symbols on Symbols.Hook = Param.Num 
                                              WHERE Symbols.Name LIKE 'DNP%' AND Symbols.RefDefType IN ({0})", idList), isagrafDatabaseConnection.OleDbConnection);

            // Detection must see every row before any row is rewritten, since one row's rewrite
            // depends on the format of the whole set.
            bool channelOffsetFormat = DetectChannelOffsetFormat(paramRows);

            foreach (DataRow paramRow in paramRows)
            {
                var name = ((string)paramRow["Name"]).Trim();
                // Unboxing straight to the enums needs each column's boxed value to have the
                // enum's underlying type; otherwise InvalidCastException is thrown.
                var dataType = (DataType)paramRow["RefDefType"];
                var direction = (DataDirection)paramRow["RefDirection"];
                var valuesString = ((string)paramRow["Val"]).Trim();

                var paramValues = valuesString.Split(',');

                var parser = new Dnp3SymbolNameParser(_report);

                // Symbols with invalid names are skipped and reported by the parser through
                // _report, so their parameters stay as they were.
                if (parser.IsValid(name))
                {
                    // The type text parsed from the symbol name is passed along with the
                    // database's RefDefType, so the override sees both.
                    var type = parser.GetDataType(name);

                    string updatedString =
                        MigrateParametersString(name, paramValues, channelOffsetFormat, 
                                                dataType, type, direction, moduleSlotId, 
                                                projectDatabaseConnection, isagrafDatabaseConnection.OleDbConnection);

                    // Only changed strings are written, so a rerun on migrated data causes no
                    // updates.
                    if (updatedString != valuesString)
                    {
                        // Quotes are doubled so the value stays a single SQL string literal; null
                        // is written as empty.
                        string escapedString = (updatedString ?? string.Empty).Replace("'", "''");

                        string sql = "UPDATE Param SET Val = '" + escapedString + "' WHERE Num = " + (int) paramRow["Num"];

                        // Only an update that affects at least one row sets the flag. Once it is
                        // true, later rows cannot clear it.
                        updated |= DbUtil.DoCommand(sql, isagrafDatabaseConnection.OleDbConnection) > 0;
                    }
                }
            }

            return updated;
        }

        /// <summary>
        /// Builds the same comma list as the connection class's GetIoDataTypeList, but from a bare
        /// OleDbConnection.
        /// </summary>
        private static string GetIoDataTypeList(System.Data.OleDb.OleDbConnection moduleProjectConnection)
        {
            var ioPointRows = DbUtil.GetRows("SELECT Name, RefDefType FROM [Sorted definition type] where Name in ('IOPOINT_B', 'IOPOINT_D', 'IOPOINT_R')", moduleProjectConnection);

            var ids = new List<string>();

            foreach (DataRow ioPointRow in ioPointRows)
            {
                ids.Add(((int)ioPointRow["RefDefType"]).ToString());
            }

            return string.Join(",", ids.ToArray());
        }

        protected override bool MigrateModule(string rtuName, string rtuIsaGrafName, string moduleIsaGrafFolderName, int moduleSlotId, MigratingProjectConnection conn)
        {
            // The base step runs first and its flag is kept, so isUpdated is true if either step
            // changed something.
            bool isUpdated = base.MigrateModule(rtuName, rtuIsaGrafName, moduleIsaGrafFolderName, moduleSlotId, conn);

            var moduleProjectConnectionString = GetModuleProjectConnectionString(rtuIsaGrafName, moduleIsaGrafFolderName);

            // The using block disposes the session at the end of each module, so that module's MDB
            // is released before the next module is processed.
            using (var moduleProjectConnection = new MigratingIsaGrafDatabseConnection(moduleProjectConnectionString, rtuName, Logger))
            {
                isUpdated |= MigrateDnp3Symbols(moduleProjectConnection, moduleSlotId, conn);
            }

            return isUpdated;
        }


        /// <summary>
        /// These accessors throw FormatException on a non-numeric field and
        /// IndexOutOfRangeException when the string has fewer fields than the index.
        /// </summary>
        protected int GetClass(string[] values)
        {
            // For values 1,2,3,0,0,0 the getters return class 1, static variation 2 and event
            // variation 3, read from fields 0, 1 and 2.
            return int.Parse(values[ClassIndex]);
        }

        protected int GetStaticVariation(string[] values)
        {
            return int.Parse(values[StaticVarIndex]);
        }

        protected int GetEventVariation(string[] values)
        {
            return int.Parse(values[EventVarIndex]);
        }

        protected void SetEventVariation(string[] values, string varNumber)
        {
            // The setters write into the caller's array in place with no numeric check, so any
            // text given here ends up in that array.
            values[EventVarIndex] = varNumber;
        }

        protected void SetStaticVariation(string[] values, string varNumber)
        {
            values[StaticVarIndex] = varNumber;
        }

        protected int GetFrozClass(string[] values)
        {
            return int.Parse(values[FrozClassIndex]);
        }

        protected int GetFrozStaticVariation(string[] values)
        {
            return int.Parse(values[FrozStaticVarIndex]);
        }

        protected int GetFrozEventVariation(string[] values)
        {
            return int.Parse(values[FrozEventVarIndex]);
        }

        protected void SetFrozEventVariation(string[] values, string varNumber)
        {
            values[FrozEventVarIndex] = varNumber;
        }

        protected void SetFrozStaticVariation(string[] values, string varNumber)
        {
            values[FrozStaticVarIndex] = varNumber;
        }
    }
}
