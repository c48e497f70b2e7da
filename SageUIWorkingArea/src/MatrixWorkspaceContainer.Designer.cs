using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Sage.UI.WorkingArea
{
  partial class MatrixWorkspaceContainer
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;
    private MatrixWorkspace _Workspace;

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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();

      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.BackgroundImageLayout = ImageLayout.None;
      this.DoubleBuffered = true;
      this.Margin = new Padding(0);
      this.Name = "MatrixWorkspaceContainer";
      this.Size = new Size(411, 359);
      this.ResumeLayout(false);
    }

    public MatrixWorkspace Workspace
    {
      get
      {
        return _Workspace;
      }
    }
    #endregion

	public MatrixWorkspaceContainer()
	{
      _Workspace = new MatrixWorkspace(this);

      InitializeComponent();
	}

    public MatrixWorkspaceContainer(MatrixWorkspace workspace)
    {
      this._Workspace = workspace;

      InitializeComponent();
    } 

  }
}
