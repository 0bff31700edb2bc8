using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// The "Advanced" page of a CP30 processor on an RTU with several processors: its
    /// communication timeout (the key the CP30 writes to CONFIG.TXT, with its default when not
    /// stored yet), and the RTU's redundancy synchronisation settings, edited in the Advanced
    /// Redundancy Settings dialog and stored on its CP30 modules when that dialog is accepted.
    /// </summary>
    public class ConfigCtrl_CP30 : UserControl
    {
        private readonly Module _module;
        private readonly int _processorId;
        private readonly SettingsDictionary _settings;
        private readonly NumericUpDown _timeoutNumeric;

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
            var redundancyButton = new Button {AutoSize = true, Location = new Point(20, 56), Text = "Redundancy Synchronisation..."};
            redundancyButton.Click += (sender, e) => EditRedundancySettings();
            Controls.AddRange(new Control[] {_timeoutNumeric, redundancyButton});

            var cp30 = _module as Components.Cp30Module;
            var timeout = _settings.GetInt("timeout", cp30 != null ? cp30.DefaultTimeout : 500);
            _timeoutNumeric.Value = Math.Max(_timeoutNumeric.Minimum, Math.Min(_timeoutNumeric.Maximum, timeout));
        }

        /// <summary>
        /// The settings are read from the RTU's CP30 modules, and OK writes them to each of them.
        /// </summary>
        private void EditRedundancySettings()
        {
            Rtu rtu = _module.RTU;
            var settings = new AdvancedRedundancySettings();
            settings.Load(rtu);
            using (var dialog = new Views.AdvancedRedundancyDialog(settings, ((ToolboxProject) _module.Project).Authentication))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    settings.Store(rtu);
                }
            }
        }

        public SettingsDictionary GetModuleSettings()
        {
            return new SettingsDictionary(_processorId)
                       {
                           {"timeout", ((int) _timeoutNumeric.Value).ToString()}
                       };
        }
    }
}
