/*
 * Creates composite project file readers and writers for one path fixed at construction, returning
 * a new instance over that path on each call.
 */
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataLayer.BinaryDb.Repositories
{
    public class EntitiesBinaryPersistenceFactory : IEntitiesPersistenceFactory
    {
        private readonly string _path;
        private readonly ILogger _logger;

        public EntitiesBinaryPersistenceFactory(string path, ILogger logger)
        {
            _path = path;
            // Keeps a child logger named "Binary".
            _logger = logger.GetChild("Binary");
        }

        public Files.CompositeProjectFileWriter CreateWriter()
        {
            return new Files.CompositeProjectFileWriter(_path);
        }

        public Files.CompositeProjectFileReader CreateReader()
        {
            return new Files.CompositeProjectFileReader(_path);
        }
    }
}
