/*
 * Hosts a favourites container inside the panel frame and pairs it with its own FavoritesGadget.
 * Initialize builds both, adds the container to the frame's client area, and routes frame maximise
 * requests to the panel and container Execute requests to the gadget. The panel's other methods
 * pass view, icon and favourite edits straight to the container, and Resize keeps the container
 * the size of the frame's client area.
 */
namespace Sage.UI.WorkingArea
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Xml;

    //***********************************************************************************
    // Favorites Panel
    //***********************************************************************************

    internal class FavoritesPanel : GenericPanel
    {
        /// <summary>
        /// Not read in this class.
        /// </summary>
        public XmlNode AdditionalConfiguration = null;
        /// <summary>
        /// Set by SetConfiguration.
        /// </summary>
        public XmlNode FavoritesConfiguration = null;
        
        private FavoritesGadget _Gadget = null;
        private FavoritesPanelContainer _Container = null;

        #region Constructor

        //***********************************************************************************
        // Constructor
        public FavoritesPanel(FavoritesGadget gadget)
        {
            // Initialize creates a fresh gadget, and only the passed gadget's Shell and Name are
            // copied onto it; the passed instance itself is not kept. The container gets the same
            // Shell.
            Initialize();
            _Gadget.Shell = gadget.Shell;
            _Gadget.Name = gadget.Name;
            _Container.Shell = gadget.Shell;
        }

        //***********************************************************************************
        // Constructor
        public FavoritesPanel()
        {
            // Without a gadget argument, neither the gadget nor the container receives a Shell.
            Initialize();
        }

        //***********************************************************************************
        // Initialize
        private void Initialize()
        {
            _Name = "FavoritesPanel";
            // Starts at 1x1 with no growth; the container is sized later by Resize.
            _PreferredHeight = 1;
            _PreferredWidth = 1;
            _HeightCanGrow = false;
            _WidthCanGrow = false;

            this.Height = _PreferredHeight;
            this.Width = _PreferredWidth;

            _Gadget = new FavoritesGadget();
            _Container = new FavoritesPanelContainer();
            // The container sits in the frame's client area, and Resize later matches it to that
            // area's size.
            _PanelFrame.Client.Controls.Add(_Container);
            _PanelFrame.MaximizePanel += new PanelFrame.OnMaximizePanel(PanelFrame_MaximizePanel);
            _Container.Execute += new FavoritesPanelContainer.OnExecute(Container_Execute);

            
        }

        public void SetConfiguration(XmlNode configuration, string name, string template)
        {
            FavoritesConfiguration = configuration;
            // Name and template are written straight into the container's fields.
            _Container._Name = name;
            _Container._Template = template;
        }

        #endregion

        #region Methods
        public void ImageSize(int width, int height)
        {
            _Container.ImageSize(width, height);
        }

        public void ViewStyle(String viewStyle)
        {
            _Container.ViewStyle(viewStyle);
        }

        public void AddFavorite(FavoritesItem favorite)
        {
            _Container.AddFavorite(favorite);
        }

        public void AddFavorite(String text, String image, String command)
        {
            _Container.AddFavorite(text, image, command);
        }

        internal void LoadFavorite(string text, string image, string command)
        {
            _Container.LoadFavorite(text, image, command);
        }
        #endregion

        #region Events

        private void PanelFrame_MaximizePanel()
        {
            this.MaximizePanel();
        }

        private void Container_Execute(string linkCaption, string commandData)
        {
            // Execute requests from the container are run through this panel's own gadget.
            _Gadget.Execute(linkCaption, commandData);
        }

        #endregion

        public void DeleteFavorite()
        {
            _Container.DeleteFavorite();
        }

        public void RenameFavorite()
        {
            _Container.RenameFavorite();
        }

        public void SetIconSize(int size)
        {
            _Container.SetIconSize(size);
        }

        public void SetLargeIconView()
        {
            // SetLargeIconView and SetSmallIconView both pass true to the container.
            _Container.SetLargeIconView(true);
        }

        public void SetSmallIconView()
        {
            _Container.SetSmallIconView(true);
            
        }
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
            // base.Resize runs first, so the client size read next reflects the new gadget size.
            base.Resize(gadgetSize);
            _Container.Width = _PanelFrame.Client.Size.Width;
            _Container.Height = _PanelFrame.Client.Size.Height;
        }

        #endregion
    }
}
