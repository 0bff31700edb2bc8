/*
 * Brings a project database to schema 0.2.50 in two passes: it first creates the four new tables
 * through DbUtil.CreateTable, then appends integer and boolean columns to existing and newly
 * created tables. The second pass depends on the first, because IOScaling must exist before its
 * DecimalPlaces and Enabled columns are appended. The two private helpers only forward to DbUtil,
 * with the connection moved to the first argument.
 */
using System.Data.OleDb;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Migrators
{
    //SchemaVersion=0.02.50
    
    //Schema migrates:
    //-Create new Security, PhoneList, NetworkListParam and IOScaling tables.
    //-Add Protocol.ProcessorId, Port.ProcessorId, NetworkList.ProcessorId, NetworkList.Timeout and NetworkList.Retries columns.
    //-Add PortClass.Category column.
    //-Add IOScaling.DecimalPlaces and IOScaling.Enabled columns.
    public class Migrator000250Schema : IDatabaseMigrator
    {
        #region SQL Strings

        /// <summary>
        /// IOScaling and Security declare foreign keys to Component and RTU, so those tables must
        /// already be in the database when these statements run; PhoneList instead uses RTUAddress
        /// as its primary key, allowing one row per address.
        /// </summary>
        private const string CreateIoScalingTableSql = "CREATE TABLE IOScaling (ScalingID  AUTOINCREMENT PRIMARY KEY, ComponentID INTEGER, Enabled YESNO, Offset INTEGER, MinValue FLOAT, MaxValue FLOAT, Units CHAR(20), CONSTRAINT Component_IOScaling FOREIGN KEY (ComponentID) REFERENCES Component)";
        private const string CreatePhoneListTableSql = "CREATE TABLE PhoneList (RTUAddress INTEGER CONSTRAINT PrimaryKey PRIMARY KEY, PrimaryPhone CHAR(50), SecondaryPhone CHAR(50), ProcessorId INTEGER)";
        private const string CreateSecurityTableSql = "CREATE TABLE Security (LoginID AUTOINCREMENT PRIMARY KEY, RTUID INTEGER, UserName CHAR(50), UserPassword CHAR(50), AccessLevel INTEGER, CONSTRAINT RTU_Security FOREIGN KEY (RTUID) REFERENCES RTU)";

        #endregion

        public Migrator000250Schema() { }

        /// <summary>
        /// The text is built from ToVersion, so it follows that property if the target version
        /// changes.
        /// </summary>
        public string Description { get { return string.Format("Update schema to {0}.", ToVersion); } }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            DbUtil.CreateTable("Security", CreateSecurityTableSql, conn.OleDbConnection);
            DbUtil.CreateTable("PhoneList", CreatePhoneListTableSql, conn.OleDbConnection);
            DbUtil.CreateTable("NetworkListParam", "CREATE TABLE NetworkListParam (ParamID AUTOINCREMENT PRIMARY KEY, ID INTEGER, Name CHAR(40), Val CHAR(80))", conn.OleDbConnection);
            DbUtil.CreateTable("IOScaling", CreateIoScalingTableSql, conn.OleDbConnection);

            // Port, Protocol and NetworkList are not created here, so these appends expect those
            // tables to exist from earlier schemas.
            AppendIntegerColumn("Port", "ProcessorId", conn.OleDbConnection);
            AppendIntegerColumn("Protocol", "ProcessorId", conn.OleDbConnection);
            AppendIntegerColumn("NetworkList", "ProcessorId", conn.OleDbConnection);
            AppendIntegerColumn("NetworkList", "Timeout", conn.OleDbConnection);
            AppendIntegerColumn("NetworkList", "Retries", conn.OleDbConnection);
            AppendIntegerColumn("PortClass", "Category", conn.OleDbConnection);
            AppendIntegerColumn("IOScaling", "DecimalPlaces", conn.OleDbConnection);
            AppendBooleanColumn("IOScaling", "Enabled", conn.OleDbConnection);
        }

        public SchemaVersion ToVersion { get { return new SchemaVersion(0, 2, 50); } }

        private void AppendBooleanColumn(string table, string column, OleDbConnection conn)
        {
            DbUtil.AppendBooleanColumn(conn, table, column);
        }

        private void AppendIntegerColumn(string table, string column, OleDbConnection conn)
        {
            DbUtil.AppendIntegerColumn(conn, table, column);
        }
    }
}
