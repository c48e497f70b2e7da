/*
 * Shows a panel of favourite shortcuts in a list view and keeps it in step with one panel's
 * Favorites node in the layout XML file. Items arrive through LoadFavorite, which only displays
 * them, or AddFavorite, which displays them and also appends them to the file. They come from
 * files dropped from the desktop, from dragged FavoritesItem objects, or from other callers. Each
 * item's Tag holds its command and its ToolTipText holds its image file name. Rename, delete,
 * drag-move, view style and icon size changes all end in SaveFavoritesToXML, which rewrites the
 * panel's whole Favorites node from the current list. Shell must be set before any of this runs,
 * because paths and the theme come from it, while _Name and _Template choose which panel node in
 * the file belongs to this control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;

namespace Sage.UI.WorkingArea
{
    internal partial class FavoritesPanelContainer : UserControl
    {
        #region Events
        #region OnExecute
        /// <summary>
        /// Handler signature for Execute: the item's caption and its stored command string.
        /// </summary>
        public delegate void OnExecute(string linkCaption, string commandData);
        /// <summary>
        /// Raised by a double click on any item whose Tag lacks the FILEDROP prefix; it is invoked
        /// directly, so a subscriber is expected to be attached before such an item can be opened.
        /// </summary>
        public event OnExecute Execute;
        #endregion
        #endregion

        #region variables
        private IContainer components = null;
        /// <summary>
        /// Shared large icon list that every item's ImageIndex points into; SetIconSize refills it
        /// in the same order so those indexes stay valid, and the small list is copied from it.
        /// </summary>
        private System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
        /// <summary>
        /// Assigned through the Shell property; image paths, the layout file name, the theme and
        /// the gradient colours are all read through it.
        /// </summary>
        private IShell _Shell = null;
        /// <summary>
        /// Must equal the Name attribute of a panel's General node in the layout file, or no
        /// favourite is ever appended or saved.
        /// </summary>
        public string _Name = "";
        /// <summary>
        /// Must equal that General node's PanelTemplate attribute as well; a panel with the same
        /// name but another template is left untouched.
        /// </summary>
        public string _Template = "";
        /// <summary>
        /// Prefix put on the Tag of items whose command is a file path, so a double click starts
        /// the file instead of raising Execute; SaveFavoritesToXML strips it, so the file only ever
        /// holds the raw path.
        /// </summary>
        private const string FILEDROP = "FILE:\\";
        /// <summary>
        /// Win32 list-view message that places an item at a point; it is sent with the item index
        /// as wParam and a POINT as lParam.
        /// </summary>
        private const Int32 LVM_SETITEMPOSITION32 = 0x1031;
        
        /// <summary>
        /// SendMessage declared with lParam as a ref Point, so the coordinates are marshalled as a
        /// POINT structure.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, ref System.Drawing.Point lParam);

        #endregion

        #region constructor
        /// <summary>
        /// InitializeComponent must run first because it creates the list view. The large list then
        /// gets 32x32 images with the 255,0,255 colour as its transparent key, and label editing is
        /// switched on so RenameFavorite can work.
        /// </summary>
        public FavoritesPanelContainer()
        {
            InitializeComponent();
            imageList.ImageSize = new Size(32, 32);
            imageList.TransparentColor = Color.FromArgb(255, 0, 255);
            FavoritesListView.LargeImageList = imageList;
            FavoritesListView.LabelEdit = true;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Only changes the image list size; unlike SetIconSize it neither refills the images nor
        /// rewrites the layout file.
        /// </summary>
        public void ImageSize(int width, int height)
        {
            imageList.ImageSize = new Size(width, height);
        }

        /// <summary>
        /// Any value other than "small", compared case-insensitively, selects the large view; false
        /// is passed so the layout file is not rewritten.
        /// </summary>
        public void ViewStyle(string viewStyle)
        {
            if (viewStyle.ToLower() == "small") 
                    SetSmallIconView(false);
            else    SetLargeIconView(false);
        }
        #endregion

        #region public properties
        /// <summary>
        /// Setting the shell also copies the application's panel gradient colours onto the list
        /// view, so the value is dereferenced at once and cannot be null.
        /// </summary>
        public IShell Shell
        {
            get { return _Shell; }
            set 
            { 
                _Shell = value;
                FavoritesListView.GradientTop = _Shell.Context.ApplicationInfo.GradientTopPanel;
                FavoritesListView.GradientBottom = _Shell.Context.ApplicationInfo.GradientBottomPanel;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns the icon the OS associates with the file, as a bitmap; null comes back when no
        /// icon is found or extraction throws, for example on a missing path.
        /// </summary>
        private System.Drawing.Image GetIcon(string file)
        {
            System.Drawing.Image image;
            System.Drawing.Icon icon;
            try
            {
                icon = System.Drawing.Icon.ExtractAssociatedIcon(file);
                if (icon != null)
                {
                    image = icon.ToBitmap();
                    return image;
                }
                else return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Adds an item to the list only, without touching the file. A command containing a
        /// backslash counts as a path and is skipped silently if that file does not exist. With an
        /// image name, the picture is loaded from the image folder; without one, the file's
        /// associated icon is used and the Tag gets the FILEDROP prefix. Any exception drops the
        /// item without a message.
        /// </summary>
        internal void LoadFavorite(string text, string image, string command)
        {
            System.Drawing.Image im = null;
            try
            {
                if (command.Contains("\\"))
                    if (!System.IO.File.Exists(command)) return;

                if (image.Length > 0)
                {
                    string i = System.IO.Path.Combine(_Shell.Context.PathInfo.ImageFilesPath, image);
                    if (System.IO.File.Exists(i))
                        im = System.Drawing.Image.FromFile(i);
                }
                else
                {
                    im = GetIcon(command);
                    // Only the local copy changes, so callers such as AddFavorite still hold and
                    // save the unprefixed command.
                    command = FILEDROP + command;
                }

                // An item whose image was added shows it, the last in the list; one without an
                // image shows none (-1).
                if (im != null)
                    imageList.Images.Add(im, Color.FromArgb(255, 0, 255));

                ListViewItem content = new ListViewItem(text, im != null ? imageList.Images.Count - 1 : -1);
                // Tag feeds both the double click and the save; ToolTipText keeps the image file
                // name so SaveFavoritesToXML can write it back unchanged.
                content.Tag = command;
                content.ToolTipText = image;
                FavoritesListView.Items.Add(content);
            }
            catch { }
        }

        /// <summary>
        /// For an item that carries an icon but no image file, the icon is first written as a new
        /// GUID-named PNG in the image folder. That way the saved favourite names an image file
        /// that LoadFavorite can read later.
        /// </summary>
        public void AddFavorite(FavoritesItem favorite)
        {
            if ((favorite.Icon != null) && (favorite.ImageFile.Length == 0))
            {
                favorite.ImageFile = Guid.NewGuid().ToString() + ".png";
                favorite.Icon.Save(System.IO.Path.Combine(_Shell.Context.PathInfo.ImageFilesPath, favorite.ImageFile), System.Drawing.Imaging.ImageFormat.Png);
            }
            AddFavorite(favorite.Text, favorite.ImageFile, favorite.Command);
        }

        /// <summary>
        /// Display comes first and the file append second; the append runs even when LoadFavorite
        /// returned early for a missing path or after an exception.
        /// </summary>
        public void AddFavorite(string text, string image, string command)
        {
            LoadFavorite(text, image, command);
            AddFavoriteToXML(text, image, command);
        }

        /// <summary>
        /// Uses localised confirmation text; only a Yes removes the item and rewrites the file. The
        /// item's image stays in the image list.
        /// </summary>
        internal void RemoveFavorite(ListViewItem item)
        {
            string advice = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.DeleteFavoriteAdvice);
            string title = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.DeleteFavorite);
            if (MessageBox.Show(advice, title, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                FavoritesListView.Items.Remove(item);
                SaveFavoritesToXML();
            }
        }

        /// <summary>
        /// MultiSelect is off in the designer, so the first selected item is the only one.
        /// </summary>
        internal void DeleteFavorite()
        {
            if (FavoritesListView.SelectedItems.Count > 0)
            {
                ListViewItem item = FavoritesListView.SelectedItems[0];
                if (item != null)
                    RemoveFavorite(item);
            }
        }

        /// <summary>
        /// The new text is applied and saved by FavoritesListView_AfterLabelEdit once editing ends.
        /// </summary>
        internal void RenameFavorite()
        {
            if (FavoritesListView.SelectedItems.Count > 0)
            {
                ListViewItem item = FavoritesListView.SelectedItems[0];
                if (item != null)
                    item.BeginEdit();
            }
        }

        /// <summary>
        /// A save value of false applies the style without rewriting the layout file.
        /// </summary>
        internal void SetLargeIconView(bool save)
        {
            FavoritesListView.View = View.LargeIcon;
            if (save) SaveFavoritesToXML();
        }

        internal void SetSmallIconView(bool save)
        {
            FavoritesListView.View = View.SmallIcon;
            // The 16x16 small list is built only the first time this view is chosen, from the
            // large images present at that moment and in the same order, so item indexes match.
            if (FavoritesListView.SmallImageList == null)
            {
                ImageList i = new ImageList();
                i.ImageSize = new Size(16, 16);
                i.TransparentColor = Color.FromArgb(255, 0, 255);
                foreach (Image image in imageList.Images)
                {
                    i.Images.Add(image, Color.FromArgb(255, 0, 255));
                }
                FavoritesListView.SmallImageList = i;
            }
            if (save) SaveFavoritesToXML();
        }

        /// <summary>
        /// Copies every image into a temporary list at the new size, clears the shared list and
        /// adds the copies back in order, so image indexes are kept. The save then writes the new
        /// size as the Favorites node's Width and Height.
        /// </summary>
        internal void SetIconSize(int size)
        {
            //backup
            ImageList c = new ImageList();
            c.ImageSize = new Size(size, size);
            c.TransparentColor = Color.FromArgb(255, 0, 255);
            Image img;
            foreach (object x in imageList.Images)
            {
                img = (Image)x;
                c.Images.Add(img, Color.FromArgb(255, 0, 255));
            }

            imageList.ImageSize = new Size(size, size);
            imageList.Images.Clear();
            foreach (object x in c.Images)
            {
                img = (Image)x;
                imageList.Images.Add(img, Color.FromArgb(255, 0, 255));
            }

            SaveFavoritesToXML();
        }

        /// <summary>
        /// Uses the first selected item. A FILEDROP tag is stripped and the path started through
        /// its file association; any other tag goes to Execute with the caption and command.
        /// </summary>
        private void FavoritesListView_DoubleClick(object sender, EventArgs e)
        {
            ListViewItem item = FavoritesListView.SelectedItems[0];
            if (item != null)
            {
                string command = item.Tag.ToString();
                if (command.StartsWith(FILEDROP))
                    Process.Start(command.Remove(0, FILEDROP.Length), "");
                else Execute(item.Text.ToString(), item.Tag.ToString());
            }
        }

        private void FavoritesListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete takes the same confirmation and save path as DeleteFavorite.
            if (e.KeyCode == Keys.Delete)
            {
                if (FavoritesListView.SelectedItems.Count > 0)
                {
                    ListViewItem item = FavoritesListView.SelectedItems[0];
                    if (item != null)
                        RemoveFavorite(item);
                }
            }
        }

        /// <summary>
        /// Builds the name from the sub code (or the code when the sub code is empty), then
        /// ".WorkingAreaShell", then "." plus the company code when present, then ".xml". For
        /// example, code "ABC", no sub code and company "C1" gives ABC.WorkingAreaShell.C1.xml in
        /// the custom folder. If that file is missing, ABC.WorkingAreaShell.xml is tried, built
        /// from the code only. An empty string is returned if neither exists, and the save methods
        /// then do nothing.
        /// </summary>
        public string RequestConfigurationFileName()
        {
            string fileName = _Shell.Context.ApplicationInfo.SubCode != "" ? _Shell.Context.ApplicationInfo.SubCode :  _Shell.Context.ApplicationInfo.Code;
            fileName += ".WorkingAreaShell";
            fileName += (_Shell.Context.CompanyInfo.Code != "" ? "." + _Shell.Context.CompanyInfo.Code : "");
            fileName += ".xml";
            //-- Check Custom Local File First
            string theFile = System.IO.Path.Combine(_Shell.Context.PathInfo.CustomWorkingAreaFilesPath , fileName);
            if (!System.IO.File.Exists(theFile))
            {
                //-- No custom Local File, checking Custom file with no common company
                fileName = _Shell.Context.ApplicationInfo.Code;
                fileName += ".WorkingAreaShell.xml";
                theFile = System.IO.Path.Combine(_Shell.Context.PathInfo.CustomWorkingAreaFilesPath, fileName);
                if (System.IO.File.Exists(theFile))
                    return theFile;
                else return string.Empty;
            }
            else return theFile;
        }

        /// <summary>
        /// Appends one FavoriteItem with Text, Command and Image attributes to this panel's
        /// Favorites node, then saves the file. Nothing is written when the file, the page, a panel
        /// with matching name and template, or its Favorites node is missing.
        /// </summary>
        private void AddFavoriteToXML(string text, string image, string command)
        {
            string wArea = _Shell.Theme;
            //--Read From File
            string theFile = RequestConfigurationFileName();

            if (System.IO.File.Exists(theFile))
            {
                XmlDocument xmlData = new XmlDocument();
                xmlData.Load(theFile);
                //------------------------------
                //-- Get Working Area for actual theme
                XmlNode xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + wArea + "']/Pages/Page");
                // A theme without a working area of its own falls back to the working area whose
                // NavigationBarId is Default.
                if (xmlPage == null)
                {
                    wArea = "Default";
                    xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + wArea + "']/Pages/Page");
                }

                if (xmlPage != null)
                {
                    if (xmlPage.SelectSingleNode("Panel/General[@Name='" + _Name + "']") != null)
                    {
                        XmlNode xmlPanel = xmlPage.SelectSingleNode("Panel/General[@Name='" + _Name + "']");
                        if (xmlPanel.Attributes["PanelTemplate"].Value == _Template)
                        {
                            XmlNode nodeFavorites = xmlPanel.ParentNode.SelectSingleNode("Favorites");
                            if (nodeFavorites != null)
                            {
                                XmlNode nodeFavorite = xmlData.CreateNode(XmlNodeType.Element, "FavoriteItem", "");
                                XmlAttribute xmlAttribute;
                                xmlAttribute = xmlData.CreateAttribute("Text");
                                xmlAttribute.Value = text;
                                nodeFavorite.Attributes.Append(xmlAttribute);
                                xmlAttribute = xmlData.CreateAttribute("Command");
                                xmlAttribute.Value = command;
                                nodeFavorite.Attributes.Append(xmlAttribute);
                                xmlAttribute = xmlData.CreateAttribute("Image");
                                xmlAttribute.Value = image;
                                nodeFavorite.Attributes.Append(xmlAttribute);
                                nodeFavorites.AppendChild(nodeFavorite);
                                xmlData.Save(theFile);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the panel's Favorites node from scratch, using the same lookup as
        /// AddFavoriteToXML and doing nothing under the same missing-node cases. Width, Height and
        /// ViewIcon come from the image list and view, followed by one FavoriteItem per list item.
        /// </summary>
        private void SaveFavoritesToXML()
        {
            string wArea = _Shell.Theme;
            //--Read From File
            string theFile = RequestConfigurationFileName();
            
            if (System.IO.File.Exists(theFile))
            {
                XmlDocument xmlData = new XmlDocument();
                xmlData.Load(theFile);

                XmlNode xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + wArea + "']/Pages/Page");
                if (xmlPage == null)
                {
                    wArea = "Default";
                    xmlPage = xmlData.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + wArea + "']/Pages/Page");
                }

                if (xmlPage != null)
                {
                    if (xmlPage.SelectSingleNode("Panel/General[@Name='" + _Name + "']") != null)
                    {
                        XmlNode xmlPanel = xmlPage.SelectSingleNode("Panel/General[@Name='" + _Name + "']");
                        if (xmlPanel.Attributes["PanelTemplate"].Value == _Template)
                        {
                            XmlNode nodeFavorites = xmlPanel.ParentNode.SelectSingleNode("Favorites");
                            if (nodeFavorites != null)
                            {
                                // RemoveAll drops attributes as well as children, which is why
                                // Width, Height and ViewIcon are created again below.
                                nodeFavorites.RemoveAll();
                                XmlAttribute x = xmlData.CreateAttribute("Width");
                                x.Value = imageList.ImageSize.Width.ToString();
                                nodeFavorites.Attributes.Append(x);
                                x = xmlData.CreateAttribute("Height");
                                x.Value = imageList.ImageSize.Height.ToString();
                                nodeFavorites.Attributes.Append(x);
                                x = xmlData.CreateAttribute("ViewIcon");
                                if (FavoritesListView.View == View.SmallIcon)
                                    x.Value = "small";
                                else x.Value = "large";
                                nodeFavorites.Attributes.Append(x);
                                XmlNode nodeFavorite;
                                string command;
                                // Items are written in collection order; the screen positions set
                                // by a drag are not part of what is stored.
                                foreach (ListViewItem item in FavoritesListView.Items)
                                {
                                    nodeFavorite = xmlData.CreateNode(XmlNodeType.Element, "FavoriteItem", "");
                                    x = xmlData.CreateAttribute("Text");
                                    x.Value = item.Text;
                                    nodeFavorite.Attributes.Append(x);
                                    command = item.Tag.ToString();
                                    // The raw path is stored; LoadFavorite adds the prefix again
                                    // when the Image attribute is empty.
                                    if (command.StartsWith(FILEDROP))
                                        command = command.Remove(0, FILEDROP.Length);
                                    x = xmlData.CreateAttribute("Command");
                                    x.Value = command;
                                    nodeFavorite.Attributes.Append(x);
                                    x = xmlData.CreateAttribute("Image");
                                    x.Value = item.ToolTipText;
                                    nodeFavorite.Attributes.Append(x);
                                    nodeFavorites.AppendChild(nodeFavorite);
                                }
                                xmlData.Save(theFile);
                            }
                        }
                    }
                }
            }
        }

        private void FavoritesListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ListViewItem item = (ListViewItem)e.Item;
            // The item travels under its type name as a format string, which DragEnter and
            // DragDrop use to tell an internal move apart from files and FavoritesItem objects.
            FavoritesListView.DoDragDrop(new DataObject("System.Windows.Forms.ListViewItem", item), DragDropEffects.Move);
        }

        /// <summary>
        /// Checks in priority order. An existing first dropped file or a FavoritesItem allows Copy,
        /// an item from this list allows Move, and anything else gets None. Only the first file of
        /// a multi-file drop is looked at.
        /// </summary>
        private void FavoritesListView_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] file = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (System.IO.File.Exists(file[0]))
                    e.Effect = DragDropEffects.Copy;
            }
            else
                if (e.Data.GetDataPresent(typeof(FavoritesItem)))
                    e.Effect = DragDropEffects.Copy;
            else
                if (e.Data.GetDataPresent("System.Windows.Forms.ListViewItem"))
                    e.Effect = DragDropEffects.Move;
            else e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// A dropped file becomes a favourite named after the file with no image, so its associated
        /// icon is used. A FavoritesItem goes through the overload that saves its icon. An item
        /// from this list is moved to the drop point and the list saved. Every exception is
        /// swallowed.
        /// </summary>
        private void FavoritesListView_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] file = (string[])e.Data.GetData(DataFormats.FileDrop);
                    if (System.IO.File.Exists(file[0]))
                    {
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(file[0]);
                        string name;
                        // The comparison is done upper-case so any casing of .lnk matches, and the
                        // four characters removed are that extension; for example, "Report.lnk"
                        // becomes "Report".
                        if (fileInfo.Extension.ToUpper() == ".LNK")
                            name = fileInfo.Name.Remove(fileInfo.Name.Length - 4);
                        else name = fileInfo.Name;
                        AddFavorite(name, "", file[0]);
                    }
                }
                else if (e.Data.GetDataPresent(typeof(FavoritesItem)))
                    AddFavorite((FavoritesItem)e.Data.GetData(typeof(FavoritesItem)));
                else
                    if (e.Data.GetDataPresent("System.Windows.Forms.ListViewItem"))
                {
                    // BeginUpdate and EndUpdate make the move redraw once.
                    FavoritesListView.BeginUpdate();
                    ListViewItem item = (ListViewItem)e.Data.GetData("System.Windows.Forms.ListViewItem");
                    // e.X and e.Y are screen coordinates, turned into the list view's own to get the
                    // item's new position.
                    System.Drawing.Point p = FavoritesListView.PointToClient(new System.Drawing.Point(e.X, e.Y));
                    SendMessage(FavoritesListView.Handle, LVM_SETITEMPOSITION32, item.Index, ref p);
                    FavoritesListView.EndUpdate();
                    SaveFavoritesToXML();
                }
            }
            catch{}
        }

        private void FavoritesListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null label means the edit was cancelled and an empty one is refused, so the item
            // keeps its old text and nothing is saved.
            if (e.Label == null || e.Label.Length == 0)
                e.CancelEdit = true;
            else
            {
                ListViewItem item = FavoritesListView.SelectedItems[0];
                // AfterLabelEdit fires before the list view commits the label, so the text is set
                // here explicitly; otherwise the save would write the old name.
                item.Text = e.Label;
                SaveFavoritesToXML();
            }
        }
        #endregion
    }
}
