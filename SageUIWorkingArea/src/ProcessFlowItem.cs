/*
 * One process-flow step: a 65x65 tile, with a 32x32 icon above a caption, both read from an XML
 * node. The node constructor keeps the node, makes the tile and its parts transparent, and fills
 * them through CreateItem. The parameterless constructor leaves the designer's placeholder text in
 * place. The drawing panel never adds the tile as a control: the layout constructor places it on
 * the panel's grid, one column per item and the rows of its branch, and DrawItem paints its look
 * there, highlighted while Hot and greyed while disabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Sage.UI.WorkingArea
{
	# region ProcessFlowItemDefinition
	internal class ProcessFlowItemDefinition : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Gap between two items, in pixels, both across and down.
		/// </summary>
		public const int BUTTON_MARGIN = 30;
		public bool Hot = false;
		#region Private Members
		private System.Windows.Forms.PictureBox Icon;
		private System.Windows.Forms.Label CaptionLabel;
		private System.ComponentModel.IContainer components = null;
		private XmlNode _Information = null;
		#endregion Private Members

		#region Constructor
		public ProcessFlowItemDefinition()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}
		public ProcessFlowItemDefinition(XmlNode node) : this()
		{
			// Save off the information about this node
			_Information = node;

			// Configure some basic properties
			this.BackColor = Color.Transparent;
			this.CaptionLabel.BackColor = Color.Transparent;
			this.CaptionLabel.TextAlign = ContentAlignment.TopCenter;
			this.Icon.BackColor = Color.Transparent;

			// Create the actual item that displays the process flow info
			CreateItem();
		}

		/// <summary>
		/// Places the item in column forkBounds.X + itemOffset and, down, in the middle of the rows
		/// its branch takes, from row forkBounds.Y + branchBounds.Y: so the items before and after
		/// a fork sit between the fork's branches.
		/// </summary>
		public ProcessFlowItemDefinition(Rectangle forkBounds, Rectangle branchBounds, Rectangle parentBranchBounds, int itemOffset, XmlNode node) : this(node)
		{
			double row = forkBounds.Y + branchBounds.Y + (Math.Max(branchBounds.Height, 1) - 1) / 2d;
			this.Left = BUTTON_MARGIN + (forkBounds.X + itemOffset) * (this.Width + BUTTON_MARGIN);
			this.Top = BUTTON_MARGIN / 2 + (int)Math.Round(row * (this.Height + BUTTON_MARGIN));
		}
		#endregion

		#region Definition
		public string Caption
		{
			get { return _Information.Attributes["Title"].Value; }
		}

		public string CommandId
		{
			get { return _Information.Attributes["CommandId"] != null ? _Information.Attributes["CommandId"].Value : ""; }
		}

		public string CommandData
		{
			get { return _Information.Attributes["CommandData"] != null ? _Information.Attributes["CommandData"].Value : ""; }
		}

		public Rectangle HotItemBounds
		{
			get { return new Rectangle(this.Left - 2, this.Top - 2, this.Width + 4, this.Height + 4); }
		}

		/// <summary>
		/// Lines join the items at the height of the icon's middle.
		/// </summary>
		public Point LeftConnector
		{
			get { return new Point(this.Left, this.Top + this.Icon.Top + this.Icon.Height / 2); }
		}

		public Point RightConnector
		{
			get { return new Point(this.Right, this.Top + this.Icon.Top + this.Icon.Height / 2); }
		}

		public bool MouseOver(int x, int y)
		{
			return HotItemBounds.Contains(x, y);
		}

		public void DrawItem(Graphics g)
		{
			if (Hot && Enabled)
			{
				using (Brush hot = new SolidBrush(Color.FromArgb(60, 0, 132, 105)))
					g.FillRectangle(hot, HotItemBounds);
			}
			Image image = this.Icon.BackgroundImage;
			if (image != null)
			{
				int x = this.Left + this.Icon.Left + (this.Icon.Width - image.Width) / 2;
				int y = this.Top + this.Icon.Top + (this.Icon.Height - image.Height) / 2;
				if (Enabled)
					g.DrawImage(image, x, y, image.Width, image.Height);
				else
					ControlPaint.DrawImageDisabled(g, image, x, y, Color.Transparent);
			}
			Rectangle caption = new Rectangle(this.Left + this.CaptionLabel.Left, this.Top + this.CaptionLabel.Top, this.CaptionLabel.Width, this.CaptionLabel.Height);
			TextRenderer.DrawText(g, this.CaptionLabel.Text, this.CaptionLabel.Font, caption, Enabled ? this.CaptionLabel.ForeColor : SystemColors.GrayText,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.WordBreak);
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
            this.CaptionLabel = new System.Windows.Forms.Label();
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
            this.CaptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.CaptionLabel.Location = new System.Drawing.Point(-3, 35);
            this.CaptionLabel.Name = "Caption";
            this.CaptionLabel.Size = new System.Drawing.Size(68, 30);
            this.CaptionLabel.TabIndex = 1;
            this.CaptionLabel.Text = "label1";
            // 
            // ProcessFlowItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.CaptionLabel);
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
			this.CaptionLabel.Text = _Information.Attributes["Title"].Value;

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
	# endregion ProcessFlowItemDefinition
}
