using System.Windows.Forms;

namespace RtuAdmin.App.Framework.ErrorValidation
{
    /// <summary>
    /// Validates the 'Value' of the control:  TextBox.Text etc.
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// The control whose value is checked. Evaluate reads its current state.
        /// </summary>
        Control Control { get; }

        void Evaluate();
    }
}
