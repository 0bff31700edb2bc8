/*
 * Links an Ethernet port and a serial port into a single pass-through entity and persists that
 * link as one data row. The two ports are held as PortEntity objects. UpdateFrom resolves them
 * through the port repository by persistence id, RestoreFrom resolves them by token, and SaveTo
 * and the image reduce them back to ids and tokens. The buffer time travels as whole milliseconds
 * in the row and as a TimeSpan in the image. This entity takes no named parameters, and deletion
 * goes through the pass-through repository.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
   public class PortPassThruEntity : DatabaseEntityBase<PortPassThruEntity, PortPassThruEntity.SerializableImage>
   {
      private readonly TimeSpan _defaultBufferTime = TimeSpan.FromMilliseconds(50);
      private readonly ILogger _logger;
      private readonly IEntityRepositories _repositories;

      public PortPassThruEntity(ISubscriptionService subscriptionService, IEntityRepositories repositories, EntityToken token, ILogger logger)
         : base(subscriptionService, token, logger)
      {
         _repositories = repositories;
         _logger = logger;

         // These are defaults for a newly created link only: 50 ms buffer time and port number
         // 4000. UpdateFrom or RestoreFrom overwrite both.
         BufferTime = _defaultBufferTime;
         PortNumber = 4000;
      }

      protected override bool OwnsDataRow
      {
         get { return true; }
      }

      public PortEntity EthernetPort { get; set; }
      public PortEntity SerialPort { get; set; }
      public TimeSpan BufferTime { get; set; }
      public int PortNumber { get; set; }
      public EthernetDataLayerType EthernetPortType { get; set; }

      protected override string PrimaryKeyColumnName
      {
         get { return "PortPassThruID"; }
      }

      public override SerializableImage GetImage()
      {
         return new SerializableImage(this);
      }

      public override string ToString()
      {
         return string.Format("{0}: Port pass thru", base.ToString());
      }

      protected override EntityParameter<PortPassThruEntity> GetNewParameter(string name, object value)
      {
         // The entity has no parameter rows, so any attempt to add a named parameter throws.
         throw new NotSupportedException();
      }

      public override void Delete()
      {
         _repositories.PortPassThrus.Delete(this);
      }

      public override void RestoreFrom(SerializableImage image, StreamingContext context)
      {
         // Both ports must already be known to the port repository under the tokens saved in the
         // image.
         EthernetPort = _repositories.Ports.GetByToken(image.EthernetPortToken);
         SerialPort = _repositories.Ports.GetByToken(image.SerialPortToken);
         BufferTime = image.BufferTime;
         PortNumber = image.PortNumber;
         EthernetPortType = image.EthernetPortType;
      }

      protected override void UpdateFrom(DataRow row)
      {
         EthernetPort = _repositories.Ports.GetByPersistenceId((int) row["EthernetPortID"]);
         SerialPort = _repositories.Ports.GetByPersistenceId((int) row["SerialPortID"]);
         // The column holds integer milliseconds, so a stored 50 becomes a 50 ms TimeSpan.
         BufferTime = TimeSpan.FromMilliseconds((int) row["BufferTimeMilliseconds"]);
         PortNumber = (int) row["PortNumber"];
         EthernetPortType = (EthernetDataLayerType) row["EthernetPortType"];
      }

      protected override void SaveTo(DataRow row)
      {
         // Both ends must be assigned before saving, because their PersistenceIds become the two
         // foreign-key columns. An incomplete link raises RtuAdminException and no columns are
         // written.
         if (EthernetPort == null || SerialPort == null)
         {
            throw new RtuAdminException();
         }
         row["EthernetPortID"] = EthernetPort.PersistenceId;
         row["SerialPortID"] = SerialPort.PersistenceId;
         // Fractional milliseconds are dropped by the cast, so 50.7 ms is saved as 50.
         row["BufferTimeMilliseconds"] = (int) BufferTime.TotalMilliseconds;
         row["PortNumber"] = PortNumber;
         row["EthernetPortType"] = (int) EthernetPortType;
      }

      [Serializable]
      public class SerializableImage : SerializableImageBase
      {
         public SerializableImage(PortPassThruEntity entity)
            : base(entity)
         {
            // Both ports must be set before an image is taken, because their tokens are read
            // directly here.
            EthernetPortToken = entity.EthernetPort.Token;
            SerialPortToken = entity.SerialPort.Token;
            BufferTime = entity.BufferTime;
            PortNumber = entity.PortNumber;
            EthernetPortType = entity.EthernetPortType;
         }

         public EntityToken EthernetPortToken { get; set; }
         public EntityToken SerialPortToken { get; set; }
         public TimeSpan BufferTime { get; set; }
         public int PortNumber { get; set; }
         public EthernetDataLayerType EthernetPortType { get; set; }
      }
   }
}
