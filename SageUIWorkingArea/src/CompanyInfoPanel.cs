/*
 * Shows company information as HTML in a restricted browser and turns clicks on links of one
 * custom URL scheme into Execute requests. The container lets exactly one navigation through after
 * LoadDocument and cancels every other, so ordinary links never leave the page. CompanyInfoPanel
 * owns a CompanyInfoGadget and the container, and forwards link commands and load completion to
 * the gadget. It also keeps CompanyInfoPanelElement entries for the logo, name, address and two
 * fiscal values, each with a show flag, title, value and command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;


namespace Sage.UI.WorkingArea
{
    //***********************************************************************************
    // Company Info Panel container
    //***********************************************************************************

    internal class CompanyInfoPanelContainer : UserControl
    {

        #region Events

        public delegate void OnLoadingCompleted();
        public delegate void OnExecute(string linkCaption, string commandData);

        public event OnLoadingCompleted LoadingCompleted;
        public event OnExecute Execute;

        #endregion

        #region Components

        private System.Windows.Forms.WebBrowser Browser;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructor/Destructor


        //***********************************************************************************
        // Constructor
        public CompanyInfoPanelContainer()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// True from LoadDocument until the next Navigating event; that one navigation is let
        /// through, and every later one is cancelled.
        /// </summary>
        private bool _LoadingDocument = false;
        
        #endregion

        #region Methods

        public void LoadDocument(string html)
        {
            _LoadingDocument = true;

            // Empty or whitespace HTML shows a blank page, and a null string would throw at Trim.
            if (html.Trim() != "")
            {
                Browser.DocumentText = html;
            }
            else
            {
                Browser.Navigate("about:blank");
            }
        }

        /// <summary>
        /// Every navigation other than the one started by LoadDocument is cancelled, and only links
        /// of the custom scheme are turned into commands.
        /// </summary>
        private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!_LoadingDocument)
            {
                e.Cancel = true;

                if (e.Url.Scheme == "sage")
                {
                    // The first path segment is the caption, and the second, if present, is the
                    // command data with %20 turned into spaces. When a second segment exists, the
                    // caption loses its last character, so "Report/" becomes "Report".
                    string linkCaption = e.Url.Segments[0];
                    string commandData = "";

                    if (e.Url.Segments.Length > 1)
                    {
                        commandData = e.Url.Segments[1].Replace("%20", " ");
                        linkCaption = linkCaption.Remove(linkCaption.Length - 1);

                    }

                    // The event receives the command data as its first argument and the caption as
                    // its second.
                    if (Execute != null)
                        Execute(commandData, linkCaption);
                    
                }
            }
            // Cleared on every Navigating call, whether allowed or not, so a later click cannot
            // slip through.
            _LoadingDocument = false;
        }

        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Fired for every completed document, including the blank page.
            if (LoadingCompleted != null)
                LoadingCompleted();
        }

        #endregion

        #region Dispose

        //***********************************************************************************
        // Dispose
        protected override void Dispose(bool disposing)
        {
            // Nothing in this class assigns components, so only the base disposal does any work.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        //***********************************************************************************
        // InitializeComponent
        private void InitializeComponent()
        {
            this.Browser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // Browser
            // 
            this.Browser.AllowWebBrowserDrop = false;
            this.Browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Browser.IsWebBrowserContextMenuEnabled = false;
            this.Browser.Location = new System.Drawing.Point(0, 0);
            this.Browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.Browser.Name = "Browser";
            this.Browser.ScrollBarsEnabled = false;
            this.Browser.Size = new System.Drawing.Size(207, 163);
            this.Browser.TabIndex = 1;
            this.Browser.TabStop = false;
            this.Browser.WebBrowserShortcutsEnabled = false;
            this.Browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.Browser_DocumentCompleted);
            this.Browser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.Browser_Navigating);
            // 
            // CompanyInfoPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Controls.Add(Browser);
            this.Name = "CompanyInfoPanelContainer";
            this.Size = new System.Drawing.Size(207, 163);
            this.ResumeLayout(false);

        }
        #endregion
    }


    //***********************************************************************************
    // Company Info Panel
    //***********************************************************************************

    internal class CompanyInfoPanel : GenericPanel
    {
        #region Components

        /// <summary>
        /// Created by Initialize; it receives forwarded link commands and load completion.
        /// </summary>
        private CompanyInfoGadget _Gadget = null;
        private CompanyInfoPanelContainer _Container = null;

        #endregion

        #region Constructor/Destructor

        //***********************************************************************************
        // Constructor
        public CompanyInfoPanel(CompanyInfoGadget gadget)
        {
            Initialize();
            // As in the favourites panel, only Shell and Name are copied onto the new gadget, and
            // the container gets no Shell here.
            _Gadget.Shell = gadget.Shell;
            _Gadget.Name = gadget.Name;
        }

        //***********************************************************************************
        // Constructor
        public CompanyInfoPanel()
        {
            Initialize();
        }

        #endregion

        #region Properties

        public System.Xml.XmlNode AdditionalConfiguration
        {
            get { return _AdditionalConfiguration; }
            set { _AdditionalConfiguration = value; }
        }
       
        /// <summary>
        /// Backing field of AdditionalConfiguration; not read in this class.
        /// </summary>
        private System.Xml.XmlNode _AdditionalConfiguration = null;
        /// <summary>
        /// Each element starts non-null, with Show false and empty strings, and the setters accept
        /// any value, including null.
        /// </summary>
        private CompanyInfoPanelElement _CompanyLogo = new CompanyInfoPanelElement();
        private CompanyInfoPanelElement _CompanyName = new CompanyInfoPanelElement();
        private CompanyInfoPanelElement _CompanyAddress = new CompanyInfoPanelElement();
        private CompanyInfoPanelElement _CompanyFiscalNumber = new CompanyInfoPanelElement();
        private CompanyInfoPanelElement _CompanyFiscalId = new CompanyInfoPanelElement();
        
        #endregion

        #region Methods

        public void LoadDocument(string html)
        {
            // Passes straight through to the container, which lets this one navigation through.
            _Container.LoadDocument(html);
        }

        #endregion


        #region Properties

        //***********************************************************************************
        // Company Logo
        public CompanyInfoPanelElement CompanyLogo
        {
            get { return _CompanyLogo; }
            set { _CompanyLogo = value; }
        }

        //***********************************************************************************
        // Company Name
        public CompanyInfoPanelElement CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }

        //***********************************************************************************
        // Company Address
        public CompanyInfoPanelElement CompanyAddress
        {
            get { return _CompanyAddress; }
            set { _CompanyAddress = value; }
        }
       
        //***********************************************************************************
        // Company Fiscal Number
        public CompanyInfoPanelElement CompanyFiscalNumber
        {
            get { return _CompanyFiscalNumber; }
            set { _CompanyFiscalNumber = value; }
        }

        //***********************************************************************************
        // Company Fiscal Id
        public CompanyInfoPanelElement CompanyFiscalId
        {
            get { return _CompanyFiscalId; }
            set { _CompanyFiscalId = value; }
        }
        #endregion

        #region Initialize

        //***********************************************************************************
        // Initialize
        private void Initialize()
        {
            this.Name = "CompanyInfoPanel";
            // Starts at 1x1 and fixed; Resize later matches the container to the frame's client
            // area.
            _PreferredHeight = _PreferredWidth = 1;
            _HeightCanGrow = _WidthCanGrow = false;

            this.Height = _PreferredHeight;
            this.Width = _PreferredWidth;

            _Gadget = new CompanyInfoGadget();
            _Container = new CompanyInfoPanelContainer();
            _PanelFrame.Client.Controls.Add(_Container);

            // Load completion and link commands are wired before the panel runs, so the first
            // document's completion reaches the gadget.
            _Container.LoadingCompleted += new CompanyInfoPanelContainer.OnLoadingCompleted(_Container_LoadingCompleted);
            _Container.Execute += new CompanyInfoPanelContainer.OnExecute(_Container_Execute);
            _PanelFrame.MaximizePanel += new PanelFrame.OnMaximizePanel(PanelFrame_MaximizePanel);
        }
        #endregion

        #region Events

        private void PanelFrame_MaximizePanel()
        {
            this.MaximizePanel();
        }

        private void _Container_Execute(string linkCaption, string commandData)
        {
            // Passes this panel together with both strings to the gadget, in the order the
            // container supplied them.
            _Gadget.Execute(this, linkCaption, commandData);
        }

        private void _Container_LoadingCompleted()
        {
            _Gadget.LoadingComplete(this);
        }
        #endregion

        #region IWorkingAreaPanel Members

        public override System.Windows.Forms.UserControl Container
        {
            get { return _Container; }
        }

        public override IWorkingAreaGadget Gadget
        {
            get { return _Gadget; }
        }

        public override void Run()
        {
            this.Gadget.Run(this);
        }

        public override void Dispose()
        {
            // Disposes the gadget first, then the container, then the base panel.
            _Gadget.Dispose();
            _Container.Dispose();
            
            base.Dispose();
        }
        
        //***********************************************************************************
        // Resize
        public override void Resize(System.Drawing.Size gadgetSize)
        {
            base.Resize(gadgetSize);
            // Read after base.Resize, so the container matches the updated client area.
            _Container.Width = _PanelFrame.Client.Size.Width;
            _Container.Height = _PanelFrame.Client.Size.Height;
        }

        #endregion

        
    }

    /// <summary>
    /// Plain data holder for one company-info item, with a Show flag, Title, Value and Command;
    /// nothing in this class decides how they are displayed.
    /// </summary>
    internal class CompanyInfoPanelElement
    {
        public bool Show = false;
        public string Title = "";
        public string Value = "";
        public string Command = "";
    }
}
