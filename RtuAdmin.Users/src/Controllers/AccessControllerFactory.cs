/*
 * Builds an access controller from an XML security policy document, creating a new subscription
 * service, policy entity and policy model on each call. The resulting controller receives a
 * user-password key algorithm, a change broadcaster, the logger and the owning window. It also
 * receives PromptUserToAuthenticate as the callback it uses to ask a user for credentials through
 * a change-password view.
 */
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Factories;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.ViewModels;
using Zalnemex.Security;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Users.Controllers
{
    public class AccessControllerFactory : IAccessControllerFactory
    {
        #region Constructors and Destructor

        public AccessControllerFactory(INavigationController navigationController, IOwningWindow parent, IClock clock, ILogger logger)
        {
            _navigationController = navigationController;
            _parent = parent;
            _clock = clock;
            _logger = logger;
        }

        #endregion

        #region Public Methods

        public IAccessControl Create([NotNull] IXDocument policySource)
        {
            // Each Create call builds its own subscription service, which the entity and the model
            // factory share, so both use the same subscriptions.
            var subscriptionService = new SubscriptionService(_logger);
            var policyEntity = new SecurityPolicyEntity(policySource, subscriptionService, new EntityToken(), _clock, _logger);
            var policyModelFactory = new PolicyModelFactory(subscriptionService, policyEntity, _clock, _logger);

            // The model is created against the entity's token before the entity loads, and is
            // initialised only after Load has run.
            var model = policyModelFactory.Create(policyEntity.Token, null);

            policyEntity.Load();
            model.Initialise();

            var keyAlgorithm = new UserPasswordKeyAlgorithm(new PasswordKeyAlgorithm());
            var security = new PolicyAuthenticationAndAccessController(model, keyAlgorithm, new StateBroadcaster<IAccessControl>(new ChangeBroadcaster<IAccessControl>()), _logger, PromptUserToAuthenticate, _parent);

            return security;
        }

        #endregion

        #region Private Methods

        public bool PromptUserToAuthenticate(IUserModel user, IAccessControl accessController, string title)
        {
            // The same user is passed as both arguments, and the method returns whatever Show
            // reports, which the controller receives through the callback.
            return new ChangePasswordViewModel(user, user, accessController, _parent, title, _navigationController, _logger).Show();
        }
        #endregion

        #region Fields

        private readonly IClock _clock;
        private readonly INavigationController _navigationController;
        private readonly IOwningWindow _parent;
        private readonly ILogger _logger;
        #endregion
    }
}
