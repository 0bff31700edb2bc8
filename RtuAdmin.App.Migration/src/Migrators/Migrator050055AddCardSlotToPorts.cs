/*
 * Schema step to 5.0.55 that adds a CardSlotNumber column to Port, fills it from PortNumber and
 * registers port type 18 in PortClass.
 */
namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator050055AddCardSlotToPorts : IDatabaseMigrator
    {
        public string Description
        {
            get { return "Adding support for dual serial option card."; }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            conn.ExecuteSql("ALTER TABLE [Port] ADD [CardSlotNumber] integer DEFAULT 0");
            // Must run after the ALTER. It derives a zero-based slot, so PortNumber 3 gives slot
            // 2.
            conn.ExecuteSql("UPDATE [Port] SET [CardSlotNumber] = [PortNumber]-1");
            conn.ExecuteSql("INSERT INTO [PortClass] ([PortType], [Name], [Description], [Category]) VALUES (18, 'Option I2 - Dual Isolated Serial', 'Isolated dual serial (232/422/485) option', 2)");
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(5, 0, 55); }
        }
    }
}
