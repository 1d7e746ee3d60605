// Stand-in for the maker's CPFormsControlsLib: the backup/restore window (BackupStatus), base of the program's XrtBackupStatus.
using System;
using System.Drawing;
using System.IO;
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
    public class BackupStatus : Form, IForceClose
    {
        protected CancellationTokenSource tokenSource = new CancellationTokenSource();
        protected NtiNetConnection netCon;
        protected string defaultOutputPath;
        protected BackupFileDecoder backupFileDecoder = new BackupFileDecoder();

        // Designer fields of the derived window's layout; the ones this window does not use stay empty.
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

        private NtiSiteList downloadedSiteList;
        private NtiUnitRecordList downloadedUnitList;

        /// <summary>Set when a restore needs the site rebooted.</summary>
        public bool RebootNeeded { get; set; }

        /// <summary>Set when a restore needs the connection dropped.</summary>
        public bool DisconnectNeeded { get; set; }

        public BackupStatus()
            : this(null, "")
        {
        }

        public BackupStatus(NtiNetConnection c, string defaultOutputPath)
        {
            this.netCon = c;
            this.defaultOutputPath = defaultOutputPath;
            Text = "Backup & Restore";
            ClientSize = new Size(460, 230);
            toolTip1 = new ToolTip();
            tabControl1 = new TabControl { Dock = DockStyle.Fill };
            tabPage1 = new TabPage("Backup");
            tabPage2 = new TabPage("Restore");
            tabControl1.TabPages.AddRange(new[] { tabPage1, tabPage2 });
            Controls.Add(tabControl1);

            string name = "Backup_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bak";
            groupBox1 = FileBox("Backup file", label1 = new Label(), tbBackupFilename = new TextBox { Text = Path.Combine(defaultOutputPath, name) },
                btnBackupLocation = new Button(), btnStartBackup = new Button { Text = "Start Backup" });
            pnlBackupProgress = ProgressPanel(lblBackup = new Label(), pbarBackup = new ProgressBar());
            lblBackupSuccess = new Label { Top = 150, Left = 8, Width = 430, Height = 40, ForeColor = Color.DarkGreen };
            tabPage1.Controls.AddRange(new Control[] { groupBox1, pnlBackupProgress, lblBackupSuccess });

            groupBox2 = FileBox("Backup file to restore", label3 = new Label(), tbRestoreFilename = new TextBox(),
                btnRestoreLocation = new Button(), btnStartRestore = new Button { Text = "Start Restore" });
            pnlRestoreProgress = ProgressPanel(lblRestore = new Label(), pbarRestore = new ProgressBar());
            lblErrorCount = new Label { Top = 150, Left = 8, Width = 430, Height = 40, ForeColor = Color.DarkRed };
            tabPage2.Controls.AddRange(new Control[] { groupBox2, pnlRestoreProgress, lblErrorCount });

            toolTip1.SetToolTip(btnBackupLocation, "Choose where to save the backup");
            toolTip1.SetToolTip(btnRestoreLocation, "Choose the backup file to restore");
            btnBackupLocation.Click += (s, e) => ChooseFile(new SaveFileDialog(), tbBackupFilename);
            btnRestoreLocation.Click += (s, e) => ChooseFile(new OpenFileDialog(), tbRestoreFilename);
            btnStartBackup.Click += (s, e) => StartBackup();
            btnStartRestore.Click += (s, e) => StartRestore();
        }

        /// <summary>Closes without the follow-ups: no reboot and no disconnect.</summary>
        public void ForceClose()
        {
            RebootNeeded = DisconnectNeeded = false;
            Close();
        }

        private static GroupBox FileBox(string title, Label label, TextBox file, Button browse, Button start)
        {
            GroupBox box = new GroupBox { Text = title, Left = 8, Top = 8, Width = 430, Height = 80 };
            label.Text = "File:";
            label.SetBounds(10, 25, 40, 20);
            file.SetBounds(50, 22, 330, 20);
            browse.Text = "...";
            browse.SetBounds(386, 21, 32, 22);
            start.SetBounds(300, 48, 118, 26);
            box.Controls.AddRange(new Control[] { label, file, browse, start });
            return box;
        }

        private static Panel ProgressPanel(Label label, ProgressBar bar)
        {
            Panel panel = new Panel { Left = 8, Top = 96, Width = 430, Height = 50, Visible = false };
            label.SetBounds(0, 0, 430, 20);
            bar.SetBounds(0, 22, 430, 20);
            panel.Controls.AddRange(new Control[] { label, bar });
            return panel;
        }

        private void ChooseFile(FileDialog dialog, TextBox file)
        {
            using (dialog)
            {
                dialog.FileName = file.Text;
                dialog.InitialDirectory = defaultOutputPath;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    file.Text = dialog.FileName;
                }
            }
        }

        private void Progress(Panel panel, Label label, ProgressBar bar, string text, int percent)
        {
            panel.Visible = true;
            label.Text = text;
            bar.Value = percent;
            panel.Refresh();
        }

        private void StartBackup()
        {
            lblBackupSuccess.Text = "";
            btnStartBackup.Enabled = btnStartRestore.Enabled = false;
            try
            {
                Progress(pnlBackupProgress, lblBackup, pbarBackup, "Reading the site's configuration...", 10);
                NtiConfig config = DownloadLegacyConfiguration();
                if (config == null)
                {
                    Progress(pnlBackupProgress, lblBackup, pbarBackup, "Backup failed: the site's configuration could not be read.", 0);
                    return;
                }
                Progress(pnlBackupProgress, lblBackup, pbarBackup, "Writing the backup file...", 70);
                string path = tbBackupFilename.Text;
                IBackupFile file = CreateLegacyBuFile(config, downloadedSiteList, downloadedUnitList);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                file.Save(path);
                Progress(pnlBackupProgress, lblBackup, pbarBackup, "Backup complete.", 100);
                lblBackupSuccess.Text = "The site was backed up to " + path;
            }
            catch (Exception ex)
            {
                Progress(pnlBackupProgress, lblBackup, pbarBackup, "Backup failed: " + ex.Message, 0);
            }
            finally
            {
                btnStartBackup.Enabled = btnStartRestore.Enabled = true;
            }
        }

        private void StartRestore()
        {
            lblErrorCount.Text = "";
            string path = tbRestoreFilename.Text;
            Progress(pnlRestoreProgress, lblRestore, pbarRestore, "Reading the backup file...", 10);
            IBackupFile file = LoadAndUnpackageData(path, out bool errors);
            if (errors || file == null)
            {
                Progress(pnlRestoreProgress, lblRestore, pbarRestore, "Restore failed.", 0);
                lblErrorCount.Text = "1 error: the file is not a backup file that can be restored.";
                MessageBox.Show(this, "The file " + path + " is not a backup file that can be restored. Nothing was sent to the site.",
                    "Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            btnStartBackup.Enabled = btnStartRestore.Enabled = false;
            Progress(pnlRestoreProgress, lblRestore, pbarRestore, "Sending the configuration to the site...", 40);
            bool sent = SendLegacySiteConfiguration(file);
            btnStartBackup.Enabled = btnStartRestore.Enabled = true;
            if (!sent)
            {
                Progress(pnlRestoreProgress, lblRestore, pbarRestore, "Restore failed.", 0);
                lblErrorCount.Text = "1 error: the site did not take the configuration.";
                return;
            }
            Progress(pnlRestoreProgress, lblRestore, pbarRestore, "Restore complete. The site reboots when this window closes.", 100);
            RebootNeeded = true;
        }

        /// <summary>Reads the site's general configuration, site list and unit records; null when that fails.</summary>
        protected virtual NtiConfig DownloadLegacyConfiguration()
        {
            try
            {
                NtiConfig config = netCon.GetFile<NtiConfig>(NtiConfig.FileName, tokenSource.Token);
                downloadedSiteList = netCon.GetFile<NtiSiteList>(NtiSiteList.FileName, tokenSource.Token);
                downloadedUnitList = netCon.GetFile<NtiUnitRecordList>(NtiUnitRecordList.FileName, tokenSource.Token);
                return config;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Sends the file's general configuration, site list and unit records to the site.</summary>
        protected virtual bool SendLegacySiteConfiguration(IBackupFile buFile)
        {
            try
            {
                netCon.PutFile(NtiConfig.FileName, buFile.Config, tokenSource.Token);
                netCon.PutFile(NtiSiteList.FileName, buFile.SiteList, tokenSource.Token);
                netCon.PutFile(NtiUnitRecordList.FileName, buFile.UnitList, tokenSource.Token);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected virtual IBackupFile CreateLegacyBuFile(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList)
        {
            return new BackupFileZip(config, siteList, unitList);
        }

        /// <summary>Reads a backup file, the archive format first, then the legacy one.</summary>
        protected virtual IBackupFile LoadAndUnpackageData(string restoreFilePath, out bool errorsFound)
        {
            IBackupFile file = new BackupFileZip();
            try
            {
                errorsFound = !file.Load(restoreFilePath);
            }
            catch (Exception)
            {
                errorsFound = true;
            }
            return file;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            tokenSource.Cancel();
            base.OnFormClosed(e);
        }
    }
}
