/*
 * Wraps an RTU entity, looked up by token, as a model that mirrors its fields, tracks dirty state
 * and keeps modules, ports, pass-throughs and protocols in step with the model repositories.
 * Initialise must run first: it loads the entity, registers this model as listener on the
 * component, port and pass-through repositories and subscribes to the entity; most properties
 * dereference the entity and fail before then. OnChange dispatches each notification by the state
 * object's type to the matching UpdateFrom or Update method. Port selection depends on the
 * processor module found in Modules, so module changes re-run UpdatePorts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
  public partial class RtuModel
    : ModelBase<IRtuModel, RtuModel>, IRtuModel,
      IChangeListener<object>,
      IChangeListener<IRepository<IPortPassThruModel>>,
      IChangeListener<IRepository<IComponentModel>>,
      IChangeListener<IRepository<IPortModel>>
  {
    public static readonly IRtuModel Null = new NullRtuModel();

    private readonly IEntityRepositories _entityRepositories;
    private readonly ILogger _logger;
    private readonly IProject _project;
    private readonly IModelRepositories _repositories;
    /// <summary>
    /// Null until Initialise loads it, so every entity-backed property except the Name getter
    /// throws NullReferenceException before then.
    /// </summary>
    private RtuEntity _entity;
    /// <summary>
    /// Starts as an empty array rather than null so the Ports setter's SequenceEqual has something
    /// to compare on the first assignment.
    /// </summary>
    private IPortModel[] _ports = new IPortModel[0];

    public RtuModel(RtuTypes rtuType, IProject project, ISubscriptionService subscriptionService,
      IEntityRepositories entityRepositories, IModelRepositories repositories, ILogger logger, EntityToken token)
      : base(repositories.Rtus, subscriptionService, token, logger)
    {
      _project = project;
      _entityRepositories = entityRepositories;
      _repositories = repositories;
      _logger = logger.GetChild("RTU");
      RTUType = rtuType;
      Modules = new SynchronisableBindingList<IComponentModel>();
      PortPassThrus = new SynchronisableBindingList<IPortPassThruModel>();
      SelectedProtocols = new SynchronisableBindingList<IProtocolModel>();
      
      // This assignment matches the initial empty _ports, so the setter returns early: no
      // subscriptions change and the model is not marked dirty.
      Ports = new IPortModel[0];
    }

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public SynchronisableBindingList<IComponentModel> Modules { get; set; }

    public string Description
    {
      get { return _entity.Description; }
      set
      {
        // Equal values return early so an unchanged assignment raises no PropertyChanged and does
        // not mark the model dirty; GroupId, RtuAddress, SysId, RtuType and Name follow the same
        // pattern.
        if (value == _entity.Description)
        {
          return;
        }
        _entity.Description = value;
        RaisePropertyChanged("Description");
        OnIsDirty();
      }
    }

    public Guid Id
    {
      get { return _entity.Id; }
      // Unlike the other entity-backed setters, Id writes straight through without raising
      // PropertyChanged or calling OnIsDirty.
      set { _entity.Id = value; }
    }

    public int GroupId
    {
      get { return _entity.GroupId; }
      set
      {
        if (value == _entity.GroupId)
        {
          return;
        }
        _entity.GroupId = value;
        RaisePropertyChanged("GroupId");
        OnIsDirty();
      }
    }

    public int RtuAddress
    {
      get { return _entity.RtuAddress; }
      set
      {
        if (value == _entity.RtuAddress)
        {
          return;
        }
        _entity.RtuAddress = value;
        RaisePropertyChanged("RtuAddress");
        OnIsDirty();
      }
    }

    public int SysId
    {
      get { return _entity.SysId; }
      set
      {
        if (value == _entity.SysId)
        {
          return;
        }
        _entity.SysId = value;
        RaisePropertyChanged("SysId");
        OnIsDirty();
      }
    }

    /// <summary>
    /// Auto-property set in the constructor and separate from RtuType, which reads the entity;
    /// processor lookups use RtuType, not this.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public RtuTypes RTUType { get; set; }

    protected override IEntity Entity
    {
      get { return _entity; }
    }

    /// <summary>
    /// True only when exactly two modules report IsProcessor and Mirrored is false; one or three
    /// processors give false. An empty Modules list is first refilled from the component
    /// repository.
    /// </summary>
    private bool HasRedundancy
    {
      get
      {
        if (!Modules.Any())
        {
          UpdateModules();
        }
        return Modules.Where(x => x.IsProcessor()).Count() == 2 && !Mirrored;
      }
    }

    void IChangeListener<IRepository<IComponentModel>>.OnChange(IRepository<IComponentModel> state)
    {
      // Synchronises from the repository passed with the notification rather than the stored one.
      UpdateModules(state);
    }

    void IChangeListener<IRepository<IPortModel>>.OnChange(IRepository<IPortModel> state)
    {
      UpdatePorts();
    }

    void IChangeListener<IRepository<IPortPassThruModel>>.OnChange(IRepository<IPortPassThruModel> state)
    {
      UpdatePassThrus();
    }

    public RtuTypes RtuType
    {
      get { return _entity.RtuType; }
      set
      {
        if (value == _entity.RtuType)
        {
          return;
        }
        _entity.RtuType = value;
        RaisePropertyChanged("RtuType");
        OnIsDirty();
      }
    }

    public string Name
    {
      get
      {
        if (_entity == null)
        {
          return "NONAME";
        }
        return _entity.Name;
      }
      set
      {
        if (value == _entity.Name)
        {
          return;
        }
        _entity.Name = value;
        RaisePropertyChanged("Name");
        OnIsDirty();
      }
    }

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public SynchronisableBindingList<IPortPassThruModel> PortPassThrus { get; private set; }

    public IPortModel[] Ports
    {
      get { return _ports; }
      // Only a change in content, compared element by element and in order, swaps the array
      // through ChangeSubscriptions and then raises PropertyChanged and marks the model dirty.
      private set
      {
        if (value.SequenceEqual(_ports))
        {
          return;
        }
        ChangeSubscriptions(ref _ports, value);
        RaisePropertyChanged("Ports");
        OnIsDirty();
      }
    }

    public RedundancyLevel RedundLevel
    {
      // Without redundancy the RTU reports PRIMARY whatever the project says; with it, the
      // project's level is returned.
      get
      {
        if (!HasRedundancy)
        {
          return RedundancyLevel.PRIMARY;
        }
        return _project.RedundLevel;
      }
    }

    public bool Mirrored { get; set; }

    public SynchronisableBindingList<IProtocolModel> SelectedProtocols { get; private set; }

    /// <summary>
    /// With exactly one module of the RTU type's processor type, returns its id; with none, 0; with
    /// several, the one whose slot parity matches the project level (even for PRIMARY, otherwise
    /// odd). Single throws if more than one shares that parity, e.g. processors in slots 2 and 4
    /// under PRIMARY.
    /// </summary>
    public int GetProcessorId()
    {
      var processorModuleType = GetProcessorModuleType();
      if (Modules.Count(x => x.Type == processorModuleType) == 1)
      {
        return Modules.Single(x => x.Type == processorModuleType).PersistenceId;
      }

      bool hasProcessor = Modules.Any(x => IsActiveProcessor(x, processorModuleType));
      if (!hasProcessor)
      {
        return 0;
      }
      return Modules.Single(x => IsActiveProcessor(x, processorModuleType)).PersistenceId;
    }

    /// <summary>
    /// Uses modules reporting IsProcessor instead of the type lookup. No processors gives 0.
    /// Without redundancy, or with one processor, SECONDARY gets 0 and other levels the first
    /// processor's id. With redundancy, PRIMARY takes the even-slot processor and other levels the
    /// odd one: slots 4 and 5 give PRIMARY slot 4 and SECONDARY slot 5. Single throws if both share
    /// a parity.
    /// </summary>
    public int GetProcessorId(RedundancyLevel redundancyLevel)
    {
      var processorModules = GetProcesorModules().ToArray();
      if (!processorModules.Any())
      {
        return 0;
      }
      if (!HasRedundancy || processorModules.Count() == 1)
      {
        if (redundancyLevel == RedundancyLevel.SECONDARY)
        {
          return 0;
        }
        return processorModules.First().PersistenceId;
      }
      if (redundancyLevel == RedundancyLevel.PRIMARY)
      {
        return processorModules.Single(x => x.Slot.SlotNumber%2 == 0).PersistenceId;
      }
      return processorModules.Single(x => x.Slot.SlotNumber%2 != 0).PersistenceId;
    }

    #region Subscriptions

    /// <summary>
    /// The entity is fetched before the initial port and pass-through synchronisation because
    /// GetProcessorId, reached through UpdatePorts, reads RtuType from it.
    /// </summary>
    public override void Initialise()
    {
      _entity = _entityRepositories.Rtus.GetByToken(Token);
      _repositories.PortPassThrus.AddListener(this);
      _repositories.Components.AddListener(this);
      _repositories.Ports.AddListener(this);
      Subscription.StartListeningTo(_entityRepositories.Rtus.GetByToken(Token));
      using (GetUpdateScope())
      {
        UpdatePorts();
        UpdatePassThrus();
      }
    }

    /// <summary>
    /// Each type test is independent, so a state object that is several of these types triggers
    /// every matching update in the order listed; a deleted model ignores all changes.
    /// </summary>
    public override void OnChange(object state)
    {
      if (EntityState == EntityState.Deleted)
      {
        return;
      }
      var entity = state as RtuEntity;
      if (entity != null)
      {
        UpdateFrom(entity);
      }
      var port = state as IPortModel;
      if (port != null)
      {
        UpdateFrom(port);
      }
      var pt = state as IPortPassThruModel;
      if (pt != null)
      {
        UpdatePassThrus();
      }
      var module = state as IComponentModel;
      if (module != null)
      {
        UpdateFrom(module);
      }
      var protocol = state as IProtocolModel;
      if (protocol != null)
      {
        UpdateProtocols();
      }
      var row = state as DataRow;
      if (row != null)
      {
        // The row goes straight into the entity, bypassing the model's setters, so no
        // PropertyChanged or OnIsDirty call happens here.
        _entity.SynchroniseFromRow(row);
      }
      var legacyRtu = state as IRtu;
      if (legacyRtu != null)
      {
        UpdateFrom(legacyRtu);
      }
    }

    public override void OnDeleted()
    {
      using (GetUpdateScope())
      {
        // The guard skips unhooking and deletion once EntityState is Deleted; both repository sets
        // stay suspended while listeners are removed and the entity deleted, and are resumed in
        // reverse order.
        if (EntityState != EntityState.Deleted)
        {
          _repositories.SuspendNotifications();
          _entityRepositories.SuspendNotifications();
          Subscription.StopListeningTo(_entity);
          _repositories.PortPassThrus.RemoveListener(this);
          _repositories.Components.RemoveListener(this);
          _repositories.Ports.RemoveListener(this);
          base.OnDeleted();
          _entityRepositories.Rtus.Delete(_entity);
          _entityRepositories.ResumeNotifications();
          _repositories.ResumeNotifications();
        }
      }
    }

    /// <summary>
    /// Copies name, description and type through the setters, so each real change raises
    /// PropertyChanged; modules are then re-synchronised and, for a known RtuType, protocols too.
    /// </summary>
    public void UpdateFrom(IRtu legacyRtu)
    {
      using (GetUpdateScope())
      {
        if (EntityState == EntityState.Deleted)
        {
          return;
        }
        Name = legacyRtu.Name;
        Description = legacyRtu.Description;
        RtuType = legacyRtu.RtuType;
        
        UpdateModules();
        if (legacyRtu.RtuType != RtuTypes.Unknown)
        {
          UpdateProtocols();
        }

        // Forced to Dirty even when no copied value differed.
        EntityState = EntityState.Dirty;
      }
    }
    #endregion
    #region Externals

    public void OnParameterSet(string paramName, object value)
    {
      _entity.OnParameterSet(paramName, value);
    }

    /// <summary>
    /// Hands this model to the RTU model repository's Delete, after logging; does nothing once the
    /// state is Deleted.
    /// </summary>
    public void Delete()
    {
      if (EntityState != EntityState.Deleted)
      {
        _logger.Debug("Deleting RTU '{0}'.", Name);
        _repositories.Rtus.Delete(this);
      }
    }

    #endregion
    public override string ToString()
    {
      // Argument {1} is the name and {0} the base text, giving e.g. RTU 'X' (base text).
      return string.Format("RTU '{1}' ({0})", base.ToString(), Name);
    }

    private IEnumerable<IComponentModel> GetProcesorModules()
    {
      if (!Modules.Any())
      {
        UpdateModules();
      }
      return Modules.Where(x => x.IsProcessor());
    }

    /// <summary>
    /// Only Cp30 and G30SA have a mapping; any other RtuType makes the indexer throw
    /// KeyNotFoundException. The dictionary is rebuilt on each call.
    /// </summary>
    private RTUModuleType GetProcessorModuleType()
    {
      var types = new Dictionary<RtuTypes, RTUModuleType>
      {
        {RtuTypes.Cp30, RTUModuleType.CP30},
        {RtuTypes.G30SA, RTUModuleType.G30Proc}
      };
      return types[RtuType];
    }

    /// <summary>
    /// A lone module of the processor type is always active; with several, slot parity picks by
    /// project level: PRIMARY wants an even slot, otherwise odd. Under SECONDARY a module in slot 3
    /// is active, one in slot 2 is not.
    /// </summary>
    private bool IsActiveProcessor(IComponentModel module, RTUModuleType processorType)
    {
      if (module.Type != processorType)
      {
        return false;
      }
      if (Modules.Count(x => x.Type == processorType) == 1)
      {
        return true;
      }

      bool located = (module.Slot.SlotNumber%2) ==
                     ((_project.RedundLevel == RedundancyLevel.PRIMARY) ? 0 : 1);
      return located;
    }

    /// <summary>
    /// Adds the module when it now points at this RTU and removes it when it points elsewhere, then
    /// re-selects ports since the active processor may have changed; a module whose Rtu is null
    /// leaves the list and ports untouched.
    /// </summary>
    private void UpdateFrom(IComponentModel module)
    {
      using (GetUpdateScope())
      {
        if (module.Rtu != null)
        {
          if (module.Rtu.Token.Equals(Token))
          {
            if (!Modules.Contains(module))
            {
              Modules.Add(module);
              RaisePropertyChanged("Modules");
            }
          }
          else
          {
            if (Modules.Contains(module))
            {
              Modules.Remove(module);
              RaisePropertyChanged("Modules");
            }
          }
          UpdatePorts();
        }
      }
    }

    private void UpdateFrom(IPortModel port)
    {
      using (GetUpdateScope())
      {
        // Only ports belonging to this RTU trigger a full port re-query.
        if (port.Rtu != null && port.Rtu.Token.Equals(Token))
        {
          UpdatePorts();
        }
      }
    }

    /// <summary>
    /// Acts only for this token and only after Initialise has loaded the entity. A deleted entity
    /// deletes this model instead of copying; otherwise every field goes through the setters,
    /// protocols are refreshed, and the state is set to Clean after the setters' OnIsDirty calls,
    /// so a copy from storage leaves the model clean.
    /// </summary>
    private void UpdateFrom(RtuEntity entity)
    {
      if (entity.Token == Token)
      {
        if (_entity == null)
        {
          return;
        }
        if (entity.EntityState == EntityState.Deleted)
        {
          Delete();
          return;
        }
        PersistenceId = entity.PersistenceId;
        Name = entity.Name;
        Description = entity.Description;
        GroupId = entity.GroupId;
        RtuAddress = entity.RtuAddress;
        RtuType = entity.RtuType;
        SysId = entity.SysId;
        UpdateProtocols();
        EntityState = EntityState.Clean;
        NotifyChanged();
      }
    }

    private void UpdateModules()
    {
      UpdateModules(_repositories.Components);
    }

    private void UpdateModules(IRepository<IComponentModel> moduleRepository)
    {
      if (EntityState == EntityState.Deleted)
      {
        return;
      }
      // The Synchronise result is not checked here, so module changes raise no NotifyChanged,
      // unlike pass-throughs and protocols.
      Modules.Synchronise(moduleRepository.SearchFor(x => x.Rtu != null && x.Rtu.Token == Token));
    }

    private void UpdatePassThrus()
    {
      if (EntityState == EntityState.Deleted)
      {
        return;
      }
      // NotifyChanged runs only when Synchronise returns true.
      if (PortPassThrus.Synchronise(_repositories.PortPassThrus.SearchFor(x => x.Rtu != null && x.Rtu.Token == Token)))
      {
        NotifyChanged();
      }
    }

    private void UpdateProtocols()
    {
      if (EntityState == EntityState.Deleted)
      {
        return;
      }
      if (SelectedProtocols.Synchronise(_repositories.Protocols.SearchFor(x => x.Rtu != null && x.Rtu.Token == Token)))
      {
        NotifyChanged();
      }
    }

    /// <summary>
    /// The two processor clauses together keep only non-deleted ports of this RTU whose ProcessorId
    /// equals processorId exactly: with processorId 7, ports on 7 stay and those on 0 or 3 drop;
    /// with 0, only ports on 0 stay.
    /// </summary>
    private void UpdatePorts()
    {
      if (EntityState == EntityState.Deleted)
      {
        return;
      }
      // Reads Modules as they stand without refilling an empty list, so before modules are loaded
      // this yields 0.
      int processorId = GetProcessorId();
      Ports = _repositories.Ports.SearchFor(
        x => x.EntityState != EntityState.Deleted && x.Rtu != null &&
             x.Rtu.Token.Equals(Token) && (x.ProcessorId == processorId || x.ProcessorId == 0) &&
             (processorId == 0 || x.ProcessorId == processorId)).ToArray();
    }
  }
}
