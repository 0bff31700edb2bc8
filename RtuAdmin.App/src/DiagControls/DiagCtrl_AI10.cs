using RtuAdmin.App.Framework;
using Zalnemex.Protocols.Kf.Kingfisher;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The AI10 card has eight analogue inputs like the AI4 (its under- and overrange flags follow
    /// them), so its inputs are shown with the AI4 panel.
    /// </summary>
    public class DiagCtrl_AI10 : DiagCtrl_AI4
    {
        public DiagCtrl_AI10(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod)
            : base(kfInit, slotNumber, modPointTypes, mod)
        {
        }
    }
}
