namespace Sage.UI.WorkingArea
{
    partial class FavoritesPanelContainer
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FavoritesPanelContainer));
            this.FavoritesListView = new CustomBackgroundListview();
            this.SuspendLayout();
            // 
            // FavoritesListView
            // 
            this.FavoritesListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.FavoritesListView.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
            this.FavoritesListView.AllowDrop = true;
            this.FavoritesListView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("FavoritesListView.BackgroundImage")));
            this.FavoritesListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.FavoritesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FavoritesListView.Location = new System.Drawing.Point(0, 0);
            this.FavoritesListView.MultiSelect = false;
            this.FavoritesListView.Name = "FavoritesListView";
            this.FavoritesListView.RightToLeftLayout = true;
            this.FavoritesListView.Size = new System.Drawing.Size(150, 150);
            this.FavoritesListView.TabIndex = 2;
            this.FavoritesListView.UseCompatibleStateImageBehavior = false;
            this.FavoritesListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.FavoritesListView_AfterLabelEdit);
            this.FavoritesListView.DoubleClick += new System.EventHandler(this.FavoritesListView_DoubleClick);
            this.FavoritesListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.FavoritesListView_DragDrop);
            this.FavoritesListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.FavoritesListView_DragEnter);
            this.FavoritesListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FavoritesListView_KeyDown);
            this.FavoritesListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.FavoritesListView_ItemDrag);
            // 
            // FavoritesPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.FavoritesListView);
            this.DoubleBuffered = true;
            this.Name = "FavoritesPanelContainer";
            this.ResumeLayout(false);

        }

        #endregion
        private CustomBackgroundListview FavoritesListView;
    }
}
