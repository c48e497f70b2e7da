/*
 * Gadget contract: a gadget loads its panel templates from configuration, creates or reloads
 * panels from a named template, and is bound to a panel through Load before Run. Its events report
 * the start and end of a background load and any exception, each naming the affected panel.
 */
using System;

namespace Sage.UI.WorkingArea
{
    public delegate void OnStartBackgroundLoad(IWorkingAreaPanel panel);
    public delegate void OnEndBackgroundLoad(IWorkingAreaPanel panel);
    public delegate void OnRaiseException(IWorkingAreaPanel panel, Exception panelException);

    public interface IWorkingAreaGadget
    {
        // backgroundload panel
        event OnStartBackgroundLoad StartBackgroundLoad;
        event OnEndBackgroundLoad EndBackgroundLoad;
        // exception
        event OnRaiseException RaiseException;

        IShell Shell { get; set; }
        PanelTemplates PanelTemplates { get; }

        string Name { get; set; }

        /// <summary>
        /// Capability flags; DataSetPanel turns on SupportsFilter when given a non-empty
        /// expression.
        /// </summary>
        bool SupportsRefresh { get; set; }
        bool SupportsFilter { get; set; }
        Cache _Cache { get; set; }

        IWorkingAreaPanel CreatePanel(string templateName, string templateParameters, string name);
        void ReloadPanel(string templateName, IWorkingAreaPanel panel);
        void LoadPanelTemplatesConfiguration();
        void ReLoadPanelTemplateConfiguration(string panelName);
        void Load(IWorkingAreaPanel panel);
        void Run(IWorkingAreaPanel panel);

        void Dispose();
    }
}
