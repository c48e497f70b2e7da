using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Sage.UI.WorkingArea
{
  public partial class Customize : Form
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    private Panel buttonsPanel;
    private Button cancelButton;
    private Button okButton;
    private Label listLabel;
    private SplitContainer splitContainer;
    public TreeView listTreeView;
    private ListView listView1;
    private Panel panel1;
    private Button propertiesButton;
    private Button upButton;
    private Button downButton;
    private Button delButton;
    private Button addButton;

    private ContextBuilder _ContextBuilder;

    private Pen _penWhite;
    private Graphics _buttonsPanelGraphics;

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
      this.buttonsPanel = new Panel();
      this.cancelButton = new Button();
      this.okButton = new Button();
      this.listLabel = new Label();
      this.splitContainer = new SplitContainer();
      this.listTreeView = new TreeView();
      this.listView1 = new ListView();
      this.panel1 = new Panel();
      this.propertiesButton = new Button();
      this.upButton = new Button();
      this.downButton = new Button();
      this.delButton = new Button();
      this.addButton = new Button();
      this.buttonsPanel.SuspendLayout();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // buttonsPanel
      // 
      this.buttonsPanel.Controls.Add(this.cancelButton);
      this.buttonsPanel.Controls.Add(this.okButton);
      this.buttonsPanel.Dock = DockStyle.Bottom;
      this.buttonsPanel.Location = new Point(0, 505);
      this.buttonsPanel.Name = "buttonsPanel";
      this.buttonsPanel.Size = new Size(775, 62);
      this.buttonsPanel.TabIndex = 18;
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.cancelButton.DialogResult = DialogResult.Cancel;
      this.cancelButton.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.cancelButton.Location = new Point(678, 21);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new Size(85, 25);
      this.cancelButton.TabIndex = 7;
      this.cancelButton.Text = "Cancelar";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.okButton.DialogResult = DialogResult.OK;
      this.okButton.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.okButton.Location = new Point(585, 21);
      this.okButton.Name = "okButton";
      this.okButton.Size = new Size(85, 25);
      this.okButton.TabIndex = 6;
      this.okButton.Text = "Aceptar";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // listLabel
      // 
      this.listLabel.AutoSize = true;
      this.listLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.listLabel.Location = new Point(22, 17);
      this.listLabel.Name = "listLabel";
      this.listLabel.Size = new Size(108, 13);
      this.listLabel.TabIndex = 20;
      this.listLabel.Text = "Paneles del escritorio";
      // 
      // splitContainer
      // 
      this.splitContainer.Location = new Point(22, 39);
      this.splitContainer.Name = "splitContainer";
      // 
      // splitContainer.Panel1
      // 
      this.splitContainer.Panel1.Controls.Add(this.listTreeView);
      // 
      // splitContainer.Panel2
      // 
      this.splitContainer.Panel2.Controls.Add(this.panel1);
      this.splitContainer.Panel2.Controls.Add(this.listView1);
      this.splitContainer.Size = new Size(741, 460);
      this.splitContainer.SplitterDistance = 247;
      this.splitContainer.TabIndex = 21;
      // 
      // listTreeView
      // 
      this.listTreeView.Dock = DockStyle.Fill;
      this.listTreeView.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.listTreeView.FullRowSelect = true;
      this.listTreeView.HideSelection = false;
      this.listTreeView.Indent = 30;
      this.listTreeView.Location = new Point(0, 0);
      this.listTreeView.Name = "listTreeView";
      this.listTreeView.ShowLines = false;
      this.listTreeView.ShowNodeToolTips = true;
      this.listTreeView.ShowPlusMinus = false;
      this.listTreeView.ShowRootLines = false;
      this.listTreeView.Size = new Size(247, 460);
      this.listTreeView.TabIndex = 20;
      // 
      // listView1
      // 
      this.listView1.Dock = DockStyle.Fill;
      this.listView1.Location = new Point(0, 0);
      this.listView1.Name = "listView1";
      this.listView1.Size = new Size(490, 460);
      this.listView1.TabIndex = 0;
      this.listView1.UseCompatibleStateImageBehavior = false;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.propertiesButton);
      this.panel1.Controls.Add(this.upButton);
      this.panel1.Controls.Add(this.downButton);
      this.panel1.Controls.Add(this.delButton);
      this.panel1.Controls.Add(this.addButton);
      this.panel1.Dock = DockStyle.Bottom;
      this.panel1.Location = new Point(0, 416);
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(490, 44);
      this.panel1.TabIndex = 1;
      // 
      // propertiesButton
      // 
      this.propertiesButton.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.propertiesButton.Location = new Point(173, 9);
      this.propertiesButton.Name = "propertiesButton";
      this.propertiesButton.Size = new Size(77, 26);
      this.propertiesButton.TabIndex = 8;
      this.propertiesButton.Text = "Propiedades";
      this.propertiesButton.UseVisualStyleBackColor = true;
      // 
      // upButton
      // 
      this.upButton.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.upButton.Location = new Point(11, 9);
      this.upButton.Name = "upButton";
      this.upButton.Size = new Size(77, 26);
      this.upButton.TabIndex = 6;
      this.upButton.Text = "Subir";
      this.upButton.UseVisualStyleBackColor = true;
      // 
      // downButton
      // 
      this.downButton.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.downButton.Location = new Point(92, 9);
      this.downButton.Name = "downButton";
      this.downButton.Size = new Size(77, 26);
      this.downButton.TabIndex = 7;
      this.downButton.Text = "Bajar";
      this.downButton.UseVisualStyleBackColor = true;
      // 
      // delButton
      // 
      this.delButton.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.delButton.Location = new Point(253, 9);
      this.delButton.Name = "delButton";
      this.delButton.Size = new Size(77, 26);
      this.delButton.TabIndex = 9;
      this.delButton.Text = "Eliminar";
      this.delButton.UseVisualStyleBackColor = true;
      // 
      // addButton
      // 
      this.addButton.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.addButton.Location = new Point(333, 9);
      this.addButton.Name = "addButton";
      this.addButton.Size = new Size(77, 26);
      this.addButton.TabIndex = 10;
      this.addButton.Text = "Añadir";
      this.addButton.UseVisualStyleBackColor = true;
      // 
      // Customize
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(775, 567);
      this.Controls.Add(this.listLabel);
      this.Controls.Add(this.buttonsPanel);
      this.Controls.Add(this.splitContainer);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Customize";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Personalización del área de escritorio";
      this.Load += new EventHandler(this.Customize_Load);
      this.Paint += new PaintEventHandler(this.Customize_Paint);
      this.FormClosed += new FormClosedEventHandler(this.Customize_FormClosed);
      this.buttonsPanel.ResumeLayout(false);
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      this.splitContainer.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    public Customize(ContextBuilder contextBuilder)
    {
      _ContextBuilder = contextBuilder;

      InitializeComponent();
    }

    private void Customize_Load(object sender, EventArgs e)
    {
      _penWhite = new Pen(Color.White);
      _buttonsPanelGraphics = buttonsPanel.CreateGraphics();
    }

    private void Customize_FormClosed(object sender, FormClosedEventArgs e)
    {
      _penWhite.Dispose();
      _buttonsPanelGraphics.Dispose();
    }

    private void Customize_Paint(object sender, PaintEventArgs e)
    {
      _buttonsPanelGraphics.DrawLine(_penWhite, 0, 0, buttonsPanel.Width, 0);
    }
  }
}
