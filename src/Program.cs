using System;
using System.Windows.Forms;
using XrtConfigurationTool.Localization;

namespace XrtConfigurationTool
{
    static class Program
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
            ProjResourceMgrFact.SetDefaultCulture(XrtCurrentUserSettings.Instance.LangSelMgr.SelectedCulture);
            Application.Run(new Main(args));
        }
    }
}
