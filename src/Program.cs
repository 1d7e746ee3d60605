using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using XrtConfigurationTool.Localization;

namespace XrtConfigurationTool
{
    public static class Program
    {
        /// <summary>
        /// The saved language is applied before the main window is built, so its texts come in
        /// that language.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            CultureInfo culture = XrtCurrentUserSettings.Instance.LangSelMgr.SelectedCulture;
            ProjResourceMgrFact.SetDefaultCulture(culture);
            // Mono's CultureInfo has none of the private fields SetDefaultCulture sets; the public API works on both.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            Main main = CreateMain(args);
            if (main != null)
            {
                Application.Run(main);
            }
        }

        /// <summary>
        /// The main window, or null when it closed itself while being built: a launch whose
        /// connection arguments fail to parse closes it in its constructor, and under Mono the
        /// closed window then fails on setting its title.
        /// </summary>
        public static Main CreateMain(string[] args)
        {
            try
            {
                Main main = new Main(args);
                return main.IsDisposed ? null : main;
            }
            catch (NullReferenceException) when (args.Length > 5)
            {
                return null;
            }
        }
    }
}
