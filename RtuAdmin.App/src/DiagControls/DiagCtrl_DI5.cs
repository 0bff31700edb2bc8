using RtuAdmin.App.Framework;
using Zalnemex.Protocols.Kf.Kingfisher;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The DI5 card has the DI10's sixteen digital inputs followed by its counters, so it is shown
    /// with the DI10 panel.
    /// </summary>
    public class DiagCtrl_DI5 : DiagCtrl_DI10
    {
        public DiagCtrl_DI5(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod)
            : base(kfInit, slotNumber, modPointTypes, mod)
        {
        }
    }
}
