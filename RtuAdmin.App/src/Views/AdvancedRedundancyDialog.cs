/*
 * Edits an AdvancedRedundancySettings object: setup copies its values into the controls and the OK
 * click writes the control values back into the same object, which callers read through Settings.
 * Whether the dialog is editable depends on the EditRtuProperties permission from the supplied
 * access controller.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Views
{
    public partial class AdvancedRedundancyDialog : BasePropertyDialog
    {
        /// <summary>
        /// The parameterless constructor keeps this default instance and has no access controller,
        /// so it opens read-only.
        /// </summary>
        private readonly AdvancedRedundancySettings _settings = new AdvancedRedundancySettings();
        private readonly IAccessControl _accessController;

        public AdvancedRedundancyDialog()
        {
            InitializeComponent();
            CustomInit();
        }

        public AdvancedRedundancyDialog(AdvancedRedundancySettings settings, IAccessControl accessController) : base(accessController)
        {
            InitializeComponent();
            // The caller's object is used directly, not copied, so OK changes the caller's
            // settings in place.
            _settings = settings;
            _accessController = accessController;
            CustomInit();
        }

        public AdvancedRedundancySettings Settings
        {
            get { return _settings; }
        }

        protected override Button OkButton
        {
            get { return okButton; }
        }

        private void CustomInit()
        {
            UiUtils.SetValue(symbolCyclesNumeric, _settings.SymbolCycles);
            UiUtils.SetValue(eventCyclesNumeric, _settings.EventCycles);
            
            ignoreModbusCheck.Checked = _settings.IgnoreModbus;
            ignoreDnpCheck.Checked = _settings.IgnoreDnp;

            //
            // Display
            //
            Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            // Read-only when no controller was given or it denies EditRtuProperties.
            ReadOnlyMode = _accessController == null || !(_accessController.HasPermission(PermissionID.EditRtuProperties));
            if (ReadOnlyMode)
            {
                Text += " (Read Only)";
            }
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            // Casting the decimal truncates; the designer limits both controls to 1 through
            // 1,000,000. The settings are written before the read-only check, so only DialogResult
            // differs in read-only mode.
            _settings.SymbolCycles = (int) symbolCyclesNumeric.Value;
            _settings.EventCycles = (int) eventCyclesNumeric.Value;

            _settings.IgnoreModbus = ignoreModbusCheck.Checked;
            _settings.IgnoreDnp = ignoreDnpCheck.Checked;
            if (!ReadOnlyMode)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
