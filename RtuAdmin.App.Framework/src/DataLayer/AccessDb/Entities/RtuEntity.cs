/*
 * Persists one RTU as a database entity, mapping its address, type, name, group, system ID and
 * description to and from a table row keyed by RtuID. UpdateFrom and SaveTo convert between row
 * and properties, while GetImage and RestoreFrom round-trip the same fields through a serializable
 * snapshot. A GUID identity is kept as the named parameter "id", created through the RTU parameter
 * repository, and parameter changes reported through OnParameterSet go to the same parameter
 * store.
 */
using System;
using System.Data;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
	public class RtuEntity : DatabaseEntityBase<RtuEntity, RtuEntity.SerializableImage>, IRtuEntity,
		IChangeListener<object>
	{
		private readonly IEntityRepositories _repositories;
		Guid _id = Guid.Empty;

		public RtuEntity(ISubscriptionService subscriptionService, IEntityRepositories repositories, EntityToken token, ILogger logger) 
			: base(subscriptionService, token, logger)
		{
			_repositories = repositories;
			// Default group for a new RTU; UpdateFrom overwrites it when the entity is loaded from
			// a row.
			GroupId = 1;
		}

		public Guid Id
		{
			get
			{
				if (!_id.Equals(Guid.Empty))
				{
					return _id;
				}
				// Loaded from the "id" parameter text on first read; an empty GUID there is
				// rejected with an exception instead of being returned.
				_id = Guid.Parse(GetParam<Guid>("id").Value);
				Guid zero = Guid.Empty;
				if (zero.Equals(_id))
				{
					throw new RtuAdminException();
				}
				return _id;
			}
            set 
			{
				// Assigning the current value does nothing; once a non-empty ID is set, any
				// different value throws, so the identity can be set only once.
				if (_id.Equals(value))
				{
					return;
				}
				if (!_id.Equals(Guid.Empty))
				{
					throw new RtuAdminException();
				}
				_id = value;
				SetParam("id", value);
			}
		}

		protected override string PrimaryKeyColumnName
		{
			get { return "RtuID"; }
		}

		#region IRtuEntity Members

		public int GroupId { get; set; }
		public int RtuAddress { get; set; }
		public RtuTypes RtuType { get; set; }
		public string Name { get; set; }
		public int SysId { get; set; }
		public string Description { get; set; }

		#endregion

		public override string ToString()
		{
			return String.Format("{0}: RTU {1} '{2}' {3}", base.ToString(), RtuAddress, Name, RtuType);
		}

		protected override EntityParameter<RtuEntity> GetNewParameter(string name, object value)
		{
			var parameter = _repositories.RtuParams.InsertNew(null);
			parameter.Parent = this;
			parameter.Name = name;
			// The value is stored as text, so a null value throws here.
			parameter.Value = value.ToString();
			return parameter;
		}

		public override SerializableImage GetImage()
		{
			return new SerializableImage(this);
		}

		public override void Delete()
		{
			_repositories.Rtus.Delete(this);
		}

		public override void RestoreFrom(SerializableImage image, System.Runtime.Serialization.StreamingContext context)
		{
			GroupId = image.GroupId;
			RtuAddress = image.RtuAddress;
			RtuType = image.RtuType;
			Name = image.Name;
			SysId = image.SysId;
			Description = image.Description;
		}

		protected override void UpdateFrom(DataRow row)
		{
			// SaveTo does not write RtuID back; the key is only read from the row.
			PersistenceId = (int)row["RtuID"];
			GroupId = (int)row["GroupID"];
			RtuAddress = (int)row["RTUAddress"];
			RtuType = (RtuTypes)row["RTUType"];
			Name = (string)row["Name"];
			SysId = (int)row["SysID"];
			Description = Get<string>(row, "Description");
		}

		protected override void SaveTo(DataRow row)
		{
			row["GroupID"] = GroupId;
			row["RTUAddress"] = RtuAddress;
			// RtuType is stored as its integer value, matching the cast used when reading.
			row["RTUType"] = (int)RtuType;
			row["Name"] = Name;
			row["SysID"] = SysId;
			row["Description"] = Description;
		}

		public void OnParameterSet(string paramName, object value)
		{
			SetParam(paramName, value);
		}

		[Serializable]
		public class SerializableImage : SerializableImageBase
		{
			public SerializableImage(RtuEntity entity) 
				: base(entity)
			{
				GroupId = entity.GroupId;
				RtuAddress = entity.RtuAddress;
				RtuType = entity.RtuType;
				Name = entity.Name;
				SysId = entity.SysId;
				Description = entity.Description;
			}

			public int GroupId { get; set; }
			public int RtuAddress { get; set; }
			public RtuTypes RtuType { get; set; }
			public string Name { get; set; }
			public int SysId { get; set; }
			public string Description { get; set; }
		}
	}
}
