using System.Xml.Linq;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Factories
{
    /// <summary>
    /// Factory to create UserEntity objects.
    /// </summary>
    public class UserEntityFactory : IEntityFactory<UserEntity>
    {
        private readonly ILogger _logger;
        private readonly XElement _parentElement;
        private readonly ISubscriptionService _subscriptionService;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserEntityFactory(ISubscriptionService subscriptionService, XElement parentElement, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _parentElement = parentElement;
            _logger = logger;
        }


        /// <summary>
        /// Creates a new UserEntity object.
        /// </summary>
        public UserEntity Create(object param = null)
        {
            // Unlike the other factories, param is passed through here, so an XElement or
            // PolicyUserXml still takes effect with a fresh token.
            return Create(new EntityToken(), param);
        }


        /// <summary>
        /// Creates a new UserEntity object.
        ///     param parameter should be one of
        ///         XElement - new XML user element to use
        ///         PolicyUserXml - pre-initialized user element to use
        /// </summary>
        public UserEntity Create(EntityToken token, object param = null)
        {
            // An XElement is wrapped as given and is not added under the parent element; the
            // caller decides where it lives in the document.
            var element = param as XElement;
            if (element != null)
            {
                return new UserEntity(_subscriptionService, token, new PolicyUserXml(element, _logger));
            }

            // A PolicyUserXml is used as is; anything else, including null, falls through to
            // building a new default user.
            var policyUserXml = param as PolicyUserXml;
            if (policyUserXml == null)
            {
                var userElement = new XElement("user");
                policyUserXml = new PolicyUserXml(userElement, _logger);
                policyUserXml.SetToDefaults();
                // Only a default-built user is attached to the parent element, so creating one
                // this way always grows the document by one user element.
                _parentElement.Add(userElement);
            }
            return new UserEntity(_subscriptionService, token, policyUserXml);
        }
    }
}
