/*
 * Stand-in for the host ERP program, which embeds ShellContainer and cannot be had here. It does
 * the host's part and no more: a window holding a ShellContainer; Shell.Context filled from
 * Host.settings.xml; the text of RequestCachedData/PersistCachedData kept in files of the cache
 * folder; each Execute written to standard output; Shell.Run(theme, false) with the theme from the
 * command line. The user's customised page configuration lives in the custom folder, which the
 * first start fills with a copy of the shipped working-area files (the page configuration and the
 * gadgets' thumbnails beside it).
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Sage.UI.WorkingArea;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            string settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.settings.xml");
            Form window = new Form();
            window.Text = "ERP";
            window.Size = new System.Drawing.Size(1000, 760);
            ShellContainer container = new ShellContainer();
            container.Dock = DockStyle.Fill;
            window.Controls.Add(container);
            Join(container, settings);
            window.Shown += delegate { container.Shell.Run(args.Length > 0 ? args[0] : "", false); };
            Application.Run(window);
        }

        /// <summary>
        /// Fills the shell's context from the settings file and answers the container's events.
        /// </summary>
        public static void Join(ShellContainer container, string settingsFile)
        {
            XmlDocument settings = new XmlDocument();
            settings.Load(settingsFile);
            XmlElement root = settings.DocumentElement;
            string folder = Path.GetDirectoryName(Path.GetFullPath(settingsFile));
            ShellContext context = container.Shell.Context;

            XmlElement application = (XmlElement)root.SelectSingleNode("Application");
            context.ApplicationInfo.Code = application.GetAttribute("Code");
            context.ApplicationInfo.Name = application.GetAttribute("Name");
            context.ApplicationInfo.LanguageCode = application.GetAttribute("LanguageCode");
            context.ApplicationInfo.DefaultSite = application.GetAttribute("DefaultSite");

            XmlElement company = (XmlElement)root.SelectSingleNode("Company");
            context.CompanyInfo.Code = company.GetAttribute("Code");
            context.CompanyInfo.Name = company.GetAttribute("Name");
            context.CompanyInfo.Address = company.GetAttribute("Address").Replace("\\n", "\n");
            context.CompanyInfo.FiscalNumber = int.Parse(company.GetAttribute("FiscalNumber"));
            context.CompanyInfo.ConnectionString = company.GetAttribute("ConnectionString");
            context.CompanyInfo.ClientDataProvider = (ClientDataProviders)Enum.Parse(typeof(ClientDataProviders), company.GetAttribute("DataProvider"));

            XmlElement user = (XmlElement)root.SelectSingleNode("User");
            context.UserInfo.UserName = user.GetAttribute("Name");
            context.UserInfo.UserGroup = user.GetAttribute("Group");
            context.UserInfo.DisplayName = user.GetAttribute("DisplayName");

            XmlElement paths = (XmlElement)root.SelectSingleNode("Paths");
            context.PathInfo.CommonFilesPath = Path.Combine(folder, paths.GetAttribute("Common"));
            context.PathInfo.BaseFilesPath = Path.Combine(folder, paths.GetAttribute("Base"));
            context.PathInfo.CustomFilesPath = Path.Combine(folder, paths.GetAttribute("Custom"));
            context.CompanyInfo.DatabaseFilesPath = context.PathInfo.CustomFilesPath;

            string configuration = context.ApplicationInfo.Code + ".WorkingAreaShell.xml";
            if (!File.Exists(Path.Combine(context.PathInfo.CustomWorkingAreaFilesPath, configuration)))
                Copy(context.PathInfo.BaseWorkingAreaFilesPath, context.PathInfo.CustomWorkingAreaFilesPath);

            string cache = Path.Combine(folder, paths.GetAttribute("Cache"));
            Directory.CreateDirectory(cache);
            // The library calls these from its worker threads, at once for panels with the same query.
            object cacheFiles = new object();
            container.RequestCachedData += delegate(string panelId, out string cachedData)
            {
                string file = Path.Combine(cache, CacheManager.GetMD5Hash(panelId) + ".txt");
                lock (cacheFiles)
                    cachedData = File.Exists(file) ? File.ReadAllText(file) : null;
            };
            container.PersistCachedData += delegate(string panelId, string cachedData)
            {
                lock (cacheFiles)
                    File.WriteAllText(Path.Combine(cache, CacheManager.GetMD5Hash(panelId) + ".txt"), cachedData);
            };
            container.Execute += delegate(string linkCaption, string commandId, string commandData)
            {
                Console.WriteLine("Execute: caption=\"" + linkCaption + "\" commandId=\"" + commandId + "\" commandData=\"" + commandData + "\"");
            };
        }

        /// <summary>
        /// Copies a folder with its files and subfolders.
        /// </summary>
        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }
}
