using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    /// <summary>
    /// Digital input page of an MX card: the type of each channel (normal, frequency, counter, or
    /// quad counter over an odd channel and the even one after it). The types are kept in the
    /// card's mask settings, one bit a channel (bit 0 is channel 1), as "0x" hex, which
    /// MXModuleIsaGraf.DIMode reads.
    /// </summary>
    public class ConfigCtrl_MXDI : UserControl
    {
        private const string CounterMask = "H_CounterMask";
        private const string FreqMask = "H_DIFreqMask";
        private const string QuadMask = "H_QuadCntMask";

        private readonly SettingsDictionary _settings;
        private readonly int _processorId;
        protected ConfigCtrl_MXDILine[] Lines;

        public ConfigCtrl_MXDI(SettingsDictionary settings, int numChannels, int processorId)
        {
            DebugUtil.Assert(numChannels > 0, "ConfigCtrl_MXDI numChans < 1");
            DebugUtil.Assert(numChannels <= 16, "ConfigCtrl_MXDI numChans > 16");
            DebugUtil.Assert(null != settings, "ConfigCtrl_MXDI settings == null");
            _settings = settings;
            _processorId = processorId;
            CustomConfig(numChannels);
        }

        public void ReadSettings()
        {
            int counterMask = MaskSetting(CounterMask);
            int freqMask = MaskSetting(FreqMask);
            int quadMask = MaskSetting(QuadMask);
            var bitMask = 1;
            for (var i = 0; i < Lines.Length; i++)
            {
                Lines[i].Quad = (quadMask & bitMask) != 0;
                Lines[i].Counter = (counterMask & bitMask) != 0;
                Lines[i].Freq = (freqMask & bitMask) != 0;
                bitMask *= 2;
            }
        }

        public void WriteSettings()
        {
            var counterMask = 0;
            var freqMask = 0;
            var quadMask = 0;
            var bitMask = 1;
            for (var i = 0; i < Lines.Length; i++)
            {
                // The even line of a quad pair reports its partner's type, so both bits are set.
                if (Lines[i].Quad)
                {
                    quadMask += bitMask;
                }
                else if (Lines[i].Counter)
                {
                    counterMask += bitMask;
                }
                else if (Lines[i].Freq)
                {
                    freqMask += bitMask;
                }

                bitMask *= 2;
            }

            _settings.Set(CounterMask, "0x" + counterMask.ToString("X"));
            _settings.Set(FreqMask, "0x" + freqMask.ToString("X"));
            _settings.Set(QuadMask, "0x" + quadMask.ToString("X"));
        }

        protected void CustomConfig(int numChannels)
        {
            SuspendLayout();
            Size = new Size(385, 380);
            Controls.Add(new Label {AutoSize = true, Location = new Point(62, 10), Text = "Type"});
            Controls.Add(new Label {AutoSize = true, Location = new Point(189, 10), Text = "Debounce"});
            Lines = new ConfigCtrl_MXDILine[numChannels];
            var yOffset = (numChannels > 14) ? 21 : 24;
            for (var i = 0; i < numChannels; i++)
            {
                Lines[i] = new ConfigCtrl_MXDILine
                               {
                                   BackColor = Color.Transparent,
                                   Location = new Point(12, 30 + (i*yOffset)),
                                   Name = "configCtrl_MXDILine" + i,
                                   TabIndex = i,
                                   ChanNum = i + 1
                               };
                Controls.Add(Lines[i]);
            }

            // A quad counter on an odd channel above 1 takes the even channel after it.
            for (var i = 2; i + 1 < numChannels; i += 2)
            {
                Lines[i].OtherLine = Lines[i + 1];
                Lines[i + 1].OtherLine = Lines[i];
            }

            ReadSettings();
            ResumeLayout();
        }

        /// <summary>
        /// A missing or malformed mask reads as no channel set.
        /// </summary>
        private int MaskSetting(string setting)
        {
            try
            {
                var settingValue = _settings.Get(setting);
                if (settingValue.StartsWith("0x"))
                {
                    settingValue = settingValue.Substring(2);
                }

                return int.Parse(settingValue, NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
