/*
 * Shows one image, scaled by a percentage zoom, over a vertical gradient background; the user
 * drags it with the left mouse button, and a double-click raises OpenReport. ConfigureRectangles
 * turns the image size, zoom and control size into a source rectangle covering the whole image and
 * a centred destination rectangle, and OnPaint draws the one into the other. Dragging only shifts
 * the destination rectangle, so a later zoom change, new image or reset rebuilds it and drops the
 * pan offset. The background brush is rebuilt on every resize from shell colours, so Shell should
 * be set before the control is first sized.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Sage.UI.WorkingArea
{
	internal class ReportFinderImagePanel : UserControl
	{
        public event EventHandler OpenReport;
		/// <summary>
		/// Starts at 0, which gives a zero-size destination rectangle, so nothing shows until
		/// ResetPicture or the ZoomFactor setter supplies a real percentage.
		/// </summary>
		private int _ZoomFactor = 0;
		/// <summary>
		/// Last mouse position seen while dragging; PanPicture moves the image by the distance from
		/// this point and then stores the new position.
		/// </summary>
		private Point _PanStart;
		private Image _Image = null;
        private Rectangle _SourceRectangle;
        private Rectangle _DestinationRectangle;
        private Color _GradientTop;
        private Color _GradientBottom;
        private IShell _Shell;
        private System.Drawing.Drawing2D.LinearGradientBrush _BackgroundBrush = null;
		private System.ComponentModel.IContainer components = null;

		public ReportFinderImagePanel()
		{
			InitializeComponent();
		}

        public IShell Shell
        {
            set
            {
                _Shell = value;
            }
        }

		public bool HasPicture
		{
			get
			{
                return (_Image != null);
			}
		}

		public int ZoomFactor
		{
			get
			{
				return _ZoomFactor;
			}
			set
			{
				if (_ZoomFactor != value)
				{
					_ZoomFactor = value;
                    ConfigureRectangles();
					Invalidate();
				}
			}
		}

		public Image Image
		{
			get
			{
				return _Image;
			}
			set
			{
				// The setter rebuilds the rectangles but does not call Invalidate, so the new
				// image appears on the next repaint, such as the one ResetPicture or a zoom change
				// triggers.
				_Image = value;
                ConfigureRectangles();
			}
		}

        // Public Methods
		public void ResetPicture()
		{
			_PanStart = new Point(0, 0);

			_ZoomFactor = 100;

            ConfigureRectangles();

			Invalidate();
		}

        // Internal Events
        protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (_Image != null)
			{
                e.Graphics.DrawImage(Image, _DestinationRectangle, _SourceRectangle, GraphicsUnit.Pixel);
			}
		}

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Until the first resize creates the brush, the default background is painted instead.
            if (_BackgroundBrush == null)
            {
                base.OnPaintBackground(e);
            }
            else
            {
                e.Graphics.FillRectangle(_BackgroundBrush, e.ClipRectangle);
            }
       }

        protected override void OnResize(EventArgs e)
        {
            if (_Shell != null)
            {
                // Without a shell the colours keep their earlier values, which on a new control
                // are Color.Empty.
                _GradientTop = Color.FromArgb(_Shell.Context.ApplicationInfo.GradientTopPanel);
                _GradientBottom = Color.FromArgb(_Shell.Context.ApplicationInfo.GradientBottomPanel);
            }

            // The gradient runs from the top edge down to the current height, which is why it is
            // rebuilt on every resize. The previous brush is released, and a control with no
            // height, such as a minimized one, has none.
            if (_BackgroundBrush != null)
                _BackgroundBrush.Dispose();
            _BackgroundBrush = null;
            if (this.Size.Height > 0)
                _BackgroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, this.Size.Height), _GradientTop, _GradientBottom);

            base.OnResize(e);
        }

		private void ReportFinderImagePanel_MouseDown(object sender, MouseEventArgs e)
		{
            _PanStart = new Point(e.X, e.Y);
		}

		private void ReportFinderImagePanel_MouseUp(object sender, MouseEventArgs e)
		{
            _PanStart = new Point(0, 0);
            this.Parent.Cursor = Cursors.Default;
		}

		private void ReportFinderImagePanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
                this.Parent.Cursor = Cursors.Hand;
                PanPicture(new Point(e.X, e.Y));
			}
		}

        private void ReportFinderImagePanel_DoubleClick(object sender, EventArgs e)
        {
            if (OpenReport != null)
            {
                OpenReport(sender, e);
            }
        }

        // Private Methods
		private void CenterPicture()
		{
		}

		private void PanPicture(Point mousePosition)
		{
            Point newPanStart = new Point(mousePosition.X, mousePosition.Y);

			// Example: with _PanStart at (10,10) and the mouse at (15,8), the delta (5,-2) is
			// added to the destination rectangle, and _PanStart becomes (15,8) so the next move is
			// measured from here.
			if (mousePosition.X != _PanStart.X || mousePosition.Y != _PanStart.Y)
			{
                mousePosition.Offset(-_PanStart.X, -_PanStart.Y);

                _DestinationRectangle.Offset(mousePosition);

                Invalidate();
			}

            _PanStart = newPanStart;
		}

        private void ConfigureRectangles()
        {
            // Both rectangles start empty, so with no image OnPaint has nothing to draw.
            _SourceRectangle = new Rectangle();
            _DestinationRectangle = new Rectangle();

            if (_Image != null)
            {
                _SourceRectangle.Width = _Image.Width;
                _SourceRectangle.Height = _Image.Height;

                // Example: a 400×300 image at zoom 50 gives a 200×150 destination; in a 500×400
                // control it lands at X = floor((500-200)/2) = 150 and Y = 125. When the scaled
                // image is larger than the control, Math.Max pins that side to 0.
                _DestinationRectangle.Width = (int)Math.Floor(_Image.Width * (_ZoomFactor / 100d));
                _DestinationRectangle.Height = (int)Math.Floor(_Image.Height * (_ZoomFactor / 100d));

                _DestinationRectangle.X = Math.Max((int)Math.Floor((this.Width - (double)_DestinationRectangle.Width) / 2), 0);
                _DestinationRectangle.Y = Math.Max((int)Math.Floor((this.Height - (double)_DestinationRectangle.Height) / 2), 0);
            }
        }

		#region r le C o d e 
		/// <summary>
		/// D isp os e th e  un ma n ag ed  re so ur ce s
		/// be fo r e r e le a s in g  th e  c h il d c on t ro l s .
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer's components container and the background brush are released here; the
			// base call handles the control itself.
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (_BackgroundBrush != null)
					_BackgroundBrush.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Re qu ir ed  m et ho d fo r D es ig ne r su pp or t -  do not m od if y
		/// th e  co nt en ts  of  th is  m et ho d wi th  th e  c od e e d it or .
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
                        // 
            // ReportFinderImagePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "ReportFinderImagePanel";
            this.DoubleClick += new System.EventHandler(this.ReportFinderImagePanel_DoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ReportFinderImagePanel_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ReportFinderImagePanel_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ReportFinderImagePanel_MouseUp);
            this.ResumeLayout(false);
		}
		#endregion
	}
}
