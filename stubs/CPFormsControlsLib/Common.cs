// Stand-in for the maker's CPFormsControlsLib: root namespace (Translator, CommonConfig, window interfaces, upload/download events, AboutForm).
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NnmMessaging.Localization;
using NnmMessaging.Util;

namespace CPFormsControlsLib
{
    /// <summary>
    /// The product-wide string table. Stands in for the maker's language pack by reading the
    /// running program's (entry assembly's) main resources; falls back to the calling assembly
    /// when there is no entry assembly.
    /// </summary>
    public static class Translator
    {
        private static readonly object sync = new object();
        private static ProjResourceMgr lang;

        public static ProjResourceMgr Lang
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (lang == null)
                {
                    Assembly caller = Assembly.GetCallingAssembly();
                    lock (sync)
                    {
                        if (lang == null)
                        {
                            lang = new ProjResourceMgr(Assembly.GetEntryAssembly() ?? caller);
                        }
                    }
                }
                return lang;
            }
        }
    }

    /// <summary>
    /// Settings shared by the library's forms.
    /// </summary>
    public static class CommonConfig
    {
        public static string CllLogFolderPath { get; set; }

        public static string CllLogConfigFilePath { get; set; }

        /// <summary>Background of status fields that show a warning.</summary>
        public static Color WarningBackgroundColor { get; } = Color.LightYellow;

        /// <summary>How a list-view column compares its texts (stored in ColumnHeader.Tag).</summary>
        public enum SORT_TYPE
        {
            STRING,
            NUMERIC
        }
    }

    /// <summary>Implemented by the program's main window.</summary>
    public interface IMainFrm
    {
    }

    /// <summary>A child window that can be closed without asking the user.</summary>
    public interface IForceClose
    {
        void ForceClose();
    }

    /// <summary>Kind of file transfer a window runs.</summary>
    public enum UploadDownloadType
    {
        Upload,
        Download
    }

    public class UploadDownloadStateChangedEventArgs : EventArgs
    {
        public UploadDownloadStateChangedEventArgs(UploadDownloadType udType, bool isUploadingDownloading)
        {
            UdType = udType;
            IsUploadingDownloading = isUploadingDownloading;
        }

        public UploadDownloadType UdType { get; }

        public bool IsUploadingDownloading { get; }
    }

    /// <summary>A window that reports when a transfer starts or ends.</summary>
    public interface IUploadDownload
    {
        event EventHandler<UploadDownloadStateChangedEventArgs> UploadDownloadStateChange;
    }

    /// <summary>The "About" dialog: the program's product name and version.</summary>
    public class AboutForm : Form, IForceClose
    {

        public AboutForm(Form owner)
        {
            string product = owner.GetType().Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            Dialogs.Layout(this, "About " + product, new object[] {
                null, new Label { Name = "lblProduct", Text = product },
                null, new Label { Name = "lblVersion", Text = "Version " + NtiVersion.CurrentVersion().GetVersionString() } },
                Dialogs.Button("OK", (s, e) => Close()));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
        }

        public void ForceClose()
        {
            Close();
        }
    }
}
