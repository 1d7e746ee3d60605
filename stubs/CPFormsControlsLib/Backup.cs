// Stand-in for the maker's CPFormsControlsLib: the backup/restore window (BackupStatus), base of the program's XrtBackupStatus.
using System;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Backup;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.Backup
{
    /// <summary>
    /// Backs up the site's legacy configuration to a file and restores it. Derived windows add
    /// their own data through the protected virtual methods.
    /// </summary>
    public class BackupStatus : Form
    {
        protected CancellationTokenSource tokenSource = new CancellationTokenSource();
        protected NtiNetConnection netCon;
        protected string defaultOutputPath;
        protected object backupFileDecoder;

        // Designer fields of the derived window's layout.
        protected ToolTip toolTip1;
        protected TabControl tabControl1;
        protected TabPage tabPage1;
        protected TabPage tabPage2;
        protected Panel panel2;
        protected Panel panel4;
        protected GroupBox groupBox1;
        protected GroupBox groupBox2;
        protected Panel pnlRestoreProgress;
        protected Panel pnlBackupProgress;
        protected Button button2;
        protected Button button3;
        protected Button btnStartBackup;
        protected Button btnBackupLocation;
        protected Button btnStartRestore;
        protected Button btnRestoreLocation;
        protected Button btnCancel;
        protected TextBox textBox1;
        protected TextBox tbBackupFilename;
        protected TextBox tbRestoreFilename;
        protected Label label1;
        protected Label label2;
        protected Label label3;
        protected Label lblCancel;
        protected Label lblRestore;
        protected Label lblBackup;
        protected Label lblBackupSuccess;
        protected Label lblErrorCount;
        protected ProgressBar pbarRestore;
        protected ProgressBar pbarBackup;
        protected RadioButton rbRestoreAll;
        protected RadioButton rbRestoreConfigurationOnly;
        protected RadioButton rbRestoreUsersOnly;

        /// <summary>Set when a restore needs the site rebooted.</summary>
        public bool RebootNeeded { get; set; }

        /// <summary>Set when a restore needs the connection dropped.</summary>
        public bool DisconnectNeeded { get; set; }

        public BackupStatus()
        {
        }

        public BackupStatus(NtiNetConnection c, string defaultOutputPath)
        {
            this.netCon = c;
            this.defaultOutputPath = defaultOutputPath;
        }

        protected virtual NtiConfig DownloadLegacyConfiguration()
        {
            throw new NotImplementedException();
        }

        protected virtual bool SendLegacySiteConfiguration(IBackupFile buFile)
        {
            throw new NotImplementedException();
        }

        protected virtual IBackupFile CreateLegacyBuFile(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList)
        {
            throw new NotImplementedException();
        }

        protected virtual IBackupFile LoadAndUnpackageData(string restoreFilePath, out bool errorsFound)
        {
            throw new NotImplementedException();
        }
    }
}
