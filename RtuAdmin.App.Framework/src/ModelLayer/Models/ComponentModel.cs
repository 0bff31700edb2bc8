/*
 * Exposes one RTU module (component) to the UI and keeps it in step with its ComponentEntity and
 * its slot. The constructor fetches the entity by token and subscribes to its changes, and
 * Initialise registers for port-repository changes and then copies the entity's values in. Each
 * property setter compares the value first, marks the model Dirty, writes through to the entity
 * and raises PropertyChanged. OnChange sends entity updates and slot updates to separate
 * UpdateFrom overloads. A deleted slot or entity cascades into deleting this component, and the
 * Rtu is reached through the Slot, then its BackPlane.
 */
using System;
using System.ComponentModel;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
   public class ComponentModel : ModelBase<IComponentModel, ComponentModel>, IComponentModel, IChangeListener<IRepository<IPortModel>>
   {
      private readonly ComponentEntity _entity;
      private readonly IEntityRepositories _entityRepositories;
      private readonly ILogger _logger;
      private readonly IModelRepositories _repositories;
      private ISlotModel _slot;

      public ComponentModel(IEntityRepositories entityRepositories,
                            IModelRepositories repositories,
                            ISubscriptionService subscriptionService,
                            EntityToken token,
                            ILogger logger)
         : base(repositories.Components, subscriptionService, token, logger)
      {
         _entityRepositories = entityRepositories;
         _repositories = repositories;
         _logger = logger;
         // Ports is created empty here and filled only when the port repository reports a change
         // after Initialise.
         Ports = new SynchronisableBindingList<IPortModel>();

         // The entity is looked up by this model's token, so the entity repository must already
         // hold it when the model is constructed.
         _entity = _entityRepositories.Components.GetByToken(Token);
         Subscription.StartListeningTo(_entity);
      }

      private int RefInstanceAI { get; set; }

      private int RefInstanceAO { get; set; }

      private int RefInstanceDI { get; set; }

      private int RefInstanceDO { get; set; }

      [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
      public SynchronisableBindingList<IPortModel> Ports { get; private set; }

      protected override IEntity Entity
      {
         get { return _entity; }
      }

      void IChangeListener<IRepository<IPortModel>>.OnChange(IRepository<IPortModel> state)
      {
         // Rebuilds the port list from every port whose Module has the same token as this
         // component, and ignores ports with no module.
         Ports.Synchronise(state.SearchFor(x => x.Module != null && x.Module.Token.Equals(Token)));
      }

      public override void OnDeleted()
      {
         // The guard makes a second deletion a no-op, so the base notification and the entity
         // delete run at most once.
         if (EntityState != EntityState.Deleted)
         {
            base.OnDeleted();
            _entityRepositories.Components.Delete(_entity);
         }
      }

      public RTUModuleType Type
      {
         get { return _entity.ComponentType; }
         set
         {
            if (value == _entity.ComponentType) return;
            EntityState = EntityState.Dirty;
            _entity.ComponentType = value;
            RaisePropertyChanged("Type");
         }
      }

      public string Name
      {
         get { return _entity.Name; }
         set
         {
            if (value == _entity.Name) return;
            EntityState = EntityState.Dirty;
            _entity.Name = value;
            RaisePropertyChanged("Name");
         }
      }

      [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
      public string Description
      {
         get { return _entity.Description; }
         set
         {
            if (value == _entity.Description) return;
            EntityState = EntityState.Dirty;
            _entity.Description = value;
            RaisePropertyChanged("Description");
         }
      }

      public int ModuleNumber
      {
         get { return _entity.ComponentNumber; }
         set
         {
            if (value == _entity.ComponentNumber) return;

            EntityState = EntityState.Dirty;
            _entity.ComponentNumber = value;
            RaisePropertyChanged("ModuleNumber");
         }
      }

      [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
      public IRtuModel Rtu
      {
         get
         {
            // Null unless the component sits in a slot whose backplane is set.
            if (Slot == null || Slot.BackPlane == null) return null;
            return Slot.BackPlane.Rtu;
         }
      }

      public ISlotModel Slot
      {
         get { return _slot; }
         set
         {
            // Reassigning the same slot does nothing, so it does not mark the model Dirty.
            if (Equals(value, _slot)) return;
            EntityState = EntityState.Dirty;
            ChangeSubscription(ref _slot, value);
            // The entity's slot is resolved from the slot model through the slot entity
            // repository, keeping the two layers pointing at the same slot.
            _entity.Slot = _entityRepositories.Slots.GetByReference(value);
            RaisePropertyChanged("Slot");

            // The RTU, if one can be reached through the new slot, is told about this component so
            // it can react to the move.
            if (Rtu != null)
            {
               Rtu.OnChange(this);
               RaisePropertyChanged("Rtu");
            }
         }
      }

      public override void Initialise()
      {
         // Listening to the port repository starts here, not in the constructor, and the entity's
         // values are copied in only after that.
         _repositories.Ports.AddListener(this);
         UpdateFrom(_entity);
      }

      public bool IsProcessor()
      {
         // Only CP30 and G30Proc modules count as processors.
         return Type == RTUModuleType.CP30 || Type == RTUModuleType.G30Proc;
      }

      public override void OnChange(object state)
      {
         var compEntity = state as ComponentEntity;
         if (compEntity != null) UpdateFrom(compEntity);
         var slotModel = state as ISlotModel;
         if (slotModel != null) UpdateFrom(slotModel);
      }

      public void SetParam(string paramName, object value)
      {
      }

      public void UpdateFrom(IModule module)
      {
         // All assignments in this method run inside one update scope.
         using (GetUpdateScope())
         {
            // A module with Id 0 is ignored, and the model is left untouched.
            if (module.Id == 0) return;

            PersistenceId = module.Id;
            Type = module.Type;
            // The model's token is written back onto the legacy module, tying that module to this
            // model.
            module.Token = Token;
            Name = module.Name;
            Description = module.Description;
            ModuleNumber = module.ComponentNumber;

            // A ParentId of 0 means the slot is left unchanged. Otherwise the slot with that
            // persistence id is assigned, and it is then updated from the same module.
            if (module.ParentId != 0)
            {
               Slot = _repositories.Slots.GetByPersistenceId(module.ParentId);
               if (Slot != null)
               {
                  Slot.UpdateFrom(module);
               }
            }

            // The RTU is notified only when the subscription has a pending notification and the
            // chain from slot to backplane to RTU is complete.
            if (Subscription.HasNotificationPending && Slot != null && Slot.BackPlane != null && Rtu != null)
            {
               Rtu.OnChange(this);
            }
            // The model ends up Dirty whenever the module had a non-zero Id, even if no value
            // changed.
            EntityState = EntityState.Dirty;
         }
      }

      public void Delete()
      {
         if (EntityState != EntityState.Deleted)
         {
            _logger.Debug("Deleting {0} module.", Type);
            _repositories.Components.Delete(this);
         }
      }

      private void UpdateFrom(ISlotModel slot)
      {
         using (GetUpdateScope())
         {
            // Deleting a slot cascades into deleting the component it holds.
            if (slot.EntityState == EntityState.Deleted)
            {
               Delete();
            }
         }
      }

      public override string ToString()
      {
         return string.Format("{0}: Module {1}, {2}, '{3}', {4}", base.ToString(), ModuleNumber, Type, Name, Rtu);
      }

      private void UpdateFrom(ComponentEntity entity)
      {
         using (GetUpdateScope())
         {
            // A deleted entity deletes this model, and none of its values are copied.
            if (entity.EntityState == EntityState.Deleted)
            {
               Delete();
               return;
            }

            Name = entity.Name;
            Description = entity.Description;
            ModuleNumber = entity.ComponentNumber;
            Type = entity.ComponentType;
            RefInstanceAI = entity.RefInstanceAI;
            RefInstanceAO = entity.RefInstanceAO;
            RefInstanceDI = entity.RefInstanceDI;
            RefInstanceDO = entity.RefInstanceDO;

            // The model is marked Clean only when the entity has a live slot. Without one, it
            // keeps whatever state the setters above left, which is Dirty if any value differed.
            if (entity.Slot != null && entity.Slot.EntityState != EntityState.Deleted)
            {
               Slot = _repositories.Slots.GetByReference(entity.Slot);
               EntityState = EntityState.Clean;
            }
         }
      }
   }
}
