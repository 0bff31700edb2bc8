/*
 * Schema step to 4.5.0 that migrates the five project-wide DNP3 default parameter strings (BI, BO,
 * BC, AI and AO). If any of them changed, it then reruns a set of earlier variable migrators over
 * the project. MigrateDefaults passes each string through the defaults migrators in order and
 * compares the result with the original. It writes all five back only when at least one of them
 * differs.
 */
using System;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using Zalnemex.Utilities.Logging;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator040500Dnp3Defaults : IDatabaseMigrator
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Applied in array order to each default string; the second migrator receives the first
        /// one's output.
        /// </summary>
        private readonly MigrateDnp3ParamatersStringsBase[] _defaultsMigrators;
        private readonly IReport _report;
        /// <summary>
        /// Rerun in array order on the same connection. The migrator with 000530 in its name is
        /// listed twice, so it runs twice.
        /// </summary>
        private readonly IDatabaseMigrator[] _variablesMigrators;

        public Migrator040500Dnp3Defaults(string projectPath, IReport report, ILogger logger)
        {
            _report = report;
            _logger = logger.GetChild("040500");
            _defaultsMigrators = new MigrateDnp3ParamatersStringsBase[]
                                     {
                                         new Migrator000540Dnp3NoMappingCleaning(projectPath, _report, _logger),
                                         new Migrator030400Dnp3Variations(projectPath, _report, _logger)
                                     };
            _variablesMigrators = new IDatabaseMigrator[]
                {
                    new Migrator000530Dnp3InsertRefDefType(projectPath, _report, _logger),
                    new Migrator000530Dnp3InsertRefDefType(projectPath, _report, _logger),
                    new Migrator000540Dnp3NoMappingCleaning(projectPath, _report, _logger),
                    new Migrator030400Dnp3Variations(projectPath, _report, _logger),
                };
        }

        public string Description
        {
            get { return "DNP3 variable defaults."; }
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(4, 5, 0); }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            var defaultsModified = MigrateDefaults(conn);
            if (defaultsModified)
            {
                _logger.Info("DNP3 defaults migrated. Rerunning migration on DNP3 variables.");
                foreach (var m in _variablesMigrators)
                {
                    _logger.Debug("Rerunning migrator {0} (Schema {1}).", m.Description, m.ToVersion.ToString(3));
                    // Each rerun receives the fromVersion given to this step, not the ToVersion
                    // that migrator declares.
                    m.Migrate(fromVersion, conn);
                }
            }
        }

        private bool MigrateDefaults(MigratingProjectConnection conn)
        {
            // Retrieve data

            string paramsBI = conn.GetParameter("ProjectParam", "defaultdnp_BI", 0);
            // A missing BI default is treated as no defaults at all, and the other four strings
            // are not read.
            if (paramsBI == null)
            {
                _logger.Debug("No defaults.");
                return false;
            }
            string paramsBO = conn.GetParameter("ProjectParam", "defaultdnp_BO", 0);
            string paramsBC = conn.GetParameter("ProjectParam", "defaultdnp_BC", 0);
            string paramsAI = conn.GetParameter("ProjectParam", "defaultdnp_AI", 0);
            string paramsAO = conn.GetParameter("ProjectParam", "defaultdnp_AO", 0);

            // Becomes true if any of the five strings changes, and stays true after that.
            bool isModified = false;

            // Run migrations

            string result = MigrateParametersString("defaultdnp_BI", paramsBI, DataType.UInt32);
            // Compares by string value. For example, "1,2" turned into "1,2,0" counts as a change.
            isModified |= result != paramsBI;
            paramsBI = result;

            result = MigrateParametersString("defaultdnp_BO", paramsBO, DataType.UInt32);
            isModified |= result != paramsBO;
            paramsBO = result;

            result = MigrateParametersString("defaultdnp_BC", paramsBC, DataType.Struct);
            isModified |= result != paramsBC;
            paramsBC = result;

            // The AI data type is read from field 7 and the AO data type from field 5. An absent
            // field or an Uninitialized value falls back to Struct.
            DataType dataType = GetDataType(paramsAI, 7, DataType.Struct);
            result = MigrateParametersString("defaultdnp_AI", paramsAI, dataType);
            isModified |= result != paramsAI;
            paramsAI = result;

            dataType = GetDataType(paramsAO, 5, DataType.Struct);
            result = MigrateParametersString("defaultdnp_AO", paramsAO, dataType);
            isModified |= result != paramsAO;
            paramsAO = result;

            // Either all five strings are saved or none are, so unchanged strings are also
            // rewritten when any one differs.
            if (isModified)
            {
                // Save results

                conn.SetParameter("ProjectParam", "defaultdnp_BI", paramsBI, 0);
                conn.SetParameter("ProjectParam", "defaultdnp_BO", paramsBO, 0);
                conn.SetParameter("ProjectParam", "defaultdnp_BC", paramsBC, 0);
                conn.SetParameter("ProjectParam", "defaultdnp_AI", paramsAI, 0);
                conn.SetParameter("ProjectParam", "defaultdnp_AO", paramsAO, 0);
            }
            return isModified;
        }

        /// <summary>
        /// Reads a numeric DataType at a comma-separated index. For example, "a,b,c,d,e,3" with
        /// index 5 casts 3. With index 7 that list is too short, so the default is returned. A
        /// non-integer field at the index throws.
        /// </summary>
        private static DataType GetDataType(string parameters, int dataTypeIndex, DataType defaultDataType)
        {
            DataType dataType = defaultDataType;
            string[] fields = parameters.Split(',');
            if (dataTypeIndex < fields.Length)
            {
                var d = (DataType) int.Parse(fields[dataTypeIndex]);
                if (d != DataType.Uninitialized)
                    dataType = d;
            }
            return dataType;
        }

        /// <summary>
        /// Passes the string through each defaults migrator in order, and each one gets the
        /// previous one's output. The last two characters of the name (for example "BI") are passed
        /// as pointType.
        /// </summary>
        private string MigrateParametersString(string name, string parameters, DataType defaultDataType)
        {
            // For example, "defaultdnp_AO" gives "AO".
            var pointType = name.Substring(name.Length - 2);
            foreach (MigrateDnp3ParamatersStringsBase m in _defaultsMigrators)
                parameters = m.MigrateParametersString(name, parameters.Split(','), false, defaultDataType, pointType,
                    DataDirection.Input, -1, null, null);
            return parameters;
        }
    }
}
