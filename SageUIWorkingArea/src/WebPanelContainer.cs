/*
 * Wraps a WebBrowserExtended that fills the control and turns its browser events into three events
 * of its own: LoadingCompleted for each finished document, Execute for links in a custom scheme,
 * and NavigateError with the status code. LoadSite starts navigation to a given address.
 */
namespace Sage.UI.WorkingArea
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Web;
    using System.Windows.Forms;


    internal class WebPanelContainer : UserControl
    {
        #region Components
        private WebBrowserExtended WebBrowser;
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Stops any navigation still in progress before the control is released.
            if (this.WebBrowser != null)
                WebBrowser.Stop();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.WebBrowser = new WebBrowserExtended();
            this.SuspendLayout();
            // 
            // WebBrowser
            // 
            this.WebBrowser.AllowWebBrowserDrop = false;
            this.WebBrowser.Dock = DockStyle.Fill;
            this.WebBrowser.Location = new System.Drawing.Point(0, 0);
            this.WebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebBrowser.Name = "WebBrowser";
            this.WebBrowser.Size = new System.Drawing.Size(438, 200);
            this.WebBrowser.TabIndex = 0;
            this.WebBrowser.TabStop = false;
            this.WebBrowser.Navigating += new WebBrowserNavigatingEventHandler(WebBrowser_Navigating);
            this.WebBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowser_DocumentCompleted);
            this.WebBrowser.NavigateError += new WebBrowserNavigateErrorEventHandler(WebBrowser_NavigateError);
            //
            // WebPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.WebBrowser);
            this.DoubleBuffered = true;
            this.Name = "WebPanelContainer";
            this.Size = new System.Drawing.Size(438, 200);
            this.ResumeLayout(false);
        }

        private IContainer components = null;

        #region Constructor

        public WebPanelContainer()
        {
            InitializeComponent();
        }

        #endregion

        public void LoadSite(string siteUri)
        {
            WebBrowser.Navigate(siteUri);
        }

        #region Events
        /// <summary>
        /// Links in this scheme are cancelled even when nothing handles Execute, so they never
        /// reach the browser; a subscriber receives the full absolute URI.
        /// </summary>
        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.Scheme == "sage")
            {
                e.Cancel = true;
                if (Execute != null)
                    Execute(e.Url.AbsoluteUri);
            }
        }

        public delegate void OnLoadingCompleted();
        public delegate void OnExecute(string commandData);
        public delegate void OnNavigateError(string statusCode);


        public event OnLoadingCompleted LoadingCompleted;
        public event OnExecute Execute;
        public event OnNavigateError NavigateError;

        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (LoadingCompleted != null)
                LoadingCompleted();
        }

        /// <summary>
        /// The error is cancelled only when a handler exists; otherwise the browser's own error
        /// handling continues.
        /// </summary>
        private void WebBrowser_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            if (NavigateError != null)
            {
                e.Cancel = true;
                NavigateError(e.StatusCode.ToString());
            }
            
        }
        #endregion
    }
}
