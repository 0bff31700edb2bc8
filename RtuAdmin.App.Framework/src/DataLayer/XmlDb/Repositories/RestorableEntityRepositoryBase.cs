/*
 * Base class for repositories whose entities can be turned into images and restored from them;
 * each repository gets a restore point stack built over itself.
 */
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories
{
    public abstract class RestorableEntityRepositoryBase<T, TImage> : RepositoryBase<T>, IRestorableEntityRepository<T>
        where T : class, IEntity, IRestorable<TImage>
        where TImage : EntityBase<T, TImage>.SerializableImageBase
    {
        protected RestorableEntityRepositoryBase(IChangedBroadcaster<IRepository<T>> broadcaster, IEntityFactory<T> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger)
        {
            // The repository passes itself as both arguments of the stack.
            RestorePoints = new RestorePointsStack<T, TImage>(this, this);
        }

        public IRestorePointsStack RestorePoints { get; private set; }
    }
}
