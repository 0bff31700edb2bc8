/*
 * Base WinForms tree node for the project tree, with owner drawing and an optional spinning-circle
 * animation. Draw(DrawTreeNodeEventArgs) stores the node's visibility, bounds, colours and
 * expanded state in fields, choosing highlight colours when the node is selected. It then paints
 * the icon, text, expander and up to four indicator bitmaps. The animation thread reads those
 * stored fields to draw the next circle frame every 150 ms, until StopAnimateThread clears the
 * thread field or the root form is hidden. Data lives in Tag, and setting it rebuilds the context
 * menu and tooltip. Subclasses override the menu, selection, tooltip and child-node factory
 * methods.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Properties;
using RtuAdmin.Dictionary;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.ProjectTree
{
    public class TBTreeNode : TreeNode
    {
        /// <summary>
        /// The six animation frames, cycled by TurnCircleImage.
        /// </summary>
        private static readonly Bitmap[] _circles = {Resources.circle1, Resources.circle2, Resources.circle3, Resources.circle4, Resources.circle5, Resources.circle6};
        protected readonly IAccessControl AccessControl;
        /// <summary>
        /// Four indicator slots. Slot i is drawn at the node bounds plus (_indicatorX[i],
        /// _indicatorY[i]); for example, slot 0 sits 16 px left of and 8 px below the node's
        /// top-left corner.
        /// </summary>
        protected readonly Bitmap[] Indicators = new Bitmap[4];
        protected readonly int[] _indicatorX = {-16, -16, -8, -8};
        protected readonly int[] _indicatorY = {8, 0, 8, 0};
        protected readonly IDispatcher Dispatcher;
        protected readonly ILogger Logger;
        /// <summary>
        /// Offset of the animation frame from the node's bounds.
        /// </summary>
        protected int AnimateX = -8;
        protected int AnimateY = 8;
        private Thread _animateThread;
        private Pen _backgroundPen;
        private Rectangle _bounds;
        private Color _drawBackColor;
        private bool _drawExpanded;
        private Color _drawForeColor;
        private int _imageCounter;
        private bool _isVisible;

        public ICurrentContextService ContextService { get; set; }

        public TBTreeNode(string name, IAccessControl accessControl, ICurrentContextService currentContextService, IDispatcher dispatcher, ILogger logger)
            : base(name)
        {
            ContextService = currentContextService;
            // Asserts that the constructor runs on the UI thread, where WinForms nodes must be
            // created.
            RtuAdminProgram.AssertIsRunningInUiThread();

            Name = name;
            AccessControl = accessControl;
            Dispatcher = dispatcher;
            Logger = logger;

            NoPropertiesDialog = true; // Default to no properties menu item.
        }

        public TreeNodeData Data
        {
            // Tag must hold a TreeNodeData or be null; any other object makes the cast throw.
            get { return (TreeNodeData)Tag; }
            set
            {
                Tag = value;
                // The strip returned here is not used, because the base MakeContextMenuStrip
                // assigns ContextMenuStrip itself.
                MakeContextMenuStrip();
                UpdateToolTip();
            }
        }

        public virtual int GroupId => 0;

        /// <summary>
        /// Reads Data.NodeID, so Data must be set before Id is read.
        /// </summary>
        public virtual int Id => Data.NodeID;

        public ToolboxProject Project => Data.Project;

        public bool Visible
        {
            // Returns the visibility stored during the last Draw, not the live IsVisible.
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        public bool NoPropertiesDialog { get; protected set; }

        public void ClearAnimateImage()
        {
            Graphics g = TreeView.CreateGraphics();

            if (_backgroundPen == null)
            {
                // The pen is created once from the BackColor of the first call and then reused.
                _backgroundPen = new Pen(new SolidBrush(BackColor));
            }

            // Outlines a 16x16 square at AnimateX and AnimateY in tree coordinates.
            g.DrawRectangle(_backgroundPen, AnimateX, AnimateY, 16, 16);
        }

        public virtual void Draw(DrawTreeNodeEventArgs e)
        {
            // Turns off default painting for this node so the tree draws only what Draw(Graphics)
            // paints.
            e.DrawDefault = false;

            _isVisible = IsVisible;
            _bounds = Bounds;
            _drawForeColor = ForeColor;
            _drawBackColor = BackColor;
            _drawExpanded = IsExpanded;

            if (IsSelected)
            {
                // A selected node uses highlight colours while the tree has focus, and the lighter
                // control colours when it does not.
                if (TreeView.Focused)
                {
                    _drawForeColor = SystemColors.HighlightText;
                    _drawBackColor = SystemColors.Highlight;
                }
                else
                {
                    _drawForeColor = SystemColors.ControlText;
                    _drawBackColor = SystemColors.ControlLight;
                }
            }

            // Painting uses the fields just stored; the animation thread's final redraw also reads
            // them.
            Draw(e.Graphics);
        }

        public virtual string FinishEditing(string userText)
        {
            return userText;
        }

        public virtual ContextMenuStrip MakeContextMenuStrip()
        {
            // A new strip is built on every call, so its items always reflect the current state.
            ContextMenuStrip = new ContextMenuStrip();
            var addProject = new ToolStripMenuItem("&New Project", Resources.project, NewProject);
            ContextMenuStrip.Items.Clear();
            ContextMenuStrip.Items.Add(addProject);

            return ContextMenuStrip;
        }

        public SeFtaTreeNode NewFTATreeNode(ISeFtaModel fta)
        {
            return NewFTATreeNode(fta, true);
        }

        /// <summary>
        /// The base node cannot create FTA child nodes; only overrides return a node.
        /// </summary>
        public virtual SeFtaTreeNode NewFTATreeNode(ISeFtaModel fta, bool select) { return null; }

       
        public RtuTreeNode NewRtuTreeNode(Rtu rtu)
        {
            return NewRtuTreeNode(rtu, true);
        }

        /// <summary>
        /// The base node cannot create RTU child nodes; only overrides return a node.
        /// </summary>
        public virtual RtuTreeNode NewRtuTreeNode(Rtu rtu, bool select) { return null; }
        public virtual void OpenProperties() { }

        public virtual void OnSelection()
        {
            Logger.Info("Selected");
            TreeView.LabelEdit = false;

            if (ToolboxApplication.RootForm?.DictionaryCtrl != null)
            {
                ToolboxApplication.RootForm.DictionaryCtrl.DictionaryTable.UnselectAllRows();
            }

            // The context menu is rebuilt each time the node is selected.
            ContextMenuStrip = MakeContextMenuStrip();
        }

        public void Remove()
        {
            // Clearing the thread field first lets the animation loop end on its next check.
            StopAnimateThread();

            // The removal from the tree is run through the node's dispatcher.
            Dispatcher.Invoke(() => base.Remove());
        }

        public void StartAnimateThread()
        {
            // Each call starts a new thread and replaces the stored reference.
            _animateThread = new Thread(AnimateThread) { Name = "TBTreeNode.AnimateThread" };
            _animateThread.Start();
        }

        public void StopAnimateThread()
        {
            // Stopping only clears the field. The thread sees it within one 150 ms cycle, finishes
            // its loop and does a final redraw.
            _animateThread = null;
        }

        public virtual void UpdateToolTip() { }

        private byte Brighten(byte rgb)
        {
            // Integer scaling by 1.5 clamped to 255: 100 gives 150, and 200 gives 300, which
            // clamps to 255.
            var value = rgb * 3 / 2;
            return (byte)(value > 255 ? 255 : value);
        }

        private void AnimateThread()
        {
            // One Graphics object is created for the tree and used for the whole life of the
            // thread.
            Graphics g = TreeView.CreateGraphics();

            while (_animateThread != null && ToolboxApplication.RootForm.Visible)
            {
                try
                {
                    // Drawing exceptions are swallowed so the loop keeps running.
                    TurnCircleImage(g);
                }
                catch
                {
                }

                Thread.Sleep(150);
            }

            // The final redraw happens only while the root form is still visible.
            if (ToolboxApplication.RootForm.Visible)
            {
                // Redraw the node to get rid of any leftover pending icon animations.
                Draw(g);
            }
        }

        private void Draw(Graphics g)
        {
            try
            {
                TreeView tree = TreeView;
                // Painting is skipped if the node has no tree, the node or tree is hidden, or
                // ImageIndex is outside the tree's image list.
                if (tree != null && _isVisible && tree.Visible && tree.ImageList != null && tree.ImageList.Images.Count > ImageIndex)
                {
                    Image image = tree.ImageList.Images[ImageIndex];

                    // The icon is drawn 16 px left of the text bounds, and the expander sign 32 px
                    // left.
                    g.DrawImage(image, _bounds.X - 16, _bounds.Y);
                    // The padding spaces keep the highlight background from touching the text.
                    string text = " " + Text + " ";
                    var boundRect = new Rectangle(_bounds.X + 3, _bounds.Y, _bounds.Width, _bounds.Height);

                    TextRenderer.DrawText(g, text, tree.Font, boundRect, _drawForeColor, _drawBackColor);

                    if (Nodes.Count > 0)
                    {
                        Bitmap bitMap = _drawExpanded ? Resources.minus : Resources.plus;
                        g.DrawImage(bitMap, _bounds.X - 32, _bounds.Y + 4);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        if (Indicators[i] != null)
                        {
                            g.DrawImage(Indicators[i], _bounds.X + _indicatorX[i], _bounds.Y + _indicatorY[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void NewProject(object sender, EventArgs e)
        {
            ToolboxApplication.RootForm.NewProject();
        }

        private void TurnCircleImage(Graphics g)
        {
            if (_isVisible && _animateThread != null && g != null)
            {
                // The counter wraps from 6 back to 0. Starting at 0, frames are drawn in the order
                // 1, 2, 3, 4, 5, 0, and so on.
                _imageCounter++;
                if (_imageCounter > 5)
                {
                    _imageCounter = 0;
                }
                if (_imageCounter >= 0 && _imageCounter < _circles.Length)
                {
                    g.DrawImage(_circles[_imageCounter], _bounds.X + AnimateX, _bounds.Y + AnimateY);
                }
            }
        }

        protected void RefreshImage()
        {
            if (IsVisible)
            {
                Rectangle bounds = Bounds;
                // Invalidates the 32 px strip to the left of the node that holds the expander and
                // the icon.
                var rect = new Rectangle(bounds.X - 32, Bounds.Y, 32, Bounds.Height);
                TreeView.Invalidate(rect);
            }
        }

        protected void Refresh()
        {
            if (TreeView != null && _isVisible)
            {
                Rectangle bounds = Bounds;
                // Invalidates from 32 px left of the node to 16 px past its right edge, covering
                // the expander, icon, text and right-hand indicators.
                var rect = new Rectangle(bounds.X - 32, Bounds.Y, Bounds.Width + 48, Bounds.Height);
                TreeView.Invalidate(rect);
            }
        }
    }
}
