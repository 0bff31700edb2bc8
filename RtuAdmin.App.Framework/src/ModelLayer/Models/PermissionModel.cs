/*
 * Holds one read-only security permission (id, name, PID, description) taken from constructor
 * arguments rather than loaded from a database entity. It passes a NullSubscriptionService and a
 * fresh EntityToken to ModelBase, and its Initialise, OnChange and OnDeleted do nothing, so the
 * values never change after construction.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public class PermissionModel : ModelBase<IPermissionModel, PermissionModel>, IPermissionModel
    {
        public PermissionModel(PermissionID id, string name, string pid, string description, IRepository<IPermissionModel> repository, ILogger logger)
            : base(repository, new NullSubscriptionService(), new EntityToken(), logger)
        {
            Id = id;
            Name = name;
            PID = pid;
            Description = description;
        }

        public PermissionID Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string PID { get; private set; }

        public override void Initialise()
        {
            ;
        }

        public override void OnChange(object state)
        {
            ;
        }

        public override void OnDeleted()
        {
            ;
        }

        public override string ToString()
        {
            // Puts the id first and the quoted name second, the name inside single quotes.
            return string.Format("Permission {0}: '{1}'", Id, Name);
        }

        /// <summary>
        /// There is no backing entity, so this is null; all state lives in the properties set by
        /// the constructor.
        /// </summary>
        protected override IEntity Entity {get { return null;}}
    }
}
