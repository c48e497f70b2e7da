/*
 * Builds a two-step wizard for adding a panel to a two-column dashboard. LoadPanels reads each
 * gadget's panel templates and fills listTreeView with category nodes and leaf nodes whose Tag
 * packs the template's size, thumbnail, category, gadget key and parameter list into one
 * comma-separated string. Selecting a leaf puts it into CurrentPanels under the key "NEW", and
 * PreviewPage lays out every CurrentPanels node on the grid held in _Matrix. Next builds one text
 * box per parameter from the selected node's Tag (CreateControls), and OK copies the title, keys
 * and typed values into the public Selected* fields and ParamValues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;


namespace Sage.UI.WorkingArea
{
    internal partial class AvailablePanels : Form
    {
        #region Private members

        /// <summary>
        /// Preview cell size in pixels: a panel W cells wide and H cells high is W*150+(W-1)*3 by
        /// H*50+(H-1)*3, so 2x1 is 303x50.
        /// </summary>
        private const int PanelWidth = 150;
        private const int PanelHeight = 50;
        private const int PanelMargin = 3;

        // The private ContextBuilder object that represents the context for the component
        private ContextBuilder _ContextBuilder;

        // Is used to control el the position for new panels
        private bool[,] _Matrix;
        private int _Columns;
        /// <summary>
        /// _Rows is the lowest grid row used so far (0 when empty) and bounds the first-fit scan;
        /// _MaxRows caps how far a panel may extend downward.
        /// </summary>
        private int _Rows, _MaxRows;

        private string _FileName;
        /// <summary>
        /// Node whose parameter controls were last built, so going Back and Next again on the same
        /// node keeps the values already typed.
        /// </summary>
        private TreeNode _CurrentNode = null;
        /// <summary>
        /// Set by KeyDown when the Up arrow is pressed, and read then cleared by BeforeSelect.
        /// </summary>
        private bool _previous = false;
        private bool _mustLoadNewsGadget;
        private bool _mustLoadFavoritesGadget;

        private Pen _penWhite;
        private Graphics _buttonsPanelGraphics;

        #endregion

        #region Public Members

        /// <summary>
        /// Parallel arrays of the same length, one entry per parameter of the chosen template; null
        /// when it has none. CreateControls sizes them and OkButton_Click fills ParamValues.
        /// </summary>
        public string[] ParamNames;
        public string[] ParamValues;

        /// <summary>
        /// Results of the dialog: the gadget key is set by CreateControls, the others by
        /// OkButton_Click.
        /// </summary>
        public string SelectedPanelGadget = "";
        public string SelectedPanelKey = "";
        public string SelectedPanelName = "";
        public string SelectedPanelCategory = "";

        #endregion

        #region Constructor
        public AvailablePanels(ContextBuilder contextBuilder, bool mustLoadNewsGadget, bool mustLoadFavoritesGadget)
        {
            // CurrentPanels is built here, not by the designer; its nodes use the same
            // comma-separated Tag format as listTreeView leaves and are laid out in order by
            // PreviewPage.
            CurrentPanels = new TreeView();
            // Assign values to local members
            _ContextBuilder = contextBuilder;

            // initialize the form designer
            InitializeComponent();

            // Initialize Matrix
            _MaxRows = 20;
            // The second dimension must match _Columns, since DoesPanelFit checks columns against
            // _Columns but rows against the array bound.
            _Matrix = new bool[_MaxRows, 2];
            _Columns = 2;
            _Rows = 0;

            _mustLoadNewsGadget = mustLoadNewsGadget;
            _mustLoadFavoritesGadget = mustLoadFavoritesGadget;
        }
        #endregion

        #region Event handlers

        private void CustomizeWizard_Load(object sender, EventArgs e)
        {
            // The pen and the graphics of the button strip live for the whole form and are
            // disposed in CustomizeWizard_FormClosed.
            _penWhite = new Pen(Color.White);
            _buttonsPanelGraphics = this.buttonsPanel.CreateGraphics();
            // Loading the list also selects the first leaf, which fires AfterSelect and shows the
            // first preview.
            this.LoadPanels();
        }

        private void CustomizeWizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            _penWhite.Dispose();
            _buttonsPanelGraphics.Dispose();
        }

        private void buttonsPanel_Paint(object sender, PaintEventArgs e)
        {
            // Draws a white line across the top edge of the button strip.
            _buttonsPanelGraphics.DrawLine(_penWhite, 0, 0, this.buttonsPanel.Width, 0);
        }

        private void listTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only leaves are templates; category nodes are never left selected because
            // BeforeSelect redirects them.
            if (e.Node.Nodes.Count == 0)
                SelectPanel(e.Node);
        }

        private void listTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Category nodes are never selectable: the selection is cancelled and moved to a
            // child, which raises BeforeSelect and AfterSelect again for that leaf.
            if (e.Node.Nodes.Count > 0)
            {
                // With the Up arrow pressed on a category that is not the first, the selection
                // lands on the last leaf of the category above, so moving up skips the header;
                // otherwise it goes to the first child.
                e.Cancel = true;
                // Select and show the child
                if (this._previous && e.Node.Index > 0)
                    this.listTreeView.SelectedNode = e.Node.PrevNode.LastNode;
                else
                    this.listTreeView.SelectedNode = e.Node.FirstNode;
                this.listTreeView.SelectedNode.EnsureVisible();
            }

            // Reset after every selection so that only the selection caused by the key press
            // itself is treated as moving up.
            this._previous = false;
        }

        private void listTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            _previous = (e.KeyCode == Keys.Up);
        }

        private void listTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // PerformClick does nothing while OK is disabled, so a double-click only accepts after
            // Next has enabled OK.
            if (e.Node.Nodes.Count == 0)
                this.OkButton.PerformClick();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (this.listTreeView.SelectedNode != null)
            {
                // The category is read from the parent node's key, which LoadPanels sets to the
                // category text.
                if (this.listTreeView.SelectedNode.Nodes.Count == 0)
                {
                    this.SelectedPanelCategory = listTreeView.SelectedNode.Parent.Name;
                    this.SelectedPanelKey = this.listTreeView.SelectedNode.Name;
                    this.SelectedPanelName = this.titleTextBox.Text;

                    // Values are matched to names through each text box's Name, which
                    // CreateControls sets to the parameter name, so ParamValues keeps the order of
                    // ParamNames whatever the order of the controls.
                    if (this.ParamNames != null)
                    {
                        foreach (Control c in this.parametersPanel.Controls)
                        {
                            if (c is TextBox)
                            {
                                for (int i = 0; i < this.ParamNames.Length; i++)
                                    if (c.Name == this.ParamNames[i])
                                        this.ParamValues[i] = c.Text;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns to step one. OK is disabled until Next is pressed again, and the parameter
        /// controls are kept for when Next is pressed again.
        /// </summary>
        private void previousButton_Click(object sender, EventArgs e)
        {
            this.previousButton.Enabled = false;
            this.nextButton.Enabled = true;
            this.OkButton.Enabled = false;

            this.label2.Text = "Seleccionar el tipo de panel";
            this.label1.Text = "Seleccione el nuevo panel a añadir en el área del escritorio, entre los paneles disponibles";

            //--- Show the panel containing the list of panel to select --
            this.panelPanel.Enabled = true;
            // The steps are switched by moving the panels: the active one sits at y=60 under the
            // header and the other is parked at y=-1000, out of view.
            this.panelPanel.Top = 60;

            // ---- Close the panel containing the configuration of the selected panel ---
            this.propertiesPanel.Enabled = false;
            this.propertiesPanel.Top = -1000;

            //---- Set focus on the list to avoid going to a read-only control -----
            this.listTreeView.Focus();
        }

        /// <summary>
        /// Moves to step two, building the parameter controls only when the selected node differs
        /// from the one they were last built for.
        /// </summary>
        private void nextButton_Click(object sender, EventArgs e)
        {
            // When the selected item is not a new Gadget, shows the property panel
            bool isNewsGadget = this.listTreeView.SelectedNode != null && this.listTreeView.SelectedNode.Tag != null && this.listTreeView.SelectedNode.Tag.ToString().ToUpper().Contains("NEWSGADGET");

            // Prevent to call CreateControl n times
            if ((this._CurrentNode == null) || (!this._CurrentNode.Equals(this.listTreeView.SelectedNode)))
            {
                this._CurrentNode = this.listTreeView.SelectedNode;
                this.CreateControls();
            }

            this.previousButton.Enabled = true;
            this.nextButton.Enabled = false;
            this.OkButton.Enabled = true;

            this.label2.Text = "Configurar las propiedades del panel";
            this.label1.Text = "Configure las propiedades del nuevo panel";

            this.propertiesPanel.Enabled = true;
            this.propertiesPanel.Top = 60;

            this.panelPanel.Enabled = false;
            this.panelPanel.Top = -1000;

            this.titleTextBox.Enabled = !isNewsGadget;

            if (isNewsGadget)
            {
                // News panels need no title or parameters, so OK is clicked at once; its
                // DialogResult of OK then closes the modal dialog.
                OkButton.PerformClick();
            }
            this.titleTextBox.Focus();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Path of the configuration file; thumbnails are looked up in a folder per gadget next to
        /// it, so it must be set before the form loads if any template has a Thumbnail attribute.
        /// </summary>
        public string FileName
        {
            set
            {
                this._FileName = value;
            }
        }

        /// <summary>
        /// Fills listTreeView from every gadget that has panel templates, skipping news and
        /// favorites gadgets unless the constructor flags allow them. Each template's General node
        /// must carry Name, Width, Height, WidthCanGrow and HeightCanGrow attributes.
        /// </summary>
        public void LoadPanels()
        {
            IEnumerator<KeyValuePair<string, IWorkingAreaGadget>> ide = _ContextBuilder._Shell.Gadgets.GetEnumeratorDictionary();
            while (ide.MoveNext())
            {
                IWorkingAreaGadget gadget = ide.Current.Value;
                if (gadget.PanelTemplates.Count > 0)
                {
                    string category = "";

                    // The key is matched case-insensitively, so any key containing "newsgadget" or
                    // "favoritesgadget" is filtered by its flag.
                    if (!(ide.Current.Key.ToString().ToLower().Contains("newsgadget") && !_mustLoadNewsGadget)
                        && !(ide.Current.Key.ToString().ToLower().Contains("favoritesgadget") && !_mustLoadFavoritesGadget))
                    {
                        IEnumerator<KeyValuePair<string, IWorkingAreaPanelTemplate>> idenum = gadget.PanelTemplates.GetEnumeratorDictionary();
                        while (idenum.MoveNext())
                        {
                            KeyValuePair<string, IWorkingAreaPanelTemplate> kvp = idenum.Current;

                            string name = kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["Name"].Value;
                            // An explicit Category attribute wins; otherwise the category comes
                            // from a fixed list of gadget keys, and any other key stops loading
                            // with a localized ConfigurationException.
                            if (kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["Category"] != null)
                                category = kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["Category"].Value;
                            else
                            {
                                switch (ide.Current.Key)
                                {
                                    case "CompanyInfoGadget": category = "Información de la empresa"; break;
                                    case "DataSetGadget": category = "Indicadores"; break;
                                    case "FavoritesGadget": category = "Favoritos"; break;
                                    case "NewsGadget": category = "Noticias"; break;
                                    case "ProcessFlowGadget": category = "Diagramas de flujo"; break;
                                    case "ReportFinderGadget": category = "Informes"; break;
                                    case "WebGadget": category = "Web"; break;
                                    default: throw new ConfigurationException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorNoExistTemplatePanel) + " (" + ide.Current.Key + ")");
                                }
                            }

                            string thumbnail = "";
                            if (kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["Thumbnail"] != null)
                            {
                                thumbnail = kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["Thumbnail"].Value;
                                // Example: with FileName "dir\config.xml", key "WebGadget" and
                                // thumbnail "web", the path becomes "dir\WebGadget\web.jpg", since
                                // ".jpg" is added when there is no extension.
                                thumbnail = Path.Combine(Path.GetDirectoryName(this._FileName), ide.Current.Key, thumbnail);
                                if (Path.GetExtension(thumbnail) == "")
                                    thumbnail += ".jpg";
                            }

                            TreeNode categoryNode;
                            // Category nodes are keyed by their text, so templates of different
                            // gadgets with the same category share one node.
                            int index = this.listTreeView.Nodes.IndexOfKey(category);
                            if (index == -1)
                                categoryNode = this.listTreeView.Nodes.Add(category, category);
                            else
                                categoryNode = this.listTreeView.Nodes[index];

                            TreeNode node = categoryNode.Nodes.Add(kvp.Key, name);
                            string width = kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["Width"].Value;
                            string height = kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["Height"].Value;
                            string widthCanGrow = kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["WidthCanGrow"].Value;
                            string heightCanGrow = kvp.Value.AdditionalConfiguration.SelectSingleNode("General").Attributes["HeightCanGrow"].Value;
                            string parameters = GetParameters(kvp.Value.AdditionalConfiguration);
                            // Tag layout, read by position elsewhere: 0 width, 1 height, 2 width
                            // can grow, 3 height can grow, 4 thumbnail, 5 category, 6 gadget key,
                            // 7 parameters. Since it is split on ',', only the last field may
                            // contain commas without moving the others.
                            node.Tag = width + "," + height + "," + widthCanGrow + "," + heightCanGrow + "," + thumbnail + "," + category + "," + ide.Current.Key + "," + parameters;
                            node.EnsureVisible();

                        }
                    }
                }
            }

            this.PreviewPage();

            if (this.listTreeView.Nodes.Count > 0)
            {
                // A category node is only created together with its first leaf, so Nodes[0] always
                // has a child here.
                this.listTreeView.SelectedNode = this.listTreeView.Nodes[0].Nodes[0];
                this.listTreeView.Focus();
            }
        }

        /// <summary>
        /// Rebuilds the preview from scratch: clears the grid, then places each CurrentPanels node
        /// in order at the first free spot. A node that does not fit is left out of the preview
        /// with no message.
        /// </summary>
        public void PreviewPage()
        {
            Panel lastPanel;
            string[] nodes;
            int preferredWidth, preferredHeight;
            string thumbnail;

            this.previewPanel.Controls.Clear();

            Point position;
            int left = 0, top = 0;
            int width = 0, height = 0;

            this.ClearPreviewPage();

            foreach (TreeNode node in this.CurrentPanels.Nodes)
            {
                string config = node.Tag.ToString();

                // The size is stored is the node in tag attribute.
                nodes = config.Split(',');
                preferredWidth = Int32.Parse(nodes[0]);
                preferredHeight = Int32.Parse(nodes[1]);
                thumbnail = nodes[4];

                lastPanel = new System.Windows.Forms.Panel();
                lastPanel.BackColor = Color.Gainsboro;
                // Only the panel being added shows its thumbnail; the others are plain grey
                // blocks.
                if (node.Name == "NEW")
                {
                    lastPanel.BackgroundImageLayout = ImageLayout.Stretch;
                    if (File.Exists(thumbnail))
                        lastPanel.BackgroundImage = Image.FromFile(thumbnail);
                }
                // Try add the panel. 
                // Find a proper place to add the panel.
                if (this.TryAddPanel(preferredWidth, preferredHeight, out position))
                {
                    // If the panel can be added to the column.
                    FitPanel(preferredWidth, preferredHeight, position.Y, position.X);
                    // Grid positions are 1-based. Example: column 2, row 3 gives left = 3 + 1*153
                    // = 156 and top = 3 + 2*53 = 109.
                    left = PanelMargin + (position.X - 1) * (PanelWidth + PanelMargin);
                    top = PanelMargin + (position.Y - 1) * (PanelHeight + PanelMargin);
                    width = preferredWidth * PanelWidth + (preferredWidth - 1) * PanelMargin;
                    height = preferredHeight * PanelHeight + (preferredHeight - 1) * PanelMargin;

                    lastPanel.Location = new Point(left, top);
                    lastPanel.Size = new Size(width, height);
                    lastPanel.Name = "panel" + node.Index.ToString();
                    previewPanel.Controls.Add(lastPanel);
                }
            }
        }

        /// <summary>
        /// Frees every cell and resets _Rows so the next layout starts from an empty grid.
        /// </summary>
        private void ClearPreviewPage()
        {
            for (int i = 0; i <= this._Matrix.GetUpperBound(0); i++)
                for (int j = 0; j <= this._Matrix.GetUpperBound(1); j++)
                    this._Matrix[i, j] = false;

            this._Rows = 0;
        }

        /// <summary>
        /// Determines if the panel fits in matrix. Find a place to add the panel in
        /// the matrix. 
        /// </summary>
        /// <param name="PreferredWidth">Width of the Preferred Panel</param>
        /// <param name="PreferredHeight">Height of the Preferred Panel</param>		
        /// <param name="panelPosition">Position of the panel (column, row)</param>		
        /// <returns>If the panel can be added to the matrix</returns>
        private Boolean TryAddPanel(int PreferredWidth, int PreferredHeight, out Point panelPosition)
        {
            // First-fit search: scans rows 1.._Rows and columns 1..2 for the first cell where the
            // panel fits; if none, it opens a new row below at column 1. On an empty grid the loop
            // does not run and the result is (1, 1).
            int column = 0;
            int j = 0;
            bool panelFits = false;

            // row and j start in 1. The rows and columns start in 1.
            for (j = 1; j <= this._Rows; j++)
            {
                for (column = 1; column <= this._Columns; column++)
                {
                    if (panelFits = this.DoesPanelFit(PreferredWidth, PreferredHeight, j, column))
                        break;
                }
                if (panelFits)
                    break;
            }

            if (!panelFits)
            {
                // Expand matrix downward
                column = 1;
                j = this._Rows + 1;
            }

            // X holds the column and Y the row, which is why PreviewPage passes Y as the row to
            // FitPanel.
            panelPosition = new Point(column, j);

            // The final answer depends only on bounds, since a spot found by the scan already
            // passed DoesPanelFit. Example: a 2-wide panel in column 2 ends at column 3 > 2 and is
            // refused; a 3-high panel starting at row 19 ends at row 21 > 20 and is refused.
            if (((column + PreferredWidth - 1) > this._Columns) || (j + PreferredHeight - 1) > this._MaxRows)
                panelFits = false;
            else
                panelFits = true;

            return panelFits;
        }

        /// <summary>
        /// Determines if the panel fits in matrix Rows, Columns at initial position pvt
        /// </summary>
        /// <param name="PreferredWidth">Width of the Preferred Panel</param>
        /// <param name="PreferredHeight">Height of the Preferred Panel</param>	
        /// <param name="row">Starting row</param>	
        /// <param name="column">Starting column</param>	
        /// <returns>If the panel fits in this position</returns>
        private Boolean DoesPanelFit(int PreferredWidth, int PreferredHeight, int row, int column)
        {
            // Checks every cell of the rectangle starting at (row, column); rows past the grid
            // size or columns past _Columns count as not fitting.
            bool panelFits = true;
            for (int i = row; i < row + PreferredHeight; i++)
            {
                if (i > this._Matrix.GetUpperBound(0) + 1)
                    panelFits = false;
                else
                {
                    for (int j = column; j < column + PreferredWidth; j++)
                    {
                        // Y es igual a la cantidad de columnas
                        // X es igual a la cantidad de filas
                        // verifico si se excedio la cantidad de columnas del 
                        // dashboard o si esta ocupada la celda en la 
                        // matriz
                        if ((j > this._Columns) || (!this.IsCellFree(i, j)))
                        {
                            // It is not possible to add the column to the column
                            panelFits = false;
                            break;
                        }
                    }
                }
                if (!panelFits)
                    break;
            }
            return panelFits;
        }

        private Boolean IsCellFree(int row, int column)
        {
            // Converts the 1-based row and column to the 0-based array indexes.
            return (_Matrix[row - 1, column - 1] == false);
        }

        /// <summary>
        /// Marks the panel's cells as taken and pushes _Rows down to its bottom row. Example: a 1x2
        /// panel at row 3 sets rows 3 and 4 and makes _Rows at least 4.
        /// </summary>
        private void FitPanel(int Width, int Height, int row, int column)
        {
            for (int i = row; i < row + Height; i++)
            {
                for (int j = column; j < (column + Width); j++)
                {

                    this._Matrix[i - 1, j - 1] = true;
                }
            }
            if ((row + Height - 1) > this._Rows)
            {
                this._Rows = row + Height - 1;
            }
        }

        private string GetParameters(System.Xml.XmlNode PanelConfiguration)
        {
            string parameters = "";
            // Prefers the DataSet whose Id matches the company's client data provider, then falls
            // back to the first DataSet with a Command.
            XmlNode Command = PanelConfiguration.SelectSingleNode("DataSet[@Id='" + this._ContextBuilder._Shell.Context.CompanyInfo.ClientDataProvider.ToString() + "']/Command");
            if (Command == null)
                Command = PanelConfiguration.SelectSingleNode("DataSet/Command");

            if (Command != null && Command.SelectSingleNode("Parameters") != null)
            {

                string paramName, expression, size, title, valueType, valueMultiplicity;
                foreach (XmlNode param in Command.SelectNodes("Parameters/Parameter"))
                {
                    // Each Parameter must carry all six attributes. They are joined with '#' and
                    // the parameters with '|', e.g.
                    // "Year#@y#4#Año#integer#unique|From#@f#10#Desde#datetime#unique"; an empty
                    // string means no parameters.
                    paramName = param.Attributes["Name"].Value;
                    expression = param.Attributes["Expression"].Value;
                    size = param.Attributes["Size"].Value;
                    title = param.Attributes["Title"].Value;
                    valueType = param.Attributes["ValueType"].Value;
                    valueMultiplicity = param.Attributes["ValueMultiplicity"].Value;

                    if (parameters.Length > 0)
                        parameters += "|";
                    parameters += paramName + "#" + expression + "#" + size + "#" + title + "#" + valueType + "#" + valueMultiplicity;
                }
            }
            return parameters;
        }

        private void SelectPanel(TreeNode node)
        {
            TreeNode panel;
            // The template being added always sits in CurrentPanels under the key "NEW": the first
            // selection appends it after the existing panels and later selections reuse the same
            // node, so it keeps its place in the layout.
            if (!this.CurrentPanels.Nodes.ContainsKey("NEW"))
                panel = this.CurrentPanels.Nodes.Add("NEW", node.Text);
            else
            {
                panel = this.CurrentPanels.Nodes["NEW"];
                panel.Text = node.Text;
            }
            panel.Tag = node.Tag;

            this.PreviewPage();

            string[] tags = panel.Tag.ToString().Split(',');
            // The type label shows the category (field 5), and the dimensions are shown in grid
            // cells, e.g. "2 x 1".
            DimLabel.Text = tags[0] + " x " + tags[1];
            panelTypeLabel.Text = tags[5];
        }

        /// <summary>
        /// Builds a label and text box per parameter of _CurrentNode, one row each, with the title
        /// box prefilled from the node text. It needs _CurrentNode set, as nextButton_Click does
        /// before calling it.
        /// </summary>
        private void CreateControls()
        {
            this.parametersPanel.Controls.Clear();

            // The parameters are the last field, so they keep their own commas.
            string[] nodes = this._CurrentNode.Tag.ToString().Split(new char[] { ',' }, 8);

            string name = "";
            Label label;
            TextBox textbox;
            int spacing = 15;
            int top = spacing;
            int left = spacing;
            int labelWidthMax = 100;
            int textBoxWidth = 200;
            int tabIndex = 1;

            this.propertiesPanel.SuspendLayout();

            this.titleTextBox.Text = this._CurrentNode.Text;
            this.SelectedPanelGadget = nodes[6];
            // Are there any parameters configured?
            if (nodes[7].Length == 0)
            {
                // There are not parameters
                this.propertiesGroupBox.Visible = false;
                // With no parameters the arrays are nulled, so OkButton_Click skips copying
                // values.
                ParamNames = null;
                ParamValues = null;
            }
            else
            {
                string[] parameters = nodes[7].Split('|');
                this.ParamNames = new string[parameters.Length];
                this.ParamValues = new string[parameters.Length];

                for (int i = 0; i < parameters.Length; i++)
                {
                    string[] parameter = parameters[i].Split('#');

                    name = parameter[0];
                    this.ParamNames[i] = name;

                    // Creates and configure the label for the parameter
                    label = new Label();
                    label.AutoSize = true;
                    label.Text = parameter[3];
                    label.Left = left;
                    // Rows start at y=15 and move down by the text box height plus 10; the label
                    // sits 3 pixels lower so its text lines up with the box.
                    label.Top = top + 3; // this is to add an space between the label and the text box
                    if (label.Width > labelWidthMax)
                        labelWidthMax = label.PreferredWidth;

                    // creates and configure the textbox for the parameter
                    textbox = new TextBox();
                    // The text box name is the parameter name, which OkButton_Click uses to match
                    // values back to ParamNames.
                    textbox.Name = name;
                    textbox.Left = labelWidthMax;
                    textbox.Top = top;
                    textbox.Width = textBoxWidth;
                    textbox.Validating += new CancelEventHandler(this.textBox_Validating);

                    // Only "unique" parameters get a maximum length from Size and their value type
                    // in Tag for textBox_Validating; integers start at "0".
                    if (parameter[5] == "unique")
                    {
                        textbox.MaxLength = Int32.Parse(parameter[2]);
                        textbox.Tag = parameter[4];
                        if (parameter[4] == "integer")
                            textbox.Text = "0";
                        else
                            textbox.Text = "";
                    }
                    else
                        textbox.Text = "";

                    textbox.TabIndex = tabIndex;

                    top += textbox.PreferredHeight + 10;

                    // Add the controls
                    this.parametersPanel.Controls.Add(textbox);
                    this.parametersPanel.Controls.Add(label);
                    tabIndex += 1;
                }
                // All text boxes are then aligned 30 pixels right of the widest label width seen,
                // at least 100, so with short labels they sit at x=130.
                labelWidthMax += spacing * 2;

                foreach (Control c in this.parametersPanel.Controls)
                    if (c is TextBox)
                        c.Left = labelWidthMax;

                this.propertiesGroupBox.Visible = true;
            }

            this.propertiesPanel.ResumeLayout();

        }

        /// <summary>
        /// Runs when focus leaves a parameter box or when OK is clicked, since OK causes
        /// validation; Cancel does not, so the dialog can always be cancelled. Cancelling the event
        /// keeps the focus in the box and stops OK.
        /// </summary>
        private void textBox_Validating(object sender, CancelEventArgs e)
        {
            string dataType = Convert.ToString(((TextBox)sender).Tag).ToLower();
            string value = ((TextBox)sender).Text;
            string message, messageTitle;
            if (dataType == "system.integer" || dataType == "integer")
            {
                // An empty integer box is turned into "0" rather than rejected; an empty date box
                // is rejected by the date check.
                if (value.Length == 0)
                    ((TextBox)sender).Text = "0";
                else if (!this.isNumeric(value))
                {
                    message = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.NumericValueRequired);
                    messageTitle = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Warning);
                    MessageBox.Show(message, messageTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                }
            }

            if (dataType == "system.datetime" || dataType == "datetime")
            {
                if (!this.isDate(value))
                {
                    message = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.DateValueRequired);
                    messageTitle = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Warning);
                    MessageBox.Show(message, messageTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// True only if the text parses as a 32-bit integer with the current culture, so decimals
        /// and out-of-range numbers are refused.
        /// </summary>
        private bool isNumeric(string number)
        {
            bool result = false;
            try
            {
                int value = Int32.Parse(number);
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// True if DateTime.Parse accepts the text with the current culture's date formats.
        /// </summary>
        private bool isDate(string date)
        {
            bool result = false;
            try
            {
                DateTime value = DateTime.Parse(date);
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        #endregion
    }
}
