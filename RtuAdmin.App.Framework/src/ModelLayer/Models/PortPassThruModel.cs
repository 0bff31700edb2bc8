/*
 * Maintains a port pass-through, which joins an Ethernet port and a serial port on one RTU under a
 * port number and a buffer time. The values are stored in a PortPassThruEntity that Initialise
 * loads by token, so Initialise must run before any setter that touches the entity. The model
 * keeps references to the RTU, both ports and each port's terminal-server protocol. OnChange
 * passes each notification to a matching UpdateFrom overload. Deletion of the RTU, either port or
 * either protocol deletes this pass-through. IDataErrorInfo reports field errors, including a port
 * number already used on the same Ethernet port.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Controls;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Validators;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public class PortPassThruModel : ModelBase<IPortPassThruModel, PortPassThruModel>, IDataErrorInfo, IPortPassThruModel
    {
        private readonly IEntityRepositories _entityRepositories;

        private readonly StringToEthernetPortNumberValidationRule _portNumberValidator;

        private readonly IModelRepositories _repositories;
        /// <summary>
        /// One minute, the upper bound of BufferTime, which is 60000 ms in the validation messages.
        /// </summary>
        private readonly TimeSpan _timeoutLimit = TimeSpan.FromMinutes(1);

        private PortPassThruEntity _entity;
        private IPortModel _ethernetPort;
        private IPortProtocolModel _ethernetPortProtocol;
        private IRtuModel _rtu;
        private IPortModel _serialPort;
        private IPortProtocolModel _serialPortProtocol;


        public PortPassThruModel(IEntityRepositories entityRepositories, IModelRepositories repositories, ISubscriptionService subscriptionService, EntityToken token, ILogger logger)
            : base(repositories.PortPassThrus, subscriptionService, token, logger)
        {
            _repositories = repositories;
            _entityRepositories = entityRepositories;
            _portNumberValidator = new StringToEthernetPortNumberValidationRule();
        }

        protected override IEntity Entity
        {
            get { return _entity; }
        }

        /// <summary>
        /// Checks the named field against the rules here. When none of them applies or finds a
        /// problem, the result comes from the non-explicit string indexer. An unknown column name
        /// therefore goes straight to that indexer.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                string error = null;
                if (columnName == "PortNumber")
                {
                    error = ValidatePortNumber();
                }
                if (columnName == "EthernetPort")
                {
                    if (EthernetPort == null)
                    {
                        error = "A port must be selected.";
                    }
                }
                if (columnName == "SerialPort")
                {
                    if (SerialPort == null)
                    {
                        error = "A port must be selected.";
                    }
                }

                if (columnName == "BufferTime")
                {
                    // For example, a buffer of 90 seconds exceeds the one-minute limit and gets
                    // the message. Exactly 0 or exactly 60000 ms passes.
                    if ((BufferTime < TimeSpan.Zero) || (BufferTime > _timeoutLimit))
                    {
                        error = string.Format("Must be 0 to 60000 ms.");
                    }
                }

                if (string.IsNullOrWhiteSpace(error))
                {
                    error = this[columnName];
                }
                return error;
            }
        }

        public IRtuModel Rtu
        {
            get { return _rtu; }
            set
            {
                // A value equal to the current RTU, or the null RTU object, leaves the model
                // unchanged. The RTU is held only on the model and is not written to the entity.
                if (Equals(value, _rtu) || value.Equals(RtuModel.Null))
                {
                    return;
                }
                ChangeSubscription(ref _rtu, value);
                RaisePropertyChanged("Rtu");
                OnIsDirty();
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        [Required]
        public IPortModel EthernetPort
        {
            get { return _ethernetPort; }
            set
            {
                // Null, the current port and the null port object are all ignored, so this setter
                // cannot clear the port. A new port is stored on the entity as the entity-layer
                // port for the same reference. The model's RTU then follows the port's RTU.
                // UpdateFrom subscribes to the port's terminal-server protocol and deletes this
                // pass-through if the port is already deleted.
                if ((value == null) || value.Equals(_ethernetPort) || value.Equals(PortModel.Null))
                {
                    return;
                }

                ChangeSubscription(ref _ethernetPort, value);
                _entity.EthernetPort = _entityRepositories.Ports.GetByReference(value);
                Rtu = _ethernetPort.Rtu;
                RaisePropertyChanged("EthernetPort");
                UpdateFrom(EthernetPort);
                OnIsDirty();
            }
        }

        [Required]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public IPortModel SerialPort
        {
            get { return _serialPort; }
            set
            {
                // Same sequence as EthernetPort, applied to the serial side.
                if ((value == null) || Equals(value, _serialPort) || value.Equals(PortModel.Null))
                {
                    return;
                }

                ChangeSubscription(ref _serialPort, value);
                _entity.SerialPort = _entityRepositories.Ports.GetByReference(value);
                Rtu = _serialPort.Rtu;
                RaisePropertyChanged("SerialPort");
                UpdateFrom(SerialPort);
                OnIsDirty();
            }
        }

        [Required]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public EthernetDataLayerType EthernetPortType
        {
            get { return _entity.EthernetPortType; }
            set
            {
                if (value == _entity.EthernetPortType)
                {
                    return;
                }
                _entity.EthernetPortType = value;
                RaisePropertyChanged("EthernetPortType");
                OnIsDirty();
            }
        }

        [Required]
        [Range(1, 65534)]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public int PortNumber
        {
            get { return _entity.PortNumber; }
            set
            {
                if (value == _entity.PortNumber)
                {
                    return;
                }
                _entity.PortNumber = value;
                RaisePropertyChanged("PortNumber");
                OnIsDirty();
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        [Range(typeof (TimeSpan), "0", "0:01:00", ErrorMessage = "The buffer time must be 0 to 60000 ms.")]
        public TimeSpan BufferTime
        {
            get { return _entity.BufferTime; }
            set
            {
                if (value.Equals(_entity.BufferTime))
                {
                    return;
                }
                _entity.BufferTime = value;
                RaisePropertyChanged("BufferTime");
                OnIsDirty();
            }
        }

        /// <summary>
        /// The entity is fetched by this model's token and watched for changes. The first
        /// UpdateFrom then builds the port and RTU references from it.
        /// </summary>
        public override void Initialise()
        {
            _entity = _entityRepositories.PortPassThrus.GetByToken(Token);
            Subscription.StartListeningTo(_entity);
            UpdateFrom(_entity);
        }

        /// <summary>
        /// Notifications are ignored once this model is deleted. A state object that matches more
        /// than one of the types below is handled by each matching overload in turn.
        /// </summary>
        public override void OnChange(object state)
        {
            if (EntityState == EntityState.Deleted)
            {
                return;
            }

            var entity = state as PortPassThruEntity;
            if (entity != null)
            {
                UpdateFrom(entity);
            }

            var rtu = state as IRtuModel;
            if (rtu != null)
            {
                UpdateFrom(rtu);
            }

            var port = state as IPortModel;
            if (port != null)
            {
                UpdateFrom(port);
            }

            var portProtocol = state as IPortProtocolModel;
            if (portProtocol != null)
            {
                UpdateFrom(portProtocol);
            }
        }

        /// <summary>
        /// Deleting the model also removes the underlying entity from the entity repository.
        /// </summary>
        public override void OnDeleted()
        {
            base.OnDeleted();
            ((IRepository<PortPassThruEntity>) _entityRepositories.PortPassThrus).Delete(_entity);
        }

        /// <summary>
        /// The EntityState check keeps a model already marked deleted from being removed again when
        /// several linked objects report deletion.
        /// </summary>
        public void Delete()
        {
            if (EntityState != EntityState.Deleted)
            {
                ((IRepository<IPortPassThruModel>) _repositories.PortPassThrus).Delete(this);
            }
        }

        /// <summary>
        /// The null RTU object is ignored. Otherwise the RTU is adopted, and if that RTU is deleted
        /// the pass-through is deleted with it.
        /// </summary>
        private void UpdateFrom(IRtuModel rtu)
        {
            using (GetUpdateScope())
            {
                if (rtu.Equals(RtuModel.Null))
                {
                    return;
                }

                Rtu = rtu;
                if (rtu.EntityState == EntityState.Deleted)
                {
                    Delete();
                }
            }
        }

        /// <summary>
        /// The protocol matters here only for deletion: a deleted terminal-server protocol deletes
        /// the pass-through.
        /// </summary>
        private void UpdateFrom(IPortProtocolModel protocol)
        {
            using (GetUpdateScope())
            {
                if (protocol.EntityState == EntityState.Deleted)
                {
                    Delete();
                }
            }
        }

        /// <summary>
        /// A deleted port deletes the pass-through and stops further work. Otherwise the protocol
        /// subscription is refreshed for whichever side or sides this port fills. Its RTU, when
        /// present, is then passed through UpdateFrom(IRtuModel).
        /// </summary>
        private void UpdateFrom(IPortModel port)
        {
            using (GetUpdateScope())
            {
                if (port.EntityState == EntityState.Deleted)
                {
                    Delete();
                    return;
                }

                if (port.Equals(EthernetPort))
                {
                    SubscribeToProtocol(port, ref _ethernetPortProtocol);
                }
                if (port.Equals(SerialPort))
                {
                    SubscribeToProtocol(port, ref _serialPortProtocol);
                }
                if (port.Rtu != null)
                {
                    UpdateFrom(port.Rtu);
                }
            }
        }

        /// <summary>
        /// Looks up the port's protocol on every call and moves the subscription when it differs
        /// from the one held for this side.
        /// </summary>
        private void SubscribeToProtocol(IPortModel port, ref IPortProtocolModel portProtocol)
        {
            var protocol = GetProtocol(port);
            if (!Equals(protocol, portProtocol))
            {
                ChangeSubscription(ref portProtocol, protocol);
            }
        }

        /// <summary>
        /// Returns null when the port has no terminal-server protocol selected. SingleOrDefault
        /// throws InvalidOperationException if more than one is selected.
        /// </summary>
        private static IPortProtocolModel GetProtocol(IPortModel port)
        {
            return port.SelectedProtocols.SingleOrDefault(x => x.ProtocolType == RtuProtocolType.TerminalServer);
        }

        /// <summary>
        /// The model ports are rebuilt from the entity's port references through the port setters.
        /// Those setters do nothing when the port is unchanged, so UpdateFrom is called again
        /// explicitly to refresh protocol subscriptions.
        /// </summary>
        private void UpdateFrom(PortPassThruEntity entity)
        {
            using (GetUpdateScope())
            {
                if (entity.SerialPort != null)
                {
                    SerialPort = _repositories.Ports.GetByReference(entity.SerialPort);
                    UpdateFrom(SerialPort);
                }
                if (entity.EthernetPort != null)
                {
                    EthernetPort = _repositories.Ports.GetByReference(entity.EthernetPort);
                    UpdateFrom(EthernetPort);
                }

                // PortNumber and BufferTime read straight from the entity, so a change to the
                // entity needs these notifications to reach bound views.
                RaisePropertyChanged("PortNumber");
                RaisePropertyChanged("BufferTime");
                // A newly created model becomes Clean after its first load from the entity.
                if (EntityState == EntityState.New)
                {
                    EntityState = EntityState.Clean;
                }
                NotifyChanged();
            }
        }

        /// <summary>
        /// The validation rule's message comes first. The duplicate check runs only when that rule
        /// reports no error.
        /// </summary>
        private string ValidatePortNumber()
        {
            string error = null;
            System.Windows.Controls.ValidationResult result = _portNumberValidator.Validate(PortNumber, null);
            if (!string.IsNullOrWhiteSpace((string) result.ErrorContent))
            {
                error = (string) result.ErrorContent;
            }

            if (string.IsNullOrWhiteSpace(error))
            {
                // The duplicate check looks only at other pass-throughs, those with a different
                // token. For example, if another pass-through already uses port 4001 on the same
                // Ethernet port, setting 4001 here gives "Port already used." No conflict is
                // reported while no Ethernet port is selected.
                if (
                    _repositories.PortPassThrus.SearchFor(x => x.Token != Token)
                                 .Any(x => (EthernetPort != null) && (x.EthernetPort != null) && (x.EthernetPort.Token == EthernetPort.Token) && (x.PortNumber == PortNumber)))
                {
                    error = "Port already used.";
                }
            }
            return error;
        }
    }
}
