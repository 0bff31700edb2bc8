using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RtuAdmin.App.Framework.DotNetInterop.ShellApi
{
    /// <summary>
    ///     Must be implemented by COM components that provide sub-allocation and memory management services for all Shell
    ///     objects.
    /// </summary>
    [ComImport]
    [Guid("00000002-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMalloc
    {
        /// <summary>
        /// With PreserveSig the native pointer comes back as an IntPtr. A zero return means the
        /// allocation failed, and nothing is thrown in that case.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr Alloc(uint cb); // note: this must NOT return void* or bad things happen!!

        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr Realloc(IntPtr pv, uint cb);

        /// <summary>
        /// Frees memory the shell allocated, such as PIDLs. It must only be given pointers that
        /// came from this allocator.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void Free(IntPtr pv);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetSize(IntPtr pv);

        /// <summary>
        /// Returns 1 if this allocator allocated pv, 0 if it did not, and -1 if it cannot tell.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        short DidAlloc(IntPtr pv);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void HeapMinimize();
    }
}
