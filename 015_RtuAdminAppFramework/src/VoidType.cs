namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// NoValue is the only member, usable as a type argument where no result is carried.
    /// </summary>
    public enum VoidType
    {
        NoValue = 0
    }
}
