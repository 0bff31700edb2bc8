using System.ComponentModel;
using RtuAdmin.App.Framework.Security.Persistence;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Security
{
    /// <summary>
    /// Makes the manifest of a project folder, kept encrypted in the folder's manifest file.
    /// </summary>
    public class ProjectManifestFactory : IProjectManifestFactory
    {
        private readonly ILogger _logger;

        public ProjectManifestFactory(ILogger logger)
        {
            _logger = logger;
        }

        public IProjectManifest Create(string projectPath, ISynchronizeInvoke dispatcher)
        {
            var documentSource = new EncryptedXmlFilePersistenceService(projectPath, ProjectManifest.ManifestFileName, null,
                new AesEncryption(), _logger);
            return new ProjectManifest(new Md5StreamHashingAlgorithm(), documentSource, projectPath, dispatcher, _logger);
        }
    }
}
