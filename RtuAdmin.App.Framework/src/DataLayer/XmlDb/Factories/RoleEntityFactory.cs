/*
 * Builds a RoleEntity around a PolicyRoleXml chosen from the param. An XElement is wrapped, and an
 * existing PolicyRoleXml is used as it is. Anything else, including null, gets a new "role"
 * element that is set to defaults using the clock and appended under the parent element. Only that
 * last case changes the shared parent element.
 */
using System.Xml.Linq;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Factories
{
    public class RoleEntityFactory : IEntityFactory<RoleEntity>
    {
        private readonly IClock _clock;
        private readonly ILogger _logger;
        private readonly XElement _parentElement;
        private readonly ISubscriptionService _subscriptionService;

        public RoleEntityFactory(ISubscriptionService subscriptionService, XElement parentElement, IClock clock, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _parentElement = parentElement;
            _clock = clock;
            _logger = logger;
        }

        public RoleEntity Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        public RoleEntity Create(EntityToken token, object param = null)
        {
            PolicyRoleXml policyRole;

            // The XElement case is checked first, so an element is wrapped rather than tested as a
            // PolicyRoleXml.
            var element = param as XElement;
            if (element != null)
            {
                policyRole = new PolicyRoleXml(element, _logger);
            }
            else
            {
                policyRole = param as PolicyRoleXml;

                if (policyRole == null)
                {
                    var xElement = new XElement("role");
                    policyRole = new PolicyRoleXml(xElement, _logger);
                    policyRole.SetToDefaults(_clock);
                    // Adding the new element under the parent makes the default role part of that
                    // XML tree.
                    _parentElement.Add(xElement);
                }
            }

            var entity = new RoleEntity(_subscriptionService, token,  policyRole, _logger);
            return entity;
        }
    }
}
