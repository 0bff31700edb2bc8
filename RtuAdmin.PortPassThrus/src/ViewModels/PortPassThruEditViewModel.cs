/*
 * Backs the edit panel for one port pass-through model. It builds its own SelectedContextManager
 * seeded with the caller's focused items, so port lookups run against that private context. It
 * exposes lists of available Ethernet and serial ports and the TCP and UDP choices for binding,
 * and resynchronises the port lists whenever the private context reports a change. Validation
 * errors reported by the view through OnError are counted to drive HasErrors, which EditViewModel
 * mirrors. Close closes the private context.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.Runners;
using RtuAdmin.PortPassThrus.Views;

namespace RtuAdmin.PortPassThrus.ViewModels
{
    public class PortPassThruEditViewModel : ObservableModelBase, IDataErrorInfo, IChangeListener<SelectedContextChangedEvent>, IViewModel
    {
        private readonly ICurrentContextService _contextService;
        private readonly ILogger _logger;
        private readonly TerminalServerPortsContextService _portsService;
        private readonly PortRouteEditPanelView _view;
        private int _currentErrorsCount;
        private bool _hasErrors;


        public PortPassThruEditViewModel(ICurrentContextService contextService, IPortPassThruModel portPassThru, INavigationController navigationController, ILogger logger)
        {
            PortPassThru = portPassThru;
            _logger = logger.GetChild("PortRoutes");
            // A new broadcaster keeps listeners on this private context apart from the caller's.
            _contextService = new SelectedContextManager(new ChangeBroadcaster<SelectedContextChangedEvent>(), _logger,
                                                         contextService.Relationships);
            // Focus is copied only here; this class does not follow later focus changes in the
            // caller's context.
            _contextService.OnFocusChanged(contextService.FocusedItems);
            _portsService = new TerminalServerPortsContextService(_contextService, _logger);
            // Copies of the available ports at construction; UpdateAvailablePorts syncs them now
            // and again when the private context changes.
            AvailableEthernetPorts = new SynchronisableBindingList<IPortModel>(_portsService.GetAvailableEthernetPorts().ToList());
            AvailableSerialPorts = new SynchronisableBindingList<IPortModel>(_portsService.GetAvailableSerialPorts().ToList());
            UpdateAvailablePorts();
            // Only TCP and UDP are offered as data layer types.
            EthernetDataLayerTypes = new ObservableCollection<EthernetDataLayerType>
                                          {
                                              EthernetDataLayerType.Tcp,
                                              EthernetDataLayerType.Udp
                                          };
            Navigation = navigationController;
            // Registered after the model and port lists are set, since OnChange uses both.
            _contextService.AddListener(this);
            // The panel view is built last, after every bound property has been set.
            _view = new PortRouteEditPanelView(this);
        }


        public INavigationController Navigation { get; private set; }


        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public IPortPassThruModel PortPassThru { get; private set; }


        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public ObservableCollection<EthernetDataLayerType> EthernetDataLayerTypes { get; private set; }


        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public SynchronisableBindingList<IPortModel> AvailableEthernetPorts { get; private set; }


        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public SynchronisableBindingList<IPortModel> AvailableSerialPorts { get; private set; }
        
        /// <summary>
        /// Always null; the outcome is read from the EditViewModel window instead.
        /// </summary>
        public bool? Result
        {
            get { return null; }
        }

        public bool HasErrors
        {
            get { return _hasErrors; }
            private set
            {
                // An unchanged value raises no notification; the same applies to
                // CurrentErrorsCount.
                if (value.Equals(_hasErrors))
                {
                    return;
                }
                _hasErrors = value;
                RaisePropertyChanged("HasErrors");
            }
        }


        #region IViewModel Members


        public UIElement View
        {
            get { return _view; }
        }


        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public int CurrentErrorsCount
        {
            get { return _currentErrorsCount; }
            set
            {
                if (value == _currentErrorsCount)
                {
                    return;
                }
                _currentErrorsCount = value;
                RaisePropertyChanged("CurrentErrorsCount");
            }
        }


        public void Close()
        {
            _contextService.Close();
        }


        #endregion


        /// <summary>
        /// Added increments the count and any other action decrements it. For example, two errors
        /// added and one removed leave 1, so HasErrors is true; removing the other leaves 0, so it
        /// becomes false. The HasErrors setter raises PropertyChanged, which EditViewModel listens
        /// to.
        /// </summary>
        public void OnError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                CurrentErrorsCount++;
            }
            else
            {
                CurrentErrorsCount--;
            }
            HasErrors = CurrentErrorsCount > 0;
        }


        /// <summary>
        /// Does nothing and reports no status; the panel appears through View, which EditViewModel
        /// exposes as InnerView.
        /// </summary>
        public void Show(IListener<RunStatus> listener)
        {
        }


        /// <summary>
        /// Returns null for every column, so no property-level errors come from here; errors reach
        /// HasErrors only through OnError.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get { return null; }
        }


        string IDataErrorInfo.Error
        {
            get { return string.Empty; }
        }


        void IChangeListener<SelectedContextChangedEvent>.OnChange(SelectedContextChangedEvent state)
        {
            UpdateAvailablePorts();
        }


        /// <summary>
        /// Reads the model's current Ethernet and serial ports, so PortPassThru must be set before
        /// the first call, as the constructor does.
        /// </summary>
        private void UpdateAvailablePorts()
        {
            AvailableEthernetPorts.Synchronise(_portsService.GetAvailableEthernetPorts(), PortPassThru.EthernetPort);
            AvailableSerialPorts.Synchronise(_portsService.GetAvailableSerialPorts(), PortPassThru.SerialPort);
        }
    }
}
