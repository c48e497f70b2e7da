/*
 * Dispatch-based callbacks to the host container: executing commands, supplying configuration and
 * per-panel cached data through out parameters, and persisting cached data.
 */
using System.Runtime.InteropServices;

namespace Sage.UI.WorkingArea
{
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IShellContainerEvents
    {
        void Execute(string linkCaption, string commandId, string commandData);
        void RequestConfiguration(out string workingAreaConfiguration);
        void RequestCachedData(string panelId, out string cachedData);
        void PersistCachedData(string panelId, string cachedData);
    }
}
