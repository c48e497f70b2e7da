/*
 * Holds the settings for web panels and copies them onto each WebPanel it creates. Initialize sets
 * the defaults: the name "WebPanelTemplate", a 1x1 preferred size that may grow in both
 * directions, and about:blank as the site. Each created or reloaded panel gets its own clone of
 * AdditionalConfiguration, so changes a panel makes to its XML reach neither the template nor
 * other panels.
 */
namespace Sage.UI.WorkingArea
{
	using System.Xml;

	#region WebPanelTemplate
	internal class WebPanelTemplate : IWorkingAreaPanelTemplate
	{
		#region IWorkingAreaPanelTemplate Members
		public string SiteUrl
		{
			get{return _SiteUrl;}
			set{_SiteUrl = value;}
		}

		/// <summary>
		/// Template name
		/// </summary>
		public string Name
		{
			get{return _Name;}
			set{_Name = value;}
		}

		/// <summary>
		/// The preferred height of the panel
		/// </summary>
		public int PreferredHeight
		{
			get{return _PreferredHeight;}
			set{_PreferredHeight = value;}
		}

		/// <summary>
		/// The preferred width of the panel
		/// </summary>
		public int PreferredWidth
		{
			get{return _PreferredWidth;}
			set{_PreferredWidth = value;}
		}

		/// <summary>
		/// Whether the height of the panel can grow
		/// </summary>
		public bool HeightCanGrow
		{
			get{return _HeightCanGrow;}
			set{_HeightCanGrow = value;}
		}

		/// <summary>
		/// Whether the width of the panel can grow
		/// </summary>
		public bool WidthCanGrow
		{
			get{return _WidthCanGrow;}
			set{_WidthCanGrow = value;}
		}

		/// <summary>
		/// Additional configuration
		/// </summary>
		public System.Xml.XmlNode AdditionalConfiguration
		{
			get{return _AdditionalConfiguration;}
			set{_AdditionalConfiguration = value;}
		}

		/// <summary>
		/// Method for creating panels
		/// </summary>
		public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
		{
			// The default panel name appends "Panel" to the template name, so the default template
			// gives "WebPanelTemplatePanel".
			return CreatePanel(gadget, _Name + "Panel", parameters);
		}

		public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
		{
			// The gadget must be a WebGadget; any other gadget type makes this cast throw
			// InvalidCastException.
			WebPanel panel = new WebPanel((WebGadget)gadget);

			//
			// Name of the panel
			//
			panel.Name = name;

			//
			// Save off attributes from the template
			//
			panel.PreferredHeight = this._PreferredHeight;
			panel.PreferredWidth = this._PreferredWidth;
			panel.HeightCanGrow = this._HeightCanGrow;
			panel.WidthCanGrow = this._WidthCanGrow;

			//
			// Save off additional configuration
			//
            System.Xml.XmlNode clone = this.AdditionalConfiguration.Clone();
            // The clone comes from the AdditionalConfiguration property, which must be set before
            // any panel is created.
            panel.AdditionalConfiguration = clone;

			panel.SiteUrl = this._SiteUrl;

			return panel;
		}

		public void ReloadPanel(IWorkingAreaPanel panel)
		{
			WebPanel p = (WebPanel)panel;
            System.Xml.XmlNode clone = this.AdditionalConfiguration.Clone();
            // A reload only replaces the panel's configuration with a fresh clone; the size,
            // growth flags and site URL set at creation stay as they are.
            p.AdditionalConfiguration = clone;
		}

		public void Dispose()
		{
		}

		#endregion

		#region Private Members
		private string _Name;
		private int _PreferredHeight;
		private int _PreferredWidth;
		private bool _HeightCanGrow;
		private bool _WidthCanGrow;
		private string _SiteUrl;

		private System.Xml.XmlNode _AdditionalConfiguration;
		#endregion Private Members

		#region Constructor / Destructor
		public WebPanelTemplate()
		{
			Initialize();
		}
		#endregion

		#region Implementation
		private void Initialize()
		{
			this._Name = "WebPanelTemplate";
			this._PreferredHeight = this._PreferredWidth = 1;
			this._HeightCanGrow = this._WidthCanGrow = true;

			this._SiteUrl = "about:blank";
		}
		#endregion
	}
	#endregion
}
