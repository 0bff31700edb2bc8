/*
 * Exposes the form through IMainView by explicitly implementing its members, each forwarding to
 * the form's own property or method, so code holding only an IMainView can read window state,
 * location, size and visibility, toggle Enabled and close the window. Three private delegate types
 * are declared alongside for calls taking a project path, password and save-as flag, a
 * KFResponseEventArgs, or a ToolboxProject with an IsaGrafDataSet.
 */
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Uploading;
using RtuAdmin.App.Utilities;
using RtuAdmin.Framework;
using RtuAdmin.Framework.Protocols;
using RtuAdmin.Users;
using NDependencyInjection;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Security;
using Zalnemex.Utilities;
using IxvoRio.NWorkflow;
using RtuAdmin.Dictionary;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.Framework.Protocols.SSH;

namespace RtuAdmin.App
{
    public partial class MainForm : Form, IMainView, IOwningWindow, IRtuLoader, IProjectStateListener,
                                    IChangeListener<IProject, LoadState>, IChangeListener<IProject, BusyStateId>,
                                    IDisplayer, IChangeListener<IAccessControl>, IChangeListener<IProject>, IChangeListener<ICurrentProjectService>
    {
        /// <summary>
        /// Inside an explicit implementation the unqualified name binds to the Form member, not
        /// this interface property, so there is no recursion.
        /// </summary>
        FormWindowState IMainView.WindowState {get{return WindowState;}}
        Point IMainView.Location {get{ return Location; }}
        Size IMainView.Size { get { return Size; } }
        bool IMainView.Visible { get{return Visible;} }
        /// <summary>
        /// Enabled is the only writable member; setting it false disables the form's child controls
        /// as well.
        /// </summary>
        bool IMainView.Enabled { get{ return Enabled;} set{ Enabled = value; } }

        void IMainView.Close()
        {
            // Form.Close raises FormClosing, whose handlers can cancel the close.
            Close();
        }

        #region Delegates

        private delegate void OpenProjectDelegate(string path, string projectPassword, bool saveAs);
        private delegate void KfResponseProcDelegate(KFResponseEventArgs e);
        private delegate void TreeDisplayDelegate(ToolboxProject project, IsaGrafDataSet isa);

        #endregion
    }
}
