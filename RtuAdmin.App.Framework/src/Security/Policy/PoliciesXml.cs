/*
 * Wraps an XML document whose root is a policies element and exposes each child policy as a
 * PolicyXml. The wrapper list and the XML tree are kept in step: SetPolicyId appends to both.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Security.Policy
{
    public class PoliciesXml
    {
        readonly IClock _clock;
        readonly ILogger _logger;
        readonly List<PolicyXml> _policies;
        readonly XElement _policiesElement;

        public PoliciesXml(XDocument document, IClock clock, ILogger logger)
        {
            _clock = clock;
            _logger = logger;

            // XPath ./policies is evaluated against the document, so it matches the root element
            // only; Single throws if the root is not named policies.
            _policiesElement = document.XPathSelectElements("./policies").Single();
            _policies = new List<PolicyXml>((from x in document.XPathSelectElements("./policies/policy")
                                             select new PolicyXml(x, _clock, _logger)).ToArray());
        }

        public PolicyXml[] Policies
        {
            // Returns a copy, so callers cannot add to or remove from the internal list.
            get { return _policies.ToArray(); }
        }

        /// <summary>
        /// Despite its name, this never changes an existing policy; it appends a new empty policy
        /// element to the XML and a wrapper whose Id is set to the given value.
        /// </summary>
        public void SetPolicyId(string policyId)
        {
            var policyElement = new XElement("policy");
            _policiesElement.Add(policyElement);
            _policies.Add(new PolicyXml(policyElement, _clock, _logger)
            {
                Id = policyId
            });
        }
    }
}
