/*
 * Presents a port's radio settings: destination address, hopping pattern and vendor ID read and
 * write numeric fields, and point mode is a two-item combo. The init string is computed from the
 * stored port type and the current point mode, then copied into a hidden text box whenever the
 * mode changes. Setting PortType does not refresh that box, so set it before PointMode.
 */
using System;
using System.Windows.Forms;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App
{
    public partial class RadioConfigControl : UserControl
    {
        private RTUPortType _portType;

        public RadioConfigControl()
        {
            InitializeComponent();
        }

        public int DestinationAddress
        {
            get { return (int)destinationNumeric.Value; }
            set { UiUtils.SetValue(destinationNumeric, value); }
        }

        public int HoppingPattern
        {
            get { return (int)hoppingNumeric.Value; }
            set { UiUtils.SetValue(hoppingNumeric, value); }
        }

        public string InitString
        {
            get
            {
                var initString = PortConfigRadio.GetInitString(_portType, PointMode);

                return initString;
            }
        }

        public int PointMode
        {
            // Returns -1 until an item is selected, since the combo starts with no selection.
            get { return pointCombo.SelectedIndex; }
            set
            {
                // Any value outside 0..1, such as 2 or -1, falls back to 0, the first item.
                if (value < 0 || value > 1) pointCombo.SelectedIndex = 0;
                else pointCombo.SelectedIndex = value;

                // Needed when the index is unchanged, because SelectedIndexChanged does not fire
                // then.
                UpdateInitString();
            }
        }

        public RTUPortType PortType
        {
            set
            {
                _portType = value;

                // Other port types leave the combo's enabled state as it was.
                switch (_portType)
                {
                    case RTUPortType.Kingfisher_Cellular:
                    case RTUPortType.Kingfisher_Kingfisher:
                        pointCombo.Enabled = true;
                        break;
                    case RTUPortType.Kingfisher_Landline:
                        pointCombo.Enabled = false;
                        break;
                }
            }
        }

        public int VendorId
        {
            get { return (int)vendorIdNumeric.Value; }
            set { UiUtils.SetValue(vendorIdNumeric, value); }
        }

        private void UpdateInitString()
        {
            initStringBox.Text = InitString;
        }

        private void pointCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateInitString();
        }
    }
}
