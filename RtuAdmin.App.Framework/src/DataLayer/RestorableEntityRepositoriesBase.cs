/*
 * Keeps undo snapshots of in-memory repositories. RestorableEntityRepositoriesBase passes
 * SetRestorePoint, DiscardRestorePoint and RestoreFromLastRestorePoint on to each stack in
 * RestorePointStacks. Each RestorePointsStack covers one repository: Push serializes images of all
 * its entities with BinaryFormatter, and Pop deletes entities missing from the newest snapshot and
 * restores the rest from their images. Discard and Pop act only on the most recent snapshot, and
 * on an empty stack Stack.Pop throws InvalidOperationException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer
{
    public abstract class RestorableEntityRepositoriesBase : RepositoriesBase
    {
        private readonly ILogger _logger;

        protected RestorableEntityRepositoriesBase(ILogger logger)
        {
            _logger = logger;
            RestorePointStacks = new List<IRestorePointsStack>();
        }

        /// <summary>
        /// Derived classes can add stacks to this list but cannot replace it; any stack not added
        /// here is never pushed or restored.
        /// </summary>
        protected List<IRestorePointsStack> RestorePointStacks { get; private set; }

        public void SetRestorePoint()
        {
            using (new ScopeTimeLogger(_logger.Debug, "Setting restore point"))
            {
                foreach (var stack in RestorePointStacks)
                {
                    stack.Push();
                }
            }
        }

        /// <summary>
        /// Drops the newest snapshot in every stack without applying it, leaving the current entity
        /// state as it is.
        /// </summary>
        public void DiscardRestorePoint()
        {
            foreach (var stack in RestorePointStacks)
            {
                stack.Discard();
            }
        }

        public virtual void RestoreFromLastRestorePoint()
        {
            using (new ScopeTimeLogger(_logger.Debug, "Restoring"))
            {
                foreach (var stack in RestorePointStacks)
                {
                    stack.Pop();
                }
            }
        }
    }

    public class RestorePointsStack<T, TImage> : IRestorePointsStack
        where T : IEntity, IRestorable<TImage>
        where TImage : EntityBase<T, TImage>.SerializableImageBase
    {
        private readonly IHoldableNotifier _notifier;
        private readonly IRepository<T> _repository;
        /// <summary>
        /// Newest snapshot on top; each entry is one serialized TImage array covering the whole
        /// repository at Push time.
        /// </summary>
        private readonly Stack<byte[]> _restorePointStack = new Stack<byte[]>();
        private readonly BinaryFormatter _serializer = new BinaryFormatter();

        public RestorePointsStack(IRepository<T> repository, IHoldableNotifier notifier)
        {
            _repository = repository;
            _notifier = notifier;
        }

        public void Push()
        {
            var restorePointBinary = Serialize();
            _restorePointStack.Push(restorePointBinary);
        }

        public void Discard()
        {
            _restorePointStack.Pop();
        }

        public void Pop()
        {
            var restorePointBinary = _restorePointStack.Pop();
            // Images are keyed by token, so ToDictionary throws ArgumentException if two images
            // share a token.
            var restorePointItems = Deserialize(restorePointBinary).ToDictionary(k => k.Token, v => v);

            // Orphans are deleted before images are applied, so entities created after the
            // snapshot are removed and do not survive the restore.
            DeleteOrphans(restorePointItems);
            foreach (TImage image in restorePointItems.Values)
            {
                // An entity deleted after the snapshot comes back from GetByToken as a placeholder
                // under its token; it takes the snapshot's persistence id so it finds its row again.
                var entity = _repository.GetByToken(image.Token);
                entity.PersistenceId = image.PersistenceId;
                entity.RestoreFrom(image, new StreamingContext(StreamingContextStates.Persistence));
            }
            // A single collection-changed notification is raised after every entity has been
            // restored, not one per entity.
            _notifier.NotifyCollectionChanged();
        }

        private IEnumerable<TImage> Deserialize(byte[] restorePointBinary)
        {
            TImage[] images;
            using (var stream = new MemoryStream(restorePointBinary))
            {
                images = (TImage[]) _serializer.Deserialize(stream);
                stream.Close();
            }

            return images;
        }

        private byte[] Serialize()
        {
            byte[] restorePointImage;
            using (var stream = new MemoryStream())
            {
                _serializer.Serialize(stream, _repository.GetAll().Select(x => x.GetImage()).ToArray());
                restorePointImage = stream.GetBuffer().ToArray();
                stream.Close();
            }
            return restorePointImage;
        }

        private void DeleteOrphans(IDictionary<EntityToken, TImage> images)
        {
            // ToArray copies the contents first, so calling Delete inside the loop does not change
            // the sequence being enumerated.
            var repositoryContent = _repository.GetAll().ToArray();
            foreach (var existingItem in repositoryContent)
            {
                if (!images.ContainsKey(existingItem.Token))
                {
                    _repository.Delete(existingItem);
                }
            }
        }
    }
}
