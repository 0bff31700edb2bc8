/*
 * Shell folder filter that shows every folder and only those files whose parsing name ends in one
 * of ValidExtension, ignoring case. ShouldShow asks the shell folder for the item's name and
 * attributes, then returns S_OK to show it or S_FALSE to hide it. GetEnumFlags asks for both
 * folders and non-folders.
 */
using System;
using System.Runtime.InteropServices;

namespace RtuAdmin.App.Framework.DotNetInterop.ShellApi {
    [ComVisible(true), Guid( "3766C955-DA6F-4fbc-AD36-311E342EF180" ) ]
    public class FilterByExtension : IFolderFilter {
        private const int S_OK = 0;
        private const int S_FALSE = 1;
        private const uint SHCONTF_FOLDERS = 0x0020;
        private const uint SHCONTF_NONFOLDERS = 0x0040;

        public string[ ] ValidExtension;

        public int ShouldShow( object psf, IntPtr pidlFolder, IntPtr pidlItem ) {
            var shellFolder = (IShellFolder)psf;
            ShellApi.STRRET result;
            uint _Attribute = (uint)(SFGAOF.SFGAO_FOLDER);
            shellFolder.GetDisplayNameOf( pidlItem, (uint)SHGNO.SHGDN_NORMAL | (uint)SHGNO.SHGDN_FORPARSING, out result );
            string fileName;
            ShellApi.StrRetToBSTR( ref result, IntPtr.Zero, out fileName );
            IntPtr[ ] Pidl = new[ ] { pidlItem };
            // _Attribute is in and out: it starts as the folder mask, and the call leaves the
            // folder bit set only when the item is a folder.
            shellFolder.GetAttributesOf( 1, Pidl, ref _Attribute );
            if ( (_Attribute & (uint)(SFGAOF.SFGAO_FOLDER)) == (uint)(SFGAOF.SFGAO_FOLDER) ) {
                return S_OK;
            }
            for ( int i = 0; i < ValidExtension.Length; i++ ) {
                // With ValidExtension {"txt"}, the name "C:\Docs\Note.Txt" upper-cases to end with
                // ".TXT" and is shown.
                if ( fileName.ToUpper().EndsWith( "."+ValidExtension[i].ToUpper() ) ) {
                    return S_OK;
                }
            }
         return S_FALSE;
        }

        public int GetEnumFlags( object psf, IntPtr pidlFolder, IntPtr phwnd, out uint pgrfFlags ) {
            pgrfFlags = SHCONTF_NONFOLDERS|SHCONTF_FOLDERS;
            return S_OK;
        }
    }
}
