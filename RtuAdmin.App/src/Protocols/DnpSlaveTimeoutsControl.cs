/*
 * Shows a DNP3 slave config's timer poll, application-layer confirmation and select timeouts as
 * numeric fields. UpdateConfig copies them back into the same config object.
 */
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    public partial class DnpSlaveTimeoutsControl : UserControl
    {
        private readonly DnpSlaveProtocolConfig _conf;

        public DnpSlaveTimeoutsControl(DnpSlaveProtocolConfig conf)
        {
            _conf = conf;
            InitializeComponent();
            CustomInitialize();
        }

        public void UpdateConfig()
        {
            _conf.TimerPoll = (int) timerPollUpDown.Value;
            _conf.AppLayerTimeout = (int) appLayerTimeoutUpDown.Value;
            _conf.SelectTimeout = (int) selectTimeoutUpDown.Value;
        }

        private void CustomInitialize()
        {
            // Setting Value throws if the config holds a number outside the designer range of 1 to
            // 65535.
            timerPollUpDown.Value = _conf.TimerPoll;
            SetToolTip(timerPollUpDown, _conf.ProtParams[(int) DnpSlaveProtocolConfig.ParamNumber.TimePoll].Description);

            appLayerTimeoutUpDown.Value = _conf.AppLayerTimeout;
            SetToolTip(appLayerTimeoutUpDown,
                _conf.ProtParams[(int) DnpSlaveProtocolConfig.ParamNumber.AppLayerTimeout].Description);

            selectTimeoutUpDown.Value = _conf.SelectTimeout;
            SetToolTip(selectTimeoutUpDown,
                _conf.ProtParams[(int) DnpSlaveProtocolConfig.ParamNumber.SelectTimeout].Description);
        }

        /// <summary>
        /// Tips go only on child controls, such as the text area and arrow buttons of a
        /// NumericUpDown. A control with no children gets none.
        /// </summary>
        private void SetToolTip(Control ctrl, string tip)
        {
            foreach (Control child in ctrl.Controls)
            {
                var tt = new ToolTip();
                tt.SetToolTip(child, tip);
            }
        }
    }
}
