/*
 * Maps one port record between an Access data row, a serializable snapshot and the live entity
 * object. UpdateFrom fills the properties from a row and SaveTo writes them back, while GetImage
 * and RestoreFrom carry the same values through a SerializableImage. The owning component is held
 * as an object: it is resolved through the shared repositories by persistence id when reading a
 * row and by token when restoring an image. Per-port parameters are created as child rows through
 * the port-parameter repository, and deletion is routed through the port repository.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
   public class PortEntity : DatabaseEntityBase<PortEntity, PortEntity.SerializableImage>
   {
      private readonly IEntityRepositories _repositories;

      public PortEntity(ISubscriptionService subscriptionService,
                        IEntityRepositories repositories,
                        EntityToken token,
                        ILogger logger) : base(subscriptionService, token, logger)
      {
         _repositories = repositories;
         // A new, unloaded port starts with slot -1, whereas UpdateFrom turns a null
         // CardSlotNumber column into 0, so the two cases can be told apart.
         CardSlotNumber = -1;
      }

      public ComponentEntity Component { get; set; }
      public int PortNumber { get; set; }
      public int CardSlotNumber { get; set; }
      public RTUPortType PortType { get; set; }
      public TimeSpan Timeout { get; set; }
      public int Retries { get; set; }
      public int ProcessorId { get; set; }

      protected override string PrimaryKeyColumnName
      {
         get { return "PortID"; }
      }

      public override SerializableImage GetImage()
      {
         return new SerializableImage(this);
      }

      /// <summary>
      /// Creates the parameter as a new row through the port-parameter repository and links it to
      /// this port, so it is stored with the port's other parameters. The value is always kept as
      /// text from value.ToString(); for example, 9600 is stored as "9600".
      /// </summary>
      protected override EntityParameter<PortEntity> GetNewParameter(string name, object value)
      {
         var param = _repositories.PortParams.InsertNew();
         param.Parent = this;
         param.Name = name;
         param.Value = value.ToString();
         return param;
      }

      public override void RestoreFrom(SerializableImage image, StreamingContext context)
      {
         // The component is looked up by token rather than copied, so the restored port points at
         // the component object already held by the repository.
         Component = _repositories.Components.GetByToken(image.ComponentToken);
         PortType = image.PortType;
         PortNumber = image.PortNumber;
         CardSlotNumber = image.CardSlotNumber;
         Timeout = image.Timeout;
         Retries = image.Retries;
         ProcessorId = image.ProcessorId;
      }

      public override string ToString()
      {
         // A placeholder shows only the base description. Otherwise a port with no component
         // reports its module type as (RTUModuleType)0.
         if (EntityState == EntityState.Placeholder)
         {
            return string.Format("Port ({0}) - PLACEHOLDER", base.ToString());
         }
         return string.Format("Port {1} ({0}): {2} on {3}",
            base.ToString(),
            PortNumber,
            PortType,
            (RTUModuleType) (Component != null ? Component.ComponentType : 0));
      }

      public override void Delete()
      {
         _repositories.Ports.Delete(this);
      }

      protected override void SaveTo(DataRow row)
      {
         // Component must be set before saving, because its PersistenceId becomes the ComponentID
         // foreign key.
         row["ComponentID"] = Component.PersistenceId;
         row["PortType"] = (int)PortType;
         row["PortNumber"] = PortNumber;
         row["CardSlotNumber"] = CardSlotNumber;
         // Timeout is stored as whole milliseconds, and the cast drops any fraction: 2.5 s is
         // saved as 2500 and 1.9 ms as 1.
         row["Timeout"] = (int)Timeout.TotalMilliseconds;
         row["Retries"] = Retries;
         row["ProcessorId"] = ProcessorId;
      }

      protected override void UpdateFrom(DataRow row)
      {
         // ComponentID must already match a component known to the component repository, because
         // the reference is resolved there by persistence id.
         Component = _repositories.Components.GetByPersistenceId((int)row["ComponentID"]);
         PortType = (RTUPortType)row["PortType"];
         PortNumber = (int)row["PortNumber"];
         var cardSlotNumberField = row["CardSlotNumber"];
         // CardSlotNumber is the only column here that is checked for DBNull; a null slot reads
         // back as 0.
         CardSlotNumber = Convert.ToInt32(cardSlotNumberField is DBNull ? (object)0 : cardSlotNumberField);
         Timeout = TimeSpan.FromMilliseconds(Get<int>(row, "Timeout"));
         Retries = Get<int>(row, "Retries");
         ProcessorId = (int)row["ProcessorId"];
      }

      [Serializable]
      public class SerializableImage : SerializableImageBase
      {
         public SerializableImage(PortEntity entity)
            : base(entity)
         {
            // The component is stored as a token, which is resolved again by RestoreFrom.
            ComponentToken = GetToken(entity.Component);
            PortType = entity.PortType;
            PortNumber = entity.PortNumber;
            CardSlotNumber = entity.CardSlotNumber;
            Timeout = entity.Timeout;
            Retries = entity.Retries;
            ProcessorId = entity.ProcessorId;
         }

         public EntityToken ComponentToken { get; set; }
         public RTUPortType PortType { get; set; }
         public int PortNumber { get; set; }
         public int CardSlotNumber { get; set; }
         public TimeSpan Timeout { get; set; }
         public int Retries { get; set; }
         public int ProcessorId { get; set; }
      }
   }
}
