using System.Drawing;
using System.Text;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// Diagnostic panel for the MC30 family of processor modules: shows what the module reported
    /// about itself (versions, serial number and its I/O and port counts).
    /// </summary>
    public class DiagCtrl_MC30 : DiagCtrl
    {
        public DiagCtrl_MC30(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod,
            KFReqModuleInfoEventArgs moduleInfo)
            : base(kfInit, slotNumber, modPointTypes, mod)
        {
            var infoBox = new TextBox
                              {
                                  Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical,
                                  Location = new Point(10, 10), Size = new Size(365, 330),
                                  Text = MakeInfoText(moduleInfo)
                              };
            Controls.Add(infoBox);
            Name = "DiagCtrl_MC30";
            Size = new Size(394, 382);
        }

        /// <summary>
        /// A missing or failed reply gives a line saying so instead of the module's details.
        /// </summary>
        private static string MakeInfoText(KFReqModuleInfoEventArgs moduleInfo)
        {
            if (moduleInfo == null || moduleInfo.Module == null ||
                moduleInfo.CommResult != RxResult.OK || moduleInfo.KFProtocolResult != KFResult.OK)
            {
                return "No module information was received.";
            }

            var info = moduleInfo.Module;
            var text = new StringBuilder();
            text.AppendLine("Card ID: " + info.cardID);
            text.AppendLine("Serial number: " + info.serialNumber);
            text.AppendLine("Hardware version: " + info.hwVersion);
            text.AppendLine("Software version: " + info.swVersion);
            text.AppendLine("MC30 software version: " + info.mc30SwVersion);
            text.AppendLine("Minimum scan time: " + info.minScanTime);
            text.AppendLine("Analog inputs: " + info.numAnIn);
            text.AppendLine("Analog outputs: " + info.numAnOut);
            text.AppendLine("Digital inputs: " + info.numDigIn);
            text.AppendLine("Digital outputs: " + info.numDigOut);
            text.AppendLine("Serial ports: " + info.numSerial);
            text.AppendLine("Ethernet ports: " + info.numEthernet);
            text.AppendLine("USB ports: " + info.numUSB);
            text.AppendLine("Options: " + info.numOption);
            return text.ToString();
        }
    }
}
