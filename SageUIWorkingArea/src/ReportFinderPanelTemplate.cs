/*
 * Describes one panel type: a default size of 1x1 that cannot grow, plus an
 * AdditionalConfiguration XML node. CreatePanel builds a ReportFinderPanel for a
 * ReportFinderGadget, copies the size settings and gives the panel its own copy of the
 * configuration. ReloadPanel gives an existing panel a fresh copy. AdditionalConfiguration must be
 * set before either is called.
 */
using System.Xml;

namespace Sage.UI.WorkingArea
{
    internal class ReportFinderPanelTemplate : IWorkingAreaPanelTemplate
    {
        #region Private variables

        private XmlNode _AdditionalConfiguration;
        private string _Name;
        private int _PreferredHeight;
        private int _PreferredWidth;
        private bool _HeightCanGrow;
        private bool _WidthCanGrow;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReportFinderPanelTemplate()
        {
            Initialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Internal initialization.
        /// </summary>
        private void Initialize()
        {
            _Name = "ReportFinderPanelTemplate";
            _PreferredHeight = _PreferredWidth = 1;
            _HeightCanGrow = _WidthCanGrow = false;
        }
        #endregion

        #region Public Properties

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int PreferredHeight
        {
            get { return _PreferredHeight; }
            set { _PreferredHeight = value; }
        }

        public int PreferredWidth
        {
            get { return _PreferredWidth; }
            set { _PreferredWidth = value; }
        }

        public bool HeightCanGrow
        {
            get { return _HeightCanGrow; }
            set { _HeightCanGrow = value; }
        }

        public bool WidthCanGrow
        {
            get { return _WidthCanGrow; }
            set { _WidthCanGrow = value; }
        }

        public XmlNode AdditionalConfiguration
        {
            get { return _AdditionalConfiguration; }
            set { _AdditionalConfiguration = value; }
        }
        #endregion

        #region Public Methods

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
        {
            // The default panel name is the template name plus "Panel", which is
            // "ReportFinderPanelTemplatePanel" unless Name was changed.
            return CreatePanel(gadget, _Name + "Panel", parameters);
        }

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
        {
            // The gadget must be a ReportFinderGadget, or the cast throws InvalidCastException.
            IWorkingAreaPanel panel = new ReportFinderPanel((ReportFinderGadget)gadget);
            panel.Name = name;
            panel.PreferredHeight = _PreferredHeight;
            panel.PreferredWidth = _PreferredWidth;
            panel.HeightCanGrow = _HeightCanGrow;
            panel.WidthCanGrow = _WidthCanGrow;
            // Clone copies the node with all its children, so changes a panel makes to its
            // configuration never reach the template or other panels.
            XmlNode xmlAdditionalConfiguration = AdditionalConfiguration.Clone();
            ((ReportFinderPanel)panel).AdditionalConfiguration = xmlAdditionalConfiguration;
            return panel;
        }

        public void ReloadPanel(IWorkingAreaPanel panel)
        {
            // Replaces the panel's configuration with a fresh copy, discarding changes made to the
            // old one; the panel must be a ReportFinderPanel.
            ReportFinderPanel p = (ReportFinderPanel)panel;
            XmlNode xmlAdditionalConfiguration = AdditionalConfiguration.Clone();
            p.AdditionalConfiguration = xmlAdditionalConfiguration;
        }

        public void Dispose() { }
        #endregion
    }
}
