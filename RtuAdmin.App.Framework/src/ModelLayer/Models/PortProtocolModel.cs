/*
 * Models a protocol attached to a port. It has no stored entity, so it carries only its
 * ProtocolType and the base model's identity. Removing it just marks its EntityState as Deleted,
 * and change notifications and initialisation do nothing.
 */
namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    using DataLayer;
    using LegacyInterop;
    using global::Zalnemex.Utilities.Logging;
    using Repositories;
    using Subscriptions;

    public class PortProtocolModel : ModelBase<IPortProtocolModel, PortProtocolModel>, IPortProtocolModel
    {
        public PortProtocolModel(RtuProtocolType protocolType, IHoldableNotifier repository, ISubscriptionService subscriptionService, ILogger logger)
            : base(repository, subscriptionService, new EntityToken(), logger)
        {
            // ProtocolType is fixed at construction; its setter is private.
            ProtocolType = protocolType;
        }


        protected override IEntity Entity
        {
            // Each read returns a fresh NullEntity, so there is no backing data to load or save.
            get { return new NullEntity(); }
        }
        public void OnRemoved()
        {
            // Removal and Delete share one path: both only flag the model as deleted.
            Delete();
        }


        public RtuProtocolType ProtocolType { get; private set; }


        #region Interface Members: IModel
        public override void OnChange(object state)
        {
        }


        public override void Initialise()
        {
        }
        #endregion


        #region Interface Members: IPortProtocolModel
        public void Delete()
        {
            EntityState = EntityState.Deleted;
        }
        #endregion


        public override int GetHashCode()
        {
            // The base hash is multiplied by 397 and XOR-ed with the protocol enum value, so two
            // models alike in all else but protocol usually hash differently.
            return (base.GetHashCode()*397) ^ (int) ProtocolType;
        }


        public override bool Equals(object obj)
        {
            var other = obj as IPortProtocolModel;
            if (other != null)
            {
                // Any IPortProtocolModel goes to the Equals overload that takes that interface;
                // other objects fall back to base.Equals.
                return Equals(other);
            }
            return base.Equals(obj);
        }
    }
}
