/*
 * Extends IDeviceCollection with port operations keyed by module, RTU and processor ids. These
 * cover renumbering processors, copying ports between modules, adding onboard ports and devices,
 * bulk updates from IPortData lists, and default or subnet-aware port configuration.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IPortCollection : IDeviceCollection
    {
        int ChangePortParamProcessorId(int oldId, int newId);

        /// <summary>
        /// The source and the destination are each given as a module id and a processor id, and the
        /// destination module object is passed as well.
        /// </summary>
        void DuplicatePorts(int srcModuleId, int srcProcessorId, int destModuleId, int destProcessorId,
            bool exceptMainPort, IRtuModel model, IModule destinationModule);

        IPortData GetDefaultPortData(IRtu rtu, int processorId);

        PortConfig GetPortConfig(IPortData portData);

        IPort GetPort(int id, IPortModel portModel, IRtuModel rtuModel);

        void AddOnboardPorts(IModule module);

        void UpdateModulePorts(int componentId, List<IPortData> ports, int processorId);

        bool UniqueSubnet(IPortData p, List<IPortData> ports, PortCategory[] categories);

        PortConfig GetDefaultPortConfig(IPortData portData, List<IPortData> ports);

        void UpdateRTUPorts(int RTUID, List<IPortData> ports, int processorId);

        /// <summary>
        /// model is optional and defaults to null.
        /// </summary>
        IDevice AddDevice(RTUPortType portType, int portNumber, int cardSlotNumber, int timeout, int Retries,
            int portComponentId, int processorId, IModule module, IPortModel model = null);

        void SetPortSettings(int portData, PortConfig portConfig, List<IPortData> ports, PortCategory category,
            IPortModel portModel);
    }
}
