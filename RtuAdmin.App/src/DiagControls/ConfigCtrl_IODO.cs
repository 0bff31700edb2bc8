/*
 * Shows and edits the module's fail-safe flag for one processor as a single check box. The
 * constructor keeps the incoming settings and processor id, builds the controls, and then sets the
 * box from the stored "EnableFailsafe" value. GetModuleSettings later reads the box back into a
 * new dictionary for the same processor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls {
    public class ConfigCtrl_IODO : UserControl {
        /// <summary>
        /// Used only to key the dictionary that GetModuleSettings builds; the control does nothing
        /// else with it.
        /// </summary>
        private readonly int _processorId;
        private readonly SettingsDictionary _settings;
        private readonly IContainer components;

        #region Properties

        private Label label6;
        private Label label7;
        protected CheckBox chkFailSafe;

        #endregion

        #region Constructors

        public ConfigCtrl_IODO(SettingsDictionary settings, int processorId) {
            _settings = settings;
            _processorId = processorId;
            // InitializeComponent must run first, because CustomInitialize writes to chkFailSafe,
            // which is only created there.
            InitializeComponent();
            CustomInitialize();
        }

        #endregion

        /// <summary>
        /// Builds a new dictionary for the same processor holding only "EnableFailsafe": "1" when
        /// checked, "0" when not.
        /// </summary>
        public SettingsDictionary GetModuleSettings() {
            SettingsDictionary ms = new SettingsDictionary(_processorId) {
                { "EnableFailsafe", Convert.ToInt32(chkFailSafe.Checked).ToString() }
            };

            return ms;
        }

        private void CustomInitialize() {
            // A missing key reads as 0, which leaves the box unchecked. Any nonzero value checks
            // it.
            chkFailSafe.Checked = Convert.ToBoolean(_settings.GetInt("EnableFailsafe", 0));
        }

        #region Overrides

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Creates and places three child controls. chkFailSafe is the only input, and the two
        /// labels form a heading with a sunken rule beside it.
        /// </summary>
        protected void InitializeComponent() {
            chkFailSafe = new CheckBox();
            label7 = new Label();
            label6 = new Label();
            SuspendLayout();
            // 
            // chkFailSafe
            // 
            chkFailSafe.AutoSize = true;
            chkFailSafe.Location = new Point(20, 35);
            chkFailSafe.Name = "chkFailSafe";
            chkFailSafe.Size = new Size(107, 17);
            chkFailSafe.TabIndex = 2;
            chkFailSafe.Text = "Fail Safe Outputs";
            chkFailSafe.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.ForeColor = SystemColors.ActiveCaption;
            label7.Location = new Point(10, 10);
            label7.Name = "label7";
            label7.Size = new Size(107, 13);
            label7.TabIndex = 27;
            label7.Text = "Module Configuration";
            // 
            // label6
            // 
            label6.BorderStyle = BorderStyle.Fixed3D;
            label6.Location = new Point(83, 16);
            label6.Name = "label6";
            label6.Size = new Size(290, 2);
            label6.TabIndex = 26;
            // 
            // ConfigCtrl_IODO
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(chkFailSafe);
            Controls.Add(label7);
            Controls.Add(label6);
            Name = "ConfigCtrl_IODO";
            Size = new Size(385, 380);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
