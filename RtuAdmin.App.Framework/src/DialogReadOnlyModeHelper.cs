/*
 * Puts a WinForms dialog into a read-only state by reflecting over its non-public instance fields,
 * then undoes it. SetControlsToReadOnlyMode disables enabled controls and renames "Edit..."
 * buttons to "View...", recording each change in one of two lists. ClearReadOnlyMode walks those
 * lists to re-enable controls and rename buttons back, then empties them. Calls should alternate:
 * the lists are the only record of what changed, and a second Set before a Clear would find
 * "View..." buttons and disable them as ordinary buttons.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace RtuAdmin.App.Framework {
    public class DialogReadOnlyModeHelper {
        private readonly Form _dialog;
        /// <summary>
        /// Holds only controls this helper switched from enabled to disabled, so those already
        /// disabled stay disabled after a Clear.
        /// </summary>
        private readonly List<Control> _disabledControls = new List<Control>();
        private readonly List<Button> _renamedButtons = new List<Button>();

        public DialogReadOnlyModeHelper(Form dialog) {
            _dialog = dialog;
        }

        public void ClearReadOnlyMode() {
            foreach (Control control in _disabledControls) {
                control.Enabled = true;
            }
            _disabledControls.Clear();
            foreach (Button button in _renamedButtons) {
                button.Text = "Edit...";
            }
            _renamedButtons.Clear();
        }

        public void SetControlsToReadOnlyMode() {
            // Matched by exact field type, so a field typed as a Panel subclass is not skipped and
            // is disabled.
            var exceptions = new Dictionary<Type, bool>
                             {
                                 {typeof (TabPage), true},
                                 {typeof (DataGridView), true},
                                 {typeof (Panel), true}
                             };
            foreach (FieldInfo memberInfo in _dialog.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)) {
                // Only fields typed exactly Button take this path; a Button subclass falls to the
                // general Control branch.
                if (memberInfo.FieldType == typeof (Button)) {
                    var button = (Button) memberInfo.GetValue(_dialog);
                    // "Edit..." buttons stay usable as "View...", and "Cancel" stays enabled so
                    // the dialog can still be closed.
                    if (button.Text.Equals("Edit...", StringComparison.InvariantCulture)) {
                        button.Text = "View...";
                        _renamedButtons.Add(button);
                    }
                    else if (!button.Text.Equals("Cancel", StringComparison.InvariantCulture)) {
                        // Disabled even when already off, but recorded only if it was on.
                        if (button.Enabled) {
                            _disabledControls.Add(button);
                        }
                        button.Enabled = false;
                    }
                }
                else if (typeof (Control).IsAssignableFrom(memberInfo.FieldType)) {
                    if (exceptions.ContainsKey(memberInfo.FieldType)) {
                        continue;
                    }
                    var control = (Control) memberInfo.GetValue(_dialog);
                    if (control == null || !control.Enabled) {
                        continue;
                    }
                    // Recorded so ClearReadOnlyMode re-enables only controls disabled here.
                    _disabledControls.Add(control);
                    control.Enabled = false;
                }
            }
        }
    }
}
