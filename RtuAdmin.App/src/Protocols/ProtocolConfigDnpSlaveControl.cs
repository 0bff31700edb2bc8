/*
 * Builds a WinForms panel for DNP slave protocol settings: one labelled count box for each
 * variable type in ProtocolVarInfos.DnpInfo except types named "FC", plus listen and transmit port
 * boxes managed by DnpIpPortConfiguration. The constructor has to create that helper before
 * CustomInit runs, because CustomInit fills the boxes from the DnpSlaveProtocolConfig and then
 * asks the helper to set up the ports. UpdateConfig writes the shown counts and ports back into
 * the same config object, so edits reach the config only when it is called.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Isagraf.Views;
using RtuAdmin.App.IsaGrafCs;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Protocols
{
    public class ProtocolConfigDNPSlaveControl : UserControl
    {
        /// <summary>
        /// Vertical spacing in pixels between rows; a row's y is STARTY + DELTAY * type index, so a
        /// skipped type still leaves an empty gap.
        /// </summary>
        private const int DELTAY = 46;
        private const int LABELX = 22;
        private const int NUMERICX = 25;
        private const int STARTY = 40;
        private readonly DnpSlaveProtocolConfig _conf;
        private readonly IIsaGrafDataSet _isaDataSet;
        private readonly ILogger _logger;
        private readonly Rtu _rtu;
        private IContainer components;
        /// <summary>
        /// Indexed by position in DnpInfo.Types; entries for skipped "FC" types stay null.
        /// </summary>
        private NumericUpDown[] _numVarNumeric;
        private NumericUpDown _listenDnpPortNumeric;
        private NumericUpDown _transmitDnpPortNumeric;
        private Label label6;
        private Label label7;
        private DnpIpPortConfiguration ipPortConfiguration;
        public ProtocolConfigDNPSlaveControl(Rtu rtu, DnpSlaveProtocolConfig conf, IIsaGrafDataSet isaDataSet, ILogger logger)
        {
            _rtu = rtu;
            _conf = conf;
            _isaDataSet = isaDataSet;
            _logger = logger;
            InitializeComponent();

            _listenDnpPortNumeric = new NumericUpDown();
            _transmitDnpPortNumeric = new NumericUpDown();
            // The helper receives both port boxes and this control's Controls collection; it must
            // exist before CustomInit, which calls ConfigureIpPorts on it.
            ipPortConfiguration = new DnpIpPortConfiguration(_conf, _listenDnpPortNumeric, _transmitDnpPortNumeric, Controls);
            CustomInit();
        }

        /// <summary>
        /// Shows the defaults dialog modally; the call blocks until the dialog closes, and its
        /// result is not used.
        /// </summary>
        public void DoDefaultsButton(IAccessControl accessController)
        {
            var dialog = new DefaultDnpItemForm(_rtu, _isaDataSet, accessController);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Reads the box at index 3 of the DnpInfo type order and truncates its decimal Value to
        /// int.
        /// </summary>
        public int GetNumAI()
        {
            return (int)_numVarNumeric[3].Value;
        }

        public bool InvisibleVarType(int index)
        {
            return ProtocolVarInfos.DnpInfo.Types[index].Name == "FC";
        }

        public void UpdateConfig()
        {
            // i holds the type count and j walks each index; the same "FC" test used in CustomInit
            // skips the indices whose boxes were never created.
            for (int i = ProtocolVarInfos.DnpInfo.Types.Length, j = 0; j < i; j++)
            {
                if (!InvisibleVarType(j))
                {
                    _conf.NumVars[j] = (int)_numVarNumeric[j].Value;
                }
            }

            ipPortConfiguration.UpdateIpConfig();

        }

        protected void CustomInit()
        {
            try
            {
                DNPVariableInfo dnpInfo = ProtocolVarInfos.DnpInfo;
                int max = dnpInfo.Types.Length;
                _numVarNumeric = new NumericUpDown[max];
                this.SuspendLayout();
                for (int i = 0; i < max; i++)
                {
                    if (!InvisibleVarType(i))
                    {
                        // For type index 2 the label sits at y = 40 + 46 * 2 = 132, and its box
                        // sits 16 pixels lower at 148.
                        Label label = new Label
                        {
                            AutoSize = true,
                            ForeColor = Color.Black,
                            Location = new Point(ProtocolConfigDNPSlaveControl.LABELX, ProtocolConfigDNPSlaveControl.STARTY + ProtocolConfigDNPSlaveControl.DELTAY * i),
                            Name = "aLabel" + i,
                            Size = new Size(90, 13),
                            TabIndex = 10 + i,
                            Text = "Number of " + dnpInfo.Types[i].Description + "s:",
                            TextAlign = ContentAlignment.TopCenter
                        };
                        Controls.Add(label);

                        _numVarNumeric[i] = new NumericUpDown();
                        _numVarNumeric[i].Location = new Point(ProtocolConfigDNPSlaveControl.NUMERICX, STARTY + DELTAY * i + 16);
                        _numVarNumeric[i].Name = "numeric" + i;
                        _numVarNumeric[i].Size = new Size(70, 20);
                        _numVarNumeric[i].TabIndex = 30 + i;
                        // Setting Value outside 0..65000 throws ArgumentOutOfRangeException, so
                        // the shown count is kept within that range.
                        _numVarNumeric[i].Maximum = 65000;
                        if (_conf.NumVarsUsed)
                        {
                            // When NumVarsUsed is set, the stored count is replaced by a count
                            // taken from the RTU before it is shown, so the config changes here
                            // even if UpdateConfig is never called.
                            _conf.NumVars[i] = dnpInfo.CountVariables(dnpInfo.Types[i], _rtu, _rtu.ProcessorId);
                        }
                        // Clamps the count into Minimum..Maximum: a stored 70000 shows as 65000,
                        // and -5 shows as 0, the default Minimum.
                        _numVarNumeric[i].Value = Math.Max(_numVarNumeric[i].Minimum, Math.Min(_numVarNumeric[i].Maximum, (decimal)_conf.NumVars[i]));
                        Controls.Add(_numVarNumeric[i]);
                    }
                }

                ipPortConfiguration.ConfigureIpPorts(_conf.ListenDnpPort, _conf.TransmitDnpPort);

                ResumeLayout(true);
            }
            catch (Exception exception)
            {
                // A failure is logged and not rethrown, leaving the control with whatever rows
                // were added before it.
                _logger.ErrorException("Exception while initialising DNP3 config dialog.", exception);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the fixed heading and a 2-pixel-high sunken label that draws a line beside it.
        /// </summary>
        protected void InitializeComponent()
        {
            label7 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            SuspendLayout();
            //
            // label7
            //
            label7.AutoSize = true;
            label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            label7.Location = new System.Drawing.Point(10, 10);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(90, 13);
            label7.TabIndex = 29;
            label7.Text = "Protocols settings";
            label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // label6
            //
            label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            label6.Location = new System.Drawing.Point(87, 16);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(290, 2);
            label6.TabIndex = 28;
            //
            // ProtocolConfigDNPSlaveControl
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(250, 249, 248);
            Controls.Add(label7);
            Controls.Add(label6);
            Name = "ProtocolConfigDNPSlaveControl";
            Size = new System.Drawing.Size(385, 380);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
