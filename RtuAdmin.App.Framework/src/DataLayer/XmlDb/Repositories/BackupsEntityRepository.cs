/*
 * Mirrors the backup points of one backup service category in an in-memory repository. The
 * constructor registers the repository as a listener for that category. OnChange deletes entities
 * whose id has left the manifest, adds entities for new ids and refreshes every entity from its
 * manifest entry. It notifies only when entities were added or removed. Load fills the repository
 * from the manifest, and Save sends descriptions edited in the repository back to the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories
{
    public class BackupsEntityRepository : RepositoryBase<BackupPointEntity>, IBackupsStoreEntityRepository
    {
        private readonly IBackupService _backupService;
        private readonly string _category;

        /// <param name="category">Category within backup service. I.e. "Project" </param>
        public BackupsEntityRepository(IChangedBroadcaster<IRepository<BackupPointEntity>> broadcaster, IEntityFactory<BackupPointEntity> entityFactory, IBackupService backupService, string category, ILogger logger) : 
            base(broadcaster, entityFactory, logger)
        {
            _backupService = backupService;
            _category = category;
            _backupService.AddListener(_category, this);
        }

        public void OnChange(IBackupService state)
        {
            using (GetUpdateScope())
            {
                var hasChanged = false;

                var xmlRecords = GetXmlRecords();
                // Orphans are deleted before UpdateRepository builds its id dictionary, so that
                // dictionary holds only entities still present in the manifest.
                hasChanged |= DeleteOrphans(xmlRecords);
                // Because the right side of |= is always evaluated, UpdateRepository runs even
                // when the deletions have already set hasChanged.
                hasChanged |= UpdateRepository(xmlRecords);

                if (hasChanged)
                {
                    NotifyCollectionChanged();
                }
            }
        }

        /// <summary>
        /// Only description changes can be saved.
        /// </summary>
        public void Save()
        {
            var backupPoints = GetXmlRecords();
            // ToDictionary throws ArgumentException if two entities share an id.
            var dbRecords = GetAll().ToDictionary(x => x.Id, x => x);

            foreach (var diskPoint in backupPoints)
            {
                // Throws KeyNotFoundException if a manifest point has no entity, for example when
                // Save runs before Load.
                var dbPoint = dbRecords[diskPoint.Id];
                if (!dbPoint.Description.Equals(diskPoint.Description, StringComparison.InvariantCulture))
                {
                    // The service receives one Update per point whose description differs;
                    // unchanged points produce no call.
                    _backupService.Update(_category, diskPoint.Id, dbPoint.Description);
                }
            }
        }

        /// <summary>
        /// Non-persistent table - populate the records in memory.
        /// </summary>
        public void Load()
        {
            using (GetUpdateScope())
            {
                var xmlRecords = GetXmlRecords();
                foreach (var backupPoint in xmlRecords)
                {
                    // One entity is inserted per manifest point, without checking for existing
                    // entities with the same id.
                    var entity = InsertNew();
                    entity.Load(backupPoint, _backupService.GetFolder(_category, backupPoint.Id));
                }
            }
        }

        private IEnumerable<BackupPoint> GetXmlRecords()
        {
            return _backupService.GetManifest(_category).Items;
        }

        private bool UpdateRepository(IEnumerable<BackupPoint> xmlRecords)
        {
            var hasChanged = false;

            var dbRecords = GetAll().ToDictionary(x => x.Id, x => x);
            foreach (var backupPoint in xmlRecords)
            {
                BackupPointEntity entity;
                if (dbRecords.ContainsKey(backupPoint.Id))
                {
                    entity = dbRecords[backupPoint.Id];
                }
                else
                {
                    entity = InsertNew();
                    // Only inserts count as a change; refreshing an existing entity through
                    // OnChange does not trigger the collection notification.
                    hasChanged = true;
                }
                entity.OnChange(backupPoint);
            }

            return hasChanged;
        }

        private bool DeleteOrphans(IEnumerable<BackupPoint> xmlRecords)
        {
            // A lookup accepts duplicate ids in the manifest, whereas ToDictionary would throw on
            // them.
            var currentIdLookup = xmlRecords.ToLookup(x => x.Id);

            var orphanRecords = SearchFor(x => !currentIdLookup.Contains(x.Id)).ToArray();
            Delete(orphanRecords.ToArray());

            return orphanRecords.Length > 0;
        }
    }
}
