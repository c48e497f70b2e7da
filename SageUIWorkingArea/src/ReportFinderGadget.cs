/*
 * Fills a report tree from the template's Reports configuration and shows a preview picture for
 * the selected report. Load hooks tree selection, and Run walks the Reports node recursively,
 * adding folders and report leaves. Each leaf's Tag holds the item's CommandData, and optional
 * image names are recorded per CommandData. On selection, the recorded image or the Tag's second
 * ';' field names a .jpg under a thumbnail folder that is chosen during the first build. Templates
 * come from an XML file that the shell's signature check sees first, and OpenReport strips a
 * bookmark from a command before firing it as an Execute event.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Sage.UI.WorkingArea;

namespace Sage.UI.WorkingArea
{
    //***********************************************************************************
    // Report Finder Gadget
    //***********************************************************************************

    internal class ReportFinderGadget : GenericGadget
    {
        private ReportFinderPanel _Panel = null;
        /// <summary>
        /// Maps a menu item's CommandData to the image name from its Image attribute; filled by
        /// BuildMenuFolder and read on selection.
        /// </summary>
        private IDictionary<string, string> _ReportImages = new Dictionary<string, string>();
        /// <summary>
        /// Chosen once, on the first top-level build, and then kept for later builds and for every
        /// preview path.
        /// </summary>
        private string _ThumbnailCode = "";

        //Data delegates
        public override event OnStartBackgroundLoad StartBackgroundLoad;
        public override event OnEndBackgroundLoad EndBackgroundLoad;
        public override event OnRaiseException RaiseException;

        #region Constructor

        //***********************************************************************************
        // Constructor
        public ReportFinderGadget()
            : base("ReportFinderGadget")
        {
            // Clears the base class's refresh flag for this gadget.
            _SupportsRefresh = false;
        }

        #endregion

        #region IWorkingAreaGadget Members

        public override void Load(IWorkingAreaPanel panel)
        {
            _Panel = (ReportFinderPanel)panel;

            // Selection is hooked at Load, before Run fills the tree.
            _Panel.Reports.AfterSelect += new TreeViewEventHandler(Reports_AfterSelect);
        }

        //***********************************************************************************
        // Reports_AfterSelect
        private void Reports_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string menuItem;
            // Folder nodes get no Tag, so selecting one gives null and clears the preview.
            menuItem = (string)_Panel.Reports.SelectedNode.Tag;

            if (menuItem != null)
            {
                string[] commData = menuItem.Split(';');

                // A Tag with fewer than two ';' fields leaves the preview unchanged.
                if (commData.Length >= 2)
                {
                    string reportImage = "";

                    // An explicit Image attribute takes precedence over the second Tag field.
                    if (_ReportImages.ContainsKey(menuItem))
                    {
                        reportImage = _ReportImages[menuItem];
                    }
                    else
                    {
                        reportImage = commData[1].Trim();
                    }

                    // Example: Tag "R1;Sales " with no Image gives Sales, and the path
                    // <base>\<gadget name>\<thumbnail code>\Sales.jpg.
                    reportImage = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, this._Name, _ThumbnailCode, reportImage + ".jpg");

                    _Panel.SetPreviewPicture(reportImage);
                }
            }
            else
                _Panel.SetPreviewPicture(null);
                
        }

        public override void Run(IWorkingAreaPanel panel)
        {
            // Builds from the panel's Reports node; a null root marks the top level.
            BuildMenuFolder(null, _Panel.AdditionalConfiguration.SelectSingleNode("Reports"));
        }

        #endregion

        #region Menus

        //***********************************************************************************
        // Build Menu Folder
        private void BuildMenuFolder(TreeNode root, XmlNode menuFolder)
        {
            // Only at the top level and only while no code is set: the code comes from the Reports
            // node's ThumbnailCode attribute, or from the application code when that attribute is
            // missing or empty.
            if (root == null && _ThumbnailCode == "")
            {
                if (menuFolder.Attributes["ThumbnailCode"] != null)
                {
                    _ThumbnailCode = menuFolder.Attributes["ThumbnailCode"].Value.ToString();
                }

                if (_ThumbnailCode == "")
                {
                    _ThumbnailCode = _Shell.Context.ApplicationInfo.Code;
                }
            }

            TreeNodeCollection items;

            // Top-level entries go straight into the tree; nested ones go under the folder node
            // that the caller created.
            if (root == null)
                items = _Panel.Reports.Nodes;
            else
                items = root.Nodes;

            #region Processing

            TreeNode Menu;
            TreeNode MenuItem;

            // Every folder must have an Items child. Only Menu, SubMenu and MenuItem children are
            // used, and anything else is skipped.
            foreach (XmlNode itemMenu in menuFolder.SelectSingleNode("Items").ChildNodes)
            {
                switch (itemMenu.Name)
                {
                    case "Menu":
                    case "SubMenu":
                        // Menu and SubMenu both become folder nodes with every '&' removed from
                        // the title and are filled by recursion, so the tree depth follows the XML
                        // nesting.
                        Menu = items.Add(itemMenu.Attributes["Title"].Value.Replace("&", ""));
                        BuildMenuFolder(Menu, itemMenu);
                        break;
                    case "MenuItem":
                        MenuItem = items.Add(itemMenu.Attributes["Title"].Value.Replace("&", ""));
                        // A MenuItem must have CommandData, which becomes the node's Tag and the
                        // key for its image.
                        MenuItem.Tag = itemMenu.Attributes["CommandData"].Value;

                        if (itemMenu.Attributes["Image"] != null)
                        {
                            // Dictionary.Add throws if two items with an Image share the same
                            // CommandData.
                            _ReportImages.Add(itemMenu.Attributes["CommandData"].Value, itemMenu.Attributes["Image"].Value);
                        }
                        break;
                }

            }

            #endregion
        }
        #endregion

        #region Templates
        public override void ReLoadPanelTemplateConfiguration(string panelName)
        {
        }

        public override void LoadPanelTemplatesConfiguration()
        {
            string prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string fullFilePath = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, prefix + "." + _Name + ".xml");

            if (!File.Exists(fullFilePath))
            {
                prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                fullFilePath = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, _Name, prefix + "." + _Name + ".xml");
            }

            // Unlike WebGadget, there is no company-code candidate and no built-in template when
            // no file is found.
            if (File.Exists(fullFilePath))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(fullFilePath, prefix);
                
                XmlDocument configFile = new XmlDocument();
                configFile.XmlResolver = null;
                configFile.Load(fullFilePath);

                // "//PanelTemplate" matches template elements at any depth in the file.
                foreach (XmlNode templateNode in configFile.DocumentElement.SelectNodes("//PanelTemplate"))
                {
                    string templateName = templateNode.Attributes["Id"].Value;
                    XmlNode generalNode = templateNode.SelectSingleNode("General");
                    int preferredHeight = int.Parse(generalNode.Attributes["Height"].Value);
                    int preferredWidth = int.Parse(generalNode.Attributes["Width"].Value);
                    bool heightCanGrow = bool.Parse(generalNode.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = bool.Parse(generalNode.Attributes["WidthCanGrow"].Value);
                    
                    ReportFinderPanelTemplate otemplate = new ReportFinderPanelTemplate();

                    otemplate.PreferredHeight = preferredHeight;
                    otemplate.PreferredWidth = preferredWidth;
                    otemplate.HeightCanGrow = heightCanGrow;
                    otemplate.WidthCanGrow = widthCanGrow;
                    otemplate.Name = templateName;
                    otemplate.AdditionalConfiguration = templateNode;

                    this._Templates.Add(otemplate);
                }
            }
        }
        #endregion

        #region Report Execution

        public void OpenReport(string reportName, string reportCommand)
        {
            // Removes the bookmark from '#' up to, but not including, the next ';' or the end. For
            // example, "Rpt#Part2;X" has '#' at 3 and ';' at 9, so 6 characters are removed,
            // leaving "Rpt;X".
            int bookmarkPos = reportCommand.IndexOf('#');

            if (bookmarkPos >= 0)
            {
                int bookmarkEnd = reportCommand.IndexOf(';', bookmarkPos);
                if (bookmarkEnd < 0) bookmarkEnd = reportCommand.Length;
                reportCommand = reportCommand.Remove(bookmarkPos, bookmarkEnd - bookmarkPos);
            }

            // The gadget itself, not its panel, is the sender here.
            ExecuteEventArgs data = new ExecuteEventArgs();

            data.LinkCaption = reportName;
            data.CommandId = "";
            data.CommandData = reportCommand;

            ((EventBroker)_Shell.Services["Events"]).FireEvent("Execute", this, data); 
	    }
        #endregion
    }
}
