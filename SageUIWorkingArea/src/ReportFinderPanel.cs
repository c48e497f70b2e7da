/*
 * Shows a report tree and opens the chosen report through the panel's own ReportFinderGadget. That
 * gadget is always a new instance; the constructor that takes a gadget only copies its shell and
 * name. Opening a node with a Tag passes the node text and the tag text to the gadget; nodes
 * without a Tag are ignored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Sage.UI.WorkingArea
{
    internal class ReportFinderPanel: GenericPanel
    {
        private ReportFinderGadget _Gadget;
        private ReportFinderPanelContainer _Container;
        public XmlNode AdditionalConfiguration;

        /// <summary>
        /// The shell also goes to the container for its preview picture. The parameterless
        /// constructor leaves both the gadget and the container without a shell.
        /// </summary>
        public ReportFinderPanel(ReportFinderGadget gadget)
        {
            Initialize();
            _Gadget.Shell = gadget.Shell;
            _Gadget.Name = gadget.Name;
            _Container.ShellPreviewPicture = gadget.Shell;
        }

        public ReportFinderPanel()
        {
            Initialize();
        }

        public TreeView Reports
        {
            get { return _Container.Reports; }
        }

        public void SetPreviewPicture(string pictureFile)
        {
            _Container.SetPreviewPicture(pictureFile);
        }

        private void Initialize()
        {
            Name = "ReportFinderPanel";

            // The panel starts at 1 by 1 and cannot grow; later sizing comes through Resize.
            _PreferredHeight = _PreferredWidth = 1;
            _HeightCanGrow = _WidthCanGrow = false;
            Height = _PreferredHeight;
            Width = _PreferredWidth;
            _Gadget = new ReportFinderGadget();

            _Container = new ReportFinderPanelContainer();
            _Container.OpenReport += new EventHandler(_Container_OpenReport);
            _PanelFrame.Client.Controls.Add(_Container);
            _PanelFrame.MaximizePanel += new PanelFrame.OnMaximizePanel(PanelFrame_MaximizePanel);
        }

        private void PanelFrame_MaximizePanel()
        {
            MaximizePanel();
        }

        private void _Container_OpenReport(object sender, EventArgs e)
        {
            if (_Container.Reports.SelectedNode.Tag != null)
            {
                _Gadget.OpenReport(_Container.Reports.SelectedNode.Text, _Container.Reports.SelectedNode.Tag.ToString());
            }
        }

        public override UserControl Container
        {
            get { return _Container; }
        }

        public override IWorkingAreaGadget Gadget
        {
            get { return _Gadget; }
        }

        public override void Run()
        {
            Gadget.Run(this);
        }

        public override void Dispose()
        {
            _Gadget.Dispose();
            _Container.Dispose();
            base.Dispose();
        }
        /// <summary>
        /// The base sizes the frame first, then the container is made to fill the frame's client
        /// area.
        /// </summary>
        public override void Resize(Size gadgetSize)
        {
            base.Resize(gadgetSize);
            _Container.Width = _PanelFrame.Client.Size.Width;
            _Container.Height = _PanelFrame.Client.Size.Height;
        }
    }
}
