/*
 * Keeps a port's model in step with its stored PortEntity and with legacy port data. The
 * constructor fetches the entity by token, listens to its changes, and creates the protocol list
 * with this model as its change listener. Initialise then feeds the entity to OnChange, which
 * loads the component model and its RTU through the UpdateFrom overloads. Selected protocols
 * round-trip through one entity parameter keyed by the RTU's processor id, stored as
 * comma-separated protocol numbers. Most setters ignore unchanged values, raise change events for
 * the properties that depend on them, and mark the model dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
public class PortModel : ModelBase<IPortModel, PortModel>, IPortModel, IChangeListener<SynchronisableBindingList<IPortProtocolModel>>
{
  /// <summary>
  /// Used as a set: only ContainsKey is read, so the bool values never matter. A category in
  /// neither this nor the serial table makes IsEthernet and IsSerial both false.
  /// </summary>
  private static readonly Dictionary<PortCategory, bool> EthernetPortCategories = new Dictionary<PortCategory, bool>
  {
    {PortCategory.Ethernet, true},
    {PortCategory.Wiz3, true},
    {PortCategory.Wiz5, true}
  };

  private static readonly Dictionary<PortCategory, bool> SerialPortCategories = new Dictionary<PortCategory, bool>
  {
    {PortCategory.Line2, true},
    {PortCategory.Hart, true},
    {PortCategory.Serial, true}
  };

  /// <summary>
  /// Shared placeholder port tied to the placeholder RTU.
  /// </summary>
  public static readonly IPortModel Null = new NullPortModel(RtuModel.Null);
  private readonly PortEntity _entity;
  private readonly IEntityRepositories _entityRepositories;
  private readonly ILogger _logger;
  private readonly IModelRepositories _repositories;
  private readonly ISubscriptionService _subscriptionService;
  private PortCategory _category;
  private IComponentModel _module;
  private string _portName;
  private IRtuModel _rtu;
  private PortNumberingCalculator _portNumberingCalculator;

  public PortModel([NotNull] IEntityRepositories entityRepositories, [NotNull] IModelRepositories repositories,
    [NotNull] ISubscriptionService subscriptionService,
    [NotNull] EntityToken token, [NotNull] ILogger logger)
    : base(repositories.Ports, subscriptionService, token, logger)
  {
    _entityRepositories = entityRepositories;
    _repositories = repositories;
    _subscriptionService = subscriptionService;
    _logger = logger.GetChild("Port");

    // The entity is resolved once by token, and every entity-backed property reads and writes this
    // instance.
    _entity = entityRepositories.Ports.GetByToken(Token);

    // Passing this as the listener routes list changes to the explicit OnChange below, which
    // writes them back to the entity.
    SelectedProtocols = new SynchronisableBindingList<IPortProtocolModel>(this);

    Subscription.StartListeningTo(_entity);

    SelectedProtocols.ListChanged += SelectedProtocols_ListChanged;

    // Created last; LocationOnModule and MajorLocationOnModule delegate to it.
    _portNumberingCalculator = new PortNumberingCalculator(this);
  }

  protected override IEntity Entity => _entity;

  void IChangeListener<SynchronisableBindingList<IPortProtocolModel>>.OnChange(
    SynchronisableBindingList<IPortProtocolModel> state)
  {
    if (Rtu == null)
    {
      return;
    }

    EntityParameter<PortEntity> param = GetProtocolsParam();

    string oldParamValue = param.Value;
    // Serialises protocol types in list order, e.g. types 3 then 7 give "3,7". The same set in
    // another order gives a different string and counts as a change.
    param.Value = string.Join(",", SelectedProtocols.Select(x => x.ProtocolType).Cast<int>().Select(x => x.ToString()));

    // An identical string returns early, so a Synchronise that changes nothing raises no
    // notification.
    if (param.Value.Equals(oldParamValue, StringComparison.InvariantCulture))
    {
      return;
    }

    _logger.Debug("Port {0}: Protocols selected - '{1}' ({2})", PersistenceId, param.Value, param.Name);

    NotifyChanged();
    RaisePropertyChanged("SelectedProtocols");
  }

  public override void OnDeleted()
  {
    // A second call on an already deleted port does nothing.
    if (EntityState == EntityState.Deleted)
    {
      return;
    }

    // Both repositories stay silent while the model and its entity are removed. They resume in the
    // reverse order of suspension.
    _repositories.SuspendNotifications();
    _entityRepositories.SuspendNotifications();

    base.OnDeleted();
    _entityRepositories.Ports.Delete(_entity);

    _entityRepositories.ResumeNotifications();
    _repositories.ResumeNotifications();
  }

  public SynchronisableBindingList<IPortProtocolModel> SelectedProtocols { get; private set; }

  public string ConfigName
  {
    get
    {
      // With slot 4 and location "2" this yields "4:2"; without a module or slot it yields an
      // empty string.
      if ((Module == null) || (Module.Slot == null))
      {
        return "";
      }

      return string.Format("{0}:{1}", Module.Slot.SlotNumber.ToString(), LocationOnModule);
    }
  }

  public string ExtendedName
  {
    get
    {
      if ((Module == null) || (Module.Slot == null))
      {
        return "";
      }

      return string.Format("{0} Slot {1}, Port {2} ({3})", Module.Name, Module.Slot.SlotNumber, LocationOnModule,
        PortName);
    }
  }

  public int ProcessorId
  {
    get { return _entity.ProcessorId; }
    set
    {
      if (value == _entity.ProcessorId)
      {
        return;
      }

      _entity.ProcessorId = value;
      RaisePropertyChanged("ProcessorId");
      OnIsDirty();
    }
  }

  public IRtuModel Rtu
  {
    // Falls back to the module's RTU and then to RtuModel.Null, so reading Rtu before it is set
    // still gives a value whenever no module is set.
    get { return _rtu ?? (_module != null ? _module.Rtu : RtuModel.Null); }
    set
    {
      // Null and RtuModel.Null are ignored, so once set the RTU can be replaced but not cleared.
      if ((value == null) || Equals(value, _rtu) || value.Equals(RtuModel.Null))
      {
        return;
      }

      ChangeSubscription(ref _rtu, value);
      RaisePropertyChanged("Rtu");
      OnIsDirty();
    }
  }

  public PortCategory Category
  {
    get { return _category; }
    private set
    {
      if (value == _category)
      {
        return;
      }

      _category = value;
      RaisePropertyChanged("Category");
      RaisePropertyChanged("IsEthernet");
      RaisePropertyChanged("IsSerial");

      OnIsDirty();
    }
  }

  public RTUPortType PortType
  {
    get
    {
      return _entity.PortType;
    }
    set
    {
      // NOT_SPECIFIED is ignored and keeps the previous type.
      if ((value == _entity.PortType) || (value == RTUPortType.NOT_SPECIFIED))
      {
        return;
      }

      _entity.PortType = value;
      RaisePropertyChanged("PortType");
      OnIsDirty();
    }
  }

  public bool IsEthernet
  {
    get { return EthernetPortCategories.ContainsKey(Category); }
  }

  public bool IsSerial
  {
    get { return SerialPortCategories.ContainsKey(Category); }
  }

  [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
  public string PortName
  {
    get { return _portName; }
    set
    {
      if (value == _portName)
      {
        return;
      }

      _portName = value;
      RaisePropertyChanged("PortName");
      RaisePropertyChanged("ExtendedName");
      OnIsDirty();
    }
  }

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
      RaisePropertyChanged("ConfigName");
      RaisePropertyChanged("ExtendedName");
      OnIsDirty();
    }
  }

  public int CardSlotNumber
  {
    get { return _entity.CardSlotNumber; }
    set
    {
      if (value == _entity.CardSlotNumber)
      {
        return;
      }

      _entity.CardSlotNumber = value;
      RaisePropertyChanged("CardSlotNumber");
      // Changes to the card slot also re-raise LocationOnModule, which comes from the numbering
      // calculator.
      RaisePropertyChanged("LocationOnModule");
    }
  }

  public string LocationOnModule
  {
    get { return _portNumberingCalculator.LocationOnModule; }
    set { _portNumberingCalculator.LocationOnModule = value; }
  }

  public int MajorLocationOnModule
  {
    get { return _portNumberingCalculator.MajorLocationOnModule; }
  }

  public IComponentModel Module
  {
    get { return _module; }
    set
    {
      if ((value == null) || Equals(value, _module))
      {
        return;
      }

      ChangeSubscription(ref _module, value);
      // Keeps the entity's component reference in step with the model. Taking the module's RTU
      // afterwards deletes this port if that RTU is already deleted.
      _entity.Component = _entityRepositories.Components.GetByReference(value);
      RaisePropertyChanged("Module");

      UpdateFrom(Module.Rtu);

      OnIsDirty();
    }
  }

  public override void Initialise()
  {
    // Runs the same path as a change notification from the entity.
    OnChange(_entity);
  }

  public override void OnChange(object state)
  {
    if (EntityState == EntityState.Deleted)
    {
      return;
    }

    // Dispatches on the runtime type of the change source: entity, component model or RTU model.
    var entity = state as PortEntity;
    if (entity != null)
    {
      UpdateFrom(entity);
    }

    var component = state as IComponentModel;
    if (component != null)
    {
      UpdateFrom(component);
    }

    var rtu = state as IRtuModel;
    if (rtu != null)
    {
      UpdateFrom(rtu);
    }
  }

  /// <summary>
  /// The protocol is added only if it is not already selected. processorId is not used.
  /// </summary>
  public void SelectProtocol(RtuProtocolType protocol, int processorId)
  {
    // Adds nothing if a model of that type is already in the list.
    if (SelectedProtocols.All(x => x.ProtocolType != protocol))
    {
      SelectedProtocols.Add(new PortProtocolModel(protocol, _repositories.Ports, _subscriptionService, _logger));
    }
  }

  public void SetParam(string paramName, object value)
  {
    _entity.SetParam(paramName, value);
  }

  public void Dispose()
  {
    if (EntityState == EntityState.Deleted)
    {
      return;
    }

    // Stops listening before deleting, so the deletion raises no change on this model.
    Subscription.StopListeningTo(_entity);
    _entityRepositories.Ports.Delete(_entity);
    _repositories.Ports.Delete(this);
  }

  public void UpdateFrom(IPort legacyPort)
  {
    if (EntityState == EntityState.Deleted)
    {
      return;
    }

    using (GetUpdateScope())
    {
      PersistenceId = legacyPort.Id;
      // The module update sets the name and category from the entity's current port type. The
      // lines below then override the name with the legacy name and take the category from the
      // legacy port type.
      UpdateFrom(legacyPort.Module);

      PortType = legacyPort.PortType;
      PortName = legacyPort.Name;
      if (legacyPort.Number.HasValue)
      {
        PortNumber = legacyPort.Number.Value;
      }

      CardSlotNumber = legacyPort.CardSlotNumber;
      ProcessorId = legacyPort.ProcessorId;
      // The entity writes the whole Port row on save, timeout and retries included.
      _entity.Timeout = TimeSpan.FromMilliseconds(legacyPort.Timeout);
      _entity.Retries = legacyPort.Retries;

      UpdateFrom(legacyPort.RTU);
      PortClassEntity portClass = _entityRepositories.PortClasses.GetByPersistenceId((int) legacyPort.PortType);
      Category = portClass.Category;
    }
  }

  public void UpdateFrom(IRtuModel rtu, IComponentModel module, IPortData legacyPortData)
  {
    if (EntityState == EntityState.Deleted)
    {
      return;
    }

    using (GetUpdateScope())
    {
      PersistenceId = legacyPortData.PortId;

      UpdateFrom(rtu);
      UpdateFrom(module);

      // Without a component id only the id, RTU and module are applied; type, numbering, timing
      // and protocols keep their current values.
      if (legacyPortData.ComponentId == 0)
      {
        return;
      }

      PortType = legacyPortData.PortType;

      PortClassEntity portClass = _entityRepositories.PortClasses.GetByPersistenceId((int) legacyPortData.PortType);
      PortName = portClass.Name;
      Category = portClass.Category;

      PortNumber = legacyPortData.PortNumber;
      CardSlotNumber = legacyPortData.CardSlotNumber;
      ProcessorId = legacyPortData.ProcessorId;
      _entity.Timeout = TimeSpan.FromMilliseconds(legacyPortData.Timeout);
      _entity.Retries = legacyPortData.Retries;

      UpdateFrom(legacyPortData.PortConfig);
    }
  }

  public void UpdateFrom(PortConfig legacyPortConfig)
  {
    using (GetUpdateScope())
    {
      // A null config leaves the selected protocols as they are.
      if (legacyPortConfig == null)
      {
        return;
      }

      // The stored ids are cast straight to protocol types without a range check.
      var protocolIds = legacyPortConfig.SelectedProtocols.Cast<RtuProtocolType>().ToArray();
      SelectedProtocols.Synchronise(GetModels(protocolIds));
    }
  }

  public void Delete()
  {
    if (EntityState == EntityState.Deleted)
    {
      return;
    }

    _repositories.Ports.Delete(this);
  }

  private void SelectedProtocols_ListChanged(object sender, ListChangedEventArgs e)
  {
  }

  private void UpdateFrom(IRtuModel rtu)
  {
    if (rtu == null)
    {
      return;
    }

    using (GetUpdateScope())
    {
      // A deleted RTU deletes this port instead of attaching to it.
      if (rtu.EntityState == EntityState.Deleted)
      {
        Delete();
        return;
      }

      Rtu = rtu;
    }
  }

  public override string ToString()
  {
    // Argument order differs from placeholder order: {0} is the base text and {1} the port name.
    return string.Format("Port '{1}' ({0}): {2} protocols / {3}", base.ToString(), PortName, SelectedProtocols.Count,
      Rtu);
  }

  private IPortProtocolModel[] GetModels(RtuProtocolType[] protocolIds)
  {
    // Keeps the existing models whose type is requested, then appends new models for the remaining
    // types. E.g. existing [A, B] with ids [B, C] gives [existing B, new C], so surviving models
    // keep their identity.
    ILookup<RtuProtocolType, RtuProtocolType> protocolIdLookup = protocolIds.ToLookup(x => x);
    var models = new List<IPortProtocolModel>(SelectedProtocols.Where(x => protocolIdLookup.Contains(x.ProtocolType)));
    models.AddRange(
      protocolIds.Where(x => models.All(y => y.ProtocolType != x))
        .Select(NewProtocolModel));
    return models.ToArray();
  }

  private IPortProtocolModel NewProtocolModel(RtuProtocolType protocolId)
  {
    return new PortProtocolModel(protocolId, _repositories.Ports, _subscriptionService, _logger);
  }

  private EntityParameter<PortEntity> GetProtocolsParam()
  {
    // E.g. processor id 2 gives "Protocols.2", so each processor has its own protocol list on the
    // same port.
    string paramName = string.Format("Protocols.{0}", Rtu.GetProcessorId());
    // SingleOrDefault throws if two parameters share this name.
    EntityParameter<PortEntity> param = _entity.Params.SingleOrDefault(x => paramName.Equals(x.Name, StringComparison.InvariantCulture));
    if (param == null)
    {
      // A missing parameter is created empty, so callers always get a parameter back.
      param = _entity.SetParam(paramName, "");
    }
    return param;
  }

  private void UpdateFrom(IComponentModel module)
  {
    using (GetUpdateScope())
    {
      if (module == null)
      {
        return;
      }

      if (module.EntityState == EntityState.Deleted)
      {
        Delete();
        return;
      }

      Module = module;
      if (Module != null)
      {
        // The class is looked up from the port type already on the entity, not from any legacy
        // data.
        PortClassEntity portClass = _entityRepositories.PortClasses.GetByPersistenceId((int) _entity.PortType);

        Rtu = Module.Rtu;
        // This line and the ProcessorId line assign the entity's own values, so those setters
        // return without events.
        PortNumber = _entity.PortNumber;
        PortName = portClass.Name;
        Category = portClass.Category;
        ProcessorId = _entity.ProcessorId;
      }
    }
  }

  private void UpdateFrom(PortEntity entity)
  {
    using (GetUpdateScope())
    {
      // Compares tokens by reference, so only the entity this model was built for is accepted.
      if (!ReferenceEquals(entity.Token, _entity.Token))
      {
        throw new RtuAdminException();
      }

      if (_entity.EntityState == EntityState.Deleted)
      {
        Delete();
        return;
      }

      // Without a component the load stops here, and EntityState is not set to Clean.
      if (_entity.Component == null)
      {
        return;
      }

      IComponentModel module = _repositories.Components.GetByReference(_entity.Component);
      UpdateFrom(module);
      UpdateProtocolsFromParam();

      // Set last, so the model ends Clean even though the setters above marked it dirty.
      EntityState = EntityState.Clean;
    }
  }

  private void UpdateProtocolsFromParam()
  {
    if (Rtu == null)
    {
      return;
    }

    EntityParameter<PortEntity> someProtocolParam = GetProtocolsParam();
    if (someProtocolParam != null)
    {
      // Surrounding commas are trimmed, so ",3,7," parses as "3,7"; an empty or blank value yields
      // no protocols.
      string valueString = (someProtocolParam.Value ?? "").Trim(',');
      RtuProtocolType[] someValues;
      if (!string.IsNullOrWhiteSpace(valueString))
      {
        string[] someStrings = valueString.Split(',');
        // Sorted as strings before parsing, so "10" comes before "9". A non-numeric entry makes
        // int.Parse throw.
        someValues = someStrings.OrderBy(x => x).Select(int.Parse).Cast<RtuProtocolType>().ToArray();
      }
      else
      {
        someValues = new RtuProtocolType[0];
      }

      SelectedProtocols.Synchronise(GetModels(someValues));
    }
  }
}
}
