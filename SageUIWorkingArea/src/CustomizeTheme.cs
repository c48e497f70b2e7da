/*
 * Lays out a workspace page's panels. The tree view holds one node per panel, and each node's Tag
 * is a comma-separated size-and-thumbnail record, while _Panels maps the node's Name to the
 * panel's XML element. Every change to the list (add, delete, move up or down) calls PreviewPage,
 * which clears the two-column occupancy matrix and places the panels again, in list order, on a
 * first-fit grid. Selecting a node or clicking its preview goes through SelectPanel, which
 * highlights the preview and shows the panel's size and category. Adding appends a new Panel
 * element under xmlPage, so xmlPage, xmlDoc and FileName must be set before the add button is
 * used.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

namespace Sage.UI.WorkingArea
{
    public class CustomizeTheme : Form
    {
        /// <summary>
        /// Size of one grid cell and the gap between cells, in pixels; PreviewPage turns cell
        /// positions into pixel rectangles with these.
        /// </summary>
        private const int PanelWidth = 150;
        private const int PanelHeight = 50;
        private const int PanelMargin = 3;

        /// <summary>
        /// Keyed by the tree node's Name, in the form gadget.template.number; the values are the
        /// Panel elements appended to xmlPage.
        /// </summary>
        internal Dictionary<string, XmlNode> _Panels = new Dictionary<string, XmlNode>();

        private ContextBuilder _ContextBuilder;
        private Panel _CurrentPanel = null;

        /// <summary>
        /// Occupancy grid of 20 rows by 2 columns, indexed from zero, while the placement code uses
        /// row and column numbers starting at 1.
        /// </summary>
        private bool[,] _Matrix;
        private int _Columns;
        private int _Rows;
        /// <summary>
        /// _Rows is the number of rows used so far by placed panels; _MaxRows caps how far down a
        /// panel may reach.
        /// </summary>
        private int _MaxRows;

        /// <summary>
        /// New Panel elements are created with xmlDoc and appended to xmlPage, so both must be
        /// assigned before a panel is added.
        /// </summary>
        internal XmlNode xmlPage;
        internal XmlDocument xmlDoc;

        /// <summary>
        /// Used to resolve thumbnail paths relative to its directory, and passed on to the panel
        /// picker.
        /// </summary>
        private string _FileName;
        /// <summary>
        /// Created in the Load handler and disposed in the FormClosed handler.
        /// </summary>
        private Pen _penWhite;
        private Graphics _buttonsPanelGraphics;

        private System.ComponentModel.IContainer components = null;

        public CustomizeTheme(ContextBuilder contextBuilder)
        {
            _ContextBuilder = contextBuilder;
            InitializeComponent();

            // The matrix is sized here, before any PreviewPage call can use it.
            _MaxRows = 20;
            _Matrix = new bool[_MaxRows, 2];
            _Columns = 2;
            _Rows = 0;
        }

        /// <summary>
        /// Write-only; the value is shown in the header label.
        /// </summary>
        public string WorkingArea
        {
            set
            {
                WorkingAreaLabel.Text = value;
            }
        }

        public string FileName
        {
            set
            {
                _FileName = value;
            }
        }

        #region Preview Page functions

        /// <summary>
        /// Rebuilds the preview from the tree's current order. Each node's Tag gives width and
        /// height in cells (fields 0 and 1) and a thumbnail path (field 4), and positions are found
        /// first-fit, so reordering nodes changes the layout.
        /// </summary>
        public void PreviewPage()
        {
            //clear the panel
            previewPanel.Controls.Clear();
            // Placement depends on earlier panels, so the matrix and row count must start empty on
            // every rebuild.
            ClearPreviewPage();
            foreach (TreeNode item in listTreeView.Nodes)
            {
                string[] panelInfo = item.Tag.ToString().Split(',');
                int w = int.Parse(panelInfo[0]), h = int.Parse(panelInfo[1]);
                string thumb = panelInfo[4];
                Panel pnl = new Panel();
                
                pnl.BackColor = Color.Gainsboro;
                pnl.BackgroundImageLayout = ImageLayout.Stretch;
                // Without an existing thumbnail file the preview stays plain gray.
                if (File.Exists(thumb))
                    pnl.BackgroundImage = Image.FromFile(thumb);

                Point p;
                // A panel that would run past column 2 or row 20 gets no preview control.
                if (TryAddPanel(w, h, out p))
                {
                    FitPanel(w, h, p.Y, p.X);
                    // For example, a 2x1 panel at column 1, row 2 is placed at x = 3, y = 3 + 53 =
                    // 56 and gets width 2*150 + 3 = 303 and height 50.
                    int x = PanelMargin + (p.X - 1) * (PanelWidth + PanelMargin);
                    int y = PanelMargin + (p.Y - 1) * (PanelHeight + PanelMargin);
                    int width = w * PanelWidth + (w - 1) * PanelMargin;
                    int height = h * PanelHeight + (h - 1) * PanelMargin;
                    pnl.Location = new Point(x, y);
                    pnl.Size = new Size(width, height);
                    // The name carries the tree index, which SelectPanel and Panel_MouseClick use
                    // to map between the preview and the list.
                    pnl.Name = "panel" + item.Index.ToString();
                    pnl.MouseClick += new MouseEventHandler(Panel_MouseClick);
                    previewPanel.Controls.Add(pnl);
                }
            }
            // Delete is only enabled while more than one panel remains.
            delButton.Enabled = listTreeView.Nodes.Count > 1;
        }

        private void ClearPreviewPage()
        {
            for (int row = 0; row <= _Matrix.GetUpperBound(0); row++)
                for (int col = 0; col <= _Matrix.GetUpperBound(1); col++)
                    _Matrix[row, col] = false;
            // Resetting _Rows makes TryAddPanel start again from an empty first row.
            _Rows = 0;
        }

        //Finds the right position for the panel.
        private bool TryAddPanel(int PreferredWidth, int PreferredHeight, out Point panelPosition)
        {
            // Scans the used rows top to bottom, and within each row column 1 before column 2,
            // taking the first spot where DoesPanelFit succeeds. If none is found, it starts a new
            // row at column 1. The returned Point has X = column and Y = row.
            int column = 0;
            int row = 0;
            bool found = false;

            for (row = 1; row <= _Rows; row++)
            {
                for (column = 1; column <= _Columns; column++)
                    if (found = DoesPanelFit(PreferredWidth, PreferredHeight, row, column))
                        break;
                if (found)
                    break;
            }

            // For example, with one 1x1 panel at row 1, column 1, a 2x1 panel fails at row 1
            // (column 2 would need column 3), so it goes to row 2, column 1.
            if (!found)
            {
                column = 1;
                row = _Rows + 1;
            }

            // The bounds check that follows rejects spots needing column 3 or above, or rows
            // beyond _MaxRows.
            panelPosition = new Point(column, row);

            //If the position found does not exists yet or there is no left
            //enough space for the new panel, it is not possible to add the panel
            if ((column + PreferredWidth - 1 > _Columns) || (row + PreferredHeight - 1 > _MaxRows))
                return false;
            else
                return true;
        }

        //Checks if there's enough left spase for the panel
        private bool DoesPanelFit(int PreferredWidth, int PreferredHeight, int row, int column)
        {
            // Rows past _Rows but inside the matrix are still false after clearing, so they count
            // as free. A 1x2 panel can therefore take column 2 at row 1 even when only row 1 is in
            // use.
            bool free = true;
            //run through all the rows the panel would occupies if inserted
            for (int R = row; R < row + PreferredHeight; R++)
            {
                //check if the panel would even reach far 
                //enough to be inserted to the calculated row
                if (R > _Matrix.GetUpperBound(0) + 1)
                    free = false; //it doesn't so end the check
                else
                {
                    //if it does reach into the row, check all
                    //the columns the panel would occupy
                    for (int C = column; C < column + PreferredWidth; C++)
                    {
                        //if the column is out of bounds or if the matrix position
                        //is already seized and therefore not free, end the check
                        if (C > _Columns || !IsCellFree(R, C))
                        {
                            free = false;
                            break;
                        }
                    }
                }

                if (!free)
                    break;
            }
            return free;
        }

        private bool IsCellFree(int row, int column)
        {
            // Converts the 1-based row and column to the matrix's 0-based indices.
            return !_Matrix[row - 1, column - 1];
        }

        //'Seizes' the taken cells.
        private void FitPanel(int Width, int Height, int row, int column)
        {
            // Marks every cell the panel covers and extends _Rows when the panel reaches lower
            // than any earlier one, so later scans include those rows.
            for (int R = row; R < row + Height; R++)
                for (int C = column; C < column + Width; C++)
                    _Matrix[R - 1, C - 1] = true;

            if (row + Height - 1 > _Rows)
            {
                _Rows = row + Height - 1;
            }
        }

        private void SelectPanel(int Index)
        {
            // Looks only among previewPanel's direct children for the control named after the tree
            // index; a panel that did not fit the grid has none.
            Control[] found = previewPanel.Controls.Find(string.Format("panel{0}", Index), false);
            Panel nodePanel = found.Length > 0 ? (Panel)found[0] : null;
            if (nodePanel != null)
            {
                // The new control is bordered first, then the border of the previously selected
                // control is cleared.
                nodePanel.BorderStyle = BorderStyle.FixedSingle;
                if (_CurrentPanel != null)
                    _CurrentPanel.BorderStyle = BorderStyle.None;

                string[] panelInfo = listTreeView.Nodes[Index].Tag.ToString().Split(',');
                // For example, a tag starting "2,1," shows "2 x 1"; field 5 of the tag holds the
                // panel category.
                DimLabel.Text = panelInfo[0] + " x " + panelInfo[1];
                panelTypeLabel.Text = panelInfo[5];
                _CurrentPanel = nodePanel;

                // The tag text is matched case-insensitively: properties are disabled for news
                // gadgets and delete is disabled for favourites gadgets and while one panel remains.
                propertiesButton.Enabled = (listTreeView.Nodes[Index].Tag == null || !listTreeView.Nodes[Index].Tag.ToString().ToLower().Contains("newsgadget"));
                delButton.Enabled = listTreeView.Nodes.Count > 1 && !(listTreeView.Nodes[Index].Tag != null && listTreeView.Nodes[Index].Tag.ToString().ToLower().Contains("favoritesgadget"));
                
            }
        }

        #endregion

        #region Page events

        private void Customize_Load(object sender, System.EventArgs e)
        {
            _penWhite = new Pen(Color.White);
            // The graphics object is bound to buttonsPanel and reused by every paint of that
            // panel.
            _buttonsPanelGraphics = buttonsPanel.CreateGraphics();
            delButton.Enabled = listTreeView.Nodes.Count > 1;
        }

        private void Customize_FormClosed(object sender, FormClosedEventArgs e)
        {
            _penWhite.Dispose();
            _buttonsPanelGraphics.Dispose();
        }
        #endregion

        #region Draw Buttons Panel

        private void buttonsPanel_Paint(object sender, PaintEventArgs e)
        {
            // Draws a white line along the top edge of the buttons panel.
            _buttonsPanelGraphics.DrawLine(_penWhite, 0, 0, buttonsPanel.Width, 0);
        }

        #endregion

        #region Tree View Events

        private void listTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SelectPanel(e.Node.Index);
        }

        private void listTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // PerformClick only raises Click when the button can be selected, so a disabled
            // properties button makes a double-click do nothing.
            propertiesButton.PerformClick();
        }

        #endregion

        #region Panel_MouseClick

        private void Panel_MouseClick(object sender, MouseEventArgs e)
        {
            Panel pnl = (Panel)sender;
            // Strips the "panel" prefix to recover the tree index; setting SelectedNode raises
            // AfterSelect, which calls SelectPanel.
            listTreeView.SelectedNode = listTreeView.Nodes[int.Parse(pnl.Name.Substring("panel".Length))];
        }

        #endregion

        #region Up and Down buttons events

        private void upButton_Click(object sender, System.EventArgs e)
        {
            if (listTreeView.SelectedNode != null)
            {
                // The node above is removed and a copy (Name, Text and Tag) is inserted at the old
                // index, which swaps the two. For example, with A,B,C and C selected, removing B
                // gives A,C and inserting it at index 2 gives A,C,B.
                int index = listTreeView.SelectedNode.Index;
                if (index > 0)
                {
                    int newIndex = index - 1;
                    TreeNode node = listTreeView.Nodes[newIndex];
                    listTreeView.Nodes[newIndex].Remove();
                    TreeNode newNode = listTreeView.Nodes.Insert(index, node.Name, node.Text);
                    newNode.Tag = node.Tag;
                    PreviewPage();
                    SelectPanel(listTreeView.SelectedNode.Index);
                }
            }
            // Returns keyboard focus to the list after the button click.
            listTreeView.Focus();
        }

        private void downButton_Click(object sender, System.EventArgs e)
        {
            if (listTreeView.SelectedNode != null)
            {
                // Mirror of the up move: with A,B,C and A selected, B is removed and reinserted at
                // index 0, giving B,A,C. The selected node object is kept, so its Name key in
                // _Panels still matches.
                int index = listTreeView.SelectedNode.Index;
                if (index < listTreeView.Nodes.Count - 1)
                {
                    int newIndex = index + 1;
                    TreeNode node = listTreeView.Nodes[newIndex];
                    listTreeView.Nodes[newIndex].Remove();
                    TreeNode newNode = listTreeView.Nodes.Insert(index, node.Name, node.Text);
                    newNode.Tag = node.Tag;
                    PreviewPage();
                    SelectPanel(listTreeView.SelectedNode.Index);
                }
            }
            listTreeView.Focus();
        }

        #endregion

        #region Properties button events

        private void propertiesButton_Click(object sender, System.EventArgs e)
        {
            if (listTreeView.SelectedNode != null)
            {
                PanelProperties properties = new PanelProperties();
                XmlNode page;
                // The node Name is the _Panels key. Splitting it on '.' gives the gadget and
                // template keys in parts 0 and 1, so neither part may contain a dot.
                string tag = listTreeView.SelectedNode.Name;
                _Panels.TryGetValue(tag, out page);
                string gadget = tag;

                string[] gadgetKey = gadget.Split('.');

                properties.PanelName = listTreeView.SelectedNode.Text;
                // The dialog's title comes from the Name attribute of the panel's General element.
                // On OK only the tree text is updated here; the dialog receives the XML node
                // itself.
                properties.Title = page.SelectSingleNode("General").Attributes["Name"].Value;
                properties.Panel = _ContextBuilder.GetPanel(gadgetKey[0], gadgetKey[1]);
                properties.Node = page;

                if (properties.ShowDialog() == DialogResult.OK)
                {
                    listTreeView.SelectedNode.Text = properties.Title;
                }
                properties.Dispose();
            }
        }

        #endregion

        #region Del button events

        private void delButton_Click(object sender, System.EventArgs e)
        {
            if (listTreeView.SelectedNode != null)
            {
                string question = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.DeletePanelQuestion);
                string title = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.DeletePanel);
                if (MessageBox.Show(question + " " + listTreeView.SelectedNode.Text + " ?", title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Removes the dictionary entry and the tree node, rebuilds the preview, then
                    // highlights whichever node the tree now reports as selected.
                    _Panels.Remove(listTreeView.SelectedNode.Name);
                    listTreeView.SelectedNode.Remove();
                    PreviewPage();
                    if (listTreeView.Nodes.Count > 0)
                        SelectPanel(listTreeView.SelectedNode.Index);
                }
            }
        }

        #endregion

        #region Add button events

        private void addButton_Click(object sender, System.EventArgs e)
        {
            // The list is capped at 16 panels.
            if (listTreeView.Nodes.Count >= 16)
            {
                string message = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.AddPanelAdvice);
                string title = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Warning);
                MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            bool isNewsGadget = false;
            // Each dictionary entry's text includes its key, so this detects whether any existing
            // panel key mentions a news gadget and passes the result on to the picker.
            IEnumerator iEnumerator = _Panels.GetEnumerator();
            while (iEnumerator.MoveNext())
            {
                if (!isNewsGadget) isNewsGadget = iEnumerator.Current.ToString().ToLower().Contains("newsgadget");
            }
            AvailablePanels itemTypeForm = new AvailablePanels(_ContextBuilder, !isNewsGadget, false);
            itemTypeForm.FileName = _FileName;
            itemTypeForm.CurrentPanels.Nodes.Clear();
            //current panels
            TreeNode nodeAux;
            // The picker receives a copy of the current list (text and tag) to show alongside the
            // choices.
            foreach (object node in listTreeView.Nodes)
            {
                nodeAux = (TreeNode)node;
                TreeNode Panel = itemTypeForm.CurrentPanels.Nodes.Add(nodeAux.Text);
                Panel.Tag = nodeAux.Tag;
            }

            if (itemTypeForm.ShowDialog() == DialogResult.OK)
            {
                //check what kind of panel 
                string panelId = itemTypeForm.SelectedPanelKey;
                IWorkingAreaPanelTemplate panelTemplate = _ContextBuilder.GetPanel(itemTypeForm.SelectedPanelGadget, panelId);
                if (panelTemplate != null)
                {
                    //create a new panel node
                    XmlElement panel = (XmlElement)xmlPage.AppendChild(xmlDoc.CreateElement("Panel"));

                    //define the general node
                    XmlElement general = (XmlElement)panel.AppendChild(xmlDoc.CreateElement("General"));
                    general.SetAttribute("Name", itemTypeForm.SelectedPanelName);
                    general.SetAttribute("Gadget", itemTypeForm.SelectedPanelGadget);
                    general.SetAttribute("PanelTemplate", itemTypeForm.SelectedPanelKey);

                    //define the permissions node
                    XmlElement accesses = (XmlElement)panel.AppendChild(xmlDoc.CreateElement("Accesses"));
                    XmlElement allowedGroups = (XmlElement)accesses.AppendChild(xmlDoc.CreateElement("AllowedGroups"));
                    XmlElement group = (XmlElement)allowedGroups.AppendChild(xmlDoc.CreateElement("Group"));
                    group.SetAttribute("Name", "Everyone");

                    if (itemTypeForm.ParamNames != null)
                    {
                        //define the parameters node
                        XmlElement parameters = (XmlElement)panel.AppendChild(xmlDoc.CreateElement("Parameters"));
                        for (int n = 0; n < itemTypeForm.ParamNames.Length; n++)
                        {
                            XmlElement parameter = (XmlElement)parameters.AppendChild(xmlDoc.CreateElement("Parameter"));
                            parameter.SetAttribute("Name", itemTypeForm.ParamNames[n]);
                            parameter.SetAttribute("Value", itemTypeForm.ParamValues[n]);
                        }
                    }
                    // Favourites templates also get a Favorites element with 32x32 icons and an
                    // empty ViewIcon.
                    if (panelTemplate is FavoritesPanelTemplate)
                    {
                        //define the favorites node
                        XmlElement favorites = (XmlElement)panel.AppendChild(xmlDoc.CreateElement("Favorites"));
                        favorites.SetAttribute("Width", "32");
                        favorites.SetAttribute("Height", "32");
                        favorites.SetAttribute("ViewIcon", "");
                    }

                    //now add the panel
                    int number = _Panels.Count + 1;
                    while (_Panels.ContainsKey(itemTypeForm.SelectedPanelGadget + "." + panelId + "." + number.ToString()))
                        number++;
                    panelId = itemTypeForm.SelectedPanelGadget + "." + panelId + "." + number.ToString();

                    //define the new association: <panel id, node>
                    _Panels.Add(panelId, panel);

                    //create the new panel and the corresponding tree node
                    nodeAux = listTreeView.Nodes.Add(panelId, itemTypeForm.SelectedPanelName);
                    //if the panel has associated image for zebra bar
                    string zebraBarImage = "";
                    // The thumbnail is resolved under a folder named after the gadget, next to
                    // FileName. For example, FileName themes\desk.xml and Thumbnail img\p give
                    // themes\G\img\p.jpg, because ".jpg" is added when there is no extension.
                    if (panelTemplate.AdditionalConfiguration.SelectSingleNode("General").Attributes["Thumbnail"] != null)
                    {
                        //the value is a relative path from gadget path base
                        zebraBarImage = Path.Combine(Path.GetDirectoryName(_FileName),
                            itemTypeForm.SelectedPanelGadget, panelTemplate.AdditionalConfiguration.SelectSingleNode("General").Attributes["Thumbnail"].Value);
                        if (Path.GetExtension(zebraBarImage) == "")
                            zebraBarImage += ".jpg";
                    }
                    // The tag order must match what PreviewPage and SelectPanel read: width,
                    // height, the two can-grow flags, thumbnail and category. Because the fields
                    // are split on commas, none of them may contain a comma.
                    nodeAux.Tag = panelTemplate.PreferredWidth + "," + panelTemplate.PreferredHeight + "," + panelTemplate.WidthCanGrow + "," + panelTemplate.HeightCanGrow + "," + zebraBarImage + "," + itemTypeForm.SelectedPanelCategory;
                    PreviewPage();
                    // Selecting the new node raises AfterSelect, which highlights its preview.
                    listTreeView.SelectedNode = nodeAux;
                }
            }
            itemTypeForm.Dispose();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. Besides the click handlers, it wires AfterSelect, NodeMouseDoubleClick,
        /// Paint, Load and FormClosed. The OK and Cancel buttons close the dialog through their
        /// DialogResult values alone.
        /// </summary>
        private void InitializeComponent()
        {
            this.listTreeView = new System.Windows.Forms.TreeView();
            this.previewPanel = new System.Windows.Forms.Panel();
            this.addButton = new System.Windows.Forms.Button();
            this.delButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.propertiesButton = new System.Windows.Forms.Button();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.DimLabel = new System.Windows.Forms.Label();
            this.panelTypeLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.WorkingAreaLabel = new System.Windows.Forms.Label();
            this.infoPanel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonsPanel.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // listTreeView
            // 
            this.listTreeView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.listTreeView.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listTreeView.FullRowSelect = true;
            this.listTreeView.HideSelection = false;
            this.listTreeView.Indent = 30;
            this.listTreeView.Location = new System.Drawing.Point(22, 72);
            this.listTreeView.Name = "listTreeView";
            this.listTreeView.ShowLines = false;
            this.listTreeView.ShowNodeToolTips = true;
            this.listTreeView.ShowPlusMinus = false;
            this.listTreeView.ShowRootLines = false;
            this.listTreeView.Size = new System.Drawing.Size(394, 379);
            this.listTreeView.TabIndex = 0;
            this.listTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.listTreeView_NodeMouseDoubleClick);
            this.listTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.listTreeView_AfterSelect);
            // 
            // previewPanel
            // 
            this.previewPanel.AutoScroll = true;
            this.previewPanel.Location = new System.Drawing.Point(433, 72);
            this.previewPanel.Name = "previewPanel";
            this.previewPanel.Size = new System.Drawing.Size(330, 328);
            this.previewPanel.TabIndex = 14;
            // 
            // addButton
            // 
            this.addButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addButton.Location = new System.Drawing.Point(344, 463);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(77, 26);
            this.addButton.TabIndex = 5;
            this.addButton.Text = "Aña&dir";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // delButton
            // 
            this.delButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.delButton.Location = new System.Drawing.Point(264, 463);
            this.delButton.Name = "delButton";
            this.delButton.Size = new System.Drawing.Size(77, 26);
            this.delButton.TabIndex = 4;
            this.delButton.Text = "&Eliminar";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.delButton_Click);
            // 
            // downButton
            // 
            this.downButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.downButton.Location = new System.Drawing.Point(103, 463);
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(77, 26);
            this.downButton.TabIndex = 2;
            this.downButton.Text = "&Bajar";
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // upButton
            // 
            this.upButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.upButton.Location = new System.Drawing.Point(22, 463);
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(77, 26);
            this.upButton.TabIndex = 1;
            this.upButton.Text = "&Subir";
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Location = new System.Drawing.Point(0, 505);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(775, 62);
            this.buttonsPanel.TabIndex = 17;
            this.buttonsPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.buttonsPanel_Paint);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(678, 21);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(85, 25);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "&Cancelar";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.Location = new System.Drawing.Point(585, 21);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(85, 25);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "&Aceptar";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // propertiesButton
            // 
            this.propertiesButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.propertiesButton.Location = new System.Drawing.Point(184, 463);
            this.propertiesButton.Name = "propertiesButton";
            this.propertiesButton.Size = new System.Drawing.Size(77, 26);
            this.propertiesButton.TabIndex = 3;
            this.propertiesButton.Text = "&Propiedades";
            this.propertiesButton.UseVisualStyleBackColor = true;
            this.propertiesButton.Click += new System.EventHandler(this.propertiesButton_Click);
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.DimLabel);
            this.groupBox.Controls.Add(this.panelTypeLabel);
            this.groupBox.Controls.Add(this.label2);
            this.groupBox.Controls.Add(this.label1);
            this.groupBox.Location = new System.Drawing.Point(430, 406);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(333, 83);
            this.groupBox.TabIndex = 18;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "Propiedades";
            // 
            // DimLabel
            // 
            this.DimLabel.AutoSize = true;
            this.DimLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DimLabel.Location = new System.Drawing.Point(103, 54);
            this.DimLabel.Name = "DimLabel";
            this.DimLabel.Size = new System.Drawing.Size(79, 13);
            this.DimLabel.TabIndex = 16;
            this.DimLabel.Text = "Dimensiones";
            // 
            // panelTypeLabel
            // 
            this.panelTypeLabel.AutoSize = true;
            this.panelTypeLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelTypeLabel.Location = new System.Drawing.Point(103, 29);
            this.panelTypeLabel.Name = "panelTypeLabel";
            this.panelTypeLabel.Size = new System.Drawing.Size(82, 13);
            this.panelTypeLabel.TabIndex = 15;
            this.panelTypeLabel.Text = "Tipo de panel";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(22, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Dimensiones:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(22, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Tipo de panel:";
            // 
            // WorkingAreaLabel
            // 
            this.WorkingAreaLabel.AutoSize = true;
            this.WorkingAreaLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WorkingAreaLabel.Location = new System.Drawing.Point(254, 9);
            this.WorkingAreaLabel.Name = "WorkingAreaLabel";
            this.WorkingAreaLabel.Size = new System.Drawing.Size(64, 14);
            this.WorkingAreaLabel.TabIndex = 19;
            this.WorkingAreaLabel.Text = "Escritorio";
            // 
            // infoPanel
            // 
            this.infoPanel.BackColor = System.Drawing.Color.White;
            this.infoPanel.Controls.Add(this.label4);
            this.infoPanel.Controls.Add(this.label3);
            this.infoPanel.Controls.Add(this.WorkingAreaLabel);
            this.infoPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoPanel.Location = new System.Drawing.Point(0, 0);
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.Size = new System.Drawing.Size(775, 59);
            this.infoPanel.TabIndex = 20;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(19, 33);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(227, 14);
            this.label4.TabIndex = 20;
            this.label4.Text = "Configure las propiedades de los paneles";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(12, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(245, 14);
            this.label3.TabIndex = 14;
            this.label3.Text = "Configurar los paneles del escritorio de";
            // 
            // CustomizeTheme
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(775, 567);
            this.Controls.Add(this.infoPanel);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.propertiesButton);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.delButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.previewPanel);
            this.Controls.Add(this.listTreeView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomizeTheme";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Personalización del área de escritorio";
            this.Load += new System.EventHandler(this.Customize_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Customize_FormClosed);
            this.buttonsPanel.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.infoPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// listTreeView is the only public control; its nodes and tags drive the preview and the
        /// layout.
        /// </summary>
        public TreeView listTreeView;
        private Panel previewPanel;
        private Button addButton;
        private Button delButton;
        private Button downButton;
        private Button upButton;
        private Panel buttonsPanel;
        private Button cancelButton;
        private Button okButton;
        private Button propertiesButton;
        private GroupBox groupBox;
        private Label panelTypeLabel;
        private Label label2;
        private Label label1;
        private Label DimLabel;
        private Label WorkingAreaLabel;
        private Panel infoPanel;
        private Label label3;
        private Label label4;

        #endregion
    }
}
