/*
 * Opens the MDB of every ISaGRAF module in the project, since ModuleRequiresMigration accepts all
 * of them, and renames DNP3 symbols that fail strict validation to their normalised form. A rename
 * is skipped when normalisation yields nothing. It is reported as an error when another DNP symbol
 * already has the new name. Otherwise it is applied and reported as a warning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Cleans DNP3 symbol names in the ISaGRAF MDBs
    /// </summary>
    public class Migrator000450IsaGrafCleanDnp3SymbolNames : MigrateIsaGrafModulesBase, IDatabaseMigrator
    {
        private readonly IReport _report;

        public Migrator000450IsaGrafCleanDnp3SymbolNames(string projectPath, IReport report, ILogger logger)
            : base(projectPath, logger.GetChild("000450"))
        {
            _report = report;
        }

        protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
        {
           return true;
        }

        protected override bool MigrateModule(string rtuName, string rtuIsaGrafName, string moduleIsaGrafFolderName, int moduleSlotId, MigratingProjectConnection conn)
        {
            bool isUpdated = base.MigrateModule(rtuName, rtuIsaGrafName, moduleIsaGrafFolderName, moduleSlotId, conn);

            string moduleProjectConnectionString = GetModuleProjectConnectionString(rtuIsaGrafName, moduleIsaGrafFolderName);

            using (var moduleProjectConnection = new MigratingIsaGrafDatabseConnection(moduleProjectConnectionString, rtuName, Logger))
            {
                DataRowCollection symbolRows = moduleProjectConnection.GetDnp3SymbolsRows();

                foreach (DataRow symbolRow in symbolRows)
                {
                    CorrectName(symbolRow, moduleProjectConnection);
                }
            }

            return isUpdated;
        }

        private void CorrectName(DataRow symbolRow, MigratingIsaGrafDatabseConnection moduleProjectConnection)
        {
            // The symbol list is read again for each row, so a name set by an earlier rename in
            // the same module counts as taken.
            DataRowCollection symbolRows = moduleProjectConnection.GetDnp3SymbolsRows();

            Dictionary<string, bool> symbolNames = new Dictionary<string, bool>();

            foreach (DataRow row in symbolRows)
            {
                // Add throws if two symbols in the module already share a name.
                symbolNames.Add((string) row["Name"], false);
            }

            var symbolName = (string) symbolRow["Name"];

            // A NullReport swallows the error from IsValid, so only the messages below reach the
            // user.
            var parser = new Dnp3SymbolNameParser(new NullReport());

            if (parser.IsValid(symbolName) == false)
            {
                // For example " dnpbi7 old" becomes "DNPBI7"; a name with no usable DNP3 part
                // gives an empty string and is left unchanged.
                string normalisedName = parser.Normalise(symbolName);

                if (symbolName.Equals(normalisedName, StringComparison.InvariantCulture) == false
                    && string.IsNullOrEmpty(normalisedName) == false)
                {
                    // If "DNPBI7" already exists, renaming " dnpbi7 old" would create a duplicate,
                    // so the clash is reported instead.
                    if (symbolNames.ContainsKey(normalisedName))
                    {
                        _report.Error("DNP3 symbol '{0}' on RTU '{1}' has an invalid name. Cannot fix as a symbol " +
                                      "named '{2}' already exists.", symbolName, moduleProjectConnection.RTUName, normalisedName);
                    }
                    else
                    {
                        _report.Warn("Symbol '{0}' on RTU ‘{1}’ is not in standard format and has been changed to ‘{2}’ .", symbolName,
                            moduleProjectConnection.RTUName, normalisedName);

                        // RefSymbols is the key that SetSymbolName uses in its UPDATE.
                        int symbolId = (int) symbolRow["RefSymbols"];

                        moduleProjectConnection.SetSymbolName(symbolId, normalisedName);
                    }
                }
            }
        }

        public string Description
        {
            get { return "Clean DNP3 symbol names."; }
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(0, 4, 50); }
        }
    }
}
