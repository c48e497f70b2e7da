/*
 * Builds favourites panels and stamps each one with the template's name, preferred size, growth
 * flags and a copy of the template's configuration, which FavoritesGadget.LoadFavorites reads.
 */
using System.Xml;

namespace Sage.UI.WorkingArea
{
  internal class FavoritesPanelTemplate : IWorkingAreaPanelTemplate
  {
    /// <summary>
    /// Each panel's Id is this name. The two-argument CreatePanel names the panel
    /// "&lt;Name&gt;Panel", for example "FavoritesPanelTemplatePanel".
    /// </summary>
    private string _Name = "FavoritesPanelTemplate";
    /// <summary>
    /// Sizes are counted in grid cells, so the default panel takes one cell.
    /// </summary>
    private int _PreferredHeight = 1;
    private int _PreferredWidth = 1;
    private bool _HeightCanGrow = false;
    private bool _WidthCanGrow = false;
    private XmlNode _AdditionalConfiguration = null;

    #region PanelTemplate Information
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
      return this.CreatePanel(gadget, this._Name + "Panel", parameters);
    }

    public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
    {
      // The gadget must be a FavoritesGadget, or the cast throws.
      FavoritesPanel result = new FavoritesPanel((FavoritesGadget)gadget);

      result.Name = name;
      result.Id = this._Name;
      result.PreferredHeight = this._PreferredHeight;
      result.PreferredWidth = this._PreferredWidth;
      result.HeightCanGrow = this._HeightCanGrow;
      result.WidthCanGrow = this._WidthCanGrow;
      // Each panel gets its own copy, so changes to one panel's configuration reach neither the
      // template nor other panels. The configuration must be set before any panel is built.
      result.AdditionalConfiguration = this._AdditionalConfiguration.Clone();

      return result;
    }

    /// <summary>
    /// Replaces the panel's configuration with a fresh copy of the template's; the panel must be a
    /// FavoritesPanel.
    /// </summary>
    public void ReloadPanel(IWorkingAreaPanel panel)
    {
      ((FavoritesPanel)panel).AdditionalConfiguration = this._AdditionalConfiguration.Clone();
    }

    /// <summary>
    /// Holds nothing to release.
    /// </summary>
    public void Dispose()
    {
    }
    #endregion
  }
}
