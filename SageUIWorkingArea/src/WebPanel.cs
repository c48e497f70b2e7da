/*
 * Shows a web page in a WebPanelContainer and passes loading completion, navigation errors and
 * page commands to its own WebGadget. The gadget is a new instance that only copies shell and name
 * from the one given. SiteUrl is only stored; LoadSite navigates to the URL it is given and does
 * not read SiteUrl.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Sage.UI.WorkingArea
{
    internal class WebPanel: GenericPanel
    {
        #region PANEL CONSTRUCTORS
        public WebPanel(WebGadget gadget)
        {
            Initialize();
            _Gadget.Shell   = gadget.Shell;
            _Gadget.Name    = gadget.Name;
        }

        public WebPanel()
        {
            Initialize();
        }
        #endregion

        private WebGadget _Gadget;
        private WebPanelContainer _Container;
        private string _SiteUrl;
        public XmlNode AdditionalConfiguration;

        private void Initialize()
        {
            _Name = "WebPanel";

            _PreferredHeight = _PreferredWidth = 1;
            // The panel grows in both directions, starting from 1 by 1.
            _HeightCanGrow = _WidthCanGrow = true;
            Height = _PreferredHeight;
            Width = _PreferredWidth;
            _Gadget = new WebGadget();

            _Container = new WebPanelContainer();
            _PanelFrame.Client.Controls.Add(_Container);
            _Container.LoadingCompleted += new WebPanelContainer.OnLoadingCompleted(Container_LoadingCompleted);
            _Container.Execute += new WebPanelContainer.OnExecute(Container_Execute);
            _Container.NavigateError += new WebPanelContainer.OnNavigateError(Container_NavigateError);
            _PanelFrame.MaximizePanel += new PanelFrame.OnMaximizePanel(PanelFrame_MaximizePanel);
        }

        /// <summary>
        /// Only the command data reaches the gadget, since the container's handler carries nothing
        /// else.
        /// </summary>
        private void Container_Execute(string commandData)
        {
            _Gadget.Execute(commandData);
        }

        public string SiteUrl
        {
            get { return _SiteUrl; }
            set { _SiteUrl = value; }
        }

        public void LoadSite(string siteUrl)
        {
            _Container.LoadSite(siteUrl);
        }

        private void Container_LoadingCompleted()
        {
            _Gadget.LoadingCompleted();
        }

        /// <summary>
        /// Unlike NewsPanel, this panel keeps no loading flag; completion and errors go straight to
        /// the gadget.
        /// </summary>
        private void Container_NavigateError(String statusCode) 
        {
            _Gadget.NavigateError(statusCode);
        }

        private void PanelFrame_MaximizePanel()
        {
            MaximizePanel();
        }

        public override UserControl Container
        {
            get { return _Container; }
        }

        public override IWorkingAreaGadget Gadget
        {
            get { return _Gadget; }
        }

        public override void Run()
        {
            Gadget.Run(this);
        }

        /// <summary>
        /// The gadget and the container are disposed before the base panel.
        /// </summary>
        public override void Dispose()
        {
            _Gadget.Dispose();
            _Container.Dispose();
            base.Dispose();
        }
        /// <summary>
        /// The container follows the frame's client size once the base has resized the frame.
        /// </summary>
        public override void Resize(Size gadgetSize)
        {
            base.Resize(gadgetSize);
            _Container.Width = _PanelFrame.Client.Size.Width;
            _Container.Height = _PanelFrame.Client.Size.Height;
        }
    }
}
