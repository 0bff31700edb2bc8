/*
 * Restorable repository of SeFtaServerEntity items. It reads and writes them through composite
 * project file readers and writers, and separately loads and saves them against the user
 * configuration.
 */
using RtuAdmin.App.Framework.Config;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework.DataLayer.BinaryDb.Repositories
{
    public interface ISeFtaEntityRepository : IRestorableEntityRepository<SeFtaServerEntity>
    {
        void Read(CompositeProjectFileReader reader);
        void Write(CompositeProjectFileWriter writer);
        void Load(IUserConfiguration userConfiguration);
        void Save(IUserConfiguration userConfiguration);
    }
}
