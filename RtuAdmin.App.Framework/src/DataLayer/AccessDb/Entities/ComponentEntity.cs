/*
 * Maps one component between a table row and an in-memory entity, and captures it as a
 * serializable image that can be restored later. UpdateFrom reads the row and resolves the owning
 * slot through the shared repositories by its stored SlotID. SaveTo writes that slot's
 * PersistenceId back, so a slot must be set before saving. The image holds the slot as a token,
 * and RestoreFrom looks it up again through the same repositories. Deletion is handed to the
 * component repository.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
	/// <summary>
	/// A component fitted in a slot. ComponentNumber is 1-based in memory and 0-based in the table.
	/// </summary>
	public class ComponentEntity : DatabaseEntityBase<ComponentEntity, ComponentEntity.SerializableImage>
	{
		/// <summary>
		/// Shared lookup used to resolve the slot on load and restore, and to carry out deletion.
		/// </summary>
		private readonly IEntityRepositories _repositories;

		public ComponentEntity(ISubscriptionService subscriptionService, IEntityRepositories repositories, EntityToken token, ILogger logger) : base(subscriptionService, token, logger)
		{
			_repositories = repositories;
		}

		/// <summary>
		/// SaveTo dereferences this, so it must not be null when the entity is saved.
		/// </summary>
		public SlotEntity Slot { get; set; }
		public RTUModuleType ComponentType { get; set; }
		public string Name { get; set; }
		public int ComponentNumber { get; set; }
		public string Description { get; set; }
		public int RefInstanceAI { get; set; }
		public int RefInstanceAO { get; set; }
		public int RefInstanceDI { get; set; }
		public int RefInstanceDO { get; set; }

		/// <summary>
		/// SaveTo writes no ComponentID column; the key column is named here instead.
		/// </summary>
		protected override string PrimaryKeyColumnName
		{
			get { return "ComponentID"; }
		}

		public override SerializableImage GetImage()
		{
			return new SerializableImage(this);
		}

		/// <summary>
		/// Removal goes through the component repository instead of touching the row directly.
		/// </summary>
		public override void Delete()
		{
			_repositories.Components.Delete(this);
		}

		[Serializable]
		public class SerializableImage : SerializableImageBase
		{
			public SerializableImage(ComponentEntity entity) : base(entity)
			{
				// As with backplanes, the slot is kept as a token and resolved through the
				// repository on restore.
				SlotToken = GetToken(entity.Slot);
				ComponentType = entity.ComponentType;
				Name = entity.Name;
				ComponentNumber = entity.ComponentNumber;
				Description = entity.Description;
				RefInstanceAI = entity.RefInstanceAI;
				RefInstanceAO = entity.RefInstanceAO;
				RefInstanceDI = entity.RefInstanceDI;
				RefInstanceDO = entity.RefInstanceDO;
			}

			public EntityToken SlotToken { get; set; }
			public RTUModuleType ComponentType { get; set; }
			public string Name { get; set; }
			public int ComponentNumber { get; set; }
			public string Description { get; set; }
			public int RefInstanceAI { get; set; }
			public int RefInstanceAO { get; set; }
			public int RefInstanceDI { get; set; }
			public int RefInstanceDO { get; set; }
		}

		/// <summary>
		/// The slot is found from its token, while every other field is copied straight from the
		/// image.
		/// </summary>
		public override void RestoreFrom(SerializableImage image, StreamingContext context)
		{
			Slot = _repositories.Slots.GetByToken(image.SlotToken);
			ComponentType = image.ComponentType;
			ComponentNumber = image.ComponentNumber;
			Name = image.Name;
			Description = image.Description;
			RefInstanceAI = image.RefInstanceAI;
			RefInstanceAO = image.RefInstanceAO;
			RefInstanceDI = image.RefInstanceDI;
			RefInstanceDO = image.RefInstanceDO;
		}

		public override string ToString()
		{
			// Placeholder components are labelled as such instead of showing a name that is not
			// loaded yet.
			if (EntityState == EntityState.Placeholder)
			{
				return string.Format("Component ({0}) - PLACEHOLDER", base.ToString());
			}
			return string.Format("Component '{1}' ({0})", base.ToString(), Name);
		}

		protected override EntityParameter<ComponentEntity> GetNewParameter(string name, object value)
		{
			throw new NotImplementedException();
		}

		protected override void UpdateFrom(DataRow row)
		{
			// The direct casts need integer values in these columns; any other type throws
			// InvalidCastException when unboxed.
			PersistenceId = (int) row["ComponentID"];
			// The row stores only the slot's id, so the matching slot entity comes from the
			// repositories.
			Slot = _repositories.Slots.GetByPersistenceId((int) row["SlotID"]);
			ComponentType = Get<RTUModuleType>(row, "ComponentType");
			Name = Get<string>(row, "Name");
			// The stored number is 0-based, and adding one makes a stored 0 show as component 1.
			ComponentNumber = Get<int>(row, "ComponentNumber") + 1;
			Description = Get<string>(row, "Description");
			RefInstanceAI = Get<int>(row, "RefInstanceAI");
			RefInstanceAO = Get<int>(row, "RefInstanceAO");
			RefInstanceDI = Get<int>(row, "RefInstanceDI");
			RefInstanceDO = Get<int>(row, "RefInstanceDO");
		}

		protected override void SaveTo(DataRow row)
		{
			// The slot is saved by its persistence id, the same value UpdateFrom uses to look it
			// up again.
			row["SlotId"] = Slot.PersistenceId;
			row["ComponentType"] = ComponentType;
			row["Name"] = Name;
			// Writes back the 0-based form, undoing the +1 made on load; for example component 3
			// is stored as 2.
			row["ComponentNumber"] = ComponentNumber - 1;
			row["Description"] = Description;
			row["RefInstanceAI"] = RefInstanceAI;
			row["RefInstanceAO"] = RefInstanceAO;
			row["RefInstanceDI"] = RefInstanceDI;
			row["RefInstanceDO"] = RefInstanceDO;
		}
	}
}
