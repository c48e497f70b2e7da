/*
 * Shows company details on a working-area panel and turns clicks on it into shell events.
 * LoadPanelTemplatesConfiguration reads panel templates from an XML file and keeps each
 * PanelTemplate element as that panel's configuration. Load then fills the logo, name, address and
 * fiscal fields from the shell's company context and shows the ones that configuration lists. Run
 * hooks the frame's option menu, raises StartBackgroundLoad and renders a CompanyInfo XML document
 * through an XSL stylesheet into the panel. Link and option-menu clicks both leave as Execute
 * events through the broker that Load fetches.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace Sage.UI.WorkingArea
{
    internal class CompanyInfoGadget : GenericGadget
    {
        /// <summary>
        /// Event broker taken from the shell's Events service in Load; it stays null until then, so
        /// Execute and option-menu clicks only work after Load.
        /// </summary>
        private EventBroker _Events = null;
        /// <summary>
        /// Panel given to Run, kept so that option-menu clicks can name it as the event sender.
        /// </summary>
        private CompanyInfoPanel _Panel = null;

        #region Constructor and Overide Methods

        public CompanyInfoGadget()
            : base("CompanyInfoGadget")
        {
            _SupportsRefresh = false;
        }

        /// <summary>
        /// Builds one child element per shown item, in the order Logo, Name, Address, FiscalNumber,
        /// FiscalId, then MenuLinks. A hidden item adds no element at all, so the stylesheet sees
        /// only what Load turned on. If the transform fails, the panel loads an empty string.
        /// </summary>
        private void RunPanel(CompanyInfoPanel panel)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlElem;
            XmlElement xmlItem = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("CompanyInfo"));

            if (panel.CompanyLogo.Show)
            {
                xmlElem = (XmlElement)xmlItem.AppendChild(xmlDoc.CreateElement("Logo"));
                xmlElem.SetAttribute("Location", panel.CompanyLogo.Value);
                xmlElem.SetAttribute("Title", panel.CompanyLogo.Title);
                xmlElem.SetAttribute("Command", panel.CompanyLogo.Command);
            }
            if (panel.CompanyName.Show)
            {
                xmlElem = (XmlElement)xmlItem.AppendChild(xmlDoc.CreateElement("Name"));
                xmlElem.SetAttribute("Value", panel.CompanyName.Value);
                xmlElem.SetAttribute("Command", panel.CompanyName.Command);
            }
            if (panel.CompanyAddress.Show)
            {
                xmlElem = (XmlElement)xmlItem.AppendChild(xmlDoc.CreateElement("Address"));
                // Each line break becomes the two characters backslash and n, so a two-line
                // address "Main St" / "Town" reaches the stylesheet as Main St\nTown in a single
                // attribute value.
                xmlElem.SetAttribute("Value", panel.CompanyAddress.Value.Replace("\n", "\\n"));
                xmlElem.SetAttribute("Command", panel.CompanyAddress.Command);
            }
            if (panel.CompanyFiscalNumber.Show)
            {
                xmlElem = (XmlElement)xmlItem.AppendChild(xmlDoc.CreateElement("FiscalNumber"));
                xmlElem.SetAttribute("Value", panel.CompanyFiscalNumber.Value);
                xmlElem.SetAttribute("Command", panel.CompanyFiscalNumber.Command);
            }
            if (panel.CompanyFiscalId.Show)
            {
                xmlElem = (XmlElement)xmlItem.AppendChild(xmlDoc.CreateElement("FiscalId"));
                xmlElem.SetAttribute("Value", panel.CompanyFiscalId.Value);
                xmlElem.SetAttribute("Command", panel.CompanyFiscalId.Command);
            }

            // additional configuration based in configuration file
            XmlNodeList xmlList = panel.AdditionalConfiguration.SelectNodes("CompanyInfo/MenuLinks/MenuLink");
            // The path is relative to the stored PanelTemplate element. When it finds no MenuLink,
            // the MenuLinks element is left out entirely.
            if (xmlList != null && xmlList.Count > 0)
            {
                //MenuLinks
                XmlElement subXmlItem = (XmlElement)xmlItem.AppendChild(xmlDoc.CreateElement("MenuLinks"));
                XmlElement linkXmlItem;
                // Copies only Id, Title and Command; an absent attribute comes through as an empty
                // string, because that is what GetAttribute returns for it.
                foreach (XmlElement xmlParam in xmlList)
                {
                    linkXmlItem = (XmlElement)subXmlItem.AppendChild(xmlDoc.CreateElement("MenuLink"));
                    linkXmlItem.SetAttribute("Id", xmlParam.GetAttribute("Id"));
                    linkXmlItem.SetAttribute("Title", xmlParam.GetAttribute("Title"));
                    linkXmlItem.SetAttribute("Command", xmlParam.GetAttribute("Command"));
                }
            }

            string doc = TransformXml(xmlDoc, panel);

            panel.LoadDocument(doc);
        }
        /// <summary>
        /// Loads the stylesheet from the common working-area files path, using _Name as both
        /// subfolder and file name (for a name N, N\N.xsl), and writes the output into a string.
        /// Any load or transform error is shown to the user with its stack trace, and an empty
        /// string is returned instead of an exception.
        /// </summary>
        private string TransformXml(XmlDocument XmlDoc, CompanyInfoPanel panel)
        {
            XslCompiledTransform transform = new XslCompiledTransform();

            string transformFile = Path.Combine(
                panel.Gadget.Shell.Context.PathInfo.CommonWorkingAreaFilesPath, _Name, _Name + ".xsl");

            StringWriter strWriter = new StringWriter();
            string doc = "";
            try
            {
                transform.Load(transformFile);
                transform.Transform(XmlDoc, null, strWriter);
                doc = strWriter.ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
            }
            return doc;
        }

        #endregion

        #region Event Management

        /// <summary>
        /// Used for links inside the rendered document; the empty CommandId tells these apart from
        /// option-menu clicks, which carry OptionMenu.
        /// </summary>
        public void Execute(CompanyInfoPanel Panel, string linkCaption, string commandData)
        {
            ExecuteEventArgs args = new ExecuteEventArgs();
            args.LinkCaption = linkCaption;
            args.CommandId = "";
            args.CommandData = commandData;
            _Events.FireEvent("Execute", Panel, args);
        }
        /// <summary>
        /// Raises EndBackgroundLoad for the panel if there are subscribers, closing the pair that
        /// StartBackgroundLoad opens in Run.
        /// </summary>
        public void LoadingComplete(CompanyInfoPanel Panel)
        {
            if (null != EndBackgroundLoad)
                EndBackgroundLoad(Panel);
        }

        #endregion

        #region IPanelGadget Members

        /// <summary>
        /// Sets each field's Value from the company context, then turns the field on only if its
        /// element exists under CompanyInfo in the template configuration, taking that element's
        /// Command attribute when present. Show is only ever set to true here, so when the element
        /// is absent the field keeps its prior Show. Value is filled even for fields that stay
        /// hidden.
        /// </summary>
        public override void Load(IWorkingAreaPanel panel)
        {
            _Events = (EventBroker)_Shell.Services["Events"];
            CompanyInfoPanel companyInfoPanel = (CompanyInfoPanel)panel;

            // try to load template values
            companyInfoPanel.CompanyLogo.Value = _Shell.Context.CompanyInfo.Logo;
            companyInfoPanel.CompanyLogo.Title = _Shell.Context.CompanyInfo.Name;
            if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Logo") != null)
            {
                companyInfoPanel.CompanyLogo.Show = true;
                if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Logo/@Command") != null)
                {
                    companyInfoPanel.CompanyLogo.Command = companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Logo/@Command").Value;
                }
            }

            companyInfoPanel.CompanyName.Value = _Shell.Context.CompanyInfo.Name;
            if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Name") != null)
            {
                companyInfoPanel.CompanyName.Show = true;
                if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Name/@Command") != null)
                {
                    companyInfoPanel.CompanyName.Command = companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Name/@Command").Value;
                }
            }

            companyInfoPanel.CompanyAddress.Value = _Shell.Context.CompanyInfo.Address;
            if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Address") != null)
            {
                companyInfoPanel.CompanyAddress.Show = true;
                if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Address/@Command") != null)
                {
                    companyInfoPanel.CompanyAddress.Command = companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Address/@Command").Value;
                }
            }

            // FiscalNumber goes through ToString, while the other fields are assigned as they are.
            companyInfoPanel.CompanyFiscalNumber.Value = _Shell.Context.CompanyInfo.FiscalNumber.ToString();
            if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalNumber") != null)
            {
                companyInfoPanel.CompanyFiscalNumber.Show = true;
                if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalNumber/@Command") != null)
                {
                    companyInfoPanel.CompanyFiscalNumber.Command = companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalNumber/@Command").Value;
                }
            }

            companyInfoPanel.CompanyFiscalId.Value = _Shell.Context.CompanyInfo.FiscalId;
            if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalId") != null)
            {
                companyInfoPanel.CompanyFiscalId.Show = true;
                if (companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalId/@Command") != null)
                {
                    companyInfoPanel.CompanyFiscalId.Command = companyInfoPanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalId/@Command").Value;
                }
            }
        }

        /// <summary>
        /// Subscribes to the frame's option menu, raises StartBackgroundLoad and then renders
        /// synchronously; EndBackgroundLoad is left to LoadingComplete.
        /// </summary>
        public override void Run(IWorkingAreaPanel panel)
        {
            _Panel = (CompanyInfoPanel)panel;
            _Panel.Frame.ExecuteOptionMenu += new
                PanelFrame.OnExecutionOptionMenu(PanelFrame_ExecuteOptionMenu);

            if (null != StartBackgroundLoad)
                StartBackgroundLoad(panel);

            RunPanel((CompanyInfoPanel)panel);
        }

        public override void ReLoadPanelTemplateConfiguration(string panelName)
        {
            // NOT AVAILABLE
        }

        /// <summary>
        /// Looks for &lt;base path&gt;\N\P.N.xml, with N being _Name and P being
        /// ApplicationPrefix(). If that file is missing, it retries with ApplicationPrefix(""). If
        /// neither file exists, no templates are added. Otherwise the signature is checked with the
        /// prefix actually used before the file is parsed.
        /// </summary>
        public override void LoadPanelTemplatesConfiguration()
        {
            #region Load Panel Configuration

            string appPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();

            string commonWorkingAreaFilesPath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
            string fileName = Path.Combine(commonWorkingAreaFilesPath, _Name, appPrefix + "." + _Name + ".xml");
            if (!File.Exists(fileName))
            {
                appPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");

                string baseWorkingAreaFilesPath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                fileName = Path.Combine(baseWorkingAreaFilesPath, _Name, appPrefix + "." + _Name + ".xml");
            }
            if (File.Exists(fileName))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(fileName, appPrefix);

                XmlDocument fileConfiguration = new XmlDocument();
                fileConfiguration.Load(fileName);
                // Each PanelTemplate needs an Id attribute and a General child with Height, Width,
                // HeightCanGrow and WidthCanGrow. A missing one throws NullReferenceException, and
                // a malformed number or boolean throws FormatException.
                foreach (XmlNode panelItem in fileConfiguration.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate"))
                {
                    string panelId = panelItem.Attributes["Id"].Value;

                    XmlNode xmlParameters = panelItem.SelectSingleNode("General");
                    int height = int.Parse(xmlParameters.Attributes["Height"].Value);
                    int width = int.Parse(xmlParameters.Attributes["Width"].Value);
                    bool heightCanGrow = bool.Parse(xmlParameters.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = bool.Parse(xmlParameters.Attributes["WidthCanGrow"].Value);

                    CompanyInfoPanelTemplate partnerTemplate = new CompanyInfoPanelTemplate();
                    partnerTemplate.PreferredHeight = height;
                    partnerTemplate.PreferredWidth = width;
                    partnerTemplate.HeightCanGrow = heightCanGrow;
                    partnerTemplate.WidthCanGrow = widthCanGrow;

                    partnerTemplate.Name = panelId;
                    // Storing the whole PanelTemplate element is what lets Load and RunPanel
                    // resolve their CompanyInfo/... paths against it.
                    partnerTemplate.AdditionalConfiguration = panelItem;

                    _Templates.Add(partnerTemplate);
                }
            }

            #endregion
        }
        public override event OnStartBackgroundLoad StartBackgroundLoad;
        public override event OnEndBackgroundLoad EndBackgroundLoad;

        public override event OnRaiseException RaiseException;

        #endregion

        #region Private Methods

        /// <summary>
        /// Fires an Execute event with CommandId OptionMenu, using the menu title as caption and
        /// the action as command data.
        /// </summary>
        private void PanelFrame_ExecuteOptionMenu(string title, string action)
        {
            ExecuteEventArgs args = new ExecuteEventArgs();
            args.LinkCaption = title;
            args.CommandId = "OptionMenu";
            args.CommandData = action;
            _Events.FireEvent("Execute", _Panel, args);
        }

        #endregion
    }
}
