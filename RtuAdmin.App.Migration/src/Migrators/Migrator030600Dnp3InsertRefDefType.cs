/*
 * Reapplies the shared DNP3 data-type insertion of MigratorDnp3InsertRefDefType as schema step
 * 3.6.0, with description 'Insert DNP3 data type #2.' and a logger child named 030600.
 */
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;
using RtuAdmin.App.IsaGrafCs;
using System.Data.OleDb;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator030600Dnp3InsertRefDefType : MigratorDnp3InsertRefDefType
	{
		public Migrator030600Dnp3InsertRefDefType(string projectPath, IReport report, ILogger logger)
			: base(projectPath, report, "Insert DNP3 data type #2.", new SchemaVersion(3, 6, 0), logger.GetChild("030600")) { }
	}
}
