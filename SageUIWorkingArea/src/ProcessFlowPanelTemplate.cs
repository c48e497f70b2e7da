/*
 * Creates ProcessFlowPanel instances. It copies the template's layout settings onto the panel,
 * clones AdditionalConfiguration, drops the clone's General child and builds the panel from the
 * clone's ProcessFlow node. The layout defaults can be changed through the properties before
 * panels are created.
 */
using System;
using System.Xml;
using System.Windows.Forms;


namespace Sage.UI.WorkingArea
{
   class ProcessFlowPanelTemplate : IWorkingAreaPanelTemplate
    {
        private String _Name;
        private int _PreferredHeight;
        private int _PreferredWidth;
        private bool _HeightCanGrow;
        private bool _WidthCanGrow;
        private XmlNode _AdditionalConfiguration = null;
          

        public ProcessFlowPanelTemplate()
        {
            Initialize();
        }
        /// <summary>
        /// Defaults are an empty name and a fixed 1 by 1 size, so the default panel name is just
        /// "Panel".
        /// </summary>
        private void Initialize()
        {
            _Name = "";
            _PreferredHeight = 1;
            _PreferredWidth = 1;
            _HeightCanGrow = false;
            _WidthCanGrow = false;
        }


        #region Settings

        public XmlNode AdditionalConfiguration
        {
            get
            {
                return _AdditionalConfiguration;
            }
            set
            {
                _AdditionalConfiguration = value;
            }
        }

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

        public int PreferredHeight
        {
            get
            {
                return _PreferredHeight;
            }
            set
            {
                _PreferredHeight = value;
            }
        }

        public int PreferredWidth
        {
            get
            {
                return _PreferredWidth;
            }
            set
            {
                _PreferredWidth = value;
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
        #endregion 

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
        {
            // A template named Flow, for example, gives a panel named FlowPanel.
            return CreatePanel(gadget, _Name + "Panel", parameters);
        }

        /// <summary>
        /// The gadget must be a ProcessFlowGadget. The panel's Id is not set here, and the
        /// parameters string is not used.
        /// </summary>
        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
        {
            ProcessFlowPanel panel = new ProcessFlowPanel((ProcessFlowGadget)gadget);
            panel.Name = name;
            panel.PreferredHeight = _PreferredHeight;
            panel.PreferredWidth = _PreferredWidth;
            panel.HeightCanGrow = _HeightCanGrow;
            panel.WidthCanGrow = _WidthCanGrow;
            // AdditionalConfiguration must be set and contain a General child. Working on a clone
            // keeps the template's own node intact for later panels.
            XmlNode finalConfiguration = AdditionalConfiguration.Clone();

            finalConfiguration.RemoveChild(finalConfiguration.SelectSingleNode("General"));

            // If the clone has no ProcessFlow child, BuildPanel receives null.
            panel.BuildPanel(finalConfiguration.SelectSingleNode("ProcessFlow"));
            return panel;
        }
                
        public void ReloadPanel(IWorkingAreaPanel panel)
        {
            ProcessFlowPanel flowPanel = (ProcessFlowPanel)panel;
        }
        
        public void Dispose()
        {
        }
    }
}
