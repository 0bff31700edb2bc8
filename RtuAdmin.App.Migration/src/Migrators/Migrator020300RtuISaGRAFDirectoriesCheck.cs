/*
 * Reruns the RTU ISaGRAF folder reconciliation of the 0.4.0 migrator as schema step 2.3.0. Only
 * Description and ToVersion are overridden, so Migrate, its constructor arguments and its logger
 * are those of the base.
 */
#region Imports

using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

#endregion

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator020300RtuISaGRAFDirectoriesCheck : Migrator000400RtuISaGRAFDirectoriesCheck
	{
		public Migrator020300RtuISaGRAFDirectoriesCheck(string projectPath, IReport report, ILogger logger)
			: base(projectPath, report, logger)
		{
		}

		public override string Description
		{
			get { return "Check RTU ISaGRAF folder names (beta builds pass)."; }
		}

		public override SchemaVersion ToVersion
		{
			get { return new SchemaVersion(2, 3, 0); }
		}
	}
}
