/*
 * An open project as seen by the rest of the application. It exposes the project's paths,
 * repositories, ports, database, security and commands, plus per-RTU queries and saving. The
 * project is also a whitelist for file security and a listener for LoadState values, while
 * reporting its own LoadState.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NWorkflow = IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Synchronisation;

namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Inheriting IListener&lt;LoadState&gt; lets a project receive load-state values as well as
    /// expose LoadState below.
    /// </summary>
    public interface IProject : IFileSecurityWhitelist, IListener<LoadState>
    {
// ReSharper disable InconsistentNaming
        string ProjectDisplayName { get; }
// ReSharper restore InconsistentNaming

        string ProjectPath { get; }
        IComponentClass CompClass { get; }
        IModelRepositories Repositories { get; }
        PortClass PortClass { get; }
        bool IsDirty { get; }
        string DbPath { get; }
        int DefaultGroupId { get; }
        IPortCollection Ports { get; }

        RedundancyLevel RedundLevel { get; set; }
        IAccessControl Authentication { get; }
        IProjectOperationsService Operations { get; }
        string Name { get; }
        IFilesWatcher FileWatcher { get; }
        IChangedBroadcaster<ILifecycleScope> LifecycleBroadcaster { get; }
        IProjectDatabase Database { get; }
        LoadState LoadState { get; }
        int NumberOfRtus { get; }
        ICommandDispatcher Dispatcher { get; }
        
        /// <summary>
        /// Per-RTU queries return DataTables; GetRtuPorts also narrows the result by processor.
        /// </summary>
        DataTable GetRtuPorts(int rtuId, int processorId);
        /// <summary>
        /// The save result arrives through the listener as a ProjectSaveResult, not as a return
        /// value, so callers should act in the callback rather than after this call returns.
        /// </summary>
        void SaveAndReopen(ICompletedListener<ProjectSaveResult> listener);
        DataTable SelectRTUModules(int rtuId);
        int ComponentIdToRtuId(int componentId);
        IEnumerable<IRtu> GetRtus();
        /// <summary>
        /// Returns an IDisposable scope; dispose it, typically with a using block, to end the
        /// update.
        /// </summary>
        IDisposable GetUpdateScope();
        void SavePolicy();
        void AddDevice(int rtuId);
    }
}
