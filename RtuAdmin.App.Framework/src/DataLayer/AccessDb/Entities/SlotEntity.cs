/*
 * Persists one backplane slot as a database entity holding its backplane and slot number, in a row
 * keyed by SlotID. The backplane is resolved from the BPID column by persistence ID when loading,
 * and from a stored token when restoring from a serializable image.
 */
using System.Data;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
	public class SlotEntity : DatabaseEntityBase<SlotEntity, SlotEntity.SerializableImage>
	{
		private readonly IEntityRepositories _repositories;

		public SlotEntity(ISubscriptionService subscriptionService, IEntityRepositories repositories, EntityToken token, ILogger logger) 
			: base(subscriptionService, token, logger)
		{
			_repositories = repositories;
		}

		public BackplaneEntity BackPlane { get; set; }
		public int SlotNumber { get; set; }

		protected override string PrimaryKeyColumnName
		{
			get { return "SlotID"; }
		}

		public override SerializableImage GetImage()
		{
			return new SerializableImage(this);
		}

		public override void Delete()
		{
			_repositories.Slots.Delete(this);
		}

		public override void RestoreFrom(SerializableImage image, System.Runtime.Serialization.StreamingContext context)
		{
			BackPlane = _repositories.Backplanes.GetByToken(image.BackPlaneToken);
			SlotNumber = image.SlotNumber;
		}

		protected override void UpdateFrom(DataRow row)
		{
			PersistenceId = (int)row["SlotID"];
			BackPlane = _repositories.Backplanes.GetByPersistenceId((int)row["BPID"]);
			// The column is zero-based while SlotNumber is one-based: a stored 0 loads as slot 1,
			// and SaveTo subtracts 1 again.
			SlotNumber = Get<int>(row, "SlotNumber") + 1;
		}

		protected override void SaveTo(DataRow row)
		{
			// BackPlane must be assigned before saving; a null backplane throws here.
			row["BPID"] = BackPlane.PersistenceId;
			row["SlotNumber"] = SlotNumber - 1;
		}

		public override string ToString()
		{
			if (EntityState == EntityState.PlaceHolder)
			{
				return string.Format("Slot ({0}) - PLACEHOLDER", base.ToString());
			}
			return string.Format("Slot '{1}' ({0}): ({2})", base.ToString(), SlotNumber, BackPlane);
		}

		protected override EntityParameter<SlotEntity> GetNewParameter(string name, object value)
		{
			// Slots carry no named parameters, so any attempt to create one fails.
			throw new System.NotSupportedException();
		}

		[System.Serializable]
		public class SerializableImage : SerializableImageBase
		{
			public SerializableImage(SlotEntity entity) 
				: base(entity)
			{
				// The backplane is kept by token rather than by reference so RestoreFrom can look
				// it up again through the backplane repository.
				BackPlaneToken = GetToken(entity.BackPlane);
				SlotNumber = entity.SlotNumber;
			}

			public EntityToken BackPlaneToken { get; set; }
			public int SlotNumber { get; set; }
		}
	}
}
