namespace RtuAdmin.App.Framework.Security.Policy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Utilities;
    using global::Zalnemex.Utilities.Logging;

    /// <summary>
    /// Merges policy documents into one. Reset takes the document to merge into; each Merge then
    /// brings in the users and roles of the same policy from another document, the newer edit of
    /// an item winning and items missing here being added.
    /// </summary>
    public class PolicyMergeStrategy
    {
        private readonly IClock _clock;
        private readonly ILogger _logger;

        public PolicyMergeStrategy(IClock clock, ILogger logger)
        {
            _clock = clock;
            _logger = logger.GetChild("PolicyMerge");
        }

        public XDocument Document { get; private set; }

        public PolicyXml Policy { get; private set; }

        public void Reset(XDocument document)
        {
            Document = document;
            var policyElement = GetPolicyElements(document).FirstOrDefault();
            if (policyElement == null)
            {
                policyElement = new XElement("policy");
                if (document.Root == null)
                {
                    document.Add(new XElement("policies", policyElement));
                }
                else
                {
                    document.Root.Add(policyElement);
                }
            }
            Policy = new PolicyXml(policyElement, _clock, _logger);
        }

        /// <summary>
        /// Returns true if the merged document changed. Only a policy with the same id as the one
        /// being merged into is taken in.
        /// </summary>
        public bool Merge(XDocument document)
        {
            var changed = false;
            foreach (var element in GetPolicyElements(document))
            {
                var other = new PolicyXml(new XElement(element), _clock, _logger);
                if (!IsSamePolicy(other.Id, Policy.Id))
                {
                    _logger.Debug("Skipping policy {0}: it is not policy {1}.", (string)other.Id, (string)Policy.Id);
                    continue;
                }

                changed |= MergeItems(Policy.Users, other.Users);
                changed |= MergeItems(Policy.Roles, other.Roles);

                if (other.NextRoleId > Policy.NextRoleId)
                {
                    Policy.NextRoleId = other.NextRoleId;
                    changed = true;
                }
            }
            return changed;
        }

        private static bool MergeItems<T>(MergableItemsListBase<T> target, MergableItemsListBase<T> source)
            where T : class, IMergableXml<T>, IEquatable<T>
        {
            var changed = false;
            foreach (var item in source.Items.ToArray())
            {
                var existing = target.Items.FirstOrDefault(x => x.Equals(item));
                if (existing == null)
                {
                    target.Add(item);
                    changed = true;
                }
                else
                {
                    changed |= existing.Merge(item);
                }
            }
            return changed;
        }

        private static bool IsSamePolicy(string id, string otherId)
        {
            Guid guid, otherGuid;
            return Guid.TryParse(id, out guid) && Guid.TryParse(otherId, out otherGuid) && guid.Equals(otherGuid);
        }

        private static IEnumerable<XElement> GetPolicyElements(XDocument document)
        {
            if (document.Root == null)
            {
                return new XElement[0];
            }
            return document.Root.Name == "policy"
                ? new[] {document.Root}
                : document.Root.Elements("policy").ToArray();
        }
    }
}
