/*
 * Frame contract: a client area that hosts panel content, a name, and a refresh flag.
 */
namespace Sage.UI.WorkingArea
{
    public interface IPanelFrame
    {
        System.Windows.Forms.Panel Client { get; }
        string Name { get; set; }
        bool SupportsRefresh { get; set; }
    }
}
