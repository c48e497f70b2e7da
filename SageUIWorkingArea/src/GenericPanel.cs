/*
 * Abstract base for working-area panels. It owns a PanelFrame, stores layout preferences with the
 * current height and width, and toggles a maximized view. Subclasses supply the hosted Container
 * control, the Gadget and Run. Load copies the panel name and the gadget's refresh and filter
 * support onto the frame, lets the gadget load into this panel, then shows the frame. Show and
 * hide calls are passed to the container's UI thread when needed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Sage.UI.WorkingArea
{
    public abstract class GenericPanel : IWorkingAreaPanel
    {             
        private Point _positionSaved;
        private Size _sizeSaved;
        private Point _framePositionSaved;
        private Size _frameSizeSaved;
        private Panels _panels;

        
        protected Point _MatrixPosition;                   
        protected String _Name;
        protected String _Id;
        protected int _PreferredHeight;
        protected int _PreferredWidth;
        protected bool _HeightCanGrow;
        protected bool _WidthCanGrow;                        
        protected int _Height;
        protected int _Width;
        protected PanelFrame _PanelFrame;

        public abstract UserControl Container { get; }
        public abstract IWorkingAreaGadget Gadget { get; }
        public abstract void Run();

        /// <summary>
        /// State for MaximizePanel: the prev values are captured on maximize and put back on
        /// restore.
        /// </summary>
        private Boolean _Maximized = false;
        private Size prevPanelFrameSize = Size.Empty;
        private Size prevContainerSize = Size.Empty;
        private Point prevPanelFrameLocation = Point.Empty;
        private Point prevContainerLocation = Point.Empty;

        public GenericPanel()
        {
            Initialize();          
        }

      

        /// <summary>
        /// The frame must exist before Position moves it. Height and Width start at the preferred 1
        /// by 1.
        /// </summary>
        private void Initialize()
        {
            _Name = "Panel";
            _PreferredHeight = _PreferredWidth = 1;
            _HeightCanGrow = _WidthCanGrow = false;
            Height = _PreferredHeight;
            Width = _PreferredWidth;
            _PanelFrame = new PanelFrame();
            _MatrixPosition = new Point(0,0);            
            Position(new Point(0, 0));                      
        }

        public void ShowContainer()
        {
            // Off the container's UI thread, Invoke runs Show on that thread and blocks until it
            // returns; HideContainer works the same way.
            if (!Container.InvokeRequired)
                Container.Show();
            else
            {
                Container.Invoke(new MethodInvoker(Container.Show));
            }
        }

        public void HideContainer()
        {
            if (!Container.InvokeRequired)
                Container.Hide();
            else
            {
                Container.Invoke(new MethodInvoker(Container.Hide));
            }
        }

        /// <summary>
        /// Toggles between normal and maximized. The frame's grandparent must be a Panel, since its
        /// scroll state and AutoScroll are used; AutoScroll is off while maximized and set to true
        /// on restore.
        /// </summary>
        public void MaximizePanel()
        {

            if (_Maximized)
            {
                _PanelFrame.ChangeImageButton(Properties.Resources.Maximize);

                Container.Size = prevContainerSize;
                Container.Location = prevContainerLocation;

                _PanelFrame.Size = prevPanelFrameSize;
                _PanelFrame.Location = prevPanelFrameLocation;

                (_PanelFrame.Parent.Parent as Panel).AutoScroll = true;

                _PanelFrame.Refresh();
                Container.Refresh();

                _Maximized = false;
            }
            else
            {

                _PanelFrame.ChangeImageButton(Properties.Resources.Restore);

                // These are saved before anything changes, so restore can put back the exact sizes
                // and locations.
                prevPanelFrameSize = _PanelFrame.Size;
                prevPanelFrameLocation = _PanelFrame.Location;
                prevContainerSize = Container.Size;
                prevContainerLocation = Container.Location;

                _PanelFrame.Location = new Point(15, 0);

                // Example: with a grandparent client area of 800 by 600 and no vertical scrollbar,
                // the frame becomes 768 by 596 at (15, 0). With a visible 17-pixel scrollbar it is
                // 787 wide instead.
                if ((_PanelFrame.Parent.Parent as Panel).VerticalScroll.Visible)
                    _PanelFrame.Width = _PanelFrame.Parent.Parent.ClientSize.Width - SystemInformation.VerticalScrollBarWidth + 4;
                else
                    _PanelFrame.Width = _PanelFrame.Parent.Parent.ClientSize.Width - 32;

                _PanelFrame.Height = _PanelFrame.Parent.Parent.ClientSize.Height - 4;
                (_PanelFrame.Parent.Parent as Panel).AutoScroll = false;

                // The container sits at (0, 0), is sized to the frame, then shrinks by 8 and 28,
                // giving 760 by 568 in the example above.
                Container.Location = new Point(0, 0);
                Container.Size = _PanelFrame.Size;

                Container.Width = Container.Width - 8;
                Container.Height = Container.Height - 28;

                // Both move to the top of their parent's z-order, so the maximized panel is drawn
                // above its siblings.
                _PanelFrame.BringToFront();
                Container.BringToFront();

                _Maximized = true;

            }

        }

        #region properties         

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        public int PreferredHeight
        {
            get
            {
                return _PreferredHeight;
            }
            // Setting the preferred height also resets the current Height, which overwrites any
            // earlier value.
            set
            {
                _PreferredHeight = value;
                _Height = value;
            }
        }

        public int PreferredWidth
        {
            get
            {
                return _PreferredWidth;
            }
            // As with PreferredHeight, the current Width is reset as well.
            set
            {
                _PreferredWidth = value;
                _Width = value;
            }
        }
        public bool HeightCanGrow
        {
            get
            {
                return _HeightCanGrow;
            }
            set
            {
                _HeightCanGrow = value;
            }
        }

        public bool WidthCanGrow
        {
            get
            {
                return _WidthCanGrow;
            }
            set
            {
                _WidthCanGrow = value;
            }
        }

        public int Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
            }
        }

        public int Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }

        public IPanelFrame Frame
        {
            get
            {
                return _PanelFrame;
            }
        }
        #endregion

   

        /// <summary>
        /// Gadget must return a usable gadget by now. The frame is shown only after Gadget.Load
        /// returns.
        /// </summary>
        public virtual void Load()
        {
            _PanelFrame.Name = _Name;
            _PanelFrame.SupportsRefresh = Gadget.SupportsRefresh;
            _PanelFrame.SupportsFilter = Gadget.SupportsFilter;
            Gadget.Load(this);

            _PanelFrame.Show();
        }

        public virtual void Dispose()
        {
            _PanelFrame.HideLoadingProgress();
            _PanelFrame.Dispose();
        }

        public void Position(Point gadgetPosition)
        {
            _PanelFrame.Left = gadgetPosition.X;
            _PanelFrame.Top = gadgetPosition.Y;
        }

        public virtual void Resize(Size gadgetSize)
        {
            _PanelFrame.Width = gadgetSize.Width;
            _PanelFrame.Height = gadgetSize.Height;
        }

        public virtual void AddOptionMenu(String title, String action)
        {            
            _PanelFrame.AddOptionMenu(title, action);
        }
        #region IWorkingAreaPanel Members


        /// <summary>
        /// With explicit implementation, MatrixPosition can only be reached through an
        /// IWorkingAreaPanel reference.
        /// </summary>
        Point IWorkingAreaPanel.MatrixPosition
        {
            get
            {
                return _MatrixPosition;
            }
            set
            {
                _MatrixPosition = value;
            }
        }
        #endregion
    }
}
