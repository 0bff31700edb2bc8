/*
 * Pairs an RTU's Ethernet port with a serial port, adding a data-layer type, port number, buffer
 * time and a read-only Error string; data annotations constrain the fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RtuAdmin.App.Framework.Annotations;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IPortPassThruModel : IModel
    {
        /// <summary>
        /// Rtu is the only reference without Required.
        /// </summary>
        IRtuModel Rtu { get; set; }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        [Required]
        IPortModel EthernetPort { get; set; }

        [Required]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        IPortModel SerialPort { get; set; }

        [Required]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        EthernetDataLayerType EthernetPortType { get; set; }

        /// <summary>
        /// The range is inclusive, so 1 and 65534 pass while 0 and 65535 fail.
        /// </summary>
        [Range(1, 65534)]
        [Required]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        int PortNumber { get; set; }

        [Range(typeof(TimeSpan), "00:00:00", "01:00:00", ErrorMessage = "Must be 0 to 60000 ms.")]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        TimeSpan BufferTime { get; set; }

        string Error { get; }
    }
}
