/*
 * Tracks each state broadcaster created through CreateStateBroadcaster, so that notifications from
 * all of them can be suspended and resumed together. Each broadcaster wraps a new
 * ChangeBroadcaster for one entity type and is added to the private list. SuspendNotifications and
 * ResumeNotifications reach only broadcasters created this way.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public abstract class RepositoriesBase : IRepositories
    {
        private readonly IList<IStateBroadcaster> _broadcasters = new List<IStateBroadcaster>();

        public void SuspendNotifications()
        {
            foreach (var broadcaster in _broadcasters)
            {
                broadcaster.Suspend();
            }
        }

        public void ResumeNotifications()
        {
            foreach (var broadcaster in _broadcasters)
            {
                broadcaster.Resume();
            }
        }

        public StateBroadcaster<IRepository<T>> CreateStateBroadcaster<T>() where T : IEntity
        {
            var stateBroadcaster = new StateBroadcaster<IRepository<T>>(new ChangeBroadcaster<IRepository<T>>());
            _broadcasters.Add(stateBroadcaster);
            return stateBroadcaster;
        }
    }
}
