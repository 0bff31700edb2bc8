using RtuAdmin.App.Framework;
using Zalnemex.Protocols.Kf.Kingfisher;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The DO1 card has eight of the DO5's digital outputs; the DO5 panel polls only the card's
    /// own outputs, so the rows past them stay blank.
    /// </summary>
    public class DiagCtrl_DO1 : DiagCtrl_DO5
    {
        public DiagCtrl_DO1(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod)
            : base(kfInit, slotNumber, modPointTypes, mod)
        {
        }
    }
}
