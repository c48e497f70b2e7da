/*
 * Shows a web page in a panel by loading the template's site on a background thread and reporting
 * the start and end of each load through the background-load events. RefreshContent opens a load
 * cycle: it fires the start event and starts a new thread running LoadSite. LoadingCompleted or
 * NavigateError closes the cycle by aborting and clearing the thread and firing the end event. A
 * failure is kept in _WebException: LoadSite stores one if the panel's load throws, NavigateError
 * stores one and loads the application's default site instead, and LoadingCompleted raises
 * whatever is stored. Load must come before Run, because Run and every other member use the panel
 * that Load stores.
 */
namespace Sage.UI.WorkingArea
{
    using System;
    using System.Windows.Forms;
    using System.Threading;
    using System.Xml;
    using System.IO;

    internal class WebGadget : GenericGadget
    {
        /// <summary>
        /// Set by Load, and every other member dereferences it, so Load must run first.
        /// </summary>
        private WebPanel _Panel = null;
        private EventBroker _Events = null;
        /// <summary>
        /// Non-null only while a load cycle is open; RefreshContent checks it so it can close a
        /// previous cycle before starting another.
        /// </summary>
        private Thread _LoadSiteThread = null;
        private bool _RefreshingContents = false;
        private bool _Disposing = false;
        /// <summary>
        /// Error pending for the current cycle; it is cleared when a load starts and raised by
        /// LoadingCompleted if it is still set.
        /// </summary>
        private WebGadgetException _WebException = null;

        //Data delegates
        public override event OnStartBackgroundLoad StartBackgroundLoad;
        public override event OnEndBackgroundLoad EndBackgroundLoad;
        public override event OnRaiseException RaiseException;

        #region Constructor

        //***********************************************************************************
        // Constructor
        public WebGadget()
            : base("WebGadget")
        {
        }

        #endregion

        #region Methods

        //***********************************************************************************
        // Load Site
        private void LoadSite()
        {
            // Cleared first so that an error left by an earlier cycle is not raised again when
            // this one completes.
            _WebException = null;
            try
            {
                _Panel.LoadSite(_Panel.SiteUrl);
            }
            catch (ThreadAbortException)
            {
                // An aborted load leaves the error of the current cycle alone.
            }
            catch (Exception ex)
            {
                // The localized message is followed directly by the site URL with no separator,
                // and the caught exception becomes the inner exception.
                _WebException  = new WebGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorNoExistURL, new string[0]) + _Panel.SiteUrl, ex);
                _WebException.Data.Add(WorkingAreaShell.RecoverableExceptionId, true);
            }
        }

        //***********************************************************************************
        // Execute
        public void Execute(string commandData)
        {
            // Commands sent from here carry no caption and no command id, only the given data, and
            // the panel is the event sender.
            ExecuteEventArgs data = new ExecuteEventArgs();

            data.LinkCaption = "";
            data.CommandId = "";
            data.CommandData = commandData;

            ((EventBroker)_Shell.Services["Events"]).FireEvent("Execute", _Panel, data);
        }

        //***********************************************************************************
        // Loading Completed
        public void LoadingCompleted()
        {
            // Clearing the field after the abort lets a later RefreshContent see that no cycle is
            // open; after NavigateError it is already clear.
            if (_LoadSiteThread != null) _LoadSiteThread.Abort();
            _LoadSiteThread = null;

            if (EndBackgroundLoad != null)
                EndBackgroundLoad((WebPanel)_Panel);

            // The error is raised after EndBackgroundLoad, so listeners see the load end before
            // they see the error.
            if (_WebException != null)
            {
                if (RaiseException != null)
                    RaiseException((WebPanel)_Panel, _WebException);
            }

            _RefreshingContents = false;
        }

        //***********************************************************************************
        // NavigateError
        public void NavigateError(string statusCode)
        {
            // Same close-down as LoadingCompleted, but the error built here is not raised yet; it
            // stays pending until the next LoadingCompleted call.
            _LoadSiteThread.Abort();
            _LoadSiteThread = null;

            if (EndBackgroundLoad != null)
                EndBackgroundLoad((WebPanel)_Panel);

            _WebException = null;
            // Example: status "404" gives the localized text, then the failed URL, then " Status
            // Code: 404".
            _WebException = new WebGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorNoExistURL, new string[0]) + _Panel.SiteUrl + " Status Code: " + statusCode);
            _WebException.Data.Add(WorkingAreaShell.RecoverableExceptionId, true);

            // The fallback site is loaded on the calling thread, without starting a new load
            // thread.
            string siteUrl = _Shell.Context.ApplicationInfo.DefaultSite; 
            _Panel.LoadSite(siteUrl);
        }

        //***********************************************************************************
        // RefreshContent
        private void RefreshContent()
        {
            // A cycle that is still open is closed first, which fires EndBackgroundLoad and any
            // pending exception before the new StartBackgroundLoad.
            if (_LoadSiteThread != null) LoadingCompleted();

            if (StartBackgroundLoad != null)
                StartBackgroundLoad((WebPanel)_Panel);
            
            // LoadSite runs on this new thread, and Start returns at once, so the load finishes
            // after RefreshContent has returned.
            _LoadSiteThread = new Thread(new ThreadStart(LoadSite));
            _LoadSiteThread.Start();
        }
                
        //***********************************************************************************
        // Panel Frame_RefreshCacheddata
        private void PanelFrame_RefreshCachedData()
        {
            RefreshContent();
        }

        #endregion

        #region IWorkingAreaGadget Members

        public override void Load(IWorkingAreaPanel panel)
        {
            _Panel = (WebPanel)panel;
        }

        public override void Run(IWorkingAreaPanel panel)
        {
            // The event broker is fetched once here and reused by the option-menu handler.
            _Events = (EventBroker)(_Shell.Services["Events"]);
            _WebException = null;
            // Hooks the frame's option menu and cached-data refresh to this gadget; a refresh
            // request restarts the whole load cycle.
            _Panel.Frame.ExecuteOptionMenu += new PanelFrame.OnExecutionOptionMenu(PanelFrame_ExecuteOptionMenu);
            _Panel.Frame.RefreshCachedData += new PanelFrame.OnRefreshCachedData(PanelFrame_RefreshCachedData);

            RefreshContent();
        }

        public override void Dispose()
        {
            _Disposing = true;
            // A load thread that is still open is aborted before the base class disposes.
            if (_LoadSiteThread != null) _LoadSiteThread.Abort();
            base.Dispose();
        }

        #endregion

        #region Templates

        public override void ReLoadPanelTemplateConfiguration(string panelName)
        {
            // Templates are read only by LoadPanelTemplatesConfiguration; reloading a single panel
            // does nothing here.
            return;
        }

        public override void LoadPanelTemplatesConfiguration()
        {
            string prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            // First candidate is <base>\<name>\<prefix>.<name>.xml, using the prefix from
            // ApplicationPrefix(); for example, name WebGadget and prefix P give
            // WebGadget\P.WebGadget.xml.
            string fullFilePath = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, prefix + "." + _Name + ".xml");

            if (!File.Exists(fullFilePath))
            {
                // The second candidate uses ApplicationPrefix("") with the same file pattern.
                prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                fullFilePath = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, prefix + "." + _Name + ".xml");
            }

            if (!File.Exists(fullFilePath))
            {
                prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                // The third candidate keeps the ApplicationPrefix("") prefix and adds the company
                // code before .xml.
                fullFilePath = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, prefix + "." + _Name + "." + _Shell.Context.CompanyInfo.Code + ".xml");
            }

            if (File.Exists(fullFilePath))
            {
                XmlDocument configFile = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                configFile.XmlResolver = null;
                configFile.Load(fullFilePath);

                foreach (XmlNode templateNode in configFile.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate"))
                {
                    // Id and the four General attributes are required. A missing one leaves
                    // Attributes[...] null and the read throws, and text that is not a number or
                    // boolean makes Parse throw; either way the whole load ends.
                    string templateName = templateNode.Attributes["Id"].Value;
                    XmlNode generalNode = templateNode.SelectSingleNode("General");
                    int preferredHeight = int.Parse(generalNode.Attributes["Height"].Value);
                    int preferredWidth = int.Parse(generalNode.Attributes["Width"].Value);
                    bool heightCanGrow = bool.Parse(generalNode.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = bool.Parse(generalNode.Attributes["WidthCanGrow"].Value);

                    WebPanelTemplate template = new WebPanelTemplate();
                    template.PreferredHeight = preferredHeight;
                    template.PreferredWidth = preferredWidth;
                    template.HeightCanGrow = heightCanGrow;
                    template.WidthCanGrow = widthCanGrow;
                    template.Name = templateName;
                    // The whole template node is kept so that further settings can be read from it
                    // later.
                    template.AdditionalConfiguration = templateNode;

                    XmlNode siteNode = templateNode.SelectSingleNode("Site");
                    
                    // Site and its Url attribute are optional; without them the template keeps its
                    // default SiteUrl.
                    if (siteNode != null)
                    {
                        if (siteNode.Attributes["Url"] != null)
                            template.SiteUrl = siteNode.Attributes["Url"].Value;
                    }

                    this._Templates.Add(template);
                }
            }
            else
            {
                // When no configuration file is found, a single built-in template with a fixed
                // site is added so the gadget still has a template.
                WebPanelTemplate template = new WebPanelTemplate();

                template.Name = "Sage";
                template.SiteUrl = "http://www.vendor.example";

                this._Templates.Add(template);
            }
        }
        #endregion

        #region Events

        private void PanelFrame_ExecuteOptionMenu(string title, string action)
        {
            ExecuteEventArgs data = new ExecuteEventArgs();

            data.LinkCaption = title;
            data.CommandId = "OptionMenu";
            data.CommandData = action;

            // Unlike Execute, option-menu commands carry the menu title as caption and
            // "OptionMenu" as the command id.
            _Events.FireEvent("Execute", _Panel, data);
        }

        #endregion
    }
}
