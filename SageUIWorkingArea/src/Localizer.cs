/*
 * Gives the shell's texts in the application's language. Run reads the file
 * WorkingAreaShell.Localization.<language>.xml from the common working-area folder, falling back to
 * the default language PTG; each Resource element holds the text of one LocalizationResourceIds
 * value, and the arguments fill its {0}, {1}... places.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Sage.UI.WorkingArea
{
    public class Localizer
    {
        private const string DefaultLanguageCode = "PTG";
        private string _LanguageCode = "";
        private Dictionary<int, string> _Texts = new Dictionary<int, string>();

        public string LanguageCode
        {
            get { return _LanguageCode; }
        }

        public void Run(IShell runningShell)
        {
            _LanguageCode = runningShell.Context.ApplicationInfo.LanguageCode;
            string path = runningShell.Context.PathInfo.CommonWorkingAreaFilesPath;
            string file = Path.Combine(path, "WorkingAreaShell.Localization." + _LanguageCode + ".xml");
            if (!File.Exists(file))
                file = Path.Combine(path, "WorkingAreaShell.Localization." + DefaultLanguageCode + ".xml");

            XmlDocument texts = new XmlDocument();
            texts.Load(file);
            _Texts.Clear();
            foreach (XmlNode resource in texts.DocumentElement.SelectNodes("Resource"))
                _Texts[int.Parse(resource.Attributes["Id"].Value)] = resource.InnerText;
        }

        public string GetResourceString(WorkingAreaShell.LocalizationResourceIds id, params string[] args)
        {
            string text;
            if (!_Texts.TryGetValue((int)id, out text))
                return id.ToString();
            return args.Length > 0 ? string.Format(text, args) : text;
        }

        /// <summary>
        /// Forgets the language too, so that the next shell's Run loads the texts again.
        /// </summary>
        public void Dispose()
        {
            _LanguageCode = "";
            _Texts.Clear();
        }
    }
}
