/*
 * Migration step that does nothing and only marks a schema version as reached.
 */
namespace RtuAdmin.App.Migration.Migrators
{
	public class NullMigrator : IDatabaseMigrator
	{
		public NullMigrator(SchemaVersion version)
		{
			ToVersion = version;
		}
		public string Description { get { return "Marker"; } }
		/// <summary>
		/// Empty body: only ToVersion matters, and the connection is left untouched.
		/// </summary>
		public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
		{
		}
		public SchemaVersion ToVersion { get; private set; }
	}
}
