using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    /// <summary>
    /// The models of the backup points of one backup category.
    /// </summary>
    public interface IBackupRecordModelRepository : IModelFromXmlEntityRepository<IBackupPointModel>
    {
    }
}
