/*
 * Holds layout defaults and four string settings (UpdateFrequency, Rss, FeedFilter, Country) and
 * stamps them onto new NewsPanel instances. Each panel gets its own deep clone of
 * AdditionalConfiguration. ReloadPanel pushes the current settings and a fresh clone onto an
 * existing panel and leaves its name and size alone. AdditionalConfiguration must be assigned
 * before either call.
 */
using System;
using System.Xml;
using System.Windows.Forms;


namespace Sage.UI.WorkingArea
{
    class NewsPanelTemplate : IWorkingAreaPanelTemplate
    {
        
        private String _Name;
        private int _PreferredHeight;
        private int _PreferredWidth;
        private bool _HeightCanGrow;
        private bool _WidthCanGrow;
                
        /// <summary>
        /// Unlike the other settings, this starts null, and panels receive it as is.
        /// </summary>
        private String _UpdateFrequency;
        private String _Rss;        
        private String _FeedFilter;
        private String _Country;

        private XmlNode _AdditionalConfiguration;

        public NewsPanelTemplate()
        {
            Initialize();                    
        }

        /// <summary>
        /// Defaults are 1 by 1 with growth in both directions, a null update frequency, an empty
        /// Rss, filter "ALL" and country "PRT". The name gives panels the Id NewsPanelTemplate and
        /// the default name NewsPanelTemplatePanel.
        /// </summary>
        private void Initialize()
        {
            _Name = "NewsPanelTemplate";
            _PreferredHeight = _PreferredWidth = 1;
            _HeightCanGrow = _WidthCanGrow = true;
            _UpdateFrequency = null;
            _Rss = "";
            _FeedFilter = "ALL";
            _Country = "PRT";
        }

        #region Settings        

        /// <summary>
        /// These settings are read only inside CreatePanel and ReloadPanel, so a change reaches
        /// existing panels only after a reload.
        /// </summary>
        public String UpdateFrequency
        {
            get
            {
                return _UpdateFrequency;
            }
            set
            {
                 _UpdateFrequency = value;
            }
        }

        public String FeedFilter
        {
            get
            {
                return _FeedFilter;
            }
            set
            {
                 _FeedFilter = value;
            }
        }

        public String Country
        {
            get
            {
                return _Country;
            }
            set
            {
                _Country = value;
            }
        }

        public String Rss
        {
            get
            {
                return _Rss;
            }
            set
            {
                 _Rss = value;
            }
        }


        #region IWorkingAreaPanelTemplate Members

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

        /// <summary>
        /// The default name is the template name plus "Panel".
        /// </summary>
        public  IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
        {
            return CreatePanel(gadget, _Name + "Panel", parameters);
        }

        /// <summary>
        /// The gadget must be a NewsGadget, and the parameters string is not used. Clone makes a
        /// deep copy, so a panel that edits its configuration changes neither the template nor
        /// other panels.
        /// </summary>
        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, String name, string parameters)
        {
            NewsPanel panel = new NewsPanel((NewsGadget)gadget);
            panel.Name = name;
            panel.Id = _Name;
            panel.PreferredHeight = _PreferredHeight;
            panel.PreferredWidth = _PreferredWidth;
            panel.HeightCanGrow = _HeightCanGrow;
            panel.WidthCanGrow = _WidthCanGrow;
            
            panel.UpdateFrequency = _UpdateFrequency;
            panel.Rss = _Rss;
            panel.FeedFilter = _FeedFilter;
            panel.Country = _Country;

            XmlNode finalConfiguration = AdditionalConfiguration.Clone();

            panel.AdditionalConfiguration = finalConfiguration;
            return panel;
        }

        /// <summary>
        /// The panel must be a NewsPanel. Only the four settings and the configuration are
        /// replaced, so layout and name stay as they were created.
        /// </summary>
        public void ReloadPanel(IWorkingAreaPanel panel)
        {
            NewsPanel newsPanel = (NewsPanel)panel;

            newsPanel.UpdateFrequency = _UpdateFrequency;
            newsPanel.Rss = _Rss;
            newsPanel.FeedFilter = _FeedFilter;
            newsPanel.Country = _Country;
            
            XmlNode finalConfiguration = AdditionalConfiguration.Clone();
            newsPanel.AdditionalConfiguration = finalConfiguration;            
        }

        #endregion

        public void Dispose()
        {            
        }
    }
}
