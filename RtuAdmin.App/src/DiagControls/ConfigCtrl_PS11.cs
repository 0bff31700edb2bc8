/*
 * Lets the user pick the module's battery capacity from a fixed drop-down and turns the choice
 * into a numeric code. The constructor builds the drop-down, then CustomInitialize maps the stored
 * "BatCapacity" code to its label and selects it. GetModuleSettings maps the current label back to
 * a code and returns it, together with a fixed "BatType", in a new dictionary for the same
 * processor. The two switch statements hold the same seven pairs in opposite directions, and the
 * item list in InitializeComponent must contain exactly those seven labels for the lookups to
 * succeed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls {
    public class ConfigCtrl_PS11 : UserControl {
        private readonly int _processorId;
        private readonly SettingsDictionary _settings;
        private readonly IContainer components;

        #region Properties

        private ComboBox cmbBatCap;
        private Label label1;
        private Label label6;
        private Label label7;

        #endregion

        #region Constructors

        public ConfigCtrl_PS11(SettingsDictionary settings, int processorId) {
            _settings = settings;
            _processorId = processorId;
            // InitializeComponent must run first, since CustomInitialize selects from the items it
            // adds to cmbBatCap.
            InitializeComponent();
            CustomInitialize();
        }

        #endregion

        /// <summary>
        /// BatType is always sent as "1". BatCapacity carries the code for the selected item, e.g.
        /// "10Ah" gives "100".
        /// </summary>
        public SettingsDictionary GetModuleSettings() {
            // Nothing from _settings is copied into this dictionary, so the result holds only the
            // two keys added below.
            SettingsDictionary ms = new SettingsDictionary(_processorId);
            ms.Add("BatType", "1");

            // Text matching no case leaves the code at 0. These pairs must stay the exact inverse
            // of the switch in CustomInitialize.
            int capacity = 0;
            // With DropDownList style, Text is always one of the item labels, or empty when no
            // item is selected; an empty Text falls through every case and gives 0.
            switch (cmbBatCap.Text) {
                case "6Ah":
                    // 6Ah is the one pair that is not ten times the amp-hour figure. It maps to
                    // 65, while every other label does follow that rule, for example 25Ah gives
                    // 250.
                    capacity = 65;
                    break;
                case "7Ah":
                    capacity = 70;
                    break;
                case "10Ah":
                    capacity = 100;
                    break;
                case "12Ah":
                    capacity = 120;
                    break;
                case "17Ah":
                    capacity = 170;
                    break;
                case "18Ah":
                    capacity = 180;
                    break;
                case "25Ah":
                    capacity = 250;
                    break;
            }
            ms.Add("BatCapacity", capacity.ToString());

            return ms;
        }

        private void CustomInitialize() {
            // The fallback 1 matches no case, so a missing key shows "7Ah". Any unknown stored
            // code does too, and saving then writes 70.
            int currCap = _settings.GetInt("BatCapacity", 1);
            string newCapStr;
            switch (currCap) {
                case 65:
                    newCapStr = "6Ah";
                    break;
                case 70:
                    newCapStr = "7Ah";
                    break;
                case 100:
                    newCapStr = "10Ah";
                    break;
                case 120:
                    newCapStr = "12Ah";
                    break;
                case 170:
                    newCapStr = "17Ah";
                    break;
                case 180:
                    newCapStr = "18Ah";
                    break;
                case 250:
                    newCapStr = "25Ah";
                    break;
                default:
                    newCapStr = "7Ah";
                    break;
            }
            // Every label chosen above is in the item list, so FindStringExact never returns -1
            // here.
            cmbBatCap.SelectedIndex = cmbBatCap.FindStringExact(newCapStr);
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
        /// Fills cmbBatCap with the seven labels in ascending order. The DropDownList style limits
        /// the box to those items, so the user cannot type any other value.
        /// </summary>
        protected void InitializeComponent() {
            label7 = new Label();
            label6 = new Label();
            cmbBatCap = new ComboBox();
            label1 = new Label();
            SuspendLayout();
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.ForeColor = SystemColors.ActiveCaption;
            label7.Location = new Point(10, 10);
            label7.Name = "label7";
            label7.Size = new Size(107, 13);
            label7.TabIndex = 29;
            label7.Text = "Module Configuration";
            // 
            // label6
            // 
            label6.BorderStyle = BorderStyle.Fixed3D;
            label6.Location = new Point(80, 16);
            label6.Name = "label6";
            label6.Size = new Size(290, 2);
            label6.TabIndex = 28;
            // 
            // cmbBatCap
            // 
            cmbBatCap.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbBatCap.FormattingEnabled = true;
            cmbBatCap.Items.AddRange(new object[] { "6Ah", "7Ah", "10Ah", "12Ah", "17Ah", "18Ah", "25Ah" });
            cmbBatCap.Location = new Point(23, 56);
            cmbBatCap.Name = "cmbBatCap";
            cmbBatCap.Size = new Size(121, 21);
            cmbBatCap.TabIndex = 31;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(20, 40);
            label1.Name = "label1";
            label1.Size = new Size(87, 13);
            label1.TabIndex = 30;
            label1.Text = "Battery Capacity:";
            // 
            // ConfigCtrl_PS11
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(cmbBatCap);
            Controls.Add(label1);
            Controls.Add(label7);
            Controls.Add(label6);
            Name = "ConfigCtrl_PS11";
            Size = new Size(385, 380);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
