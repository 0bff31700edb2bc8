/*
 * Shows a borderless, topmost about window drawn entirely from a bitmap: the brand's about image
 * with its RTF text painted on, or a built-in image when the brand has none. The bitmap is pushed
 * to a layered window through native GDI calls and centred on the primary screen, and a click or
 * key press closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


using RtuAdmin;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;



namespace RtuAdmin.App.Views
{
  internal class AboutForm : Form
  {
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_APPWINDOW = 0x00040000;
    private const int WS_EX_TOOLWINDOW = 0x00000080;
    public AboutForm()
    {
      SuspendLayout();
      Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
      Bitmap bm = ToolboxApplication.Brand.AboutBitmap;
      Graphics g = bm != null ? Graphics.FromImage(bm) : null;

      if (bm == null)
      {
        bm = Properties.Resources.AboutBox;
      }
      else
      {
        Rectangle rAbout = ToolboxApplication.Brand.AboutRectangle;
        // The pixel at the text rectangle's top-left corner is used as the background colour for
        // the RTF drawing.
        Color clrBackColor = bm.GetPixel(rAbout.X, rAbout.Y);

        string rtf = ToolboxApplication.Brand.AboutText;
        try
        {
          // A drawing failure is not fatal: the exception message is painted onto the image
          // instead.
          var rect = OneHundredControl.ResizeRect(rAbout);
          Utilities.RtfDrawer.DrawRtfText(g, rtf, rect, clrBackColor);
        }
        catch (System.Exception ex)
        {
          using (Font font = new Font("Arial", 12.0f))
          {
            Brush brush = Brushes.Black;
            g.DrawString("Error in about.rtf:" + ex.Message, font, brush, (PointF)new PointF(50, 100));
          }
        }
      }


      if (bm == null)
      {
        Close();
      }

      this.FormBorderStyle = FormBorderStyle.None;
      this.ShowInTaskbar = false;

      // Set the form size:
      this.Size = new Size(bm.Size.Width, bm.Size.Height);
      TopMost = true;

      Click += AboutForm_Close;
      KeyPress += AboutForm_Close;
      
      if (bm != null)
        {
          IntPtr screenDc = AboutFormGDI.GetDC(IntPtr.Zero);
          IntPtr memDc = AboutFormGDI.CreateCompatibleDC(screenDc);

          IntPtr hBitmap = IntPtr.Zero;
          IntPtr hOldBitmap = IntPtr.Zero;

          try
          {
            // Color.FromArgb(0) gives a fully transparent background, which matters only where the
            // bitmap has transparent pixels.
            hBitmap = bm.GetHbitmap(Color.FromArgb(0));
 
            hOldBitmap = AboutFormGDI.SelectObject(memDc, hBitmap);

            var bitMapSize = new AboutFormGDI.Size(bm.Size.Width, bm.Size.Height);
            var oLocation = new AboutFormGDI.Point(0, 0);
            // Centred by hand, so a 1920 by 1080 screen and a 600 by 400 image give (660, 340).
            var wndLocation = new AboutFormGDI.Point((Screen.PrimaryScreen.Bounds.Width - bm.Size.Width)/2,
                                       (Screen.PrimaryScreen.Bounds.Height - bm.Size.Height)/2);

            // SourceConstantAlpha 240 of 255 makes the whole image slightly translucent.
            var member = new AboutFormGDI.BLENDFUNCTION
            {
              BlendOp = (byte)0,
              BlendFlags = 0,
              SourceConstantAlpha = 240,
              AlphaFormat = (byte)1
            };


            int styleIndex = AboutFormGDI.GetWindowLong(Handle, GWL_EXSTYLE);
            // The tool-window style is OR-ed into the existing styles, keeping the form off the
            // taskbar and out of the Alt+Tab list.
            AboutFormGDI.SetWindowLong(Handle, GWL_EXSTYLE, styleIndex | WS_EX_TOOLWINDOW);

            AboutFormGDI.UpdateLayeredWindow(Handle, screenDc, ref wndLocation, ref bitMapSize, memDc, ref oLocation, 0, ref member, 2);



          }
          finally
          {
            // Runs even if a native call throws; the old bitmap is reselected before the new one
            // is deleted, because GDI does not free a bitmap still selected into a DC.
            AboutFormGDI.ReleaseDC(IntPtr.Zero, screenDc);
            if (hBitmap != IntPtr.Zero)
            {
              AboutFormGDI.SelectObject(memDc, hOldBitmap);
              AboutFormGDI.DeleteObject(hBitmap);
            }
            AboutFormGDI.DeleteDC(memDc);
          }
        }

      ResumeLayout(false);

      this.StartPosition = FormStartPosition.CenterParent;
    }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        cp.ExStyle |= 0x00080000;
        return cp;
      }
    }

    private void AboutForm_Close(object sender, EventArgs e)
    {
      Close();
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // AboutForm
      // 
      this.ClientSize = new System.Drawing.Size(292, 266);
      this.ControlBox = false;
      this.Name = "AboutForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.ResumeLayout(false);

    }
  }
}
