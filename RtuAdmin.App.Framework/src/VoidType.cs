namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// NoValue (also named Null) is the only value, usable as a type argument where no result is carried.
    /// </summary>
    public enum VoidType
    {
        NoValue = 0,
        Null = NoValue
    }
}
