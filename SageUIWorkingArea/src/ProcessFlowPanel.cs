/*
 * Hosts a process-flow container inside the generic panel frame and forwards link building and
 * enabling calls to it. The panel owns a fresh gadget and container created in Initialize. The
 * gadget-taking constructor only copies Shell and Name from the caller's gadget onto that fresh
 * gadget and passes the shell on to the container. Disposal releases the gadget and the container
 * before the base panel.
 */
using System.Xml;

namespace Sage.UI.WorkingArea
{
  using Properties;
  class ProcessFlowPanel : GenericPanel
  {
    #region Attributes

    private ProcessFlowGadget _Gadget = null;
    private ProcessFlowPanelContainer _Container = null;
    #endregion

    #region Constructors

    public ProcessFlowPanel(ProcessFlowGadget gadget)
    {
      Initialize();

      // The passed gadget itself is not kept and only its shell and name are copied, so Initialize
      // must run first to create the objects that receive them.
      this._Gadget.Shell = gadget.Shell;
      this._Gadget.Name = gadget.Name;
      this._Container.Shell = this._Gadget.Shell; // The gadget containes the shell.
    }

    #endregion

    public ProcessFlowPanel() 
		{
			Initialize();
		}

    public void BuildPanel(XmlNode processFlowDefinition)
    {
      this._Container.BuildPanel(processFlowDefinition);
    }

    public void EnableLink(string commandId, bool value)
    {
      this._Container.EnableLink(commandId, value);
    }

    public void EnableAllLinks(bool value)
    {
      this._Container.EnableAllLinks(value);
    }


		#region Private methods
		private void Initialize()
		{
			this._Name = "ProcessFlowPanel";
			// Starts at 1 by 1 with growth disabled; Resize then stretches the container to the
			// frame's client area.
			this._PreferredHeight = 1;
			this._PreferredWidth = 1;
			this._HeightCanGrow = false;
			this._WidthCanGrow = false;
      this.Height = this._PreferredHeight;
      this.Width = this._PreferredWidth;

      this._Gadget = new ProcessFlowGadget();
      this._Container = new ProcessFlowPanelContainer();
      this._PanelFrame.Client.Controls.Add(this._Container);
      this._PanelFrame.MaximizePanel += new PanelFrame.OnMaximizePanel(_PanelFrame_MaximizePanel);
						
		}

    #endregion

    #region IWorkingAreaPanel Members

    public override System.Windows.Forms.UserControl Container
    {
      get { return this._Container; }
    }

    public override IWorkingAreaGadget Gadget
    {
      get 
      {
        return this._Gadget;
      }
    }

    public override void Run()
    {
      this.Gadget.Run(this);
    }


    public override void Dispose()
    {
      this._Gadget.Dispose();
      this._Container.Dispose();
      
      base.Dispose();
    }

    public override void Resize(System.Drawing.Size gadgetSize)
    {
      base.Resize(gadgetSize);
      // Runs after the base resize so that the frame's client size is already updated when it is
      // copied.
      this._Container.Width = this._PanelFrame.Client.Size.Width;
      this._Container.Height = this._PanelFrame.Client.Size.Height;
    }

    void _PanelFrame_MaximizePanel()
    {
      this.MaximizePanel();
    }
    #endregion Private methods

  }
}
