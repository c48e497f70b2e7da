/*
 * Provides a plain white panel frame whose client panel fills the control and whose hidden title
 * label holds the frame's Name. SupportsRefresh always reads false, and its setter ignores the
 * value.
 */
using System;
using System.Drawing;

namespace Sage.UI.WorkingArea
{
	# region PreviewPanelFrame
	class PreviewPanelFrame : System.Windows.Forms.UserControl, IPanelFrame
	{
        public static Font Arial975 = null;
        public static Font Arial9 = null;
        public static Font Arial7 = null;
        public static Font Arial6 = null;

		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.Panel ClientArea;
		private System.ComponentModel.IContainer components = null;

		#region IPanelFrame Members
		public string Name
		{
			// Name is stored only as the label text, so it reads back whatever the label holds.
			get{return Title.Text;}
			set{Title.Text = value;}
		}

		public bool SupportsRefresh
		{
			get {return false;}
			set{}
		}

		public System.Windows.Forms.Panel Client
		{
			get{return ClientArea;}
		}

		public event PanelFrame.OnExecutionOptionMenu ExecuteOptionMenu;
		public event PanelFrame.OnRefreshCachedData RefreshCachedData;
		#endregion

		public PreviewPanelFrame()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			// The four shared Arial fonts are created by the first frame and reused by every later
			// instance.
			if(PreviewPanelFrame.Arial975 == null)
			{
				PreviewPanelFrame.Arial975 = new Font("Arial", 9.75f);
				PreviewPanelFrame.Arial9 = new Font("Arial", 9f);
				PreviewPanelFrame.Arial7 = new Font("Arial", 7f);
				PreviewPanelFrame.Arial6 = new Font("Arial", 6f);
			}
		}

		private void PreviewPanelFrame_Resize(object sender, EventArgs e)
		{
		}

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.Title = new System.Windows.Forms.Label();
			this.ClientArea = new System.Windows.Forms.Panel();
			this.ClientArea.SuspendLayout();
			this.SuspendLayout();
			// 
			// Title
			// 
			this.Title.AutoSize = true;
			this.Title.BackColor = System.Drawing.Color.White;
			this.Title.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Title.ForeColor = System.Drawing.Color.DimGray;
			this.Title.Location = new System.Drawing.Point(4, 4);
			this.Title.Name = "Title";
			this.Title.Size = new System.Drawing.Size(0, 16);
			this.Title.TabIndex = 2;
			this.Title.Visible = false;
			// 
			// ClientArea
			// 
			this.ClientArea.BackColor = System.Drawing.Color.White;
			this.ClientArea.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientArea.Controls.Add(this.Title);
			this.ClientArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ClientArea.Location = new System.Drawing.Point(0, 0);
			this.ClientArea.Margin = new System.Windows.Forms.Padding(0);
			this.ClientArea.Name = "ClientArea";
			this.ClientArea.Size = new System.Drawing.Size(402, 302);
			this.ClientArea.TabIndex = 5;
			// 
			// PreviewPanelFrame
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ClientArea);
			this.Name = "PreviewPanelFrame";
			this.Size = new System.Drawing.Size(402, 302);
			this.Resize += new System.EventHandler(this.PreviewPanelFrame_Resize);
			this.ClientArea.ResumeLayout(false);
			this.ClientArea.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
	# endregion PreviewPanelFrame
}
