/*
 * Holds port data as plain auto-properties that satisfy both IPortData and IPortNumberingModel, so
 * one object can be passed wherever either interface is expected. No property has logic or
 * validation, and every value is whatever the creator assigns.
 */
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class FakePortDataForTesting : RtuAdmin.App.Framework.ModelLayer.IPortData, RtuAdmin.App.Framework.ModelLayer.Models.IPortNumberingModel
    {
        public RTUPortType PortType { get; set; }
        public int PortNumber { get; set; }
        public int CardSlotNumber { get; set; }
        public PortCategory Category { get; set; }
        public int ComponentId { get; set; }
        public RTUModuleType ComponentType { get; set; }
        public string Description { get; set; }
        public string ModuleName { get; set; }
        public string Name { get; set; }
        public bool Onboard { get; set; }
        public PortConfig PortConfig { get; set; }
        public int ProcessorId { get; set; }
        public RedundancyLevel RedundLevel { get; set; }
        public int Retries { get; set; }
        public int SlotNumber { get; set; }
        public int Timeout { get; set; }
        public string IpAddress { get; set; }
        public string NetMask { get; set; }
        /// <summary>
        /// The setter is private and nothing in this class assigns it, so it always reads false.
        /// </summary>
        public bool IsEthernet { get; private set; }
        public IPortModel Model { get; set; }
        public int PortId { get; set; }
        public string LocationOnModule { get; set; }
    }
}
