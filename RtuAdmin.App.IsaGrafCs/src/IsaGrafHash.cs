/*
 * Keeps one IsaGraf data set per processor id, and creates, looks up and removes them under a lock
 * on the dictionary itself. NewIsaDataSet builds each set from the whitelist, loader, load queue
 * and logger given to the constructor, plus a listener from the caller. Remove takes a set off the
 * load queue before it drops the entry, so a removed set is not left waiting there.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// Keyed by processor id. Find, NewIsaDataSet and Remove lock on this instance, but the
    /// inherited Dictionary members do not take that lock.
    /// </summary>
    public class IsaGrafHash : Dictionary<int, IIsaGrafDataSet>
    {
        // Fields ............................................................................................

        private readonly IFileSecurityWhitelist _fileSecurityWhitelist;
        /// <summary>
        /// These three are handed unchanged to every data set built by NewIsaDataSet, and Remove
        /// clears entries from the same load queue.
        /// </summary>
        private readonly IRtuLoader _rtuLoader;
        private readonly ICommandQueue _loadQueue;
        private readonly ILogger _logger;


        // Constructors .......................................................................................

        public IsaGrafHash(
            IFileSecurityWhitelist fileSecurityWhitelist,
            IRtuLoader rtuLoader,
            ICommandQueue loadQueue,
            ILogger logger)
        {
            _fileSecurityWhitelist = fileSecurityWhitelist;
            _rtuLoader = rtuLoader;
            // New data sets get this child logger named "IsaGraf", not the one passed in.
            _logger = logger.GetChild("IsaGraf");
            _loadQueue = loadQueue;
        }


        // Indexers ...............................................................................

        public IIsaGrafDataSet Find(int processorId)
        {
            // Returns null for processor id 0, even if a set is stored under key 0, and for any id
            // that is not present.
            IIsaGrafDataSet foundValue;
            lock (this)
            {
                foundValue = null;
                if ((processorId != 0) && (ContainsKey(processorId)))
                {
                    foundValue = this[processorId];
                }
            }
            return foundValue;
        }


        // Methods .............................................................................................

        public IsaGrafDataSet NewIsaDataSet(int processorId, IListener<LoadState> listener)
        {
            IsaGrafDataSet returnIsaDataSet;

            lock (this)
            {
                returnIsaDataSet = null;
                // Monitor locks are reentrant, so the nested Find call in the else branch does not
                // block. An id that is already present returns null and logs an error naming the
                // existing set's IsaSystem, and the stored set is left as it is.
                if (!ContainsKey(processorId))
                {
                    returnIsaDataSet = new IsaGrafDataSet(_fileSecurityWhitelist, _rtuLoader, _loadQueue, listener, _logger);
                    Add(processorId, returnIsaDataSet);
                }
                else
                {
                    IIsaGrafDataSet set = Find(processorId);
                    _logger.Error(set.IsaSystem + " ProcId:" + processorId );
                }
            }
            return returnIsaDataSet;
        }


        /// <summary>
        /// This hides Dictionary.Remove rather than overriding it, so a call made through a
        /// Dictionary reference skips both the lock and the load queue cleanup. A null stored value
        /// skips the queue step, but its key is still removed.
        /// </summary>
        public new bool Remove(int processorId)
        {
            var isRemoved = false;
            lock (this)
            {
                if (ContainsKey(processorId))
                {
                    var dataSet = this[processorId];
                    if (dataSet != null)
                    {
                        _loadQueue.Remove(dataSet);
                    }

                    isRemoved = base.Remove(processorId);
                }
            }

            return isRemoved;
        }
    }
}
