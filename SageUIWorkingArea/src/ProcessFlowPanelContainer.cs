/*
 * Hosts a ProcessFlowDrawingPanel inside a scrollable user control and paints a vertical colour
 * gradient behind it. Shell, BuildPanel and the link methods pass straight through to the drawing
 * panel. OnResize resizes that panel and rebuilds the gradient brush from the shell's panel
 * colours, and OnPaintBackground fills with that brush, so a resize must happen before the
 * gradient shows.
 */
namespace Sage.UI.WorkingArea
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Text;
    using System.Drawing.Drawing2D;
    using System.Xml;

    internal class ProcessFlowPanelContainer : UserControl
    {

        #region Fields

        Color _GradientTop;
        Color _GradientBottom;
        private LinearGradientBrush _BackgroundBrush = null;

        #endregion

        #region Components
        private ProcessFlowDrawingPanel DrawingPanel;
        private IContainer components = null;
        #endregion

        #region SageShell
        public IShell Shell
        {
            get { return this.DrawingPanel.Shell; }
            set { this.DrawingPanel.Shell = value; }
        }
        #endregion

        /// <summary>
        /// Double buffering and ResizeRedraw make the whole background repaint on every resize, so
        /// the gradient is never stretched from stale pixels; the inner panel is moved to (1, 10)
        /// after InitializeComponent placed it at (1, 1).
        /// </summary>
        public ProcessFlowPanelContainer() 
        {
            
            this.DoubleBuffered = true; 
            InitializeComponent(); 
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.DrawingPanel.BorderStyle = BorderStyle.None;
            this.DrawingPanel.Left = 1;
            this.DrawingPanel.Top = 10;
        }

        public void BuildPanel(XmlNode processFlowDefinition)
        {
            this.DrawingPanel.BuildPanel(processFlowDefinition);
        }

        public void EnableLink(string commandId, bool value)
        {
            this.DrawingPanel.EnableLink(commandId, value);
        }
        public void EnableAllLinks(bool value)
        {
            this.DrawingPanel.EnableAllLinks(value);
        }

        #region event handlers

        /// <summary>
        /// Colours are read only once a shell is set; until then the brush uses the default
        /// colours. A height of 300 gives a brush running from the top colour at y 0 to the bottom
        /// colour at y 300.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            this.DrawingPanel.ResizePanel();
            base.OnResize(e);

            if (Shell != null)
            {
                _GradientTop = System.Drawing.Color.FromArgb(Shell.Context.ApplicationInfo.GradientTopPanel);
                _GradientBottom = System.Drawing.Color.FromArgb(Shell.Context.ApplicationInfo.GradientBottomPanel);
            }

            // The previous brush is released, and a container with no height has none.
            if (_BackgroundBrush != null)
                _BackgroundBrush.Dispose();
            _BackgroundBrush = null;
            if (this.Size.Height > 0)
                _BackgroundBrush = new LinearGradientBrush(new Point(0, 0),
                                 new Point(0, this.Size.Height),
                                 _GradientTop, _GradientBottom);
        }

        /// <summary>
        /// Without a brush the default background is painted; otherwise only the clip area is
        /// filled, and because the brush spans the full height a partial repaint still matches the
        /// whole gradient.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_BackgroundBrush == null)
                base.OnPaintBackground(e);
            else
            {
                Rectangle r = new Rectangle(e.ClipRectangle.X, 0, e.ClipRectangle.Width, e.ClipRectangle.Y + e.ClipRectangle.Height);
                e.Graphics.FillRectangle(_BackgroundBrush, e.ClipRectangle);
            }
        }
        #endregion  

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The gradient brush is released together with the components.
            if (disposing && _BackgroundBrush != null)
                _BackgroundBrush.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.DrawingPanel = new ProcessFlowDrawingPanel();
            this.SuspendLayout();
            // 
            // DrawingPanel
            // 
            this.DrawingPanel.BackColor = System.Drawing.Color.Transparent;
            this.DrawingPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DrawingPanel.Location = new System.Drawing.Point(1, 1);
            this.DrawingPanel.Name = "DrawingPanel";
            this.DrawingPanel.Shell = null;
            this.DrawingPanel.Size = new System.Drawing.Size(112, 91);
            this.DrawingPanel.TabIndex = 1;
            // 
            // ProcessFlowPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.DrawingPanel);
            this.Name = "ProcessFlowPanelContainer";
            this.ResumeLayout(false);
        }
    }
}
