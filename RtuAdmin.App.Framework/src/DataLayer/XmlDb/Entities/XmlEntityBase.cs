using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;


namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Entities
{
    /// <summary>
    /// Base class for entities residing in memory, using XML for internal data storage.
    /// </summary>
    /// <typeparam name="T">The entity that is to be serialised</typeparam>
    /// <typeparam name="TImage">The external serialisable image of the entity</typeparam>
    public abstract class XmlEntityBase<T, TImage> : EntityBase<T, TImage>, IXmlEntity
        where T : IEntity, IRestorable<TImage>
        where TImage : EntityBase<T, TImage>.SerializableImageBase
    {
        protected XmlEntityBase(ISubscriptionService subscriptionService, EntityToken token)
            : base(subscriptionService, token)
        {
        }
    }
}
