using System;
using System.Runtime.Serialization;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;

namespace RtuAdmin.App.Framework.Security.Policy.Store
{
    /// <summary>
    /// A policy kept in the local policy store, over its policy element.
    /// </summary>
    public class PolicyStorePolicyEntity : XmlEntityBase<PolicyStorePolicyEntity, PolicyStorePolicyEntity.SerializableImage>
    {
        private readonly PolicyXml _policy;

        public PolicyStorePolicyEntity(ISubscriptionService subscriptionService, EntityToken token, PolicyXml policy)
            : base(subscriptionService, token)
        {
            _policy = policy;
        }

        public PolicyId Id
        {
            get { return _policy.Id; }
        }

        public override SerializableImage GetImage()
        {
            return new SerializableImage(this);
        }

        /// <summary>
        /// The policy's content lives in its element, so an image restores nothing.
        /// </summary>
        public override void RestoreFrom(SerializableImage image, StreamingContext context)
        {
        }

        public override void OnDeleted()
        {
            _policy.Delete();
        }

        [Serializable]
        public class SerializableImage : SerializableImageBase
        {
            public SerializableImage(PolicyStorePolicyEntity entity)
                : base(entity)
            {
            }
        }
    }
}
