/*
 * Frame contract: a client area that hosts panel content, a name, a refresh flag, and the option
 * menu and refresh events.
 */
namespace Sage.UI.WorkingArea
{
    public interface IPanelFrame
    {
        System.Windows.Forms.Panel Client { get; }
        string Name { get; set; }
        bool SupportsRefresh { get; set; }
        event PanelFrame.OnExecutionOptionMenu ExecuteOptionMenu;
        event PanelFrame.OnRefreshCachedData RefreshCachedData;
    }
}
