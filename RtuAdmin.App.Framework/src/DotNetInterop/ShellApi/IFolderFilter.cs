using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RtuAdmin.App.Framework.DotNetInterop.ShellApi
{
    /// <summary>
    ///     Must return 0 (S_OK) for those items that should appear in the dialog box, S_FALSE for those items that should
    ///     not be in the dialog box
    /// </summary>
    [ComImport]
    [Guid("9CC22886-DC8E-11d2-B1D0-00C04F8EEB3E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFolderFilter
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT instead of throwing. Returning 0 (S_OK) shows the
        /// item and S_FALSE hides it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ShouldShow([In] [MarshalAs(UnmanagedType.Interface)] object psf, IntPtr pidlFolder, IntPtr pidlItem);

        /// <summary>
        /// pgrfFlags receives the enumeration flags the shell uses when listing the folder. The
        /// return value is a raw HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetEnumFlags([In] [MarshalAs(UnmanagedType.Interface)] object psf, IntPtr pidlFolder, IntPtr phwnd,
            out uint pgrfFlags);
    }


    /// <summary>
    /// The dialog hands out this site, and the filter object is registered through SetFilter. The
    /// interface GUID must match the shell's exactly or the cast fails.
    /// </summary>
    [ComImport]
    [Guid("C0A651F5-B48B-11d2-B5ED-006097C686F6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFolderFilterSite
    {
        /// <summary>
        /// punk must be a COM object that implements IFolderFilter.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetFilter([In] [MarshalAs(UnmanagedType.Interface)] object punk);
    }
}
