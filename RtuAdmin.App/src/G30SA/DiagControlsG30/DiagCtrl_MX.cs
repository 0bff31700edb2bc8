/*
 * Extends DiagCtrl with the MX module's configuration and protected polling state that subclasses
 * such as DiagCtrl_MX4 fill in and use.
 */
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Views;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using RtuAdmin.App.DiagControls;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public class DiagCtrl_MX : DiagCtrl
    {
        protected MXConfigData _confData;
        /// <summary>
        /// Flipped after each poll: false requests the output block at CardStartIndex + 16 first,
        /// then true requests the inputs.
        /// </summary>
        protected bool _reqFirst16 = false;
        /// <summary>
        /// One mode per output channel; it chooses the point type sent when an output changes.
        /// </summary>
        protected DOOutputType[] doConf;

        #region class construction

        public DiagCtrl_MX()
        {}

        public DiagCtrl_MX(KfInitialiser kfInit,
                            int slotNumber,
                            ModulePoints modPointTypes,
                            MXConfigData confData,
                            Module mod)
                        : base(kfInit, slotNumber, modPointTypes, mod)
        {
            // May be null; DiagCtrl_MX4 then treats every output as Normal.
            _confData = confData;
        }
        #endregion
    }
}
