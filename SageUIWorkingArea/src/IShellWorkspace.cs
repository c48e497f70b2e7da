/*
 * Workspace contract: holds panels in a container, loads and runs them, finds panels by name or
 * the favourites gadget, and positions and sizes itself.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Sage.UI.WorkingArea
{
    internal interface IShellWorkspace
    {
        UserControl Container { get; }
        bool AddPanel(IWorkingAreaPanel panel);
        void Load();
        void Run();
        FavoritesGadget FindFavoritePanel();
        IWorkingAreaPanel GetPanel(string name);

        void Dispose();

        void Position(System.Drawing.Point workspacePosition);
        void Resize(System.Drawing.Size workspaceSize);
    }
}
