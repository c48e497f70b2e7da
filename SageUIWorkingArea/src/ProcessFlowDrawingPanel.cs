/*
 * Lays out and draws a clickable flow diagram from nested XML. BuildPanel walks the root
 * SequenceBranch recursively: ProcessBranch places SequenceItem and FreeItem children column by
 * column and passes SequenceFork children to ProcessFork, which stacks each SequenceBranch below
 * the previous one. A stack of pending items travels through this walk, and BuildItem joins every
 * pending item to the next sequence item; this is how lines fan out into a fork's branches and
 * back in after it. The resulting _Items and _Connections lists are what OnPaint draws and what
 * the mouse handlers hit-test. _Shell must be set before building items with icons and before
 * clicking, because icon paths and the Execute event come from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Sage.UI.WorkingArea;


namespace Sage.UI.WorkingArea
{
    /// <summary>
    /// Items and connections only accumulate, and nothing here clears them, so each BuildPanel call
    /// adds to what earlier calls placed.
    /// </summary>
    internal class ProcessFlowDrawingPanel : Panel
    {
        #region Class members
        private IShell _Shell = null;
        /// <summary>
        /// One entry per drawn line, from a predecessor item to its successor.
        /// </summary>
        private List<ProcessFlowConnection> _Connections = new List<ProcessFlowConnection>();
        /// <summary>
        /// Every placed item in document order. MouseMove hit-tests in this order, so the first
        /// item containing the point wins, and items also paint in this order.
        /// </summary>
        private List<ProcessFlowItemDefinition> _Items = new List<ProcessFlowItemDefinition>();
        /// <summary>
        /// Grows in BuildItem to the largest Right and Bottom of any item, so it is the extent of
        /// the drawing. ResizePanel starts from it.
        /// </summary>
        private Size _DrawingPanelSize;
        private double _StartingBranchHeight = -1;
        /// <summary>
        /// The single item currently marked Hot, or null. The mouse handlers keep at most one item
        /// Hot by clearing this one before choosing another.
        /// </summary>
        private ProcessFlowItemDefinition _HoveredItem = null;

        private Color _ConnectionColor = Color.FromArgb(255, 0, 132, 105);
        #endregion
        #region Constructors
        /// <summary>
        /// Double buffering keeps the full repaint from flickering, and the transparent background
        /// lets the parent show through between items and lines.
        /// </summary>
        public ProcessFlowDrawingPanel()
        {
            InitializeComponent();
            this.BackColor = Color.Transparent;
            this.BorderStyle = BorderStyle.None;
            this.DoubleBuffered = true;
            this.AutoSize = false;
            this.TabStop = false;

            // Attaching the mouse events
            this.MouseMove += new MouseEventHandler(ProcessFlowDrawingPanel_MouseMove);
            this.MouseClick += new MouseEventHandler(ProcessFlowDrawingPanel_MouseClick);
            this.MouseLeave += new EventHandler(ProcessFlowDrawingPanel_MouseLeave);
        }

   
        #endregion

        #region Properties

        public IShell Shell
        {
            get
            {
                return _Shell;
            }
            set
            {
                _Shell = value;
            }
        } 
        #endregion

        #region Event handlers

        /// <summary>
        /// MouseMove stops arriving once the pointer leaves, so the hover is cleared here. Only
        /// that item's rectangle is invalidated, so it repaints without its hot look.
        /// </summary>
        void ProcessFlowDrawingPanel_MouseLeave(object sender, EventArgs e)
        {
            if (_HoveredItem != null)
            {
                _HoveredItem.Hot = false;
                this.Invalidate(new Rectangle(_HoveredItem.Left, _HoveredItem.Top, _HoveredItem.Width, _HoveredItem.Height));
                _HoveredItem = null;
            }
        }

        /// <summary>
        /// The hit test is repeated because _HoveredItem is only updated on mouse moves. A click
        /// outside the item or on a disabled item does nothing.
        /// </summary>
        private void ProcessFlowDrawingPanel_MouseClick(object sender, MouseEventArgs e)
        {
            // Check if we have hovered object
            if (_HoveredItem != null)
            {
                // Check if the mouse click is over the hovered item
                if (_HoveredItem.MouseOver(e.X, e.Y))
                {
                    // If is enabled we execute the command of the item             
                    if (_HoveredItem.Enabled)
                    {
                        // The event goes through the shell's Events broker service with the item
                        // as sender, so Shell must be set and must provide an EventBroker under
                        // that key.
                        ExecuteEventArgs args = new ExecuteEventArgs();
                        args.LinkCaption = _HoveredItem.Caption;
                        args.CommandId = _HoveredItem.CommandId;
                        args.CommandData = _HoveredItem.CommandData;

                        ((EventBroker)_Shell.Services["Events"]).FireEvent("Execute", _HoveredItem, args);
                    }
                }
            }        
        }

        /// <summary>
        /// Keeps the current hover if the pointer is still over it, which skips the scan. Otherwise
        /// it clears the hover and scans all items, taking the first that contains the point.
        /// Example: moving from item A straight onto item B clears A, invalidates A's rectangle,
        /// then finds B and invalidates B's.
        /// </summary>
        private void ProcessFlowDrawingPanel_MouseMove(object sender, MouseEventArgs e)
        {
            bool executed = false;

            // Check if we have a hovered item
            if (_HoveredItem != null)
            {
                // If we have a hover object we check if we are still mousing over it
                if (_HoveredItem.MouseOver(e.X, e.Y))
                {
                    _HoveredItem.Hot = true;
                    executed = true;
                }
                else
                {
                    _HoveredItem.Hot = false;
                    this.Invalidate(new Rectangle(_HoveredItem.Left, _HoveredItem.Top, _HoveredItem.Width, _HoveredItem.Height));
                    _HoveredItem = null;
                }
            }

            // Check if the mouse is over any other item
            if (!executed)
            {
                foreach (ProcessFlowItemDefinition item in _Items)
                {
                    if (item.MouseOver(e.X, e.Y))
                    {
                        _HoveredItem = item;
                        _HoveredItem.Hot = true;
                        this.Invalidate(new Rectangle(item.Left, item.Top, item.Width, item.Height));
                        break;
                    }
                }
            }

        }
        
        #endregion

        /// <summary>
        /// Requires Parent to be set. When only one scroll bar will be needed, the drawing is
        /// stretched to fill the parent up to that scroll bar. Example: with a parent of 400 by
        /// 300, a drawing of 350 by 500 and a 17-pixel vertical scroll bar, 500 exceeds 300 and 350
        /// is under 383, so the width becomes 383 while the height stays 500.
        /// </summary>
        public void ResizePanel()
        {
            Size parentSize = this.Parent.Size;
            Size drawingSize = this._DrawingPanelSize;

            if (this._DrawingPanelSize.Height > parentSize.Height && this._DrawingPanelSize.Width < (parentSize.Width - SystemInformation.VerticalScrollBarWidth))
            {
                drawingSize.Width = parentSize.Width - SystemInformation.VerticalScrollBarWidth;
            }

            // This is the same case for a drawing that is wider than the parent but short enough
            // to leave room for the horizontal scroll bar; its height is stretched to just above
            // that bar.
            if (this._DrawingPanelSize.Width > parentSize.Width && this._DrawingPanelSize.Height < (parentSize.Height - SystemInformation.HorizontalScrollBarHeight))
            {
                drawingSize.Height = parentSize.Height - SystemInformation.HorizontalScrollBarHeight - 2;
            }

            this.Size = drawingSize;        
        }

        /// <summary>
        /// Only the first SequenceBranch child is laid out. Afterwards the panel is moved to the
        /// origin and sized from the extent BuildItem accumulated, so Parent must already be set.
        /// </summary>
        public void BuildPanel(XmlNode processFlowDefinition)
        {
            // Call the recursive function that will go through all the nodes and 
            // calculate the positions for the items
            ProcessBranch(processFlowDefinition.SelectSingleNode("SequenceBranch"));
            this.Location = new Point(0, 0);
            this.ResizePanel();
        }

        /// <summary>
        /// Method to enable/disable a link in the drawing panel
        /// </summary>
        /// <param name="commandId"></param>
        /// <param name="value"></param>
        public void EnableLink(string commandId, bool value)
        {            
            // Matches on CommandData, not CommandId, and updates every item with that value. Only
            // each matched item's hot bounds are repainted.
            this.SuspendLayout();            
            foreach (ProcessFlowItemDefinition item in this._Items)
            {
                if (item.CommandData == commandId)
                {
                    item.Enabled = value;
                    this.Invalidate(item.HotItemBounds);
                }
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Method to enable/disable all the links in the panel
        /// </summary>
        /// <param name="value"></param>
        public void EnableAllLinks(bool value)
        {
            // Repaints the whole panel because every item may change.
            foreach (ProcessFlowItemDefinition item in this._Items)
            {
                item.Enabled = value;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Recursive method that will process a "SequenceFork" node and all its children
        /// </summary>
        /// <param name="forkNode">XmlNode of type SequenceFork</param>
        /// <param name="offset">The point where we need to start drawing</param>
        /// <param name="parentBranchBounds">The bounds of the parent branch</param>
        /// <param name="connections">A stack of type ProcessFlowItemDefinition</param>
        /// <returns>The Rectangle bounds of the contents of the forkNode</returns>
        private Rectangle ProcessFork(XmlNode forkNode, Point offset, Rectangle parentBranchBounds, Stack<ProcessFlowItemDefinition> connections)
        {
            // Collects the items left pending at the end of each branch. Once all branches are
            // done, these replace the caller's stack, so the next sequence item after the fork is
            // joined to the last item of every branch.
            Stack<ProcessFlowItemDefinition> LongestConnectionStack = new Stack<ProcessFlowItemDefinition>();
            // The fork starts at the given grid position with its precomputed row count and a
            // width of one column; both grow to cover the branches.
            Rectangle forkBounds = new Rectangle();
            forkBounds.X = offset.X;
            forkBounds.Y = offset.Y;
            forkBounds.Height = CalculateForkHeight(forkNode);
            forkBounds.Width = 1;
            // From here offset.Y counts rows inside the fork, so each branch starts one
            // branch-height below the previous one.
            offset = new Point();

            
            // Proceed to create all the branches in the fork 
            foreach (XmlNode childNode in forkNode.ChildNodes)
            {
                if (childNode.Name == "SequenceBranch")
                {
                    // We clone the stack and send it to the branch procesor because 
                    // the branch procesor will consume the connections.
                    Stack<ProcessFlowItemDefinition> branchConnectionClone = CloneStack(connections);
                    
                    // Every branch receives the same predecessors, so each branch's first sequence
                    // item is joined to all items that were pending before the fork; this is the
                    // fan-out.
                    Rectangle branchBounds = ProcessBranch(childNode, forkBounds, offset, parentBranchBounds, branchConnectionClone);

                    // Resize the fork bounds                     
                    offset.Y += branchBounds.Height;
                    // Example: with two branches of two items each, the first returns width 2, so
                    // the fork widens from 1 to 2; the second also returns 2, leaving it at 2,
                    // while offset.Y goes 0, 1, 2.
                    if (branchBounds.X + branchBounds.Width > forkBounds.Width)
                    {
                        forkBounds.Width = branchBounds.X + branchBounds.Width;
                        offset.X = forkBounds.Width;
                    }

                    if (branchBounds.Height > forkBounds.Height)                    
                        forkBounds.Height = branchBounds.Height;

                    // Collect the pending connections of every branch                                        
                    while (branchConnectionClone.Count > 0)
                        LongestConnectionStack.Push(branchConnectionClone.Pop());                
                }
            }

            // An empty branch returns its copy untouched, so the items before the fork stay
            // pending and later join directly to the item after the fork. Pushing the popped items
            // back restores the collected order.
            connections.Clear();
            while (LongestConnectionStack.Count > 0)
                connections.Push(LongestConnectionStack.Pop());

            return forkBounds;            
        }

        /// <summary>
        /// Root entry point: empty fork and parent bounds, origin offset and no pending items, so
        /// the first sequence item gets no incoming line.
        /// </summary>
        private Rectangle ProcessBranch(XmlNode branchNode)
        {
            return ProcessBranch(branchNode, new Rectangle(), new Point(), new Rectangle(), new Stack<ProcessFlowItemDefinition>());
        }

        /// <summary>
        /// Lays out one branch in grid units: each item takes one column at itemOffset, and a fork
        /// takes as many columns as its widest branch. The returned bounds have X 0, Y from
        /// offset.Y, the height from CalculateBranchHeight and a width equal to the columns used.
        /// Items still pending at the end go back onto previousConnections for the caller.
        /// </summary>
        private Rectangle ProcessBranch(XmlNode branchNode, Rectangle forkBounds, Point offset, Rectangle parentBranchBounds, Stack<ProcessFlowItemDefinition> previousConnections)
        {
            Rectangle branchBounds = new Rectangle();
            Stack<ProcessFlowItemDefinition> connections = new Stack<ProcessFlowItemDefinition>();
            int itemOffset = 0;

            // Set the bounds of the branch
            branchBounds.X = 0;
            branchBounds.Y = offset.Y;
            branchBounds.Height = CalculateBranchHeight(branchNode);

            // Clone stacks so we don't mess with the original
            while (previousConnections.Count > 0)
                connections.Push(previousConnections.Pop());
                       
            // Check if the starting branch have not been draw
            if (this._StartingBranchHeight < 0)
                _StartingBranchHeight = branchBounds.Height;

            // Loop thought the children
            foreach (XmlNode childNode in branchNode.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "SequenceFork":
                        // The fork starts at the column after the items already placed, shifted by
                        // the enclosing fork's origin, on this branch's row. Example: for a root
                        // branch with one item before a fork, forkBounds is empty and itemOffset
                        // is 1, so the fork starts at (1, 0).
                        Point forkOffset = new Point(forkBounds.X + itemOffset, forkBounds.Y + offset.Y);
                        Rectangle currentForkBounds = ProcessFork(childNode, forkOffset, branchBounds, connections);
                        // The fork occupies all its columns in this branch. A fork 2 wide starting
                        // at column 1 makes the branch 3 wide and sends the next item to column 3.
                        branchBounds.Width = Math.Max(currentForkBounds.Width + itemOffset, branchBounds.Width);
                        itemOffset += currentForkBounds.Width;
                        break;

                    case "SequenceItem":
                        BuildItem(childNode, itemOffset, forkBounds, branchBounds, parentBranchBounds, connections, true);
                        itemOffset++;
                        branchBounds.Width = Math.Max(branchBounds.Width, itemOffset);
                        break;

                    case "FreeItem":
                        // Free items take a column but receive no incoming line, though the next
                        // sequence item is still joined to them.
                        BuildItem(childNode, itemOffset, forkBounds, branchBounds, parentBranchBounds, connections, false);
                        itemOffset++;
                        branchBounds.Width = Math.Max(branchBounds.Width, itemOffset);
                        break;

                    default:
                        break;
                }
            }

            // Leave the stack as we received it from the parent
            while (connections.Count > 0)
                previousConnections.Push(connections.Pop());
                        
            return branchBounds;
        }   

        /// <summary>
        /// Rows a branch needs: one if it has no direct fork, otherwise the row count of its
        /// tallest direct fork, since forks on the same branch sit side by side. A branch whose
        /// forks have no children gets 0.
        /// </summary>
        private int CalculateBranchHeight(XmlNode node)
        {
            XmlNodeList forkNodes = node.SelectNodes("SequenceFork");
            int height = 0;
            
            if (forkNodes.Count > 0)
            {
                // If we get to this point we know that we are in a node
                // that has child nodes so we will do recurssion
                foreach (XmlNode forkNode in forkNodes)
                {
                    height = Math.Max(CalculateForkHeight(forkNode), height);
                }                
            }
            else
            {
                height = 1;
            }
            return height;
        }

        /// <summary>
        /// Rows a fork needs. With no fork nested anywhere below it, every child node counts as one
        /// row; with one, the branch heights are summed, since branches stack vertically. Example:
        /// a plain branch plus a branch holding a two-branch fork gives 1 + 2 = 3. Any node other
        /// than SequenceFork gives 0.
        /// </summary>
        private int CalculateForkHeight(XmlNode node)
        {
            XmlNodeList branchesNodes = null;
            int height = 0;

            if (node.Name == "SequenceFork")
            {
                branchesNodes = node.SelectNodes("SequenceBranch");
                if (node.SelectNodes(".//SequenceFork").Count > 0)
                {
                    foreach (XmlNode branchNode in branchesNodes)
                    {
                        height += CalculateBranchHeight(branchNode);
                    }
                }
                else
                {
                    height = node.ChildNodes.Count;
                }
            }
            return height;
        }        

        /// <summary>
        /// Creates one item, joins it to the pending predecessors, grows the drawing extent and
        /// leaves the new item as the only pending predecessor. Its position comes from the
        /// ProcessFlowItemDefinition constructor, using the bounds and itemOffset passed in.
        /// </summary>
        private void BuildItem(XmlNode itemNode, int itemOffset, Rectangle forkBounds, Rectangle branchBounds, Rectangle parentBranchBounds, Stack<ProcessFlowItemDefinition> previousConnections, bool isSequence)
        {
            //Replace the name of the icon with its full path
            if (itemNode.Attributes["Icon"] != null && !string.IsNullOrEmpty(itemNode.Attributes["Icon"].Value))
            {
                // Rewrites the attribute in the XML itself, so the definition keeps the combined
                // path after layout. This needs _Shell to be set.
                itemNode.Attributes["Icon"].Value = System.IO.Path.Combine(_Shell.Context.PathInfo.ImageFilesPath, itemNode.Attributes["Icon"].Value);
            }

            //Create the new ProcessFlowItemDefinition
            ProcessFlowItemDefinition item =
                new ProcessFlowItemDefinition(forkBounds, branchBounds, parentBranchBounds, itemOffset, itemNode);
            //If has past item, create the connection
            if (isSequence)
            {
                // Create the connection
                while (previousConnections.Count > 0)
                {
                    // Popping empties the stack, so each predecessor gets exactly one line to this
                    // item. Example: after a two-branch fork the stack holds both branch ends,
                    // which gives two lines into this item.
                    ProcessFlowItemDefinition pfi = previousConnections.Pop();
                    ProcessFlowConnection connection = new ProcessFlowConnection(pfi, item);
                    this._Connections.Add(connection);
                }
            }
            else
            {
                // A free item gets no incoming line, and the dropped predecessors get no further
                // outgoing line either.
                previousConnections.Clear();
            }


            // Check if the size of the drawing panel needs to be altered                            
            if (item.Right > _DrawingPanelSize.Width)
                _DrawingPanelSize.Width = item.Right;
            // Together with the width check above, this keeps _DrawingPanelSize at the largest
            // Right and Bottom of all items.
            if (item.Bottom > _DrawingPanelSize.Height)
                _DrawingPanelSize.Height = item.Bottom;

            // Add the item to the list of items to draw
            this._Items.Add(item);

            // Add our new connection item to be process later            
            previousConnections.Push(item);           
        }

        /// <summary>
        /// The items are shared and only the stack is new, so popping the copy leaves the original
        /// intact. ToArray lists items from the top, so pushing them in that order reverses the
        /// copy; this only changes the order in which BuildItem creates the lines.
        /// </summary>
        private Stack<ProcessFlowItemDefinition> CloneStack(Stack<ProcessFlowItemDefinition> original)
        {
            Stack<ProcessFlowItemDefinition> newStack = new Stack<ProcessFlowItemDefinition>();
            ProcessFlowItemDefinition[] objects = original.ToArray();

            // Clone the original backwards because that is how it is stored
            for (int i = 0; i < objects.Length ; i++)
            {
                newStack.Push(objects[i]);
            }

            return newStack;
        }
  
        #region Paint Routines

        /// <summary>
        /// Lines are drawn before items, so items cover the line ends at their connectors.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
                        
            // Draw connections
            PaintConnections(g);
            // Draw items
            PaintItems(g);                
        }
        /// <summary>
        /// Items paint in list order, so a later item covers an earlier one where they overlap.
        /// </summary>
        private void PaintItems(Graphics g)
        {
            Pen framePen = new Pen(Color.Black, 1f);
            foreach (ProcessFlowItemDefinition item in _Items)
            {
                item.DrawItem(g);
            }
            framePen.Dispose();
        }

        private void PaintConnections(Graphics g)
        {
            foreach (ProcessFlowConnection connection in _Connections)
            {
                PaintLineBetweenPoints(g, connection.StartingItem, connection.EndingItem);
            }
        }
        /// <summary>
        /// Connectors on the same row get a straight line. Otherwise the line runs right from the
        /// start connector to halfway into the margin before the end item, then vertically to the
        /// end connector's row, then right into it. Example: with EndItem.Left at 200 and a
        /// BUTTON_MARGIN of 20, the bend is at x 190.
        /// </summary>
        private void PaintLineBetweenPoints(Graphics g, ProcessFlowItemDefinition StartItem, ProcessFlowItemDefinition EndItem)
        {
            Point start = new Point();
            Point end = new Point();
            Pen linePen = new Pen(_ConnectionColor, 2f);

            if (StartItem.RightConnector.Y != EndItem.LeftConnector.Y)
            {
                // Draw line from start item to middle of the gap between the end of the panel and
                // the start of the next panel
                start = StartItem.RightConnector;
                end = new Point((int)Math.Floor(EndItem.Left - (ProcessFlowItemDefinition.BUTTON_MARGIN / 2d)), start.Y);
                g.DrawLine(linePen, start, end);

                // Draw line up from  at the middle of the gap 
                start = end;
                end.Y = EndItem.LeftConnector.Y;
                g.DrawLine(linePen, start, end);

                // Draw line from the end of the last item to the midle fo the gap between the last panel
                // and the new panel
                start = end;
                end = EndItem.LeftConnector;
                g.DrawLine(linePen, start, end);
            }
            else
            {
                g.DrawLine(linePen, StartItem.RightConnector, EndItem.LeftConnector);
            }
            linePen.Dispose();
        }
        #endregion

        #region Dispose Routines

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Name = "ProcessFlowDrawingPanel";
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        #endregion


    }
}
