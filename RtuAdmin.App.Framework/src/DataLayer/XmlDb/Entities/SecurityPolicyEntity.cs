/*
 * Wraps one security policy held in an XML document that is read through an IXDocument at
 * construction and written back through it on Save. The constructor builds user and role
 * repositories over the policy's "users" and "roles" child elements, and registers each
 * repository's restore-point stack and state broadcaster so later calls reach both. Load
 * reconciles those repositories with the policy XML: missing items are inserted as clean entities
 * and entities absent from the XML are marked deleted. Restore points, notification suspension and
 * dirty tracking all fan out across the users and roles repositories in the order they were
 * registered, users first.
 */
namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Linq;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.DataLayer;
    using RtuAdmin.App.Framework.DataLayer.XmlDb.Factories;
    using RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories;
    using RtuAdmin.App.Framework.Exceptions;
    using RtuAdmin.App.Framework.LegacyInterop;
    using RtuAdmin.App.Framework.Security.Policy;
    using RtuAdmin.App.Framework.Subscriptions;
    using RtuAdmin.App.Utilities;

    public class SecurityPolicyEntity : XmlEntityBase<ISecurityPolicyEntity, SecurityPolicySerializableImage>, ISecurityPolicyEntity, IEntity, IRestorable<SecurityPolicySerializableImage>, IChangeListener<object>
    {
        private readonly IClock _clock;
        private readonly ILogger _logger;
        /// <summary>
        /// Source and sink of the policy XDocument: read once in the constructor and written to in
        /// Save.
        /// </summary>
        private readonly IXDocument _policyDocumentEncryption;
        private readonly XElement _policyElement;
        private readonly PolicyXml _policyXml;
        /// <summary>
        /// Filled by CreateStateBroadcaster during construction, so SuspendNotifications and
        /// ResumeNotifications reach the users and roles repositories.
        /// </summary>
        private readonly IList<IStateBroadcaster> _broadcasters = new List<IStateBroadcaster>();

        public SecurityPolicyEntity(IXDocument policyDocumentEncryption,
                                    ISubscriptionService subscriptionService,
                                    EntityToken token,
                                    IClock clock,
                                    ILogger logger)
            : base(subscriptionService, token)
        {
            _policyDocumentEncryption = policyDocumentEncryption;
            _clock = clock;
            _logger = logger;
            // Single() below throws unless the root has exactly one "policy" element, and likewise
            // for "users" and "roles", so a malformed document fails construction.
            Document = policyDocumentEncryption.Read();

            _policyElement = Document.Root.Elements("policy").Single();
            _policyXml = new PolicyXml(_policyElement, _clock, _logger);

            RestorePointStacks = new List<IRestorePointsStack>();

            var usersElement = _policyElement.Elements("users").Single();
            Users = new UserEntityRepository(CreateStateBroadcaster<UserEntity>(), new UserEntityFactory(subscriptionService, usersElement, logger), usersElement, logger);
            // Stacks are added users then roles, and Push, Pop and Discard walk them in that same
            // order.
            RestorePointStacks.Add(Users.RestorePoints);

            var rolesElement = _policyElement.Elements("roles").Single();
            Roles = new RoleEntityRepository(CreateStateBroadcaster<RoleEntity>(), new RoleEntityFactory(subscriptionService, rolesElement, _clock, logger), rolesElement, logger);
            RestorePointStacks.Add(Roles.RestorePoints);
        }

        /// <summary>
        /// Holds one restore-point stack per repository so policy-wide restore points stay aligned
        /// across users and roles.
        /// </summary>
        private List<IRestorePointsStack> RestorePointStacks { get; set; }

        public bool IsDirty
        {
            // The policy counts as dirty when the base entity or either repository reports
            // changes.
            get { return base.IsDirty || Users.IsDirty || Roles.IsDirty; }
            set
            {
                // Setting clears the flag on every user and role entity, on both repositories and
                // on the base entity; Save relies on this after writing.
                Users.ForEach(x => x.IsDirty = false);
                Users.IsDirty = false;

                Roles.ForEach(x => x.IsDirty = false);
                Roles.IsDirty = false;

                base.IsDirty = false;
            }
        }

        /// <summary>
        /// Pushes a restore point on each repository stack; pairs with RestoreFromLastRestorePoint
        /// or DiscardRestorePoint.
        /// </summary>
        public void SetRestorePoint()
        {
            using (new ScopeTimeLogger(_logger.Debug, "Setting restore point"))
            {
                foreach (var restorableRepository in RestorePointStacks)
                {
                    restorableRepository.Push();
                }
            }
        }

        public void DiscardRestorePoint()
        {
            foreach (var restorableRepository in RestorePointStacks)
            {
                restorableRepository.Discard();
            }
        }

        public virtual void RestoreFromLastRestorePoint()
        {
            using (new ScopeTimeLogger(_logger.Debug, "Restoring"))
            {
                foreach (var restorableRepository in RestorePointStacks)
                {
                    restorableRepository.Pop();
                }
            }
        }

        public XDocument Document { get; private set; }

        /// <summary>
        /// Broadcasters are resumed before the base entity, the reverse of SuspendNotifications,
        /// which holds the base first.
        /// </summary>
        public void ResumeNotifications()
        {
            foreach (var broadcaster in _broadcasters)
            {
                broadcaster.Resume();
            }

            base.ResumeNotifications();
        }

        public IRestorableEntityRepository<UserEntity> Users { get; private set; }

        public IRestorableEntityRepository<RoleEntity> Roles { get; private set; }

        public PolicyId Id
        {
            get { return _policyXml.Id; }
            set { _policyXml.Id = value; }
        }

        public string SchemaId
        {
            get { return _policyXml.SchemaId; }
            private set { _policyXml.SchemaId = value; }
        }

        public DateTime CreatedUtc
        {
            get { return _policyXml.CreatedUtc; }
        }

        public int NextRoleId
        {
            get { return _policyXml.NextRoleId; }
            set { _policyXml.NextRoleId = value; }
        }


        public void Load()
        {
            try
            {
                using (GetUpdateScope())
                {
                    // Runs inside an update scope so changes made while loading are grouped under
                    // it.
                    if (!string.IsNullOrWhiteSpace((string)Id) && !Id.Equals(_policyXml.Id))
                    {
                        throw new RtuAdminSecurityException();
                    }

                    LoadUsers(_policyXml);

                    LoadRoles(_policyXml);

                    // Entities inserted during load are already clean, so resetting the policy and
                    // repository flags leaves nothing dirty afterwards.
                    EntityState = EntityState.Clean;
                    Users.IsDirty = false;
                    Roles.IsDirty = false;
                }
            }
            catch (Exception)
            {
                throw new RtuAdminSecurityException();
            }
        }


        public void Save()
        {
            // Writes the whole shared Document, which the repositories edit in place, then clears
            // all dirty flags.
            _policyDocumentEncryption.Write(Document);

            IsDirty = false;
        }

        public override SecurityPolicySerializableImage GetImage()
        {
            return new SecurityPolicySerializableImage(this);
        }

        public override void RestoreFrom(SecurityPolicySerializableImage image, StreamingContext context)
        {
            // Only NextRoleId and Id are restored from an image; users and roles are restored
            // through their own repository stacks.
            NextRoleId = image.NextRoleId;
            Id = (PolicyId)image.Id;
        }

        public override void OnDeleted()
        {
        }

        public void SuspendNotifications()
        {
            HoldNotifications();
            foreach (var broadcaster in _broadcasters)
            {
                broadcaster.Suspend();
            }
        }

        /// <summary>
        /// Creates a broadcaster for one repository type and records it so suspend and resume reach
        /// it.
        /// </summary>
        private StateBroadcaster<IRepository<T>> CreateStateBroadcaster<T>()
            where T : IEntity
        {
            var broadcaster = new StateBroadcaster<IRepository<T>>(new ChangeBroadcaster<IRepository<T>>());
            _broadcasters.Add(broadcaster);
            return broadcaster;
        }

        private void LoadRoles(PolicyXml policyXml)
        {
            var allPolicyRoles = policyXml.Roles.Items.ToArray();

            // Keyed by role Id; entries still left after the loop are roles the XML no longer
            // contains.
            var roleElementsToImport = Roles.GetAll().ToDictionary(k => k.Id, v => v);
            foreach (var policyRole in allPolicyRoles)
            {
                if (!roleElementsToImport.ContainsKey(policyRole.Id))
                {
                    Roles.InsertNew(policyRole).EntityState = EntityState.Clean;
                }

                roleElementsToImport.Remove(policyRole.Id);
            }

            // Unmatched roles are flagged Deleted rather than removed from the repository.
            foreach (var entityToMarkAsDeleted in roleElementsToImport.Values)
            {
                entityToMarkAsDeleted.Deleted = true;
            }
        }

        private void LoadUsers(PolicyXml policyXml)
        {
            var allPolicyUsers = policyXml.Users.Items.ToArray();

            // Example: repository holds alice and bob, XML lists bob and carol; carol is inserted
            // as clean, bob is matched and left alone, alice remains and is marked deleted.
            var userElementsToImport = Users.GetAll().ToDictionary(k => k.UserName, v => v);
            foreach (var policyUser in allPolicyUsers)
            {
                if (!userElementsToImport.ContainsKey(policyUser.UserName))
                {
                    Users.InsertNew(policyUser).EntityState = EntityState.Clean;
                }

                userElementsToImport.Remove(policyUser.UserName);
            }

            foreach (var entityToMarkAsDeleted in userElementsToImport.Values)
            {
                entityToMarkAsDeleted.Deleted = true;
            }
        }
    }
}
