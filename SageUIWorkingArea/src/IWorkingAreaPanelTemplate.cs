/*
 * Template contract: preferred size, grow flags and the raw configuration element. From these,
 * panels are created for a gadget, with or without an explicit name, or reloaded.
 */
using System.Xml;

namespace Sage.UI.WorkingArea
{
    public interface IWorkingAreaPanelTemplate
    {
        string Name { get; set; }
        int PreferredHeight { get; set; }
        int PreferredWidth { get; set; }
        bool HeightCanGrow { get; set; }
        bool WidthCanGrow { get; set; }
        XmlNode AdditionalConfiguration { get; set; }

        IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters);
        IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters);

        void ReloadPanel(IWorkingAreaPanel panel);

        void Dispose();
    }
}
