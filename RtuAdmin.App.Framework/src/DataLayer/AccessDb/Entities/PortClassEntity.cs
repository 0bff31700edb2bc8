/*
 * Represents a port class as a read-only lookup record. Name, description, on-board flag and
 * category are loaded from a database row keyed by the PortType column. The same four values are
 * copied to and from a serializable image. Saving a row is refused with an RtuAdminException.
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
	public class PortClassEntity : DatabaseEntityBase<PortClassEntity, PortClassEntity.SerializableImage>
	{
		public PortClassEntity(ISubscriptionService subscriptionService, IEntityRepositories repositories, EntityToken token, ILogger logger) : base(subscriptionService, token, logger)
		{
		}

		public PortCategory Category { get; set; }
		public bool OnBoard { get; set; }
		public string Description { get; set; }
		public string Name { get; set; }
		protected override string PrimaryKeyColumnName
		{
			get { return "PortType"; }
		}

		public override SerializableImage GetImage()
		{
			return new SerializableImage(this);
		}

		[Serializable]
		public class SerializableImage : SerializableImageBase
		{
			public SerializableImage(PortClassEntity entity) : base(entity)
			{
				Category = entity.Category;
				OnBoard = entity.OnBoard;
				Description = entity.Description;
				Name = entity.Name;
			}

			public PortCategory Category { get; set; }
			public bool OnBoard { get; set; }
			public string Description { get; set; }
			public string Name { get; set; }
		}

		public override string ToString()
		{
			return string.Format("{0}: Port class '{1}'", base.ToString(), Name);
		}

		protected override EntityParameter<PortClassEntity> GetNewParameter(string name, object value)
		{
			throw new NotImplementedException();
		}

		public override void Delete()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Restoring copies the four fields back; no repository lookup is needed because the image
		/// holds no references to other entities.
		/// </summary>
		public override void RestoreFrom(SerializableImage image, StreamingContext context)
		{
			Category = image.Category;
			OnBoard = image.OnBoard;
			Description = image.Description;
			Name = image.Name;
		}

		protected override void UpdateFrom(DataRow row)
		{
			// Each column is cast directly, so a DBNull or a value of another type makes the cast
			// throw.
			Name = (string) row["Name"];
			Description = (string) row["Description"];
			OnBoard = (bool) row["OnBoard"];
			Category = (PortCategory) row["Category"];
		}

		protected override void SaveTo(DataRow row)
		{
			// The table is treated as read-only, so any attempt to write a port class row fails
			// here.
			throw new RtuAdminException("Read only table");
		}
	}
}
