namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Strength bands of PasswordStrengthAlgorithm; None and Unknown both mean no password yet.
    /// </summary>
    public enum PasswordStrengthLevel
    {
        None = 0,
        Unknown = None,
        TooShort,
        VeryWeak,
        Weak,
        Low,
        Fair,
        Better,
        Medium,
        Good,
        Strong,
        VeryString
    }
}
