/*
 * Wraps a WebBrowser that shows either a site or given HTML text, and keeps the user from
 * navigating inside it. Only the navigation that follows a load call goes through. Later link
 * clicks are cancelled, and http or https links are handed to the system with Process.Start.
 * Completed documents are reported through LoadingCompleted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Web;

namespace Sage.UI.WorkingArea
{
    internal partial class NewsPanelContainer : UserControl
    {
        public delegate void OnLoadingCompleted();
        public delegate void OnNavigateError(String statusCode);


        public NewsPanelContainer()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.NewsBrowser = new WebBrowserExtended();
            this.SuspendLayout();
            // 
            // NewsBrowser
            // 
            this.NewsBrowser.AllowWebBrowserDrop = false;
            this.NewsBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NewsBrowser.IsWebBrowserContextMenuEnabled = false;
            this.NewsBrowser.Location = new System.Drawing.Point(0, 0);
            this.NewsBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.NewsBrowser.Name = "NewsBrowser";
            this.NewsBrowser.Size = new System.Drawing.Size(438, 200);
            this.NewsBrowser.TabIndex = 0;
            this.NewsBrowser.TabStop = false;
            this.NewsBrowser.WebBrowserShortcutsEnabled = false;
            this.NewsBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.FeedBrowser_Navigating);
            this.NewsBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.FeedBrowser_DocumentCompleted);
            this.NewsBrowser.NavigateError += new WebBrowserNavigateErrorEventHandler(this.WebBrowser_NavigateError);
            // 
            // NewsPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.NewsBrowser);
            this.DoubleBuffered = true;
            this.Name = "NewsPanelContainer";
            this.Size = new System.Drawing.Size(438, 200);
            this.ResumeLayout(false);

        }
        #endregion

        private IContainer components = null;
        private WebBrowserExtended NewsBrowser;

        public event OnLoadingCompleted LoadingCompleted;
        public event OnNavigateError NavigateError;

        /// <summary>
        /// Both load methods set this flag and DocumentCompleted clears it, so the navigations of
        /// one load, those of its frames too, are let through.
        /// </summary>
        private bool _LoadingNews = false;

        public void LoadSite(string siteUri)
        {
            _LoadingNews = true;
            NewsBrowser.Navigate(siteUri);
        }

        public void LoadNews(string feedUri)
        {
            _LoadingNews = true;
            // The argument is rendered as document text, not navigated to. Setting DocumentText
            // still raises Navigating, which the flag lets through.
            NewsBrowser.DocumentText = feedUri;
        }

        private void FeedBrowser_Navigating(object sender,
            WebBrowserNavigatingEventArgs e)
        {
            if (!_LoadingNews) 
            {                 e.Cancel = true;                 if (!e.Url.IsFile && IsWebLink(e.Url))  System.Diagnostics.Process.Start(e.Url.AbsoluteUri);             }
        }

        private static bool IsWebLink(Uri url)
        {
            return url != null && url.IsAbsoluteUri
                && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps);
        }

        private void FeedBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            _LoadingNews = false;
            if (LoadingCompleted != null) 
            {
                LoadingCompleted();
            }
        }

        private void WebBrowser_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e) 
        {
            if (NavigateError != null) 
            {
                e.Cancel = true;
                NavigateError(e.StatusCode.ToString());
            }
        }
    }
}
