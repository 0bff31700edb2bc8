/*
 * Placeholder project that reports nothing loaded: LoadState is always NotLoaded, GetRtus yields
 * an empty array, the display name and path are empty strings, and CompClass is null.
 * Authentication is the only object it creates; the other reference properties stay null and the
 * value properties keep their defaults. Assigning the display name, path or CompClass throws
 * InvalidOperationException. The listed operations throw NotImplementedException, except GetRtus,
 * SavePolicy and the load-state listener.
 */
using System;
using System.Data;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Synchronisation;

namespace RtuAdmin.App.Framework
{
    public class NullProject : IProject, IFileSecurityWhitelist, IListener<LoadState>
    {
        public NullProject()
        {
            Authentication = new NullProjectAuthenticationService();
        }

        public bool IsTemp { get; private set; }

        public string ProjectDisplayName
        {
            get { return ""; }
            // Assigning throws InvalidOperationException, unlike RedundLevel and IsSecured, which
            // keep what is set.
            set { throw new InvalidOperationException(); }
        }

        public string ProjectPath
        {
            get { return ""; }
            set { throw new InvalidOperationException(); }
        }

        public IComponentClass CompClass
        {
            get { return null; }
            set { throw new InvalidOperationException(); }
        }

        public IModelRepositories Repositories { get; private set; }

        public PortClass PortClass { get; private set; }

        public bool IsDirty { get; private set; }

        public string DbPath { get; private set; }

        public int DefaultGroupId { get; private set; }

        public IPortCollection Ports { get; private set; }

        public RedundancyLevel RedundLevel { get; set; }

        public bool IsSecured { get; set; }

        public IAccessControl Authentication { get; private set; }

        public IProjectOperationsService Operations { get; private set; }

        public string Name { get; private set; }

        public IFilesWatcher FileWatcher { get; private set; }

        public IChangedBroadcaster<ILifecycleScope> LifecycleBroadcaster { get; private set; }

        public IProjectDatabase Database { get; private set; }

        public LoadState LoadState
        {
            get { return LoadState.NotLoaded; }
        }

        public int NumberOfRtus { get; private set; }

        public ICommandDispatcher Dispatcher { get; private set; }

        public DataTable GetRtuPorts(int rtuId, int processorId)
        {
            throw new NotImplementedException();
        }

        public void SaveAndReopen(ICompletedListener<ProjectSaveResult> listener)
        {
            throw new NotImplementedException();
        }

        public DataTable SelectRTUModules(int rtuId)
        {
            throw new NotImplementedException();
        }

        public int ComponentIdToRtuId(int componentId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A fresh empty array, so loops over the project's RTUs run zero times instead of failing.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IRtu> GetRtus()
        {
            return new IRtu[0];
        }

        public IDisposable GetUpdateScope()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Does nothing, so saving the policy of a placeholder project neither throws nor writes
        /// anything.
        /// </summary>
        public void SavePolicy()
        {
        }

        public void AddDevice(int rtuId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws, so whitelist scopes can only be taken from a real project.
        /// </summary>
        public IReentrantScope GetWhitelistScope(params string[] paths)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Load-state changes are ignored; LoadState stays NotLoaded whatever arrives.
        /// </summary>
        void RtuAdmin.App.Utilities.IChangeListener<LoadState>.OnChange(LoadState state)
        {
        }
    }
}
