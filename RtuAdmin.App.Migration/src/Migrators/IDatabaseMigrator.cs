/*
 * Contract for one migration step that upgrades a project database to ToVersion.
 */
namespace RtuAdmin.App.Migration.Migrators
{
	public interface IDatabaseMigrator
	{
		string Description { get; }
		SchemaVersion ToVersion { get; }
		void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn);
	}
}
