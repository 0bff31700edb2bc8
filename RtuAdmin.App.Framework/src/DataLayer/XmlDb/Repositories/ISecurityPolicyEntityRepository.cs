/*
 * Restorable repository of security policy entities backed by an XDocument. It offers load, save,
 * an OnCleaned hook, and restore-point control matching the policy entity's own.
 */
using System.Xml.Linq;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories
{
    public interface ISecurityPolicyEntityRepository : IRestorableEntityRepository<ISecurityPolicyEntity>
    {
        XDocument Document { get; }
        void OnCleaned();
        void Save();
        void Load();

        void SetRestorePoint();
        void DiscardRestorePoint();
        void RestoreFromLastRestorePoint();
    }
}
