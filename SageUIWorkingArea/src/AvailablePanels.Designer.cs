namespace Sage.UI.WorkingArea
{
    partial class AvailablePanels
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.previousButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panelPanel = new System.Windows.Forms.Panel();
            this.previewPanel = new System.Windows.Forms.Panel();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.DimLabel = new System.Windows.Forms.Label();
            this.panelTypeLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.listLabel = new System.Windows.Forms.Label();
            this.listTreeView = new System.Windows.Forms.TreeView();
            this.propertiesPanel = new System.Windows.Forms.Panel();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.propertiesGroupBox = new System.Windows.Forms.GroupBox();
            this.parametersPanel = new System.Windows.Forms.Panel();
            this.titleLabel = new System.Windows.Forms.Label();
            this.buttonsPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelPanel.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.propertiesPanel.SuspendLayout();
            this.propertiesGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.CausesValidation = false;
            this.buttonsPanel.Controls.Add(this.previousButton);
            this.buttonsPanel.Controls.Add(this.nextButton);
            this.buttonsPanel.Controls.Add(this.OkButton);
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Location = new System.Drawing.Point(0, 527);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(701, 62);
            this.buttonsPanel.TabIndex = 6;
            this.buttonsPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.buttonsPanel_Paint);
            // 
            // previousButton
            // 
            this.previousButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.previousButton.Enabled = false;
            this.previousButton.Location = new System.Drawing.Point(326, 19);
            this.previousButton.Name = "previousButton";
            this.previousButton.Size = new System.Drawing.Size(85, 25);
            this.previousButton.TabIndex = 1;
            this.previousButton.Text = "< A&tras";
            this.previousButton.UseVisualStyleBackColor = true;
            this.previousButton.Click += new System.EventHandler(this.previousButton_Click);
            // 
            // nextButton
            // 
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nextButton.Location = new System.Drawing.Point(413, 19);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(85, 25);
            this.nextButton.TabIndex = 2;
            this.nextButton.Text = "&Siguiente >";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Enabled = false;
            this.OkButton.Location = new System.Drawing.Point(506, 19);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(85, 25);
            this.OkButton.TabIndex = 3;
            this.OkButton.Text = "&Aceptar";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(599, 19);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(85, 25);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancelar";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(701, 59);
            this.panel1.TabIndex = 22;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(19, 33);
            this.label1.Name = "label1";
            this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label1.Size = new System.Drawing.Size(489, 14);
            this.label1.TabIndex = 20;
            this.label1.Text = "Seleccione el nuevo panel a añadir en el área del escritorio, entre los paneles d" +
                "isponibles";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(174, 14);
            this.label2.TabIndex = 14;
            this.label2.Text = "Seleccionar el tipo de panel";
            // 
            // panelPanel
            // 
            this.panelPanel.Controls.Add(this.previewPanel);
            this.panelPanel.Controls.Add(this.groupBox);
            this.panelPanel.Controls.Add(this.listLabel);
            this.panelPanel.Controls.Add(this.listTreeView);
            this.panelPanel.Location = new System.Drawing.Point(0, 60);
            this.panelPanel.Name = "panelPanel";
            this.panelPanel.Size = new System.Drawing.Size(701, 524);
            this.panelPanel.TabIndex = 26;
            // 
            // previewPanel
            // 
            this.previewPanel.AutoScroll = true;
            this.previewPanel.Location = new System.Drawing.Point(355, 40);
            this.previewPanel.Name = "previewPanel";
            this.previewPanel.Size = new System.Drawing.Size(333, 328);
            this.previewPanel.TabIndex = 29;
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.DimLabel);
            this.groupBox.Controls.Add(this.panelTypeLabel);
            this.groupBox.Controls.Add(this.label3);
            this.groupBox.Controls.Add(this.label4);
            this.groupBox.Location = new System.Drawing.Point(355, 374);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(333, 83);
            this.groupBox.TabIndex = 28;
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
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(22, 54);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Dimensiones:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(22, 29);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Tipo de panel:";
            // 
            // listLabel
            // 
            this.listLabel.AutoSize = true;
            this.listLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listLabel.Location = new System.Drawing.Point(13, 12);
            this.listLabel.Name = "listLabel";
            this.listLabel.Size = new System.Drawing.Size(274, 13);
            this.listLabel.TabIndex = 27;
            this.listLabel.Text = "Elija uno de los tipos de paneles presentados en la lista:";
            // 
            // listTreeView
            // 
            this.listTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.listTreeView.Location = new System.Drawing.Point(16, 40);
            this.listTreeView.Name = "listTreeView";
            this.listTreeView.Size = new System.Drawing.Size(320, 417);
            this.listTreeView.TabIndex = 0;
            this.listTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.listTreeView_NodeMouseDoubleClick);
            this.listTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.listTreeView_AfterSelect);
            this.listTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.listTreeView_BeforeSelect);
            this.listTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listTreeView_KeyDown);
            // 
            // propertiesPanel
            // 
            this.propertiesPanel.Controls.Add(this.titleTextBox);
            this.propertiesPanel.Controls.Add(this.propertiesGroupBox);
            this.propertiesPanel.Controls.Add(this.titleLabel);
            this.propertiesPanel.Location = new System.Drawing.Point(1, -1000);
            this.propertiesPanel.Name = "propertiesPanel";
            this.propertiesPanel.Size = new System.Drawing.Size(701, 459);
            this.propertiesPanel.TabIndex = 27;
            // 
            // titleTextBox
            // 
            this.titleTextBox.Location = new System.Drawing.Point(69, 26);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(601, 20);
            this.titleTextBox.TabIndex = 12;
            // 
            // propertiesGroupBox
            // 
            this.propertiesGroupBox.Controls.Add(this.parametersPanel);
            this.propertiesGroupBox.Location = new System.Drawing.Point(32, 69);
            this.propertiesGroupBox.Name = "propertiesGroupBox";
            this.propertiesGroupBox.Size = new System.Drawing.Size(639, 366);
            this.propertiesGroupBox.TabIndex = 14;
            this.propertiesGroupBox.TabStop = false;
            this.propertiesGroupBox.Text = "Parametros";
            // 
            // parametersPanel
            // 
            this.parametersPanel.Location = new System.Drawing.Point(10, 20);
            this.parametersPanel.Name = "parametersPanel";
            this.parametersPanel.Size = new System.Drawing.Size(614, 329);
            this.parametersPanel.TabIndex = 0;
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(29, 31);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(36, 13);
            this.titleLabel.TabIndex = 13;
            this.titleLabel.Text = "Título ";
            // 
            // AvailablePanels
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(701, 589);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.panelPanel);
            this.Controls.Add(this.propertiesPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AvailablePanels";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Añadir un panel";
            this.Load += new System.EventHandler(this.CustomizeWizard_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CustomizeWizard_FormClosed);
            this.buttonsPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelPanel.ResumeLayout(false);
            this.panelPanel.PerformLayout();
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.propertiesPanel.ResumeLayout(false);
            this.propertiesPanel.PerformLayout();
            this.propertiesGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel buttonsPanel;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button previousButton;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Panel panelPanel;
        private System.Windows.Forms.Panel previewPanel;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.Label DimLabel;
        private System.Windows.Forms.Label panelTypeLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label listLabel;
        public System.Windows.Forms.TreeView listTreeView;
        private System.Windows.Forms.Panel propertiesPanel;
        private System.Windows.Forms.TextBox titleTextBox;
        private System.Windows.Forms.GroupBox propertiesGroupBox;
        private System.Windows.Forms.Panel parametersPanel;
        private System.Windows.Forms.Label titleLabel;
        internal System.Windows.Forms.TreeView CurrentPanels;
    }
}
