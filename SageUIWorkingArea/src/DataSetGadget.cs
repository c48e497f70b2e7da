/*
 * Builds the HTML page for a dashboard panel that is driven by a configured query. Load reads the
 * panel's XML configuration and subscribes to the event broker. Run hooks the cache and frame
 * events and asks for data. The answer arrives through OnSendDataSetData, which starts a worker
 * thread running BuildDataSetData; that method picks an HTML template, renders a list table, chart
 * data or a gauge image from the first table of the DataSet, patches chart settings and data XML
 * files, and points the panel at a temporary page. LoadingCompleted then deletes the temporary
 * files, ends the thread and reports any stored error, while cache refreshes repeat the request
 * with a refresh flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Xml;
using System.IO;
using System.Linq;
using System.Xml.Xsl;
using System.Web;

namespace Sage.UI.WorkingArea
{
    /// <summary>
    /// Holds the state of the panel last passed to Load; fields such as the settings file location,
    /// sorters, radar extremes and series names carry over from one build to the next, so each
    /// build starts from what the previous one left.
    /// </summary>
    class DataSetGadget : GenericGadget
    {
        public delegate void OnLoadDataSetData();
        public delegate void OnLoadDataSetSettings();

        /// <summary>
        /// Generated HTML page of the last build; LoadingCompleted deletes it once the panel has
        /// finished with it.
        /// </summary>
        private string _TemporaryFile = "";
        /// <summary>
        /// One static generator shared by all instances, used only to draw chart colors.
        /// </summary>
        private static System.Random randomSeed = new System.Random();
        /// <summary>
        /// Maps a list column position to its sorter entry; BuildListView only adds entries, so
        /// they persist across loads, and the sorted keys make the joined header text come out in
        /// ascending column order.
        /// </summary>
        private SortedList<int, string> _JavascriptSorters = new SortedList<int, string>();
        /// <summary>
        /// Broker taken from the shell services in Load; data requests, data answers and command
        /// executions all travel through it.
        /// </summary>
        private EventBroker _Events;
        /// <summary>
        /// True when the current build chose the gauge template; it is cleared at the start of
        /// every build and read by the Gauge property and LoadingCompleted.
        /// </summary>
        private bool _GaugeChart = false;
        private bool _XmlData = false;
        /// <summary>
        /// Created in Load and disposed both in LoadingCompleted and in Dispose.
        /// </summary>
        private DataSetGadgetDataAdapter _DataAdapter;
        /// <summary>
        /// Worker running BuildDataSetData; a non-null value means a load has not been completed
        /// yet.
        /// </summary>
        private Thread _LoadDataSetThread;
        /// <summary>
        /// Image rendered by the panel for a gauge; LoadingCompleted deletes it only when the last
        /// build was a gauge.
        /// </summary>
        private string _TemporaryImageFile = "";
        private DataSetPanel _Panel;
        /// <summary>
        /// Error of the current load, either handed in with the data or created while building;
        /// LoadingCompleted raises it after the load ends.
        /// </summary>
        private DataSetGadgetException _DataException;
        /// <summary>
        /// True while a load started by a cache refresh is running; it is passed with the data
        /// request and cleared by LoadingCompleted.
        /// </summary>
        private bool _RefreshingContents;
        private bool _HasChartView;
        private bool _HasListView;
        private bool _HasMenuLinks;
        private string _DataSetCommand;
        private string _JavascriptData;
        private bool _Disposing;
        private bool _HasContextMenu;
        /// <summary>
        /// Raw comma-separated value field names of the ChartView Values node, stored by
        /// BuildChartView so ConfigRadarGraphSettings can make one graph per name.
        /// </summary>
        private string _RadarPolarFields;
        /// <summary>
        /// Colors of the ChartView Colors attribute split on commas; while set, the random color
        /// helpers draw from it instead of the built-in list.
        /// </summary>
        private string[] _ColorsLegend;
        /// <summary>
        /// Rounded extremes of the radar values; they are not reset between loads, and they set the
        /// fill bands in ConfigRadarGraphSettings.
        /// </summary>
        private double _RadarMin = 0;
        private double _RadarMax = 0;
        /// <summary>
        /// Temporary XML data file for scatter charts; it is created on first use and reused by
        /// every later build.
        /// </summary>
        private string _XmlFile = "";
        private bool _Legend = false;
        /// <summary>
        /// True once a Colors attribute was read; splitting always yields at least one element, so
        /// the attribute's presence alone makes it true.
        /// </summary>
        private bool _Colors = false;
        /// <summary>
        /// Directory and base name, without .xml, of the chart settings file the page loads; after
        /// a temporary copy is made they point to the system temp folder and a random name.
        /// </summary>
        private string _TemporaryNameSettings = "";
        private string _TemporaryPathSettings = "";
        /// <summary>
        /// Set once a temporary settings copy exists; it is only ever set to true here, and it is
        /// what lets _Legend stay enabled.
        /// </summary>
        private bool _TemporarySettings = false;
        /// <summary>
        /// Series names from the last multi-series build in first-seen order, used as legend titles
        /// by ConfigAreaLineColumnGraphSettings.
        /// </summary>
        private List<string> _SeriesNames = new List<string>();

        /// <summary>
        /// StartBackgroundLoad is raised by RefreshContent before each data request;
        /// EndBackgroundLoad and RaiseException are raised by LoadingCompleted.
        /// </summary>
        public override event OnStartBackgroundLoad StartBackgroundLoad;
        public override event OnEndBackgroundLoad EndBackgroundLoad;
        public override event OnRaiseException RaiseException;
        
        /// <summary>
        /// Passes the gadget name to the base; all configuration waits for Load, so no field below
        /// depends on a panel yet.
        /// </summary>
        public DataSetGadget()
            : base("DataSetGadget")
        {
            _LoadDataSetThread = null;
            _RefreshingContents = false;
            _Disposing = false;
        }

        /// <summary>
        /// True only while the last build rendered a gauge; it reads false during a build until the
        /// gauge branch is chosen.
        /// </summary>
        public bool Gauge
        {
            get
            {
                return _GaugeChart;
            }
        }

        /// <summary>
        /// Exposes the cache created in Load; it is null before Load.
        /// </summary>
        internal Cache Cache
        {
            get
            {
                return _Cache;
            }
        }

        internal string DataSetCommand
        {
            get
            {
                return _DataSetCommand;
            }
        }

        /// <summary>
        /// Ends a load cycle: disposes the adapter, deletes the page and any gauge image, aborts
        /// and forgets the worker, raises EndBackgroundLoad and then RaiseException for a stored
        /// error, and clears the refresh flag. OnSendDataSetData also calls it to close an
        /// unfinished load before starting the next one.
        /// </summary>
        public void LoadingCompleted()
        {
            if (_DataAdapter != null)
                _DataAdapter.Dispose();

            // Deletion errors are swallowed so the cycle still ends when a file is missing or
            // locked.
            try
            {
                File.Delete(_TemporaryFile);
                if (_GaugeChart)
                    File.Delete(_TemporaryImageFile);
            }
            catch (Exception)
            {
            }

            // The reference must be cleared because OnSendDataSetData treats any non-null thread
            // as a load still waiting to be completed.
            _LoadDataSetThread.Abort();
            _LoadDataSetThread = null;
            
            // The end event comes before the error event, so listeners see the load finish and
            // then the failure.
            if (EndBackgroundLoad != null)
                EndBackgroundLoad(_Panel);

            if (_DataException != null)
                if (RaiseException != null)
                    RaiseException(_Panel, _DataException);

            _RefreshingContents = false;
        }

        /// <summary>
        /// Forwards a link click from the page as an Execute event with an empty CommandId;
        /// PanelFrame_ExecuteOptionMenu uses the same event with CommandId OptionMenu, so receivers
        /// can tell the two apart.
        /// </summary>
        public void Execute(string linkCaption, string commandData)
        {
            ExecuteEventArgs executeEventArguments = new ExecuteEventArgs();
            executeEventArguments.LinkCaption = linkCaption;
            executeEventArguments.CommandId = "";
            executeEventArguments.CommandData = commandData;

            _Events.FireEvent("Execute", _Panel, executeEventArguments);
        }


        /// <summary>
        /// Data answers for every panel reach every subscriber, so only answers addressed to this
        /// gadget's panel are handled.
        /// </summary>
        private void OnSendDataSetData(object sender, EventArgs eventArguments)
        {
            DataSetDataArgs dataSetEventArguments = (DataSetDataArgs)eventArguments;

            if (dataSetEventArguments.RecipientPanel.Equals(_Panel))
            {
                // An unfinished previous load is completed first, which deletes its page and
                // aborts its thread before a new one replaces it.
                if (_LoadDataSetThread != null)
                    LoadingCompleted();

                // The page is built on a new thread, with the answer passed as the start argument,
                // so the caller returns at once.
                _LoadDataSetThread = new Thread(BuildDataSetData);
                _LoadDataSetThread.Start(dataSetEventArguments);
            }
        }
        
        /// <summary>
        /// Runs on the worker thread and never throws: every failure ends in a blank page and a
        /// stored _DataException that LoadingCompleted raises later.
        /// </summary>
        private void BuildDataSetData(Object eventArguments)
        {
            DataSetDataArgs dataSetEventArguments = (DataSetDataArgs)eventArguments;
            // The data request may hand in an error; the cast assumes it is a
            // DataSetGadgetException or null.
            _DataException = (DataSetGadgetException)dataSetEventArguments.DataException;

            // Gauge resizing is switched off while the page is rebuilt and switched back on only
            // after a successful build.
            _Panel.ResizeGaugeStatus = false; 
            _GaugeChart = false;

            // A hard data error shows a blank page and stops; an error tagged TemporaryException
            // in its Data lets the build continue with the data it came with, and the error is
            // still raised at the end.
            if (_DataException != null && !_DataException.Data.Contains("TemporaryException"))
            {
                _Panel.LoadDataSetDocument("about:blank");
                return;
            }

            DataSet clientData = ((DataSetDataArgs)eventArguments).DataSet;
            string sHtml = "";
            string sViewData = "";
            string sListData = "";
            string sMenuLinkData = "";
            _JavascriptData = "";
            string sMenuItems = "";           

            try
            {
                // Template names are built by prefixing: no rows gives
                // NoDataTemplate.htm.template, a list gives ListTemplate.htm.template, a chart
                // with a list gives ChartListTemplate.htm.template because List is added before
                // Chart, and a gauge replaces the whole name with ChartGaugeTemplate.htm.template.
                string templateFileName = "Template.htm.template";
                string sChart = "";
                string sFileSettings = "";
                
                // Only the first table is used; no table or no rows selects the no-data template
                // and skips all view building, while menu links are still added below.
                if (clientData.Tables.Count == 0 || clientData.Tables[0].Rows.Count == 0)    //No data
                {
                    templateFileName = "NoData" + templateFileName;
                }
                else
                {
                    if (_HasListView)
                        templateFileName = "List" + templateFileName;

                    if (_HasChartView)
                    {                        
                        // ChartType is required once a ChartView exists; without it this line
                        // throws and the general error page follows.
                        sChart = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView").Attributes["ChartType"].Value;
                        // Legend and Colors are only assigned when their attributes exist, so an
                        // absent attribute keeps the value from the previous build.
                        if (_Panel.AdditionalConfiguration.SelectSingleNode("ChartView").Attributes["Legend"] != null)
                            _Legend = Convert.ToBoolean(_Panel.AdditionalConfiguration.SelectSingleNode("ChartView").Attributes["Legend"].Value);

                        if (_Panel.AdditionalConfiguration.SelectSingleNode("ChartView").Attributes["Colors"] != null)
                        {
                            _ColorsLegend = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView").Attributes["Colors"].Value.Split(',');
                            _Colors = (_ColorsLegend.Length != 0);
                        }

                        // The gauge test is case-sensitive here, while BuildChartView lowercases
                        // the chart type before its own comparisons.
                        if (sChart == "gauge")
                        {
                            _GaugeChart = true;
                            templateFileName = "ChartGaugeTemplate.htm.template";
                        }
                        else
                        { 
                            templateFileName = "Chart" + templateFileName;
                            // ChartSettings names the settings file; only non-gauge charts read
                            // it, so a gauge always uses the chart-type default.
                            if (_Panel.AdditionalConfiguration.SelectSingleNode("ChartView").Attributes["ChartSettings"] != null)                            
                                sFileSettings = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView").Attributes["ChartSettings"].Value;
                        }
                    }

                    //Settings file to make chart.
                    if (!string.IsNullOrEmpty(sChart))
                    {
                        // A temporary settings copy made for a legend in the previous build is
                        // deleted before a new location is chosen.
                        if (!string.IsNullOrEmpty(_TemporaryNameSettings) && _Legend)
                            File.Delete(Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml"));

                        // Default settings live under CommonWorkingAreaFilesPath in the gadget's
                        // folder; the base name comes from ChartSettings or from the chart type,
                        // for example pie gives pieSettings, and .xml is added wherever the file
                        // is opened.
                        _TemporaryPathSettings = Path.Combine(_Shell.Context.PathInfo.CommonWorkingAreaFilesPath, _Name);
                        if (!string.IsNullOrEmpty(sFileSettings))
                            _TemporaryNameSettings = sFileSettings;
                        else
                            _TemporaryNameSettings = sChart + "Settings";

                        // Both copy branches below use one temp folder and one random name per
                        // build, so the copy never overwrites another panel's settings.
                        string sTempPath = Path.GetTempPath();
                        string sTempName = Path.GetRandomFileName();

                        // These chart kinds have their settings rewritten on every load, so they
                        // get a private copy and the path fields switch to it, leaving the shared
                        // file as it was.
                        if (sFileSettings == "scattertimesettings" || sFileSettings == "radarsettings" || sFileSettings == "polarsettings")
                        {
                            _TemporarySettings = true;
                            File.Copy(Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml"), Path.Combine(sTempPath, sTempName + ".xml"), true);
                            _TemporaryPathSettings = sTempPath;
                            _TemporaryNameSettings = sTempName;
                        }

                        // Area, line and column charts get a copy only when a legend is wanted,
                        // since only then are graph titles and colors written into the settings.
                        if ((sChart == "area" || sChart == "line" || sChart == "column") && _Legend)
                        {
                            _TemporarySettings = true;
                            File.Copy(Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml"), Path.Combine(sTempPath, sTempName + ".xml"), true);
                            _TemporaryPathSettings = sTempPath;
                            _TemporaryNameSettings = sTempName;
                        }
                    }

                    // Legend editing happens only on a temporary copy, so without one the legend
                    // is turned off for this build.
                    if (_Legend && !_TemporarySettings)
                        _Legend = false;

                    if (_HasChartView)
                    {

                        if (!_GaugeChart)
                        {
                            // Old menu entries are stripped before new ones are added so repeated
                            // loads do not stack duplicates; both calls edit whichever settings
                            // file the path fields point to, which is the shared file when no copy
                            // was made.
                            RemoveChartContextMenu();
                            if (_HasContextMenu)
                                BuildChartContextMenu();
                        }
                        else
                        {
                            // A gauge is shown as an image rather than as a chart, so it gets the
                            // HTML context menu instead of entries in the chart settings.
                            sMenuItems = "";
                            if (_HasContextMenu)
                                sMenuItems = BuildListContextMenu();
                        }

                        // The result is inline chart text, or for a gauge the path of the rendered
                        // image.
                        sViewData = BuildChartView(clientData, sFileSettings);
                        // These scatter kinds are plotted from a separate XML data file; its
                        // template name is the settings name with settings replaced by data, for
                        // example scattertimesettings gives scattertimedata.xml under
                        // BaseWorkingAreaFilesPath.
                        if (sFileSettings == "scattertimesettings" || sFileSettings == "scatterbullseyesettings" || sFileSettings == "scattertimelinesettings")
                        {
                            _XmlData = true;

                            string sFileData = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, sFileSettings.Replace("settings", "data") + ".xml");
                            BuildXMLDataFile(sFileData, sFileSettings, sViewData);
                        }

                        // Radar and polar charts always have a temporary copy here, so their graph
                        // titles and fill bands can be written into it.
                        if (sFileSettings == "polarsettings" || sFileSettings == "radarsettings")
                            ConfigRadarGraphSettings(sFileSettings, sViewData);

                        // _Legend can only still be true when a copy exists, so this writes into
                        // the temporary settings file.
                        if (_Legend)
                        {
                            if (sChart == "area" || sChart == "line" || sChart == "column")
                                ConfigAreaLineColumnGraphSettings(sChart, sViewData);
                        }
                    }


                    // A list rebuilds the same HTML context menu text, so with a gauge and a list
                    // together the list's menu replaces the gauge's identical one.
                    if (_HasListView)
                    {
                        sMenuItems = "";
                        if (_HasContextMenu)
                            sMenuItems = BuildListContextMenu();
                        sListData = BuildListView(clientData);
                    }
                }

                // Menu links do not depend on the data, so they are built even for the no-data
                // template.
                if (_HasMenuLinks)
                {
                    sMenuLinkData = BuildMenuLinks();
                }

                // Templates are read from CommonWorkingAreaFilesPath in the gadget's folder; a
                // missing template file throws and leads to the general error page.
                TextReader fileTemplate = new StreamReader(Path.Combine(_Shell.Context.PathInfo.CommonWorkingAreaFilesPath, _Name, templateFileName));
                string sLine = "";


                //Data grid sorters
                if (_JavascriptSorters.Count > 0)
                {
                    // With a date column at position 1 and a number column at position 2 this
                    // yields , headers: {1:{sorter: 'my_datetime'}, 2:{sorter: 'my_currency'}},
                    // which replaces whatever BuildListView appended to _JavascriptData and
                    // includes sorters kept from earlier loads.
                    string[] sSorters = new string[_JavascriptSorters.Values.Count];
                    _JavascriptSorters.Values.CopyTo(sSorters, 0);
                    _JavascriptData = ", headers: {" + String.Join(", ", sSorters) + "}";
                }
                else
                    _JavascriptData = "";
                


                // ReadLine drops the line breaks, so the page becomes one long line; each template
                // line gets every placeholder replaced in the order below.
                while ((sLine = fileTemplate.ReadLine()) != null)
                {
                    // @Path and @PSettings become forward-slash paths so they can be used inside
                    // URLs; @PSettings points to the temporary copy when one was made.
                    sLine = sLine.Replace("@Path", Path.Combine(_Shell.Context.PathInfo.CommonWorkingAreaFilesPath, _Name).Replace('\\', '/'));

                    sLine = sLine.Replace("@PSettings", _TemporaryPathSettings.Replace('\\', '/'));

                    // @Style takes the dataset style from the application info, and @MenuContext
                    // takes the HTML context menu, which is empty for charts drawn from settings.
                    sLine = sLine.Replace("@Style", _Shell.Context.ApplicationInfo.DataSetStyle);

                    sLine = sLine.Replace("@MenuContext", sMenuItems);
                    
                    if (_HasChartView)
                    {
                        // Inline data replaces @ChartView; for XML-file charts the whole
                        // &chart_data=@ChartView text is swapped for &data_file= followed by the
                        // temporary data file path, so the template must contain that exact text.
                        if (!_XmlData)
                            sLine = sLine.Replace("@ChartView", sViewData);
                        else
                            sLine = sLine.Replace("&chart_data=@ChartView", "&data_file=" + _XmlFile);

                        // @ChartSettings receives the base name only; the template combines it
                        // with @PSettings to reach the file.
                        sLine = sLine.Replace("@ChartType", sChart);
                        sLine = sLine.Replace("@ChartSettings", _TemporaryNameSettings);
                    }                    

                    if (_HasListView)
                    {
                        // The sorter text and the table are substituted only for list templates;
                        // in other templates the markers stay as written.
                        sLine = sLine.Replace("@Javascript", _JavascriptData);
                        sLine = sLine.Replace("@ListView", sListData);
                    }

                    sLine = sLine.Replace("@MenuLinks", sMenuLinkData);

                    
                    // Only the first @Resource: marker on a line is handled: the five characters
                    // after it are parsed as a localization id, so @Resource:12345 gives id 12345
                    // and the marker is replaced by that resource string; a non-numeric id throws
                    // and leads to the general error page.
                    int resourceIdPosition = sLine.IndexOf("@Resource:");
                    
                    if (resourceIdPosition >= 0)
                    {
                        int resourceId = int.Parse(sLine.Substring(resourceIdPosition + 10, 5));
                        string resourceString = WorkingAreaShell.Localization.GetResourceString((WorkingAreaShell.LocalizationResourceIds)resourceId);

                        sLine = sLine.Replace("@Resource:" + resourceId.ToString(), resourceString);
                    }

                    sHtml += sLine;
                }

                // The reader is closed only on success; an exception inside the loop leaves it
                // open until it is collected.
                fileTemplate.Close();

                // GetTempFileName creates a unique empty file, which is overwritten with the page
                // in UTF-8 and loaded through a file URL; LoadingCompleted deletes it after the
                // load.
                _TemporaryFile = Path.GetTempFileName();
                TextWriter fileTempWrite = new StreamWriter(_TemporaryFile, false, System.Text.Encoding.UTF8);
                fileTempWrite.Write(sHtml);
                fileTempWrite.Close();
                _Panel.LoadDataSetDocument("file://" + _TemporaryFile);
                _Panel.ResizeGaugeStatus = true;
            }
                // Error building one of the views
            catch (DataSetGadgetException exception)
            {
                // Builder errors already carry a specific chart, list or links message; they are
                // wrapped once more under the panel-level message.
                _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorBuildingDataSetPanel), exception);
                _Panel.LoadDataSetDocument("about:blank");
            }
                // General exception
            catch (Exception exception)
            {
                // Other errors are wrapped twice, so the chain reads viewing, then preparing, then
                // the underlying exception.
                Exception wrapper = new Exception(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorPreparingDataSetPanelView), exception);

                _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorViewingDataSetPanel), wrapper);
                _Panel.LoadDataSetDocument("about:blank");


            }
        }
        
        /// <summary>
        /// Formats one cell for chart data or the list. Decimal, Double, Single and Int32 treat an
        /// empty value such as DBNull as 0 and apply the format after parsing as double; a format
        /// in square brackets masks zero as &amp;nbsp;, so 0 with [0.00] gives &amp;nbsp; while 2.5
        /// gives 2.50 with the current culture's separator. DateTime values are reparsed and use
        /// the format or the short date; every other type keeps its ToString text.
        /// </summary>
        private string FormatValue(object value, System.Type valueType, string formatSpecifier)
        {
            string formattedValue = value.ToString();
            switch (valueType.Name)
            {
                case "Decimal":
                case "Double":
                case "Single":
                case "Int32":
                    if (formattedValue == "")
                        formattedValue = "0";
                    if (formatSpecifier != "")
                    {
                        double fValue;
                        if (double.TryParse(formattedValue, out fValue))
                        {
                            bool mask = false;
                            if (formatSpecifier.StartsWith("[") && formatSpecifier.EndsWith("]"))
                            {
                                formatSpecifier = formatSpecifier.Substring(1, formatSpecifier.Length - 2);
                                // The brackets are stripped from the specifier before use, so
                                // [0.00] formats non-zero values exactly like 0.00.
                                mask = (fValue == 0);
                            }
                            if (!mask)
                                formattedValue = fValue.ToString(formatSpecifier);
                            else
                                formattedValue = "&nbsp;";
                        }
                    }
                    break;
                case "DateTime":
                    {
                        DateTime dt;
                        // A DateTime whose text does not parse back is returned unchanged.
                        if (DateTime.TryParse(formattedValue, out dt))
                            if (formatSpecifier != "")
                                formattedValue = dt.ToString(formatSpecifier);
                            else
                                formattedValue = dt.ToShortDateString();
                    }
                    break;
                case "TimeSpan":
                default:
                    break;
            }

            return formattedValue;
        }

        /// <summary>
        /// Produces chart text with one line per row, each starting with a newline: the category,
        /// then every value field after a semicolon, with commas turned into dots; a category Jan
        /// with Sales and Cost formatted as 1200,5 and 800 gives \nJan;1200.5;800. A Series node
        /// switches to the multi-series pivot, a gauge uses only the first row and returns the
        /// image path, and any error is rethrown as DataSetGadgetException.
        /// </summary>
        private string BuildChartView(DataSet clientData, string ChartSettings)
        {
            string sView = "";
            try
            {
                XmlNode viewDefinition = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView");
                // The type is lowercased here, so pie, xy and timeline match regardless of the
                // configured case.
                string sChart = viewDefinition.Attributes["ChartType"].Value.ToLower();

                if (viewDefinition != null)
                {
                    XmlNode categoriesDefinition = viewDefinition.SelectSingleNode("Categories");
                    XmlNode valuesDefinition = viewDefinition.SelectSingleNode("Values");
                    XmlNode descriptionsDefinition = viewDefinition.SelectSingleNode("Descriptions");
                    XmlNode seriesDefinition = viewDefinition.SelectSingleNode("Series");


                    // Categories and Values are required; a missing node throws and becomes a
                    // chart view error.
                    string categoryField = categoriesDefinition.Attributes["Field"].Value;
                    string valueField = valuesDefinition.Attributes["Field"].Value;
                    string descriptionField = "";
                    if (descriptionsDefinition != null)
                        descriptionField = descriptionsDefinition.Attributes["Field"].Value;

                    string axisYField = "";
                    XmlNode axisYDefinition = viewDefinition.SelectSingleNode("AxisY");
                    if (axisYDefinition != null)
                        axisYField = axisYDefinition.Attributes["Field"].Value;
                    _RadarPolarFields = valueField;

                    // Gauge defaults, replaced only by non-empty ShapeType and ShapeStyle
                    // attributes.
                    string sShape = "CircularFull";
                    string sStyle = "CleanWhite";

                    if (seriesDefinition != null)
                        sView = BuildMultiSeriesChartData(clientData);
                    else
                    {
                        foreach (DataRow row in clientData.Tables[0].Rows)
                        {
                            // Values may list several fields separated by commas; each name is
                            // trimmed before use, so Sales, Cost works.
                            string sValues = valueField;
                            string[] vValues2 = sValues.Split(',');

                            string sCategory = null;
                            string sValue = null;
                            string sDescription = null;

                            sView += "\n";

                            //Always both whole and decimal value from category                        
                            if (categoriesDefinition.Attributes["Format"] != null)
                                sCategory = FormatValue(row[categoryField], clientData.Tables[0].Columns[categoryField].DataType, categoriesDefinition.Attributes["Format"].Value);
                            else
                                sCategory = FormatValue(row[categoryField], clientData.Tables[0].Columns[categoryField].DataType, "");

                            // Commas become dots, so a value formatted in a comma-decimal culture
                            // reaches the chart with a dot.
                            sView += sCategory.Replace(',', '.');

                            foreach (string cColumn in vValues2)
                            {
                                sView += ";";

                                //Always both whole and decimal wuth (2) value
                                string nameField = cColumn.Trim();
                                if (valuesDefinition.Attributes["Format"] != null)
                                    sValue = FormatValue(row[nameField], clientData.Tables[0].Columns[nameField].DataType, valuesDefinition.Attributes["Format"].Value);
                                else
                                    sValue = FormatValue(row[nameField], clientData.Tables[0].Columns[nameField].DataType, "");

                                sView += sValue.Replace(',', '.');

                                // For radar settings the running extremes are updated: the test
                                // compares the absolute value while the stored value keeps its
                                // sign and is rounded to a whole number; the value is read in the
                                // culture it was formatted in.
                                if (ChartSettings.ToLower() == "radarsettings")
                                {
                                    if (_RadarMax < Math.Abs(Convert.ToSingle(sValue)))
                                    {
                                        _RadarMax = (double)Convert.ToDecimal(sValue);
                                        _RadarMax = Math.Round(_RadarMax, 0);
                                    }

                                    if (_RadarMin > Math.Abs(Convert.ToSingle(sValue)))
                                    {
                                        _RadarMin = (double)Convert.ToDecimal(sValue);
                                        _RadarMin = Math.Round(_RadarMin, 0);
                                    }
                                }

                            }
                            //Description is not mandatory
                            if (sChart == "pie" && descriptionField != "")
                                sView += ";;;;" + row[descriptionField].ToString();

                            //Description is mandatory
                            if (sChart == "xy" || sChart == "timeline")
                            {
                                // xy and timeline rows get a color slot and a description, giving
                                // ;#color;;;description, with the color left empty for
                                // scattererrorsettings. With one value field a row splits into
                                // category, value, color, two empty cells and description, so the
                                // description sits at index 5, which BuildXMLDataScatterTime reads
                                // as the graph name.
                                if (descriptionField != "")
                                {
                                    if (descriptionsDefinition.Attributes["Format"] != null)
                                        sDescription = FormatValue(row[descriptionField], clientData.Tables[0].Columns[descriptionField].DataType, descriptionsDefinition.Attributes["Format"].Value);
                                    else
                                        sDescription = FormatValue(row[descriptionField], clientData.Tables[0].Columns[descriptionField].DataType, "");

                                    sView += ";";
                                    if (ChartSettings.ToLower() != "scattererrorsettings")
                                        sView += "#" + GetRandomColor();

                                    sView += ";;;" + sDescription.Replace(',', '.');
                                }
                            }


                            //Replace critical characters in output
                            sView = ReplaceCriticChars(sView);
                           
                            //CHART GAUGE
                            if (_GaugeChart)
                            {                                
                                //Values for Gauge Chart.

                                float fValue = 0;
                                float fMinGauge = 0;
                                float fMaxGauge = 1000;
                                string sLabel = "";

                               
                                if (descriptionField != "")
                                {
                                    // A description starting with @@ is a literal label rather
                                    // than a column name, so @@Total adds ;Total to the line.
                                    if (descriptionField.Substring(0, 2) == "@@")
                                    {
                                        sDescription = descriptionField.Replace("@@", "");                                        
                                        sView += ";" + sDescription;
                                    }
                                    else
                                    {
                                        sDescription = FormatValue(row[descriptionField], clientData.Tables[0].Columns[descriptionField].DataType, "");
                                        sView += ";" + sDescription.Replace(',', '.');
                                    }
                                }

                                 
                             
                                // The gauge range defaults to 0 through 1000 unless MinValue or
                                // MaxValue nodes name columns of the first row.
                                XmlNode minValue = viewDefinition.SelectSingleNode("MinValue");
                                XmlNode maxValue = viewDefinition.SelectSingleNode("MaxValue");


                                if (minValue != null)
                                {
                                    string minValueField = minValue.Attributes["Field"].Value;
                                    fMinGauge = Convert.ToSingle(FormatValue(row[minValueField], clientData.Tables[0].Columns[minValueField].DataType, ""));

                                }
                                if (maxValue != null)
                                {
                                    string maxValueField = maxValue.Attributes["Field"].Value;
                                    fMaxGauge = Convert.ToSingle(FormatValue(row[maxValueField], clientData.Tables[0].Columns[maxValueField].DataType, ""));
                                }
                               

                                // The text for the first row, such as \nSales;750;Total, becomes
                                // ;Sales;750;Total and splits into an empty entry, the category,
                                // the value and the label, so index 2 is the gauge value.
                                if (sView != "")
                                {
                                    sView = sView.Replace("\n", ";");
                                    string[] aView = sView.Split(';');

                                    sLabel = "";
                                    // Index 3 exists only when a description was added, so a gauge
                                    // without one gets an empty label.
                                    if (aView.Length > 3)
                                        sLabel = aView[3];
                                    // The value text carries a dot from the earlier replacement,
                                    // so it is read in the invariant culture.
                                    fValue = Convert.ToSingle(aView[2], System.Globalization.CultureInfo.InvariantCulture);                                       
                                }
                                        
                                if (viewDefinition.Attributes["ShapeType"] != null)
                                {                                    
                                    if (viewDefinition.Attributes["ShapeType"].Value != "")                                    
                                        sShape = viewDefinition.Attributes["ShapeType"].Value;
                                }
                                if (viewDefinition.Attributes["ShapeStyle"] != null)
                                {                                    
                                    if (viewDefinition.Attributes["ShapeStyle"].Value != "")                                    
                                        sStyle = viewDefinition.Attributes["ShapeStyle"].Value;
                                }
                                // The panel renders the gauge into a new temp file, and that path
                                // becomes the view result; the break below ends the row loop after
                                // the first row.
                                _TemporaryImageFile = Path.GetTempFileName();
                                _Panel.InitializeGauge(sShape, sStyle);
                                _Panel.Cache(_Cache);
                                _Panel.MaxValueGauge = fMaxGauge;                                
                                _Panel.MinValueGauge = fMinGauge;
                                _Panel.ValueGauge = fValue;
                                _Panel.LabelGauge = sLabel;
                                _Panel.LoadGauge(_TemporaryImageFile);
                                sView = _TemporaryImageFile;
                                break;
                            }
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                 sView = "";
                throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorBuildingChartView), exception);
            }

            return sView;
        }

        /// <summary>
        /// Pivots rows into one line per category with one column per series, so (Jan,A,10),
        /// (Jan,B,5) and (Feb,A,7) give series A and B and the lines \nJan;10;5 and \nFeb;7;0.
        /// Values is used as a single trimmed field name, and a repeated category and series pair
        /// makes Dictionary.Add throw, which BuildChartView rethrows as a chart error.
        /// </summary>
        private string BuildMultiSeriesChartData(DataSet clientData)
        {
            XmlNode viewDefinition = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView");


            XmlNode categoriesDefinition = viewDefinition.SelectSingleNode("Categories");
            XmlNode valuesDefinition = viewDefinition.SelectSingleNode("Values");
            XmlNode descriptionsDefinition = viewDefinition.SelectSingleNode("Descriptions");

            XmlNode seriesDefinition = viewDefinition.SelectSingleNode("Series");


            string categoryField = categoriesDefinition.Attributes["Field"].Value;
            string valueField = valuesDefinition.Attributes["Field"].Value.Trim();

            string descriptionField = "";
            if (descriptionsDefinition != null)
                descriptionField = descriptionsDefinition.Attributes["Field"].Value;

            string seriesField = "";
            if (seriesDefinition != null)
                seriesField = seriesDefinition.Attributes["Field"].Value;

            Dictionary<string, Dictionary<string, string>> auxData = new Dictionary<string, Dictionary<string, string>>();
            List<string> auxSeries = new List<string>();            
                        
            string sValue, sCategory, sSerie;
           
                            foreach (DataRow row in clientData.Tables[0].Rows)
                                {
                                    if (categoriesDefinition.Attributes["Format"] != null)
                                        sCategory = FormatValue(row[categoryField], clientData.Tables[0].Columns[categoryField].DataType, categoriesDefinition.Attributes["Format"].Value);
                                    else
                                        sCategory = FormatValue(row[categoryField], clientData.Tables[0].Columns[categoryField].DataType, "");

                                    // Each category gets its own series-to-value map the first
                                    // time it is seen.
                                    if (!auxData.ContainsKey(sCategory))
                                        auxData.Add(sCategory, new Dictionary<string, string>());

                                    //Always both whole and decimal wuth (2) value
                                    sSerie = FormatValue(row[seriesField], clientData.Tables[0].Columns[seriesField].DataType, "");
                                    if (valuesDefinition.Attributes["Format"] != null)
                                        sValue = FormatValue(row[valueField], clientData.Tables[0].Columns[valueField].DataType, valuesDefinition.Attributes["Format"].Value);
                                    else
                                        sValue = FormatValue(row[valueField], clientData.Tables[0].Columns[valueField].DataType, "");

                                    // Only real values get comma-to-dot conversion; the filled-in
                                    // values below are added as FormatValue returns them.
                                    sValue = sValue.Replace(',','.');

                                    auxData[sCategory].Add(sSerie, sValue);
                                    // Series are listed in the order they first appear, which
                                    // fixes the column order of every line.
                                    if (!auxSeries.Contains(sSerie))
                                        auxSeries.Add(sSerie);
                                }

                            // Every category gets an entry for every series, filled with the
                            // formatted empty value, which is 0 for numeric columns, so all lines
                            // have the same number of columns.
                            foreach(string serieName in auxSeries)
                            {
                                sSerie = serieName;
                                foreach (string categoryName in auxData.Keys)
                                {
                                    sCategory = categoryName;
                                    if (!auxData[sCategory].ContainsKey(sSerie))
                                    {
                                        sValue = FormatValue("", clientData.Tables[0].Columns[valueField].DataType, "");
                                        auxData[sCategory].Add(sSerie, sValue);
                                    }
                                }
                            }

                            string sView = "";
                            foreach (string catName in auxData.Keys)
                            {
                                sCategory = catName;
                                sView += "\n";
                                sView += sCategory;
                                foreach (string seriesName in auxSeries)
                                {
                                    sSerie = seriesName;
                                    sView += ";" + auxData[sCategory][sSerie];
                                }
                            }
                            // The series names are kept for the legend titles written by
                            // ConfigAreaLineColumnGraphSettings.
                            _SeriesNames = auxSeries;
                            return sView;
        }

        /// <summary>
        /// Builds the HTML table from the ListView Columns/Column nodes: a header from Title or
        /// Field with Width and TitleAlignment, then one row per data row. Cell text is
        /// HTML-encoded except for the &amp;nbsp; placeholder, and non-string columns register a
        /// sorter keyed by column position; errors are rethrown as DataSetGadgetException.
        /// </summary>
        private string BuildListView(DataSet clientData)
        {
            string sList = "";
            long lTop = 0;
            long nRow = 0;

            try
            {
                XmlNode listViewDefinition = _Panel.AdditionalConfiguration.SelectSingleNode("ListView");
                // Top limits the number of rows; a missing attribute or 0 shows all rows, so Top
                // 10 stops before the eleventh row.
                if (_Panel.AdditionalConfiguration.SelectSingleNode("ListView").Attributes["Top"] != null)
                {
                    lTop = long.Parse(_Panel.AdditionalConfiguration.SelectSingleNode("ListView").Attributes["Top"].Value);
                }

                if (listViewDefinition != null)
                {
                    sList = "<div class=\"tablesorterContainer\"><table id=\"DataTable\" class=\"tablesorter\" cellpadding=\"0\" cellspacing=\"0\">\n";

                    // Table header
                    sList += "<thead>\n";
                    sList += "<tr>";

                    // The same column list drives both the header and every row, so cell positions
                    // always match the header positions.
                    XmlNodeList columnsDefinition = listViewDefinition.SelectNodes("Columns/Column");

                    foreach (XmlNode column in columnsDefinition)
                    {
                        string sTitle = column.Attributes["Field"].Value;
                        if (column.Attributes["Title"] != null)
                            sTitle = column.Attributes["Title"].Value;

                        string sWidth = "";
                        if (column.Attributes["Width"] != null)
                            sWidth = column.Attributes["Width"].Value;

                        string sTitleAlignment = "";
                        if (column.Attributes["TitleAlignment"] != null)
                            sTitleAlignment = column.Attributes["TitleAlignment"].Value;

                        sList += "<th style=\"text-align: left;\" width=\"" + sWidth + "\"><div  align=\"" + sTitleAlignment + "\">" + sTitle + "</div></th>";
                    }
                    sList += "</tr>\n";
                    sList += "</thead>\n<tbody>\n";


                    // Data
                    foreach (DataRow row in clientData.Tables[0].Rows)
                    {
                        // nField counts configured columns within a row and is the position used
                        // for sorter keys; nRow counts data rows for the Top limit.
                        int nField = 0;
                        nRow++;

                        if (lTop != 0)
                        {
                            if (nRow > lTop)
                            {
                                //No more rows.
                                break;
                            }
                        }

                        sList += "<tr>";
                        foreach (XmlNode column in columnsDefinition)
                        {
                            string sValue = "";
                            if (column.Attributes["Format"] != null)
                                sValue = FormatValue(row[column.Attributes["Field"].Value], clientData.Tables[0].Columns[column.Attributes["Field"].Value].DataType, column.Attributes["Format"].Value);
                            else
                                sValue = FormatValue(row[column.Attributes["Field"].Value], clientData.Tables[0].Columns[column.Attributes["Field"].Value].DataType, "");

                            // Empty cells become &nbsp; so the cell keeps its height; the masked
                            // zero from FormatValue is already &nbsp; and is left unencoded, while
                            // everything else is encoded.
                            if (sValue == "")
                                sValue = "&nbsp;";
                            else if (sValue != "&nbsp;")
                                sValue = HttpUtility.HtmlEncode(sValue);

                            // DateTime columns get the date sorter and other non-string types the
                            // numeric one, while strings use the default; the keyed add keeps one
                            // entry per column even though this runs for every row.
                            if (clientData.Tables[0].Columns[column.Attributes["Field"].Value].DataType.FullName == "System.DateTime")
                            {
                                if (!_JavascriptSorters.ContainsKey(nField))
                                {
                                    _JavascriptSorters.Add(nField, nField.ToString() + @":{sorter: 'my_datetime'}");
                                }
                                _JavascriptData += "," + nField.ToString() + @":{sorter: 'my_datetime'}";
                            }
                            else if (clientData.Tables[0].Columns[column.Attributes["Field"].Value].DataType.FullName != "System.String")
                            {
                                if (!_JavascriptSorters.ContainsKey(nField))
                                {
                                    _JavascriptSorters.Add(nField, nField.ToString() + @":{sorter: 'my_currency'}");
                                }
                                _JavascriptData += "," + nField.ToString() + @":{sorter: 'my_currency'}";
                            }

                            string sAlignment = "";
                            if (column.Attributes["Alignment"] != null)
                                sAlignment = column.Attributes["Alignment"].Value;
                            string sLink = "";
                            if (column.Attributes["Link"] != null)
                                sLink = column.Attributes["Link"].Value;

                            // Without a Link attribute the cell is plain text; with one, the cell
                            // text becomes a link.
                            if (sLink == "")
                                sList += "<td align=\"" + sAlignment + "\">" + sValue + "</td>";
                            else
                            {
                                // Each @ColumnName in the link is replaced by that row's trimmed
                                // value, then any leftover @ takes this column's own value;
                                // Open@DocId with DocId 17 gives Open17, while Open@ gives Open
                                // followed by the cell's own value.
                                string sFieldLink = sLink;
                                if (sFieldLink.IndexOf('@') >= 0)
                                {
                                    foreach (DataColumn column_ in clientData.Tables[0].Columns)
                                    {
                                        string simplify = "@" + column_.ColumnName;
                                        if (sFieldLink.IndexOf(simplify) >= 0)
                                            sFieldLink = sFieldLink.Replace(simplify, row[column_.ColumnName].ToString().Trim());
                                    }

                                    if (sFieldLink.IndexOf("@") >= 0)
                                        sFieldLink = sFieldLink.Replace("@", row[column.Attributes["Field"].Value].ToString().Trim());
                                }
                                // The built link goes into an attribute-encoded href with a custom
                                // scheme, which the hosting panel handles when the link is
                                // clicked.
                                sList += "<td align=\"" + sAlignment + "\"><a href=\"sage:" + HttpUtility.HtmlAttributeEncode(sFieldLink) + "\">" + sValue + "</a></td>";
                            }
                            
                            nField++;
                        }
                        sList += "</tr>\n";
                    }
                    sList += "</tbody>\n</table></div>\n";
                }
            }
            catch (Exception exception)
            {
                sList = "";
                throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorBuildingListView), exception);
            }

            return sList;
        }

        /// <summary>
        /// Builds one table row per MenuLinks/MenuLink with Command as the link target and Title as
        /// the text; a missing attribute throws and becomes a links error.
        /// </summary>
        private string BuildMenuLinks()
        {
            string sMenu = "";
            try
            {
                XmlNodeList linkList = _Panel.AdditionalConfiguration.SelectNodes("MenuLinks/MenuLink");
                if (linkList != null && linkList.Count > 0)
                {
                    sMenu += "<table style=\"border: 0px; width: 100%; \">";
                    foreach (XmlNode link in linkList)
                    {
                        sMenu += "<tr><td><a style=\"font-family: Arial; font-size: 11;\" href=\"sage:" + link.Attributes["Command"].Value + "\">" + link.Attributes["Title"].Value + "</a></td></tr>";
                    }
                    sMenu += "</table>";
                }
            }
            catch (Exception exception)
            {
                sMenu = "";
                throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorBuildingLinksView), exception);
            }
            return sMenu;
        }


        /// <summary>
        /// Appends one menu element per ContextMenu/Menu node to settings/context_menu of the
        /// current settings file, with function_name ExecuteContextMenu('id') and the title, then
        /// saves. A Menu without id or title still gets the attribute, left empty.
        /// </summary>
        private void BuildChartContextMenu()
        {
            string sFileSettings = Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml");
            XmlDocument docSettings = new XmlDocument();
            docSettings.Load(sFileSettings);

            // The settings file must already contain settings/context_menu, since new entries are
            // appended to that node.
            XmlNode Graph = docSettings.SelectSingleNode("settings/context_menu");
            XmlNodeList linkList = _Panel.AdditionalConfiguration.SelectNodes("ContextMenu/Menu");
            if (linkList != null && linkList.Count > 0)
            {
                foreach (XmlNode link in linkList)
                {
                    XmlNode node = docSettings.CreateNode(XmlNodeType.Element, "menu", "");
                    XmlAttribute funt = docSettings.CreateAttribute("function_name");
                    if(link.Attributes["id"] != null)
                        funt.Value = "ExecuteContextMenu('" + link.Attributes["id"].Value + "')";
                    node.Attributes.Append(funt);
                    XmlAttribute titl = docSettings.CreateAttribute("title");
                    if (link.Attributes["title"] != null)
                        titl.Value = link.Attributes["title"].Value;
                    node.Attributes.Append(titl);
                    Graph.AppendChild(node);
                }
                docSettings.Save(sFileSettings);
            }
        }

        /// <summary>
        /// Deletes every existing menu entry from the current settings file, and saves only when
        /// something was removed.
        /// </summary>
        private void RemoveChartContextMenu()
        {
            string sFileSettings = Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml");
            XmlDocument docSettings = new XmlDocument();
            docSettings.Load(sFileSettings);

            XmlNodeList linkList = docSettings.SelectNodes("settings/context_menu/menu");
            if (linkList != null && linkList.Count > 0)
            {
                foreach (XmlNode link in linkList)
                {
                    link.ParentNode.RemoveChild(link);
                }
                docSettings.Save(sFileSettings);
            }
        }

        /// <summary>
        /// Builds an HTML context menu for list and gauge pages: a div with one menuitems entry per
        /// ContextMenu/Menu, carrying the id in a url attribute, followed by a script that shows
        /// the menu on right click and hides it on click. It returns empty text when there are no
        /// menu items.
        /// </summary>
        private string BuildListContextMenu()
        {
            string sMenu = "";
            string sScript = "";
            string sContent = "";
            string sItem = "";
            string sItems = "";

            //Basic menu structure
            sMenu += "\r\n<div id=\"imenu\" onMouseover=\"ihighlight()\" onMouseout=\"";
            sMenu += "ilowlight()\" onClick=\"ijumpto()\">\r\n";
            sMenu += "@ItemsMenu</div>\r\n";

            //Display menu
            sScript = "<script type=\"text/javascript\">\r\n";
            sScript += "    document.oncontextmenu=ishowmenu;\r\n";
            sScript += "    if (document.all&&window.print)\r\n";
            sScript += "\t      document.body.onclick=ihidemenu;\r\n";
            sScript += "</script>\r\n";

            
            //Menu items
            sContent = "<div class=\"menuitems\" url=\"@IdItem\"> @TitleItem</div>\r\n";

            XmlNodeList linkList = _Panel.AdditionalConfiguration.SelectNodes("ContextMenu/Menu");
            if (linkList != null && linkList.Count > 0)
            {
                foreach (XmlNode link in linkList)
                {
                    sItem = sContent;

                    // A Menu without id or title keeps the @IdItem or @TitleItem marker text in
                    // its item.
                    if(link.Attributes["id"] != null)
                        sItem = sItem.Replace("@IdItem", link.Attributes["id"].Value);

                    if(link.Attributes["title"] != null)
                        sItem = sItem.Replace("@TitleItem", link.Attributes["title"].Value);

                    sItems += sItem;
                }

                if (sItems != "")
                {
                    // The items are placed inside the menu div and the script is appended after
                    // it, so the script follows the markup it refers to.
                    sItems = sMenu.Replace("@ItemsMenu", sItems);
                    sItems += sScript;
                }
            }


            return sItems;
        }

        /// <summary>
        /// Makes the XML data file for scatter charts: the template data file is copied over the
        /// reused _XmlFile, its existing graph or data_set nodes are removed, and the kind taken
        /// from the settings name, such as scattertime from scattertimesettings, chooses the
        /// builder. Because the emptied file is saved first, empty data still leaves a valid data
        /// file with no points.
        /// </summary>
        private void BuildXMLDataFile(string sFileXml, string sChart, string sData)
        {

            //Chart Data Chart
            string sType = sChart.Replace("settings", "").ToLower();

            //Filename for settings
            string sFilesSettings = Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml");
            string sQuery;

            //Temporary xml data file
            string sFileTemp = _XmlFile;
            // The temp file is created only once and then overwritten by every later build.
            if (_XmlFile == "")
            {
                _XmlFile = Path.GetTempFileName();
                sFileTemp = _XmlFile;
            }

            File.Copy(sFileXml, sFileTemp, true);

            //Remove current graphics to new query
            XmlDocument DocTemp = new XmlDocument();
            DocTemp.Load(sFileTemp);
            // The timeline format keeps its data in timeline/data_set; the other scatter kinds use
            // chart/graphs/graph.
            if (sType != "scattertimeline")
                sQuery = "chart/graphs/graph";
            else
                sQuery = "timeline/data_set";

            XmlNodeList nGraphics = DocTemp.SelectNodes(sQuery);
            if (nGraphics != null && nGraphics.Count > 0)
            {
                foreach (XmlNode link in nGraphics)
                {
                    link.ParentNode.RemoveChild(link);
                }
                DocTemp.Save(sFileTemp);
            }

            //Build points data

            if (sData != "")
            {
                // The document is saved again only when a builder found at least one row.
                switch (sType)
                {
                    case "scattertime":
                        if (BuildXMLDataScatterTime(sData, DocTemp, sFilesSettings))
                            DocTemp.Save(sFileTemp);
                        break;
                    case "scatterbullseye":
                        if (BuildXMLDataScatterBullsEye(sData, DocTemp))
                            DocTemp.Save(sFileTemp);
                        break;
                    case "scattertimeline":
                        if (BuildXMLDataScatterTimeLine(sData, DocTemp))
                            DocTemp.Save(sFileTemp);
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Makes one graph per description, with cell 5 naming the graph: a change of name from the
        /// previous row starts a new graph with the next gid, so the names A, A, B, A give three
        /// graphs. For each new graph the settings file gets its title updated or a new entry with
        /// round bullets, and the data document gets an empty graph node; points take x from cell 0
        /// and y from cell 1, and the result tells whether any row was seen.
        /// </summary>
        private bool BuildXMLDataScatterTime(string sData, XmlDocument DocTemp, string sFileSettings)
        {
            long gid = -1;
            string sNameGraph = "";
            bool bBuild = false;
            bool bNewSettings = true;

            //Parse rows data

            string[] rowData = sData.Split('\n');
            // Splitting on newline leaves an empty first entry, because every row starts with a
            // newline; the empty check below skips it.
            XmlNode Graphics = DocTemp.SelectSingleNode("chart/graphs");

            for (int i = rowData.GetLowerBound(0); i <= rowData.GetUpperBound(0); i++)
            {
               
                if(rowData[i] !="")
                {
                    bBuild = true;
                    string[] cellData = rowData[i].Split(';');

                    if (sNameGraph == "" || String.Compare(sNameGraph, cellData[5]) != 0)
                    {
                        //New Graphic different to current Graphic.
                        gid++;
                        sNameGraph = cellData[5];

                        //New or current XML setting file
                        XmlDocument DocSetting = new XmlDocument();
                        DocSetting.Load(sFileSettings);

                        // Legend and colors are written only for the first graph, since they apply
                        // to the whole chart.
                        if (bNewSettings)
                        {
                            //New Settings first time
                            bNewSettings = false;
                            XmlNode Legend = DocSetting.SelectSingleNode("settings/legend/enabled");
                            if (Legend != null)
                                Legend.InnerText = _Legend.ToString().ToLower();

                            if (_Legend)
                            {
                                XmlNode colors = DocSetting.SelectSingleNode("settings/colors");
                                if (colors != null)
                                    colors.InnerText = GetRandomColorList();
                            }
                        }

                        
                        // Existing settings entries are matched by gid, so a settings file that
                        // already defines graph 0 keeps its styling and only gets a new title.
                        XmlNode graph = DocSetting.SelectSingleNode("settings/graphs/graph[@gid='" + gid.ToString() + "']");
                        
                        if (graph != null)
                        { 
                            //Update Graphic Name title
                            XmlNode title = graph.SelectSingleNode("title");
                            if (title != null)
                                title.InnerText = sNameGraph;
                        }
                        else
                        {
                            //New Graphic setting
                            XmlNode graphics = DocSetting.SelectSingleNode("settings/graphs");
                            XmlNode graphNew = DocSetting.CreateNode(XmlNodeType.Element, "graph", "");
                            graphNew.Attributes.Append(AddAttribute("gid", gid.ToString(), DocSetting));
                            
                            //Title
                            graphNew.AppendChild(AddElement("title", sNameGraph, DocSetting));
                            //Balloon
                            graphNew.AppendChild(AddElement("balloon_text", "{y}", DocSetting));
                            //Bullet 
                            graphNew.AppendChild(AddElement("bullet", "round", DocSetting));
                            //Bullet Min Size
                            graphNew.AppendChild(AddElement("bullet_min_size", "8", DocSetting));
                            //Bullet Max Size
                            graphNew.AppendChild(AddElement("bullet_max_size", "8", DocSetting));
                            
                            //To grapichs node
                            graphics.AppendChild(graphNew);
                        }

                        //Save configuration settings
                        DocSetting.Save(sFileSettings);

                        //Chart DATA for Current XML document
                        XmlNode graph2 = DocTemp.CreateNode(XmlNodeType.Element, "graph", "");
                        graph2.Attributes.Append(AddAttribute("gid", gid.ToString(), DocTemp));
                        Graphics.AppendChild(graph2);

                    }

                    // Points go to the graph of the current gid, found again by its attribute in
                    // the data document.
                    XmlNode graph3 = DocTemp.SelectSingleNode("chart/graphs/graph[@gid='" + gid.ToString() + "']");
                    XmlNode Point = AddPoint(cellData[0], cellData[1], DocTemp);

                    // The empty bullet_size, value and url attributes are added to every point.
                    Point.Attributes.Append(AddAttribute("bullet_size", "", DocTemp));
                    Point.Attributes.Append(AddAttribute("value", "", DocTemp));
                    Point.Attributes.Append(AddAttribute("url", "", DocTemp));

                    graph3.AppendChild(Point);
       
                }
            }

            return bBuild;
        }

        /// <summary>
        /// Puts all points into graph 0 as bubbles, with x and y rounded to whole numbers, the
        /// description from cell 6 as text and cell 2 as the value. It then adds two filled
        /// squares, graph 1 from the origin to (max,max) and graph 2 to (-max,-max), where max is
        /// the largest rounded absolute x or y: points (3.6,-8.2) and (5,2) give a max of 8. The
        /// squares are added even when there are no rows, with a max of 0.
        /// </summary>
        private bool BuildXMLDataScatterBullsEye(string sData, XmlDocument DocTemp)
        {
            //Parse rows data
            string[] rowData = sData.Split('\n');
            string[] cellData;
            double MaxValue = 0;
            bool bFirstTime = true;
            bool bBuild = false;
            string sX = "";
            string sY = "";
            XmlNode Graphics = DocTemp.SelectSingleNode("chart/graphs");

            for (int i = rowData.GetLowerBound(0); i <= rowData.GetUpperBound(0); i++)
            {
                if (rowData[i] != "")
                {
                    bBuild = true;
                    cellData = rowData[i].Split(';');

                    // The bubble graph is created on the first non-empty row only, so without rows
                    // the file has only the two squares.
                    if(bFirstTime)
                    {
                        //First time for Graph with points
                        bFirstTime = false;
                        XmlNode graph = DocTemp.CreateNode(XmlNodeType.Element, "graph", "");
                        graph.Attributes.Append(AddAttribute("gid", "0", DocTemp));
                        graph.Attributes.Append(AddAttribute("alpha", "0", DocTemp));
                        graph.Attributes.Append(AddAttribute("bullet", "bubble", DocTemp));
                        graph.Attributes.Append(AddAttribute("color", "#CC0000", DocTemp));
                        graph.Attributes.Append(AddAttribute("balloon_text", "{description}</br>{value}", DocTemp));
                        Graphics.AppendChild(graph);
                    }
                    // The dotted values are read in the invariant culture, and Math.Round rounds
                    // halves to the nearest even number, so 2.5 becomes 2.
                    sX = Convert.ToString(Math.Round(Convert.ToSingle(cellData[0], System.Globalization.CultureInfo.InvariantCulture)));
                    sY = Convert.ToString(Math.Round(Convert.ToSingle(cellData[1], System.Globalization.CultureInfo.InvariantCulture)));
                    XmlNode Point = AddPoint(sX,sY,DocTemp);
                    Point.InnerText = cellData[6];
                    Point.Attributes.Append(AddAttribute("value", cellData[2], DocTemp));

                    //Max value
                    if (MaxValue < Math.Abs(Convert.ToSingle(cellData[0], System.Globalization.CultureInfo.InvariantCulture)))
                    {
                        MaxValue = (double)Math.Abs(Convert.ToDecimal(cellData[0], System.Globalization.CultureInfo.InvariantCulture));
                        MaxValue = Math.Round(MaxValue, 0);                        
                    }
                    if (MaxValue < Math.Abs(Convert.ToSingle(cellData[1], System.Globalization.CultureInfo.InvariantCulture)))
                    {
                        MaxValue = (double)Math.Abs(Convert.ToDecimal(cellData[1], System.Globalization.CultureInfo.InvariantCulture));
                        MaxValue = Math.Round(MaxValue, 0);                        
                    }                    

                    //To grapics node
                    XmlNode graph2 = DocTemp.SelectSingleNode("chart/graphs/graph[@gid='0']");
                    if (graph2 != null)
                        graph2.AppendChild(Point);
                }
            }

            //Important data to cross and fill color
            XmlNode graph3 = DocTemp.CreateNode(XmlNodeType.Element, "graph", "");
            // Each square starts and ends at the origin, so the outline closes.
            graph3.Attributes.Append(AddAttribute("gid", "1", DocTemp));
            graph3.Attributes.Append(AddAttribute("min_max", "false", DocTemp));
            graph3.Attributes.Append(AddAttribute("color", "#000000", DocTemp));
            graph3.Attributes.Append(AddAttribute("fill_color", "#00CC00", DocTemp));
            graph3.Attributes.Append(AddAttribute("fill_alpha", "20", DocTemp));
            graph3.AppendChild(AddPoint("0", "0", DocTemp));
            graph3.AppendChild(AddPoint("0", MaxValue.ToString(), DocTemp));
            graph3.AppendChild(AddPoint(MaxValue.ToString(), MaxValue.ToString(), DocTemp));
            graph3.AppendChild(AddPoint(MaxValue.ToString(), "0", DocTemp));
            graph3.AppendChild(AddPoint("0", "0", DocTemp));
            Graphics.AppendChild(graph3);


            //Decline data to cross and fill color
            XmlNode graph4 = DocTemp.CreateNode(XmlNodeType.Element, "graph", "");
            graph4.Attributes.Append(AddAttribute("gid", "2", DocTemp));
            graph4.Attributes.Append(AddAttribute("min_max", "false", DocTemp));
            graph4.Attributes.Append(AddAttribute("color", "#000000", DocTemp));
            graph4.Attributes.Append(AddAttribute("fill_color", "#CC0000", DocTemp));
            graph4.Attributes.Append(AddAttribute("fill_alpha", "20", DocTemp));
            graph4.AppendChild(AddPoint("0", "0", DocTemp));
            graph4.AppendChild(AddPoint("0", (MaxValue*-1).ToString(), DocTemp));
            graph4.AppendChild(AddPoint((MaxValue * -1).ToString(), (MaxValue * -1).ToString(), DocTemp));
            graph4.AppendChild(AddPoint((MaxValue * -1).ToString(), "0", DocTemp));
            graph4.AppendChild(AddPoint("0", "0", DocTemp));
            Graphics.AppendChild(graph4);

            return bBuild;
        }

        /// <summary>
        /// Makes one data_set per date. The timeline root gets the swf and settings file paths and
        /// a slider 150 pixels narrower than the browser, then a change of date in cell 3 starts a
        /// new data_set, whose graph has gid 0 and an id taken from a running counter. Points take
        /// rounded x and y from cells 0 and 1, the value from cell 2, the bullet color from cell 4
        /// and the description from cell 7.
        /// </summary>
        private bool BuildXMLDataScatterTimeLine(string sData, XmlDocument DocTemp)
        {
            long gid = -1;
            string sDate = "";
            string[] rowData = sData.Split('\n');
            string[] cellData;
            string sX = "";
            string sY = "";
            bool bBuild = false;
           

            XmlNode DocXml = DocTemp.SelectSingleNode("timeline");
            DocXml.Attributes["swf_file"].Value = Path.Combine(_Shell.Context.PathInfo.CommonWorkingAreaFilesPath, _Name, "amxy.swf");
            DocXml.Attributes["settings_file"].Value = Path.Combine(_Shell.Context.PathInfo.CommonWorkingAreaFilesPath, _Name, "scattertimelinesettings.xml");
            // For a browser 800 pixels wide the slider width is 650.
            DocXml.Attributes["slider_width"].Value = (_Panel.BrowserWidth() - 150).ToString();

            for (int i = rowData.GetLowerBound(0); i <= rowData.GetUpperBound(0); i++)
            {
                if (rowData[i] != "")
                {
                    bBuild = true;
                    cellData = rowData[i].Split(';');
                    // As with graph names, dates must arrive grouped; a date that comes back after
                    // another one starts a new data_set.
                    if (sDate == "" || String.Compare(sDate, cellData[3]) != 0)
                    {
                        //New Graphic for new date
                       gid++;
                       sDate = cellData[3];

                       XmlNode data_set = DocTemp.CreateNode(XmlNodeType.Element, "data_set", "");
                       data_set.Attributes.Append(AddAttribute("date", sDate , DocTemp));

                       XmlNode chart = DocTemp.CreateNode(XmlNodeType.Element, "chart", "");
                       data_set.AppendChild(chart);

                       XmlNode graphics = DocTemp.CreateNode(XmlNodeType.Element, "graphs", "");
                       chart.AppendChild(graphics);

                       XmlNode graph = DocTemp.CreateNode(XmlNodeType.Element, "graph", "");
                       graph.Attributes.Append(AddAttribute("gid", "0", DocTemp));
                       graph.Attributes.Append(AddAttribute("id", gid.ToString(), DocTemp));
                       graphics.AppendChild(graph);
                       DocXml.AppendChild(data_set);
                    }

                    //Graph current with current identifier (gid)
                    XmlNode graph_current = DocTemp.SelectSingleNode("timeline/data_set/chart/graphs/graph[@id='" + gid.ToString() + "']");
                    sX = Convert.ToString(Math.Round(Convert.ToSingle(cellData[0], System.Globalization.CultureInfo.InvariantCulture)));
                    sY = Convert.ToString(Math.Round(Convert.ToSingle(cellData[1], System.Globalization.CultureInfo.InvariantCulture)));
                    XmlNode Point = AddPoint(sX,sY,DocTemp);
                    Point.Attributes.Append(AddAttribute("value", cellData[2], DocTemp));
                    Point.Attributes.Append(AddAttribute("bullet_color", cellData[4], DocTemp));
                    Point.InnerText = cellData[7];
                    graph_current.AppendChild(Point);
                }
            }
            return bBuild;
        }


        /// <summary>
        /// Creates an element with text content without attaching it; the caller appends it where
        /// it belongs.
        /// </summary>
        private XmlNode AddElement(string sNameElement, string sValue, XmlDocument DocXml)
        {
            XmlNode elemento = DocXml.CreateNode(XmlNodeType.Element, sNameElement, "");
            elemento.InnerText = sValue;

            return elemento;
        }

        /// <summary>
        /// Creates an attribute with the given value without attaching it; the caller appends it.
        /// </summary>
        private XmlAttribute AddAttribute(string sNameAttribute, string sValue, XmlDocument DocXml)
        {
            XmlAttribute attribute = DocXml.CreateAttribute(sNameAttribute);
            attribute.Value = sValue;
            return attribute;
        }

        /// <summary>
        /// Creates an unattached point element whose x and y attributes hold the given text as is.
        /// </summary>
        private XmlNode AddPoint(string x, string y, XmlDocument DocTemp)
        {
            XmlNode Point = DocTemp.CreateNode(XmlNodeType.Element, "point", "");
            
            //x
            XmlAttribute attx = DocTemp.CreateAttribute("x");
            attx.Value = x;            
            Point.Attributes.Append(attx);

            //y
            XmlAttribute atty = DocTemp.CreateAttribute("y");
            atty.Value = y;
            Point.Attributes.Append(atty);

            return Point;
        }

        /// <summary>
        /// Writes legend settings into the temporary settings copy: the enabled flag, a fresh
        /// random color list, and one graph entry per series from the last multi-series build, or
        /// per value field. An existing gid only gets a new title; a new graph gets a line width of
        /// 3 for line and column, or 2 with 50 fill alpha for area. The file is saved after each
        /// graph, and the result tells whether any graph was written.
        /// </summary>
        private bool ConfigAreaLineColumnGraphSettings(string sChart, string sData)
        {
            long gid = -1;
            string sNameGraph = "";
            string[] fieldNames;
            bool bBuild = false;
            int nPos = 0;
            string sFile = Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml");

            //Current XML settings data file
            XmlDocument DocSetting = new XmlDocument();
            DocSetting.Load(sFile);

            XmlNode Legend = DocSetting.SelectSingleNode("settings/legend/enabled");
            if (Legend != null)
                Legend.InnerText = _Legend.ToString().ToLower();

            if (_Legend)
            {
                XmlNode colors = DocSetting.SelectSingleNode("settings/colors");
                if (colors != null)
                    colors.InnerText = GetRandomColorList();
            }

            XmlNode viewDefinition = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView");
            if (viewDefinition != null)
            {
                XmlNode valuesDefinition = viewDefinition.SelectSingleNode("Values");
                XmlNode seriesDefinition = viewDefinition.SelectSingleNode("Series");

                // With a Series node the titles come from _SeriesNames, so the multi-series build
                // must have run earlier in the same load.
                if (seriesDefinition != null)
                {
                    //One graphic for each serie
                    for (nPos = 0; nPos < _SeriesNames.Count; nPos++)
                    {
                        sNameGraph = _SeriesNames[nPos];
                        // Empty names are skipped without using a gid, so the gids stay
                        // consecutive.
                        if (!string.IsNullOrEmpty(sNameGraph))
                        {
                            bBuild = true;
                            gid++;

                            XmlNode graph = DocSetting.SelectSingleNode("settings/graphs/graph[@gid='" + gid.ToString() + "']");
                            if (graph != null)
                            {
                                //Update Graphic Name title
                                XmlNode title = graph.SelectSingleNode("title");
                                if (title != null)
                                    title.InnerText = sNameGraph;
                            }
                            else
                            {
                                XmlNode graphics = DocSetting.SelectSingleNode("settings/graphs");
                                XmlNode graphNew = DocSetting.CreateNode(XmlNodeType.Element, "graph", "");
                                graphNew.Attributes.Append(AddAttribute("gid", gid.ToString(), DocSetting));

                                //Title graphic
                                graphNew.AppendChild(AddElement("title", sNameGraph, DocSetting));

                                //Special graphic
                                if (sChart == "line" || sChart == "column")
                                    graphNew.AppendChild(AddElement("line_width", "3", DocSetting));
                                else if (sChart == "area")
                                {
                                    graphNew.AppendChild(AddElement("line_width", "2", DocSetting));
                                    graphNew.AppendChild(AddElement("fill_alpha", "50", DocSetting));
                                }

                                graphics.AppendChild(graphNew);
                            }

                            DocSetting.Save(sFile);
                        }
                    }
                }
                else if (valuesDefinition != null)
                {
                    //One graphic for each value field
                    sNameGraph = valuesDefinition.Attributes["Field"].Value;
                    // Value field names are used as written here, with no trimming, so a space
                    // after a comma stays in the title.
                    fieldNames = sNameGraph.Split(',');

                    for (nPos = fieldNames.GetLowerBound(0); nPos <= fieldNames.GetUpperBound(0); nPos++)
                    {
                        if (!string.IsNullOrEmpty(fieldNames[nPos]))
                        {
                            gid++;
                            bBuild = true;

                            XmlNode graph = DocSetting.SelectSingleNode("settings/graphs/graph[@gid='" + gid.ToString() + "']");
                            if (graph != null)
                            {
                                //Update Graphic Name title
                                XmlNode title = graph.SelectSingleNode("title");
                                if (title != null)
                                    title.InnerText = fieldNames[nPos];
                            }
                            else
                            {
                                XmlNode graphics = DocSetting.SelectSingleNode("settings/graphs");
                                XmlNode graphNew = DocSetting.CreateNode(XmlNodeType.Element, "graph", "");
                                graphNew.Attributes.Append(AddAttribute("gid", gid.ToString(), DocSetting));

                                //Title graphic
                                graphNew.AppendChild(AddElement("title", fieldNames[nPos], DocSetting));

                                //Special graphic
                                if (sChart == "line" || sChart == "column")
                                    graphNew.AppendChild(AddElement("line_width", "3", DocSetting));
                                else if (sChart == "area")
                                {
                                    graphNew.AppendChild(AddElement("line_width", "2", DocSetting));
                                    graphNew.AppendChild(AddElement("fill_alpha", "50", DocSetting));
                                }

                                graphics.AppendChild(graphNew);
                            }

                            DocSetting.Save(sFile);
                        }
                    }
                }
            }

            return bBuild;
        }

        /// <summary>
        /// Writes one graph per value field into the temporary settings copy, setting the legend
        /// and colors first. Existing gid entries get a new title; new ones get round bullets, and
        /// polar charts also get line width 2 and fill alpha 70. For radar charts the two fills
        /// come from _RadarMin and _RadarMax, with a band width of the range divided by 7 and
        /// rounded, so min 0 and max 70 give fill 0 from 0 to 10 and fill 1 from 60 to 80.
        /// </summary>
        private bool ConfigRadarGraphSettings(string sChart, string sData)
        {            
            int gid = -1;
            string[] rowData;
            bool bBuild = false;
            double dStart1 = 0;
            double dEnd1 = 0;
            double dStart2 = 0;
            double dEnd2 = 0;
            string sFile = Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml");
            bool bNewSettings = true;

            //Current XML settings data file
            XmlDocument DocSetting = new XmlDocument();
            DocSetting.Load(sFile);


            //Parse field to show graphic values                       
            rowData = _RadarPolarFields.Split(',');


            for (int i = rowData.GetLowerBound(0); i <= rowData.GetUpperBound(0); i++)
            {
                if (rowData[i] != "")
                {
                    bBuild = true;
                    gid++;

                    // Legend and colors are written once per call, before the first graph.
                    if (bNewSettings)
                    {
                        //New Settings first time
                        bNewSettings = false;
                        XmlNode Legend = DocSetting.SelectSingleNode("settings/legend/enabled");
                        if (Legend != null)
                            Legend.InnerText = _Legend.ToString().ToLower();

                        if (_Legend)
                        {
                            XmlNode colors = DocSetting.SelectSingleNode("settings/colors");
                            if (colors != null)
                                colors.InnerText = GetRandomColorList();
                        }
                    }

                    XmlNode graph = DocSetting.SelectSingleNode("settings/graphs/graph[@gid='" + gid.ToString() + "']");


                    if (graph != null)
                    {
                        //Update Graphic Name title
                        XmlNode title = graph.SelectSingleNode("title");
                        if (title != null)
                            title.InnerText = rowData[gid];
                    }
                    else
                    {
                        XmlNode graphics = DocSetting.SelectSingleNode("settings/graphs");
                        XmlNode graphNew = DocSetting.CreateNode(XmlNodeType.Element, "graph", "");
                        graphNew.Attributes.Append(AddAttribute("gid", gid.ToString(), DocSetting));
                        
                        //Title graphic
                        graphNew.AppendChild(AddElement("title", rowData[gid], DocSetting));
                        
                        //Special graphic
                        if (sChart == "polarsettings")
                        {
                            graphNew.AppendChild(AddElement("line_width", "2", DocSetting));
                            graphNew.AppendChild(AddElement("fill_alpha", "70", DocSetting));
                        }

                        //Bullet type
                        graphNew.AppendChild(AddElement("bullet", "round", DocSetting));

                        //Add graph to grapichs node
                        graphics.AppendChild(graphNew);

                    }

                    //Save current settings to me new graphic
                    DocSetting.Save(sFile);
                }

            }


            //Completion important values for RadarChart
            if(sChart == "radarsettings")
            { 
                dStart1 = _RadarMin;
                dEnd1 = dStart1;
                dStart2 = _RadarMax;
                dEnd2 = dStart2;

                // Equal extremes skip the band calculation, leaving both fills with zero width at
                // their own value.
                if (_RadarMax > _RadarMin)
                {
                    double Difference = Math.Abs(Math.Round((_RadarMax - _RadarMin) / 7));
                    dEnd1 = dStart1 + Difference;
                    dStart2 = dStart2 - Difference;
                    dEnd2 = dEnd2 + Difference;
                }
                // Fills are located by fid 0 and 1 and updated only when the settings file already
                // defines them.
                XmlNode fill1 = DocSetting.SelectSingleNode("settings/fills/fill[@fid='0']");

                if (fill1 != null)
                {
                    XmlNode fill1Start = fill1.SelectSingleNode("start_value");
                    if (fill1Start != null)
                        fill1Start.InnerText = dStart1.ToString();

                    XmlNode fill1End = fill1.SelectSingleNode("end_value");
                    if (fill1End != null)
                        fill1End.InnerText = dEnd1.ToString();

                    DocSetting.Save(sFile);
                }

                XmlNode fill2 = DocSetting.SelectSingleNode("settings/fills/fill[@fid='1']");
                if (fill2 != null)
                {
                    XmlNode fill2Start = fill2.SelectSingleNode("start_value");
                    if (fill2Start != null)
                        fill2Start.InnerText = dStart2.ToString();

                    XmlNode fill2End = fill2.SelectSingleNode("end_value");
                    if (fill2End != null)
                        fill2End.InnerText = dEnd2.ToString();

                    DocSetting.Save(sFile);
                }
            }

            return bBuild;
        }

        /// <summary>
        /// Returns one color without the # sign, drawn uniformly from the built-in 22-entry list
        /// or, once Colors was configured, from that list.
        /// </summary>
        private string GetRandomColor()
        {            

            int nColor = 0;
            int nMax = 0;
            string[] colorList;

            string[] oColors = new string[22];
            oColors[0] = "A9E0F4";
            oColors[1] = "00B0E4";
            oColors[2] = "00506E";
            oColors[3] = "CCCCCC";
            oColors[4] = "808080";
            oColors[5] = "515151";
            oColors[6] = "F7DE7D";
            oColors[7] = "00AFF2";
            oColors[8] = "007441";
            oColors[9] = "C1AFE5";
            oColors[10] = "0061AC";
            oColors[11] = "431E59";
            oColors[12] = "DFB9BC";
            oColors[13] = "AD5259";
            oColors[14] = "AB5257";
            oColors[15] = "4E171C";
            oColors[16] = "E2AECD";
            oColors[17] = "A34D80";
            oColors[18] = "411E33";
            oColors[19] = "D3E2BC";
            oColors[20] = "85A75B";
            oColors[21] = "34481C";

            colorList = oColors;
            if (_Colors)
                colorList = _ColorsLegend;

            nMax = colorList.GetUpperBound(0) + 1;

            // The upper bound of Next is exclusive, so every index from 0 to the last entry can be
            // drawn.
            // Panels build their charts on their own threads and share the generator.
            lock (randomSeed)
                nColor = randomSeed.Next(0, nMax);

            return colorList[nColor];
        }

        /// <summary>
        /// Builds a comma-separated list of # colors with one entry per slot: 22 slots by default,
        /// or as many as there are distinct configured colors, so three configured colors give those
        /// three in random order. Each slot redraws until its color is not yet in the list.
        /// </summary>
        private string GetRandomColorList()
        {
            string sList = "";
            int nLast = 21;
            string sColor = "";

            if (_ColorsLegend != null)
                nLast = _ColorsLegend.Where(color => color != "").Distinct().Count() - 1;

            for (int nPos = 0; nPos <= nLast; nPos++)
            {
                if (!string.IsNullOrEmpty(sList))
                    sList += ",";

                //Each color only once
                while (true)
                {
                    sColor = GetRandomColor();
                    if (sList.IndexOf("#" + sColor) == -1)
                    {
                        sList += "#" + sColor;
                        break;
                    }
                }
            }

            return sList;
        }

        /// <summary>
        /// Ampersands become spaces because the inline data is placed after &amp;chart_data= in the
        /// template, where an ampersand would end the value.
        /// </summary>
        private string ReplaceCriticChars(string sData)
        {
            string sValue = sData;

            //Remove ampersand character      
            sValue = sValue.Replace('&', ' ');

            return sValue;
        }


        /// <summary>
        /// Text for the frame: the localized last-updated label, the time as day-month-year with a
        /// 24-hour clock, a period and a newline, then the cache's next-update text. It stays null
        /// when there is no cache or the cache has never updated, which is when LastUpdate is still
        /// DateTime.MinValue.
        /// </summary>
        private void PanelFrame_RequestCacheInformation(out string cacheInformation)
        {
            cacheInformation = null;
            if (_Cache != null)
            {
                DateTime lastUpdate = _Cache.LastUpdate;
                if (lastUpdate > DateTime.MinValue)
                {
                    cacheInformation = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.LastUpdated) + " " + lastUpdate.ToString("dd-MM-yyyy HH:mm") + ".\n";
                    cacheInformation += _Cache.NextUpdateIn;
                }
            }
        }

        /// <summary>
        /// Always null, so the frame shows no extra panel information.
        /// </summary>
        private void PanelFrame_RequestPanelInformation(out string panelInformation)
        {
            panelInformation = null;
        }

        
        /// <summary>
        /// Starts a load by raising StartBackgroundLoad and firing RequestDataSetData with the
        /// refresh flag; the answer comes back asynchronously through SendDataSetData to
        /// OnSendDataSetData.
        /// </summary>
        private void RefreshContent()
        {
            if (StartBackgroundLoad != null)
                StartBackgroundLoad(_Panel);

            DataSetDataArgs dataDefinition = new DataSetDataArgs();
            dataDefinition.RefreshingContent = _RefreshingContents;
            _Events.FireEvent("RequestDataSetData", _Panel, dataDefinition);
        }

        /// <summary>
        /// The refresh flag is set before the request, so the request carries it; LoadingCompleted
        /// clears it again.
        /// </summary>
        private void Cache_Refresh(Cache sender)
        {
            _RefreshingContents = true;
            RefreshContent();
        }

        /// <summary>
        /// A manual refresh from the frame goes through the cache, which then calls Cache_Refresh
        /// through its Refresh event.
        /// </summary>
        private void PanelFrame_RefreshCachedData()
        {
            _Cache.DoRefresh();
        }

        public override void Load(IWorkingAreaPanel panel)
        {
            _Panel = (DataSetPanel)panel;


            string sCacheFrequency = null;

            _DataSetCommand = "";
            try
            {
                XmlNode queryDefinition = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='" + _Shell.Context.CompanyInfo.ClientDataProvider.ToString() + "']/Command");
                if (queryDefinition == null)
                    queryDefinition = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet/Command");

                _DataSetCommand = queryDefinition.Attributes["Expression"].Value;
                // Any failure while reading the command, such as a missing node or Expression
                // attribute, leaves the command empty instead of stopping Load.
                _DataSetCommand = _DataSetCommand.Replace("@Year", _Shell.Context.CompanyInfo.CurrentYear.ToString());
            }
            catch (Exception)
            {
                _DataSetCommand = "";
            }


            // Without a Cache node the frequency stays null when it is handed to the cache.
            if (_Panel.AdditionalConfiguration.SelectSingleNode("//Cache") != null)
                sCacheFrequency = _Panel.AdditionalConfiguration.SelectSingleNode("//Cache").Attributes["UpdateFrequency"].Value;

            _Cache = new Cache(_Panel, sCacheFrequency, true);

            _DataAdapter = new DataSetGadgetDataAdapter(_Shell, _Panel);

            // These flags decide which views and menus BuildDataSetData builds on every load.
            _HasChartView = (_Panel.AdditionalConfiguration.SelectSingleNode("ChartView") != null);
            _HasListView = (_Panel.AdditionalConfiguration.SelectSingleNode("ListView") != null);
            _HasMenuLinks = (_Panel.AdditionalConfiguration.SelectSingleNode("MenuLinks") != null);
            _HasContextMenu = (_Panel.AdditionalConfiguration.SelectSingleNode("ContextMenu") != null);

            _Events = (EventBroker)_Shell.Services["Events"];
            _Events.SubscribeEvent("SendDataSetData", new EventHandler(this.OnSendDataSetData));
            _Events.PublishEvent("RequestDataSetData");
            
        }

        /// <summary>
        /// Clears any earlier error, hooks the cache refresh and the frame's menu, information and
        /// refresh requests, registers the cache with the shell's cache manager and requests the
        /// first data.
        /// </summary>
        public override void Run(IWorkingAreaPanel panel)
        {
            _DataException = null;
            _Cache.Refresh += new Cache.OnRefresh(this.Cache_Refresh);
            ((PanelFrame)_Panel.Frame).ExecuteOptionMenu += new PanelFrame.OnExecutionOptionMenu(this.PanelFrame_ExecuteOptionMenu);
            ((PanelFrame)_Panel.Frame).RequestCacheInformation += new PanelFrame.OnRequestCacheInformation(this.PanelFrame_RequestCacheInformation);
            ((PanelFrame)_Panel.Frame).RequestPanelInformation += new PanelFrame.OnRequestPanelInformation(this.PanelFrame_RequestPanelInformation);
            ((PanelFrame)_Panel.Frame).RefreshCachedData += new PanelFrame.OnRefreshCachedData(this.PanelFrame_RefreshCachedData);
            
            ((CacheManager)_Shell.Services["Cache"]).RegisterCache(_Cache);
            RefreshContent();
            
        }
       
        /// <summary>
        /// Deletes the XML data file and any legend settings copy, disposes the adapter, aborts an
        /// unfinished load, and unregisters the cache before disposing it, so the cache manager
        /// never keeps a disposed cache.
        /// </summary>
        public override void Dispose()
        {
           _Disposing = true;

           //Delete cache XML temporal file
           if (_XmlData && _XmlFile != "")
               File.Delete(_XmlFile);

           //Delete temporal settings file
           if (!string.IsNullOrEmpty(_TemporaryPathSettings) && _Legend)
               File.Delete(Path.Combine(_TemporaryPathSettings, _TemporaryNameSettings + ".xml"));

           if (_DataAdapter != null)
               _DataAdapter.Dispose();

          
           if (_LoadDataSetThread != null)
               _LoadDataSetThread.Abort();

           if (_Cache != null)
           {
               ((CacheManager)_Shell.Services["Cache"]).UnregisterCache(_Cache);
               _Cache.Dispose();
           }
           base.Dispose();
           
        }


        /// <summary>
        /// Forwards a frame menu choice as an Execute event with CommandId OptionMenu, the menu
        /// title as the caption and the action as the command data.
        /// </summary>
        void PanelFrame_ExecuteOptionMenu(string title, string action)
        {
            ExecuteEventArgs executeEventArguments = new ExecuteEventArgs();
            executeEventArguments.LinkCaption = title;
            executeEventArguments.CommandId = "OptionMenu";
            executeEventArguments.CommandData = action;

            _Events.FireEvent("Execute", _Panel, executeEventArguments);
        }

        override public void ReLoadPanelTemplateConfiguration(string panelName)
        {}

        /// <summary>
        /// Looks for the templates file in the gadget's folder under BaseWorkingAreaFilesPath,
        /// trying the application prefix first, then the prefix ApplicationPrefix returns for an
        /// empty argument, then that prefix with the company code added before .xml. The signature
        /// is validated before loading, and each PanelTemplate becomes a DataSetPanelTemplate whose
        /// AdditionalConfiguration is the whole template node, the node that every view builder in
        /// this class queries.
        /// </summary>
        override public void LoadPanelTemplatesConfiguration()
        {
            string applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string panelTemplatesFile = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, applicationPrefix + "." + _Name + ".xml");
            if (!File.Exists(panelTemplatesFile))
            {
                applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                panelTemplatesFile = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, applicationPrefix + "." + _Name + ".xml");
            }
            if (!File.Exists(panelTemplatesFile))
            {
                applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                panelTemplatesFile = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, applicationPrefix + "." + _Name + "." + _Shell.Context.CompanyInfo.Code + ".xml");
            }
           

            if (File.Exists(panelTemplatesFile))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(panelTemplatesFile, applicationPrefix);

                XmlDocument config = new XmlDocument();
                config.Load(panelTemplatesFile);

                foreach (XmlNode panelTemplate in config.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate"))
                {
                    string templateName = panelTemplate.Attributes["Id"].Value;
                    XmlNode general = panelTemplate.SelectSingleNode("General");
                    // Id, Height, Width, HeightCanGrow and WidthCanGrow are required; a missing or
                    // unparsable value throws to the caller.
                    int panelHeight = int.Parse(general.Attributes["Height"].Value);
                    int panelWidth = int.Parse(general.Attributes["Width"].Value);
                    bool heightCanGrow = Boolean.Parse(general.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = Boolean.Parse(general.Attributes["WidthCanGrow"].Value);

                    DataSetPanelTemplate newPanelTemplate = new DataSetPanelTemplate();
                    newPanelTemplate.PreferredHeight = panelHeight;
                    newPanelTemplate.PreferredWidth = panelWidth;
                    newPanelTemplate.HeightCanGrow = heightCanGrow;
                    newPanelTemplate.WidthCanGrow = widthCanGrow;
                    newPanelTemplate.Name = templateName;
                    newPanelTemplate.AdditionalConfiguration = panelTemplate;

                    _Templates.Add(newPanelTemplate);
                }
            }

            // A Semaphor service is created when the shell lacks one, and all its signals are
            // cleared after the templates load.
            if (!_Shell.Services.Exists("Semaphor"))
                _Shell.Services.AddNew<Semaphor>("Semaphor");
            ((Semaphor)_Shell.Services["Semaphor"]).ClearAllSignals();
        }
    }

}
