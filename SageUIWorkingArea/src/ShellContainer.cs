/*
 * Hosts a workspace as a COM-visible user control with three parts: a top strip whose web browser
 * shows header HTML beside a logo, a scrolling client panel below it for panels, and an error
 * provider hint. The public constructor builds a WorkingAreaShell around this control. That shell
 * reaches back through the internal members to load header HTML, set error text, and raise the
 * Execute, configuration and cached-data events to the host. Clicks on header links are cancelled
 * in the browser and turned into commands sent through the shell's event broker, or opened outside
 * the control. The registration helpers add the ActiveX keys under the class's CLSID.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace Sage.UI.WorkingArea
{
	/// <summary>
	/// Summary description for ShellContainer.
	/// </summary>
	[
	ComSourceInterfaces(typeof(IShellContainerEvents)),
	ClassInterface(ClassInterfaceType.AutoDual),
	GuidAttribute("E406C900-D8F3-3C26-B652-7A98DD7AEEF9"),
	ProgId("Sage_UI_WorkingArea.ShellContainer")
	]
	public class ShellContainer : System.Windows.Forms.UserControl
	{
		#region Events
		[ComVisible(false)]
		public delegate void OnExecute(string linkCaption, string commandId, string commandData);
		[ComVisible(false)]
		public delegate void OnRequestConfiguration(out string workingAreaConfiguration);
		[ComVisible(false)]
		public delegate void OnRequestCachedData(string panelId, out string cachedData);
		[ComVisible(false)]
		public delegate void OnPersistCachedData(string panelId, string cachedData);

		/// <summary>
		/// Raised asynchronously from DoExecute and exposed to COM through the events interface
		/// named in ComSourceInterfaces.
		/// </summary>
		public event OnExecute Execute;
		public event OnRequestConfiguration RequestConfiguration;
		public event OnRequestCachedData RequestCachedData;
		public event OnPersistCachedData PersistCachedData;
		#endregion

        #region Friend Methods (implicit private)

        #region _
        /// <summary>
        /// Hosts the workspace panels; it is anchored on all sides and scrolls when its content
        /// overflows.
        /// </summary>
        internal Panel Client
        {
            get {return ClientArea;}
        }

        internal Image Logo
        {
            get {return SageLogo.BackgroundImage;}
        }

        /// <summary>
        /// The flag lets through the Navigating event that this assignment triggers, so it is not
        /// cancelled as a link click.
        /// </summary>
        internal void LoadNonClientContent(string content)
        {
            this._LoadingNonClientArea = true;
            this.NonClientContent.DocumentText = content;
        }
        #endregion _
        internal TabControl Tabs
        {
            get { return null; }
        }

        internal void DoExecute(string linkCaption, string commandId, string commandData)
        {
            // BeginInvoke runs each handler on a thread-pool thread, so this returns before the
            // host has handled the command, and handlers must marshal any UI work back to the
            // control's thread. Each call is ended; as before, a handler's exception goes no further.
            if (this.Execute != null)
                foreach (OnExecute handler in Execute.GetInvocationList())
                    handler.BeginInvoke(linkCaption, commandId, commandData, result => { try { handler.EndInvoke(result); } catch (Exception) { } }, null);
        }
        internal void DoRequestConfiguration(out string workingAreaConfiguration)
        {
            // Preset to null so callers get null when no host has subscribed; a subscriber's value
            // replaces it.
            workingAreaConfiguration = null;
            if (this.RequestConfiguration != null) RequestConfiguration(out workingAreaConfiguration);
        }
        internal void DoRequestCachedData(string panelId, out string cachedData)
        {
            cachedData = null;
            if (this.RequestCachedData != null) RequestCachedData(panelId, out cachedData);
        }
        internal void DoPersistCachedData(string panelId, string cachedData)
        {
            // Runs synchronously, unlike DoExecute, and does nothing when no host has subscribed.
            if (this.PersistCachedData != null) PersistCachedData(panelId, cachedData);
        }
        internal void SetErrorInfo(Exception error)
        {
            // The hint is attached to the empty ErrorLabel at the top right of the header. For
            // example, a message "Load failed" with inner message "File not found" shows "Load
            // failed (File not found)". Only one level of inner exception is included, and passing
            // null clears every hint.
            if(error != null)
            {
                string errorMessage = error.Message;
                if (error.InnerException != null)
                    errorMessage += " (" + error.InnerException.Message + ")";

                ShellErrorProvider.SetError(this.ErrorLabel, errorMessage);
            }
            else
                ShellErrorProvider.Clear();
        }
        #endregion

		private System.Windows.Forms.Panel ClientArea;
        private System.Windows.Forms.Panel NonClientArea;
		private PictureBox SageLogo;
		private WebBrowser NonClientContent;
		private Label ErrorLabel;
		private ErrorProvider ShellErrorProvider;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Owned by this control and disposed in Dispose.
		/// </summary>
		private WorkingAreaShell _Shell;

		#region Constructor
        /// <summary>
        /// Creates its own WorkingAreaShell and passes itself, so the shell can reach the internal
        /// members.
        /// </summary>
        public ShellContainer()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            //
            // Configure the WA environment
            //
            this.BackColor = Color.White;

            //
            // Create an instance of the WorkingAreaShell
            //
            _Shell = new WorkingAreaShell(this);
        }
		/// <summary>
		/// Wraps a shell the caller already has instead of creating one; Dispose here still
		/// disposes that shell.
		/// </summary>
		internal ShellContainer(WorkingAreaShell shell)
		{
			InitializeComponent();
			_Shell = shell;
		}
		#endregion

        #region Dispose
        protected override void Dispose( bool disposing )
        {
			// The shell is released only on Dispose, not from the finalizer.
			if( disposing)
            {
                _Shell.Dispose();

                if( components != null )
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

		#region InitializeComponent
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Sage.UI.WorkingArea.ShellContainer));
            this.ClientArea = new System.Windows.Forms.Panel();
            this.NonClientArea = new System.Windows.Forms.Panel();
            this.ErrorLabel = new System.Windows.Forms.Label();
            this.NonClientContent = new System.Windows.Forms.WebBrowser();
            this.SageLogo = new System.Windows.Forms.PictureBox();
            this.ShellErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.NonClientArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SageLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ShellErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // ClientArea
            // 
            this.ClientArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ClientArea.AutoScroll = true;
            this.ClientArea.BackColor = System.Drawing.Color.White;
            this.ClientArea.Location = new System.Drawing.Point(0, 65);
            this.ClientArea.Name = "ClientArea";
            this.ClientArea.Size = new System.Drawing.Size(600, 335);
            this.ClientArea.TabIndex = 3;
            // 
            // NonClientArea
            // 
            this.NonClientArea.BackColor = System.Drawing.Color.White;
            this.NonClientArea.Controls.Add(this.ErrorLabel);
            this.NonClientArea.Controls.Add(this.NonClientContent);
            this.NonClientArea.Controls.Add(this.SageLogo);
            this.NonClientArea.Dock = System.Windows.Forms.DockStyle.Top;
            this.NonClientArea.Location = new System.Drawing.Point(0, 0);
            this.NonClientArea.Name = "NonClientArea";
            this.NonClientArea.Size = new System.Drawing.Size(600, 65);
            this.NonClientArea.TabIndex = 2;
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ErrorLabel.AutoSize = true;
            this.ErrorLabel.Location = new System.Drawing.Point(584, 46);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new System.Drawing.Size(0, 13);
            this.ErrorLabel.TabIndex = 4;
            // 
            // NonClientContent
            // 
            this.NonClientContent.AllowWebBrowserDrop = false;
            this.NonClientContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.NonClientContent.IsWebBrowserContextMenuEnabled = false;
            this.NonClientContent.Location = new System.Drawing.Point(5, 0);
            this.NonClientContent.Margin = new System.Windows.Forms.Padding(0);
            this.NonClientContent.MinimumSize = new System.Drawing.Size(20, 20);
            this.NonClientContent.Name = "NonClientContent";
            this.NonClientContent.ScrollBarsEnabled = false;
            this.NonClientContent.Size = new System.Drawing.Size(510, 65);
            this.NonClientContent.TabIndex = 5;
            this.NonClientContent.TabStop = false;
            this.NonClientContent.WebBrowserShortcutsEnabled = false;
            this.NonClientContent.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.NonClientContent_Navigating);
            this.NonClientContent.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.NonClientContent_DocumentCompleted);
            this.NonClientContent.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.NonClientContent_Navigated);
            // 
            // SageLogo
            // 
            this.SageLogo.BackColor = System.Drawing.Color.White;
            this.SageLogo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("SageLogo.BackgroundImage")));
            this.SageLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.SageLogo.Dock = System.Windows.Forms.DockStyle.Right;
            this.SageLogo.InitialImage = null;
            this.SageLogo.Location = new System.Drawing.Point(510, 0);
            this.SageLogo.Name = "SageLogo";
            this.SageLogo.Size = new System.Drawing.Size(90, 65);
            this.SageLogo.TabIndex = 3;
            this.SageLogo.TabStop = false;
            this.SageLogo.Visible = false;
            // 
            // ShellErrorProvider
            // 
            this.ShellErrorProvider.ContainerControl = this;
            // 
            // ShellContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.NonClientArea);
            this.Controls.Add(this.ClientArea);
            this.DoubleBuffered = true;
            this.Name = "ShellContainer";
            this.Size = new System.Drawing.Size(600, 400);
            this.NonClientArea.ResumeLayout(false);
            this.NonClientArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SageLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ShellErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>
		/// Moves the client panel between y=65 and y=15 and changes its height by the same 50
		/// pixels, so its bottom edge stays in place. The header strip and browser are either shown
		/// 65 pixels high or collapsed to zero. The height change is relative, so this must run
		/// only when the setting actually flips.
		/// </summary>
		private void ResizeComponent()
		{
			if(this.LoadNonClientArea)
			{
				this.ClientArea.Location = new System.Drawing.Point(0, 65);
				this.ClientArea.Size = new System.Drawing.Size(this.ClientArea.Size.Width, this.ClientArea.Size.Height - 50);
			}
			else
			{
				// For example, a 600x335 panel at y=65 becomes 600x385 at y=15, and going back
				// reverses it.
				this.ClientArea.Location = new System.Drawing.Point(0, 15);
				this.ClientArea.Size = new System.Drawing.Size(this.ClientArea.Size.Width, this.ClientArea.Size.Height + 50);
			}

			if(this.LoadNonClientArea)
			{
                // Header widths follow the client panel, so the strip spans the same width as the
                // panels below it.
                this.NonClientArea.Size = new System.Drawing.Size(this.ClientArea.Size.Width, 65);
				this.NonClientArea.Visible = true;
			}
			else
			{
                this.NonClientArea.Size = new System.Drawing.Size(0, 0);
				this.NonClientArea.Visible = false;
			}

			if(this.LoadNonClientArea)
			{
				this.NonClientContent.Size = new System.Drawing.Size(this.ClientArea.Size.Width, 65);
				this.NonClientContent.Visible = true;
			}
			else
			{
				this.NonClientContent.Size = new System.Drawing.Size(0, 0);
				this.NonClientContent.Visible = false;
			}
		}

		#region _Properties

		public IShell Shell
		{
			get
			{
				return _Shell;
			}
		}

		/// <summary>
		/// Defaults to true, which matches the designer layout with the client panel at y=65.
		/// </summary>
		public bool LoadNonClientArea
		{
			get
			{
				return m_LoadNonClientArea;
			}
			set
			{
				// The equality check stops ResizeComponent's relative 50-pixel height change from
				// being applied twice for the same state.
				if (m_LoadNonClientArea != value)
				{
					m_LoadNonClientArea = value;
					ResizeComponent();
					this.Refresh();
				}
			}
		}
		#endregion

		#region _Methods

		public void AddFavorite(FavoritesItem favorite)
		{
			_Shell.AddFavorite(favorite);
		}
		#endregion

		#region _Fields
		/// <summary>
		/// Set true just before the control itself assigns DocumentText, so the next Navigating
		/// event is let through; Navigating resets it.
		/// </summary>
		private bool _LoadingNonClientArea = false;
		private bool m_LoadNonClientArea = true;
		/// <summary>
		/// The last non-empty header HTML, written back when the browser reports an empty document.
		/// </summary>
		private string content = "";
		#endregion

		#region Register / Unregister Methods

		/// <summary>
		/// Function for registering the ActiveX DLL.
		/// </summary>
		/// <param name="t"></param>
		[ComRegisterFunction]
		public static void ComRegister(Type t)
		{
			string clsidRoot;
			// The "B" format writes the GUID in braces, the form used for CLSID key names.
			clsidRoot = @"CLSID\" + t.GUID.ToString("B");

			// Expects the class key that standard COM registration has already written; this
			// method only adds the ActiveX subkeys beneath it.
			using (RegistryKey rkCLSID = Registry.ClassesRoot.OpenSubKey(clsidRoot, true))
			{
				rkCLSID.CreateSubKey("Control").Close();

				//
				// MiscStatus KEY
				//
				using (RegistryKey rkMiscStatus = rkCLSID.CreateSubKey("MiscStatus"))
				{
					rkMiscStatus.SetValue("", "131457");
				}

				//
				// Specifies that the server is implemented in a DLL. Default value is the file spec to the DLL that implements the object.
				//
				using (RegistryKey	rkInprocServer32 = rkCLSID.CreateSubKey("InprocServer32"))
				{
					rkInprocServer32.SetValue("CodeBase", t.Assembly.CodeBase);
				}

				using (RegistryKey	rkVersion = rkCLSID.CreateSubKey("Version"))
				{
					Version version = t.Assembly.GetName().Version;
					string versionString = string.Format("{0}.{1}", version.Major, version.Minor);
					if (versionString == "0.0") versionString = "1.0";
					rkVersion.SetValue("", versionString);
				}
			}
		}

		/// <summary>
		/// Method for un-registering the ActiveX DLL.
		/// </summary>
		/// <param name="t"></param>
		[ComUnregisterFunction]
		public static void ComUnregister(Type t)
		{
			string clsidRoot;

			clsidRoot = @"CLSID\" + t.GUID.ToString("B");

			// Removes the whole CLSID key, the standard entries included, not just the subkeys
			// added by ComRegister.
			Registry.ClassesRoot.DeleteSubKeyTree(clsidRoot);
		}
		#endregion

		#region NonClientContent Event Handlers

		private void NonClientContent_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
		{
			// When the browser reports the empty document, the cached header HTML is written back;
			// the flag lets that reload through Navigating.
			if(this.NonClientContent.DocumentText == "<HTML></HTML>\0")
			{
				this._LoadingNonClientArea = true;
				this.NonClientContent.DocumentText = this.content;
			}
		}
		private void NonClientContent_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
		{
			// Caches every non-empty header document so DocumentCompleted can restore it.
			if(this.NonClientContent.DocumentText != "<HTML></HTML>\0")
			{
				this.content = this.NonClientContent.DocumentText;
			}
		}
		private void NonClientContent_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{
			// Any navigation the control did not start is treated as a link click and cancelled.
			// The custom scheme becomes a command, http, https and mailto links open in the
			// system's default handler, and every other scheme is dropped.
			if(!_LoadingNonClientArea)
			{
				e.Cancel = true;
				if(e.Url.Scheme == "sage")
				{
					// Drops the scheme and "://", then the final character, so a link ending in
					// "://Report1/" yields "Report1".
					string commandId = e.Url.OriginalString.Substring(e.Url.Scheme.Length + 3);
					commandId = commandId.Remove(commandId.Length - 1);

					RaiseExecute(commandId);
				}
				else if (e.Url.Scheme == Uri.UriSchemeHttp || e.Url.Scheme == Uri.UriSchemeHttps || e.Url.Scheme == Uri.UriSchemeMailto)
					System.Diagnostics.Process.Start(e.Url.AbsoluteUri);
			}
			// Reset on every navigation, so only the one navigation that follows a content load is
			// allowed.
			_LoadingNonClientArea = false;
			// The logo, hidden in the designer, appears once any header navigation has happened.
			SageLogo.Show();
		}

		/// <summary>
		/// Fires through the shell's "Events" broker rather than the Execute event. The link text
		/// arrives as CommandData, while LinkCaption and CommandId stay empty.
		/// </summary>
		private void RaiseExecute(string commandData)
		{
			ExecuteEventArgs args = new ExecuteEventArgs();
			args.LinkCaption = "";
			args.CommandId = "";
			args.CommandData = commandData;

			EventBroker eventBroker = (EventBroker)_Shell.Services["Events"];
			eventBroker.FireEvent("Execute", _Shell, args);
		}
		#endregion NonClientContent Event Handlers
	}
}
