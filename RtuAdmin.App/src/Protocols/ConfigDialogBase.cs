/*
 * Base form for configuration dialogs that can be switched into a read-only mode, in which the
 * subclass's OK button is disabled and a helper puts the dialog's controls into a read-only state.
 */
using System.ComponentModel;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// The attribute maps ConfigDialogBase to Form for type description, so code that must create
    /// or reflect this abstract form gets a Form instead.
    /// </summary>
    [TypeDescriptionProvider(typeof(AbstractControlDescriptionProvider<ConfigDialogBase, Form>))]
    public abstract class ConfigDialogBase : Form
    {
        protected readonly IAccessControl AccessController;
        private bool _readOnlyMode;
        private readonly DialogReadOnlyModeHelper _readOnlyHelper;

        protected ConfigDialogBase(IAccessControl accessController)
        {
            AccessController = accessController;
            _readOnlyHelper = new DialogReadOnlyModeHelper(this);
        }

        protected ConfigDialogBase()
        {
        }

        public bool ReadOnlyMode
        {
            get { return _readOnlyMode; }
            set
            {
                // Setting the current value again does nothing, so the helper runs only when the
                // value really changes.
                if (_readOnlyMode != value)
                {
                    _readOnlyMode = value;
                    OkButton.Enabled = !value;
                    if (value)
                    {
                        _readOnlyHelper.SetControlsToReadOnlyMode();
                    }
                    else
                    {
                        _readOnlyHelper.ClearReadOnlyMode();
                    }
                }
            }
        }

        protected abstract Button OkButton { get;}
    }
}
