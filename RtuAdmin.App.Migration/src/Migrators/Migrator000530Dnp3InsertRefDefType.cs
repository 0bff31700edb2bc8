/*
 * Registers the shared DNP3 data-type insertion of MigratorDnp3InsertRefDefType as schema step
 * 0.5.30, supplying only its description, target version and a logger child named 000530.
 */
#region Imports

using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;

#endregion

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator000530Dnp3InsertRefDefType : MigratorDnp3InsertRefDefType
	{
		public Migrator000530Dnp3InsertRefDefType(string projectPath, IReport report, ILogger logger)
			: base(projectPath, report, "Insert DNP3 data type.", new SchemaVersion(0, 5, 30), logger.GetChild("000530"))
		{
		}
	}
}
