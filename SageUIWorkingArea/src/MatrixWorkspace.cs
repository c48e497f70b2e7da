/*
 * Lays out a page's panel frames on a two-column grid of cells. AddPanel places each panel at the
 * first free spot, scanning the used rows top to bottom and column 1 before column 2, as the
 * customisation preview does; a panel that would need a third column or more than the last row
 * does not fit. Load lets panels that can grow take the free cells beside and below them, adds
 * each frame to the container and joins the gadget's loading and error events to its frame.
 * Resize turns cell positions into pixels for the client area's width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Sage.UI.WorkingArea
{
    internal partial class MatrixWorkspaceContainer : UserControl
    {
    }

    internal class MatrixWorkspace : IShellWorkspace
    {
        private const int CellHeight = 200;
        private const int PanelMargin = 8;
        private const int Columns = 2;
        private const int MaxRows = 20;

        private MatrixWorkspaceContainer _Container;
        private List<IWorkingAreaPanel> _Panels = new List<IWorkingAreaPanel>();
        private bool[,] _Matrix = new bool[MaxRows, Columns];
        private int _Rows = 0;

        public MatrixWorkspace()
        {
            _Container = new MatrixWorkspaceContainer(this);
        }

        public MatrixWorkspace(MatrixWorkspaceContainer container)
        {
            _Container = container;
        }

        public UserControl Container
        {
            get { return _Container; }
        }

        /// <summary>
        /// The MatrixPosition's X is the column and Y the row, both starting at 1.
        /// </summary>
        public bool AddPanel(IWorkingAreaPanel panel)
        {
            Point position;
            if (!Place(panel.PreferredWidth, panel.PreferredHeight, out position))
                return false;

            panel.Width = panel.PreferredWidth;
            panel.Height = panel.PreferredHeight;
            panel.MatrixPosition = position;
            _Panels.Add(panel);
            return true;
        }

        /// <summary>
        /// Takes the cells of the first spot where a panel of that size fits.
        /// </summary>
        internal bool Place(int width, int height, out Point position)
        {
            position = new Point(1, _Rows + 1);
            for (int row = 1; row <= _Rows && position.Y > _Rows; row++)
                for (int column = 1; column <= Columns; column++)
                    if (IsFree(row, column, width, height))
                    {
                        position = new Point(column, row);
                        break;
                    }

            if (width < 1 || height < 1 || !IsFree(position.Y, position.X, width, height))
                return false;
            Seize(position.Y, position.X, width, height);
            return true;
        }

        internal int Rows
        {
            get { return _Rows; }
        }

        internal bool IsFree(int row, int column, int width, int height)
        {
            if (column + width - 1 > Columns || row + height - 1 > MaxRows)
                return false;
            for (int r = row; r < row + height; r++)
                for (int c = column; c < column + width; c++)
                    if (_Matrix[r - 1, c - 1])
                        return false;
            return true;
        }

        private void Seize(int row, int column, int width, int height)
        {
            for (int r = row; r < row + height; r++)
                for (int c = column; c < column + width; c++)
                    _Matrix[r - 1, c - 1] = true;
            _Rows = Math.Max(_Rows, row + height - 1);
        }

        /// <summary>
        /// A panel that can grow takes the free columns to its right, then the free rows below it
        /// down to the last used row.
        /// </summary>
        private void Grow(IWorkingAreaPanel panel)
        {
            Point p = panel.MatrixPosition;
            if (panel.WidthCanGrow)
                while (IsFree(p.Y, p.X + panel.Width, 1, panel.Height))
                {
                    Seize(p.Y, p.X + panel.Width, 1, panel.Height);
                    panel.Width++;
                }
            if (panel.HeightCanGrow)
                while (p.Y + panel.Height <= _Rows && IsFree(p.Y + panel.Height, p.X, panel.Width, 1))
                {
                    Seize(p.Y + panel.Height, p.X, panel.Width, 1);
                    panel.Height++;
                }
        }

        public void Load()
        {
            foreach (IWorkingAreaPanel panel in _Panels)
                Grow(panel);

            foreach (IWorkingAreaPanel panel in _Panels)
            {
                _Container.Controls.Add((Control)panel.Frame);
                panel.Gadget.StartBackgroundLoad += new OnStartBackgroundLoad(Gadget_StartBackgroundLoad);
                panel.Gadget.EndBackgroundLoad += new OnEndBackgroundLoad(Gadget_EndBackgroundLoad);
                panel.Gadget.RaiseException += new OnRaiseException(Gadget_RaiseException);
                panel.Load();
            }
        }

        private void Gadget_StartBackgroundLoad(IWorkingAreaPanel panel)
        {
            ((PanelFrame)panel.Frame).ShowLoadingProgress();
        }

        private void Gadget_EndBackgroundLoad(IWorkingAreaPanel panel)
        {
            ((PanelFrame)panel.Frame).HideLoadingProgress();
        }

        private void Gadget_RaiseException(IWorkingAreaPanel panel, Exception panelException)
        {
            ((PanelFrame)panel.Frame).SetErrorInfo(panelException);
        }

        public void Run()
        {
            foreach (IWorkingAreaPanel panel in _Panels)
                panel.Run();
        }

        public FavoritesGadget FindFavoritePanel()
        {
            foreach (IWorkingAreaPanel panel in _Panels)
                if (panel.Gadget is FavoritesGadget)
                    return (FavoritesGadget)panel.Gadget;
            return null;
        }

        public IWorkingAreaPanel GetPanel(string name)
        {
            foreach (IWorkingAreaPanel panel in _Panels)
                if (panel.Name == name)
                    return panel;
            return null;
        }

        public void EnableLink(string commandId, bool enable)
        {
            foreach (IWorkingAreaPanel panel in _Panels)
                if (panel is ProcessFlowPanel)
                    ((ProcessFlowPanel)panel).EnableLink(commandId, enable);
        }

        public void EnableAllLinks(bool enable)
        {
            foreach (IWorkingAreaPanel panel in _Panels)
                if (panel is ProcessFlowPanel)
                    ((ProcessFlowPanel)panel).EnableAllLinks(enable);
        }

        public void Dispose()
        {
            foreach (IWorkingAreaPanel panel in _Panels)
                panel.Dispose();
            _Panels.Clear();
            _Container.Dispose();
        }

        public void Position(Point workspacePosition)
        {
            _Container.Location = workspacePosition;
        }

        /// <summary>
        /// The page is as wide as the client area, less the scroll bar when its rows are taller
        /// than the area; each column takes half of that width.
        /// </summary>
        public void Resize(Size workspaceSize)
        {
            int height = PanelMargin + _Rows * (CellHeight + PanelMargin);
            int width = workspaceSize.Width;
            if (height > workspaceSize.Height)
                width -= SystemInformation.VerticalScrollBarWidth;
            int cellWidth = Math.Max(1, (width - PanelMargin * (Columns + 1)) / Columns);

            _Container.Size = new Size(width, height);
            foreach (IWorkingAreaPanel panel in _Panels)
            {
                Point p = panel.MatrixPosition;
                panel.Position(new Point(PanelMargin + (p.X - 1) * (cellWidth + PanelMargin),
                                         PanelMargin + (p.Y - 1) * (CellHeight + PanelMargin)));
                panel.Resize(new Size(panel.Width * cellWidth + (panel.Width - 1) * PanelMargin,
                                      panel.Height * CellHeight + (panel.Height - 1) * PanelMargin));
            }
        }
    }
}
