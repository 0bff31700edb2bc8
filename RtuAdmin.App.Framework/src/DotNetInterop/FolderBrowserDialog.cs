/*
 * Wraps the Windows Forms folder picker behind IFolderBrowserDialog so that callers can depend on
 * an interface. A subsystem builder registers both the raw dialog and the wrapper with the
 * dependency-injection container. The wrapper passes each property, method and event to the inner
 * dialog. It adds only a default description and an info log entry each time the dialog is shown.
 */
using System;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DotNetInterop
{
    public class FolderBrowserBuilder : ISubsystemBuilder
    {
        /// <summary>
        /// Both registrations are needed: the wrapper's constructor takes the concrete Windows
        /// Forms dialog, so the container must be able to make one before it can supply
        /// IFolderBrowserDialog.
        /// </summary>
        public void Build(ISystemDefinition system)
        {
            system.HasFactory<System.Windows.Forms.FolderBrowserDialog>().Provides<System.Windows.Forms.FolderBrowserDialog>();
            system.HasFactory<DotNetInterop.FolderBrowserDialog>().Provides<IFolderBrowserDialog>();
        }
    }

    public class FolderBrowserDialog : IFolderBrowserDialog
    {
        private readonly System.Windows.Forms.FolderBrowserDialog _inner;
        private readonly ILogger _logger;

        /// <summary>
        /// The logger is narrowed to a child named "BrowseFolder" for this dialog's entries. The
        /// description set here is only a default, and callers can replace it through Description
        /// after construction.
        /// </summary>
        public FolderBrowserDialog(System.Windows.Forms.FolderBrowserDialog inner, ILogger logger)
        {
            _inner = inner;
            _logger = logger.GetChild("BrowseFolder");
            _inner.Description = "Select folder to were report will be saved.";
        }

        public IContainer Container
        {
            get { return _inner.Container; }
        }

        public string Description
        {
            get { return _inner.Description; }
            set { _inner.Description = value; }
        }

        public Environment.SpecialFolder RootFolder
        {
            get { return _inner.RootFolder; }
            set { _inner.RootFolder = value; }
        }

        public string SelectedPath
        {
            get { return _inner.SelectedPath; }
            set { _inner.SelectedPath = value; }
        }

        public bool ShowNewFolderButton
        {
            get { return _inner.ShowNewFolderButton; }
            set { _inner.ShowNewFolderButton = value; }
        }

        public ISite Site
        {
            get { return _inner.Site; }
            set { _inner.Site = value; }
        }

        public object Tag
        {
            get { return _inner.Tag; }
            set { _inner.Tag = value; }
        }

        public ObjRef CreateObjRef(Type requestedType)
        {
            return _inner.CreateObjRef(requestedType);
        }

        public void Dispose()
        {
            _inner.Dispose();
        }

        public object GetLifetimeService()
        {
            return _inner.GetLifetimeService();
        }

        public object InitializeLifetimeService()
        {
            return _inner.InitializeLifetimeService();
        }

        public void Reset()
        {
            _inner.Reset();
        }

        /// <summary>
        /// Both ShowDialog overloads log "Show" before the modal call, so the entry is written even
        /// if showing the dialog throws.
        /// </summary>
        public DialogResult ShowDialog()
        {
            _logger.Info("Show");
            return _inner.ShowDialog();
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            _logger.Info("Show");
            return _inner.ShowDialog(owner);
        }

        /// <summary>
        /// Handlers are attached to and removed from the inner dialog itself, so the sender they
        /// receive is the wrapped Windows Forms object, not this wrapper.
        /// </summary>
        public event EventHandler Disposed
        {
            add { _inner.Disposed += value; }
            remove { _inner.Disposed -= value; }
        }

        public event EventHandler HelpRequest
        {
            add { _inner.HelpRequest += value; }
            remove { _inner.HelpRequest -= value; }
        }
    }
}
