/*
 * Provides a double-buffered ListView with a vertical gradient background that is redrawn as a
 * bitmap on every resize, and that repaints itself after each scroll. GradientTop and
 * GradientBottom hold ARGB values and take effect only at the next resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Sage.UI.WorkingArea
{
    #region Custom ListView

    public class CustomBackgroundListview : ListView
    {

        private const int WM_HSCROLL = 0x0114;
        private const int WM_VSCROLL = 0x0115;
        private int _GradientTop;
        private int _GradientBottom;

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public CustomBackgroundListview()
        {
            this.DoubleBuffered = true;
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Refresh runs after the default scroll handling so the background image is drawn
            // again over the scrolled area.
            if (m.Msg == WM_VSCROLL || m.Msg == WM_HSCROLL)
            {
                this.Refresh();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A collapsed list has no background to draw.
            if (this.Width <= 0 || this.Height <= 0)
                return;
            Bitmap bmp = new Bitmap(this.Width, this.Height);
            IntPtr hbmp = bmp.GetHbitmap();
            Image bmp2 = Image.FromHbitmap(hbmp);
            // The GDI bitmap is Windows's; elsewhere the handle is not a GDI object.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DeleteObject(hbmp);
            Graphics g = Graphics.FromImage(bmp2);
            Rectangle r = new Rectangle(0, 0, this.Width, this.Height);

            // ARGB integers; a value never set is 0, which Color.FromArgb turns into fully
            // transparent black.
            Color colorTop = Color.FromArgb(_GradientTop);
            Color colorBottom = Color.FromArgb(_GradientBottom);

            // An angle of 90 degrees runs the gradient from top to bottom.
            System.Drawing.Drawing2D.LinearGradientBrush b = new System.Drawing.Drawing2D.LinearGradientBrush(r, colorTop, colorBottom, 90f);
            g.FillRectangle(b, r);
            b.Dispose();
            Image previous = this.BackgroundImage;
            this.BackgroundImage = (Image)bmp2.Clone();
            if (previous != null)
                previous.Dispose();

            bmp.Dispose();
            bmp2.Dispose();
            g.Dispose();
        }

        public int GradientTop
        {
            set
            {
                _GradientTop = value;
            }
        }

        public int GradientBottom
        {
            set
            {
                _GradientBottom = value;
            }
        }

    }
    #endregion
}
