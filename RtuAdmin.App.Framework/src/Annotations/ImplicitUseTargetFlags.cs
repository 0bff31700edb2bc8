using System;

namespace RtuAdmin.App.Framework.Annotations
{
    /// <summary>
    ///     Specify what is considered to be used implicitly when marking type or member as used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        ///     Default behavior: the entity itself.
        /// </summary>
        Default = Itself,

        /// <summary>
        ///     The entity itself.
        /// </summary>
        Itself = 1,

        /// <summary>
        ///     Only its members.
        /// </summary>
        Members = 2,

        /// <summary>
        ///     The entity itself plus its members.
        /// </summary>
        WithMembers = Itself | Members
    }
}
