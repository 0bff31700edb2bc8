/*
 * An RTU is a device that adds a model, a description, a processor id, a redundancy level, a type
 * and a token, along with its own dirty flag and load state.
 */
using System.Data;
using NWorkflow = IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework
{
    public interface IRtu : IDevice
    {
        IRtuModel Model { get; }
        string Description { get; set; }
        bool IsMirrored { get; set; }
        int ProcessorId { get; }
        RedundancyLevel RedundLevel { get; }
        RtuTypes RtuType { get; set; }
        EntityToken Token { get; }
        bool IsDirty { get; }
        LoadState LoadState { get; }

        /// <summary>
        /// The debug IP address is fetched per processor, by processorId.
        /// </summary>
        string GetDebugIpAddress(int processorId);
        DataTable GetModuleDataTable();
        /// <summary>
        /// Build takes a flag for whether IsaGraf is installed and returns a BuildResult.
        /// </summary>
        BuildResult Build(bool isaGrafInstalled);
    }
}
