/*
 * Gathers the legacy interop collections for protocols, slots, backplanes, ports, modules and
 * RTUs. It also holds three restore-point calls and two notifications, one for protocol removal
 * and one for a port's protocol selection.
 */
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Framework.LegacyInterop
{
    public interface ILegacyEntitiesInterop
    {
        /// <summary>
        /// The only collection property with a setter.
        /// </summary>
        LegacyProtocolsInterop Protocols { get; set; }

        LegacySlotsInterop Slots { get; }

        LegacyBackplanesInterop BackPlanes { get; }

        LegacyPortsInterop Ports { get; }

        LegacyModulesInterop Modules { get; }

        LegacyRtusInterop Rtus { get; }
        void SetRestorePoint();
        void DiscardRestorePoint();
        void PopRestorePoint();

        void OnProtocolRemoved(IRtu legacyRtu, RtuProtocolType protocolType);

        void OnProtocolSelectionChanged(IPortData legacyPortData);
    }
}
