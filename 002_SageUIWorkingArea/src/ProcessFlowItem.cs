/*
 * Shows one process-flow step as a 65x65 tile, with a 32x32 icon above a caption, both read from
 * an XML node. The node constructor keeps the node, makes the tile and its parts transparent, and
 * fills them through CreateItem. The parameterless constructor leaves the designer's placeholder
 * text in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Sage.UI.WorkingArea
{
	# region ProcessFlowItem
	internal class ProcessFlowItem : System.Windows.Forms.UserControl
	{
		#region Private Members
		private System.Windows.Forms.PictureBox Icon;
		private System.Windows.Forms.Label Caption;
		private System.ComponentModel.IContainer components = null;
		private XmlNode _Information = null;
		#endregion Private Members

		#region Constructor
		public ProcessFlowItem()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}
		public ProcessFlowItem(XmlNode node) : this()
		{
			// Save off the information about this node
			_Information = node;

			// Configure some basic properties
			this.BackColor = Color.Transparent;
			this.Caption.BackColor = Color.Transparent;
			this.Caption.TextAlign = ContentAlignment.TopCenter;
			this.Icon.BackColor = Color.Transparent;

			// Create the actual item that displays the process flow info
			CreateItem();
		}
		#endregion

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
            this.Icon = new System.Windows.Forms.PictureBox();
            this.Caption = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Icon)).BeginInit();
            this.SuspendLayout();
            // 
            // Icon
            // 
            this.Icon.Location = new System.Drawing.Point(16, 0);
            this.Icon.Name = "Icon";
            this.Icon.Size = new System.Drawing.Size(32, 32);
            this.Icon.TabIndex = 0;
            this.Icon.TabStop = false;
            // 
            // Caption
            // 
            this.Caption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.Caption.Location = new System.Drawing.Point(-3, 35);
            this.Caption.Name = "Caption";
            this.Caption.Size = new System.Drawing.Size(68, 30);
            this.Caption.TabIndex = 1;
            this.Caption.Text = "label1";
            // 
            // ProcessFlowItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Caption);
            this.Controls.Add(this.Icon);
            this.Name = "ProcessFlowItem";
            this.Size = new System.Drawing.Size(65, 65);
            ((System.ComponentModel.ISupportInitialize)(this.Icon)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

		/// <summary>
		/// Expects the node to carry a Title attribute. The Icon attribute is a file path: when it
		/// is missing or empty no image is set, and a file that fails to load is ignored, so the
		/// tile shows only its caption.
		/// </summary>
		private void CreateItem()
		{
			// Assign the title for this item
			this.Caption.Text = _Information.Attributes["Title"].Value;

			// Assign the icon for this item
			if(_Information.Attributes["Icon"] != null && _Information.Attributes["Icon"].Value != "")
			{
				try
				{
					this.Icon.BackgroundImage = System.Drawing.Image.FromFile(_Information.Attributes["Icon"].Value);
					this.Icon.BackgroundImageLayout = ImageLayout.Center;
				}
				catch(System.Exception)
				{
					// This should be quiet
				}
			}
		}
	}
	# endregion ProcessFlowItem
}
