/*
 * Maps one backplane between its database row, its in-memory properties and a serializable image.
 * Loading reads the row's key, type, name and number, and resolves the RTU from its id through the
 * RTU repository. Saving writes those values back with the RTU's persistence id. The image keeps
 * the RTU as a token, and restoring turns it back into the entity through the repository.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
	public class BackplaneEntity : DatabaseEntityBase<BackplaneEntity, BackplaneEntity.SerializableImage>
	{
		private readonly IEntityRepositories _repositories;

		public BackplaneEntity(ISubscriptionService subscriptionService, IEntityRepositories repositories, EntityToken token, ILogger logger) : base(subscriptionService, token, logger)
		{
			_repositories = repositories;
			// Rtu starts as a placeholder RTU object rather than null, so SaveTo and the image can
			// read it before any row or image is loaded.
			Rtu = new NullRtuEntity();
		}

		public IRtuEntity Rtu { get; set; }
		public int BackplaneType { get; set; }
		public string Name { get; set; }
		public int BackplaneNumber { get; set; }

		protected override string PrimaryKeyColumnName
		{
			get { return "BPID"; }
		}

		public override string ToString()
		{
			return string.Format("{0}: Backplane {1}", base.ToString(), BackplaneNumber);
		}

		protected override EntityParameter<BackplaneEntity> GetNewParameter(string name, object value)
		{
			throw new NotImplementedException();
		}

		public override SerializableImage GetImage()
		{
			return new SerializableImage(this);
		}

		public override void Delete()
		{
			_repositories.Backplanes.Delete(this);
		}

		[Serializable]
		public class SerializableImage : SerializableImageBase
		{
			public SerializableImage(BackplaneEntity entity) : base(entity)
			{
				RtuToken = GetToken(entity.Rtu);
				BackplaneType = entity.BackplaneType;
				Name = entity.Name;
				BackplaneNumber = entity.BackplaneNumber;
			}

			public EntityToken RtuToken { get; set; }
			public int BackplaneType { get; set; }
			public string Name { get; set; }
			public int BackplaneNumber { get; set; }
		}

		public override void RestoreFrom(SerializableImage image, StreamingContext context)
		{
			// Only the RTU is resolved through the repository; the other fields are copied as
			// stored.
			Rtu = _repositories.Rtus.GetByToken(image.RtuToken);
			BackplaneType = image.BackplaneType;
			Name = image.Name;
			BackplaneNumber = image.BackplaneNumber;
		}

		protected override void UpdateFrom(DataRow row)
		{
			// Key columns are cast directly, so they must hold int values; the other columns go
			// through the base Get helper.
			PersistenceId = (int) row["BPID"];
			Rtu = _repositories.Rtus.GetByPersistenceId((int) row["RTUID"]);
			BackplaneType = Get<int>(row, "BPType");
			Name = Get<string>(row, "Name");
			BackplaneNumber = Get<int>(row, "BPNumber");
		}

		protected override void SaveTo(DataRow row)
		{
			row["RtuId"] = Rtu.PersistenceId;
			row["BPType"] = BackplaneType;
			row["Name"] = Name;
			row["BPNumber"] = BackplaneNumber;
		}
	}
}
