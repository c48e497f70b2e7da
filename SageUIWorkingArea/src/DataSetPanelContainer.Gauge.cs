/*
 * The browser of a data-set panel and its gauge. LoadDocument lets the one navigation it starts
 * through; it is called from worker threads, so it reaches the browser on the browser's own thread.
 * LoadGauge draws the gauge for the current size into an image file that the page shows; the shape
 * type is CircularFull (three quarters of a circle), CircularHalf or Linear, and the style
 * CleanWhite or CleanBlack.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Sage.UI.WorkingArea
{
    internal partial class DataSetPanelContainer
    {
        private static readonly string[] GaugeShapes = { "CircularFull", "CircularHalf", "Linear" };

        private WebBrowser Browser;
        private bool _LoadingDocument = false;
        /// <summary>
        /// Set only here, just before Navigate, so it is true from the moment LoadDocument starts a
        /// navigation.
        /// </summary>
        private OnLoadingCompleted c;
        private OnExecute d;

        /// <summary>
        /// The default type is the first known shape, CircularFull, and LoadGauge draws an unknown
        /// type that way too.
        /// </summary>
        private string _GaugeType = GaugeShapes[0];
        private string _GaugeStyle = "CleanWhite";
        private string _GaugeFile = null;
        private Cache _Cache;
        private float _ValueGauge;
        private float _MinValueGauge;
        private float _MaxValueGauge;
        private string _LabelGauge = "";
        private bool _ResizeGaugeStatus = false;

        public event OnLoadingCompleted LoadingCompleted
        {
            add { c += value; }
            remove { c -= value; }
        }

        public event OnExecute Execute
        {
            add { d += value; }
            remove { d -= value; }
        }

        public DataSetPanelContainer()
        {
            this.Browser = new WebBrowser();
            this.SuspendLayout();
            this.Browser.AllowWebBrowserDrop = false;
            this.Browser.Dock = DockStyle.Fill;
            this.Browser.IsWebBrowserContextMenuEnabled = false;
            this.Browser.MinimumSize = new Size(20, 20);
            this.Browser.Name = "Browser";
            this.Browser.TabStop = false;
            this.Browser.WebBrowserShortcutsEnabled = false;
            this.Browser.Navigating += new WebBrowserNavigatingEventHandler(this.Browser_Navigating);
            this.Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.Browser_DocumentCompleted);
            this.BackColor = SystemColors.ButtonFace;
            this.Controls.Add(this.Browser);
            this.Name = "DataSetPanelContainer";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Has the same signature as LoadDocument, so BeginInvoke can call it back on the browser's
        /// thread.
        /// </summary>
        private delegate void OnLoadDocument(string uri);

        public void LoadDocument(string uri)
        {
            if (Browser.InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once, so the worker thread does not
                // wait. The queued call runs LoadDocument again on the browser's thread, where
                // InvokeRequired is false.
                Browser.BeginInvoke(new OnLoadDocument(LoadDocument), uri);
                return;
            }
            _LoadingDocument = true;
            Browser.Navigate(uri);
        }

        public long BrowserWidth()
        {
            return Browser.Width;
        }

        #region Gauge

        /// <summary>
        /// Only stores the values; the gauge looks different only after the next LoadGauge. Any
        /// style other than CleanBlack draws the light version.
        /// </summary>
        public void InitializeGauge(string type, string style)
        {
            _GaugeType = type;
            _GaugeStyle = style;
        }

        public Cache Cache
        {
            get { return _Cache; }
            set { _Cache = value; }
        }

        public float ValueGauge
        {
            get { return _ValueGauge; }
            set { _ValueGauge = value; }
        }

        public float MinValueGauge
        {
            get { return _MinValueGauge; }
            set { _MinValueGauge = value; }
        }

        public float MaxValueGauge
        {
            get { return _MaxValueGauge; }
            set { _MaxValueGauge = value; }
        }

        public string LabelGauge
        {
            get { return _LabelGauge; }
            set { _LabelGauge = value ?? ""; }
        }

        /// <summary>
        /// Write-only; ResizeGauge redraws only while this is true.
        /// </summary>
        public bool ResizeGaugeStatus
        {
            set { _ResizeGaugeStatus = value; }
        }

        /// <summary>
        /// The index of the shape type among the known shapes; an unknown one counts as the first.
        /// </summary>
        public int ShapeTypeGauge
        {
            get { return Math.Max(0, Array.IndexOf(GaugeShapes, _GaugeType)); }
        }

        public void LoadGauge(string file)
        {
            _GaugeFile = file;
            // The image is 20 pixels smaller than the control each way, but never under 60 by 40.
            // For example, 300 by 150 gives 280 by 130, and 50 by 30 gives 60 by 40.
            int width = Math.Max(Width - 20, 60), height = Math.Max(Height - 20, 40);
            bool dark = _GaugeStyle == "CleanBlack";
            float range = _MaxValueGauge - _MinValueGauge;
            // The part of the range the value has reached, clamped to 0..1. With min 0 and max
            // 200, a value of 50 gives 0.25 and a value of 250 gives 1. Equal min and max give 0
            // instead of dividing by zero.
            float share = range == 0 ? 0 : Math.Max(0, Math.Min(1, (_ValueGauge - _MinValueGauge) / range));

            // The using blocks dispose every GDI+ object, even when Save throws.
            using (Bitmap image = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(image))
            using (Pen scale = new Pen(dark ? Color.DimGray : Color.Gainsboro, 12))
            using (Pen needle = new Pen(Color.SteelBlue, 12))
            using (Brush text = new SolidBrush(dark ? Color.White : Color.Black))
            using (Font font = new Font("Arial", 9f))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.Clear(dark ? Color.Black : Color.White);
                string caption = _LabelGauge + " " + _ValueGauge.ToString();
                // Index 2 of GaugeShapes is Linear.
                if (ShapeTypeGauge == 2)
                {
                    int y = height / 2;
                    g.DrawLine(scale, 10, y, width - 10, y);
                    // The filled line has the scale's length times share. With width 280 and share
                    // 0.25, it ends at 10 + 260 × 0.25 = 75.
                    g.DrawLine(needle, 10, y, 10 + (width - 20) * share, y);
                    g.DrawString(caption, font, text, 10, y + 10);
                }
                else
                {
                    // GDI+ measures angles clockwise from the positive x-axis. So the half circle
                    // starts at the left and sweeps over the top, and the full shape starts at the
                    // lower left and sweeps 270 degrees, leaving the bottom open.
                    float sweep = ShapeTypeGauge == 1 ? 180 : 270, start = ShapeTypeGauge == 1 ? 180 : 135;
                    // The half shape draws only the top half of its circle, so the circle may be
                    // twice the image height. At 280 by 130, the half circle is min(280, 260) − 20
                    // = 240 and the full one min(280, 130) − 20 = 110.
                    int size = Math.Min(width, ShapeTypeGauge == 1 ? height * 2 : height) - 20;
                    Rectangle bounds = new Rectangle((width - size) / 2, 10, size, size);
                    g.DrawArc(scale, bounds, start, sweep);
                    // A share of 0 would be an empty sweep, so no arc is drawn.
                    if (share > 0)
                        g.DrawArc(needle, bounds, start, sweep * share);
                    g.DrawString(caption, font, text, bounds.Left + size / 4, bounds.Top + size / 2 - 10);
                }
                // Overwrites the file each time it draws.
                image.Save(file, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Draws the gauge again for the new size once the page that shows it is built.
        /// </summary>
        public void ResizeGauge()
        {
            // Redraws only when enabled and when LoadGauge has already named a file that is still
            // on disk.
            if (_ResizeGaugeStatus && _GaugeFile != null && File.Exists(_GaugeFile))
            {
                LoadGauge(_GaugeFile);
                // Reloads the page so it shows the image just written.
                Browser.Refresh();
            }
        }

        #endregion
    }
}
