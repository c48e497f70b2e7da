/*
 * Lays out the page of a working-area configuration as a preview: one PreviewPanelFrame per panel,
 * showing its template's thumbnail, placed on the same two-column grid as MatrixWorkspace, and a
 * frame for every cell that no panel takes. Each frame's Tag holds its PreviewPanelTypes kind. The
 * page is the one of the shell's theme, else "Default"; the templates come from the shell's
 * gadgets, so the shell must have run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Sage.UI.WorkingArea
{
    internal class MatrixWorkspacePreview
    {
        /// <summary>
        /// The gap in pixels around and between frames.
        /// </summary>
        private const int PanelMargin = 4;

        private PreviewContainer _Container;
        private IShell _Shell;
        /// <summary>
        /// Each frame with its cells: a rectangle of columns and rows, starting at 1.
        /// </summary>
        private Dictionary<PreviewPanelFrame, Rectangle> _Frames = new Dictionary<PreviewPanelFrame, Rectangle>();
        /// <summary>
        /// The number of rows the placed panels use; 0 means nothing is laid out, and Resize then
        /// only stores the size.
        /// </summary>
        private int _Rows = 0;
        /// <summary>
        /// Kept so Run can lay out the frames with the last size given.
        /// </summary>
        private Size _Size;

        public MatrixWorkspacePreview(PreviewContainer container)
        {
            _Container = container;
        }

        public IShell Shell
        {
            get { return _Shell; }
            set { _Shell = value; }
        }

        public void LoadPreview(string configuration)
        {
            // Drops the frames of any earlier preview and resets the rows, so a preview can be
            // loaded again.
            Dispose();
            XmlDocument document = new XmlDocument();
            document.LoadXml(configuration);
            // Only the first Page of the matching working area is shown.
            XmlNode page = document.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + _Shell.Theme + "']/Pages/Page");
            if (page == null)
                page = document.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='Default']/Pages/Page");
            if (page == null)
                return;

            // Used only for its grid, so panels fall where MatrixWorkspace would put them; no
            // control is built.
            MatrixWorkspace grid = new MatrixWorkspace(null);
            foreach (XmlNode panel in page.SelectNodes("Panel/General"))
            {
                string gadget = panel.Attributes["Gadget"].Value;
                IWorkingAreaPanelTemplate template = _Shell.ContextBuilder.GetPanel(gadget, panel.Attributes["PanelTemplate"].Value);
                Point position;
                // A panel whose template is not found, or that does not fit, gets no frame, and
                // its cells stay free.
                if (template == null || !grid.Place(template.PreferredWidth, template.PreferredHeight, out position))
                    continue;
                // The location is the column and row, and the size is the cells spanned. A panel
                // two columns wide and one row high, placed at column 1, row 3, gives (1, 3, 2,
                // 1).
                PreviewPanelFrame frame = AddFrame(PreviewPanelTypes.ExistingPanel, new Rectangle(position, new Size(template.PreferredWidth, template.PreferredHeight)));
                frame.Name = panel.Attributes["Name"].Value;
                // The template's configuration must have a General element; the Thumbnail
                // attribute is optional.
                XmlAttribute thumbnail = template.AdditionalConfiguration.SelectSingleNode("General").Attributes["Thumbnail"];
                if (thumbnail != null)
                {
                    string file = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, gadget, thumbnail.Value);
                    // A name without an extension gets ".jpg", so "Sales" becomes "Sales.jpg". A
                    // missing file leaves the frame without a picture.
                    if (Path.GetExtension(file) == "") file += ".jpg";
                    if (File.Exists(file)) frame.Client.BackgroundImage = Image.FromFile(file);
                }
            }
            _Rows = grid.Rows;
            // Free cells get frames only within the used rows, after all panels are placed.
            for (int row = 1; row <= _Rows; row++)
                for (int column = 1; column <= 2; column++)
                    if (grid.IsFree(row, column, 1, 1))
                        AddFrame(PreviewPanelTypes.FreePanel, new Rectangle(column, row, 1, 1));
        }

        private PreviewPanelFrame AddFrame(PreviewPanelTypes type, Rectangle cells)
        {
            PreviewPanelFrame frame = new PreviewPanelFrame();
            frame.Tag = type;
            if (type == PreviewPanelTypes.FreePanel)
                frame.Client.BackColor = Color.Gainsboro;
            _Frames.Add(frame, cells);
            return frame;
        }

        public void Resize(Size size)
        {
            _Size = size;
            if (_Rows == 0)
                return;
            // Two columns share the width left after three margins. A width of 400 gives (400 −
            // 12) / 2 = 194. The rows share the height the same way: 300 pixels and 3 rows give
            // (300 − 16) / 3 = 94.
            int cellWidth = Math.Max(1, (size.Width - 3 * PanelMargin) / 2);
            int cellHeight = Math.Max(1, (size.Height - (_Rows + 1) * PanelMargin) / _Rows);
            foreach (KeyValuePair<PreviewPanelFrame, Rectangle> frame in _Frames)
            {
                Rectangle cells = frame.Value;
                // A frame two columns wide is 2 × 194 + 4 = 392 pixels wide. The frame in column 2
                // starts at 4 + 198 = 202.
                frame.Key.Bounds = new Rectangle(PanelMargin + (cells.X - 1) * (cellWidth + PanelMargin), PanelMargin + (cells.Y - 1) * (cellHeight + PanelMargin),
                                                 cells.Width * cellWidth + (cells.Width - 1) * PanelMargin, cells.Height * cellHeight + (cells.Height - 1) * PanelMargin);
            }
        }

        public void Run()
        {
            // Skips frames already on the container, so Run can be called again.
            foreach (PreviewPanelFrame frame in _Frames.Keys)
                if (frame.Parent == null)
                    _Container.Controls.Add(frame);
            // If Resize has never been called, the stored size is empty and every cell comes out 1
            // pixel.
            Resize(_Size);
        }

        public void Dispose()
        {
            foreach (PreviewPanelFrame frame in _Frames.Keys)
                frame.Dispose();
            _Frames.Clear();
            _Rows = 0;
        }
    }
}
