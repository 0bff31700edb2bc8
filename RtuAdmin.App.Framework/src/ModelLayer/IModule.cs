/*
 * Extends IDevice with a module's place in an RTU (RTU id, slot, card and component number), its
 * component model and token, processor-role queries and config-text output.
 */
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IModule : IDevice
    {
        int ComponentNumber { get; }

        string Description { get; set; }

        int RtuId { get; set; }

        int SlotCard { get; }

        int SlotId { get; }

        RtuTypes RtuType { get; }

        RTUModuleType Type { get; set; }

        IComponentModel Model { get; }

        EntityToken Token { get; set; }

        IRtu Rtu { get; }

        bool IsCard();

        void ChangeProcessorId(int oldId, int newId);

        void Delete();

        bool IsPrimaryProcessor();

        bool IsProcessor();

        bool IsProcessor(RedundancyLevel redund);

        bool IsSecondaryProcessor();

        RedundancyLevel ProcessorRedundancy();

        void SetDefaultDeviceSettings();

        int GetSlotNumber();
        /// <summary>
        /// Returns void and writes into the caller's StringBuilder, so text for several modules can
        /// build up in one buffer for the given processor id.
        /// </summary>
        void MakeModuleConfigText(System.Text.StringBuilder confStr, int processorId);
    }
}
