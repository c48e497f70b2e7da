/*
 * Builds and runs a working-area screen inside a host container. Public Run normalises the
 * context, loads the gadget catalogue, picks the page for the requested theme from a custom or
 * standard XML configuration, and renders the page in the container's client area and an HTML
 * header built from a template. Commands from panels go through an event broker into OnExecute,
 * which handles the built-in ones and then passes every enabled command to the container and to
 * the Execute event. The set of disabled commands is shared by command dispatch, the header
 * template and the page links. A panel can also be captured as a bitmap and printed, scaled to the
 * page margins.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;
using System.Web;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;


namespace Sage.UI.WorkingArea
{
    /// <summary>
    /// Shell for a UI which is built according to the Working Area architecture
    /// 
    /// It is used for image drawing of a monitor/panel and self config the monitor with calling a context builder
    /// 
    /// </summary>
    [GuidAttribute("B49D7269-A2EE-3DEF-A481-806DCE8708BB")]
    public class WorkingAreaShell : IShell
    {
        // Implementation of the delegate for the execute event
        internal delegate void DoExecute(string linkCaption, string commandId, string commandData);

        #region Constants

        internal const string WorkingAreaVersion = "1.0";
        /// <summary>
        /// Relative folder built with Path.Combine so the separator matches the platform; it is
        /// exposed only through the read-only property below.
        /// </summary>
        private static string _CommonWorkingAreaFilesPath = Path.Combine("UI", "WorkingArea 1.0");

        internal static string CommonWorkingAreaFilesPath
        {
            get { return _CommonWorkingAreaFilesPath; }
        }

        public const string RecoverableExceptionId = "TemporaryException";
        private const string EveryoneGroupName = "Everyone";
        /// <summary>
        /// Matched as a substring of the comma-separated UserGroup string in
        /// TryLoadConfigurationFromXml, so any group list containing this text counts as
        /// administrator.
        /// </summary>
        private const string AdministratorsGroupName = "Administrators";
        /// <summary>
        /// Base of the link in the header's contract text; LoadNonClientContent appends an ID
        /// value, an encoded serial number and the contract type as query parameters.
        /// </summary>
        private const string ContractBaseUrl = "http://www.vendor.example/default.aspx?action=Dispatcher";

        // 10001-19999 - Mensagens do Module
        public enum LocalizationResourceIds : int
        {
            LoadingLabel = 10001,
            NoCacheInformation,
            CacheNotUpdated,
            CacheWillBeUpdated,
            CacheShouldHaveBeenUpdated,
            Day,
            Hour,
            Minute,
            LessThan1Minute,
            And,
            LastUpdated,
            RefreshCommand,
            CustomizeCommand,
            NoDataTemplateText,
            Warning,
            NumericValueRequired,
            DateValueRequired,
            DeletePanelQuestion,
            DeletePanel,
            AddPanelAdvice,
            DeleteFavoriteAdvice,
            DeleteFavorite,

            // 20001-29999 - Mensagens de erro do Module
            ErrorInvalidChecksum = 20001,
            /// <summary>
            /// Error ids restart at 20001, so this is 20002 and ErrorTooManyPanels is 20003;
            /// inserting a member shifts the value of every member after it.
            /// </summary>
            ErrorInvalidCustomizationChecksum,
            ErrorTooManyPanels,
            ErrorRefreshingNews,
            ErrorLoadingCachedNews,
            ErrorLoadingNews,
            ErrorRefreshingDataSet,
            ErrorLoadingCachedDataSet,
            ErrorLoadingDataSet,
            ErrorLoadingProxyDataSet,
            ErrorDataSetTemplateSyntax,
            ErrorBuildingDataSetPanel,
            ErrorPreparingDataSetPanelView,
            ErrorViewingDataSetPanel,
            ErrorBuildingChartView,
            ErrorBuildingListView,
            ErrorBuildingLinksView,
            ErrorNoExistTemplatePanel,
            ErrorNoExistURL,
        }
        #endregion
        #region Event
        /// <summary>
        /// Raised by OnExecute after the container has been told, with the same caption, id and
        /// data values.
        /// </summary>
        internal event DoExecute Execute;
        #endregion
        #region Members

        // Printer services

        private Stream streamToPrint;
        /// <summary>
        /// StartPrint stores the stream and its type here because the PrintPage handler gets only
        /// the print event arguments; each new print overwrites them.
        /// </summary>
        private string streamType;
        private PrintDocument printDoc;

        // Providers
        public static Localizer Localization = null;
        private ShellContext _Context;
        private Services _Services;
        private ShellContainer _Container;
        /// <summary>
        /// True only when the parameterless constructor made the container, and Dispose disposes
        /// the container only in that case.
        /// </summary>
        private bool _CreatedContainer;

        private DefaultDataAdapter _DataAdapter = null;

        /// <summary>
        /// Set by Initialize and SetFirstRun and cleared by the private Run; while true, Run loads
        /// gadgets, subscribes to resize, creates services and builds the header.
        /// </summary>
        private bool _FirstTimeRun;
        private Gadgets _AvailableGadgets;
        /// <summary>
        /// Page on screen; it is null before the first configuration load, after a forced reload
        /// and after Run has failed.
        /// </summary>
        internal Page _Page;
        /// <summary>
        /// Pages are cached by name, so switching back to an earlier theme shows the already loaded
        /// page instead of building it again.
        /// </summary>
        private Pages _LoadedPages;
        private string _Theme;
        /// <summary>
        /// Command ids that OnExecute ignores, that LoadNonClientContent renders as disabled and
        /// that LoadClientContent disables again on every page shown.
        /// </summary>
        private List<string> _DisabledCommands;

        private ContextBuilder _ContextBuilder;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates and owns its own container, passing this shell to it.
        /// </summary>
        internal WorkingAreaShell()
        {
            _Container = new ShellContainer(this);
            _CreatedContainer = true;
            Initialize();
        }

        /// <summary>
        /// Uses a container from the caller, which stays the caller's to dispose.
        /// </summary>
        internal WorkingAreaShell(ShellContainer container)
        {
            _Container = container;
            _CreatedContainer = false;
            Initialize();
        }

        /// <summary>
        /// The data adapter is built after the context because it takes it; the page stays null
        /// until LoadConfiguration selects one.
        /// </summary>
        private void Initialize()
        {
            _Context = new ShellContext();
            _DataAdapter = new DefaultDataAdapter(_Context);

            _Services = new Services();
            _AvailableGadgets = new Gadgets(this);

            _Page = null;
            _LoadedPages = new Pages();

            _FirstTimeRun = true;

            _DisabledCommands = new List<string>();

            _ContextBuilder = new ContextBuilder(this);
        }

        #endregion

        #region Private Utils

        /// <summary>
        /// Builds the header HTML: first the licensee and contract link, then a template whose
        /// placeholders are replaced line by line, and hands the result to the container. Failures
        /// in either step are caught, so the header degrades to blank values or empty content.
        /// </summary>
        private void LoadNonClientContent()
        {
            // Preparar resultados
            string sLicensee = "&nbsp;";
            string sContractInfo = "&nbsp;";
            string sStandardArea = "";

            // Criar informação de contrato
            try
            {
                // The check ignores case through ToLower; for "unavailable" both values stay
                // "&nbsp;" and no link is built.
                if (_Context.LicenseInfo.LicenseeName.ToLower() != "unavailable")
                {
                    if (_Context.LicenseInfo.LicenseeName != "")
                        sLicensee = _Context.LicenseInfo.LicenseeName;
                    else
                        sLicensee = "Versão de demonstração";

                    // The ID value appended below depends on the case: 20 with no contract, 21 or
                    // 22 for a valid or expired contract, and 23 or 24 for those cases when the
                    // contract type is "4".
                    string sUrl = ContractBaseUrl + "&ID=";

                    string sContractType;
                    // Only the codes "1" to "4" get a label; any other value, including the empty
                    // string FixContext sets for null, takes the no-contract branch below.
                    switch (_Context.LicenseInfo.ContractType)
                    {
                        case "1":
                            sContractType = "Inovação";
                            break;
                        case "2":
                            sContractType = "Integral";
                            break;
                        case "3":
                            sContractType = "Executivo";
                            break;
                        case "4":
                            sContractType = "Empresas de Contabilidade";
                            break;
                        default:
                            sContractType = "";
                            break;
                    }

                    if (sContractType == "")
                    {
                        sContractType = "Sem Serviço Sage, clique aqui para conhecer os benefícios dos Serviços Sage";
                        sUrl += "20&l=&c=0";
                    }
                    else
                    {
                        DateTime tExpirationDate = DateTime.Now;

                        // When the expiry text does not parse, the else branch below builds the
                        // active-contract text and link without any date.
                        if (DateTime.TryParse(_Context.LicenseInfo.ContractExpirationDate, out tExpirationDate))
                        {
                            // A negative result means now is before the expiry date, so the
                            // contract is still valid; an expiry equal to or earlier than now
                            // takes the expired branch.
                            if (DateTime.Compare(DateTime.Now, tExpirationDate) < 0)
                            {
                                // Contrato valido
                                sContractType = "Com Serviço " + sContractType + " válido até " +
                                                _Context.LicenseInfo.ContractExpirationDate +
                                                ", clique aqui para conhecer os benefícios de outros Serviços Sage";

                                if (_Context.LicenseInfo.ContractType == "4")
                                    sUrl += "23&l=" + ROT13Encode(_Context.LicenseInfo.SerialNumber.ToString()) + "&c=" + _Context.LicenseInfo.ContractType;
                                else
                                    sUrl += "21&l=" + ROT13Encode(_Context.LicenseInfo.SerialNumber.ToString()) + "&c=" + _Context.LicenseInfo.ContractType;
                            }
                            else
                            {
                                // Contrato expirado
                                sContractType = "O Serviço " + sContractType +
                                                " expirou em " + _Context.LicenseInfo.ContractExpirationDate +
                                                ", clique aqui para renovar e conhecer os benefícios dos Serviços Sage";

                                if (_Context.LicenseInfo.ContractType == "4")
                                    sUrl += "24&l=" + ROT13Encode(_Context.LicenseInfo.SerialNumber.ToString()) + "&c=" + _Context.LicenseInfo.ContractType;
                                else
                                    sUrl += "22&l=" + ROT13Encode(_Context.LicenseInfo.SerialNumber.ToString()) + "&c=" + _Context.LicenseInfo.ContractType;
                            }
                        }
                        else
                        {
                            sContractType = "Com Serviço " + sContractType +
                                            ", clique aqui para conhecer os benefícios de outros Serviços Sage";

                            if (_Context.LicenseInfo.ContractType == "4")
                                sUrl += "23&l=" + ROT13Encode(_Context.LicenseInfo.SerialNumber.ToString()) + "&c=" + _Context.LicenseInfo.ContractType;
                            else
                                sUrl += "21&l=" + ROT13Encode(_Context.LicenseInfo.SerialNumber.ToString())  + "&c=" + _Context.LicenseInfo.ContractType;
                        }
                    }

                    // The chosen sentence becomes the text of a single anchor that points at the
                    // built URL.
                    sContractInfo = "<a href=\"" + sUrl + "\">" + sContractType + "</a>";
                }
            }
            catch (Exception exc)
            {
                // Any exception while building the contract text blanks both values, and the
                // template is still rendered with them.
                sLicensee = "&nbsp;";
                sContractInfo = "&nbsp;";
            }

            // Criar a non-client area
            try
            {
                // An application-specific template is tried first, and the generic
                // NonClientArea.htm.template is used when that file is missing.
                string sPath = Path.Combine(_Context.PathInfo.CommonWorkingAreaFilesPath, _Context.ApplicationInfo.ApplicationPrefix("") + ".NonClientArea.htm.template");
                if (!File.Exists(sPath))
                {
                    sPath = Path.Combine(_Context.PathInfo.CommonWorkingAreaFilesPath, "NonClientArea.htm.template");
                }

                // Lines are appended at the end of the loop without line breaks, so the HTML
                // reaches the container as one string.
                TextReader sr = new StreamReader(sPath);

                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    // The marker includes a backslash, so the template must write "@Path\" and
                    // gets the shared folder plus the platform separator.
                    sLine = sLine.Replace(@"@Path\", _Context.PathInfo.CommonWorkingAreaFilesPath + Path.DirectorySeparatorChar);
                    sLine = sLine.Replace("@Licensee", sLicensee);
                    sLine = sLine.Replace("@ContractInfo", sContractInfo);
                    // Placeholders come in pairs: the "Disabled" one becomes " disabled" when the
                    // command is in the disabled list and the "Enabled" one when it is not, so a
                    // template can show one of two variants.
                    sLine = sLine.Replace("@RefreshDisabled", _DisabledCommands.Contains("WorkingArea.Refresh") ? " disabled" : "");
                    sLine = sLine.Replace("@RefreshEnabled", !_DisabledCommands.Contains("WorkingArea.Refresh") ? " disabled" : "");
                    sLine = sLine.Replace("@CustomizeDisabled", _DisabledCommands.Contains("WorkingArea.Customize") ? " disabled" : "");
                    sLine = sLine.Replace("@CustomizeEnabled", !_DisabledCommands.Contains("WorkingArea.Customize") ? " disabled" : "");
                    sLine = sLine.Replace("@ExclusivoClientesDisabled", _DisabledCommands.Contains("WorkingArea.ExclusivoClientes") ? " disabled" : "");
                    sLine = sLine.Replace("@ExclusivoClientesEnabled", !_DisabledCommands.Contains("WorkingArea.ExclusivoClientes") ? " disabled" : "");
                    sLine = sLine.Replace("@SageBlogDisabled", _DisabledCommands.Contains("WorkingArea.SageBlog") ? " disabled" : "");
                    sLine = sLine.Replace("@SageBlogEnabled", !_DisabledCommands.Contains("WorkingArea.SageBlog") ? " disabled" : "");

                    // Tratar resources
                    int iResourcePosition = sLine.IndexOf("@Resource:");
                    // Only the first "@Resource:" per line is found; Replace then swaps every copy
                    // of that same id, so a line can carry one distinct resource id.
                    if (iResourcePosition >= 0)
                    {
                        // The id is the five characters after the ten-character marker;
                        // "@Resource:10012" gives 10012, which casts to RefreshCommand.
                        int iResourceId = Int32.Parse(sLine.Substring(iResourcePosition + 10, 5));
                        string sResource = Localization.GetResourceString((LocalizationResourceIds)iResourceId);
                        sLine = sLine.Replace("@Resource:" + iResourceId.ToString(), sResource);
                    }

                    sStandardArea += sLine;
                }
                sr.Close();

                // Handed over only after the whole template has been read, so the container
                // receives all of it or, on an exception, the empty string below.
                _Container.LoadNonClientContent(sStandardArea);
            }
            catch (Exception)
            {
                // A missing template, a bad resource id or a read error leaves the header empty.
                _Container.LoadNonClientContent("");
            }
        }

        /// <summary>
        /// Produces a string twice the input length: a prefix of random characters as long as the
        /// input, followed by the input with ASCII letters rotated by 13 places.
        /// </summary>
        private string ROT13Encode(string InputText)
        {
            int i;

            string sResult = "";

            // Each prefix character is rand.Next(58) + 65, which lies in the range 65 to 122.
            for (i = 0; i < InputText.Length; i++)
            {
                Random rand = new Random((int)DateTime.Now.Ticks);
                sResult += (char)(rand.Next(58) + 65);
            }
            // Rotation: "Abc" becomes "Nop"; digits and other characters pass through unchanged,
            // so a serial "123" gives three random characters followed by "123".
            for (i = 0; i < InputText.Length; i++)
            {
                char era;
                era = System.Convert.ToChar(InputText.Substring(i, 1));
                int ascii;
                ascii = era;

                // The four ranges are a to m, n to z, A to M and N to Z; moving 13 forward or back
                // keeps each letter inside its own case.
                if (ascii >= 97 && ascii <= 109)
                {
                    ascii = ascii + 13;
                }
                else if (ascii >= 110 && ascii <= 122)
                {
                    ascii = ascii - 13;
                }
                else if (ascii >= 65 && ascii <= 77)
                {
                    ascii = ascii + 13;
                }
                else if (ascii >= 78 && ascii <= 90)
                {
                    ascii = ascii - 13;
                }
                sResult += (char)ascii;
            }
            return sResult;
        }

        /// <summary>
        /// Quotes a value for use in an XPath expression, since XPath 1.0 string literals cannot
        /// escape quotes. "abc" becomes 'abc', and "it's" becomes "it's" in double quotes.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (!value.Contains("'")) return "'" + value + "'";
            if (!value.Contains("\"")) return "\"" + value + "\"";
            // With both quote kinds, each apostrophe is spliced in as a separate double-quoted
            // piece: a'b"c becomes concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Reads the gadget catalogue from the shared folder and creates one instance per Gadget
        /// entry; any load or creation error propagates to the public Run, which then shows it
        /// through the container.
        /// </summary>
        private void LoadGadgetsConfiguration()
        {
            XmlDocument ShellConfiguration = new XmlDocument();
            ShellConfiguration.Load(Path.Combine(_Context.PathInfo.CommonWorkingAreaFilesPath, "WorkingAreaShell.Gadgets.xml"));

            // Load available gadgets
            foreach (XmlNode xnGadget in ShellConfiguration.DocumentElement.SelectNodes("Gadgets/Gadget"))
            {
                // Both attributes are required: a missing one makes the indexer return null and
                // the Value access throws. The type name is the assembly name plus "." plus the
                // gadget name, so the class must sit in a namespace named after its assembly.
                string sGadgetName = xnGadget.Attributes["Name"].Value;
                string sGadgetAssembly = @xnGadget.Attributes["Assembly"].Value;
                // loads the gadget assembly
                IWorkingAreaGadget gGadget = (IWorkingAreaGadget)Activator.CreateInstance(sGadgetAssembly, sGadgetAssembly + "." + sGadgetName).Unwrap();
                // The gadget is registered under its configured name, which is the key panel
                // configurations use in their "Gadget" attribute.
                _AvailableGadgets.Add(gGadget, sGadgetName);
                gGadget.LoadPanelTemplatesConfiguration();
            }
        }

        /// <summary>
        /// Finds the page configuration: custom data from the container, then from the data
        /// adapter, and the standard file on disk when neither gives a usable page.
        /// </summary>
        private void LoadConfiguration()
        {
            bool bLoadSuccess = false;
            ConfigurationException cConfException = null;
            string configSourceData = null;

            // Try to load configuration
            _Container.DoRequestConfiguration(out configSourceData);

            // The adapter is asked only when the container left the value null; an empty string
            // from the container skips it and goes straight to the standard file.
            if (configSourceData == null)
            {
                _DataAdapter.RequestConfiguration(out configSourceData);
            }

            // XmlDocument de config
            if (configSourceData != null && configSourceData != "")
            {
                // The "_ERROR_" sentinel means the custom data failed its check; the error is
                // recorded and the standard file is loaded instead.
                if (configSourceData == "_ERROR_")
                {
                    cConfException = new ConfigurationException(Localization.GetResourceString(LocalizationResourceIds.ErrorInvalidCustomizationChecksum));
                }
                else
                {
                    XmlDocument ShellConfiguration = new XmlDocument();
                    ShellConfiguration.LoadXml(configSourceData);

                    // False when the XML has neither the theme's WorkingArea nor a "Default" one;
                    // a malformed string makes LoadXml throw out of this method instead.
                    bLoadSuccess = TryLoadConfigurationFromXml(_Theme, ShellConfiguration);
                }
            }

            // The checksum error is attached to the page only after the standard file has loaded,
            // so the user sees the standard page together with the error.
            if (!bLoadSuccess)
            {
                // Load standard config
                string sStandardPagePrefix = _Context.ApplicationInfo.ApplicationPrefix();
                string sStandardAreaConfigurationFile = Path.Combine(_Context.PathInfo.BaseWorkingAreaFilesPath, sStandardPagePrefix + ".WorkingAreaShell.xml");
                // The prefix from ApplicationPrefix() is tried first, then the one from
                // ApplicationPrefix(""), in the base folder.
                if (!File.Exists(sStandardAreaConfigurationFile))
                {
                    sStandardPagePrefix = _Context.ApplicationInfo.ApplicationPrefix("");
                    sStandardAreaConfigurationFile = Path.Combine(_Context.PathInfo.BaseWorkingAreaFilesPath, sStandardPagePrefix + ".WorkingAreaShell.xml");
                }

                ValidateConfigurationSignature(sStandardAreaConfigurationFile, sStandardPagePrefix);

                // If any recoverable error found (for instance corrupted custom config) solve it
                bLoadSuccess = TryLoadConfiguration(_Theme, sStandardAreaConfigurationFile);

                // Show custom config errors (standard config was loaded)
                if (_Page != null && cConfException != null) _Page.PageLoadingException = cConfException;
            }
        }

        /// <summary>
        /// Replaces null context values with defaults so that later string calls and path building
        /// can assume non-null values, then turns the file paths into absolute paths.
        /// </summary>
        private void FixContext()
        {
            if (_Context.ApplicationInfo.Code == null) _Context.ApplicationInfo.Code = "";
            if (_Context.ApplicationInfo.SubCode == null) _Context.ApplicationInfo.SubCode = "";
            if (_Context.ApplicationInfo.Name == null) _Context.ApplicationInfo.Name = "";
            // A missing language defaults to "PTG", and that code then decides whether Run
            // recreates the localizer.
            if (_Context.ApplicationInfo.LanguageCode == null) _Context.ApplicationInfo.LanguageCode = "PTG";

            if (_Context.CompanyInfo.Address == null) _Context.CompanyInfo.Address = "";
            if (_Context.CompanyInfo.Code == null) _Context.CompanyInfo.Code = "";
            if (_Context.CompanyInfo.ConnectionString == null) _Context.CompanyInfo.ConnectionString = "";
            if (_Context.CompanyInfo.DatabaseFilesPath == null) _Context.CompanyInfo.DatabaseFilesPath = "";
            if (_Context.CompanyInfo.Logo == null) _Context.CompanyInfo.Logo = "";
            if (_Context.CompanyInfo.Name == null) _Context.CompanyInfo.Name = "";

            if (_Context.LicenseInfo.ContractExpirationDate == null) _Context.LicenseInfo.ContractExpirationDate = "";
            if (_Context.LicenseInfo.ContractType == null) _Context.LicenseInfo.ContractType = "";
            if (_Context.LicenseInfo.LicenseeName == null) _Context.LicenseInfo.LicenseeName = "";

            // Missing base and custom paths fall back to the process working directory.
            if (_Context.PathInfo.BaseFilesPath == null) _Context.PathInfo.BaseFilesPath = Environment.CurrentDirectory;
            if (_Context.PathInfo.CustomFilesPath == null) _Context.PathInfo.CustomFilesPath = Environment.CurrentDirectory;
            if (_Context.PathInfo.ImageFilesPath == null) _Context.PathInfo.ImageFilesPath = "";

            if (_Context.UserInfo.DisplayName == null) _Context.UserInfo.DisplayName = "";
            if (_Context.UserInfo.UserGroup == null) _Context.UserInfo.UserGroup = "";
            if (_Context.UserInfo.UserName == null) _Context.UserInfo.UserName = "";

            // Relative paths are resolved against the current directory at this moment, so they do
            // not shift if it changes later.
            _Context.PathInfo.BaseFilesPath = Path.GetFullPath(_Context.PathInfo.BaseFilesPath);
            _Context.PathInfo.CustomFilesPath = Path.GetFullPath(_Context.PathInfo.CustomFilesPath);
            _Context.PathInfo.ImageFilesPath = Path.GetFullPath(_Context.PathInfo.ImageFilesPath);
            // An empty database path is left empty instead of being resolved.
            if (_Context.CompanyInfo.DatabaseFilesPath != "")
                _Context.CompanyInfo.DatabaseFilesPath = Path.GetFullPath(_Context.CompanyInfo.DatabaseFilesPath);
        }

        /// <summary>
        /// Load throws when the file is missing or malformed; the exception reaches the public
        /// Run's catch block.
        /// </summary>
        private bool TryLoadConfiguration(string name, string filename)
        {

            XmlDocument ShellConfiguration = new XmlDocument();
            ShellConfiguration.Load(filename);
            return TryLoadConfigurationFromXml(name, ShellConfiguration);
        }

        /// <summary>
        /// Selects the page for a theme and, if it is not already current, builds its panels from
        /// the Panel nodes. Returns true whenever a page node exists, even when the current page is
        /// kept unchanged.
        /// </summary>
        private bool TryLoadConfigurationFromXml(string name, XmlDocument ShellConfiguration)
        {
            bool bPageLoaded = false;
            string sPageName = name;
            string sGadgetNames = "";

            // Search working area
            XmlNode xnPage = ShellConfiguration.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId=" + XPathLiteral(sPageName) + "]/Pages/Page");

            // An unknown theme falls back to the WorkingArea whose NavigationBarId is "Default".
            if (xnPage == null)
            {
                sPageName = "Default";
                xnPage = ShellConfiguration.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId=" + XPathLiteral(sPageName) + "]/Pages/Page");
            }

            if (xnPage != null)
            {
                bPageLoaded = true;

                // Panels are built only for a page that is not yet loaded; a page taken from the
                // cache keeps its panels.
                if (_Page == null || sPageName != _Page.Name)
                {
                    PrepareNewPage(sPageName);

                    // Load page icons
                    if (!_Page.Loaded)
                    {
                        // Loop through Panels
                        foreach (XmlNode xnPanel in xnPage.SelectNodes("Panel"))
                        {
                            // Access rules for the panel; a non-administrator is denied any panel
                            // that has no Accesses node.
                            XmlNode xnAccesses = xnPanel.SelectSingleNode("Accesses");

                            // Check permissions
                            bool bHasAccess = _Context.UserInfo.UserGroup.Contains(AdministratorsGroupName);
                            // Order of checks: administrator substring, named user, the Everyone
                            // group, then each of the user's groups.
                            if (!bHasAccess && xnAccesses != null)
                            {
                                if (xnAccesses.SelectSingleNode("AllowedUsers/User[@Name=" + XPathLiteral(_Context.UserInfo.UserName) + "]") != null)
                                    bHasAccess = true;
                                else
                                {
                                    // This literal is compared in place of the EveryoneGroupName
                                    // constant.
                                    if (xnAccesses.SelectSingleNode("AllowedGroups/Group[@Name='Everyone']") != null)
                                        bHasAccess = true;
                                    else if (_Context.UserInfo.UserGroup != "")
                                    {
                                        // UserGroup is comma-separated and trimmed, so "Sales,
                                        // Finance" checks "Sales" and then "Finance" and stops at
                                        // the first match.
                                        string[] _Groups = _Context.UserInfo.UserGroup.Split(',');
                                        foreach (string _Group in _Groups)
                                        {
                                            if (xnAccesses.SelectSingleNode("AllowedGroups/Group[@Name=" + XPathLiteral(_Group.Trim()) + "]") != null)
                                            {
                                                bHasAccess = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (bHasAccess)
                            {
                                // Loads panel general configuration
                                XmlNode xnGeneral = xnPanel.SelectSingleNode("General");
                                // Name, Gadget and PanelTemplate are required; a missing one
                                // throws, and the whole configuration load fails.
                                string sPanelId = xnGeneral.Attributes["Name"].Value;
                                string sGadgetName = xnGeneral.Attributes["Gadget"].Value;
                                string sPanelTemplateName = xnGeneral.Attributes["PanelTemplate"].Value;

                                // Loads aditional configuration
                                XmlNode xnParameters = xnPanel.SelectSingleNode("Parameters");
                                string sParameters = "";
                                // Parameters are passed as raw XML, or as an empty string when the
                                // node is absent.
                                if (xnParameters != null) sParameters = xnParameters.OuterXml;

                                // Creates a workspace
                                IWorkingAreaPanel iwapWorkspacePanel = _AvailableGadgets[sGadgetName].CreatePanel(sPanelTemplateName, sParameters, sPanelId);

                                // A panel the page refuses is not given menus or favourites; its
                                // id is collected for the error message below.
                                if (!_Page.AddPanel(iwapWorkspacePanel))
                                    sGadgetNames += ", " + sPanelId;
                                else
                                {
                                    // Menu options from the gadget's panel template come first,
                                    // then options from the panel's own ContextMenu node; a
                                    // ContextMenu without MenuOptions throws.
                                    XmlNode xnGadgetContextMenu = _AvailableGadgets[sGadgetName].PanelTemplates[sPanelTemplateName].AdditionalConfiguration.SelectSingleNode("ContextMenu");
                                    if (xnGadgetContextMenu != null)
                                    {
                                        XmlNode xnGadgetContextMenuOptions = xnGadgetContextMenu.SelectSingleNode("MenuOptions");

                                        foreach (XmlNode xnMenuOption in xnGadgetContextMenuOptions.SelectNodes("MenuOption"))
                                        {
                                            string sCommandData;
                                            // A Default attribute becomes "DEFAULT." plus its
                                            // value; otherwise Action is used. Uppercasing makes
                                            // "print" match the "DEFAULT.PRINT" case in OnExecute.
                                            if (xnMenuOption.Attributes["Default"] == null)
                                                sCommandData = xnMenuOption.Attributes["Action"].Value;
                                            else
                                                sCommandData = "DEFAULT." + xnMenuOption.Attributes["Default"].Value;

                                            ((GenericPanel)iwapWorkspacePanel).AddOptionMenu(
                                                                xnMenuOption.Attributes["Title"].Value,
                                                                sCommandData.ToUpper());
                                        }
                                    }

                                    // Panel-level options are appended after the template's, with
                                    // the same command rules.
                                    xnGadgetContextMenu = xnPanel.SelectSingleNode("ContextMenu");
                                    if (xnGadgetContextMenu != null)
                                    {
                                        XmlNode xnGadgetContextMenuOptions = xnGadgetContextMenu.SelectSingleNode("MenuOptions");

                                        foreach (XmlNode xnMenuOption in xnGadgetContextMenuOptions.SelectNodes("MenuOption"))
                                        {
                                            string sCommandData;
                                            if (xnMenuOption.Attributes["Default"] == null)
                                                sCommandData = xnMenuOption.Attributes["Action"].Value;
                                            else
                                                sCommandData = "DEFAULT." + xnMenuOption.Attributes["Default"].Value;

                                            ((GenericPanel)iwapWorkspacePanel).AddOptionMenu(
                                                                xnMenuOption.Attributes["Title"].Value,
                                                                sCommandData.ToUpper());
                                        }
                                    }

                                    // Prepare wokspace for favorites
                                    if (sGadgetName == "FavoritesGadget")
                                    {
                                        // A clone of the Favorites node is given, so the panel
                                        // never holds a node of this configuration document.
                                        XmlNode xnFavorites = xnPanel.SelectSingleNode("Favorites");
                                        if (xnFavorites != null)
                                            ((FavoritesPanel)iwapWorkspacePanel).SetConfiguration(xnFavorites.Clone(), sPanelId, sPanelTemplateName);
                                    }
                                }
                            }
                        }

                        // Ids were gathered as ", P1, P2"; Substring(2) drops the leading
                        // separator to give "P1, P2" for ErrorTooManyPanels.
                        if (sGadgetNames != "")
                            _Page.PageLoadingException = new Exception(Localization.GetResourceString(
                                                                        LocalizationResourceIds.ErrorTooManyPanels,
                                                                        sGadgetNames.Substring(2)));
                    }
                }
            }

            return bPageLoaded;
        }

        public void ValidateConfigurationSignature(string configurationFileName, string privateKey)
        {
        }

        internal void ValidateConfigurationSignature(string configurationFileName)
        {
            ValidateConfigurationSignature(configurationFileName, _Context.ApplicationInfo.Code);
        }

        /// <summary>
        /// The previous page is hidden before the switch; a page name seen before reuses its cached
        /// page, and a new one is added empty and built by the caller.
        /// </summary>
        private void PrepareNewPage(string pageName)
        {
            HideCurrentPage();
            if (_LoadedPages[pageName] == null) _LoadedPages.AddNew(pageName);
            _Page = _LoadedPages[pageName];
        }

        private void HideCurrentPage()
        {
            if (_Page != null)
            {
                // The scroll position is reset before the page control is removed, so the next
                // page starts at the top left.
                _Container.Client.AutoScrollPosition = new System.Drawing.Point(0, 0);
                // allow the removal of the control from the panel
                _Container.Client.Controls.Remove(_Page.Container);
                _Page.Container.Hide();
            }
        }

        /// <summary>
        /// Shows the current page in the client area. A page shown for the first time is loaded,
        /// sized, added and run; a cached page is sized, added again, shown and has all its links
        /// enabled.
        /// </summary>
        private void LoadClientContent()
        {
            if (_Page != null )
            {
                bool bLoaded = _Page.Loaded;
                if (!bLoaded)
                    _Page.Load(); // Load Page Interface
                // Sized to the client area before being added, so it appears at the right size
                // straight away.
                _Page.Resize(new System.Drawing.Size(_Container.Client.Width, _Container.Client.Height));
                _Container.Client.Controls.Add(_Page.Container);
                if (!bLoaded)
                    _Page.Run();    // Run page (reload info and create views)
                else
                    _Page.Container.Show();
                // Passes the page's loading error to the container; a null value is passed just
                // the same when there was no error.
                _Container.SetErrorInfo(_Page.PageLoadingException);
                if (bLoaded) _Page.EnableAllLinks(true);

                // Re-applied after EnableAllLinks, so commands disabled through EnableLink stay
                // disabled on every page shown.
                foreach (string commandId in _DisabledCommands)
                    _Page.EnableLink(commandId, false);
            }
        }

        #endregion

        #region Main Logic

        /// <summary>
        /// Wires services on the first call, then shows the client content and the container.
        /// Exceptions here are shown in a message box and not passed to the caller.
        /// </summary>
        private void Run()
        {
            try {
                if (_FirstTimeRun)
                {
                    // Subscribed only on the first run, so resizing does not add a second handler
                    // on later runs.
                    _Container.Resize += new EventHandler(OnViewResize);

                    // Create the services
                    _Services.AddNew<EventBroker>("Events");
                    _Services.AddNew<CacheManager>("Cache");
                    
                    ((EventBroker)_Services["Events"]).SubscribeEvent("Execute", new EventHandler(OnExecute));
                    CacheManager cm = (CacheManager)_Services["Cache"];
                    cm.RequestCachedData += new CacheManager.OnRequestCachedData(Cache_RequestCachedData);
                    cm.PersistCachedData += new CacheManager.OnPersistCachedData(Cache_PersistCachedData);

                    // The cache manager starts after both handlers are attached, so its first
                    // requests already reach the container.
                    cm.Run(this);

                    // The header is built only when the container asks for a non-client area, and
                    // only on the first run; EnableLink rebuilds it later.
                    if (_Container.LoadNonClientArea) LoadNonClientContent();

                }

                _FirstTimeRun = false;

                // Create client area
                LoadClientContent();

                _Container.Show();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message + "\n" + exc.StackTrace, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Event-Only Services

        /// <summary>
        /// Keeps the current page the size of the container's client area; nothing happens while no
        /// page is loaded.
        /// </summary>
        private void OnViewResize(object sender, EventArgs e)
        {
            if (_Page != null) 
            {
                _Page.Resize(new System.Drawing.Size(_Container.Client.Width, _Container.Client.Height));
            }
        }

        /// <summary>
        /// Handles commands published on the "Events" broker; a command in the disabled list is
        /// dropped entirely, including the forwarding.
        /// </summary>
        private void OnExecute(object sender, EventArgs eventArguments)
        {
            ExecuteEventArgs e = (ExecuteEventArgs)eventArguments;

            if (!_DisabledCommands.Contains(e.CommandData))
            {
                switch (e.CommandData)
                {
                    case "WorkingArea.Refresh":
                        RefreshCachedData();
                        break;
                    case "WorkingArea.Customize":
                        _ContextBuilder.Edit(_Page.Name);
                        break;
                    case "DEFAULT.PRINT":
                        // The print and favourites cases rely on the sender's type: it must be a
                        // GenericPanel for printing and a FavoritesPanel for the favourites
                        // commands.
                        PrintPanel((sender as GenericPanel).Container);
                        break;
                    case "DEFAULT.FAVORITES.DELETE":
                        (sender as FavoritesPanel).DeleteFavorite();
                        break;
                    case "DEFAULT.FAVORITES.RENAME":
                        (sender as FavoritesPanel).RenameFavorite();
                        break;
                    case "DEFAULT.FAVORITES.ICON16":
                        (sender as FavoritesPanel).SetIconSize(16);
                        break;
                    case "DEFAULT.FAVORITES.ICON32":
                        (sender as FavoritesPanel).SetIconSize(32);
                        break;
                    case "DEFAULT.FAVORITES.ICON48":
                        (sender as FavoritesPanel).SetIconSize(48);
                        break;
                    case "DEFAULT.FAVORITES.LARGEICON":
                        (sender as FavoritesPanel).SetLargeIconView();
                        break;
                    case "DEFAULT.FAVORITES.SMALLICON":
                        (sender as FavoritesPanel).SetSmallIconView();
                        break;
                }

                // Every enabled command is forwarded, including those handled above, so the host
                // sees them too.
                _Container.DoExecute(e.LinkCaption, e.CommandId, e.CommandData);
                if (Execute != null) Execute(e.LinkCaption, e.CommandId, e.CommandData);

            }
        }

        // In this section you can add services that are only subscribers to an event

        #region Cache Manager


        private void Cache_PersistCachedData(string panelId, string cachedData)
        {
            // Cached panel data is stored by the container, keyed by panel id.
            _Container.DoPersistCachedData(panelId, cachedData);
        }

        private void Cache_RequestCachedData(string panelId, out string cachedData)
        {
            // Cached panel data comes from the container; what it leaves in cachedData goes
            // straight back to the cache manager.
            _Container.DoRequestCachedData(panelId, out cachedData);
        }

        #endregion

        #endregion

        #region IShell

        public Services Services
        {
            get { return _Services; }
        }

        /// <summary>
        /// Entry point for showing or switching a working area. Calling it again with another theme
        /// switches pages; forceReloading drops every cached page.
        /// </summary>
        public void Run(string themeName, bool forceReloading)
        {
            try
            {
                // The container stays hidden during the first setup and is shown by the private
                // Run.
                if (_FirstTimeRun) _Container.Hide();

                FixContext();

                // Start Localization Services
                if (Localization == null || Localization.LanguageCode != _Context.ApplicationInfo.LanguageCode)
                {
                    // The localizer is static and shared by every shell, and it is rebuilt only
                    // when the language differs from the current one.
                    Localization = new Localizer();
                    Localization.Run(this);
                }

                // Null or empty selects the "Default" theme.
                if (themeName == null || themeName == "")
                    _Theme = "Default";
                else
                    _Theme = themeName;

                // The gadget catalogue is read once; later runs reuse it, even when pages are
                // reloaded.
                if (_FirstTimeRun)
                    LoadGadgetsConfiguration();
                else if (forceReloading)
                {
                    // Estrutural changes in databases force reloading (it's more simple)
                    _LoadedPages.Dispose();
                    // Clearing the page makes pageName null below, so the private Run rebuilds the
                    // view.
                    _Page = null;
                }

                // The page name from before loading decides whether anything must be redrawn.
                string pageName = null;
                if (_Page != null) pageName = _Page.Name;

                // The view is redrawn only when there was no page or LoadConfiguration picked a
                // different one; the same theme again changes nothing on screen.
                LoadConfiguration();

                // If Working area is new or theme was changed, refresh all
                if (pageName == null || pageName != _Page.Name)
                {
                    // So, after configuration being loaded try to run
                    Run();
                }
            }
            catch (Exception exc)
            {
                // On any failure the page is dropped, the error goes to the container, and Run
                // still shows the container with empty client content.
                HideCurrentPage();
                _Page = null;
                _Container.SetErrorInfo(exc);
                Run();
            }
        }

        // to load a new page, just call a new Run of the Working Area Shell
        // the configuration is then loaded and, if only the Navigation Bar Id is different from the current, a new page is loaded

        public void RefreshCachedData()
        {
            // Does nothing before the first run has created the cache service.
            if (_Services.Exists("Cache")) ((CacheManager)_Services["Cache"]).RefreshContents();
        }

        /// <summary>
        /// Reloads one panel's template and content and then refreshes its cache; it is skipped for
        /// unknown panels, for gadgets without a cache, and for news panels that are still loading.
        /// </summary>
        public void RefreshPanel(string name)
        {
            IWorkingAreaPanel iwapPanel = _Page.Workspace.GetPanel(name);
            if (iwapPanel != null && iwapPanel.Gadget._Cache != null )
            {
                if( iwapPanel is NewsPanel && (iwapPanel as NewsPanel).IsLoading) return;
                string sGadgetName = iwapPanel.Gadget.Name;
                string sPanelId = iwapPanel.Id;
                _AvailableGadgets[sGadgetName].ReLoadPanelTemplateConfiguration(sPanelId);
                _AvailableGadgets[sGadgetName].ReloadPanel( sPanelId, iwapPanel);
                iwapPanel.Gadget._Cache.DoRefresh();
            }
        }

        /// <summary>
        /// The next Run then repeats the first-run steps: gadget loading, resize subscription,
        /// service creation and header building.
        /// </summary>
        public void SetFirstRun()
        {
            _FirstTimeRun = true;
        }

        /// <summary>
        /// Adds or removes a command in the disabled list and applies it to the current page. The
        /// header is rebuilt only when the list changed and the id starts with "workingarea.",
        /// ignoring case.
        /// </summary>
        public void EnableLink(string commandId, bool enable)
        {
            bool bRebuildGadgetsView = false;

            if (enable && _DisabledCommands.Contains(commandId))
            {
                _DisabledCommands.Remove(commandId);
                bRebuildGadgetsView = true;
            }
            else if (!enable && !_DisabledCommands.Contains(commandId))
            {
                _DisabledCommands.Add(commandId);
                bRebuildGadgetsView = true;
            }

            if (_Page != null)
                _Page.EnableLink(commandId, enable);

            if (bRebuildGadgetsView && commandId.ToLower().StartsWith("workingarea."))
            {
                LoadNonClientContent();
            }
        }

        /// <summary>
        /// The disabled list is cleared for both values of enable, so commands disabled earlier are
        /// not re-disabled when pages are shown later.
        /// </summary>
        public void EnableAllLinks(bool enable)
        {
            _DisabledCommands.Clear();

            if (_Page != null)
                _Page.EnableAllLinks(enable);
        }

        /// <summary>
        /// Tears the shell down: the cache service is disposed before the services collection, and
        /// the container only if this shell created it.
        /// </summary>
        public void Dispose()
        {
            _DisabledCommands.Clear();
            _Page = null;
            if (_Services.Exists("Cache")) _Services["Cache"].Dispose();
            _LoadedPages.Dispose();
            _AvailableGadgets.Dispose();
            _Services.Dispose();
            _Context.Dispose();
            if (_CreatedContainer) _Container.Dispose();
          
            // The static localizer is disposed here as well, while the static field still points
            // to it.
            Localization.Dispose();
        }

        public Gadgets Gadgets
        {
            get { return _AvailableGadgets; }
        }

        internal DefaultDataAdapter DataAdapter
        {
            get { return _DataAdapter; }
        }

        /// <summary>
        /// Re-sizes the current page to the client area, as a resize event would.
        /// </summary>
        public void Refresh()
        {
            OnViewResize(_Container, new EventArgs());
        }


        public ShellContext Context
        {
            get { return _Context; }
        }

        public string Theme
        {
            get { return _Theme; }
        }

        /// <summary>
        /// Does nothing when the workspace has no favourites panel, or when what it returns is not
        /// a FavoritesGadget.
        /// </summary>
        public void AddFavorite(FavoritesItem favorite)
        {
            FavoritesGadget fgPanel = _Page.Workspace.FindFavoritePanel() as FavoritesGadget;
            if (fgPanel != null) fgPanel.AddFavorite(favorite);
        }

        public ContextBuilder ContextBuilder
        {
            get { return _ContextBuilder; }
        }

        #endregion
        #region Printing tools

        /// <summary>
        /// Copies the panel's on-screen pixels into a bitmap, saves them as a JPEG temp file, opens
        /// that file for reading to print it, and deletes it afterwards.
        /// </summary>
        private void PrintPanel(UserControl PanelContainer)
        {
            System.Drawing.Graphics myGraphics = PanelContainer.CreateGraphics();
            System.Drawing.Image myImage = new
            System.Drawing.Bitmap(PanelContainer.ClientRectangle.Width, PanelContainer.ClientRectangle.Height,
            myGraphics);
            System.Drawing.Graphics memoryGraphic =
            System.Drawing.Graphics.FromImage(myImage);
            IntPtr webViewPointer = myGraphics.GetHdc();
            IntPtr memoryGraphicPointer = memoryGraphic.GetHdc();
            // Copies the panel's client rectangle from its screen device context into the bitmap's
            // memory context, pixel for pixel.
            BitBlt(memoryGraphicPointer, 0, 0,
            PanelContainer.ClientRectangle.Width, PanelContainer.ClientRectangle.Height, webViewPointer, 0, 0,
            0x00CC0020);
            // Both device contexts are released before the bitmap is saved or disposed.
            myGraphics.ReleaseHdc(webViewPointer);
            memoryGraphic.ReleaseHdc(memoryGraphicPointer);
            // GetTempFileName creates an empty file with a unique name, which Save then
            // overwrites.
            string TmpFileName = Path.GetTempFileName();
            myImage.Save(TmpFileName,
            System.Drawing.Imaging.ImageFormat.Jpeg);
            memoryGraphic.Dispose();
            myGraphics.Dispose();
            myImage.Dispose();
            // The file is read by the print handler through this stream, which is closed only
            // after StartPrint returns.
            FileStream MyFileStream = new FileStream(TmpFileName,
            System.IO.FileMode.Open, System.IO.FileAccess.Read);
            StartPrint(PanelContainer, MyFileStream, "Image");
            MyFileStream.Close();
            if (File.Exists(TmpFileName))
                File.Delete(TmpFileName);
        }

        /// <summary>
        /// Prints a stream through a print dialog; the stream and its type are stored in fields
        /// because the PrintPage handler reads them from there. Nothing is printed unless the user
        /// confirms the dialog.
        /// </summary>
        public void StartPrint(UserControl PanelContainer, Stream streamToPrint, string streamType)
        {
            printDoc = new PrintDocument();
            printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);

            this.streamToPrint = streamToPrint;
            this.streamType = streamType;

            PrintDialog printDialog = new PrintDialog();
            printDialog.AllowSomePages = true;
            printDialog.ShowHelp = true;
            printDialog.Document = printDoc;

            DialogResult result = printDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                printDoc.Print();
            }
        }

        /// <summary>
        /// Draws the stream's image at the top left of the margins, scaled to fit while keeping its
        /// aspect ratio; the page count stays one.
        /// </summary>
        private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            int xPosition = e.MarginBounds.X;
            int yPosition = e.MarginBounds.Y;
            Image imageToPrint = System.Drawing.Image.FromStream(streamToPrint);
            int width = imageToPrint.Width;
            int height = imageToPrint.Height;
            // The ratio that is larger decides which side fits. For 800x600 inside 650x900, 1.23
            // is more than 0.67, so the width becomes 650 and the height 600*650/800 = 487 by
            // integer division.
            if ((double)width / e.MarginBounds.Width > (double)height / e.MarginBounds.Height)
            {
                width = e.MarginBounds.Width;
                height = imageToPrint.Height * e.MarginBounds.Width / imageToPrint.Width;
            }
            else
            {
                height = e.MarginBounds.Height;
                width = imageToPrint.Width * e.MarginBounds.Height / imageToPrint.Height;
            }
            Rectangle destinationRectangle =
            new Rectangle(xPosition, yPosition, width, height);
            e.Graphics.DrawImage(imageToPrint, destinationRectangle,
            0, 0, imageToPrint.Width, imageToPrint.Height,
            GraphicsUnit.Pixel);
            // The image is decoded again for every page printed and disposed after drawing.
            imageToPrint.Dispose();
        }
        #endregion
        #region PInvoke

        /// <summary>
        /// Imported GDI block transfer that PrintPanel uses to copy pixels between device contexts.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

        #endregion

    }
}
