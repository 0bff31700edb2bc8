using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The "Advanced" page of a CP30 processor on an RTU with several processors: its
    /// communication timeout and what it synchronises with the other processor. The keys are the
    /// ones the CP30 writes to CONFIG.TXT, with its defaults when a key is not stored yet.
    /// </summary>
    public class ConfigCtrl_CP30 : UserControl
    {
        private readonly Module _module;
        private readonly int _processorId;
        private readonly SettingsDictionary _settings;
        private readonly NumericUpDown _timeoutNumeric;
        private readonly CheckBox _synchroniseSymbolsCheck;
        private readonly CheckBox _synchroniseEventsCheck;
        private readonly CheckBox _ignoreModbusCheck;
        private readonly CheckBox _ignoreDnp3Check;

        public ConfigCtrl_CP30(Module module, SettingsDictionary settings, int processorId)
        {
            _module = module;
            _settings = settings;
            _processorId = processorId;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "ConfigCtrl_CP30";
            Size = new Size(385, 380);
            Controls.Add(new Label {AutoSize = true, Location = new Point(20, 23), Text = "Timeout (ms):"});
            _timeoutNumeric = new NumericUpDown {Location = new Point(200, 20), Width = 90, Minimum = 0, Maximum = 999999};
            _synchroniseSymbolsCheck = new CheckBox {AutoSize = true, Location = new Point(20, 56), Text = "Synchronise symbols"};
            _synchroniseEventsCheck = new CheckBox {AutoSize = true, Location = new Point(20, 82), Text = "Synchronise events"};
            _ignoreModbusCheck = new CheckBox {AutoSize = true, Location = new Point(20, 108), Text = "Ignore Modbus symbols"};
            _ignoreDnp3Check = new CheckBox {AutoSize = true, Location = new Point(20, 134), Text = "Ignore DNP3 symbols"};
            Controls.AddRange(new Control[] {_timeoutNumeric, _synchroniseSymbolsCheck, _synchroniseEventsCheck, _ignoreModbusCheck, _ignoreDnp3Check});

            var cp30 = _module as Components.Cp30Module;
            var timeout = _settings.GetInt("timeout", cp30 != null ? cp30.DefaultTimeout : 500);
            _timeoutNumeric.Value = Math.Max(_timeoutNumeric.Minimum, Math.Min(_timeoutNumeric.Maximum, timeout));
            _synchroniseSymbolsCheck.Checked = _settings.GetInt("synchroniseSymbols", 1) != 0;
            _synchroniseEventsCheck.Checked = _settings.GetInt("synchroniseEvents", 1) != 0;
            _ignoreModbusCheck.Checked = _settings.GetInt("ignoreModbusSymbols", 0) != 0;
            _ignoreDnp3Check.Checked = _settings.GetInt("ignoreDNP3Symbols", 0) != 0;
        }

        public SettingsDictionary GetModuleSettings()
        {
            return new SettingsDictionary(_processorId)
                       {
                           {"timeout", ((int) _timeoutNumeric.Value).ToString()},
                           {"synchroniseSymbols", Convert.ToInt32(_synchroniseSymbolsCheck.Checked).ToString()},
                           {"synchroniseEvents", Convert.ToInt32(_synchroniseEventsCheck.Checked).ToString()},
                           {"ignoreModbusSymbols", Convert.ToInt32(_ignoreModbusCheck.Checked).ToString()},
                           {"ignoreDNP3Symbols", Convert.ToInt32(_ignoreDnp3Check.Checked).ToString()}
                       };
        }
    }
}
