/*
 * Shows one DNP3 slave config's unsolicited-reporting and event-buffer settings and writes edits
 * back to that same object. The constructor fills the controls from the config, and nothing is
 * written back until UpdateConfig is called.
 */
using System;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Protocols
{
    public partial class DnpSlaveEventControl : UserControl
    {
        private readonly DnpSlaveProtocolConfig _conf;

        public DnpSlaveEventControl(DnpSlaveProtocolConfig conf)
        {
            _conf = conf;
            // The controls must exist before CustomInitialize writes into them, so this call comes
            // first.
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            _conf.EnableUnsolicited = enableUnsolicitedCheck.Checked;
            _conf.UnsolicitedReportAddresses = addressesTextBox.ToString();
            // Class flags form a bit mask: class 1 = 1, class 2 = 2, class 3 = 4, so classes 1 and
            // 3 give 1 + 0 + 4 = 5. This first line assigns rather than adds, which discards the
            // old mask.
            _conf.UnsolicitedClassMask = class1ReportingCheck.Checked ? 1 : 0;
            _conf.UnsolicitedClassMask += class2ReportingCheck.Checked ? 2 : 0;
            _conf.UnsolicitedClassMask += class3ReportingCheck.Checked ? 4 : 0;
            _conf.BufferDepth = (int) eventBufferNumeric.Value;
            _conf.UpdateStaticValues = updateStaticValuesCheck.Checked;
            _conf.LimitEventQueuing = limitEventQueuingCheck.Checked;
        }

        private void CustomInitialize()
        {
            enableUnsolicitedCheck.Checked = _conf.EnableUnsolicited;
            SetToolTip(enableUnsolicitedCheck,
                _conf.ProtParams[(int) DnpSlaveProtocolConfig.ParamNumber.IncludeUnsolicitedSupport].Description);
            // Setting Checked to its current value raises no CheckedChanged, so the panel state is
            // set here directly.
            unsolicitedPanel.Enabled = enableUnsolicitedCheck.Checked;

            addressesTextBox.SetString(_conf.UnsolicitedReportAddresses);
            SetToolTip(addressesTextBox, _conf.ProtParams[27].Description);

            // Each bit is tested on its own, so mask 5 checks classes 1 and 3.
            class1ReportingCheck.Checked = (_conf.UnsolicitedClassMask &1) != 0 ? true : false;
            class2ReportingCheck.Checked = (_conf.UnsolicitedClassMask &2) != 0 ? true : false;
            class3ReportingCheck.Checked = (_conf.UnsolicitedClassMask &4) != 0 ? true : false;

            // NumericUpDown throws if BufferDepth lies outside 1 to 100000.
            eventBufferNumeric.Value = _conf.BufferDepth;
            updateStaticValuesCheck.Checked = _conf.UpdateStaticValues;

            limitEventQueuingCheck.Checked = _conf.LimitEventQueuing;
            SetToolTip(limitEventQueuingCheck,
                _conf.ProtParams[(int)DnpSlaveProtocolConfig.ParamNumber.LimitEventQueuing].Description);
            
        }

        /// <summary>
        /// A control with no children gets the tip itself. Otherwise only its children get it, each
        /// through a new ToolTip.
        /// </summary>
        private void SetToolTip(Control ctrl, string tip)
        {
            if (ctrl.Controls.Count == 0)
            {
                new ToolTip().SetToolTip(ctrl, tip);
            }
            foreach (Control child in ctrl.Controls)
            {
                var tt = new ToolTip();
                tt.SetToolTip(child, tip);
            }
        }

        /// <summary>
        /// Only the class checkboxes sit in this panel, so the address box and limit checkbox stay
        /// enabled.
        /// </summary>
        private void enableUnsolicitedCheck_CheckedChanged(object sender, EventArgs e)
        {
            unsolicitedPanel.Enabled = enableUnsolicitedCheck.Checked;
        }
    }
}
