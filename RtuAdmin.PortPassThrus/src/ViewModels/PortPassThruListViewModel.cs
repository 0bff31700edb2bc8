/*
 * Backs the port pass-through list screen for the selected RTU: it exposes add, edit and remove
 * commands, the bound list of routes and a validation summary, and owns the list view it creates.
 * The displayed list is rebuilt from the selected RTU by UpdatePortPassThrus whenever the
 * pass-through repository changes, the selected context changes, or the current RTU's own
 * pass-through list changes. Close is the counterpart of the constructor and context handler,
 * undoing their listener registrations and closing the context wrapper and commands.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.PortPassThrus.ViewModels
{
    using RtuAdmin.App.Framework.Annotations;
    using RtuAdmin.App.Framework.Context;
    using RtuAdmin.App.Framework.Controllers;
    using RtuAdmin.App.Framework.DataLayer;
    using RtuAdmin.App.Framework.ModelLayer.Models;
    using RtuAdmin.App.Framework.ModelLayer.Repositories;
    using global::Zalnemex.Utilities.Logging;
    using SelectionConditions;
    using RtuAdmin.App.Framework.Subscriptions;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Runners;
    using Commands;
    using Views;

    public class PortPassThruListViewModel : ObservableModelBase, IDataErrorInfo, IViewModel,
        IChangeListener<SelectedContextChangedEvent>, IChangeListener<IRepository<IPortPassThruModel>>
    {
        private readonly AddPortPassThruCommand _addCommand;
        private readonly ICurrentContextService _contextService;
        private readonly EditPortRouteCommand _editCommand;
        private readonly ILogger _logger;
        private readonly IModelRepositories _repositories;
        private readonly IOwningWindow _parentView;
        private readonly SingletonCommand<IPortPassThruModel> _removeCommand;
        private readonly PortPassThruListView _view;

        private SynchronisableBindingList<IPortPassThruModel> _portRoutes;
        /// <summary>
        /// Starts as a null-object RTU so the ListChanged unsubscribe in Close and in the context
        /// handler has a list to detach from even before any RTU is selected.
        /// </summary>
        private IRtuModel _rtu = new NullRtuModel();

        public PortPassThruListViewModel(ICurrentContextService contextService, 
            IModelRepositories repositories, 
            ILogger logger,
            ISubscriptionService subscriptionService, 
            IOwningWindow parentView,
            INavigationController navigationController,
            IntPtr win32ParentHandle)
        {
            _repositories = repositories;
            _parentView = parentView;
            // The commands, the remove runner and this view model all share this wrapped context
            // rather than the one passed in.
            _contextService = new SubLifecycleContextService(contextService);

            _logger = logger.GetChild("PassThrus");

            HasErrors = false;

            // Initial contents come from PortPassThruModel items already in the selection; later
            // refreshes replace them with the selected RTU's pass-throughs.
            PortRoutes =
                new SynchronisableBindingList<IPortPassThruModel>(
                    _contextService.SelectedItems.GetArray<PortPassThruModel>().Cast<IPortPassThruModel>().ToList(), null);

            Navigation = navigationController;
            // The view subscribes to PortRoutes.ListChanged in its constructor, so PortRoutes must
            // be assigned before this line.
            _view = new PortPassThruListView(this);

            _editCommand = new EditPortRouteCommand(_contextService, repositories, navigationController, win32ParentHandle, _logger);
            _addCommand = new AddPortPassThruCommand(_contextService, repositories, navigationController, subscriptionService, win32ParentHandle, _logger);
            _removeCommand = new SingletonCommand<IPortPassThruModel>(new AtLeastOneFocusedCondition<IPortPassThruModel>(),
                new PortRouteRemoveRunner(_contextService, repositories, _logger));

            // Listeners are registered last because the context-change handler forwards to all
            // three commands, which must already exist.
            _contextService.AddListener(this);
            _repositories.PortPassThrus.AddListener(this);
        }

        public INavigationController Navigation { get; private set; }

        /// <summary>
        /// Edit PortRoute command
        /// </summary>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public ICommand EditCommand
        {
            get
            {
                return _editCommand;
            }
        }

        /// <summary>
        /// Add PortRoute command
        /// </summary>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public ICommand AddCommand
        {
            get
            {
                return _addCommand;
            }
        }

        /// <summary>
        /// Remove PortRoute command
        /// </summary>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public ICommand RemoveCommand
        {
            get
            {
                return _removeCommand;
            }
        }

        /// <summary>
        /// List of port routes
        /// </summary>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public SynchronisableBindingList<IPortPassThruModel> PortRoutes
        {
            get { return _portRoutes; }
            set
            {
                _portRoutes = value;
                RaisePropertyChanged("PortRoutes");
            }
        }

        /// <summary>
        /// Validation errors indexer
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var errorMessage = string.Empty;
                // Only the PortRoutes column is validated, returning the first route whose Error
                // is not blank: routes with errors "", "Bad port", "Other" give "Bad port". Any
                // other name, including the empty string that Error passes, yields an empty
                // message.
                if (columnName == "PortRoutes")
                {
                    foreach (var portPassThru in PortRoutes)
                    {
                        errorMessage = portPassThru.Error;
                        if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            break;
                        }
                    }
                }
                return errorMessage;
            }
        }

        public string Error
        {
            get { return this[string.Empty]; }
        }

        public UIElement View
        {
            get { return _view; }
        }

        public bool HasErrors { get; private set; }

        public bool? Result
        {
            get { return null; }
        }

        public void Close()
        {
            // Undoes the repository and RTU list subscriptions before closing the shared context
            // wrapper and the commands built on it.
            _logger.Trace("Closing");
            _repositories.PortPassThrus.RemoveListener(this);
            _rtu.PortPassThrus.ListChanged -= OnPortPassThrusListChanged;
            _contextService.Close();
            _editCommand.Close();
            _addCommand.Close();
            _removeCommand.Close();
        }

        public void OnFocusChanged(object[] focusedItems)
        {
            // Passes the view's selected rows on to the wrapped context.
            _contextService.OnFocusChanged(focusedItems);
        }

        void IChangeListener<IRepository<IPortPassThruModel>>.OnChange(IRepository<IPortPassThruModel> repository)
        {
            UpdatePortPassThrus();
        }

        void IChangeListener<SelectedContextChangedEvent>.OnChange(SelectedContextChangedEvent state)
        {
            // Moves the ListChanged subscription from the previous RTU to the newly selected one;
            // when no single RTU is selected it falls back to the null-object model so later
            // unsubscribes stay valid.
            _rtu.PortPassThrus.ListChanged -= OnPortPassThrusListChanged;
            _rtu = _contextService.SelectedItems.GetSingle<IRtuModel>() ?? new NullRtuModel();
            _rtu.PortPassThrus.ListChanged += OnPortPassThrusListChanged;

            // Each command gets the same state, so all three follow the new selection before the
            // list is refreshed.
            _editCommand.OnChange(state);
            _addCommand.OnChange(state);
            _removeCommand.OnChange(state);

            UpdatePortPassThrus();
        }

        private void OnPortPassThrusListChanged(object sender, ListChangedEventArgs e)
        {
            UpdatePortPassThrus();
        }

        void IViewModel.Show(IListener<RunStatus> listener)
        {
        }

        private void UpdatePortPassThrus()
        {
            // Reads the selection again rather than using _rtu, and leaves out pass-throughs still
            // in the New state: an RTU with three pass-throughs, one of them New, shows two rows,
            // and no single selected RTU gives an empty list.
            var rtu = _contextService.SelectedItems.GetSingle<IRtuModel>();

            IPortPassThruModel[] passThrus;
            passThrus = rtu != null
                ? rtu.PortPassThrus.Where(x => x.EntityState != EntityState.New).ToArray()
                : new PortPassThruModel[] {};

            // Dispatcher.Invoke runs the synchronise on the parent window's thread and blocks
            // until it finishes, since the list is bound to the view.
            _parentView.Dispatcher.Invoke(
                    new Action(
                        () => PortRoutes.Synchronise(passThrus))
                    );
        }
    }
}
