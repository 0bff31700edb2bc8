/*
 * Security policy entity backed by an XDocument. Its users and roles live in restorable
 * repositories, and NextRoleId is a settable counter. It loads and saves itself, produces and
 * restores SecurityPolicySerializableImage snapshots, and sets, discards and restores restore
 * points; SchemaId and CreatedUtc are read-only.
 */
using System;
using System.Xml.Linq;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Entities
{
    public interface ISecurityPolicyEntity : IEntity, IChangeListener<object>, IRestorable<SecurityPolicySerializableImage>
    {
        PolicyId Id { get; set; }
        string SchemaId { get; }
        DateTime CreatedUtc { get; }
        int NextRoleId { get; set; }

        IRestorableEntityRepository<UserEntity> Users { get; }
        IRestorableEntityRepository<RoleEntity> Roles { get; }

        XDocument Document { get; }

        void Load();
        void Save();

        void SetRestorePoint();
        void DiscardRestorePoint();
        void RestoreFromLastRestorePoint();
    }
}
