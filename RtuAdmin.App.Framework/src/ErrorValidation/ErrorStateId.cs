namespace RtuAdmin.App.Framework.ErrorValidation
{
    /// <summary>
    /// Whether a form's inputs hold errors.
    /// </summary>
    public enum ErrorStateId
    {
        NoErrors = 0,
        HasErrors = 1,
        Clear = NoErrors,
        Error = HasErrors
    }
}
