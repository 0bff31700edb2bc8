using System;

namespace RtuAdmin.App.Framework.Annotations
{
    /// <summary>
    ///     Specify the details of implicitly-used symbols.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        ///     Default behavior
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        ///     The entity is accessed (used)
        /// </summary>
        Access = 1,

        /// <summary>
        ///     The property is assigned
        /// </summary>
        Assign = 2,

        /// <summary>
        ///     The entity is instantiated with a fixed constructor signature
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        ///     The entity is instantiated without a fixed constructor signature
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }
}
