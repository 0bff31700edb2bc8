/*
 * Creates the composite project file writer and reader used to persist entities in binary storage.
 */
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;

namespace RtuAdmin.App.Framework.DataLayer.BinaryDb.Repositories
{
    public interface IEntitiesPersistenceFactory
    {
        CompositeProjectFileWriter CreateWriter();
        CompositeProjectFileReader CreateReader();
    }
}
