/*
 * Shows a dialog that checks the user's current password, takes a new one and pushes the updated
 * credentials to the connected device. Validation runs both when each text box is left and again
 * when Save is clicked. Saving then moves to a background task that disables the form, picks the
 * I18N or legacy save call from the connection's message builder, and hands the result back to the
 * UI thread to show a message box. A shared CancellationTokenSource, cancelled when the form
 * closes, stops that work from touching the form after it has gone. Callers read
 * IsSuccessfulChange and UpdatedLoginCredentials once the dialog ends.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CPFormsControlsLib.General;
using NnmMessaging;
using NnmMessaging.auth;
using NnmMessaging.Connections;
using NnmMessaging.Util.Communication;
using NnmMessaging.Util.Translate;
using System.Threading.Tasks;
using System.Threading;
using Trident;

namespace XrtConfigurationTool
{
    public class FrmChangePassword : Form
    {
        /// <summary>
        /// Captured on the UI thread in the constructor so the background save can post its result
        /// dialog back to that thread.
        /// </summary>
        private TaskScheduler GuiTaskScheduler;
        private NnmMessaging.Connections.NtiNetConnection netCon;

        /// <summary>
        /// Replaced by the constructor argument; its EncryptedPassword is what IsValidOldPassword
        /// compares against.
        /// </summary>
        private UserArgs oldLoginCredentials = new UserArgs();
        /// <summary>
        /// Filled only when Save passes validation; callers receive it through
        /// UpdatedLoginCredentials.
        /// </summary>
        private UserArgs updatedLoginCredentials = new UserArgs();

        /// <summary>
        /// Written from the background save task and read by the UI-thread continuation, which runs
        /// only after the save call has returned.
        /// </summary>
        private bool isSuccessfulChange = false;

        //Cancellation token for closing this form.
        private CancellationTokenSource tokenSource = new CancellationTokenSource();

        private IContainer components;
        private GroupBox groupBox1;
        private TextBox txtOldPassword;
        private Label lblConfirmPassword;
        private TextBox txtConfirmPassword;
        private Label lblNewPassword;
        private TextBox txtNewPassword;
        private Label lblOldPassword;
        private Button btnSaveChanges;
        private Button btnCancel;
        private ErrorProvider errorProvider;
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Stays false unless the device reported a successful save, so a cancelled or failed
        /// dialog reads as no change.
        /// </summary>
        public bool IsSuccessfulChange
        {
            get { return isSuccessfulChange; }
        }

        public UserArgs UpdatedLoginCredentials
        {
            get { return updatedLoginCredentials; }
        }

        /// <summary>
        /// Must run on the UI thread; InitializeComponent runs first and creates controls here, so
        /// a WinForms synchronization context exists for FromCurrentSynchronizationContext.
        /// </summary>
        public FrmChangePassword(NtiNetConnection netCon, UserArgs oldLoginCredentials)
        {
            InitializeComponent();
            GuiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            this.netCon = netCon;
            this.oldLoginCredentials = oldLoginCredentials;
        }

        /// <summary>
        /// Can be called from any thread; off the UI thread it re-enters itself through a blocking
        /// Invoke. Once the form has started closing, the token is cancelled and the controls are
        /// left alone.
        /// </summary>
        private void EnableForm(bool isEnabled)
        {
            if (!this.InvokeRequired)
            {
                if (!tokenSource.IsCancellationRequested)
                {
                    txtOldPassword.Enabled = isEnabled;
                    txtNewPassword.Enabled = isEnabled;
                    txtConfirmPassword.Enabled = isEnabled;
                    btnSaveChanges.Enabled = isEnabled;

                    // The wait cursor shows that a save is in progress while the inputs are
                    // locked.
                    this.Cursor = isEnabled ? Cursors.Default : Cursors.WaitCursor;
                }
            }
            else
            {
                MethodInvoker invoker = new MethodInvoker(() => EnableForm(isEnabled));
                Invoke(invoker);
            }
        }

        private void btnSaveChanges_Click(object sender, EventArgs e)
        {
            // All three checks must pass; && stops at the first failure, so only that field's
            // error icon is refreshed on this click.
            if (IsValidOldPassword() && IsValidNewPassword() && IsValidConfirmPassword())
            {
                updatedLoginCredentials.Username = oldLoginCredentials.Username;
                // Both encodings are stored because the legacy save path and the I18N path each
                // use a different field.
                updatedLoginCredentials.EncryptedPasswordLegacy = ByteShift.EncryptPasswordAscii(txtNewPassword.Text);
                updatedLoginCredentials.EncryptedPassword = ByteShift.EncryptPasswordUtf8(txtNewPassword.Text);

                // Reset so that a timeout or an unhandled NAK below is reported as a failure.
                isSuccessfulChange = false;

                // Run the actual change password on a seperate thread
                Task.Factory.StartNew(() =>
                                          {
                                              // The user may have closed the form before this task
                                              // started.
                                              if (tokenSource.IsCancellationRequested)
                                                  return;

                                              try
                                              {
                                                  EnableForm(false);

                                                  // The I18N protocol replaces the user-role file with
                                                  // one ADMIN entry for the same username and passes
                                                  // the old credentials along; the legacy call sends
                                                  // only the updated credentials.
                                                  if (netCon.Con.MsgBuilder.IsI18N)
                                                  {                            
                                                      // Set new login credentials.
                                                      NtiUserRoleFileI18N nFile = new NtiUserRoleFileI18N();
                                                      nFile.UserRoles.AddFirst(new NtiUserRoleI18N()
                                                                                   {
                                                                                       Username = updatedLoginCredentials.Username,
                                                                                       EncodeType = RoleEncodingType.BYTE_SHIFT,
                                                                                       UserType = UserRole.UserRolesEnum.ADMIN,
                                                                                       EncryptedPassword = updatedLoginCredentials.EncryptedPassword,
                                                                                   });

                                                      // Push updated login credentials, and check if it was successful.
                                                      isSuccessfulChange = netCon.ConfigurationManager.SaveXrtI18NUserRoles(tokenSource.Token, nFile, oldLoginCredentials);
                                                  }
                                                  else
                                                  {
                                                      isSuccessfulChange = netCon.ConfigurationManager.SaveXrtLegacyUserRoles(tokenSource.Token, updatedLoginCredentials);
                                                  }
                                              }
                                              catch (NnmCommNakException nNak)
                                              {
                                                  // A pending reboot gets its own warning and
                                                  // re-enables the form for another try. Any other NAK
                                                  // reason, like a timeout, falls through with
                                                  // isSuccessfulChange still false.
                                                  if (nNak.NakReason == NnmNak.NAK_REASONS.REBOOT_PENDING)
                                                  {
                                                      ControlExtentions.ShowRebootPendingWarning(this);
                                                      EnableForm(true);
                                                      return;
                                                  }
                                              }
                                              catch (NnmCommTimeoutException)
                                              {
                                              }
                                              //Use a normal wait since we don't mind blocking this (now) parallel thread.
                                              Task.Factory.StartNew(() => 
                                                  {
                                                      // Closing the form during the save cancels the
                                                      // token, so no result dialog is shown over a form
                                                      // that has gone.
                                                      if (tokenSource.IsCancellationRequested)
                                                          return;

                                                      if (isSuccessfulChange)
                                                      {
                                                        MessageBox.Show(
                                                            this,
                                                            Translator.Lang.GetString("@FrmChangePassword_KEY_1"), Translator.Lang.GetString("@FrmChangePassword_KEY_2"),
                                                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                                                        // Close raises FormClosing, which cancels the token,
                                                        // so the EnableForm(true) that follows does nothing.
                                                        this.Close();
                                                      }
                                                      else
                                                      {
                                                        MessageBox.Show(
                                                          this,
                                                          Translator.Lang.GetString("@FrmChangePassword_KEY_6"), Translator.Lang.GetString("@FrmChangePassword_KEY_7"),
                                                          MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                      }

                                                      // Reached only after a failure, unless the form was
                                                      // closed; the inputs are unlocked so the user can
                                                      // try again.
                                                      EnableForm(true);
                                                  }
                                                  , CancellationToken.None, TaskCreationOptions.None, GuiTaskScheduler).Wait();
                                          }
                                          , CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
        }

        /// <summary>
        /// btnCancel has CausesValidation turned off, so closing does not first run the text boxes'
        /// Validating checks.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Encrypts the typed text with the same UTF-8 ByteShift routine and compares it with the
        /// stored encrypted password rather than decrypting.
        /// </summary>
        private bool IsValidOldPassword()
        {
            bool isValid = true;

            string oldEncryptedPassword = oldLoginCredentials.EncryptedPassword;
            string encTxtPassword = ByteShift.EncryptPasswordUtf8(txtOldPassword.Text);
            if (!oldEncryptedPassword.Equals(encTxtPassword))
            {
                isValid = false;
                errorProvider.SetError(txtOldPassword, Translator.Lang.GetString("@FrmChangePassword_KEY_8"));
            }
            else
                errorProvider.SetError(txtOldPassword, "");

            return isValid;
        }

        private bool IsValidNewPassword()
        {
            bool isValid = true;

            // Five characters is the minimum: "abcd" is rejected and "abcde" is accepted.
            if (txtNewPassword.Text.Length < 5)
            {
                errorProvider.SetError(txtNewPassword, Translator.Lang.GetString("@FrmChangePassword_KEY_9"));
                isValid = false;
            }
            else
                errorProvider.SetError(txtNewPassword, "");

            return isValid;
        }

        private bool IsValidConfirmPassword()
        {
            bool isValid = true;

            // The comparison is ordinal and case-sensitive, so "Pass1" and "pass1" do not match.
            if (!txtNewPassword.Text.Equals(txtConfirmPassword.Text))
            {
                errorProvider.SetError(txtConfirmPassword, Translator.Lang.GetString("@FrmChangePassword_KEY_10"));
                isValid = false;
            }
            else
                errorProvider.SetError(txtConfirmPassword, "");

            return isValid;
        }

        /// <summary>
        /// The Validating handlers only set or clear the error icon; they never set e.Cancel, so
        /// focus can always leave the box.
        /// </summary>
        private void txtOldPassword_Validating(object sender, CancelEventArgs e)
        {
            IsValidOldPassword();
        }

        private void txtNewPassword_Validating(object sender, CancelEventArgs e)
        {
            IsValidNewPassword();
        }

        private void txtConfirmPassword_Validating(object sender, CancelEventArgs e)
        {
            IsValidConfirmPassword();
        }

        private void FrmChangePassword_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Delegate to call cancellation token on this form when closing. 
        /// This form can be in the middle of a password change which runs on a second thread.
        /// So when we close it, we want to cancel it using the token.
        /// </summary>
        private void FrmChangePassword_FormClosing(object sender, FormClosingEventArgs e)
        {
            //Cancel the token if really closing. 
            if (!tokenSource.IsCancellationRequested)
                    tokenSource.Cancel();
        }

        /// <summary>
        /// components owns the ErrorProvider, so disposing it removes the error icons as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmChangePassword));
            groupBox1 = new GroupBox();
            lblConfirmPassword = new Label();
            txtConfirmPassword = new TextBox();
            lblNewPassword = new Label();
            txtNewPassword = new TextBox();
            lblOldPassword = new Label();
            txtOldPassword = new TextBox();
            btnSaveChanges = new Button();
            btnCancel = new Button();
            errorProvider = new ErrorProvider(components);
            tableLayoutPanel1 = new TableLayoutPanel();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)errorProvider).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(lblConfirmPassword);
            groupBox1.Controls.Add(txtConfirmPassword);
            groupBox1.Controls.Add(lblNewPassword);
            groupBox1.Controls.Add(txtNewPassword);
            groupBox1.Controls.Add(lblOldPassword);
            groupBox1.Controls.Add(txtOldPassword);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // lblConfirmPassword
            // 
            resources.ApplyResources(lblConfirmPassword, "lblConfirmPassword");
            lblConfirmPassword.Name = "lblConfirmPassword";
            // 
            // txtConfirmPassword
            // 
            resources.ApplyResources(txtConfirmPassword, "txtConfirmPassword");
            errorProvider.SetIconAlignment(txtConfirmPassword, (ErrorIconAlignment)resources.GetObject("txtConfirmPassword.IconAlignment"));
            txtConfirmPassword.Name = "txtConfirmPassword";
            txtConfirmPassword.UseSystemPasswordChar = true;
            txtConfirmPassword.Validating += new CancelEventHandler(txtConfirmPassword_Validating);
            // 
            // lblNewPassword
            // 
            resources.ApplyResources(lblNewPassword, "lblNewPassword");
            lblNewPassword.Name = "lblNewPassword";
            // 
            // txtNewPassword
            // 
            resources.ApplyResources(txtNewPassword, "txtNewPassword");
            errorProvider.SetIconAlignment(txtNewPassword, (ErrorIconAlignment)resources.GetObject("txtNewPassword.IconAlignment"));
            txtNewPassword.Name = "txtNewPassword";
            txtNewPassword.UseSystemPasswordChar = true;
            txtNewPassword.Validating += new CancelEventHandler(txtNewPassword_Validating);
            // 
            // lblOldPassword
            // 
            resources.ApplyResources(lblOldPassword, "lblOldPassword");
            lblOldPassword.Name = "lblOldPassword";
            // 
            // txtOldPassword
            // 
            resources.ApplyResources(txtOldPassword, "txtOldPassword");
            errorProvider.SetIconAlignment(txtOldPassword, (ErrorIconAlignment)resources.GetObject("txtOldPassword.IconAlignment"));
            txtOldPassword.Name = "txtOldPassword";
            txtOldPassword.UseSystemPasswordChar = true;
            txtOldPassword.Validating += new CancelEventHandler(txtOldPassword_Validating);
            // 
            // btnSaveChanges
            // 
            resources.ApplyResources(btnSaveChanges, "btnSaveChanges");
            btnSaveChanges.Name = "btnSaveChanges";
            btnSaveChanges.UseVisualStyleBackColor = true;
            btnSaveChanges.Click += new EventHandler(btnSaveChanges_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.CausesValidation = false;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(btnSaveChanges, 0, 0);
            tableLayoutPanel1.Controls.Add(btnCancel, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // FrmChangePassword
            // 
            AcceptButton = btnSaveChanges;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            ControlBox = false;
            Controls.Add(tableLayoutPanel1);
            Controls.Add(groupBox1);
            Name = "FrmChangePassword";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(FrmChangePassword_FormClosing);
            Load += new EventHandler(FrmChangePassword_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)errorProvider).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
