/*
 * The report finder's control: the report tree on the left and the preview picture of the selected
 * report beside it. Opening a report, by a double click or Enter in the tree or a double click on
 * the picture, raises OpenReport; the panel then opens the tree's selected report.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Sage.UI.WorkingArea
{
    internal class ReportFinderPanelContainer : UserControl
    {
        private TreeView _Reports;
        private ReportFinderImagePanel _PreviewPicture;

        public event EventHandler OpenReport;

        public ReportFinderPanelContainer()
        {
            _Reports = new TreeView();
            _PreviewPicture = new ReportFinderImagePanel();
            SuspendLayout();
            _Reports.Dock = DockStyle.Left;
            _Reports.Width = 200;
            _Reports.BorderStyle = BorderStyle.None;
            _Reports.HideSelection = false;
            _Reports.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { if (e.Node.Tag != null) RaiseOpenReport(); };
            _Reports.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter && _Reports.SelectedNode != null) RaiseOpenReport(); };
            _PreviewPicture.Dock = DockStyle.Fill;
            _PreviewPicture.OpenReport += delegate { if (_PreviewPicture.HasPicture) RaiseOpenReport(); };
            Controls.Add(_PreviewPicture);
            Controls.Add(_Reports);
            BackColor = Color.White;
            Name = "ReportFinderPanelContainer";
            ResumeLayout(false);
        }

        public TreeView Reports
        {
            get { return _Reports; }
        }

        public IShell ShellPreviewPicture
        {
            set { _PreviewPicture.Shell = value; }
        }

        /// <summary>
        /// Shows the picture of the file; a null or missing file clears the picture.
        /// </summary>
        public void SetPreviewPicture(string file)
        {
            _PreviewPicture.Image = (file != null && File.Exists(file)) ? Image.FromFile(file) : null;
            _PreviewPicture.ResetPicture();
        }

        private void RaiseOpenReport()
        {
            if (OpenReport != null)
                OpenReport(this, EventArgs.Empty);
        }
    }
}
