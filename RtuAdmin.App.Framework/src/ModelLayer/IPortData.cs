/*
 * An editable description of one port, used by IPortCollection and IPortModel.UpdateFrom; it
 * inherits PortType, PortNumber and CardSlotNumber from IPortNumberingModel.
 */
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IPortData : IPortNumberingModel
    {
        PortCategory Category { get; set; }

        int ComponentId { get; set; }

        RTUModuleType ComponentType { get; set; }

        string Description { get; set; }

        string ModuleName { get; set; }

        string Name { get; set; }

        bool Onboard { get; set; }

        PortConfig PortConfig { get; set; }

        int ProcessorId { get; set; }
        RedundancyLevel RedundLevel { get; set; }

        int Retries { get; set; }

        int SlotNumber { get; set; }

        int Timeout { get; set; }

        string IpAddress { get; set; }

        string NetMask { get; set; }

        /// <summary>
        /// The only member without a setter; callers cannot assign it directly.
        /// </summary>
        bool IsEthernet { get; }

        IPortModel Model { get; set; }

        int PortId { get; set; }

        string LocationOnModule { get; set; }
    }
}
