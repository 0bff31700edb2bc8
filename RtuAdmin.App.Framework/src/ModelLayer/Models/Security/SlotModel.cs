/*
 * Wraps one backplane slot as a model that mirrors its SlotEntity and follows the backplane it
 * belongs to. The entity is fetched by reference to this model when the model is constructed, and
 * Initialise copies its values in through OnChange. A change notification is either a SlotEntity,
 * which refreshes the number, id and backplane, or an IBackplaneModel, which either assigns that
 * backplane or deletes this slot if the backplane was deleted. Setters write through to the entity
 * and mark the model Dirty. A refresh from the entity ends Clean unless it led to deletion.
 */
using System;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
   public class SlotModel : ModelBase<ISlotModel, SlotModel>, ISlotModel
   {
      private readonly SlotEntity _entity;
      private readonly IEntityRepositories _entityRepositories;
      private readonly ILogger _logger;
      private readonly IModelRepositories _repositories;
      private IBackplaneModel _backplane;

      public SlotModel(IEntityRepositories entityRepositories,
                       IModelRepositories repositories,
                       ISubscriptionService subscriptionService,
                       EntityToken token,
                       ILogger logger)
         : base(repositories.Slots, subscriptionService, token, logger)
      {
         _repositories = repositories;
         _logger = logger;
         _entityRepositories = entityRepositories;
         _entity = _entityRepositories.Slots.GetByReference(this);
      }

      protected override IEntity Entity
      {
         get { return _entity; }
      }

      public override void OnDeleted()
      {
         if (EntityState != EntityState.Deleted)
         {
            base.OnDeleted();
            _entityRepositories.Slots.Delete(_entity);
         }
      }

      public int SlotNumber
      {
         get { return _entity.SlotNumber; }
         set
         {
            if (value == _entity.SlotNumber) return;

            EntityState = EntityState.Dirty;
            _entity.SlotNumber = value;
            RaisePropertyChanged("SlotNumber");
         }
      }

      public IBackplaneModel BackPlane
      {
         get { return _backplane; }
         set
         {
            // A null backplane is ignored, so once a backplane is set this setter cannot clear it.
            if (value == null || value.Equals(_backplane)) return;

            EntityState = EntityState.Dirty;
            ChangeSubscription(ref _backplane, value);
            // The entity's backplane is resolved from the backplane model through the entity
            // repository, keeping both layers pointing at the same backplane.
            _entity.BackPlane = _entityRepositories.Backplanes.GetByReference(value);
            RaisePropertyChanged("BackPlane");
         }
      }

      public override void Initialise()
      {
         OnChange(_entity);
      }

      public void Delete()
      {
         if (EntityState != EntityState.Deleted)
         {
            _logger.Debug("Deleting Slot {0}.", SlotNumber);
            _repositories.Slots.Delete(this);
         }
      }

      public override void OnChange(object state)
      {
         // Notifications are ignored while there is no entity or once the slot is deleted, so a
         // deleted slot is never brought back.
         if (Entity == null) return;
         if (EntityState == EntityState.Deleted) return;

         var entity = state as SlotEntity;
         if (entity != null) UpdateFrom(entity);

         var backplane = state as IBackplaneModel;
         if (backplane != null) UpdateFrom(backplane);
      }

      public void UpdateFrom(IModule legacyModule)
      {
         using (GetUpdateScope())
         {
            // The slot's persistence id comes from the legacy module's SlotId, not from the
            // module's own Id.
            PersistenceId = legacyModule.SlotId;

            // The slot number is left unchanged when ParentId is -999999. Otherwise it is shifted
            // up by one: a GetSlotNumber() of 0 becomes slot 1.
            if (legacyModule.ParentId != -999999)
            {
               SlotNumber = legacyModule.GetSlotNumber() + 1;
            }
         }
      }

      private void UpdateFrom(IBackplaneModel backplane)
      {
         using (GetUpdateScope())
         {
            if (backplane == null)
            {
               return;
            }

            // Deleting a backplane cascades into deleting this slot.
            if (backplane.EntityState == EntityState.Deleted)
            {
               Delete();
            }
            else
            {
               BackPlane = backplane;
            }
         }
      }

      public override string ToString()
      {
         return string.Format("Slot {1} ({0})", base.ToString(), SlotNumber);
      }

      private void UpdateFrom(SlotEntity entity)
      {
         using (GetUpdateScope())
         {
            if (entity.EntityState == EntityState.Deleted)
            {
               Delete();
               return;
            }

            PersistenceId = entity.PersistenceId;
            SlotNumber = entity.SlotNumber;
            if (entity.BackPlane != null)
            {
               // The backplane lookup may return null, and the backplane UpdateFrom returns early
               // in that case. That step may delete this slot.
               var model = _repositories.Backplanes.GetByReference(entity.BackPlane);
               UpdateFrom(model);
            }

            // The deletion check stops a slot deleted because of its backplane from being marked
            // Clean again.
            if (EntityState != EntityState.Deleted)
            {
               EntityState = EntityState.Clean;
            }
         }
      }
   }
}
