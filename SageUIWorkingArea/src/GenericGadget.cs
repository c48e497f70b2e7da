/*
 * Abstract base for the working-area gadgets. It keeps the gadget's name, shell, cache, refresh
 * and filter flags, and a PanelTemplates collection that derived classes fill in
 * LoadPanelTemplatesConfiguration. CreatePanel and ReloadPanel look up a template by name and let
 * it build or reload the panel, passing this gadget along. The constructors do not set the shell,
 * so it must be assigned before any derived loading that reads _Shell. Dispose releases the
 * template collection.
 */
using System;
using System.Configuration;

namespace Sage.UI.WorkingArea
{
    public abstract class GenericGadget : IWorkingAreaGadget
    {
        protected string _Name;
        protected Cache __Cache;
        protected bool _SupportsRefresh;
        protected bool _SupportsFilter;
        protected IShell _Shell;
        protected PanelTemplates _Templates;

        public abstract event OnStartBackgroundLoad StartBackgroundLoad;
        public abstract event OnEndBackgroundLoad EndBackgroundLoad;
        public abstract event OnRaiseException RaiseException;
        public abstract void LoadPanelTemplatesConfiguration();
        public abstract void ReLoadPanelTemplateConfiguration(string panelName);
        public abstract void Load(IWorkingAreaPanel panel);
        public abstract void Run(IWorkingAreaPanel panel);
        /// <summary>
        /// Defaults are no cache, an empty name, refresh on, filter off and an empty template list.
        /// Derived constructors may change the flags; ProcessFlowGadget turns refresh off.
        /// </summary>
        public GenericGadget()
        {
            __Cache = null;
            _Name = "";
            _SupportsRefresh = true;
            _SupportsFilter = false;
            _Templates = new PanelTemplates();
        }

        public GenericGadget(string Name):
            this()
        {
           _Name = Name;
         }

        public virtual IShell Shell
        {
            get { return _Shell; }
            set { _Shell = value; }
        }

        public virtual PanelTemplates PanelTemplates
        {
            get { return _Templates; }
        }

        public virtual Cache                                                 _Cache
        {
            get
            {
                return __Cache;
            }

            set
            {
                __Cache = value;
            }
        }

        public virtual string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public virtual bool SupportsRefresh
        {
            get
            {
                return _SupportsRefresh;
            }

            set
            {
                _SupportsRefresh = value;
            }
        }

        public virtual bool SupportsFilter
        {
            get
            {
                return _SupportsFilter;
            }

            set
            {
                _SupportsFilter = value;
            }
        }

        /// <summary>
        /// Any exception from the template lookup is replaced by a ConfigurationException. Its text
        /// is the localized message, then the template name, then the gadget name in brackets, for
        /// example "Steps (ProcessFlowGadget)" after the message.
        /// </summary>
        public virtual IWorkingAreaPanel CreatePanel(string templateName, string templateParameters, string name)
        {
            IWorkingAreaPanelTemplate Template = null;
            try          {                 Template = _Templates[templateName];             }
            catch (Exception)
            {
                throw new ConfigurationException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorNoExistTemplatePanel) 
                                                + templateName + " (" + _Name + ")");
            }

            return Template.CreatePanel(this, name, templateParameters);
        }

        /// <summary>
        /// Uses the same lookup and error text as CreatePanel; the template that is found reloads
        /// the given panel in place.
        /// </summary>
        public virtual void ReloadPanel(string templateName, IWorkingAreaPanel panel)
        {
            IWorkingAreaPanelTemplate Template = null;
            try { Template = _Templates[templateName]; }
            catch (Exception) 
            {                 throw new ConfigurationException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorNoExistTemplatePanel) 
                                                            +  templateName + " (" + _Name + ")");             }

            Template.ReloadPanel(panel);
        }
        /// <summary>
        /// Only the templates are disposed here; the cache is not touched.
        /// </summary>
        public virtual void Dispose()
        {
            _Templates.Dispose();
        }
    }
}
