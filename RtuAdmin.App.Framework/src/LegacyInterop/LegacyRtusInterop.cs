/*
 * Forwards legacy RTU events to the RTU model layer. UpdateFrom only copies legacy values into the
 * model, while OnChanged leaves the model as it is and instead notifies IRtu subscribers and
 * refreshes the current context if that RTU is selected.
 */
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    public class LegacyRtusInterop : LegacyInteropBase<IRtuModel, RtuEntity>
    {
        private readonly ICurrentContextService _contextService;
        private readonly ISubscriptionService _subscriptionService;

        internal LegacyRtusInterop(IModelRepositories modelRepositories, IEntityRepositories entityRepositories, ICurrentContextService contextService,
            ISubscriptionService subscriptionService, ILogger logger)
            : base(modelRepositories, entityRepositories, modelRepositories.Rtus, entityRepositories.Rtus, logger.GetChild("Rtus"))
        {
            _contextService = contextService;
            _subscriptionService = subscriptionService;
        }

        public void UpdateFrom(IRtu legacyRtu)
        {
            // The legacy object carries its model, which is resolved through the repository before
            // the values are copied.
            IRtuModel rtu = _modelRepositories.Rtus.GetByReference(legacyRtu.Model);
            rtu.UpdateFrom(legacyRtu);
        }

        public void OnChanged(IRtu legacyRtu)
        {
            IRtuModel rtu = _modelRepositories.Rtus.GetByReference(legacyRtu.Model);
            // Subscribers of the IRtu type are notified first, then the context refresh follows.
            _subscriptionService.OnChanged<IRtu>(rtu);
            _contextService.RefreshIfSelected(rtu);
        }
        /// <summary>
        /// Removes only the model; no entity repository is touched here.
        /// </summary>
        public void Delete(IRtuModel model)
        {
            _modelRepositories.Rtus.Delete(model);
        }
    }
}
