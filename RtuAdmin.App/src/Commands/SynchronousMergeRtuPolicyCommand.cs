/*
 * Runs MergeRtuPolicyCommand through a synchronous decorator, so the calling thread waits for the
 * merge and can read Succeeded straight afterwards. It refuses to run on the owning window's
 * thread. When no activity is passed, it supplies one that completes with Outcome.Complete. Report
 * output is discarded through NullReportListener, and Kingfisher use is forced on the given
 * initialiser before the merge starts.
 */
using System;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Downloading.Workflows.Updater.Activities;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Commands
{
    public class SynchronousMergeRtuPolicyCommand : WinformCommandBase
    {
        private readonly Func<Rtu> _getRtu;
        private readonly Func<ISystemDefinition> _getSystem;
        private readonly KfInitialiser _kfInitialiser;
        private readonly IChangedBroadcaster<ILifecycleScope> _lifecycleScope;
        private readonly ILogger _logger;
        private readonly IOwningWindow _parent;


        public SynchronousMergeRtuPolicyCommand(Func<Rtu> getRtu, Func<ISystemDefinition> getSystem, KfInitialiser kfInitialiser,
            IOwningWindow parent, IChangedBroadcaster<ILifecycleScope> lifecycleScope, ILogger logger)
        {
            _getRtu = getRtu;
            _getSystem = getSystem;
            _kfInitialiser = kfInitialiser;
            _parent = parent;
            _lifecycleScope = lifecycleScope;
            _logger = logger;
        }


        /// <summary>
        ///     Description of execution results.
        ///     Do not use this if asynchronous execution is used as the results will not be available.
        /// </summary>
        public bool Succeeded { get; private set; }


        public override void Execute(object parameter)
        {
            // ShowRtuStatusCommand.Execute moves its Run onto a new thread so that this check
            // passes.
            if (!_parent.InvokeRequired)
            {
                throw new RtuAdminException("Progress dialog will not work if this command is called from the window's thread.");
            }

            var criteria = parameter as IxvoRio.NWorkflow.IActivity<IxvoRio.NWorkflow.Outcome>;
            if (criteria == null)
            {
                criteria = new NullActivity<IxvoRio.NWorkflow.Outcome>(IxvoRio.NWorkflow.Outcome.Complete);
            }

            var command = new CommandSynchronousDecorator<MergeRtuPolicyCommand>(
                new MergeRtuPolicyCommand(_getRtu, _getSystem, _kfInitialiser, new NullReportListener(), criteria, _logger),
                _lifecycleScope, _logger);

            // Changes the caller's initialiser, so AlwaysUseKingfisher remains true on it after
            // this command returns.
            _kfInitialiser.p.AlwaysUseKingfisher = true;
            command.Execute(null);
            // Copied from the decorator after Execute returns; it stays false if Execute throws.
            Succeeded = command.Succeeded;
        }
    }
}
