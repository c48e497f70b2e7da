/*
 * Shell contract: exposes context, theme, services and gadgets. It runs a named theme with an
 * optional forced reload, and refreshes cached data, single panels, the whole area and link
 * states.
 */
using System.Windows.Forms;


namespace Sage.UI.WorkingArea
{
    public interface IShell
    {
        ShellContext Context { get; }
        string Theme { get; }
        Services Services { get; }
        Gadgets Gadgets { get; }
        ContextBuilder ContextBuilder { get; }
        void Run(string themeName, bool forceReloading);
        void RefreshCachedData();
        void RefreshPanel(string panel);
        void SetFirstRun();
        void EnableLink(string commandId, bool enable);
        void EnableAllLinks(bool enable);
        void Refresh();
        void Dispose();
    }
}
