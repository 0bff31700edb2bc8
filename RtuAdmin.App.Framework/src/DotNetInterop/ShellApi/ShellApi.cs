using System;
using System.Runtime.InteropServices;

namespace RtuAdmin.App.Framework.DotNetInterop.ShellApi
{
    /// <summary>
    /// The Windows shell functions and structures the folder filter and the recent-documents list
    /// use.
    /// </summary>
    public static class ShellApi
    {
        /// <summary>
        /// A display name returned by the shell: a string pointer, an offset into the item id, or
        /// the characters themselves.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 264)]
        public struct STRRET
        {
            [FieldOffset(0)] public uint uType;
            [FieldOffset(4)] public IntPtr pOleStr;
            [FieldOffset(4)] public uint uOffset;
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrRetToBSTR(ref STRRET pstr, IntPtr pidl,
                                              [MarshalAs(UnmanagedType.BStr)] out string pbstr);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern void SHAddToRecentDocs(uint uFlags, string pv);

        [DllImport("shell32.dll")]
        public static extern void SHAddToRecentDocs(uint uFlags, IntPtr pv);
    }

    /// <summary>
    /// Attributes of shell items.
    /// </summary>
    [Flags]
    public enum SFGAOF : uint
    {
        SFGAO_FOLDER = 0x20000000
    }

    /// <summary>
    /// Forms of display name asked of the shell.
    /// </summary>
    [Flags]
    public enum SHGNO : uint
    {
        SHGDN_NORMAL = 0x0000,
        SHGDN_FORPARSING = 0x8000
    }
}
