/*
 * Reruns the module ISaGRAF folder check inherited from
 * Migrator000410ModuleISaGRAFDirectoriesCheck as schema step 2.3.10. Only Description and
 * ToVersion are overridden, and every other behaviour comes unchanged from the base class.
 */
#region Imports

using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

#endregion

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator020310ModuleISaGRAFDirectoriesCheck : Migrator000410ModuleISaGRAFDirectoriesCheck
	{
		public Migrator020310ModuleISaGRAFDirectoriesCheck(string projectPath, IReport report, ILogger logger)
			: base(projectPath, report, logger)
		{
		}

		public override string Description
		{
			get { return "Check Module ISaGRAF folder names (beta builds pass)."; }
		}

		public override SchemaVersion ToVersion
		{
			get { return new SchemaVersion(2, 3, 10); }
		}
	}
}
