/*
 * Edits a panel's XML node in a fixed dialog. Setting Panel and then Node builds one label and
 * text box per Parameter element, taking each label's title, length limit and value type from the
 * matching entry in the panel template's AdditionalConfiguration. Typed text boxes are checked for
 * integer or date values when they lose focus, and the OK button writes the title and every text
 * box's text back into the node. Cancel and the buttons panel do not cause validation, so the
 * dialog can be cancelled with an invalid value still in place.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace Sage.UI.WorkingArea
{
    public class PanelProperties : Form
    {
        private System.Windows.Forms.Panel buttonsPanel;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.GroupBox propertiesGroupBox;
        private System.Windows.Forms.Panel parametersPanel;
        private System.Windows.Forms.TextBox titleTextBox;
        private System.Windows.Forms.Panel infoPanel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label listLabel;
        private System.Windows.Forms.Label PanelLabel;

        /// <summary>
        /// The node being edited. OkButton_Click writes straight into it, so the caller's document
        /// changes on OK.
        /// </summary>
        private XmlNode _Node;
        /// <summary>
        /// Must be set before Node, because the Node setter builds the controls from this panel's
        /// template.
        /// </summary>
        private IWorkingAreaPanelTemplate _Panel;
        private Pen _penWhite;
        private Graphics _buttonsPanelGraphics;
        
        public PanelProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The pen and graphics are created once here and reused by buttonsPanel_Paint; FormClosed
        /// disposes them.
        /// </summary>
        void PanelProperties_Load(object sender, EventArgs e)
        {
            _penWhite = new Pen(Color.White);
            _buttonsPanelGraphics = this.buttonsPanel.CreateGraphics();
        }

        void PanelProperties_FormClosed(object sender, FormClosedEventArgs e)
        {
            _penWhite.Dispose();
            _buttonsPanelGraphics.Dispose();
        }

        /// <summary>
        /// Draws a white separator along the top edge of the buttons panel. It uses the graphics
        /// made at Load rather than the one passed in.
        /// </summary>
        void buttonsPanel_Paint(object sender, PaintEventArgs e)
        {
            _buttonsPanelGraphics.DrawLine(_penWhite, 0, 0, buttonsPanel.Width, 0);
        }

        /// <summary>
        /// Runs before the dialog closes with OK. Each text box is matched to its Parameter by its
        /// Name, which CreateControls set to the parameter name, and labels are skipped. The
        /// General node and each matching Parameter node must exist.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // Enter reaches OK without leaving the box being typed in, so the boxes are validated
            // here; a refused value keeps the dialog open and saves nothing.
            if (!this.ValidateChildren())
            {
                this.DialogResult = DialogResult.None;
                return;
            }

            // Update the name
            _Node.SelectSingleNode("General").Attributes["Name"].Value = this.Title;

            // Update all the parameters
            foreach (Control ctrl in parametersPanel.Controls)
            {
                if (ctrl is TextBox)
                {
                    _Node.SelectSingleNode("Parameters/Parameter[@Name='" + ctrl.Name + "']").Attributes["Value"].Value = ctrl.Text;
                }
            }
        }

        /// <summary>
        /// Set: The name of the panel being configured
        /// </summary>
        public string PanelName
        {
            set
            {
                PanelLabel.Text = value;
            }
        }


        /// <summary>
        /// Backed by the text box, so a read returns whatever the user typed.
        /// </summary>
        internal string Title
        {
            get
            {
                return titleTextBox.Text;
            }
            set
            {
                this.titleTextBox.Text = value;
            }
        }

        /// <summary>
        /// Setting this builds the parameter controls at once, adding them to those already in
        /// parametersPanel.
        /// </summary>
        internal XmlNode Node
        {
            get
            {
                return _Node;
            }
            set
            {
                _Node = value;
                CreateControls();
            }
        }

        internal IWorkingAreaPanelTemplate Panel
        {
            set
            {
                _Panel = value;
            }
        }

        /// <summary>
        /// Lays out one row per parameter. Rows start 15 pixels down, and each next row begins the
        /// text box's preferred height plus 10 below. Example: with a preferred height of 21, rows
        /// sit at 15, 46 and 77, and each label sits 3 pixels lower so its text lines up with the
        /// box.
        /// </summary>
        private void CreateControls()
        {
            this.parametersPanel.SuspendLayout();
            if (_Node.SelectNodes("Parameters/Parameter").Count == 0)
            {
                // If somehow we have a node without parameters then hide the parameters
                // group box
                propertiesGroupBox.Visible = false;
            }
            else
            {
                string parameterName;
                Label lbl;
                TextBox txtBox;

                int margin = 15;
                int topPos = margin;

                int textBoxLeft = 100;

                int textBoxWidth = 200;

                int tabIndex = 1;

                // Loop all the parameters and create controls as needed
                XmlNode tempTemplate = _Panel.AdditionalConfiguration.Clone();
                
                // Each parameter needs a template entry with the same Name, carrying Title and
                // ValueMultiplicity attributes. The lookup searches the whole cloned template.
                XmlNode paramTemplate;
                foreach (XmlNode node in _Node.SelectNodes("Parameters/Parameter"))
                {
                    parameterName = node.Attributes["Name"].Value;

                    paramTemplate = tempTemplate.SelectSingleNode("//Parameters/Parameter[@Name='" + parameterName + "']");

                    // Create the label
                    lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Text = paramTemplate.Attributes["Title"].Value;
                    lbl.Left = margin;
                    lbl.Top = topPos + 3;

                    // A label wider than the text box column pushes the column out to that label's
                    // preferred width.
                    if (lbl.Width > textBoxLeft)
                        textBoxLeft = lbl.PreferredWidth;

                    // Create the text box
                    txtBox = new TextBox();
                    txtBox.Name = parameterName;
                    txtBox.Left = textBoxLeft;
                    txtBox.Top = topPos;
                    txtBox.Width = textBoxWidth;
                    txtBox.Text = node.Attributes["Value"].Value;
                    txtBox.TabIndex = tabIndex;
                    txtBox.Validating+=new System.ComponentModel.CancelEventHandler(textBox_Validating);

                    // Only unique-valued parameters get a length limit and a value type in Tag.
                    // The others keep a null Tag, which the validator turns into an empty type and
                    // does not check.
                    if (paramTemplate.Attributes["ValueMultiplicity"].Value == "unique")
                    {
                        txtBox.MaxLength = int.Parse(paramTemplate.Attributes["Size"].Value);
                        txtBox.Tag = paramTemplate.Attributes["ValueType"].Value;
                    }

                    // Add to the position
                    topPos += (txtBox.PreferredHeight + 10);

                    // Add the controls to the form
                    parametersPanel.Controls.Add(txtBox);
                    parametersPanel.Controls.Add(lbl);
                    tabIndex += 1;
                }
                // Adds a gap of twice the margin after the widest label. With only short labels
                // the column ends at 100 + 30 = 130.
                textBoxLeft += (margin * 2);

                // Text boxes take tab indices 1 to n after the title box at 0, and OK and Cancel
                // follow them.
                OkButton.TabIndex = tabIndex;
                cancelButton.TabIndex = (tabIndex+1);

                // Move all the texbox controls a little to account for the max length of the labels
                foreach (Control ctrl in parametersPanel.Controls)
                {
                    if (ctrl is TextBox)
                        ctrl.Left = textBoxLeft;
                }

            }
            this.parametersPanel.ResumeLayout();
        }

        /// <summary>
        /// The type comes from Tag and is compared case-insensitively. An empty integer field
        /// becomes 0 and passes, while text such as 12a fails. Date fields have no default, so an
        /// empty one fails. A failure shows a localized warning and sets Cancel, which keeps focus
        /// in the box.
        /// </summary>
        private void textBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string valueType = Convert.ToString(((TextBox)sender).Tag).ToLower();
            string value = ((TextBox)sender).Text;

            //Check if Integer variable
            if (valueType == "system.integer" || valueType == "integer")
            {
                //Set the default value of 0
                if (value.Length == 0) 
                    ((TextBox)sender).Text = "0";
                //Check if the field contains a valid numeric value
                else if (!this.isNumeric(value))
                {
                    //Warning message: Please enter a numeric value.
                    string message = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.NumericValueRequired);
                    string title = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Warning);

                    MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    e.Cancel = true;
                }
            }
     
            //Check if date variable
            if (valueType == "system.datetime"  || valueType == "datetime")
            {
                if (!this.isDate(value))
                {
                    //Warning message: Please enter a date value.
                    string message = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.DateValueRequired);
                    string title = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.Warning);

                    MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    e.Cancel = true;
                }
            }

        }

        /// <summary>
        /// Any exception from int.Parse counts as not numeric, including overflow such as
        /// 3000000000. Surrounding spaces and a leading sign are accepted.
        /// </summary>
        private bool isNumeric(string number)
        {
            bool validNumeric = false;
            try
            {
                int result = int.Parse(number);
                validNumeric = true;
            }
            catch { }

            return validNumeric;
        }

        /// <summary>
        /// Uses DateTime.Parse with the current culture, so which texts pass depends on the user's
        /// regional settings.
        /// </summary>
        private bool isDate(string date)
        {
            bool validDate = false;
            try
            {
                DateTime result = DateTime.Parse(date);
                validDate = true;
            }
            catch { }

            return validDate;
        }


        #region Dispose Routines

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. AcceptButton and CancelButton map Enter and Escape to OK and Cancel,
        /// and both buttons set DialogResult, so either click closes a modal dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.OkButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.titleLabel = new System.Windows.Forms.Label();
            this.propertiesGroupBox = new System.Windows.Forms.GroupBox();
            this.parametersPanel = new System.Windows.Forms.Panel();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.infoPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.listLabel = new System.Windows.Forms.Label();
            this.PanelLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonsPanel.SuspendLayout();
            this.propertiesGroupBox.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.CausesValidation = false;
            this.buttonsPanel.Controls.Add(this.OkButton);
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Location = new System.Drawing.Point(0, 426);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(622, 62);
            this.buttonsPanel.TabIndex = 7;
            this.buttonsPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.buttonsPanel_Paint);
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(427, 19);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(85, 25);
            this.OkButton.TabIndex = 200;
            this.OkButton.Text = "Aceptar";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(520, 19);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(85, 25);
            this.cancelButton.TabIndex = 201;
            this.cancelButton.Text = "Cancelar";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(12, 82);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(36, 13);
            this.titleLabel.TabIndex = 10;
            this.titleLabel.Text = "Título ";
            // 
            // propertiesGroupBox
            // 
            this.propertiesGroupBox.Controls.Add(this.parametersPanel);
            this.propertiesGroupBox.Location = new System.Drawing.Point(15, 111);
            this.propertiesGroupBox.Name = "propertiesGroupBox";
            this.propertiesGroupBox.Size = new System.Drawing.Size(591, 293);
            this.propertiesGroupBox.TabIndex = 11;
            this.propertiesGroupBox.TabStop = false;
            this.propertiesGroupBox.Text = "Parametros";
            // 
            // parametersPanel
            // 
            this.parametersPanel.Location = new System.Drawing.Point(10, 20);
            this.parametersPanel.Name = "parametersPanel";
            this.parametersPanel.Size = new System.Drawing.Size(571, 258);
            this.parametersPanel.TabIndex = 0;
            // 
            // titleTextBox
            // 
            this.titleTextBox.Location = new System.Drawing.Point(52, 77);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(553, 21);
            this.titleTextBox.TabIndex = 0;
            // 
            // infoPanel
            // 
            this.infoPanel.BackColor = System.Drawing.Color.White;
            this.infoPanel.Controls.Add(this.panel1);
            this.infoPanel.Controls.Add(this.label4);
            this.infoPanel.Controls.Add(this.label3);
            this.infoPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoPanel.Location = new System.Drawing.Point(0, 0);
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.Size = new System.Drawing.Size(622, 59);
            this.infoPanel.TabIndex = 21;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.listLabel);
            this.panel1.Controls.Add(this.PanelLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(622, 59);
            this.panel1.TabIndex = 21;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(19, 33);
            this.label1.Name = "label1";
            this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label1.Size = new System.Drawing.Size(199, 14);
            this.label1.TabIndex = 20;
            this.label1.Text = "Configure las propiedades del panel";
            // 
            // listLabel
            // 
            this.listLabel.AutoSize = true;
            this.listLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listLabel.Location = new System.Drawing.Point(12, 9);
            this.listLabel.Name = "listLabel";
            this.listLabel.Size = new System.Drawing.Size(230, 14);
            this.listLabel.TabIndex = 14;
            this.listLabel.Text = "Configurar las propiedades del panel";
            // 
            // PanelLabel
            // 
            this.PanelLabel.AutoSize = true;
            this.PanelLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PanelLabel.Location = new System.Drawing.Point(239, 9);
            this.PanelLabel.Name = "PanelLabel";
            this.PanelLabel.Size = new System.Drawing.Size(64, 14);
            this.PanelLabel.TabIndex = 19;
            this.PanelLabel.Text = "Escritorio";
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
            // PanelProperties
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(622, 488);
            this.Controls.Add(this.infoPanel);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.propertiesGroupBox);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.buttonsPanel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PanelProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Propiedades del panel";
            this.Load += new System.EventHandler(this.PanelProperties_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PanelProperties_FormClosed);
            this.buttonsPanel.ResumeLayout(false);
            this.propertiesGroupBox.ResumeLayout(false);
            this.infoPanel.ResumeLayout(false);
            this.infoPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
