/*
 * Extends IDevice with a port's type, category, processor, retries, timeout and placement. It
 * links the port to its RTU, port and module models and has methods that return its configuration
 * text as strings.
 */
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IPort : IDevice
    {
        PortCategory Category { get; }

        RTUPortType PortType { get; set; }

        int ProcessorId { get; set; }

        RedundancyLevel RedundLevel { get; }

        int Retries { get; set; }

        int Timeout { get; set; }

        IRtuModel RTU { get; }

        IPortModel Model { get; }

        /// <summary>
        /// Token is read-only here, whereas IModule.Token has a setter.
        /// </summary>
        EntityToken Token { get; }

        IComponentModel Module { get; }

        int CardSlotNumber { get; set; }

        string LocationOnModule { get; set; }

        void AddProtocol(RtuProtocolType protocol, int processorId);

        IModule GetModule();

        int GetSlotNumber();

        string GetConfigLine(string param, string configTxt, int processorId);

        string GetPositionText(bool setProcessorToZero);

        string MakeConfigText();

        string MakeConfigText(PortCategory category);

        string MakeEthernetConfigText();

        string MakeSerialConfigText();
    }
}
