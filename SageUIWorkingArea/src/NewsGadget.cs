/*
 * Loads an RSS feed for a news panel on a background thread, turns it into HTML with an XSLT
 * stylesheet and hands that HTML to the panel, falling back to a default web site when loading
 * fails. Run wires the cache and frame events and calls RefreshContent, which starts LoadFeed on a
 * new thread; LoadFeed calls TryLoadFeed, which reads through the cache, and the cache pulls fresh
 * data through Cache_RequestNewData and ReloadFeedFromTheWeb. A load is closed by LoadingCompleted
 * or NavigateError, which end the thread, raise EndBackgroundLoad and leave or report the stored
 * exception. _RefreshingContents and _NewsException are shared between the loading thread and
 * these callbacks. Load must run before Run, because it sets _Panel and creates _Cache.
 */
namespace Sage.UI.WorkingArea
{
    using System;
    using System.IO;
    using System.Net;
    using System.Xml;
    using System.Xml.XPath;
    using System.Data;
    using System.Xml.Xsl;
    using System.Text;
    using System.Web;
    using System.Collections.Generic;
    using System.Collections;
    using System.Threading;

    class NewsGadget : GenericGadget
    {
        private NewsPanel _Panel;
        private EventBroker _Events;
        /// <summary>
        /// Thread running LoadFeed; null when no load is in progress.
        /// </summary>
        private Thread _LoadFeedThread = null;
        /// <summary>
        /// Set by Dispose so that the error path in LoadFeed neither retries the cache nor
        /// navigates a panel being torn down.
        /// </summary>
        private bool _Disposing = false;
        /// <summary>
        /// Error from the latest load; LoadingCompleted reports it through RaiseException when it
        /// is not null.
        /// </summary>
        private NewsGadgetException _NewsException = null;
        /// <summary>
        /// Feed URLs keyed by panel country code; ReloadFeedFromTheWeb uses the "PRT" entry when
        /// the panel's country has no entry of its own.
        /// </summary>
        private SortedList<string, string> _FeedUris = new SortedList<string, string>();
        /// <summary>
        /// True while fresh data is being fetched: TryLoadFeed skips its expiry check, LoadFeed
        /// picks its error text by it, and LoadingCompleted clears it.
        /// </summary>
        private bool _RefreshingContents = false;

        public NewsGadget()
            : base("NewsGadget")
        {
            _FeedUris.Add("PRT", "http://www.news-feed.example/rss/rssrender.aspx");
        }

        /// <summary>
        /// Runs on the background thread started by RefreshContent, so it must not block the UI;
        /// failures are stored in _NewsException rather than thrown.
        /// </summary>
        private void LoadFeed()
        {
            _Panel.IsLoading = true;

            _NewsException = null;

            try
            {
                // reload the rss feed
                if (_Panel != null)
                {
                    // A non-empty Rss on the panel replaces the URL for its country; Remove comes
                    // first because SortedList.Add throws on a duplicate key.
                    if (_Panel.Rss != "")
                    {
                        _FeedUris.Remove(_Panel.Country);
                        _FeedUris.Add(_Panel.Country, _Panel.Rss);
                    }
                }
                TryLoadFeed();
            }
            catch (Exception e)
            {
                // The message depends on whether this was a refresh or a load of cached data, and
                // the exception is marked "TemporaryException" in its Data.
                if (_RefreshingContents)
                    _NewsException = new NewsGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorRefreshingNews), e);
                else
                    _NewsException = new NewsGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorLoadingCachedNews), e);
                _NewsException.Data.Add("TemporaryException", true);

                if (!_Disposing)  // If the website panel is disposed don't try to
                {                 //  reload the cache or the website
                    try
                    {
                        // As a last resort load the last cached version
                        if (!_RefreshingContents)
                        {
                            // On a plain load the cache is cleared before the retry; during a
                            // refresh the retry goes to the cache as it stands.
                            _Cache.Clear();
                        }
                        TryLoadFeed();
                    }
                    catch (Exception e2)
                    {
                        // Second failure: with no default site (empty or "about:blank") the panel
                        // gets empty news and the error wraps both failures; otherwise the default
                        // site is shown and the first exception stays stored.
                        string webSite = _Shell.Context.ApplicationInfo.DefaultSite;
                        if (webSite.Length == 0 || webSite == "about:blank")
                        {
                            _NewsException = new NewsGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorLoadingNews),
                                                                    new Exception(e2.Message, _NewsException));
                            _Panel.LoadNews("");
                        }
                        else
                        {
                            _Panel.LoadSite(webSite);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the feed through the cache, transforms it to HTML and loads it into the panel; any
        /// failure closes the feed stream and is rethrown for LoadFeed to handle.
        /// </summary>
        private void TryLoadFeed()
        {
            Stream data = null;
            try
            {
                data = _Cache.GetData();

                // Only cached data outside a refresh is checked for expiry; a negative
                // RawNextUpdateIn, for example minus five minutes, means the update time has
                // passed, so the cache is cleared and read again as a refresh.
                if (data != null && _RefreshingContents == false)
                {
                    if (_Cache.RawNextUpdateIn.Ticks < 0)
                    {
                        _RefreshingContents = true;

                        _Cache.Clear();
                        try
                        {
                            data = _Cache.GetData();
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }
                    }
                }

                XmlDocument xml = new XmlDocument();
                // With no resolver, the document does not fetch external resources that the feed
                // refers to.
                xml.XmlResolver = null;
                xml.Load(data);

                Stream xslt = new MemoryStream();
                System.Xml.Xsl.XslCompiledTransform xslTransform = new System.Xml.Xsl.XslCompiledTransform();

                XsltArgumentList xslArgs = null;

                // The stylesheet comes from CommonWorkingAreaFilesPath\NewsGadget\ followed by the
                // feed file name, patched with per-channel styles by GenerateXmlTransformation.
                xslTransform.Load(GenerateXmlTransformation(xml, Path.Combine(this._Shell.Context.PathInfo.CommonWorkingAreaFilesPath, this._Name, Shell.Context.ApplicationInfo.FeedFile)));
                xslTransform.Transform((IXPathNavigable)xml, xslArgs, xslt);

                data.Close();

                // Rewinds the transform output so the reader starts at its first byte.
                xslt.Seek(0, System.IO.SeekOrigin.Begin);

                // "ESP" output is read as ISO-8859-1 and every other country as UTF-8, the same
                // choice ReloadFeedFromTheWeb makes.
                StreamReader sR = new StreamReader(xslt, (_Panel.Country == "ESP") ? System.Text.Encoding.GetEncoding("ISO-8859-1") : System.Text.Encoding.UTF8);
                string wP = "";
                string elementLine;
                // Lines are joined with no separator, and each "@Path" becomes the gadget folder
                // so the bullet image URLs resolve to local files.
                while ((elementLine = sR.ReadLine()) != null)
                {
                    wP += elementLine.Replace("@Path", Path.Combine(this._Shell.Context.PathInfo.CommonWorkingAreaFilesPath, this._Name));
                }
                sR.Close();
                _Panel.LoadNews(wP);
            }
            catch (Exception)
            {
                // The feed stream is closed before rethrowing so LoadFeed's fallback can run.
                if(data != null)
                    data.Close();
                throw;
            }
        }

        private XmlDocument GenerateXmlTransformation(XmlDocument feedData, string xslLocation)
        {
            XmlDocument configuration = new XmlDocument();
            // The strings are paired by position, both 25 characters: each character of clean
            // becomes the one at the same index of dirty, so "Economía Política" lowercases to
            // "economía política" and becomes the class "economia_politica" with image
            // bullet_economia_politica.gif.
            string clean = "çáàãâäéèêëíìîïóòõôöúùûüñ ";
            string dirty = "caaaaaeeeeiiiiooooouuuun_";
            try
            {                
                XmlNodeList arrChannels = feedData.SelectNodes("//channel/title");

                configuration.Load(xslLocation);

                XmlNode linkStyle = configuration.SelectSingleNode("//html/head/style");

                // Without a style element the stylesheet is returned unchanged.
                if (linkStyle != null)
                {
                    string styles = "";
                    foreach (XmlNode channelNodes in arrChannels)
                    {
                        string title = channelNodes.InnerText.ToLower();
                        for (int u = 0; u < clean.Length; u++)
                        {
                            title = title.Replace(clean[u], dirty[u]);
                        }
                        styles += "." + title
                            + "\t{ list-style-image: url('@Path\\bullet_" + title + ".gif'); }\r\n";

                    }
                    linkStyle.InnerText = linkStyle.InnerText.Replace("@ChannelsStylesheet", styles);
                }
                return configuration;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches the feed over HTTP for the panel's country and returns a copy of the response in
        /// a memory stream.
        /// </summary>
        private Stream ReloadFeedFromTheWeb()
        {
            // Create a request for the URL. 
            string url = _FeedUris.ContainsKey(_Panel.Country) ? _FeedUris[_Panel.Country] : _FeedUris["PRT"];

            // A filter is appended as a tag parameter: "feed.aspx" with filter "sport" becomes
            // "feed.aspx?tag=sport", and a URL that already has a query gets "&tag=sport".
            if (_Panel.FeedFilter != null)
                url += (url.Contains("?") ? "&" : "?") + "tag=" + _Panel.FeedFilter;

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

            // Get the response.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            // Get the stream containing content returned by the server
            Stream dataStream = response.GetResponseStream();

            // The response is copied line by line with the same encoding; the writer is flushed
            // but not closed, because closing it would close the returned memory stream.
            TextReader tr = new StreamReader(dataStream, (_Panel.Country == "ESP") ? System.Text.Encoding.GetEncoding("ISO-8859-1") : System.Text.Encoding.UTF8);
            Stream newStr = new MemoryStream();
            TextWriter tw = new StreamWriter(newStr, (_Panel.Country == "ESP") ? System.Text.Encoding.GetEncoding("ISO-8859-1") : System.Text.Encoding.UTF8);
            // Read the content.
            string line = "";
            while ((line = tr.ReadLine()) != null)
                tw.WriteLine(line);
            tw.Flush();
            tr.Close();
            return newStr;
        }

        /// <summary>
        /// Ends the current load: stops the thread if it is still set, raises EndBackgroundLoad,
        /// reports any stored error, then clears the refresh flag so the next load checks expiry
        /// again.
        /// </summary>
        public void LoadingCompleted()
        {
            // After NavigateError the thread is already cleared.
            if (_LoadFeedThread != null) _LoadFeedThread.Abort();
            _LoadFeedThread = null;

            if (EndBackgroundLoad != null)
                EndBackgroundLoad(_Panel);
            if (_NewsException != null)
            {
                if (RaiseException != null)
                    RaiseException(_Panel, _NewsException);
            }
            _RefreshingContents = false;
        }

        /// <summary>
        /// Builds the last-updated text, formatted day-month-year hours:minutes, followed by
        /// NextUpdateIn; it stays null when there is no cache or the cache has never been updated.
        /// </summary>
        private void PanelFrame_RequestCacheInformation(out string cacheInformation)
        {
            cacheInformation = null;

            if (_Cache != null)
            {

                DateTime lastUpdate = _Cache.LastUpdate;

                if (lastUpdate > DateTime.MinValue)
                {
                    cacheInformation = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.LastUpdated)
                                        + " " + lastUpdate.ToString("dd-MM-yyyy HH:mm") + ".\n";

                    cacheInformation += _Cache.NextUpdateIn;
                }
            }
        }

        /// <summary>
        /// The cache calls this when it needs new data, so every web fetch goes through the cache.
        /// </summary>
        private void Cache_RequestNewData(Cache sender, out Stream newData)
        {
            newData = ReloadFeedFromTheWeb();
        }

        /// <summary>
        /// A load still running is finished first through LoadingCompleted, which aborts its thread
        /// and raises the end event, before the start event fires and a new thread begins.
        /// </summary>
        private void RefreshContent()
        {
            if (_LoadFeedThread != null)
                LoadingCompleted();

            if (StartBackgroundLoad != null)
                StartBackgroundLoad(_Panel);

            _LoadFeedThread = new Thread(new ThreadStart(this.LoadFeed));
            _LoadFeedThread.Start();

        }

        /// <summary>
        /// Marks the load as a refresh so that TryLoadFeed skips the expiry check and any errors
        /// use the refresh message.
        /// </summary>
        private void Cache_Refresh(Cache sender)
        {
            _RefreshingContents = true;
            RefreshContent();
        }

        /// <summary>
        /// The frame's refresh request is passed to the cache, which drives the reload through its
        /// own events.
        /// </summary>
        private void PanelFrame_RefreshCachedData()
        {
            _Cache.DoRefresh();
        }

        #region Base Class Overrides

        /// <summary>
        /// Subscribes to the cache and frame events, registers the cache with the "Cache" service
        /// and starts the first load; _Panel and _Cache must already be set by Load.
        /// </summary>
        public override void Run(IWorkingAreaPanel panel)
        {
            this._Events = (EventBroker)_Shell.Services["Events"];
            _NewsException = null;
            _Cache.RequestNewData +=
                new Cache.OnRequestNewData(Cache_RequestNewData);

            _Cache.Refresh +=
                new Cache.OnRefresh(Cache_Refresh);

            ((PanelFrame)_Panel.Frame).RequestCacheInformation +=
                new PanelFrame.OnRequestCacheInformation(PanelFrame_RequestCacheInformation);

            ((PanelFrame)_Panel.Frame).RefreshCachedData +=
                new PanelFrame.OnRefreshCachedData(PanelFrame_RefreshCachedData);

            ((PanelFrame)_Panel.Frame).ExecuteOptionMenu +=
                new PanelFrame.OnExecutionOptionMenu(PanelFrame_ExecuteOptionMenu);

            ((CacheManager)_Shell.Services["Cache"]).RegisterCache(_Cache);
            RefreshContent();
        }

        /// <summary>
        /// Passes the chosen option menu entry on as an "Execute" event with CommandId "OptionMenu"
        /// and the action as its data.
        /// </summary>
        private void PanelFrame_ExecuteOptionMenu(string title, string action)
        {
            ExecuteEventArgs eEventArgs = new ExecuteEventArgs();

            eEventArgs.LinkCaption = title;
            eEventArgs.CommandId = "OptionMenu";
            eEventArgs.CommandData = action;

            this._Events.FireEvent("Execute", this._Panel, eEventArgs);
        }
        /// <summary>
        /// _Disposing is set first so that a LoadFeed still in its error path skips the fallback;
        /// the cache is unregistered before it is disposed.
        /// </summary>
        public override void Dispose()
        {
            _Disposing = true;
            if (_LoadFeedThread != null)
                _LoadFeedThread.Abort();

            if (_Cache != null)
            {
                ((CacheManager)_Shell.Services["Cache"]).UnregisterCache(_Cache);
                _Cache.Dispose();
            }

            base.Dispose();

        }

        /// <summary>
        /// Creates the cache with the panel's update frequency; Run depends on both fields set
        /// here.
        /// </summary>
        public override void Load(IWorkingAreaPanel panel)
        {
            _Panel = (NewsPanel)panel;
            _Cache = new Cache(_Panel, _Panel.UpdateFrequency, false);
        }

        /// <summary>
        /// Looks for "prefix.NewsGadget.xml" with ApplicationPrefix(), then with
        /// ApplicationPrefix(""), then "prefix.NewsGadget.CompanyCode.xml"; a found file has its
        /// signature checked against the prefix that matched, and each PanelTemplate becomes a
        /// NewsPanelTemplate.
        /// </summary>
        public override void LoadPanelTemplatesConfiguration()
        {
            string applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string pathFiles = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
            String configurationFile = System.IO.Path.Combine(pathFiles,
                                    _Name, applicationPrefix + "." + _Name + ".xml");

            if (!System.IO.File.Exists(configurationFile))
            {
                applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                pathFiles = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                configurationFile = System.IO.Path.Combine(pathFiles,
                                     _Name, applicationPrefix + "." + _Name + ".xml");
            }
            if (!System.IO.File.Exists(configurationFile))
            {
                applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                pathFiles = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                configurationFile = System.IO.Path.Combine(pathFiles,
                                     _Name, applicationPrefix + "." + _Name + "." 
                                     + _Shell.Context.CompanyInfo.Code + ".xml");
            }

            if (System.IO.File.Exists(configurationFile))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(configurationFile,
                    applicationPrefix);

                XmlDocument configuration = new XmlDocument();

                configuration.Load(configurationFile);

                // Each template needs an Id and a General node with Height, Width, HeightCanGrow
                // and WidthCanGrow; a missing attribute or a value that does not parse throws.
                XmlNodeList panelTemplatesList = configuration.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate");

                foreach (XmlNode panelTemplateNode in panelTemplatesList)
                {
                    string name = panelTemplateNode.Attributes["Id"].Value;

                    XmlNode generalTemplateDefinition = panelTemplateNode.SelectSingleNode("General");

                    int height = int.Parse(generalTemplateDefinition.Attributes["Height"].Value);
                    int width = int.Parse(generalTemplateDefinition.Attributes["Width"].Value);
                    bool heightCanGrow = bool.Parse(generalTemplateDefinition.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = bool.Parse(generalTemplateDefinition.Attributes["WidthCanGrow"].Value);

                    NewsPanelTemplate nPT = new NewsPanelTemplate();
                    nPT.PreferredHeight = height;
                    nPT.PreferredWidth = width;
                    nPT.HeightCanGrow = heightCanGrow;
                    nPT.WidthCanGrow = widthCanGrow;

                    nPT.Name = name;

                    // The whole template node is kept for settings read elsewhere.
                    nPT.AdditionalConfiguration = panelTemplateNode;

                    XmlNode feed = panelTemplateNode.SelectSingleNode("Feed");

                    // Feed is optional, and each of Country, Cache/@UpdateFrequency, Rss and
                    // Filter is set only when present; Rss and Filter take their inner XML.
                    if (feed != null)     // NewsPanelTemplate - Feed
                    {
                        if (feed.Attributes["Country"] != null)
                            nPT.Country = feed.Attributes["Country"].Value;
                        if (feed.SelectSingleNode("Cache") != null)
                            nPT.UpdateFrequency = feed.SelectSingleNode("Cache").Attributes["UpdateFrequency"].Value;
                        if (feed.SelectSingleNode("Rss") != null)
                            nPT.Rss = feed.SelectSingleNode("Rss").InnerXml;
                        if (feed.SelectSingleNode("Filter") != null)
                            nPT.FeedFilter = feed.SelectSingleNode("Filter").InnerXml;
                    }

                    _Templates.Add(nPT);
                }
            }
            else // If the configuration file doesn't exist we create a default template
            {
                // With no file, one template with only a name is added, so the gadget always has a
                // template.
                NewsPanelTemplate panelTemplate = new NewsPanelTemplate();
                panelTemplate.Name = "Sage";
                _Templates.Add(panelTemplate);
            }
        }

        /// <summary>
        /// Uses the same file lookup as LoadPanelTemplatesConfiguration but updates a single
        /// existing template in place; the name must exist both in the file and in _Templates, or
        /// the calls below throw.
        /// </summary>
        public override void ReLoadPanelTemplateConfiguration(String panelName)
        {
            String applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            String pathFiles = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
            String configurationFile = System.IO.Path.Combine(pathFiles,
                                    _Name, applicationPrefix + "." + _Name + ".xml");

            if (!System.IO.File.Exists(configurationFile))
            {
                applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                pathFiles = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                configurationFile = System.IO.Path.Combine(pathFiles,
                                     _Name, applicationPrefix + "." + _Name + ".xml");
            }
            if (!System.IO.File.Exists(configurationFile))
            {
                applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                pathFiles = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                configurationFile = System.IO.Path.Combine(pathFiles,
                                     _Name, applicationPrefix + "." + _Name + "."
                                     + _Shell.Context.CompanyInfo.Code + ".xml");
            }

            if (System.IO.File.Exists(configurationFile))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(configurationFile,
                    applicationPrefix);

                XmlDocument configuration = new XmlDocument();

                configuration.Load(configurationFile);

                XmlNode selectedTemplate = configuration.DocumentElement.SelectSingleNode("PanelTemplates/PanelTemplate[@Id='" + panelName + "']");

                string name = selectedTemplate.Attributes["Id"].Value;

                XmlNode generalTemplateDefinition = selectedTemplate.SelectSingleNode("General");

                int height = int.Parse(generalTemplateDefinition.Attributes["Height"].Value);
                int width = int.Parse(generalTemplateDefinition.Attributes["Width"].Value);
                bool heightCanGrow = bool.Parse(generalTemplateDefinition.Attributes["HeightCanGrow"].Value);
                bool widthCanGrow = bool.Parse(generalTemplateDefinition.Attributes["WidthCanGrow"].Value);

                // The entry is changed in place, so whoever holds the template sees the new
                // values.
                _Templates[panelName].PreferredHeight = height;
                _Templates[panelName].PreferredWidth = width;
                _Templates[panelName].HeightCanGrow = heightCanGrow;
                _Templates[panelName].WidthCanGrow = widthCanGrow;

                _Templates[panelName].Name = name;

                _Templates[panelName].AdditionalConfiguration = selectedTemplate;

                XmlNode feed = selectedTemplate.SelectSingleNode("Feed");

                if (feed != null)     // NewsPanelTemplate - Feed
                {
                    if (feed.Attributes["Country"] != null)
                        ((NewsPanelTemplate)_Templates[panelName]).Country = feed.Attributes["Country"].Value;
                    if (feed.SelectSingleNode("Cache") != null)
                        ((NewsPanelTemplate)_Templates[panelName]).UpdateFrequency = feed.SelectSingleNode("Cache").Attributes["UpdateFrequency"].Value;
                    if (feed.SelectSingleNode("Rss") != null)
                        ((NewsPanelTemplate)_Templates[panelName]).Rss = feed.SelectSingleNode("Rss").InnerXml;
                    if (feed.SelectSingleNode("Filter") != null)
                        ((NewsPanelTemplate)_Templates[panelName]).FeedFilter = feed.SelectSingleNode("Filter").InnerXml;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised by RefreshContent before a load starts, and by LoadingCompleted and NavigateError
        /// when it ends.
        /// </summary>
        public override event OnStartBackgroundLoad StartBackgroundLoad;

        public override event OnEndBackgroundLoad EndBackgroundLoad;

        public override event OnRaiseException RaiseException;

        #endregion
        /// <summary>
        /// Ends the load when the panel reports a navigation error: a recoverable exception naming
        /// the Rss and status code is stored, and the default site is loaded in its place.
        /// </summary>
        public void NavigateError(string statusCode)
        {
            _LoadFeedThread.Abort();
            _LoadFeedThread = null;

            if (EndBackgroundLoad != null)
                EndBackgroundLoad(_Panel);
            _NewsException = null;
            _NewsException = new NewsGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorNoExistURL)
                + _Panel.Rss + " Status Code: " + statusCode.ToString());
            // The exception is left in _NewsException, where LoadingCompleted reports it.
            _NewsException.Data.Add(WorkingAreaShell.RecoverableExceptionId, true);
            string webSite = _Shell.Context.ApplicationInfo.DefaultSite;
            _Panel.LoadSite(webSite);
        }
    }
}
