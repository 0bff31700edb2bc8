using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RtuAdmin.App
{
    /// <summary>
    /// A navigation button of the main window's left pane: an image and a caption that switch the
    /// window to its mode. The button of the current mode is drawn selected.
    /// </summary>
    public class WunderButton : UserControl
    {
        private Image _image;
        private string _wunderText = "";
        private bool _selected;
        private bool _hot;

        public WunderButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                     ControlStyles.UserPaint, true);
            Cursor = Cursors.Hand;
            Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
        }

        public MainFormMode Mode { get; set; }

        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                Invalidate();
            }
        }

        public string WunderText
        {
            get { return _wunderText; }
            set
            {
                _wunderText = value ?? "";
                Invalidate();
            }
        }

        /// <summary>
        /// Draws the button selected or not; with redraw it is repainted at once.
        /// </summary>
        public void SetBackground(bool selected, bool redraw)
        {
            _selected = selected;
            Invalidate();
            if (redraw)
            {
                Update();
            }
        }

        public void SetBackground(bool selected)
        {
            SetBackground(selected, false);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _hot = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _hot = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            ToolboxApplication.RootForm.WunderButtonClicked(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = ClientRectangle;
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            Color top = _selected ? SystemColors.GradientActiveCaption : SystemColors.Control;
            Color bottom = _selected ? SystemColors.ActiveCaption : (_hot ? SystemColors.ControlLight : SystemColors.ControlDark);
            using (var brush = new LinearGradientBrush(bounds, top, bottom, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, bounds);
            }
            e.Graphics.DrawLine(SystemPens.ControlDarkDark, 0, 0, bounds.Width, 0);

            int x = 4;
            if (_image != null)
            {
                int size = Math.Min(_image.Height, bounds.Height - 4);
                e.Graphics.DrawImage(_image, x, (bounds.Height - size) / 2, size, size);
                x += size + 4;
            }
            TextRenderer.DrawText(e.Graphics, _wunderText, Font, new Rectangle(x, 0, bounds.Width - x, bounds.Height), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}
