/*
 * Draws a dashboard panel as a rounded, gradient-filled border around two child panels: a 20-pixel
 * title strip and a client panel that the host fills through Client. The title strip holds the
 * title label and the refresh, filter, options and maximize picture buttons. The host switches
 * between normal, loading and error states with ShowLoadingProgress, HideLoadingProgress and
 * SetErrorInfo, and each of these re-runs itself on the UI thread through Invoke when called from
 * another thread. While loading, a background thread registers a shared spinner GIF with
 * ImageAnimator, each frame change invalidates the control, and OnPaint draws the current frame.
 * Clicks, hovers and menu choices become events, and the host answers the two information requests
 * through out parameters.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Reflection;

using static Sage.UI.WorkingArea.WorkingAreaShell;

namespace Sage.UI.WorkingArea
{
	/// <summary>
	/// Button visibility depends on both the support flags and _Loading: loading hides every title
	/// button, and HideLoadingProgress shows them again from the flags.
	/// </summary>
	public class PanelFrame : System.Windows.Forms.UserControl , IPanelFrame
	{
		/// <summary>
		/// Sits at (4,24) below the title strip and is anchored on all four sides, so it grows with
		/// the frame; the 4-pixel margins leave room for the painted border.
		/// </summary>
		private System.Windows.Forms.Panel ClientArea;
        private System.Windows.Forms.Label Title;
        private System.Windows.Forms.Label LoadingLabel;
        private System.Windows.Forms.PictureBox LoadingProgress;
        private System.Windows.Forms.ErrorProvider PanelErrorProvider;
        private System.Windows.Forms.Label ErrorDescription;
        /// <summary>
        /// Its back colour turns ButtonFace while loading or after a full error, and
        /// HideLoadingProgress sets it back to white.
        /// </summary>
        private System.Windows.Forms.Panel NonClientArea;
        private System.Windows.Forms.PictureBox DoRefresh;
        /// <summary>
        /// Shared by the refresh button and the title label; each hover handler sets the tip title
        /// to the panel title before showing it.
        /// </summary>
        private System.Windows.Forms.ToolTip CacheDetailsTip;
        private System.Windows.Forms.PictureBox DoRefreshNormal;
        private System.Windows.Forms.PictureBox DoRefreshHover;
        private System.Windows.Forms.PictureBox DoMaximize;
        private System.Windows.Forms.PictureBox DoFilter;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.PictureBox DoOptions;
        private System.Windows.Forms.ToolTip toolTips;

        /// <summary>
        /// Raised when the mouse enters the refresh button; the handler writes the text to show,
        /// and a null result falls back to a localized no-cache message.
        /// </summary>
        public delegate void OnRequestCacheInformation(out string cacheInformation);
        public event OnRequestCacheInformation RequestCacheInformation;

        public delegate void OnRefreshCachedData();
        public event OnRefreshCachedData RefreshCachedData;

        /// <summary>
        /// Raised when the mouse enters the title; if the handler leaves the text null, no tip is
        /// shown.
        /// </summary>
        public delegate void OnRequestPanelInformation(out string panelInformation);
        public event OnRequestPanelInformation RequestPanelInformation;

        public delegate void OnMaximizePanel();
        public event OnMaximizePanel MaximizePanel;

        /// <summary>
        /// Receives the clicked item's text and the action string that AddOptionMenu stored in the
        /// item's Tag.
        /// </summary>
        public delegate void OnExecutionOptionMenu(string title, string action);
        public event OnExecutionOptionMenu ExecuteOptionMenu;

        public delegate void OnFilter();
        public event OnFilter FilterPanel;

		/// <summary> 
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// These flags keep what the host enabled, so HideLoadingProgress can restore the buttons
		/// that loading hid.
		/// </summary>
		private bool _SupportsRefresh;
        private bool _SupportFilter;
        private bool _SupportOptions;
        /// <summary>
        /// Makes repeated show or hide calls do nothing and tells OnPaint to draw the spinner
        /// frame.
        /// </summary>
        private bool _Loading;

        /// <summary>
        /// Runs RunAnimation for the current loading period and is aborted in HideLoadingProgress.
        /// </summary>
        private Thread _SpinningThread;

        /// <summary>
        /// Creates a PanelFrame object
        /// </summary>
		public PanelFrame()
		{
            _Loading = false;
            _SupportFilter = false;
            _SupportOptions = false;

            // Une instruction d'appel est requise pour le Concepteur Windows Forms
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			InitializeComponent();
            // Tag holds the maximized state as a boolean; false means the maximize image and
            // tooltip are in use.
            DoMaximize.Tag = false;
            Title.BackColor = Color.Transparent;

            LoadingLabel.Text = Localization.GetResourceString(LocalizationResourceIds.LoadingLabel);

            // The blend is static, so only the first frame built creates it and every later
            // instance shares it.
            if (BorderGradientBlend == null)
            {
                BorderGradientBlend = new ColorBlend(3);
                BorderGradientBlend.Colors = new Color[]
                    {
                        Color.WhiteSmoke,
                        ColorTranslator.FromHtml("#675C53"),
                        Color.Black
                    };
                // With a PathGradientBrush, position 0 is the outer edge and 1 the centre, so the
                // thin border shades from WhiteSmoke at the edge toward the grey-brown stop.
                BorderGradientBlend.Positions = new Single[]
                    {
                        0f,
                        0.2f,
                        1f
                    };
            }
		}

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The container owns the error provider, both tooltips and the context menu.
				if (components != null) 
				{
					components.Dispose();
				}
				ImageAnimator.StopAnimate(Spin, new EventHandler(this.OnFrameChanged));
			}
			base.Dispose( disposing );
		}

		#region Code généré par le Concepteur de composants
		/// <summary> 
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelFrame));
            this.ClientArea = new System.Windows.Forms.Panel();
            this.ErrorDescription = new System.Windows.Forms.Label();
            this.LoadingLabel = new System.Windows.Forms.Label();
            this.Title = new System.Windows.Forms.Label();
            this.PanelErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.NonClientArea = new System.Windows.Forms.Panel();
            this.CacheDetailsTip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.DoOptions = new System.Windows.Forms.PictureBox();
            this.DoFilter = new System.Windows.Forms.PictureBox();
            this.DoMaximize = new System.Windows.Forms.PictureBox();
            this.DoRefreshNormal = new System.Windows.Forms.PictureBox();
            this.DoRefreshHover = new System.Windows.Forms.PictureBox();
            this.DoRefresh = new System.Windows.Forms.PictureBox();
            this.LoadingProgress = new System.Windows.Forms.PictureBox();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.ClientArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PanelErrorProvider)).BeginInit();
            this.NonClientArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DoOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoFilter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoMaximize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefreshNormal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefreshHover)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefresh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LoadingProgress)).BeginInit();
            this.SuspendLayout();
            // 
            // ClientArea
            // 
            this.ClientArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ClientArea.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.ClientArea.Controls.Add(this.ErrorDescription);
            this.ClientArea.Controls.Add(this.LoadingProgress);
            this.ClientArea.Controls.Add(this.LoadingLabel);
            this.ClientArea.Location = new System.Drawing.Point(4, 24);
            this.ClientArea.Margin = new System.Windows.Forms.Padding(0);
            this.ClientArea.Name = "ClientArea";
            this.ClientArea.Size = new System.Drawing.Size(397, 199);
            this.ClientArea.TabIndex = 1;
            this.ClientArea.Resize += new System.EventHandler(this.ClientArea_Resize);
            // 
            // ErrorDescription
            // 
            this.ErrorDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ErrorDescription.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ErrorDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            this.ErrorDescription.Location = new System.Drawing.Point(18, 16);
            this.ErrorDescription.Name = "ErrorDescription";
            this.ErrorDescription.Size = new System.Drawing.Size(362, 53);
            this.ErrorDescription.TabIndex = 3;
            this.ErrorDescription.Visible = false;
            // 
            // LoadingLabel
            // 
            this.LoadingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LoadingLabel.AutoSize = true;
            this.LoadingLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LoadingLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.LoadingLabel.Location = new System.Drawing.Point(156, 95);
            this.LoadingLabel.Name = "LoadingLabel";
            this.LoadingLabel.Size = new System.Drawing.Size(69, 14);
            this.LoadingLabel.TabIndex = 1;
            this.LoadingLabel.Text = "A carregar...";
            this.LoadingLabel.Visible = false;
            // 
            // Title
            // 
            this.Title.AutoSize = true;
            this.Title.BackColor = System.Drawing.Color.White;
            this.Title.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Title.ForeColor = System.Drawing.Color.DimGray;
            this.Title.Location = new System.Drawing.Point(2, 2);
            this.Title.Name = "Title";
            this.Title.Size = new System.Drawing.Size(0, 16);
            this.Title.TabIndex = 2;
            this.Title.MouseLeave += new System.EventHandler(this.Title_MouseLeave);
            this.Title.MouseEnter += new System.EventHandler(this.Title_MouseEnter);
            // 
            // PanelErrorProvider
            // 
            this.PanelErrorProvider.ContainerControl = this;
            // 
            // NonClientArea
            // 
            this.NonClientArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.NonClientArea.BackColor = System.Drawing.Color.White;
            this.NonClientArea.Controls.Add(this.DoOptions);
            this.NonClientArea.Controls.Add(this.DoFilter);
            this.NonClientArea.Controls.Add(this.DoMaximize);
            this.NonClientArea.Controls.Add(this.DoRefreshNormal);
            this.NonClientArea.Controls.Add(this.DoRefreshHover);
            this.NonClientArea.Controls.Add(this.DoRefresh);
            this.NonClientArea.Controls.Add(this.Title);
            this.NonClientArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NonClientArea.Location = new System.Drawing.Point(4, 4);
            this.NonClientArea.Name = "NonClientArea";
            this.NonClientArea.Size = new System.Drawing.Size(397, 20);
            this.NonClientArea.TabIndex = 4;
            // 
            // CacheDetailsTip
            // 
            this.CacheDetailsTip.AutomaticDelay = 0;
            this.CacheDetailsTip.AutoPopDelay = 0;
            this.CacheDetailsTip.InitialDelay = 5;
            this.CacheDetailsTip.ReshowDelay = 5;
            this.CacheDetailsTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // DoOptions
            // 
            this.DoOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DoOptions.BackColor = System.Drawing.Color.Transparent;
            this.DoOptions.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoOptions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoOptions.Image = ((System.Drawing.Image)(resources.GetObject("DoOptions.Image")));
            this.DoOptions.Location = new System.Drawing.Point(333, 0);
            this.DoOptions.Name = "DoOptions";
            this.DoOptions.Padding = new System.Windows.Forms.Padding(2);
            this.DoOptions.Size = new System.Drawing.Size(20, 20);
            this.DoOptions.TabIndex = 8;
            this.DoOptions.TabStop = false;
            this.toolTips.SetToolTip(this.DoOptions, "Opciones");
            this.DoOptions.Visible = false;
            this.DoOptions.MouseLeave += new System.EventHandler(this.DoOptions_MouseLeave);
            this.DoOptions.Click += new System.EventHandler(this.DoOptions_Click);
            this.DoOptions.MouseEnter += new System.EventHandler(this.DoOptions_MouseEnter);
            // 
            // DoFilter
            // 
            this.DoFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DoFilter.BackColor = System.Drawing.Color.Transparent;
            this.DoFilter.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoFilter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoFilter.Image = ((System.Drawing.Image)(resources.GetObject("DoFilter.Image")));
            this.DoFilter.Location = new System.Drawing.Point(312, 0);
            this.DoFilter.Name = "DoFilter";
            this.DoFilter.Padding = new System.Windows.Forms.Padding(2);
            this.DoFilter.Size = new System.Drawing.Size(20, 20);
            this.DoFilter.TabIndex = 7;
            this.DoFilter.TabStop = false;
            this.toolTips.SetToolTip(this.DoFilter, "Filtrar");
            this.DoFilter.Visible = false;
            this.DoFilter.MouseLeave += new System.EventHandler(this.DoFilter_MouseLeave);
            this.DoFilter.Click += new System.EventHandler(this.DoFilter_Click);
            this.DoFilter.MouseEnter += new System.EventHandler(this.DoFilter_MouseEnter);
            // 
            // DoMaximize
            // 
            this.DoMaximize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DoMaximize.BackColor = System.Drawing.Color.Transparent;
            this.DoMaximize.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoMaximize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoMaximize.Image = ((System.Drawing.Image)(resources.GetObject("DoMaximize.Image")));
            this.DoMaximize.Location = new System.Drawing.Point(354, 0);
            this.DoMaximize.Margin = new System.Windows.Forms.Padding(0);
            this.DoMaximize.Name = "DoMaximize";
            this.DoMaximize.Padding = new System.Windows.Forms.Padding(2);
            this.DoMaximize.Size = new System.Drawing.Size(20, 20);
            this.DoMaximize.TabIndex = 6;
            this.DoMaximize.TabStop = false;
            this.toolTips.SetToolTip(this.DoMaximize, "Maximizar");
            this.DoMaximize.MouseLeave += new System.EventHandler(this.DoMaximize_MouseLeave);
            this.DoMaximize.Click += new System.EventHandler(this.DoMaximize_Click);
            this.DoMaximize.MouseEnter += new System.EventHandler(this.DoMaximize_MouseEnter);
            // 
            // DoRefreshNormal
            // 
            this.DoRefreshNormal.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DoRefreshNormal.BackColor = System.Drawing.Color.Transparent;
            this.DoRefreshNormal.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoRefreshNormal.Image = ((System.Drawing.Image)(resources.GetObject("DoRefreshNormal.Image")));
            this.DoRefreshNormal.Location = new System.Drawing.Point(-50, -50);
            this.DoRefreshNormal.Name = "DoRefreshNormal";
            this.DoRefreshNormal.Padding = new System.Windows.Forms.Padding(2);
            this.DoRefreshNormal.Size = new System.Drawing.Size(20, 20);
            this.DoRefreshNormal.TabIndex = 5;
            this.DoRefreshNormal.TabStop = false;
            // 
            // DoRefreshHover
            // 
            this.DoRefreshHover.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DoRefreshHover.BackColor = System.Drawing.Color.Transparent;
            this.DoRefreshHover.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoRefreshHover.Image = ((System.Drawing.Image)(resources.GetObject("DoRefreshHover.Image")));
            this.DoRefreshHover.Location = new System.Drawing.Point(-50, -50);
            this.DoRefreshHover.Name = "DoRefreshHover";
            this.DoRefreshHover.Padding = new System.Windows.Forms.Padding(2);
            this.DoRefreshHover.Size = new System.Drawing.Size(20, 20);
            this.DoRefreshHover.TabIndex = 4;
            this.DoRefreshHover.TabStop = false;
            this.DoRefreshHover.Visible = false;
            // 
            // DoRefresh
            // 
            this.DoRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DoRefresh.BackColor = System.Drawing.Color.Transparent;
            this.DoRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DoRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoRefresh.Image = ((System.Drawing.Image)(resources.GetObject("DoRefresh.Image")));
            this.DoRefresh.Location = new System.Drawing.Point(377, 0);
            this.DoRefresh.Name = "DoRefresh";
            this.DoRefresh.Padding = new System.Windows.Forms.Padding(2);
            this.DoRefresh.Size = new System.Drawing.Size(20, 20);
            this.DoRefresh.TabIndex = 3;
            this.DoRefresh.TabStop = false;
            this.DoRefresh.MouseLeave += new System.EventHandler(this.DoRefresh_MouseLeave);
            this.DoRefresh.Click += new System.EventHandler(this.DoRefresh_Click);
            this.DoRefresh.MouseEnter += new System.EventHandler(this.DoRefresh_MouseEnter);
            // 
            // LoadingProgress
            // 
            this.LoadingProgress.Location = new System.Drawing.Point(177, 111);
            this.LoadingProgress.Name = "LoadingProgress";
            this.LoadingProgress.Size = new System.Drawing.Size(16, 16);
            this.LoadingProgress.TabIndex = 2;
            this.LoadingProgress.TabStop = false;
            this.LoadingProgress.Visible = false;
            // 
            // toolTips
            // 
            this.toolTips.AutomaticDelay = 0;
            this.toolTips.AutoPopDelay = 0;
            this.toolTips.InitialDelay = 5;
            this.toolTips.ReshowDelay = 5;
            // 
            // PanelFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.NonClientArea);
            this.Controls.Add(this.ClientArea);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.OliveDrab;
            this.Name = "PanelFrame";
            this.Size = new System.Drawing.Size(405, 227);
            this.ClientArea.ResumeLayout(false);
            this.ClientArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PanelErrorProvider)).EndInit();
            this.NonClientArea.ResumeLayout(false);
            this.NonClientArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DoOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoFilter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoMaximize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefreshNormal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefreshHover)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DoRefresh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LoadingProgress)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        #region IPanelFrame Members

        /// <summary>
        /// Sets an error in the caller chart.
        /// </summary>
        /// <param name="error"></param>
        public void SetErrorInfo(Exception error)
        {
            if (!InvokeRequired)
            {
                string errordescr;

                // An exception tagged TemporaryException in Data only puts its message on the
                // title's error icon; any other exception shows its Message in the client area and
                // its inner chain on the icon.
                if (!error.Data.Contains("TemporaryException"))
                {                    
                    // Builds the icon text from the inner chain: first inner message, a newline,
                    // the second inner message, then the third in parentheses if it exists, giving
                    // "A\nB (C)".
                    // An exception with a shorter chain gives just the messages it has.
                    errordescr = error.InnerException != null ? error.InnerException.Message : "";
                    if (error.InnerException != null && error.InnerException.InnerException != null)
                    {
                        errordescr += "\n" + error.InnerException.InnerException.Message;
                        if (error.InnerException.InnerException.InnerException != null)
                            errordescr += " (" + error.InnerException.InnerException.InnerException.Message + ")";
                    }

                    // The grey strip marks the error state until HideLoadingProgress resets it.
                    NonClientArea.BackColor = SystemColors.ButtonFace;

                    ErrorDescription.Visible = true;
                    ErrorDescription.Text = error.Message;

                    PanelErrorProvider.SetError(Title, errordescr);
                }
                else
                {
                    ErrorDescription.Visible = false;

                    // Example: message "Timeout" with inner "Host down" becomes "Timeout (Host
                    // down)".
                    errordescr = error.Message;
                    if (error.InnerException != null)
                        errordescr += " (" + error.InnerException.Message + ")";

                    PanelErrorProvider.SetError(Title, errordescr);
                }
            }
            else
            {
                // Off the UI thread, the same method is invoked on the control's thread with the
                // exception as its argument.
                OnSetErrorInfo d = new OnSetErrorInfo(SetErrorInfo);
                Invoke(d, new object[] { error });
            }
        }

        private delegate void OnSetErrorInfo(Exception error);

        /// <summary>
        /// Gets or sets the panel's name.
        /// </summary>
        public string Name
        {
            get
            {
                // The frame's Name is the title label's text, so setting it changes what the title
                // bar shows.
                return Title.Text;
            }
            set
            {
                Title.Text = value;
            }
        }

        /// <summary>
        /// Get the client's area.
        /// </summary>
        public Panel Client
        {
            get
            {
                // Host content is added to this panel rather than to the frame itself.
                return ClientArea;
            }
        }

        /// <summary>
        /// Gets a value indicating if the panel supports forced refresh.
        /// </summary>
        public bool SupportsRefresh
        {
            set
            {
                // The flag is kept so that HideLoadingProgress can restore the refresh button
                // afterwards.
                _SupportsRefresh = value;
                DoRefresh.Visible = value;
            }
            get
            {
                return _SupportsRefresh;
            }
        }

        /// <summary>
        /// Sets a value indicating if the panel has filter support
        /// </summary>
        public bool SupportsFilter
        {
            set
            {
                // Write-only; HideLoadingProgress reads the flag to decide whether the filter
                // button comes back.
                _SupportFilter = value;
                DoFilter.Visible = value;
            }
        }


        /// <summary>
        /// Shows loading progress in the panel's title.
        /// </summary>
        public void ShowLoadingProgress()
        {
            if (!InvokeRequired)
            {
                // A second call while loading returns at once, so no second animation thread is
                // started.
                if (!_Loading)
                {
                    _Loading = true;

                    DoRefresh.Visible = false;
                    DoMaximize.Visible = false;
                    DoFilter.Visible = false;
                    DoOptions.Visible = false;

                    ErrorDescription.Visible = false;
                    LoadingLabel.Visible = true;
                    LoadingProgress.Visible = true;


                    // The grey strip marks the loading state, as it does for errors.
                    NonClientArea.BackColor = SystemColors.ButtonFace;

                    // The thread loads the spinner once and registers it; frames then arrive
                    // through OnFrameChanged.
                    _SpinningThread = new Thread(new ThreadStart(RunAnimation));
                    _SpinningThread.Start();

                    // Repaints at once so the label, spinner and grey strip appear before control
                    // returns to the caller.
                    this.Refresh();
                }
            }
            else
                Invoke(new MethodInvoker(ShowLoadingProgress));
        }

        /// <summary>
        /// Hides the loading progress displayed in the panel's title.
        /// </summary>
        public void HideLoadingProgress()
        {
            if (!InvokeRequired)
            {
                // Does nothing unless loading is in progress, so the error icon is cleared only
                // when a load ends.
                if (_Loading)
                {
                    _Loading = false;
                    _SpinningThread.Abort();
                    ImageAnimator.StopAnimate(Spin, new EventHandler(this.OnFrameChanged));

                    NonClientArea.BackColor = Color.White;

                    // Buttons come back from the support flags, and maximize always comes back.
                    DoRefresh.Visible = _SupportsRefresh;
                    DoMaximize.Visible = true;
                    DoFilter.Visible = _SupportFilter;
                    DoOptions.Visible = _SupportOptions;

                    LoadingLabel.Visible = false;
                    LoadingProgress.Visible = false;
                    ErrorDescription.Visible = false;

                    // Removes any error icon that SetErrorInfo set during this load.
                    PanelErrorProvider.Clear();

                    this.Refresh();
                }
            }
            else
                Invoke(new MethodInvoker(HideLoadingProgress));
        }

        /// <summary>
        /// Change de image of Maximize Button for restore when it's Maximized a Docked Panel
        /// </summary>
        public void ChangeImageButton(Image img)
        {
            // A non-null Tag is flipped and the tooltip follows it, restore text when true and
            // maximize text when false; a null Tag becomes true and leaves the tooltip as it is.
            // The given image is applied in every case. Example: the constructor's false becomes
            // true and the tooltip switches to the restore text.
            if(DoMaximize.Tag != null)
            {
                DoMaximize.Tag = !Convert.ToBoolean(DoMaximize.Tag);
                toolTips.SetToolTip(DoMaximize, Convert.ToBoolean(DoMaximize.Tag) ? "Restaurar" : "Maximizar");
            }
            else
            {            
                DoMaximize.Tag = true;
            }
            DoMaximize.Image = img;
        }

        /// <summary>
        /// Draw the panel.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            g.SmoothingMode = SmoothingMode.HighQuality;

            GraphicsPath border = new GraphicsPath();
            border.FillMode = FillMode.Winding;
            // Four 4-pixel strips along the edges, each kept 4 pixels from the corners, plus 8x8
            // pie wedges at the corners give the rounded outline; winding fill paints the overlaps
            // once.
            border.AddRectangle(new Rectangle(0, 4, 4 , Height-8));
            border.AddRectangle(new Rectangle(4, 0, Width - 8, 4));
            border.AddRectangle(new Rectangle(Width-5, 4, 4, Height-8));
            border.AddRectangle(new Rectangle(4, Height-5, Width - 8, 4));
            border.AddPie(new Rectangle(0, 0, 8, 8), 270, 360);
            border.AddPie(new Rectangle(Width-9, Height-9, 8, 8), 0, 90);
            border.AddPie(new Rectangle(0, Height-9, 8, 8), 90, 180);
            border.AddPie(new Rectangle(Width-9, 0, 8, 8), 180, 270);            

            // The gradient spans the whole control, so each border pixel takes its colour from its
            // distance between the outer edge and the centre.
            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(new Rectangle(0, 0, Width, Height));
            PathGradientBrush b = new PathGradientBrush(gp);
            b.InterpolationColors = BorderGradientBlend;

            g.FillPath(b, border);
            b.Dispose();
            gp.Dispose();
            border.Dispose();

            if (_Loading)
            {
                // Advances the shared GIF to its current frame and draws it straight onto the
                // spinner box; any drawing exception is caught so the rest of the paint still
                // completes.
                ImageAnimator.UpdateFrames();

                try
                {
                    using (Graphics progress = LoadingProgress.CreateGraphics())
                        progress.DrawImage(Spin, new Point(0,0));
                }
                catch (Exception)
                {
                }
                
            }
        }

        /// <summary>
        /// Both are shared by every frame: the first constructor sets up the blend, and the first
        /// RunAnimation loads the spinner.
        /// </summary>
        private static ColorBlend BorderGradientBlend = null;
        private static Image Spin = null;

        private void ClientArea_Resize(object sender, EventArgs e)
        {
            // Centres the label 8 pixels above the middle and the spinner 8 below it. Example: a
            // 397x199 client with a 16-wide spinner gives spinner Top 107 and Left 190, and label
            // Top 91.
            LoadingLabel.Top = ClientArea.Height / 2 - 8;
            LoadingLabel.Left = (ClientArea.Width - LoadingLabel.Width) / 2;

            LoadingProgress.Top = ClientArea.Height / 2 + 8;
            LoadingProgress.Left = (ClientArea.Width - LoadingProgress.Width) / 2;
        }

        private void RunAnimation()
        {
            // Read from an embedded resource on first use; later loading periods reuse the same
            // image.
            if (Spin == null)
            {
                Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("Sage.UI.WorkingArea.Spin.gif");
                Spin = Image.FromStream(s);
            }

            try
            {
                // ImageAnimator runs the frame timing itself, so this method ends right after the
                // callback is registered.
                ImageAnimator.Animate(Spin, new EventHandler(this.OnFrameChanged));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A frame has changed in the animation.
        /// </summary>
        private void OnFrameChanged(object o, EventArgs e)
        {
            // Called by ImageAnimator on each frame change; the invalidation makes OnPaint draw
            // the new frame.
            Invalidate();
        }

        private void DoRefresh_MouseLeave(object sender, EventArgs e)
        {
            DoRefresh.Image = Properties.Resources.Refrescar;
            CacheDetailsTip.Hide(DoRefresh);
        }

        private void DoRefresh_MouseEnter(object sender, EventArgs e)
        {
            // Swaps in the hover image, then asks the host for cache details to show under the
            // panel title.
            DoRefresh.Image = Properties.Resources.Refrescar_RollOver;

            CacheDetailsTip.ToolTipTitle = Title.Text;
            string s = null;

            if (RequestCacheInformation != null)
                RequestCacheInformation(out s);

            // Either no subscriber or a subscriber that returns null leads to the localized
            // no-cache text.
            if (s == null)
                s = WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.NoCacheInformation);

            CacheDetailsTip.Show(s, DoRefresh);
        }

        private void DoRefresh_Click(object sender, EventArgs e)
        {
            if (RefreshCachedData != null)
                RefreshCachedData();
        }

        private void Title_MouseEnter(object sender, EventArgs e)
        {
            CacheDetailsTip.ToolTipTitle = Title.Text;
            string s = null;

            if (RequestPanelInformation != null)
                RequestPanelInformation(out s);

            if (s != null)
                CacheDetailsTip.Show(s, Title);
        }

        private void Title_MouseLeave(object sender, EventArgs e)
        {
            CacheDetailsTip.Hide(Title);
        }

        private void DoMaximize_Click(object sender, EventArgs e)
        {
            if (MaximizePanel != null)
                MaximizePanel();
        }

        private void DoFilter_Click(object sender, EventArgs e)
        {
            if (FilterPanel != null)
                FilterPanel();
        }

        private void contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // With no subscriber, clicking an item does nothing.
            if (ExecuteOptionMenu != null)
            {
                // Closes the menu and repaints before the host's handler runs, so the menu's area
                // is redrawn first.
                contextMenuStrip.Hide();
                Refresh();
                ExecuteOptionMenu(e.ClickedItem.Text, e.ClickedItem.Tag.ToString());
            }
        }

        public void AddOptionMenu(string title, string action)
        {
            // Any added item turns on options support, so the options button also comes back after
            // loading.
            _SupportOptions = true;
            DoOptions.Visible = true;

            // A title of "-" with an empty action adds a separator, which carries no Tag.
            if (title == "-" && action.Length == 0)
                contextMenuStrip.Items.Add(new ToolStripSeparator());
            else
            {
                ToolStripItem m = contextMenuStrip.Items.Add(title);
                m.Tag = action;                
            }
        }

        private void DoOptions_Click(object sender, EventArgs e)
        {
            // Opens the menu at (20,20) relative to the 20x20 button, which is its bottom-right
            // corner.
            contextMenuStrip.Show(DoOptions, new Point(20, 20));
        }

        private void DoFilter_MouseEnter(object sender, EventArgs e)
        {
            // The filter and options buttons swap between their normal and hover images on enter
            // and leave.
            DoFilter.Image = Sage.UI.WorkingArea.Properties.Resources.Filtrar_RollOver;
        }

        private void DoFilter_MouseLeave(object sender, EventArgs e)
        {
            DoFilter.Image = Sage.UI.WorkingArea.Properties.Resources.Filtrar;
        }

        private void DoOptions_MouseEnter(object sender, EventArgs e)
        {
            DoOptions.Image = Sage.UI.WorkingArea.Properties.Resources.Menu_RollOver;
        }

        private void DoOptions_MouseLeave(object sender, EventArgs e)
        {
            DoOptions.Image = Sage.UI.WorkingArea.Properties.Resources.Menu;
        }

        private void DoMaximize_MouseEnter(object sender, EventArgs e)
        {
            // The hover image follows Tag: the restore image when maximized, and the maximize
            // image when not maximized or when Tag is null.
            if (DoMaximize.Tag != null)
            {
                if (Convert.ToBoolean(DoMaximize.Tag))
                    DoMaximize.Image = Sage.UI.WorkingArea.Properties.Resources.Restore_RollOver;
                else
                    DoMaximize.Image = Sage.UI.WorkingArea.Properties.Resources.Maximize_RollOver;
            }
            else
                DoMaximize.Image = Sage.UI.WorkingArea.Properties.Resources.Maximize_RollOver;
        }

        private void DoMaximize_MouseLeave(object sender, EventArgs e)
        {
            if (DoMaximize.Tag != null)
            {
                // Tag true restores the normal restore image and false the maximize image.
                if (Convert.ToBoolean(DoMaximize.Tag))
                    DoMaximize.Image = Sage.UI.WorkingArea.Properties.Resources.Restore;
                else
                    DoMaximize.Image = Sage.UI.WorkingArea.Properties.Resources.Maximize;
            }
            else
                DoMaximize.Image = Sage.UI.WorkingArea.Properties.Resources.Restore;
        }
        #endregion

    }
}
