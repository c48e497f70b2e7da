/*
 * Builds process-flow panel templates from a signed XML file and forwards option-menu picks from
 * those panels as shared Execute events. The file is looked up in the gadget's folder under two
 * prefixes in turn, and its signature is checked before each PanelTemplate node becomes a
 * template. Load must run before any menu pick, because it fetches the event broker that the menu
 * handler fires through.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;

namespace Sage.UI.WorkingArea
{
    internal class ProcessFlowGadget: GenericGadget
    {
        private EventBroker _Events;
        private ProcessFlowPanel _Panel = null;
        private bool _Disposing = false;

        public ProcessFlowGadget(): base("ProcessFlowGadget")
        {
            _SupportsRefresh = false;
            _Disposing = false;
        }

        private void OnStartBackgroundLoad()
        {
            StartBackgroundLoad(_Panel);
        }

        private void OnEndBackgroundLoad()
        {
            EndBackgroundLoad(_Panel);
        }

        private void OnRaiseException(Exception exception)
        {
            RaiseException(_Panel, exception);
        }

        public override event OnStartBackgroundLoad StartBackgroundLoad;
        public override event OnEndBackgroundLoad EndBackgroundLoad;
        public override event OnRaiseException RaiseException;

        public override void ReLoadPanelTemplateConfiguration(string panelName)
        {
        }

        public override void LoadPanelTemplatesConfiguration()
        {
            string Prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string FilesPath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
            string FileName = null;
            XmlDocument d = null;

            // With base folder B, name ProcessFlowGadget and prefix P, the path is
            // B\ProcessFlowGadget\P.ProcessFlowGadget.xml.
            FileName = Path.Combine(FilesPath, _Name, Prefix + "." + _Name + ".xml");

            if (!File.Exists(FileName))
            {
                // If that file is absent, the name is rebuilt with the prefix from the overload
                // that takes an argument. If neither file exists, no templates are added and no
                // error is raised.
                Prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                FilesPath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                FileName = Path.Combine(FilesPath, _Name, Prefix + "." + _Name + ".xml");
            }

            // The signature is checked with the same prefix that found the file, before the XML is
            // read. The cast requires the shell to be a WorkingAreaShell.
            if (File.Exists(FileName))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(FileName, Prefix);

                d = new XmlDocument();
                d.Load(FileName);
                XmlNodeList Steps = d.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate");
                foreach (XmlNode Step in Steps)
                {
                    // A missing attribute, or a value that int.Parse or Boolean.Parse rejects,
                    // throws and stops the loop; templates already added stay in place.
                    string Id = Step.Attributes["Id"].Value;
                    XmlNode General = Step.SelectSingleNode("General");
                    int Height = int.Parse(General.Attributes["Height"].Value);
                    int Width = int.Parse(General.Attributes["Width"].Value);
                    bool CanGrowHeight = Boolean.Parse(General.Attributes["HeightCanGrow"].Value);
                    bool CanGrowWidth = Boolean.Parse(General.Attributes["WidthCanGrow"].Value);
                    ProcessFlowPanelTemplate Template = new ProcessFlowPanelTemplate();
                    Template.PreferredHeight = Height;
                    Template.PreferredWidth = Width;
                    Template.HeightCanGrow = CanGrowHeight;
                    Template.WidthCanGrow = CanGrowWidth;
                    Template.Name = Id;
                    // The whole node is kept so the template can read its step-specific settings
                    // later.
                    Template.AdditionalConfiguration = Step;
                    _Templates.Add(Template);
                }
            }
        }

        public override void Load(IWorkingAreaPanel panel)
        {
            ProcessFlowPanel p = (ProcessFlowPanel) panel;
            _Panel = p;

            // Each call adds another menu handler, so loading the same panel twice fires each pick
            // twice.
            _Events = (EventBroker) _Shell.Services["Events"];

            ((PanelFrame)p.Frame).ExecuteOptionMenu += new PanelFrame.OnExecutionOptionMenu(PanelFrame_ExecuteOptionMenu);
        }

        public override void Run(IWorkingAreaPanel panel)
        {
        }

        public override void Dispose()
        {
            _Disposing = true;
            base.Dispose();
        }

        /// <summary>
        /// Each pick becomes an Execute event with the menu title as caption, "OptionMenu" as
        /// command id and the action as command data.
        /// </summary>
        private void PanelFrame_ExecuteOptionMenu(string title, string action)
        {
            ExecuteEventArgs e = new ExecuteEventArgs();
            e.LinkCaption = title;
            e.CommandId = "OptionMenu";
            e.CommandData = action;
            _Events.FireEvent("Execute", _Panel, e);
        }
    }
}
