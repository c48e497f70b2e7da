/*
 * Kinds of preview panel: existing, new or free, each with a fixed value.
 */
namespace Sage.UI.WorkingArea
{
    internal enum PreviewPanelTypes
    {
        ExistingPanel = 0,
        NewPanel = 1,
        FreePanel = 2
    }
}
