using System;
using IxvoRio.NWorkflow;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Workflows.Activities;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Presenters
{
    /// <summary>
    /// Wraps a transaction workflow in an activity that shows its progress in a progress view,
    /// under the strategy TStrategy.
    /// </summary>
    public class TransactionProgressPresenterFactory<TStrategy> where TStrategy : IProgressPresenterStrategy
    {
        private readonly ILogger _logger;
        private readonly ISystemDefinition _system;

        public TransactionProgressPresenterFactory(ISystemDefinition system, ILogger logger)
        {
            _system = system;
            _logger = logger;
        }

        public IActivity<WorkflowResult> Create(IWorkflowRules<WorkflowResult> workflow, string title, string protocolName)
        {
            var caption = string.IsNullOrEmpty(protocolName) ? title : string.Format("{0} - {1}", title, protocolName);
            ProgressPresenter presenter = null;
            IProgressPresenterStrategy strategy = null;
            presenter = new ProgressPresenter(_system.Get<IOwningWindow>, () => new TransactionProgressView(),
                () => strategy ?? (strategy = CreateStrategy(presenter)), caption, _logger);
            return new ProgressMonitoredActivityController<IWorkflowRules<WorkflowResult>>(presenter,
                new WorkflowRulesProxy<IWorkflowRules<WorkflowResult>>(workflow, title), _system.Get<IOwningWindow>(), _logger);
        }

        /// <summary>
        /// A strategy that needs the presenter gets it, the others are made without.
        /// </summary>
        private static IProgressPresenterStrategy CreateStrategy(IProgressPresenter presenter)
        {
            var withPresenter = typeof(TStrategy).GetConstructor(new[] {typeof(IProgressPresenter)});
            return withPresenter != null
                ? (IProgressPresenterStrategy) withPresenter.Invoke(new object[] {presenter})
                : (IProgressPresenterStrategy) Activator.CreateInstance(typeof(TStrategy));
        }
    }
}
