/*
 * Gives migration code access to a module project's history through one IDatabaseSession. History
 * wraps that session in a new ModuleProjectMigrationRespository on each access.
 * AddProjectHistoryTable creates the ProjectHistory table and then returns the same kind of
 * wrapper.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Repositories
{
    public class IsagrafModuleMigrationRepository
    {
        readonly IDatabaseSession _session;

        public IsagrafModuleMigrationRepository( IDatabaseSession session )
        {
            _session = session;
        }

        public ModuleProjectMigrationRespository History
        {
            get
            {
                return new ModuleProjectMigrationRespository( _session );
            }
        }

        public ModuleProjectMigrationRespository AddProjectHistoryTable()
        {
            // CREATE TABLE fails if ProjectHistory already exists. Only UtcDateTime and
            // Description are declared not null.
            _session.DoCommand( @"create table ProjectHistory 
  (
    [UtcDateTime] datetime not null,
    [Description] varchar(255) not null, 
    [UserName] varchar(63), 
    [UserDomainName] varchar(255), 
    [MachineName] varchar(63)
  )" );
            return History;
        }
    }
}
