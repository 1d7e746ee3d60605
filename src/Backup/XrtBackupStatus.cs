/*
 * Extends the shared backup and restore control so a legacy site backup also carries the XRT
 * configuration and its client user file. DownloadLegacyConfiguration fills the three xrt fields
 * on a background task while the UI thread keeps pumping messages, and CreateLegacyBuFile later
 * packages those fields, so it relies on a download having run first. Sending and loading pick the
 * I18N or legacy client format from the connection's message builder, and failures come back as
 * null, false or an error flag rather than exceptions.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

using NnmMessaging;
using NnmMessaging.Connections;
using NnmMessaging.Adcc;
using NnmMessaging.Backup;

using CPFormsControlsLib;
using CPFormsControlsLib.Backup;

namespace XrtConfigurationTool.Backup
{
  public class XrtBackupStatus : BackupStatus
  {
    /// <summary>
    /// Written only by DownloadLegacyConfiguration and read by CreateLegacyBuFile; all three are
    /// cleared together whenever a download fails.
    /// </summary>
    AdccConfiguration  xrtConfig;
    EchoUserFileLegacy xrtLegacyClientFile;
    EchoUserFileI18N  xrtI18NClientFile;
    private System.ComponentModel.IContainer components;

    public XrtBackupStatus()
          : base()
    {
    }

    public XrtBackupStatus(NtiNetConnection c, string defaultOutputPath)
          : base(c, defaultOutputPath)
    {
    }

    /// <summary>
    /// Adds the XRT part only when the base download yields a configuration; any XRT load failure,
    /// exception or cancellation turns the whole result into null.
    /// </summary>
    protected override NtiConfig DownloadLegacyConfiguration()
    {
      var ret = base.DownloadLegacyConfiguration();

      if (ret != null)
      {
        bool isCompleted = false;
        System.Threading.Tasks.Task.Factory.StartNew(() =>
        {
          // A cancelled token ends the download with no result, and still sets isCompleted so the
          // wait loop below exits.
          if (tokenSource.IsCancellationRequested)
          {
            ret = null;
            isCompleted = true;
            return;
          }

          try
          {
            this.xrtConfig        = null;
            this.xrtI18NClientFile= null;
            this.xrtLegacyClientFile = null;

            if (netCon.Con.MsgBuilder.IsI18N)
            {
              if (!this.netCon.ConfigurationManager.LoadXrtConfigAndI18NUsers(tokenSource.Token,
                                                                              out this.xrtConfig,
                                                                              out this.xrtI18NClientFile))
              {
                ret = null;
                this.xrtConfig       = null;
                this.xrtI18NClientFile = null;
                this.xrtLegacyClientFile = null;
              }
            }
            else
            {
              if (!this.netCon.ConfigurationManager.LoadXrtConfigAndLegacyClients(tokenSource.Token, 
                                                                                  out this.xrtConfig,
                                                                                  out this.xrtLegacyClientFile))
              {
                ret = null;
                this.xrtConfig       = null;
                this.xrtI18NClientFile = null;
                this.xrtLegacyClientFile = null;
              }
              else
              {
                // Legacy clients are also converted to the I18N form, so after a successful load
                // in either mode xrtI18NClientFile is set.
                this.xrtI18NClientFile = new EchoUserFileI18N(this.xrtLegacyClientFile);
              }
            }
          }
          catch (System.Exception)
          {
            ret              = null;
            this.xrtConfig   = null;
            this.xrtI18NClientFile = null;
            this.xrtLegacyClientFile = null;
          }

          isCompleted = true;

        }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);

        // Polls every 50 ms and pumps Windows messages so the form stays responsive while the task
        // runs; the method does not return until the task sets isCompleted.
        while (!isCompleted)
        {
          System.Threading.Thread.Sleep(50);
          System.Windows.Forms.Application.DoEvents();
        }
      }

      return ret;
    }

    /// <summary>
    /// XRT data is saved only after the base site configuration was sent successfully and only for
    /// a BackupFileXrtLegacy; any other file type returns the base result unchanged.
    /// </summary>
    protected override bool SendLegacySiteConfiguration(IBackupFile buFile)
    {
      bool retVal = base.SendLegacySiteConfiguration(buFile);

      if (retVal && buFile is BackupFileXrtLegacy)
      {
        BackupFileXrtLegacy file = buFile as BackupFileXrtLegacy;

        try
        {
          if (netCon.Con.MsgBuilder.IsI18N)
          {
            retVal = netCon.ConfigurationManager.SaveXrtConfigAndI18NClients(tokenSource.Token,
                                                                             file.XrtConfig,
                                                                             file.XrtClientFileI18N);
          }
          else
          {
            retVal = netCon.ConfigurationManager.SaveXrtConfigAndLegacyClients(tokenSource.Token,
                                                                               file.XrtConfig,
                                                                               file.XrtClientFileLegacy);
          }
        }
        catch (System.Exception)
        {
          retVal = false;
        }
      }

      return retVal;
    }
    
    protected override IBackupFile CreateLegacyBuFile(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList)
    {
      IBackupFile ret = null;

      // After a successful download this branch is taken in both modes, because the legacy load
      // also fills the I18N file; the legacy branch runs only when that field is null.
      if (xrtI18NClientFile != null)
      {
        ret = new BackupFileXrtLegacy(config, siteList, unitList, this.xrtConfig, this.xrtI18NClientFile);
      }
      else
      {
        ret = new BackupFileXrtLegacy(config, siteList, unitList, this.xrtConfig, this.xrtLegacyClientFile);
      }

      return ret;
    }

    /// <summary>
    /// Tries the zip format, then falls back to BackupFileXrtLegacy with the decoder: a zip Load of
    /// false and a legacy Load of true returns the legacy object with errorsFound false. When both
    /// fail or a load throws, errorsFound is true, yet a non-null object is still returned.
    /// </summary>
    protected override IBackupFile LoadAndUnpackageData(string restoreFilePath, out bool errorsFound)
    {
      IBackupFile backupFile = null;
      errorsFound = false;

      backupFile = new BackupFileZip();

      try
      {
        if (!backupFile.Load(restoreFilePath))
        {
          backupFile = new BackupFileXrtLegacy(this.backupFileDecoder);
          if (!backupFile.Load(restoreFilePath))
          {
            errorsFound = true;
          }
        }
      }
      catch (System.Exception)
      {
        errorsFound = true;
      }

      return backupFile;
    }
    
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XrtBackupStatus));
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.panel2.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.panel4.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.pnlRestoreProgress.SuspendLayout();
      this.pnlBackupProgress.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl1
      // 
      resources.ApplyResources(this.tabControl1, "tabControl1");
      this.toolTip1.SetToolTip(this.tabControl1, resources.GetString("tabControl1.ToolTip"));
      // 
      // tabPage1
      // 
      resources.ApplyResources(this.tabPage1, "tabPage1");
      this.toolTip1.SetToolTip(this.tabPage1, resources.GetString("tabPage1.ToolTip"));
      // 
      // tabPage2
      // 
      resources.ApplyResources(this.tabPage2, "tabPage2");
      this.toolTip1.SetToolTip(this.tabPage2, resources.GetString("tabPage2.ToolTip"));
      // 
      // button2
      // 
      resources.ApplyResources(this.button2, "button2");
      this.toolTip1.SetToolTip(this.button2, resources.GetString("button2.ToolTip"));
      // 
      // textBox1
      // 
      resources.ApplyResources(this.textBox1, "textBox1");
      this.toolTip1.SetToolTip(this.textBox1, resources.GetString("textBox1.ToolTip"));
      // 
      // button3
      // 
      resources.ApplyResources(this.button3, "button3");
      this.toolTip1.SetToolTip(this.button3, resources.GetString("button3.ToolTip"));
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
      // 
      // panel2
      // 
      resources.ApplyResources(this.panel2, "panel2");
      this.toolTip1.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.toolTip1.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
      // 
      // btnStartBackup
      // 
      resources.ApplyResources(this.btnStartBackup, "btnStartBackup");
      this.toolTip1.SetToolTip(this.btnStartBackup, resources.GetString("btnStartBackup.ToolTip"));
      // 
      // tbBackupFilename
      // 
      resources.ApplyResources(this.tbBackupFilename, "tbBackupFilename");
      this.toolTip1.SetToolTip(this.tbBackupFilename, resources.GetString("tbBackupFilename.ToolTip"));
      // 
      // btnBackupLocation
      // 
      resources.ApplyResources(this.btnBackupLocation, "btnBackupLocation");
      this.toolTip1.SetToolTip(this.btnBackupLocation, resources.GetString("btnBackupLocation.ToolTip"));
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
      // 
      // panel4
      // 
      resources.ApplyResources(this.panel4, "panel4");
      this.toolTip1.SetToolTip(this.panel4, resources.GetString("panel4.ToolTip"));
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.toolTip1.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
      // 
      // lblCancel
      // 
      resources.ApplyResources(this.lblCancel, "lblCancel");
      this.toolTip1.SetToolTip(this.lblCancel, resources.GetString("lblCancel.ToolTip"));
      // 
      // btnStartRestore
      // 
      resources.ApplyResources(this.btnStartRestore, "btnStartRestore");
      this.toolTip1.SetToolTip(this.btnStartRestore, resources.GetString("btnStartRestore.ToolTip"));
      // 
      // tbRestoreFilename
      // 
      resources.ApplyResources(this.tbRestoreFilename, "tbRestoreFilename");
      this.toolTip1.SetToolTip(this.tbRestoreFilename, resources.GetString("tbRestoreFilename.ToolTip"));
      // 
      // btnRestoreLocation
      // 
      resources.ApplyResources(this.btnRestoreLocation, "btnRestoreLocation");
      this.toolTip1.SetToolTip(this.btnRestoreLocation, resources.GetString("btnRestoreLocation.ToolTip"));
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.toolTip1.SetToolTip(this.btnCancel, resources.GetString("btnCancel.ToolTip"));
      // 
      // pnlRestoreProgress
      // 
      resources.ApplyResources(this.pnlRestoreProgress, "pnlRestoreProgress");
      this.toolTip1.SetToolTip(this.pnlRestoreProgress, resources.GetString("pnlRestoreProgress.ToolTip"));
      // 
      // pbarRestore
      // 
      resources.ApplyResources(this.pbarRestore, "pbarRestore");
      this.toolTip1.SetToolTip(this.pbarRestore, resources.GetString("pbarRestore.ToolTip"));
      // 
      // lblRestore
      // 
      resources.ApplyResources(this.lblRestore, "lblRestore");
      this.toolTip1.SetToolTip(this.lblRestore, resources.GetString("lblRestore.ToolTip"));
      // 
      // pnlBackupProgress
      // 
      resources.ApplyResources(this.pnlBackupProgress, "pnlBackupProgress");
      this.toolTip1.SetToolTip(this.pnlBackupProgress, resources.GetString("pnlBackupProgress.ToolTip"));
      // 
      // pbarBackup
      // 
      resources.ApplyResources(this.pbarBackup, "pbarBackup");
      this.toolTip1.SetToolTip(this.pbarBackup, resources.GetString("pbarBackup.ToolTip"));
      // 
      // lblBackup
      // 
      resources.ApplyResources(this.lblBackup, "lblBackup");
      this.toolTip1.SetToolTip(this.lblBackup, resources.GetString("lblBackup.ToolTip"));
      // 
      // lblBackupSuccess
      // 
      resources.ApplyResources(this.lblBackupSuccess, "lblBackupSuccess");
      this.toolTip1.SetToolTip(this.lblBackupSuccess, resources.GetString("lblBackupSuccess.ToolTip"));
      // 
      // rbRestoreAll
      // 
      resources.ApplyResources(this.rbRestoreAll, "rbRestoreAll");
      this.toolTip1.SetToolTip(this.rbRestoreAll, resources.GetString("rbRestoreAll.ToolTip"));
      // 
      // rbRestoreConfigurationOnly
      // 
      resources.ApplyResources(this.rbRestoreConfigurationOnly, "rbRestoreConfigurationOnly");
      this.toolTip1.SetToolTip(this.rbRestoreConfigurationOnly, resources.GetString("rbRestoreConfigurationOnly.ToolTip"));
      // 
      // rbRestoreUsersOnly
      // 
      resources.ApplyResources(this.rbRestoreUsersOnly, "rbRestoreUsersOnly");
      this.toolTip1.SetToolTip(this.rbRestoreUsersOnly, resources.GetString("rbRestoreUsersOnly.ToolTip"));
      // 
      // lblErrorCount
      // 
      resources.ApplyResources(this.lblErrorCount, "lblErrorCount");
      this.toolTip1.SetToolTip(this.lblErrorCount, resources.GetString("lblErrorCount.ToolTip"));
      // 
      // XrtBackupStatus
      // 
      resources.ApplyResources(this, "$this");
      this.Name = "XrtBackupStatus";
      this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.panel4.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.pnlRestoreProgress.ResumeLayout(false);
      this.pnlRestoreProgress.PerformLayout();
      this.pnlBackupProgress.ResumeLayout(false);
      this.pnlBackupProgress.PerformLayout();
      this.ResumeLayout(false);

    }
  }
}
