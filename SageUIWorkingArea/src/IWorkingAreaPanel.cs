/*
 * Panel contract: a preferred size with grow flags, the actual height and width, a matrix position
 * in the workspace, and its gadget, frame and content container. Load and Run start the panel;
 * Position and Resize place it.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Sage.UI.WorkingArea
{
    public interface IWorkingAreaPanel
    {
        string Name { get; set; }
        string Id { get; set; }
        int PreferredHeight { get; set; }
        int PreferredWidth { get; set; }
        bool HeightCanGrow { get; set; }
        bool WidthCanGrow { get; set; }

        int Height { get; set; }
        int Width { get; set; }

        System.Drawing.Point MatrixPosition { get; set; }

        IWorkingAreaGadget Gadget { get; }
        IPanelFrame Frame { get; }
        UserControl Container { get; }

        void Load();
        void Run();
        void Position(System.Drawing.Point panelPosition);
        void Resize(System.Drawing.Size panelSize);

        void Dispose();
    }
}
