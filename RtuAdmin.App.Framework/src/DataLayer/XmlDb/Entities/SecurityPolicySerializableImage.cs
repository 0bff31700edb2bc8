/*
 * Snapshot of a security policy entity for serialization, holding its next role id and its Id,
 * which the constructor casts to string, so that Id must hold a string.
 */
using System;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Entities
{
    using Security.RBAC;
    using LegacyInterop;
    using Subscriptions;

    [Serializable]
    public class SecurityPolicySerializableImage : EntityBase<ISecurityPolicyEntity, SecurityPolicySerializableImage>.SerializableImageBase
    {
        public SecurityPolicySerializableImage(SecurityPolicyEntity entity) : base(entity)
        {
            NextRoleId = entity.NextRoleId;
            Id = (string) entity.Id;
        }


        public int NextRoleId { get; set; }

        public string Id { get; set; }
    }
}
