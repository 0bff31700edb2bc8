/*
 * Builds the entity repositories for a project. It first works out the project folder, places the
 * binary entities file in that folder, and then hands the project's DataSet, a new change
 * broadcaster, the subscription service and a binary persistence factory for that file to
 * DatabaseEntityRepositories.
 */
using System.Data;
using System.IO;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    public class DatabaseEntityRespositoriesFactory
    {
        private readonly ILogger _logger;

        public DatabaseEntityRespositoriesFactory(ILogger logger)
        {
            _logger = logger;
        }

        public IEntityRepositories Create(string projectPath, DataSet projectDataSet, ISubscriptionService subscriptionService)
        {
            // If projectPath is an existing directory it is used as it is; otherwise it is treated
            // as a file path and its parent folder is used, so a file inside folder P gives P.
            var projectFolderPath = Directory.Exists(projectPath)
                ? projectPath
                : Path.GetDirectoryName(projectPath);

            var applicationFolders = new ApplicationFolders();
            var entitiesFilePath = Path.Combine(projectFolderPath,
                string.Format("Entities.1.{0}", applicationFolders.EntitiesFileExtension));

            var entitiesPersistenceFactory = new EntitiesBinaryPersistenceFactory(entitiesFilePath, _logger);

            return new DatabaseEntityRepositories(projectDataSet, new ChangeBroadcaster<IEntityRepositories>(),
                                                  subscriptionService,
                                                  entitiesPersistenceFactory, _logger);
        }
    }
}
