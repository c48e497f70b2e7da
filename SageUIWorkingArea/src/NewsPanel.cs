/*
 * Shows news in a NewsPanelContainer and reports back to its own NewsGadget. It holds the feed
 * settings (update frequency, filter, country and RSS) as plain strings for the gadget. It also
 * keeps a loading flag that LoadSite sets and that is cleared when the container reports
 * completion or a navigation error. The gadget is a fresh instance that only copies shell and name
 * from the one given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Sage.UI.WorkingArea
{
    internal class NewsPanel: GenericPanel
    {
        #region PANEL CONSTRUCTORS
        public NewsPanel(NewsGadget gadget)
        {
            Initialize();
            _Gadget.Shell   = gadget.Shell;
            _Gadget.Name    = gadget.Name;
        }

        public NewsPanel()
        {
            Initialize();
        }
        #endregion

        private NewsGadget _Gadget;
        private NewsPanelContainer _Container;
        public XmlNode AdditionalConfiguration;
        private bool loading = false;
        public bool IsLoading
        {
            get { return loading; }
            set { if(value!=loading) loading = value; }
        }
        private string _UpdateFrequency;
        private string _FeedFilter;
        private string _Country;
        private string _Rss;

        private void Initialize()
        {
            _Name = "NewsPanel";

            _PreferredHeight = _PreferredWidth = 1;
            // Unlike the report finder, this panel may grow in both directions.
            _HeightCanGrow = _WidthCanGrow = true;
            Height = _PreferredHeight;
            Width = _PreferredWidth;
            _Gadget = new NewsGadget();

            _Container = new NewsPanelContainer();
            _PanelFrame.Client.Controls.Add(_Container);
            _Container.LoadingCompleted += new NewsPanelContainer.OnLoadingCompleted(Container_LoadingCompleted);
            _Container.NavigateError += new NewsPanelContainer.OnNavigateError(Container_NavigateError);
            _PanelFrame.MaximizePanel += new PanelFrame.OnMaximizePanel(PanelFrame_MaximizePanel);
        }

        public string UpdateFrequency
        {
            get { return _UpdateFrequency; }
            set { _UpdateFrequency = value; }
        }

        public string Rss
        {
            get { return _Rss; }
            set { _Rss = value; }
        }

        public void LoadSite(string siteUrl)
        {
            loading = true;
            _Container.LoadSite(siteUrl);
        }

        public string FeedFilter
        {
            get { return _FeedFilter; }
            set { _FeedFilter = value; }
        }

        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }

        /// <summary>
        /// The argument goes to the container as document text. Loading is not set here, though a
        /// later completion still clears it.
        /// </summary>
        public void LoadNews(string feedUri)
        {
            _Container.LoadNews(feedUri);
        }

        /// <summary>
        /// The gadget is told first, so IsLoading still reads true during its callback.
        /// </summary>
        private void Container_LoadingCompleted()
        {
            _Gadget.LoadingCompleted();
            loading = false;
        }

        /// <summary>
        /// The status code arrives as text, and the flag is cleared after the gadget is told, as on
        /// completion.
        /// </summary>
        private void Container_NavigateError(String statusCode) 
        {
            _Gadget.NavigateError(statusCode);
            loading = false;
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
        /// The container is stretched to the frame's client area after the base has resized it.
        /// </summary>
        public override void Resize(Size gadgetSize)
        {
            base.Resize(gadgetSize);
            _Container.Width = _PanelFrame.Client.Size.Width;
            _Container.Height = _PanelFrame.Client.Size.Height;
        }
    }
}
