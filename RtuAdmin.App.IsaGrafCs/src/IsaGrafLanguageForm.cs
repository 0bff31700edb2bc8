/*
 * A modal dialog asks which of six languages a named program uses and returns a numeric code for
 * the choice. Ask seeds the selection through the Language setter, puts the program name in the
 * title bar, shows the dialog, and reads Language back only when OK closes it. The OK button
 * starts disabled and is enabled once any radio button changes or a code from 1 to 7 is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.IsaGrafCs
{
    public partial class IsaGrafLanguageForm : Form
    {
        public IsaGrafLanguageForm()
        {
            InitializeComponent();

            // The window icon is taken from the running executable.
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        }

        /// <summary>
        /// Codes 1 to 5 and 7 each map to one radio button; 6 has none. The getter returns -1 when
        /// no button is checked.
        /// </summary>
        public int Language
        {
            get
            {
                if (SFCRadio.Checked)
                {
                    return 1;
                }

                if (STRadio.Checked)
                {
                    return 2;
                }

                if (ILRadio.Checked)
                {
                    return 3;
                }

                if (LDRadio.Checked)
                {
                    return 4;
                }

                if (FBDRadio.Checked)
                {
                    return 5;
                }

                if (FCRadio.Checked)
                {
                    return 7;
                }

                return -1;
            }
            set
            {
                // A code with no case leaves any earlier selection checked.
                switch (value)
                {
                    case 1:
                        SFCRadio.Checked = true;
                        break;
                    case 2:
                        STRadio.Checked = true;
                        break;
                    case 3:
                        ILRadio.Checked = true;
                        break;
                    case 4:
                        LDRadio.Checked = true;
                        break;
                    case 5:
                        FBDRadio.Checked = true;
                        break;
                    case 7:
                        FCRadio.Checked = true;
                        break;
                }

                // This range test admits 6, which no case above selects.
                if (value > 0 && value <= 7)
                {
                    okButton.Enabled = true;
                }
            }
        }

        public int Ask(string progName, int lang)
        {
            Language = lang;
            Text = progName;

            // Cancel or Escape returns -1, because cancelButton is the form's CancelButton;
            // ControlBox is false, so there is no close box.
            if (ShowDialog() == DialogResult.OK)
            {
                return Language;
            }
            return -1;
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, and each handler only enables OK.
        /// </summary>
        private void FBDRadio_CheckedChanged(object sender, EventArgs e)
        {
            okButton.Enabled = true;
        }

        private void FCRadio_CheckedChanged(object sender, EventArgs e)
        {
            okButton.Enabled = true;
        }

        private void ILRadio_CheckedChanged(object sender, EventArgs e)
        {
            okButton.Enabled = true;
        }

        private void LDRadio_CheckedChanged(object sender, EventArgs e)
        {
            okButton.Enabled = true;
        }

        private void SFCRadio_CheckedChanged(object sender, EventArgs e)
        {
            okButton.Enabled = true;
        }

        private void STRadio_CheckedChanged(object sender, EventArgs e)
        {
            okButton.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }
    }
}
