/*
 * Schema step to 6.1.0 that stops migration of any project holding a component of the listed G30
 * component types. It changes no data and only records an error on the report. The controller
 * checks for errors after each step, so it then stops the loop without advancing the schema
 * version.
 */
using System.Diagnostics.CodeAnalysis;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator060100FailWhenProjectHasG30Component : IDatabaseMigrator
    {
        private readonly IReport _report;

        public Migrator060100FailWhenProjectHasG30Component(IReport report)
        {
            _report = report;
        }

        public string Description
        {
            get { return "Fail migration if project contains any G30 components"; }
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(6, 1, 0); }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            var rows = conn.GetRows("select 1 from Component where ComponentType in (101, 102, 103, 132, 133, 134, 135, 293, 294, 295)");
            // A single matching row is enough to record the error.
            if (rows.Count > 0)
                _report.Error("This project cannot be migrated because it contains G30 components. These are supported by Toolbox PLUS version 4.0.0 and earlier. If you remove G30 components from this project, then you will be able to migrate this project to the version of Toolbox PLUS you are running now, which does not support G30 components.");
        }
    }
}
