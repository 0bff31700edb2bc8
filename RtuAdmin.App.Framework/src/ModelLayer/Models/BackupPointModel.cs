/*
 * Wraps a backup point entity fetched by token and presents its fields as a model, copying
 * Description and a derived policy display name so that change notifications are raised.
 * Initialise must run before any property is read, because it loads the entity that the
 * pass-through properties read. Both OnChange and LoadFrom go through UpdateFrom, which works
 * inside an update scope. A deleted entity makes the model remove itself from the model
 * repository, and deleting the model also deletes its entity unless that entity is already
 * deleted. Policy numbers come from a static map shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public class BackupPointModel : ModelBase<IBackupPointModel, BackupPointModel>, IBackupPointModel
    {
        private readonly IRepository<BackupPointEntity> _entityRepository;
        private readonly IRepository<IBackupPointModel> _repository;
        /// <summary>
        /// Null until Initialise assigns it, and every pass-through property dereferences it.
        /// </summary>
        private BackupPointEntity _entity;
        /// <summary>
        /// Shared by all instances and never cleared, so a given PolicyId keeps the same number
        /// across every backup point for the life of the process.
        /// </summary>
        private static readonly Dictionary<PolicyId, int> PolicyNameIds = new Dictionary<PolicyId, int>();

        private string _policyName;

        public BackupPointModel(ISubscriptionService subscriptionService, EntityToken token, IRepository<IBackupPointModel> repository,
            IRepository<BackupPointEntity> entityRepository, ILogger logger) : base(repository, subscriptionService, token, logger)
        {
            _repository = repository;
            _entityRepository = entityRepository;
        }

        protected override IEntity Entity
        {
            get { return _entity; }
        }

        public string Id
        {
            get { return _entity.Id; }
        }

        public DateTime TimeUtc
        {
            get { return _entity.TimeUtc; }
        }

        public string Description
        {
            get { return _entity.Description; }
            set
            {
                if (value == _entity.Description)
                {
                    return;
                }
                _entity.Description = value;
                RaisePropertyChanged("Description");
            }
        }

        public string ProjectName
        {
            get { return _entity.ProjectName; }
        }

        public PolicyId PolicyId
        {
            get { return (PolicyId) _entity.PolicyId; }
        }

        public string UserName
        {
            get { return _entity.UserName; }
        }

        public string ApplicationVersion
        {
            get { return _entity.ApplicationVersion; }
        }

        public string PolicyName
        {
            get { return _policyName; }
            set
            {
                if (value == _policyName)
                {
                    return;
                }
                _policyName = value;
                RaisePropertyChanged("PolicyName");
            }
        }

        public DirectoryInfo BackupFolder
        {
            get { return _entity.BackupFolder; }
        }

        public override void OnChange(object state)
        {
            var entity = state as BackupPointEntity;
            if (entity != null)
            {
                UpdateFrom(entity);
            }
        }

        public override void OnDeleted()
        {
            base.OnDeleted();
            // Skips the entity delete when the entity is already in the Deleted state, such as
            // when UpdateFrom received a deleted entity.
            if (_entity.EntityState != EntityState.Deleted)
            {
                _entityRepository.Delete(_entity);
            }
        }

        public override void Initialise()
        {
            // The entity is passed through OnChange so that Description and PolicyName are filled
            // in straight after loading.
            _entity = _entityRepository.GetByToken(Token);
            OnChange(_entity);
        }

        public void LoadFrom(BackupPointEntity entity)
        {
            UpdateFrom(entity);
        }

        public bool Deleted { get; set; }

        private string GetPolicyName()
        {
            var policyId = PolicyId;
            // The first PolicyId seen gets 1 and the next distinct one gets 2.
            if (!PolicyNameIds.ContainsKey(policyId))
            {
                var policyNameId = GetFirstFreePolicyNameId();
                PolicyNameIds.Add(policyId, policyNameId);
            }
            // An unsecured project shows "None", but it still takes a number in the map because
            // the entry is added before this check.
            return policyId.IsUnsecuredProject ? "None" : string.Format("Policy {0}", PolicyNameIds[policyId]);
        }

        private int GetFirstFreePolicyNameId()
        {
            int policyNameId = 1;
            // Finds the smallest positive number not yet used; with values {1, 2} it returns 3.
            while (PolicyNameIds.Values.Any(x => x == policyNameId))
            {
                policyNameId++;
            }
            return policyNameId;
        }

        private void UpdateFrom(BackupPointEntity entity)
        {
            using (GetUpdateScope())
            {
                // Once the model is deleted, later updates are ignored.
                if (EntityState == EntityState.Deleted)
                {
                    return;
                }

                // A deleted entity removes this model from the model repository instead of copying
                // its fields.
                if (entity.EntityState == EntityState.Deleted)
                {
                    Delete();
                    return;
                }

                Description = entity.Description;
                PolicyName = GetPolicyName();
                EntityState = entity.EntityState;
            }
        }

        private void Delete()
        {
            _repository.Delete(this);
        }
    }
}
