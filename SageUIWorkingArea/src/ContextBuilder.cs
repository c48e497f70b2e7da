/*
 * Edits the working-area layout XML for a WorkingAreaShell: deleting, adding and renaming panels,
 * setting panel parameter values, and reordering panels through customisation dialogs. Each method
 * asks the shell's data adapter for the configuration, which returns the XML text through the out
 * parameter and the path to save to as its return value. The method then parses the text, finds
 * the Page under the WorkingArea whose NavigationBarId equals the theme, changes it and saves to
 * that path. When asked, it reruns the shell on that theme so the change shows. GetPanel turns a
 * gadget name and template name into the registered template whose AdditionalConfiguration
 * supplies parameter defaults and preview data.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace Sage.UI.WorkingArea
{
    /// <summary>
    /// Keeps no layout state between calls; every method reads the configuration again and writes
    /// it back itself.
    /// </summary>
    public class ContextBuilder
    {
        #region variables
        /// <summary>
        /// Source of the data adapter, registered gadgets, company context and the Run call that
        /// redraws a theme.
        /// </summary>
        internal WorkingAreaShell _Shell;
        #endregion

        #region constructor

        /// <summary>
        /// Init Shell Context Builder
        /// </summary>
        /// <param name="shell">Shell</param>
        internal ContextBuilder(WorkingAreaShell shell)
        {
            _Shell = shell;
        }

        #endregion

        #region public methods
        /// <summary>
        /// A panel name as an XPath string literal, so a name with an apostrophe still matches: it
        /// goes between double quotes, and a name with both kinds of quote is joined with concat().
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        /// <summary>
        /// Delete a Panel
        /// </summary>
        /// <param name="theme">Panel Theme</param>
        /// <param name="panel">Panel</param>
        /// <param name="refresh">Refresh</param>
        public void DeletePanel(string theme, string panel, bool refresh)
        {
            // Removes the whole Panel element whose General Name matches; when the page or panel
            // is missing, nothing is saved or rerun.
            string theFile;
            ////-- Request Configuration File, if Local One doesn't exists, 
            ////-- Get the Default File

            string m = _Shell.DataAdapter.RequestConfigurationFile(out theFile);

            //-----------------------------
            if (theFile.Length > 0)
            {
                XmlDocument xmlData = new XmlDocument();
                // LoadXml is used because the adapter hands back content, not a path; empty
                // content was already skipped by the length check.
                xmlData.LoadXml(theFile);

                XmlNode xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + theme + "']/Pages/Page");
                if (xmlPage != null)
                {
                    //-- Get the Panel corresponding to filter
                    if (xmlPage.SelectSingleNode("Panel/General[@Name=" + XPathLiteral(panel) + "]") != null)
                    {
                        XmlNode xmlPanel = xmlPage.SelectSingleNode("Panel/General[@Name=" + XPathLiteral(panel) + "]");
                        // The name lives on the General child, so its parent Panel is what gets
                        // removed, together with its accesses and parameters.
                        xmlPage.RemoveChild(xmlPanel.ParentNode);
                        xmlData.Save(m);
                        if (refresh) { _Shell.Run(theme, true); }
                    }
                }
            }
        }

        /// <summary>
        /// Add a Panel
        /// </summary>
        /// <param name="theme">WorkingArea ViewId</param>
        /// <param name="gadget">Gadget</param>
        /// <param name="panel">Panel Type</param>
        /// <param name="name">Panel Name</param>
        /// <param name="refresh">Refresh</param>
        public void AddPanel(string theme, string gadget, string panel, string name, bool refresh)
        {
            // Appends a Panel containing General (Name, Gadget, PanelTemplate), an Accesses node
            // allowing the group Everyone, and a Parameters node seeded from the template's
            // dataset command. Nothing is written when the page or the template is not found.
            string theFile;
            ////-- Request Configuration File, if Local One doesn't exists, 
            ////-- Get the Default File

            string m = _Shell.DataAdapter.RequestConfigurationFile(out theFile);

            //-----------------------------
            if (theFile.Length > 0)
            {
                XmlDocument xmlData = new XmlDocument();
                xmlData.LoadXml(theFile);

                XmlNode xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + theme + "']/Pages/Page");

                if (xmlPage != null)
                {
                    IWorkingAreaPanelTemplate pnl = GetPanel(gadget, panel);

                    if (pnl != null)
                    {
                        XmlElement nodePanel = (XmlElement)xmlPage.AppendChild(xmlData.CreateElement("Panel"));

                        XmlElement nodeGeneral = (XmlElement)nodePanel.AppendChild(xmlData.CreateElement("General"));
                        nodeGeneral.SetAttribute("Name", name);
                        nodeGeneral.SetAttribute("Gadget", gadget);
                        nodeGeneral.SetAttribute("PanelTemplate", panel);

                        XmlElement nodeAccesses = (XmlElement)nodePanel.AppendChild(xmlData.CreateElement("Accesses"));
                        XmlElement nodeGP = (XmlElement)nodeAccesses.AppendChild(xmlData.CreateElement("AllowedGroups"));
                        XmlElement nodeAccess = (XmlElement)nodeGP.AppendChild(xmlData.CreateElement("Group"));
                        nodeAccess.SetAttribute("Name", "Everyone");

                        // Prefers the DataSet whose Id equals the company's client data provider
                        // and falls back to the first DataSet, so a provider-specific parameter
                        // list wins when there is one.
                        XmlNode nodeDS = pnl.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='" + _Shell.Context.CompanyInfo.ClientDataProvider.ToString() + "']/Command");
                        if (nodeDS == null) nodeDS = pnl.AdditionalConfiguration.SelectSingleNode("DataSet/Command");
                        // A Parameters node is written only when that command defines Parameters.
                        if ((nodeDS != null) && (nodeDS.SelectSingleNode("Parameters") != null))
                        {
                            XmlElement nodeParams = (XmlElement)nodePanel.AppendChild(xmlData.CreateElement("Parameters"));

                            XmlElement nodeParam;
                            string value;
                            foreach (XmlNode node in nodeDS.SelectNodes("Parameters/Parameter"))
                            {
                                nodeParam = (XmlElement)nodeParams.AppendChild(xmlData.CreateElement("Parameter"));
                                nodeParam.SetAttribute("Name", node.Attributes["Name"].Value);
                                value = "";
                                // Each Parameter must carry Name, ValueMultiplicity and ValueType
                                // attributes. A "unique" parameter whose type contains "integer"
                                // in any case starts at "0"; everything else starts empty. For
                                // example, unique with Integer gives "0", and unique with String
                                // gives "".
                                if (node.Attributes["ValueMultiplicity"].Value == "unique")
                                {
                                    if (node.Attributes["ValueType"].Value.ToLower().Contains("integer"))
                                        value = "0";
                                }
                                nodeParam.SetAttribute("Value", value);
                            }
                        }

                        xmlData.Save(m);
                        if (refresh) { _Shell.Run(theme, true); }
                    }
                }
            }
        }

        /// <summary>
        /// Change Panel Name at specific WorkingArea
        /// </summary>
        /// <param name="theme">WorkingArea ViewId</param>
        /// <param name="name">Old Panel Name</param>
        /// <param name="newName">New Panel Name</param>
        public void PanelName(string theme, string name, string newName, bool refresh)
        {
            // Changes the Name attribute of the first panel whose General Name equals name;
            // nothing is saved or rerun when no panel has that name.
            string theFile;
            ////-- Request Configuration File, if Local One doesn't exists, 
            ////-- Get the Default File

            string m = _Shell.DataAdapter.RequestConfigurationFile(out theFile);

            //-----------------------------
            if (theFile.Length > 0)
            {
                XmlDocument xmlData = new XmlDocument();
                xmlData.LoadXml(theFile);

                XmlNode xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + theme + "']/Pages/Page");
                if (xmlPage != null)
                {
                    //-- Get the Panel corresponding to filter
                    if (xmlPage.SelectSingleNode("Panel/General[@Name=" + XPathLiteral(name) + "]") != null)
                    {
                        xmlPage.SelectSingleNode("Panel/General[@Name=" + XPathLiteral(name) + "]").Attributes["Name"].Value = newName;
                        xmlData.Save(m);
                        if (refresh) { _Shell.Run(theme, true); }
                    }
                }
            }
        }

        /// <summary>
        /// Change Panel Parameter Attributes at specific WorkingArea
        /// </summary>
        /// <param name="theme">WorkingArea ViewId</param>
        /// <param name="panel">Panel Name</param>
        public void PanelParameter(string theme, string panel, string parameter, string value, bool refresh)
        {
            // Sets Value on the named Parameter inside the panel's Parameters node. The file is
            // saved, and the shell rerun, whenever the page exists, whether or not a panel
            // matched.
            string theFile;
            ////-- Request Configuration File, if Local One doesn't exists, 
            ////-- Get the Default File

            string m = _Shell.DataAdapter.RequestConfigurationFile(out theFile);

            //-----------------------------
            if (theFile.Length > 0)
            {
                XmlDocument xmlData = new XmlDocument();
                xmlData.LoadXml(theFile);

                XmlNode xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + theme + "']/Pages/Page");
                if (xmlPage != null)
                {
                    //-- Get the Panel corresponding to filter
                    if (xmlPage.SelectSingleNode("Panel/General[@Name=" + XPathLiteral(panel) + "]") != null)
                    {
                        //-- Change Filter Value
                        XmlNode xmlPanel = xmlPage.SelectSingleNode("Panel/General[@Name=" + XPathLiteral(panel) + "]");
                        xmlPanel.ParentNode.SelectSingleNode("Parameters/Parameter[@Name='" + parameter + "']").Attributes["Value"].Value = value;

                    }
                    xmlData.Save(m);
                    if (refresh) { _Shell.Run(theme, true); }
                }
            }
        }

        /// <summary>
        /// Customize WorkingArea View
        /// </summary>
        /// <param name="theme">WorkingArea ViewId</param>
        public void Edit(string theme)
        {
            // Loads the theme page's panels into the CustomizeTheme dialog. On OK, the page's
            // children are rebuilt in the dialog's tree order and the shell is rerun.
            string theFile;
            ////-- Request Configuration File, if Local One doesn't exists, 
            ////-- Get the Default File

            string m = _Shell.DataAdapter.RequestConfigurationFile(out theFile);

            if (theFile.Length > 0)
            {
                // The dialog is created only when there is content and receives this builder.
                CustomizeTheme customize = new CustomizeTheme(this);

                //-----------------------------        

                XmlDocument xmlData = new XmlDocument();
                xmlData.LoadXml(theFile);

                XmlNode xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + theme + "']/Pages/Page");
                if (xmlPage != null)
                {

                    IWorkingAreaPanelTemplate p;

                    XmlNode xmlPanel;
                    System.Windows.Forms.TreeNode tn;
                    int i = 0;

                    customize.WorkingArea = theme;

                    string f, g;
                    string imageFile;
                    XmlNode xmlOrg;

                    foreach (XmlNode node in xmlPage.SelectNodes("Panel"))
                    {
                        // Each Panel needs a General child with PanelTemplate, Gadget and Name
                        // attributes.
                        xmlPanel = node.SelectSingleNode("General");

                        f = xmlPanel.Attributes["PanelTemplate"].Value;
                        g = xmlPanel.Attributes["Gadget"].Value;
                        p = GetPanel(g, f);

                        if (p != null)
                        {
                            // The key has the form gadget.template.index; for example, the first
                            // resolved panel of gadget "Reports" with template "Finder" gets
                            // "Reports.Finder.0". The index counts only resolved panels, so two
                            // panels of the same type still get different keys. Panels whose
                            // template is not found get no entry, so they are left out when the
                            // page is rebuilt.
                            f = g + "." + f + "." + i.ToString();
                            customize._Panels.Add(f, node);

                            xmlOrg = p.AdditionalConfiguration.SelectSingleNode("General");

                            imageFile = "";
                            if (xmlOrg.Attributes["Thumbnail"] != null)
                            {
                                // The thumbnail is looked up in a subfolder named after the
                                // gadget, next to the configuration file, with .jpg added when no
                                // extension is given. For example, cfg\a.xml with gadget G and
                                // Thumbnail "pic" gives cfg\G\pic.jpg.
                                imageFile = Path.Combine(Path.GetDirectoryName(m) ,  g, xmlOrg.Attributes["Thumbnail"].Value);
                                if (Path.GetExtension(imageFile) == "") imageFile = imageFile + ".jpg";
                            }

                            tn = customize.listTreeView.Nodes.Add(f, xmlPanel.Attributes["Name"].Value);
                            // Packs width, height, width-can-grow, height-can-grow, the thumbnail
                            // path and Category into one comma-separated string, in that order.
                            // For example: "2,1,True,False,cfg\G\pic.jpg,Sales". The template's
                            // General node must have a Category attribute.
                            tn.Tag = p.PreferredWidth.ToString() + ","
                                + p.PreferredHeight.ToString() + "," + p.WidthCanGrow.ToString() + ","
                                + p.HeightCanGrow.ToString()
                                + "," + imageFile
                                + "," + xmlOrg.Attributes["Category"].Value;
                                                       
                            i++;
                        }
                    }

                    // The first node is selected and previewed only when at least one panel
                    // resolved.
                    if (customize.listTreeView.Nodes.Count > 0)
                    {
                        customize.listTreeView.SelectedNode = customize.listTreeView.Nodes[0];
                        customize.listTreeView.Focus();
                        customize.PreviewPage();
                    }

                    // The dialog receives the save path, the page node and the document once its
                    // tree is filled.
                    customize.FileName = m;
                    customize.xmlPage = xmlPage;
                    customize.xmlDoc = xmlData;
                    if (customize.ShowDialog() == DialogResult.OK)
                    {
                        // Id and Name are read first because RemoveAll strips attributes as well
                        // as children; both are then restored.
                        string Id = xmlPage.Attributes["Id"].Value;
                        string Name = xmlPage.Attributes["Name"].Value;
                        xmlPage.RemoveAll();
                        XmlAttribute x;
                        x = xmlData.CreateAttribute("Id");
                        x.Value = Id;
                        xmlPage.Attributes.Append(x);
                        x = xmlData.CreateAttribute("Name");
                        x.Value = Name;
                        xmlPage.Attributes.Append(x);
                        XmlNode xNode;
                        foreach (System.Windows.Forms.TreeNode node in customize.listTreeView.Nodes)
                        {
                            // The original Panel nodes collected above are appended in tree order,
                            // so whatever was changed on them through the dialog is saved with
                            // them.
                            customize._Panels.TryGetValue(node.Name, out xNode);
                            xmlPage.AppendChild(xNode);
                        }
                        xmlData.Save(m);
                        _Shell.Run(theme, true);
                    }
                    customize.Dispose();
                }
            }
        }

        /// <summary>
        /// Customize WorkingArea Home Page
        /// </summary>
        public void Edit()
        {
            // Shows the Customize dialog with one tree node per WorkingArea NavigationBarId found
            // under WorkingAreas.
            string m;
            string theFile;
            ////-- Request Configuration File, if Local One doesn't exists, 
            ////-- Get the Default File

            m = _Shell.DataAdapter.RequestConfigurationFile(out theFile);
            if ((theFile != null) && (theFile.Length > 0))
            {
                // When the adapter returns the "_ERROR_" marker, the method throws before any
                // parsing or dialog.
                if (theFile == "_ERROR_")
                {
                    ConfigurationException ex = new ConfigurationException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorInvalidCustomizationChecksum));
                    throw ex;
                }

                //------------------------------
                //-------Init XML File
                XmlDocument xmlData = new XmlDocument();
                xmlData.LoadXml(theFile);
                //-----------------------------

                //-------Load Info Configuration
                XmlNode xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas");

                if (xmlPage != null)
                {
                    Customize customize = new Customize(this);

                    foreach (XmlNode node in xmlPage.SelectNodes("WorkingArea"))
                    {
                        customize.listTreeView.Nodes.Add(node.Attributes["NavigationBarId"].Value);
                    }

                    if (customize.ShowDialog() == DialogResult.OK)
                    {

                    }
                    customize.Dispose();

                }
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Searches the registered gadgets for an exact, case-sensitive key match, then that
        /// gadget's templates for the template key. Null is returned when either is missing. The
        /// search stops at the first matching gadget whether or not the template was found there.
        /// </summary>
        internal IWorkingAreaPanelTemplate GetPanel(string gadget, string panelTemplate)
        {
            IWorkingAreaPanelTemplate p = null;

            System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, IWorkingAreaGadget>> pa;
            pa = _Shell.Gadgets.GetEnumeratorDictionary();

            while (pa.MoveNext())
            {
                if (pa.Current.Key.Equals(gadget))
                {
                    System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, IWorkingAreaPanelTemplate>> pat;
                    pat = pa.Current.Value.PanelTemplates.GetEnumeratorDictionary();

                    while (pat.MoveNext())
                    {
                        if (pat.Current.Key.Equals(panelTemplate))
                        {
                            p = pat.Current.Value;
                            break;
                        }
                    }
                    break;
                }
            }
            return p;
        }

        #endregion
    }
}
