namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Strength bands of PasswordStrengthAlgorithm2.
    /// </summary>
    public enum PasswordStrengthLevel2
    {
        Unknown,
        TooShort,
        VeryWeak,
        Weak,
        Good,
        Strong,
        VeryStrong
    }
}
