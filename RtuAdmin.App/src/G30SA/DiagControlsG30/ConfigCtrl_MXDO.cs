/*
 * A settings panel with one row per output channel, for 1 to 16 channels, that loads and saves
 * per-channel values through a shared settings dictionary. The constructor builds the designer
 * layout, then CustomConfig adds the extra rows and calls ReadSettings to fill every row.
 * WriteSettings packs the rows back into two bit masks, a mode string with one character per
 * channel, and two comma-separated pulse lists. Both directions index Lines, so they work only
 * after CustomConfig has built it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public class ConfigCtrl_MXDO : UserControl
    {
        /// <summary>
        /// The dictionary is kept, not copied: WriteSettings overwrites its five keys in place, and
        /// GetModuleSettings hands back this same instance.
        /// </summary>
        private readonly SettingsDictionary _settings;
        /// <summary>
        /// Index i holds channel i+1, and Lines[0] is the designer's mXDOLine. The array is null
        /// until CustomConfig runs.
        /// </summary>
        protected ConfigCtrl_MXDOLine[] Lines;
        private int _processorId;


        public ConfigCtrl_MXDO(SettingsDictionary settings, int numChannels, int processorId)
        {
            // The failsafe mask and value hold one bit per channel, so 16 channels use bits 0..15.
            DebugUtil.Assert(numChannels > 0, "ConfigCtrl_MXDO numChans < 1");
            DebugUtil.Assert(numChannels <= 16, "ConfigCtrl_MXDO numChans > 16");
            DebugUtil.Assert(null != settings, "ConfigCtrl_MXDO settings == null");
            // This must be assigned before CustomConfig, which reads settings through
            // ReadSettings.
            _settings = settings;
            _processorId = processorId;
            // This must come before CustomConfig, which reads mXDOLine's location and size and
            // stores mXDOLine itself as Lines[0].
            InitializeComponent();
            CustomConfig(numChannels);
        }

        public SettingsDictionary GetModuleSettings()
        {
            // The line values are pushed into the dictionary first. The dictionary returned is the
            // one passed to the constructor, now updated.
            WriteSettings();
            return _settings;
        }

        /// <summary>
        /// Each row i takes bit i of the two masks, character i of S_OutputMode and entry i of each
        /// pulse list. Calling it again reloads the rows from the dictionary.
        /// </summary>
        public void ReadSettings()
        {
            // Each key is read in its own try, so a missing or malformed key resets only that
            // field: 0 for the masks, an empty mode, or no pulse list.
            var failsafeMask = 0;
            try
            {
                failsafeMask = IntFromHexSetting("H_DOFailsafeMask");
            }
            catch (Exception)
            {
            }

            var failsafeValue = 0;
            try
            {
                failsafeValue = IntFromHexSetting("H_DOFailsafeValue");
            }
            catch (Exception)
            {
            }

            var outputMode = "";
            try
            {
                outputMode = _settings.Get("S_OutputMode");
            }
            catch (Exception)
            {
            }

            string[] pulseOn = null;
            try
            {
                var list = _settings.Get("S_Pulse_On");
                // WriteSettings joins entries with commas only, so its own output splits into
                // exactly one entry per channel.
                pulseOn = list.Split(", ".ToCharArray());
            }
            catch (Exception)
            {
            }

            string[] pulseOff = null;
            try
            {
                var list = _settings.Get("S_Pulse_Off");
                pulseOff = list.Split(", ".ToCharArray());
            }
            catch (Exception)
            {
            }

            var bitMask = 1;
            for (var i = 0; i < Lines.Length; i++)
            {
                // With failsafeMask 0x5, channel 1 (bitMask 1) and channel 3 (bitMask 4) are set,
                // and channel 2 (bitMask 2) is clear.
                var bFailsafe = ((failsafeMask & bitMask) != 0);
                var bFailsafeValue = ((failsafeValue & bitMask) != 0);
                var outputModeChar = 'N';
                // Channels beyond the end of S_OutputMode default to 'N'.
                if (outputMode.Length > i)
                {
                    outputModeChar = outputMode[i];
                }
                int pulseOnNum;
                try
                {
                    // A missing list, a short list or a non-numeric entry gives 0 for that
                    // channel.
                    pulseOnNum = int.Parse(pulseOn[i]);
                }
                catch (Exception)
                {
                    pulseOnNum = 0;
                }
                int pulseOffNum;
                try
                {
                    pulseOffNum = int.Parse(pulseOff[i]);
                }
                catch (Exception)
                {
                    pulseOffNum = 0;
                }
                Lines[i].Failsafe = bFailsafe;
                Lines[i].FailsafeValue = bFailsafeValue;
                Lines[i].OutputMode = outputModeChar;
                // If the row's setter throws on this value, the pulse falls back to 0 rather than
                // stopping the load.
                try
                {
                    Lines[i].PulseOn = pulseOnNum;
                }
                catch (Exception)
                {
                    Lines[i].PulseOn = 0;
                }
                try
                {
                    Lines[i].PulseOff = pulseOffNum;
                }
                catch (Exception)
                {
                    Lines[i].PulseOff = 0;
                }
                // This is the bit for channel i+1. For example, failsafe on channels 1 and 3 gives
                // mask 0x5.
                bitMask *= 2;
            }
        }

        /// <summary>
        /// Every key is rebuilt from the rows and overwrites the old value, so settings for
        /// channels beyond Lines.Length are not kept.
        /// </summary>
        public void WriteSettings()
        {
            var failsafeMask = 0;
            var failsafeValue = 0;
            var outputMode = "";
            var pulseOn = "";
            var pulseOff = "";
            var bitMask = 1;
            for (var i = 0; i < Lines.Length; i++)
            {
                if (Lines[i].Failsafe)
                {
                    // Each bit is added at most once per loop, so the addition acts like a bitwise
                    // OR. FailsafeValue set only on channel 2 gives 2, written as "0x2".
                    failsafeMask += bitMask;
                }
                if (Lines[i].FailsafeValue)
                {
                    failsafeValue += bitMask;
                }
                // The mode string gets exactly one character per row, so three rows in mode 'N'
                // give "NNN".
                outputMode += Lines[i].OutputMode;
                pulseOn += Lines[i].PulseOn + ",";
                pulseOff += Lines[i].PulseOff + ",";
                bitMask *= 2;
            }
            // The value is written as uppercase hex with a "0x" prefix and no padding, e.g. 0x5,
            // which IntFromHexSetting reads back.
            _settings.Set("H_DOFailsafeMask", "0x" + failsafeMask.ToString("X"));
            _settings.Set("H_DOFailsafeValue", "0x" + failsafeValue.ToString("X"));
            _settings.Set("S_OutputMode", outputMode);
            // The trailing comma is dropped, so three lines with 100, 0 and 250 write "100,0,250"
            // with no spaces.
            if (pulseOn.EndsWith(","))
            {
                pulseOn = pulseOn.Substring(0, pulseOn.Length - 1);
            }
            _settings.Set("S_Pulse_On", pulseOn);
            if (pulseOff.EndsWith(","))
            {
                pulseOff = pulseOff.Substring(0, pulseOff.Length - 1);
            }
            _settings.Set("S_Pulse_Off", pulseOff);
        }

        #region AdvancedSetup Data Members and Methods

        /// <summary>
        /// Builds rows 2..numChannels below the designer row, then loads them. SuspendLayout defers
        /// layout until every row has been added.
        /// </summary>
        protected void CustomConfig(int numChannels)
        {
            SuspendLayout();
            Lines = new ConfigCtrl_MXDOLine[numChannels];
            // The designer line is reused as channel 1, and its designer ChanNum of 0 is
            // overwritten here.
            Lines[0] = mXDOLine;
            Lines[0].ChanNum = 1;
            var xStart = mXDOLine.Location.X;
            var yStart = mXDOLine.Location.Y;
            var lineSize = mXDOLine.Size;
            // Tighter rows above 14 channels keep them inside the 380 px panel. With 16 channels
            // the last row starts at 30 + 15 × 21 = 345, while a spacing of 24 would put it at
            // 390.
            var yOffset = (numChannels > 14) ? 21 : 24;
            for (var i = 1; i < numChannels; i++)
            {
                Lines[i] = new ConfigCtrl_MXDOLine();
                Lines[i].BackColor = Color.Transparent;
                // The new rows share the designer row's x position and size. Row i sits i ×
                // yOffset pixels below it, so with 24-pixel spacing channel 2 starts at y = 54.
                Lines[i].Location = new Point(xStart, yStart + (i*yOffset));
                Lines[i].Name = "configCtrl_MXDOLine" + i;
                Lines[i].Size = lineSize;
                // The designer row has TabIndex 0, so tab order follows channel order.
                Lines[i].TabIndex = i;
                Lines[i].ChanNum = i + 1;
                Controls.Add(Lines[i]);
            }
            // This runs only after every line exists, since ReadSettings indexes each entry of
            // Lines.
            ReadSettings();
            ResumeLayout();
        }

        /// <summary>
        /// "0x1F" becomes "1F", which parses to 31. A value that int.Parse rejects, including one
        /// with an uppercase "0X" prefix, throws, and ReadSettings catches that and uses 0.
        /// </summary>
        protected int IntFromHexSetting(string setting)
        {
            var settingValue = _settings.Get(setting);
            // Only a lowercase "0x" prefix is stripped, because HexNumber parsing accepts no
            // prefix.
            if (settingValue.StartsWith("0x"))
            {
                settingValue = settingValue.Substring(2);
            }
            var result = int.Parse(settingValue, NumberStyles.HexNumber);
            return result;
        }

        #endregion

        /// <summary>
        /// Disposes the designer container when there is one. base.Dispose then disposes the child
        /// controls, the rows among them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Places the column headers at y = 10 above a single template row at (12, 30), 360 × 21
        /// px, inside a 385 × 380 control. CustomConfig replaces the template's ChanNum, and
        /// ReadSettings replaces its pulse and failsafe values.
        /// </summary>
        protected void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.mXDOLine = new RtuAdmin.App.G30SA.DiagControlsG30.ConfigCtrl_MXDOLine();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(332, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Value";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(290, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Failsafe";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(216, 10);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Pulse Off (ms)";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(144, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Pulse On (ms)";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(84, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(34, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Mode";
            // 
            // mXDOLine
            // 
            this.mXDOLine.BackColor = System.Drawing.Color.Transparent;
            this.mXDOLine.ChanNum = 0;
            this.mXDOLine.Failsafe = false;
            this.mXDOLine.FailsafeValue = false;
            this.mXDOLine.Location = new System.Drawing.Point(12, 30);
            this.mXDOLine.Name = "mXDOLine";
            this.mXDOLine.OutputMode = 'N';
            this.mXDOLine.PulseOff = 16000;
            this.mXDOLine.PulseOn = 16000;
            this.mXDOLine.Size = new System.Drawing.Size(360, 21);
            this.mXDOLine.TabIndex = 0;
            // 
            // ConfigCtrl_MXDO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mXDOLine);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.DoubleBuffered = true;
            this.Name = "ConfigCtrl_MXDO";
            this.Size = new System.Drawing.Size(385, 380);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Private data

        private System.ComponentModel.IContainer components;

        #endregion

        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        /// <summary>
        /// The template row that CustomConfig turns into channel 1 and copies the position and size
        /// from for the other rows.
        /// </summary>
        private ConfigCtrl_MXDOLine mXDOLine;
    }
}
