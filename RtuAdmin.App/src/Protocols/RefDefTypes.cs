namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// ISaGRAF reference definition types; each value is the type number in its name.
    /// </summary>
    public enum RefDefTypes
    {
        T56INT_R = 56,
        T57INT_RW = 57
    }
}
