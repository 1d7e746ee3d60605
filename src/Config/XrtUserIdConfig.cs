namespace XrtConfigurationTool.Config
{
    using CPFormsControlsLib;
    using CPFormsControlsLib.General;

    using NnmMessaging;
    using NnmMessaging.Adcc;
    using NnmMessaging.Connections;
    using NnmMessaging.Util;
    using NnmMessaging.Util.Communication;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using XrtConfigurationTool.FormUtil;

    /// <summary>
    /// Class to handle xrt user id configuration
    /// </summary>
    public class XrtUserIdConfig : Form
    {
        /// <summary>
        /// Starts true and is written by the load task; UserIdConfig_Shown reads it once the load
        /// has finished to decide between enabling and closing the form.
        /// </summary>
        private bool isLoadSuccessful = true;

        private TaskScheduler GuiTaskScheduler;

        /// <summary>
        /// Snapshot from GetUserString, taken when a user is loaded, created, cancelled or saved;
        /// CheckUserDirty compares against it.
        /// </summary>
        private string userDirty = "";

        /// <summary>
        /// Set true only when the user accepts a reboot prompt, right before the form closes.
        /// </summary>
        public bool rebootNeeded;

        /// <summary>
        /// Index of the row shown in the detail fields; -1 means none.
        /// </summary>
        private int prevSelectedIndex = -1;

        private NtiNetConnection netCon;

        private AdccConfiguration adccConfig = new AdccConfiguration();
        /// <summary>
        /// The last list loaded from, or accepted by, the device; RevertChanges rebuilds the view
        /// from it.
        /// </summary>
        private List<EchoUser> userList = new List<EchoUser>();
        private ulong ConnectedXRTVersion;

        private ListViewColumnSorter userConfigListSorter;

        /// <summary>
        /// Both format strings take the field name, the minimum and the maximum as arguments 0, 1
        /// and 2.
        /// </summary>
        private string VALUE_OUT_OF_RANGE_FORMAT_STR = Translator.Lang.GetString("@XrtConfigForm_KEY_1");
        private string VALUE_MUST_BE_A_NUMBER_FORMAT_STR = Translator.Lang.GetString("@XrtConfigForm_KEY_2");

        /// <summary>
        /// Column keys passed to ColHeader in UpdateListView.
        /// </summary>
        private const string Username = "Username";
        private const string MaxTalkPaths = "MaxTalkPaths";
        private const string BillingEnable = "BillingEnable";
        private const string NwacEnable = "NwacEnable";
        private const string DataPathRegEnabled = "DataPathRegEnabled";
        private const string GroupTalkPaths = "GroupTalkPaths";
        private const string PrivateTalkPaths = "PrivateTalkPaths";
        private const string ConfigApiEnabled = "ConfigurationApiService";

        // Lowest device version that supports NWAC.
        private const ulong NwacSupportedVersion = 1108101562368ul;

        // Lowest device version that supports data path registration.
        private const ulong DataPathRegSupportedVersion = 1112396529664ul;

        private int lstUserConfigCurIndex;

        // Cancellation token used to cancel any communication queued to a device in an attempt to load user options
        // when the config screen is closing.
        private CancellationTokenSource tokenSource = new CancellationTokenSource();

        private IContainer components;
        private ListView lstUser;
        private GroupBox gbUserDetails;
        private Label label2;
        private TextBox txtUsername;
        private Label label1;
        private TextBox txtMaxTalkpaths;
        private Button btnNew;
        private Button btnSave;
        private Button btnDelete;
        private Button btnCancel;
        private CheckBox cbBillingEnabled;
        private TextBox txtUserPassword;
        private Label label3;
        private GroupBox groupBox1;
        private TextBox txtGroupTalkpaths;
        private Label label4;
        private GroupBox groupBox2;
        private TextBox txtPrivateTalkpaths;
        private Label label5;
        private ErrorProvider errProv;
        private TextBox txtUserId;
        private Label label6;
        private CheckBox cbNWACEnable;
        private Panel panel2;
        private Panel panel3;
        private Panel panel4;
        private CheckBox cbDataPathRegistrationEnabled;
        private TextBox txtConfirmedPw;
        private Label lblConfirmPw;
        private CheckBox chkConfigApi;

        /// <summary>
        /// <see cref="XrtUserIdConfig"/> constructor.
        /// </summary>
        /// <param name="netCon"></param>
        public XrtUserIdConfig(NtiNetConnection netCon)
        {
            InitializeComponent();
            // FromCurrentSynchronizationContext needs the Windows Forms context, which exists once
            // controls have been created on this thread. This call must therefore stay on the UI
            // thread and after InitializeComponent.
            GuiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            this.netCon = netCon;
            // Fields are disabled here only when handshake info is cached; otherwise they stay
            // enabled until UpdateListView runs its version checks.
            this.DisableUnsupportedFields(this.netCon.SiteInfoCache);
            userConfigListSorter = new ListViewColumnSorter();
            // The sorter is created once, so its column and direction carry over across list
            // rebuilds.
            this.lstUser.ListViewItemSorter = userConfigListSorter;
        }

        /// <summary>
        /// Method that disables the form fields that are not supported by this device.
        /// </summary>
        /// <param name="siteInfoCache">Cached information retrieved from the device at NTI handshake</param>
        private void DisableUnsupportedFields(NtiSiteInfoCache siteInfoCache)
        {
            if(siteInfoCache.IsCached)
            {
                // disable the DataPathRegistrationEnabled if not supported in this build.
                if (siteInfoCache.NtiVersion < DataPathRegSupportedVersion)
                {
                    this.cbDataPathRegistrationEnabled.Enabled = false;
                }

                // Configuration Service API is supported only from protocol version 14.
                if (this.netCon.ProtocolVersion < 14)
                {
                    this.chkConfigApi.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Method called when the config screen is opened on the main xrtForm.
        /// Loads the XRT's configuration options and its user configurations from the device.
        /// </summary>
        /// <returns>The load, which ends after the form has been updated</returns>
        private Task LoadUserList()
        {
            this.Cursor = Cursors.WaitCursor;
            // PREVENT ASYNCH OPERATION
            // This method mutates class level state variables that MUST NOT run concurrently with itself.
            // Moving the code to an async method may result in concurrent execution for multiple calls.
            return Task.Factory.StartNew(
                () =>
                {
                    // These objects will hold the user options returned from the device.
                    EchoUserFileLegacy legacyFile = null;
                    EchoUserFileI18N i18NFile = null;

                    try
                    {
                        // The message format decides which device call and which file type are
                        // used; only one of the two out files can be set.
                        if (this.netCon.Con.MsgBuilder.IsI18N)
                        {
                            this.isLoadSuccessful = this.netCon.ConfigurationManager.LoadXrtConfigAndI18NUsers(
                                this.tokenSource.Token,
                                out this.adccConfig,
                                out i18NFile);
                        }
                        else
                        {
                            this.isLoadSuccessful = this.netCon.ConfigurationManager.LoadXrtConfigAndLegacyClients(
                                this.tokenSource.Token,
                                out this.adccConfig,
                                out legacyFile);
                        }
                    }
                    catch (Exception)
                    {
                        this.isLoadSuccessful = false;
                    }

                    // This step runs on the GUI scheduler, and the background task blocks on
                    // Wait() until it finishes. The list is therefore rebuilt on the UI thread,
                    // and the load task does not end before the form has been updated.
                    Task.Factory.StartNew(
                        () =>
                            {
                                // Once FormClosing has cancelled the token the form is going away,
                                // so nothing on it is touched here, not even the cursor.
                                if (!this.tokenSource.IsCancellationRequested)
                                {
                                    if (this.isLoadSuccessful)
                                    {
                                        if (legacyFile != null)
                                        {
                                            this.UnpackageUserIds(new List<EchoUser>(legacyFile.EchoUserList));
                                        }
                                        else if (i18NFile != null)
                                        {
                                            this.UnpackageUserIds(new List<EchoUser>(i18NFile.EchoUserList));
                                        }
                                        else
                                        {
                                            // The device call reported success but neither file
                                            // came back, so this is treated as a failed load.
                                            MessageBox.Show(this, Translator.Lang.GetString("@XrtUserIdConfig_KEY_1"));
                                            this.isLoadSuccessful = false;
                                        }

                                        // if successful and dev reboot pending (from some other config issue) set form to read only
                                        // with the penalty box the only way out.
                                        if (this.isLoadSuccessful && this.netCon.CachedRebootState.IsDeviceRebootPendingNonLocal)
                                        {
                                            this.SetReadOnly(true);
                                            this.btnSave.Enabled = false;
                                            this.btnNew.Enabled = false;
                                            this.btnDelete.Enabled = false;
                                            Action showRebootDialog = () => XrtConfigurationTool.FormUtil.StaticUtils.ShowRebootPendingWarning(this);
                                            // This code already runs on the GUI scheduler, so the
                                            // dialog normally takes the direct path.
                                            if (this.InvokeRequired)
                                            {
                                                this.BeginInvoke(showRebootDialog);
                                            }
                                            else
                                            {
                                                showRebootDialog();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show(this, Translator.Lang.GetString("@XrtUserIdConfig_KEY_1"));
                                    }

                                    this.Cursor = Cursors.Default;
                                }
                            }, 
                        CancellationToken.None,
                        TaskCreationOptions.None,
                        this.GuiTaskScheduler).Wait();
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Method to check permissions
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckAccess(NnmMessaging.NtiNetMsg msg)
        {
            bool retValue = true;

            // A DL_SUPRESSED NAK shows the message and closes the form; false tells the caller not
            // to go on.
            if (msg is NnmNak && ((NnmNak)msg).NakReasonCode == (int)NnmNak.NAK_REASONS.DL_SUPRESSED)
            {
                MessageBox.Show(Translator.Lang.GetString("@XrtUserIdConfig_KEY_2"));
                retValue = false;
                this.Close();
            }

            return retValue;
        }

        /// <summary>
        /// Method to unpackage a specified list of users.
        /// </summary>
        /// <param name="newUserList">List of users</param>
        private void UnpackageUserIds(List<EchoUser> newUserList)
        {
            this.userList = newUserList;
            this.UpdateListView();
        }

        /// <summary>
        /// Method to save any changes to a list of users.
        /// </summary>
        /// <param name="actionPostSuccessfulSave">Action to run after successfully saving</param>
        private void SaveUserIds(Action actionPostSuccessfulSave)
        {
            this.Cursor = Cursors.WaitCursor;

            bool isComplete = false; 
            bool isCancelled = false;

            // These objects will hold the user options to send to the device.
            EchoUserFileI18N i18NFile = null;
            EchoUserFileLegacy legacyFile = null;
            // The list to send is read from the list view on the UI thread before the task starts,
            // so it already includes the item just added, changed or removed.
            List<EchoUser> packagedUsers = this.PackageUserIds();
            if (this.netCon.Con.MsgBuilder.IsI18N)
            {
                i18NFile = new EchoUserFileI18N();
                foreach (EchoUser user in packagedUsers)
                {
                    // The cast needs every item to be the I18N subtype. btnSave_Click picks the
                    // subtype with the same IsI18N test, so the two must stay in step.
                    i18NFile.EchoUserList.AddLast((EchoUserI18N)user);
                }
            }
            else
            {
                legacyFile = new EchoUserFileLegacy();
                foreach (EchoUser user in packagedUsers)
                {
                    legacyFile.EchoUserList.AddLast((EchoUserLegacy)user);
                }
            }

            // PREVENT ASYNCH OPERATION
            // This method mutates class level state variables that MUST NOT run concurrently with itself.
            // Moving the code to an async method may result in concurrent execution for multiple calls.
            Task.Factory.StartNew(
                () =>
                {
                    // Allow the request to continue to execute until we are able to complete it, it fails
                    // for some reason other than a timeout, or the config window is closed.
                    while (!isComplete && !this.tokenSource.IsCancellationRequested)
                    {
                        try
                        {
                            if (i18NFile != null)
                            {
                                isComplete = this.netCon.ConfigurationManager.SaveXrtI18NClients(this.tokenSource.Token, i18NFile);
                            }
                            else
                            {
                                isComplete = this.netCon.ConfigurationManager.SaveXrtLegacyClients(this.tokenSource.Token, legacyFile);
                            }

                            // If we successfully saved up the user we need to set the cached
                            // copy of the users to the new list.
                            if (isComplete)
                            {
                                // userList is replaced only after the device has accepted the
                                // file, so RevertChanges always goes back to the last list known
                                // to be on the device.
                                this.userList = packagedUsers;
                            }
                        }
                        catch (NnmCommNakException e)
                        {
                            // Non-timeout exceptions are exhaustive and can abort the attempt.
                            isComplete = false;

                            // Other NAK reasons leave isComplete false and fall through to the
                            // retry prompt below.
                            if (e.NakReason == NnmNak.NAK_REASONS.SRV_ACC_DEN)
                            {
                                // Revert changes if device is prevented from writing to flash.
                                // The list view is rebuilt on the GUI scheduler, as it belongs to the UI thread.
                                Task.Factory.StartNew(
                                    () =>
                                        {
                                            this.RevertChanges();
                                            this.ShowRebootPendingWarning();
                                        },
                                    CancellationToken.None,
                                    TaskCreationOptions.None,
                                    this.GuiTaskScheduler).Wait();
                                break;
                            }
                        }
                        catch (NnmCommTimeoutException)
                        {
                            // Handle this timeout gracefully only allowing the user to cancel the request or
                            // keep trying until we are able to succeed.
                            isComplete = false;
                        }

                        // Waiting on the GUI step stops the loop from testing isCancelled, or
                        // sending again, before the user has answered the prompt.
                        Task.Factory.StartNew(
                            () =>
                                {
                                    if (!this.tokenSource.IsCancellationRequested)
                                    {
                                        if (isComplete)
                                        {
                                            // Only call this on a successful save so we don't run it on a cancel.
                                            if (actionPostSuccessfulSave != null)
                                            {
                                                // The action runs on the UI thread and only after a
                                                // successful save.
                                                actionPostSuccessfulSave();
                                            }
                                        }
                                        else if (MessageBox.Show(Translator.Lang.GetString("@XrtUserIdConfig_KEY_3"), Translator.Lang.GetString("@XrtUserIdConfig_KEY_4"), MessageBoxButtons.RetryCancel) != DialogResult.Retry)
                                        {
                                            // Any answer other than Retry drops the unsaved list
                                            // edits and ends the loop.
                                            this.RevertChanges();
                                            isCancelled = true;
                                        }
                                    }

                                    this.Cursor = Cursors.Default;
                                },
                            CancellationToken.None,
                            TaskCreationOptions.None,
                            this.GuiTaskScheduler).Wait();

                        if (isCancelled)
                        {
                            break;
                        }
                    }
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Discards any changes to the user list and repopulates the users form with an unchanged list.
        /// </summary>
        private void RevertChanges()
        {
            // The whole list view is rebuilt from userList, so any item added, changed or removed
            // in the view since the last accepted save is lost.
            if (this.userList != null)
            {
                this.UnpackageUserIds(this.userList);
            }
            else
            {
                MessageBox.Show(Translator.Lang.GetString("@XrtUserIdConfig_KEY_5"));
            }
        }

        /// <summary>
        /// Method to package the users
        /// </summary>
        /// <returns>A list of users</returns>
        private List<EchoUser> PackageUserIds()
        {
            List<EchoUser> newList = new List<EchoUser>();

            foreach(ListViewItem item in lstUser.Items)
            {
                newList.Add((EchoUser)item.Tag);
            }

            return newList;
        }

        /// <summary>
        /// Method to add a new User ID
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void btnNew_Click(object sender, EventArgs e)
        {
            gbUserDetails.Enabled = true;
            txtUserId.Text = this.GenerateNewUserId();
            txtUsername.Clear();
            txtUserPassword.Clear();
            txtConfirmedPw.Clear();
            txtMaxTalkpaths.Clear();
            cbBillingEnabled.Checked = false;
            txtGroupTalkpaths.Clear();
            txtPrivateTalkpaths.Clear();
            btnSave.Enabled = true;
            btnCancel.Enabled = true;
            btnCancel.BringToFront();
            btnDelete.Enabled = false;
            btnNew.Enabled = false;
            cbNWACEnable.Checked = false;
            cbDataPathRegistrationEnabled.Checked = false;
            this.chkConfigApi.Checked = false;
            // The blank form becomes the snapshot, so CheckUserDirty turns Save back off until
            // something is entered.
            userDirty = GetUserString();
            this.CheckUserDirty();
            // With no row recorded as shown, clicking any row afterwards counts as a new
            // selection.
            this.prevSelectedIndex = -1;
            // No row stays selected, so ValUsername does not take the new name for a selected user's own.
            this.lstUser.SelectedItems.Clear();
            this.txtUsername.Focus();
            this.errProv.Clear();
        }

        /// <summary>
        /// Method to generate a new user ID
        /// </summary>
        /// <returns></returns>
        private string GenerateNewUserId()
        {
            // Returns the lowest non-negative Id not used in the list, restarting the scan after
            // each hit. With Ids 0, 1 and 3 it returns "2"; with an empty list it returns "0".
            int counter = 0;

            bool complete = false;

            while(!complete)
            {
                complete = true;

                foreach(ListViewItem item in this.lstUser.Items)
                {
                    if (counter == ((EchoUser)item.Tag).Id)
                    {
                        complete = false;
                        counter++;
                        break;
                    }
                }
            }

            return counter.ToString();
        }

        /// <summary>
        /// Method for the save button click
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (CheckForErrors())
            {
                EchoUser eu = null;
                if(this.netCon.Con.MsgBuilder.IsI18N)
                {
                    eu = new EchoUserI18N();
                }
                else
                {
                    eu = new EchoUserLegacy();
                }
                
                // txtUserId is filled either by GenerateNewUserId or from the selected row, and
                // CheckTotalTalkpaths has already parsed it during CheckForErrors.
                eu.Id = int.Parse(txtUserId.Text);
                eu.Username = txtUsername.Text;

                // Will only overwrite the field if it can be Parsed. Value will
                // have already been validated in CheckForErrors.
                int maxTalkpathValue;
                if (Int32.TryParse(txtMaxTalkpaths.Text, out maxTalkpathValue))
                {
                    eu.MaxTalkpaths = maxTalkpathValue;
                }

                eu.UserPassword = txtUserPassword.Text;
                eu.IsBillingEnabled = cbBillingEnabled.Checked;
                eu.IsNWACEnabled = cbNWACEnable.Checked;
                eu.IsDataPathRegAuthorized = cbDataPathRegistrationEnabled.Checked;
                eu.IsConfigApiEnabled = this.chkConfigApi.Checked;
                eu.SetGroupTalkpaths(txtGroupTalkpaths.Text);
                eu.SetPrivateTalkpaths(txtPrivateTalkpaths.Text);


                // An existing row with the same Id is updated in place; otherwise the user is
                // appended as a new row.
                ListViewItem lvu = null;
                foreach(ListViewItem item in lstUser.Items)
                {
                    if (eu.Id == ((EchoUser)item.Tag).Id)
                    {
                        lvu = item;
                        break;
                    }
                }

                if (lvu != null)
                {
                    lvu.Text = eu.Username;
                    // Sub-item indices 1 to 7 follow the column order set in UpdateListView.
                    // Adding or moving a column means changing this block, the one below,
                    // LoadListViewWithUser and UpdateSelectedUserConfig together.
                    lvu.SubItems[1].Text = eu.MaxTalkpaths.ToString();
                    lvu.SubItems[2].Text = Translator.Lang.GetDotNetGeneratedString(eu.GetBillingString());
                    lvu.SubItems[3].Text = Translator.Lang.GetDotNetGeneratedString(eu.GetNWACString());
                    lvu.SubItems[4].Text = Translator.Lang.GetDotNetGeneratedString(eu.IsDataPathRegAuthorized.ToString());
                    lvu.SubItems[5].Text = Translator.Lang.GetDotNetGeneratedString(eu.IsConfigApiEnabled.ToString());
                    lvu.SubItems[6].Text = eu.GetGrouptalkpaths();
                    lvu.SubItems[7].Text = eu.GetPrivateTalkpaths();
                    lvu.Tag = eu;
                }
                else
                {
                    lvu = new ListViewItem(eu.Username);
                    lvu.SubItems.Add(eu.MaxTalkpaths.ToString());
                    lvu.SubItems.Add(Translator.Lang.GetDotNetGeneratedString(eu.GetBillingString()));
                    lvu.SubItems.Add(Translator.Lang.GetDotNetGeneratedString(eu.GetNWACString()));
                    lvu.SubItems.Add(Translator.Lang.GetDotNetGeneratedString(eu.IsDataPathRegAuthorized.ToString()));
                    lvu.SubItems.Add(Translator.Lang.GetDotNetGeneratedString(eu.IsConfigApiEnabled.ToString()));
                    lvu.SubItems.Add(eu.GetGrouptalkpaths());
                    lvu.SubItems.Add(eu.GetPrivateTalkpaths());
                    lvu.Tag = eu;
                    lstUser.Items.Add(lvu);
                }

                btnSave.Enabled = false;
                btnCancel.Enabled = false;
                btnDelete.Enabled = true;
                btnNew.Enabled = true;
                btnDelete.BringToFront();

                // The item is already in the list view at this point. A save that fails or is
                // cancelled calls RevertChanges, which takes it out again.
                SaveUserIds(() =>
                        {
                            this.userDirty = GetUserString();
                            this.CheckUserDirty();

                            // Suppress the selection change notifier, then change the selection if needed and
                            // re-add the notifier.
                            this.lstUser.SelectedIndexChanged -= lstUser_SelectedIndexChanged;
                            if (lvu != null)
                            {
                                lvu.Selected = true;
                            }

                            this.lstUser.SelectedIndexChanged += lstUser_SelectedIndexChanged;

                            // The reboot prompt runs inside the post-save action, so it appears
                            // only after the device has accepted the new list.
                            this.PromptForSaveReboot();
                        });
            }
        }

        /// <summary>
        /// Method to prompt the user for a reboot after save
        /// </summary>
        private void PromptForSaveReboot()
        {
            StringBuilder prompt = new StringBuilder();
            prompt.Append(Translator.Lang.GetString("@XrtUserIdConfig_KEY_6"));

            if (MessageBox.Show(this, prompt.ToString(), Translator.Lang.GetString("@XrtUserIdConfig_KEY_7"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.rebootNeeded = true;
                Close();
            }
        }

        /// <summary>
        /// Method to prompt the user for a reboot after delete
        /// </summary>
        private void PromptForDeleteReboot()
        {
            StringBuilder prompt = new StringBuilder();
            prompt.Append(Translator.Lang.GetString("@XrtUserIdConfig_KEY_28"));

            if (MessageBox.Show(this, prompt.ToString(), Translator.Lang.GetString("@XrtUserIdConfig_KEY_7"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.rebootNeeded = true;
                Close();
            }
        }

        /// <summary>
        /// Method to check for errors
        /// </summary>
        /// <returns></returns>
        private Boolean CheckForErrors()
        {
            bool errorExists = false;

            // Each check is combined with |= instead of ||, so every validator runs and every
            // failing field gets its own error icon in one pass.
            errorExists |= !ValUsername();
            errorExists |= !ValUserPassword();
            this.ConfirmUserPassword();
            errorExists |= this.errProv.GetError(txtConfirmedPw) != "";
            errorExists |= !ValMaxTalkpaths();
            errorExists |= !ValGroupTalkpaths();
            errorExists |= !ValPrivateTalkpaths();
            
            return !errorExists;
        }

        /// <summary>
        /// Method to validate the user password
        /// </summary>
        /// <returns></returns>
        private bool ValUserPassword()
        {
            bool errorExists = false;
            string pw = this.txtUserPassword.Text;
            // The accepted password length is 5 to 255 characters, both inclusive.
            if(pw.Length >= 5 && pw.Length <= 255)
            {
                this.errProv.SetError(txtUserPassword, "");
            }
            else
            {
                errorExists = true;
                this.errProv.SetError(txtUserPassword, Translator.Lang.GetString("@XrtUserIdConfig_KEY_9"));
            }

            return !errorExists;
        }

        /// <summary>
        /// Method to validate the private talkpaths.
        /// </summary>
        /// <returns></returns>
        private bool ValPrivateTalkpaths()
        {
            bool errorExists = false;

            try
            {
                if (this.txtPrivateTalkpaths.TextLength > 0)
                {
                    // The text is rewritten in normalised range form, which fires TextChanged and
                    // refreshes the Save button. Empty text is valid, and any exception from
                    // parsing is reported as a field error.
                    this.txtPrivateTalkpaths.Text = AdccConfiguration.GetRangeString(AdccConfiguration.GetIntegerRange(txtPrivateTalkpaths.Text));
                }

                this.errProv.SetError(txtPrivateTalkpaths, "");
            }
            catch (Exception)
            {
                this.errProv.SetError(txtPrivateTalkpaths, Translator.Lang.GetString("@XrtUserIdConfig_KEY_10"));
                errorExists = true;
            }
            
            return !errorExists;
        }

        /// <summary>
        /// Metehod to validate Group talkpaths
        /// </summary>
        /// <returns></returns>
        private bool ValGroupTalkpaths()
        {
            bool errorExists = false;

            try
            {
                if (this.txtGroupTalkpaths.TextLength > 0)
                {
                    // Same rule as the private talk paths: empty is valid, the text is rewritten
                    // in normalised form, and any parse exception becomes a field error.
                    this.txtGroupTalkpaths.Text = AdccConfiguration.GetRangeString(AdccConfiguration.GetIntegerRange(txtGroupTalkpaths.Text));
                }

                this.errProv.SetError(txtGroupTalkpaths, "");
            }
            catch (Exception)
            {
                this.errProv.SetError(txtGroupTalkpaths, Translator.Lang.GetString("@XrtUserIdConfig_KEY_10"));
                errorExists = true;
            }

            return !errorExists;
        }

        /// <summary>
        /// Method to validate maximum talkpaths
        /// </summary>
        /// <returns></returns>
        private bool ValMaxTalkpaths()
        {
            // The && short-circuit matters: CheckTotalTalkpaths calls int.Parse on this field, so
            // it may only run after CheckIntRanges has shown the text is a number within range.
            return this.CheckIntRanges(this.label2.Text, this.txtMaxTalkpaths, 0, Main.AdccMaxTalkpaths) && this.CheckTotalTalkpaths();
        }

        /// <summary>
        /// Check Total Talkpaths not exceeding the maximum across all XRT IDs
        /// </summary>
        /// <returns></returns>
        private bool CheckTotalTalkpaths()
        {
            bool errorExists = false;
            
            int totalTalkPaths = int.Parse(txtMaxTalkpaths.Text);
            int userId = int.Parse(txtUserId.Text);

            // Check the max talk paths value plus all the other talk path values for each
            // user in the list to make sure we don't exceed MAX Talkpaths.
            foreach(ListViewItem item in lstUser.Items)
            {
                // The field's own value is counted, and the stored value of the user with the same
                // Id is skipped, so an edited user is not counted twice. Example: other users hold
                // 10 and 20 and the field holds 15, giving 45, which fails whenever
                // Main.AdccMaxTalkpaths is below 45.
                if(userId != ((EchoUser)item.Tag).Id)
                {
                    totalTalkPaths += ((EchoUser)item.Tag).MaxTalkpaths;
                }
            }

            if(totalTalkPaths > Main.AdccMaxTalkpaths)
            {
                errProv.SetError(txtMaxTalkpaths, string.Format(Translator.Lang.GetString("@XrtUserIdConfig_KEY_11"), Main.AdccMaxTalkpaths, totalTalkPaths));
                errorExists = true;
            }
            else
            {
                // clear current error as we've passed this check.
                errProv.SetError(txtMaxTalkpaths, "");
            }

            return !errorExists;
        }

        /// <summary>
        /// Method to check the integer ranges
        /// </summary>
        /// <param name="field">The field</param>
        /// <param name="obj">The Component</param>
        /// <param name="min">The minimal value</param>
        /// <param name="max">The maximum value</param>
        /// <returns></returns>
        private bool CheckIntRanges(string field, TextBox obj, int min, int max)
        {
            // TryParse rejects empty text, so an empty field gets the "must be a number" message.
            int val = 0;
            bool errorExists = false;

            // Check that the filed is set and a valid value
            if (Int32.TryParse(obj.Text, out val))
            {
                // Check for value in range
                if (val > max || val < min)
                {
                    // Both bounds are inclusive: with min 0 and max 8, both 0 and 8 pass.
                    errProv.SetError(
                        obj,
                        string.Format(
                            this.VALUE_OUT_OF_RANGE_FORMAT_STR,
                            field,
                            min,
                            max));
                    errorExists = true;
                }
                else
                {
                    // set no error
                    errProv.SetError(obj, "");
                }
            }
            else
            {
                this.errProv.SetError(
                    obj,
                    string.Format(
                        this.VALUE_MUST_BE_A_NUMBER_FORMAT_STR,
                        field,
                        min,
                        max));

                errorExists = true;
            }

            return !errorExists;
        }

        /// <summary>
        /// Method to validate the username
        /// </summary>
        /// <returns></returns>
        private bool ValUsername()
        {
            bool errorExists = false;
            string username = txtUsername.Text;

            string selUser = "";

            // The selected row is the user being edited, so matching its own name is not a
            // duplicate.
            if(this.lstUser.SelectedItems.Count > 0)
            {
                ListViewItem lvItem = this.lstUser.SelectedItems[0];
                selUser = lvItem.Text;
            }
            
            EchoUser eu;

            foreach (ListViewItem item in this.lstUser.Items)
            {
                eu = (EchoUser)item.Tag;

                // Names are compared case-insensitively, so "Alpha" and "ALPHA" count as the same
                // user.
                if (username.ToUpper() == eu.Username.ToUpper())
                {
                    errorExists = true;

                    // Changing only case or not changing 
                    // insensitive names is OK for specified user.
                    if(selUser != "" && username.ToUpper() == selUser.ToUpper())
                    {
                        errorExists = false;
                    }
                }
            }
            
            // A duplicate name reports only the duplicate message; the length and letter rules are
            // checked only for a unique name.
            if (!errorExists)
            {
                if (username.Length >= 5)
                {
                    // The pattern matches any character outside A-Z and a-z, so a match rejects
                    // the name. "Alpha" passes, while "Alpha1" and "Al pha" fail, and anything
                    // under 5 characters fails earlier.
                    var regex = new System.Text.RegularExpressions.Regex("[^a-zA-Z]");
                    if (!regex.IsMatch(username))
                    {
                        this.errProv.SetError(this.txtUsername, "");
                    }
                    else
                    {
                        errorExists = true;
                        this.errProv.SetError(txtUsername, Translator.Lang.GetString("@XrtUserIdConfig_KEY_12"));
                    }
                }
                else
                {
                    errorExists = true;
                    this.errProv.SetError(txtUsername, Translator.Lang.GetString("@XrtUserIdConfig_KEY_13"));
                }
            }
            else
            {
                this.errProv.SetError(txtUsername, Translator.Lang.GetString("@XrtUserIdConfig_KEY_14"));
            }

            return !errorExists;
        }

        /// <summary>
        /// Method to delete user ID
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lstUser.SelectedItems.Count > 0)
            {
                if (MessageBox.Show(Translator.Lang.GetString("@XrtUserIdConfig_KEY_15"), Translator.Lang.GetString("@XrtUserIdConfig_KEY_16"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    btnDelete.Enabled = false;
                    gbUserDetails.Enabled = false;
                    // Resetting prevSelectedIndex makes the next selection count as new, even
                    // though the removal shifts the row indexes.
                    prevSelectedIndex = -1;

                    // The row leaves the view before the save; a save that fails or is cancelled
                    // brings it back through RevertChanges.
                    lstUser.Items.Remove(lstUser.SelectedItems[0]);

                    SaveUserIds(
                        () =>
                        {
                            txtUsername.Clear();
                            txtUserPassword.Clear();
                            txtConfirmedPw.Clear();
                            txtMaxTalkpaths.Clear();
                            cbBillingEnabled.Checked = false;
                            cbNWACEnable.Checked = false;
                            cbDataPathRegistrationEnabled.Checked = false;
                            this.chkConfigApi.Checked = false;
                            txtGroupTalkpaths.Clear();
                            txtPrivateTalkpaths.Clear();
                            // The snapshot is taken from the cleared form, so the selection below
                            // does not raise the discard-changes prompt.
                            this.userDirty = GetUserString();
                            this.CheckUserDirty();

                            if (lstUser.Items.Count > 0)
                            {
                                this.lstUser.Items[0].Selected = true;
                                this.CheckForNewSelection();
                            }
                            else
                            {
                                this.prevSelectedIndex = -1;
                            }

                            // As on the save path, the delete reboot prompt runs inside the
                            // post-save action, so it appears only after the device has accepted
                            // the new list.
                            this.PromptForDeleteReboot();
                        });
                }
            }
        }

        /// <summary>
        /// Method to check the 'Cancel' button click
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The designer sets CausesValidation false on Cancel, so fields with errors do not
            // block this click; the error icons are cleared at the end.
            prevSelectedIndex = -1;
            gbUserDetails.Enabled = false;
            txtUserId.Clear();
            txtUsername.Clear();
            txtUserPassword.Clear();
            txtConfirmedPw.Clear();
            txtMaxTalkpaths.Clear();
            cbBillingEnabled.Checked = false;
            cbNWACEnable.Checked = false;
            cbDataPathRegistrationEnabled.Checked = false;
            this.chkConfigApi.Checked = false;
            txtGroupTalkpaths.Clear();
            txtPrivateTalkpaths.Clear();
            btnSave.Enabled = false;
            btnCancel.Enabled = false;
            btnDelete.Enabled = false;
            btnNew.Enabled = true;
            btnDelete.BringToFront();
            userDirty = GetUserString();
            this.CheckUserDirty();
            this.errProv.Clear();
        }

        /// <summary>
        /// Method call on click of the list
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void lstUser_Click(object sender, EventArgs e)
        {
            this.CheckForNewSelection();
        }

        /// <summary>
        /// Method to check for a new selection
        /// </summary>
        private void CheckForNewSelection()
        {
            // This runs from Click and KeyUp, not SelectedIndexChanged. Comparing with
            // prevSelectedIndex keeps a click on the row already shown from reloading it or
            // prompting.
            if (lstUser.SelectedItems.Count > 0 && this.prevSelectedIndex != lstUser.SelectedItems[0].Index)
            {
                // With unsaved edits, only Yes loads the new row; No and Cancel both put the
                // selection back on the previous row.
                if (!this.CheckUserDirty() || MessageBox.Show(Translator.Lang.GetString("@XrtUserIdConfig_KEY_17"), Translator.Lang.GetString("@XrtUserIdConfig_KEY_18"), MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                {
                    this.gbUserDetails.Enabled = true;
                    btnDelete.Enabled = true;
                    btnNew.Enabled = true;
                    this.UpdateSelectedUserConfig();
                }
                else
                {
                    // prevSelectedIndex is -1 when no row is shown, and the list may have shrunk,
                    // so the index is checked before use.
                    if (this.prevSelectedIndex > -1 && this.prevSelectedIndex < this.lstUser.Items.Count)
                    {
                        this.lstUser.Items[prevSelectedIndex].Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Method corresponding the the user direct connect talkpaths
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void txtMaxTalkpaths_TextChanged(object sender, EventArgs e)
        {
            this.CheckUserDirty();
        }

        /// <summary>
        /// Method to check if the user is dirty
        /// </summary>
        /// <returns></returns>
        private bool CheckUserDirty()
        {
            // Save is enabled exactly when the form differs from the last snapshot in userDirty.
            if (userDirty != GetUserString())
            {
                btnSave.Enabled = true;
            }
            else
            {
                btnSave.Enabled = false;
            }

            return btnSave.Enabled;
        }

        /// <summary>
        /// Method to package the string up
        /// </summary>
        /// <returns></returns>
        private string GetUserString()
        {
            // This string is only compared with userDirty, so its format just has to stay the same
            // between the two calls. The confirm password box is not part of it, so editing only
            // that box does not enable Save.
            string str = "";
            str += txtUserId.Text;
            str += txtUsername.Text;
            str += txtUserPassword.Text;
            str += txtMaxTalkpaths.Text;
            str += cbBillingEnabled.Checked ? "true" : "false";
            str += cbNWACEnable.Checked ? "true" : "false";
            str += cbDataPathRegistrationEnabled.Checked;
            str += this.chkConfigApi.Checked.ToString();
            if (!txtGroupTalkpaths.Text.Equals(string.Empty))
            {
                str += txtGroupTalkpaths.Text;
            }
            else
            {
                str += "Empty-GroupTalkpaths";
            }
            if (!txtPrivateTalkpaths.Text.Equals(string.Empty))
            {
                str += txtPrivateTalkpaths.Text;
            }
            else
            {
                str += "Empty-PrivateTalkpaths";
            }

            return str;
        }

        /// <summary>
        /// Method to check for billing enabled changes
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void cbBillingEnabled_CheckedChanged(object sender, EventArgs e)
        {
            this.CheckUserDirty();
        }

        /// <summary>
        /// Method to check for data path registration
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void cbDataPathRegistrationEnabled_CheckedChanged(object sender, EventArgs e)
        {
            this.CheckUserDirty();
        }

        /// <summary>
        /// Method for showing changes for group talkpaths
        /// </summary>
        /// <param name="sender">The sender of the message</param>
        /// <param name="e">The arguments</param>
        private void txtGroupTalkpaths_TextChanged(object sender, EventArgs e)
        {
            this.CheckUserDirty();
        }

        /// <summary>
        /// Method for checking text changed in the private talkpaths
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtPrivateTalkpaths_TextChanged(object sender, EventArgs e)
        {
            this.CheckUserDirty();
        }

        /// <summary>
        /// Method to validate group talkpaths
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtGroupTalkpaths_Validating(object sender, CancelEventArgs e)
        {
            this.ValGroupTalkpaths();
        }

        /// <summary>
        /// Method to validate private talkpaths
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtPrivateTalkpaths_Validating(object sender, CancelEventArgs e)
        {
            this.ValPrivateTalkpaths();
        }

        /// <summary>
        /// Method to validate maximum talkpaths
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtMaxTalkpaths_Validating(object sender, CancelEventArgs e)
        {
            this.ValMaxTalkpaths();
        }

        /// <summary>
        /// Method to track username changes
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtUsername_TextChanged(object sender, EventArgs e)
        {
            this.CheckUserDirty();
        }

        /// <summary>
        /// Method to track password changes
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtUserPassword_TextChanged(object sender, EventArgs e)
        {
            this.CheckUserDirty();
        }

        /// <summary>
        /// Method to validate username
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtUsername_Validating(object sender, CancelEventArgs e)
        {
            this.ValUsername();
        }

        /// <summary>
        /// Method to validate user password
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtUserPassword_Validating(object sender, CancelEventArgs e)
        {
            this.ValUserPassword();
        }

        /// <summary>
        /// Method to handle list box selection changes
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void lstUser_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Method to handle list column clicks
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void lstUser_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            try
            {
                this.SortListView(e, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Colum Sort Exception : " + ex.ToString());
            }
        }

        private void lstUser_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Keeps the NWAC column at width 0 on devices older than NwacSupportedVersion, so it
            // cannot be dragged open. UpdateListView detaches this handler when every feature is
            // supported.
            if (ConnectedXRTVersion < NwacSupportedVersion && e.ColumnIndex == 3)
            {
                e.NewWidth=0;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Method to check for NWAC enable
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void cbNWACEnable_CheckedChanged(object sender, EventArgs e)
        {
            // check if NWAC is enabled needed to check SAC enabling.
            if (this.cbNWACEnable.Checked && this.CheckCrossCheckSAC())
            {
                // Shown only when NWAC is being switched on and the device reports SAC as enabled;
                // the box stays checked either way.
                StringBuilder prompt = new StringBuilder();
                prompt.Append(Translator.Lang.GetString("@XrtUserIdConfig_KEY_19"));

                MessageBox.Show(this, prompt.ToString(), Translator.Lang.GetString("@XrtUserIdConfig_KEY_18"), MessageBoxButtons.OK);
            }

            this.CheckUserDirty();
        }

        /// <summary>
        /// Function to sort listview.
        /// </summary>
        /// <param name="e">ColumnClickEventArgs e</param>
        /// <param name="sortNormal">True for a column click, which reverses a column already sorted; false for a rebuild's ascending sort</param>
        private void SortListView(ColumnClickEventArgs e, bool sortNormal)
        {
            // With no items, nothing is sorted and the sorter state stays as it was.
            if (this.lstUser.Items.Count > 0)
            {
                if (e.Column == userConfigListSorter.SortColumn && sortNormal)
                {
                    // Reverse the current sort direction for this column.
                    if (userConfigListSorter.Order == SortOrder.Ascending)
                    {
                        userConfigListSorter.Order = SortOrder.Descending;
                    }
                    else
                    {
                        userConfigListSorter.Order = SortOrder.Ascending;
                    }
                }
                else
                {
                    // Set the column number that is to be sorted; default to ascending.
                    userConfigListSorter.SortColumn = e.Column;
                    userConfigListSorter.Order = SortOrder.Ascending;
                }

                // Perform the sort with these new sort options.
                this.lstUser.Sort();
            }
        }

        /// <summary>
        /// Method to update the list view.
        /// </summary>
        private void UpdateListView()
        {
            this.lstUser.View = System.Windows.Forms.View.Details;
            this.lstUser.Columns.Clear();
		    this.lstUser.Columns.Add(new ColHeader(Translator.Lang.GetString("@XrtUserIdConfig_KEY_20"), 149, HorizontalAlignment.Left, true, Username));
            this.lstUser.Columns.Add(new ColHeader(Translator.Lang.GetString("@XrtUserIdConfig_KEY_21"), 86, HorizontalAlignment.Left, true, MaxTalkPaths));
            this.lstUser.Columns.Add(new ColHeader(Translator.Lang.GetString("@XrtUserIdConfig_KEY_22"), 82, HorizontalAlignment.Left, true, BillingEnable));
            this.lstUser.Columns.Add(new ColHeader(Translator.Lang.GetString("@XrtUserIdConfig_KEY_23"), 82, HorizontalAlignment.Left, true, NwacEnable));
            this.lstUser.Columns.Add(new ColHeader(Translator.Lang.GetString("@XrtUserIdConfig_KEY_24"), 82, HorizontalAlignment.Left, true, DataPathRegEnabled));
            this.lstUser.Columns.Add(new ColHeader(Translator.Lang.GetString("@XrtUserIdConfig_KEY_30"), 82, HorizontalAlignment.Left, true, ConfigApiEnabled));
            this.lstUser.Columns.Add(new ColHeader(Translator.Lang.GetString("@XrtUserIdConfig_KEY_25"), 120, HorizontalAlignment.Left, true, GroupTalkPaths));
            this.lstUser.Columns.Add(new ColHeader(Translator.Lang.GetString("@XrtUserIdConfig_KEY_26"), 120, HorizontalAlignment.Left, true, PrivateTalkPaths));
            
            // This performs a Natural Compare on the MaxTalk Path Value.
            this.lstUser.Columns[0].Tag = CommonConfig.SORT_TYPE.STRING;
            this.lstUser.Columns[1].Tag = CommonConfig.SORT_TYPE.NUMERIC; 
            this.lstUser.Columns[2].Tag = CommonConfig.SORT_TYPE.STRING;
            this.lstUser.Columns[3].Tag = CommonConfig.SORT_TYPE.STRING;
            this.lstUser.Columns[4].Tag = CommonConfig.SORT_TYPE.STRING;
            this.lstUser.Columns[5].Tag = CommonConfig.SORT_TYPE.STRING;
            this.lstUser.Columns[6].Tag = CommonConfig.SORT_TYPE.NUMERIC;
            this.lstUser.Columns[7].Tag = CommonConfig.SORT_TYPE.NUMERIC;

            this.ConnectedXRTVersion = Main.XRT_VERSION;
            // Each unsupported feature hides its column and disables its check box.
            if (this.ConnectedXRTVersion < NwacSupportedVersion)
            {
                this.cbNWACEnable.Enabled = false;
                this.lstUser.Columns[3].Width = 0;
            }
            if(this.ConnectedXRTVersion < DataPathRegSupportedVersion)
            {
                this.cbDataPathRegistrationEnabled.Enabled = false;
                this.lstUser.Columns[4].Width = 0;
            }
            if (this.netCon.ProtocolVersion < 14)
            {
                this.chkConfigApi.Enabled = false;
                this.lstUser.Columns[5].Width = 0;
            }
            else if (this.ConnectedXRTVersion >= DataPathRegSupportedVersion)
            {
                // With every feature supported, the width guard is removed and the NWAC column
                // gets a visible width.
                this.lstUser.ColumnWidthChanging -= this.lstUser_ColumnWidthChanging;
                this.lstUser.Columns[3].Width = 90;
            }
            
            this.lstUser.Items.Clear();
            this.LoadListViewWithUser();
            // Perform the initial sort on column "Username".
            this.SortListView(new ColumnClickEventArgs(0), false);

            this.lstUser.Update();
            if (lstUser.Items.Count > 0)
            {
                // Selecting and loading the first row also sets prevSelectedIndex to 0 through
                // UpdateSelectedUserConfig.
                lstUser.Items[0].Selected = true;
                lstUser.Select();
                this.UpdateSelectedUserConfig();
                gbUserDetails.Enabled = true;
            }
        }

        /// <summary>
        /// Method to load the list view with the user.
        /// </summary>
        private void LoadListViewWithUser()
        {
            // An empty user list shows a notice instead, and any exception from showing it is
            // ignored.
            if (this.userList.Count > 0)
            {
                ListViewItem item;

                foreach (EchoUser eu in userList)
                {
                    item = new ListViewItem(eu.Username);
                    item.SubItems.Add(eu.MaxTalkpaths.ToString());
                    item.SubItems.Add(Translator.Lang.GetDotNetGeneratedString(eu.GetBillingString()));
                    item.SubItems.Add(Translator.Lang.GetDotNetGeneratedString(eu.GetNWACString()));
                    item.SubItems.Add(Translator.Lang.GetDotNetGeneratedString(eu.IsDataPathRegAuthorized.ToString()));
                    item.SubItems.Add(Translator.Lang.GetDotNetGeneratedString(eu.IsConfigApiEnabled.ToString()));
                    item.SubItems.Add(eu.GetGrouptalkpaths());
                    item.SubItems.Add(eu.GetPrivateTalkpaths());
                    item.Tag = eu;
                    this.lstUser.Items.Add(item);
                }
            }
            else
            {
                try
                {
                    MessageBox.Show(this, Translator.Lang.GetString("@XrtUserIdConfig_KEY_27"));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Method to handle key up events
        /// </summary>
        /// <param name="sender">the sender of the event</param>
        /// <param name="e">the arguments</param>
        private void lstUser_KeyUp(object sender, KeyEventArgs e)
        {
            this.CheckForNewSelection();
        }

        /// <summary>
        /// Method to handle user updates
        /// </summary>
        private void UpdateSelectedUserConfig()
        {
            if (lstUser.SelectedItems.Count > 0)
            {
                // The handler is detached while the fields are filled, so loading a user with NWAC
                // set neither sends the SAC query nor shows the warning. It is attached again at
                // the end.
                cbNWACEnable.CheckedChanged -= cbNWACEnable_CheckedChanged;

                ListViewItem lvu = lstUser.SelectedItems[0];
                lvu.Focused = true;
                EchoUser eu = (EchoUser)lvu.Tag;

                txtUserId.Text = eu.Id.ToString();
                // Name, max talk paths and both talk path lists are taken from the row text; Id,
                // password and flags come from the tagged EchoUser.
                txtUsername.Text = lvu.Text;
                txtUserPassword.Text = eu.UserPassword;
                txtConfirmedPw.Text = eu.UserPassword;
                txtMaxTalkpaths.Text = lvu.SubItems[1].Text;
                cbBillingEnabled.Checked = eu.IsBillingEnabled;
                cbNWACEnable.Checked = eu.IsNWACEnabled;
                cbDataPathRegistrationEnabled.Checked = eu.IsDataPathRegAuthorized;
                this.chkConfigApi.Checked = eu.IsConfigApiEnabled;
                txtGroupTalkpaths.Text = lvu.SubItems[6].Text;
                txtPrivateTalkpaths.Text = lvu.SubItems[7].Text;

                // The snapshot is taken after every field is filled, so a freshly loaded user
                // starts with Save disabled.
                this.userDirty = GetUserString();
                this.CheckUserDirty();

                this.prevSelectedIndex = lvu.Index;
                this.errProv.Clear();
                lstUser.Focus();
                btnDelete.Enabled = true;

                cbNWACEnable.CheckedChanged += cbNWACEnable_CheckedChanged;
            }
        }

        /// <summary>
        /// Method to crosscheck SAC is enabled or not.
        /// </summary>
        /// <returns></returns>
        private bool CheckCrossCheckSAC()
        {
            // retValue = true if SAC enabled.
            bool retValue = false;
            // SendWait blocks the calling thread, which is the UI thread when this is called from
            // the check box handler. Only an ACK counts as SAC enabled; any other reply returns
            // false.
            NnmTrans trans = new NnmTrans(this.netCon.Con);
            trans.SatisfyTimerOnMsgType = (int)NnmTrans.NNM_MSGIDS.NNM_SAC_QUERY_CALL_IS_PERMITTED;
            NnmQueryUserWithSiteAllCallEnabled tx = new NnmQueryUserWithSiteAllCallEnabled();
            NnmMessaging.NtiNetMsg ack = trans.SendWait(tx);

            if (ack is NnmAck)
            {
                retValue = true;
            }

            return retValue;
        }

        /// <summary>
        /// Method to trigger the flow of EchoUserConfig
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The arguments</param>
        private async void UserIdConfig_Shown(object sender, EventArgs e)
        {
            this.SetFormEnable(false);
            await this.LoadUserList();
            if(this.isLoadSuccessful)
            {
                this.SetFormEnable(true);
                // If another client's reboot is pending, the load has just put the form in the
                // penalty box, and New stays off there.
                this.btnNew.Enabled = !this.netCon.CachedRebootState.IsDeviceRebootPendingNonLocal;
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Method to set the form enabled/disabled
        /// </summary>
        /// <param name="isEnabled">Whether the form is to be enabled or disabled</param>
        private void SetFormEnable(bool isEnabled)
        {
            btnNew.Enabled = isEnabled;

            if (!isEnabled)
            {
                this.Cursor = Cursors.WaitCursor;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The onLoad Method
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The argument</param>
        private void XrtUserIdConfig_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Method to check the confirmed password while validating
        /// </summary>
        /// <param name="sender">The sender of the method</param>
        /// <param name="e">The arguments</param>
        private void txtConfirmedPw_Validating(object sender, CancelEventArgs e)
        {
            // The confirm box is compared only when the main password has no error; otherwise it
            // is marked as a mismatch.
            if (errProv.GetError(txtUserPassword) == "")
            {
                this.ConfirmUserPassword();
            }
            else
            {
                errProv.SetError(txtConfirmedPw, Translator.Lang.GetString("@XrtUserIdConfig_KEY_29"));
                return;
            }
        }

        /// <summary>
        /// Method to confirm user password.
        /// </summary>
        private void ConfirmUserPassword()
        {
            int result;
            string strPrimaryPwd;
            string strConfirmPwd;

            strConfirmPwd = txtConfirmedPw.Text;

            if (strConfirmPwd.Length < 5 || strConfirmPwd.Length > 255)
            {
                errProv.SetError(txtConfirmedPw, Translator.Lang.GetString("@XrtUserIdConfig_KEY_9"));
            }
            else
            {
                strPrimaryPwd = txtUserPassword.Text;
                // The comparison is case-sensitive, and 0 means the two entries match.
                result = String.Compare(strConfirmPwd, strPrimaryPwd, false);
                if (result == 0)
                {
                    errProv.SetError(txtConfirmedPw, "");
                }
                else
                {
                    errProv.SetError(txtConfirmedPw, Translator.Lang.GetString("@XrtUserIdConfig_KEY_29"));
                }
            }
        }

        /// <summary>
        /// The handler that is called when the form closes.
        /// </summary>
        /// <param name="sender">The sender of the method.</param>
        /// <param name="e">The arguments</param>
        private void XrtUserIdConfig_FormClosing(object sender, FormClosingEventArgs e)
        {
            // stop any communication if the config form is closing.
            if (!this.tokenSource.IsCancellationRequested)
            {
                // Cancelling stops the load task and the save retry loop, and makes their GUI
                // steps skip all work on the form.
                this.tokenSource.Cancel();
            }
        }

        /// <summary>
        /// Tracks changes of the configuration API option.
        /// </summary>
        private void chkConfigApi_CheckedChanged(object sender, EventArgs e)
        {
            this.CheckUserDirty();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XrtUserIdConfig));
            this.lstUser = new System.Windows.Forms.ListView();
            this.gbUserDetails = new System.Windows.Forms.GroupBox();
            this.chkConfigApi = new System.Windows.Forms.CheckBox();
            this.txtConfirmedPw = new System.Windows.Forms.TextBox();
            this.lblConfirmPw = new System.Windows.Forms.Label();
            this.cbDataPathRegistrationEnabled = new System.Windows.Forms.CheckBox();
            this.cbNWACEnable = new System.Windows.Forms.CheckBox();
            this.txtUserId = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtPrivateTalkpaths = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtGroupTalkpaths = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtUserPassword = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbBillingEnabled = new System.Windows.Forms.CheckBox();
            this.txtMaxTalkpaths = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.errProv = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.gbUserDetails.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errProv)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstUser
            // 
            resources.ApplyResources(this.lstUser, "lstUser");
            this.lstUser.FullRowSelect = true;
            this.lstUser.HideSelection = false;
            this.lstUser.MultiSelect = false;
            this.lstUser.Name = "lstUser";
            this.lstUser.TabStop = false;
            this.lstUser.UseCompatibleStateImageBehavior = false;
            this.lstUser.View = System.Windows.Forms.View.Details;
            this.lstUser.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstUser_ColumnClick);
            this.lstUser.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.lstUser_ColumnWidthChanging);
            this.lstUser.SelectedIndexChanged += new System.EventHandler(this.lstUser_SelectedIndexChanged);
            this.lstUser.Click += new System.EventHandler(this.lstUser_Click);
            this.lstUser.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstUser_KeyUp);
            // 
            // gbUserDetails
            // 
            resources.ApplyResources(this.gbUserDetails, "gbUserDetails");
            this.gbUserDetails.Controls.Add(this.chkConfigApi);
            this.gbUserDetails.Controls.Add(this.txtConfirmedPw);
            this.gbUserDetails.Controls.Add(this.lblConfirmPw);
            this.gbUserDetails.Controls.Add(this.cbDataPathRegistrationEnabled);
            this.gbUserDetails.Controls.Add(this.cbNWACEnable);
            this.gbUserDetails.Controls.Add(this.txtUserId);
            this.gbUserDetails.Controls.Add(this.label6);
            this.gbUserDetails.Controls.Add(this.groupBox2);
            this.gbUserDetails.Controls.Add(this.groupBox1);
            this.gbUserDetails.Controls.Add(this.txtUserPassword);
            this.gbUserDetails.Controls.Add(this.label3);
            this.gbUserDetails.Controls.Add(this.cbBillingEnabled);
            this.gbUserDetails.Controls.Add(this.txtMaxTalkpaths);
            this.gbUserDetails.Controls.Add(this.label2);
            this.gbUserDetails.Controls.Add(this.txtUsername);
            this.gbUserDetails.Controls.Add(this.label1);
            this.gbUserDetails.Name = "gbUserDetails";
            this.gbUserDetails.TabStop = false;
            // 
            // chkConfigApi
            // 
            resources.ApplyResources(this.chkConfigApi, "chkConfigApi");
            this.chkConfigApi.Name = "chkConfigApi";
            this.chkConfigApi.UseVisualStyleBackColor = true;
            this.chkConfigApi.CheckedChanged += new System.EventHandler(this.chkConfigApi_CheckedChanged);
            // 
            // txtConfirmedPw
            // 
            resources.ApplyResources(this.txtConfirmedPw, "txtConfirmedPw");
            this.txtConfirmedPw.Name = "txtConfirmedPw";
            this.txtConfirmedPw.UseSystemPasswordChar = true;
            this.txtConfirmedPw.Validating += new System.ComponentModel.CancelEventHandler(this.txtConfirmedPw_Validating);
            // 
            // lblConfirmPw
            // 
            resources.ApplyResources(this.lblConfirmPw, "lblConfirmPw");
            this.lblConfirmPw.Name = "lblConfirmPw";
            // 
            // cbDataPathRegistrationEnabled
            // 
            resources.ApplyResources(this.cbDataPathRegistrationEnabled, "cbDataPathRegistrationEnabled");
            this.cbDataPathRegistrationEnabled.Name = "cbDataPathRegistrationEnabled";
            this.cbDataPathRegistrationEnabled.UseVisualStyleBackColor = true;
            this.cbDataPathRegistrationEnabled.CheckedChanged += new System.EventHandler(this.cbDataPathRegistrationEnabled_CheckedChanged);
            // 
            // cbNWACEnable
            // 
            resources.ApplyResources(this.cbNWACEnable, "cbNWACEnable");
            this.cbNWACEnable.Name = "cbNWACEnable";
            this.cbNWACEnable.UseVisualStyleBackColor = true;
            this.cbNWACEnable.CheckedChanged += new System.EventHandler(this.cbNWACEnable_CheckedChanged);
            // 
            // txtUserId
            // 
            resources.ApplyResources(this.txtUserId, "txtUserId");
            this.txtUserId.Name = "txtUserId";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtPrivateTalkpaths);
            this.groupBox2.Controls.Add(this.label5);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // txtPrivateTalkpaths
            // 
            resources.ApplyResources(this.txtPrivateTalkpaths, "txtPrivateTalkpaths");
            this.txtPrivateTalkpaths.Name = "txtPrivateTalkpaths";
            this.txtPrivateTalkpaths.TextChanged += new System.EventHandler(this.txtPrivateTalkpaths_TextChanged);
            this.txtPrivateTalkpaths.Validating += new System.ComponentModel.CancelEventHandler(this.txtPrivateTalkpaths_Validating);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtGroupTalkpaths);
            this.groupBox1.Controls.Add(this.label4);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // txtGroupTalkpaths
            // 
            resources.ApplyResources(this.txtGroupTalkpaths, "txtGroupTalkpaths");
            this.txtGroupTalkpaths.Name = "txtGroupTalkpaths";
            this.txtGroupTalkpaths.TextChanged += new System.EventHandler(this.txtGroupTalkpaths_TextChanged);
            this.txtGroupTalkpaths.Validating += new System.ComponentModel.CancelEventHandler(this.txtGroupTalkpaths_Validating);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtUserPassword
            // 
            resources.ApplyResources(this.txtUserPassword, "txtUserPassword");
            this.txtUserPassword.Name = "txtUserPassword";
            this.txtUserPassword.UseSystemPasswordChar = true;
            this.txtUserPassword.TextChanged += new System.EventHandler(this.txtUserPassword_TextChanged);
            this.txtUserPassword.Validating += new System.ComponentModel.CancelEventHandler(this.txtUserPassword_Validating);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cbBillingEnabled
            // 
            resources.ApplyResources(this.cbBillingEnabled, "cbBillingEnabled");
            this.cbBillingEnabled.Name = "cbBillingEnabled";
            this.cbBillingEnabled.UseVisualStyleBackColor = true;
            this.cbBillingEnabled.CheckedChanged += new System.EventHandler(this.cbBillingEnabled_CheckedChanged);
            // 
            // txtMaxTalkpaths
            // 
            resources.ApplyResources(this.txtMaxTalkpaths, "txtMaxTalkpaths");
            this.txtMaxTalkpaths.Name = "txtMaxTalkpaths";
            this.txtMaxTalkpaths.TextChanged += new System.EventHandler(this.txtMaxTalkpaths_TextChanged);
            this.txtMaxTalkpaths.Validating += new System.ComponentModel.CancelEventHandler(this.txtMaxTalkpaths_Validating);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtUsername
            // 
            resources.ApplyResources(this.txtUsername, "txtUsername");
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            this.txtUsername.Validating += new System.ComponentModel.CancelEventHandler(this.txtUsername_Validating);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnNew
            // 
            resources.ApplyResources(this.btnNew, "btnNew");
            this.btnNew.Name = "btnNew";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // errProv
            // 
            this.errProv.ContainerControl = this;
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.gbUserDetails);
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnSave);
            this.panel3.Controls.Add(this.btnNew);
            this.panel3.Controls.Add(this.btnDelete);
            this.panel3.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // panel4
            // 
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Controls.Add(this.lstUser);
            this.panel4.Controls.Add(this.panel2);
            this.panel4.Name = "panel4";
            // 
            // XrtUserIdConfig
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel4);
            this.Name = "XrtUserIdConfig";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.XrtUserIdConfig_FormClosing);
            this.Load += new System.EventHandler(this.XrtUserIdConfig_Load);
            this.Shown += new System.EventHandler(this.UserIdConfig_Shown);
            this.gbUserDetails.ResumeLayout(false);
            this.gbUserDetails.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errProv)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
