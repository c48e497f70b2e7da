/*
 * Builds company-info panels and stamps each one with the template's name, preferred size, growth
 * flags and a copy of its additional XML configuration. ReloadPanel and Dispose do nothing, so the
 * template holds no resources of its own.
 */
using System.Xml;

namespace Sage.UI.WorkingArea
{
  using Properties;
  //
  // Company Info Panel Template
  //
  internal class CompanyInfoPanelTemplate : IWorkingAreaPanelTemplate
  {
    private string _Name;
    private int _PreferredHeight;
    private int _PreferredWidth;
    private bool _HeightCanGrow;
    private bool _WidthCanGrow;
    private XmlNode _AdditionalConfiguration = null;

    public CompanyInfoPanelTemplate() 
		{
			Initialize();
		}

    private void Initialize()
    {
      this._Name = "CompanyInfoPanelTemplate";
      this._PreferredHeight = this._PreferredWidth = 1;
      this._HeightCanGrow = this._WidthCanGrow = false;
    }

    #region PanelTemplate Information
    //
    // Properties
    //
    public XmlNode AdditionalConfiguration
    {
      get { return this._AdditionalConfiguration; }
      set { this._AdditionalConfiguration = value; }
    }

    public string Name
    {
      get { return this._Name; }
      set { this._Name = value; }
    }

    public int PreferredHeight
    { 
      get { return this._PreferredHeight; } 
      set { this._PreferredHeight = value; }
    }
    public int PreferredWidth
    { 
      get { return this._PreferredWidth; }
      set { this._PreferredWidth = value; }
    }
    public bool HeightCanGrow
    { 
      get { return this._HeightCanGrow; } 
      set { this._HeightCanGrow = value; }
    }
    public bool WidthCanGrow
    { 
      get { return this._WidthCanGrow; }
      set { this._WidthCanGrow = value; }
    }

    #endregion

    #region IPanelTemplate Members
    public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
    {
      // The default panel name appends Panel to the template name, giving
      // CompanyInfoPanelTemplatePanel unless Name was changed.
      return this.CreatePanel(gadget, this._Name + "Panel", parameters);
    }

    public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
    {
      // The gadget must be a CompanyInfoGadget; any other type makes this cast throw
      // InvalidCastException.
      IWorkingAreaPanel result = 
        new CompanyInfoPanel((CompanyInfoGadget)gadget); 

      result.Name = name;
      result.PreferredHeight = this._PreferredHeight;
      result.PreferredWidth = this._PreferredWidth;
      result.HeightCanGrow = this._HeightCanGrow;
      result.WidthCanGrow = this._WidthCanGrow;

      // AdditionalConfiguration must be set and must contain a General child before this call.
      // Cloning lets the panel's copy drop that child while the template's own node keeps it for
      // later panels.
      XmlNode additionalConfiguration = 
        this.AdditionalConfiguration.Clone();
      additionalConfiguration.RemoveChild(
        additionalConfiguration.SelectSingleNode("General"));
      ((CompanyInfoPanel)result).AdditionalConfiguration = 
        additionalConfiguration;
      
      return result;
    }

    /// <summary>
    /// Does nothing, so existing panels keep the values copied when they were created.
    /// </summary>
    public void ReloadPanel(IWorkingAreaPanel panel)
    {
    }

    public void Dispose()
    {
    }
    #endregion

  }
}
