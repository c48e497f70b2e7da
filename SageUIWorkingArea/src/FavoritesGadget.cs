/*
 * Finds and validates the favourites configuration file, turns each PanelTemplate element into a
 * FavoritesPanelTemplate, and, once bound to a FavoritesPanel, fills that panel with shortcuts.
 * Clicks on shortcuts and option-menu choices go out as "Execute" events on the shell's event
 * broker. Load stores the panel and the broker, so it must come before Run. Run hooks the frame's
 * option menu and reads the favourites. Execute, AddFavorite and the option-menu handler all rely
 * on the fields that Load sets.
 */
using System;
using System.Web;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;

namespace Sage.UI.WorkingArea
{
    class FavoritesGadget : GenericGadget
    {
        /// <summary>
        /// Broker taken from the shell's "Events" service in Load; it stays null until then, so
        /// nothing may raise events before Load.
        /// </summary>
        private EventBroker _Events;

        private FavoritesPanel _Panel = null;
        private bool _Disposing = false;

        public FavoritesGadget()
            : base("FavoritesGadget")
        {
            _SupportsRefresh = false;
            _Disposing = false;
        }

        public override void ReLoadPanelTemplateConfiguration(string panelName)
        {
        }

        public override void LoadPanelTemplatesConfiguration()
        {
            string applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string baseConfigurationFilesPath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;

            // The path is BaseWorkingAreaFilesPath\<gadget name>\<prefix>.<gadget name>.xml; for
            // example, prefix X and name FavoritesGadget give
            // ...\FavoritesGadget\X.FavoritesGadget.xml.
            string configurationFilePath = Path.Combine(baseConfigurationFilesPath,
                                    _Name, applicationPrefix + "." + _Name + ".xml");

            // If the prefixed file is absent, retry with the prefix ApplicationPrefix returns for
            // an empty argument; the base folder is the same in both attempts.
            if (!File.Exists(configurationFilePath))
            {
                applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                baseConfigurationFilesPath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                configurationFilePath = Path.Combine(baseConfigurationFilesPath,
                        _Name, applicationPrefix + "." + _Name + ".xml");
            }

            // When neither file exists, no templates are added. The signature is checked before
            // parsing, using the prefix that located the file, and the cast requires _Shell to be
            // a WorkingAreaShell.
            if (File.Exists(configurationFilePath))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(configurationFilePath, applicationPrefix);

                XmlDocument panels = new XmlDocument();
                panels.Load(configurationFilePath);

                // Each template needs an Id and a General child with Height, Width, HeightCanGrow
                // and WidthCanGrow. A missing attribute, or a value that int.Parse or bool.Parse
                // rejects, throws and stops the loop, keeping the templates already added.
                foreach (XmlNode panel in panels.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate"))
                {
                    string name = panel.Attributes["Id"].Value;

                    XmlNode generalParams = panel.SelectSingleNode("General");
                    int height = int.Parse(generalParams.Attributes["Height"].Value);
                    int width = int.Parse(generalParams.Attributes["Width"].Value);
                    bool hcg = bool.Parse(generalParams.Attributes["HeightCanGrow"].Value);
                    bool wcg = bool.Parse(generalParams.Attributes["WidthCanGrow"].Value);

                    FavoritesPanelTemplate template = new FavoritesPanelTemplate();
                    template.PreferredHeight = height;
                    template.PreferredWidth = width;
                    template.HeightCanGrow = hcg;
                    template.WidthCanGrow = wcg;
                    template.Name = name;
                    // The whole PanelTemplate element is kept, not only General, so every setting
                    // under it stays readable later.
                    template.AdditionalConfiguration = panel;

                    _Templates.Add(template);
                }
            }
        }

        /// <summary>
        /// Sends a clicked favourite to listeners, with its caption, the fixed command id
        /// "Favorite" and the favourite's command string as data.
        /// </summary>
        public void Execute(string text, string command)
        {
            ExecuteEventArgs e = new ExecuteEventArgs();
            e.LinkCaption = text;
            e.CommandId = "Favorite";
            e.CommandData = command;
            _Events.FireEvent("Execute", _Panel, e);
        }

        public override void Load(IWorkingAreaPanel panel)
        {
            _Panel = (FavoritesPanel)panel;

            _Events = (EventBroker)_Shell.Services["Events"];
        }

        /// <summary>
        /// The cast requires the frame to be a PanelFrame; the menu is hooked before the favourites
        /// are loaded.
        /// </summary>
        public override void Run(IWorkingAreaPanel panel)
        {
            ((PanelFrame)_Panel.Frame).ExecuteOptionMenu += new PanelFrame.OnExecutionOptionMenu(PanelFrame_ExecuteOptionMenu);
            LoadFavorites(); 
        }

        public override void Dispose()
        {
            _Disposing = true;

            base.Dispose();
        }

        /// <summary>
        /// Option-menu choices use the same "Execute" event as favourites, but with command id
        /// "OptionMenu", so listeners tell them apart by CommandId.
        /// </summary>
        private void PanelFrame_ExecuteOptionMenu(string title, string action)
        {
            ExecuteEventArgs e = new ExecuteEventArgs();
            e.LinkCaption = title;
            e.CommandId = "OptionMenu";
            e.CommandData = action;
            _Events.FireEvent("Execute", _Panel, e);
        }

        #region Events

        [NonSerialized]
        private OnStartBackgroundLoad OnStartBackgroundLoadEvent;
        public override event OnStartBackgroundLoad StartBackgroundLoad
        {
            // Synchronized accessors lock on the gadget instance, so handlers added or removed
            // from different threads are not lost.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnStartBackgroundLoadEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnStartBackgroundLoadEvent -= value;
            }
        }

        private void OnStartBackgroundLoad()
        {
            OnStartBackgroundLoadEvent(_Panel);
        }

        [NonSerialized]
        private OnEndBackgroundLoad OnEndBackgroundLoadEvent;
        public override event OnEndBackgroundLoad EndBackgroundLoad
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnEndBackgroundLoadEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnEndBackgroundLoadEvent -= value;
            }
        }

        private void OnEndBackgroundLoad()
        {
            OnEndBackgroundLoadEvent(_Panel);
        }

        [NonSerialized]
        private OnRaiseException OnRaiseExceptionEvent;
        public override event OnRaiseException RaiseException
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnRaiseExceptionEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnRaiseExceptionEvent -= value;
            }
        }

        private void OnRaiseException(Exception exception)
        {
            OnRaiseExceptionEvent( _Panel, exception );
        }
        #endregion

        #region public methods - favorites

        private void LoadFavorites()
        {
            XmlNode generalsection = _Panel.AdditionalConfiguration.SelectSingleNode("General//Favorites");
            if (_Panel.FavoritesConfiguration != null && _Panel.FavoritesConfiguration.Attributes["Width"] != null)
                generalsection = _Panel.FavoritesConfiguration;

            // Image size comes from the page's Favorites element, where the chosen size is saved,
            // or else from the Favorites element under the template's General. A missing section,
            // a missing attribute or a non-numeric value falls back to 32, so Width="48" alone
            // gives 48 by 32.
            int height;
            try { height = int.Parse(generalsection.Attributes["Height"].Value); }
            catch { height = 32; };

            int width;
            try { width = int.Parse(generalsection.Attributes["Width"].Value); }
            catch { width = 32; };
            
            _Panel.ImageSize(width, height);
            
            XmlNode favoritesSection = _Panel.FavoritesConfiguration;
            if (favoritesSection != null)
            {
                // Every child element must carry Text, Image and Command attributes, which are
                // passed in that order; comments are passed over.
                foreach (XmlNode favorite in favoritesSection.ChildNodes)
                    if (favorite is XmlElement)
                        _Panel.LoadFavorite(favorite.Attributes["Text"].Value, favorite.Attributes["Image"].Value, favorite.Attributes["Command"].Value);

                // The view style defaults to "large" without a ViewIcon attribute and is applied
                // only when a favourites section exists.
                string viewStyle = "large";
                if (favoritesSection.Attributes["ViewIcon"] != null)
                    viewStyle = favoritesSection.Attributes["ViewIcon"].Value;

                _Panel.ViewStyle(viewStyle);
            }

        }

        public void AddFavorite(FavoritesItem favorite)
        {
            _Panel.AddFavorite(favorite);
        }

        #endregion
    }
}
