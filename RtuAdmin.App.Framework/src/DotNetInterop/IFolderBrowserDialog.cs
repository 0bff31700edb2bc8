/*
 * Matches the members of the Windows Forms FolderBrowserDialog as an interface, including those it
 * inherits as a component and as a remotable object. ShowDialog returns the DialogResult and
 * optionally takes an owner window. SelectedPath holds the chosen folder, and RootFolder sets
 * where browsing starts.
 */
using System;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Windows.Forms;

namespace RtuAdmin.App.Framework.DotNetInterop
{
    public interface IFolderBrowserDialog
    {
        event EventHandler HelpRequest;
        event EventHandler Disposed;
        IContainer Container { get; }
        string Description { get; set; }
        Environment.SpecialFolder RootFolder { get; set; }
        string SelectedPath { get; set; }
        bool ShowNewFolderButton { get; set; }
        ISite Site { get; set; }
        object Tag { get; set; }
        ObjRef CreateObjRef(Type requestedType);
        void Dispose();
        object GetLifetimeService();
        object InitializeLifetimeService();
        void Reset();
        DialogResult ShowDialog();
        DialogResult ShowDialog(IWin32Window owner);
    }
}
