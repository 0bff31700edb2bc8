using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RtuAdmin.App.Framework.DotNetInterop.ShellApi
{
    /// <summary>
    ///     IShellFolder interface (all methods)
    /// </summary>
    [ComImport]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellFolder
    {
        //Translates a file object's or folder's display name into an item identifier list.
        //Return value: error code, if any
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ParseDisplayName(
            [In] IntPtr hwnd,
            [In] IntPtr pbc,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName,
            ref uint pchEaten,
            out IntPtr ppidl,
            ref uint pdwAttributes);

        //Allows a client to determine the contents of a folder by creating an item identifier enumeration object and returning its IEnumIDList interface.
        //Return value: error code, if any
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int EnumObjects(
            [In] IntPtr hwnd,
            [In] int grfFlags,
            out IntPtr ppenumIDList);

        //Retrieves an IShellFolder object for a subfolder.
        //Return value: error code, if any
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BindToObject(
            [In] IntPtr pidl,
            [In] IntPtr pbc,
            [In] [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            out IntPtr ppv);

        //Requests a pointer to an object's storage interface. 
        //Return value: error code, if any
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BindToStorage(
            [In] IntPtr pidl,
            [In] IntPtr pbc,
            [In] [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            out IntPtr ppv);

        //Determines the relative order of two file objects or folders, given their item identifier lists.
        //Return value: If this method is successful, the CODE field of the HRESULT contains one of the following values 
        //(the code can be retrived using the helper function GetHResultCode): 
        //   Negative A negative return value indicates that the first item should precede the second (pidl1 &lt; pidl2). 
        //   0 A return value of 0 indicates that the two items are the same (pidl1 = pidl2). 
        //   Positive A positive return value indicates that the first item should follow the second (pidl1 &gt; pidl2).  
        //If the method fails, it can return a COM error value.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CompareIDs(
            [In] int lParam, // Currently 0 - 1, 2, 3 ("the first three bits of a SHCOLSTATEF value. These bits determine whether column is the one used to sort the right pane in a Microsoft Windows Explorer view") and SHCIDS_ALLFIELDS (0x80000000) that "indicates pidl1 should be compared with pidl2 based on all information in the item identifier list". 
            [In] IntPtr pidl1,
            [In] IntPtr pidl2);

        //Requests an object that can be used to obtain information from or interact with a folder object.
        //Return value: error code, if any
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateViewObject(
            [In] IntPtr hwndOwner,
            [In] [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            out IntPtr ppv);

        //Retrieves the attributes of one or more file objects or subfolders. 
        //Return value: If this method is successful, the CODE field of the HRESULT contains one of the following values 
        //(the code can be retrived using the helper function GetHResultCode): 
        //   Windows XP and Windows 2000 When the method returns, the rgfInOut parameter 
        //                               contains a set of bit flags that conforms to the 
        //                               mask specified by dwAttrMask. Use the GetHResultCode function to retrieve the 
        //                               CODE field of the HRESULT. 
        //   Windows NT and Windows 98/95 The return value contains a combination of bit 
        //                                flags that represent the attributes that all of the 
        //                                specified items have in common (the logical AND of 
        //                                all the attributes). 
        //If the method fails, it can return a COM error value.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetAttributesOf(
            uint cidl,
            [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] apidl,
            ref uint rgfInOut);

        //Retrieves an OLE interface that can be used to carry out actions on the specified file objects or folders.
        //Return value: error code, if any
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetUIObjectOf(
            [In] IntPtr hwndOwner,
            uint cidl,
            [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] apidl,
            [In] [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            [In] [Out] ref uint rgfReserved,
            out IntPtr ppv);

        //Retrieves the display name for the specified file object or subfolder.
        //Return value: error code, if any
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDisplayNameOf(
            [In] IntPtr pidl,
            uint uFlags,
            out ShellApi.STRRET pName);

        //Sets the display name of a file object or subfolder, changing the item identifier in the process.
        //Return value: error code, if any
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetNameOf(
            [In] IntPtr hwnd,
            [In] IntPtr pidl,
            [In] [MarshalAs(UnmanagedType.LPWStr)] string pszName,
            uint uFlags,
            out IntPtr ppidlOut);
    }
}
