using RtuAdmin.App.Framework;
using Zalnemex.Protocols.Kf.Kingfisher;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The AO3 card has the AO2's four analogue outputs (plus open loop flags), so its outputs are
    /// shown and set with the AO2 panel.
    /// </summary>
    public class DiagCtrl_AO3 : DiagCtrl_AO2
    {
        public DiagCtrl_AO3(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod)
            : base(kfInit, slotNumber, modPointTypes, mod)
        {
        }
    }
}
