/*
 * Main MDI window of a configuration tool for one XRT site at a time: it opens a socket or serial
 * connection, answers the site's challenge handshake, logs the user in, then turns each menu entry
 * into an MDI child window bound to the shared connection. Command-line arguments can supply a
 * token, user and connection details so the window connects on load and closes again when that
 * connection ends. After login, cached site info, failover role and state, and the reboot state
 * reported in pings decide which menu items are enabled. Each child adds a taskbar button and
 * marks its menu item open until its close handler reverses that, which may start a reboot or
 * status dialog. Network events arrive off the UI thread, so the methods that touch controls
 * marshal through Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using CPFormsControlsLib;
using CPFormsControlsLib.AlertsAlarms;
using CPFormsControlsLib.Backup;
using CPFormsControlsLib.Config;
using CPFormsControlsLib.Connect;
using CPFormsControlsLib.EventLogViewer;
using CPFormsControlsLib.Features;
using CPFormsControlsLib.Firmware;
using CPFormsControlsLib.Language;
using CPFormsControlsLib.MultiSite;
using CPFormsControlsLib.NtiDateTime;
using CPFormsControlsLib.Reboot;
using CPFormsControlsLib.SiteStatus;
using CPFormsControlsLib.Toolstrips;
using CPFormsControlsLib.UserReg;
using NnmMessaging;
using NnmMessaging.auth;
using NnmMessaging.Connections;
using NnmMessaging.Failover;
using NnmMessaging.FileXfer;
using NnmMessaging.Util;
using XrtConfigurationTool.Config;

namespace XrtConfigurationTool {
    /// <summary>
    /// Top-level MDI form that owns the single live connection and the menu state for every child
    /// window it opens.
    /// </summary>
    public class Main : Form, IMainFrm {
        /// <summary>
        /// One recently used host per line; LoadRecentIpsAndPorts fills the socket dialog's
        /// autocomplete list from it, and SaveRecentIpsAndPorts rewrites it in full after each
        /// successful dialog connect.
        /// </summary>
        private string pathToRecentIp = CommonPaths.ProgramDataPath + "\\Ip.txt";
        /// <summary>
        /// Companion to the host file, holding one port per line, read and rewritten the same way.
        /// </summary>
        private string pathToRecentPort = CommonPaths.ProgramDataPath + "\\Port.txt";

        /// <summary>
        /// Text appended to a menu item while its child window is open and stripped again with
        /// Replace when the window closes. It uses the same key as OPEN_MENU_ITEM_SUFFIX, so both
        /// hold the same string, and SetAdminRoleMenu treats any item whose text contains it as
        /// open and keeps it disabled.
        /// </summary>
        public static string MENU_OPEN_TEXT = Translator.Lang.GetString("@Main_KEY_1");

        NnmMessaging.UserRole.UserRolesEnum defaultUserRole;

        /// <summary>
        /// Filled from args[0] only when the program is started with six or more arguments;
        /// SendAccessRequest copies it into the access request.
        /// </summary>
        private string SecurityToken = "";
        /// <summary>
        /// Replaced by args[1] in the same argument case, and then added to the window title.
        /// </summary>
        public string Username = "admin";
        public string DefaultTitle = "GARLEVIK™ Connect Plus XRT Configuration Tool";
        /// <summary>
        /// Assigned once by the static constructor and appended to the title in the instance
        /// constructor.
        /// </summary>
        public static readonly string VERSION;

        /// <summary>
        /// Initialized with the static myPath, which is set before any instance field initializer
        /// runs. It receives device info after each login and backs the Features window when no
        /// connection is open.
        /// </summary>
        private NnmMessaging.Features.Disconnected.CpDeviceInfoCache diCache = new NnmMessaging.Features.Disconnected.CpDeviceInfoCache(myPath);

        private string OPEN_MENU_ITEM_SUFFIX = Translator.Lang.GetString("@Main_KEY_1");
        /// <summary>
        /// Copied from SiteInfoCache.AdccNoTalkpaths each time site details are shown for a cached
        /// site; it stays 0 until then.
        /// </summary>
        public static int AdccMaxTalkpaths = 0;
        /// <summary>
        /// These four references are taken from the child windows after they open. Typing in a
        /// search box then drives LiveSearch, and Enter moves focus into the matching user list.
        /// </summary>
        private ToolStripTextBox childSearchBoxUR;
        private ToolStripTextBox childSearchBoxMS;
        private UserRegForm ur;
        private NtiMultiSiteConfigSpreadsheet ms;

        private DataGridView childListUsersUR;
        private ListView childListUsersMS;

        /// <summary>
        /// Folder under the user's Documents that is passed to the device-info cache, the backup
        /// window and the event log viewer.
        /// </summary>
        public static string myPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\XRT Configuration Tool";
        public static string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\NetworkManager\\";
        /// <summary>
        /// Removed recursively, with everything in it, when the main form closes.
        /// </summary>
        public static string appDataTempPath = appDataPath + "\\Temp\\";
        /// <summary>
        /// Set on the first LOGIN_OK and cleared by DoDisconnect; HandleNnmAccessResponse also
        /// overwrites it. While true, a repeated challenge response does not start another login
        /// prompt.
        /// </summary>
        private bool AuthorizedConnection = false;
        /// <summary>
        /// Set in the constructor only when the command-line connection details parse. In that mode
        /// ConnectSocket or ConnectSerial reuse the same arguments instead of showing a dialog, and
        /// a lost or ended connection closes the whole window.
        /// </summary>
        private bool autoConnectSocket = false;
        private NtiSocketConnectionArgs sockArgs;
        private bool autoConnectSerial = false;
        private NtiSerialConnectionArgs serialArgs;
        private bool DisplayAdvancedTab = false;
        /// <summary>
        /// True while SendLoginRequest's dialog loop runs, so a challenge response arriving during
        /// the loop does not open a second login loop.
        /// </summary>
        private bool LoginFormCurrentlyDisplayed = false;

        /// <summary>
        /// Static copy of the site's NtiVersion, set only when the site supports alerts and alarms;
        /// DateTimeForm receives it when opened.
        /// </summary>
        public static ulong XRT_VERSION = 0;
        /// <summary>
        /// Static, so every instance shares it. It is set only when the connected host parses as an
        /// IP address, and a host name leaves the previous value in place.
        /// </summary>
        public static IPAddress localIpAddress = null;
        /// <summary>
        /// Lets SetMenuStatus call itself on the UI thread with its bool argument through Invoke.
        /// </summary>
        public delegate void CallInvokeWithBool(bool p);
        /// <summary>
        /// One builder shared by every serial and socket connection this form creates, including
        /// connections made inside the connect dialogs.
        /// </summary>
        private NtiNetMsgBuilder xrtNetMsgBuilder = new XrtNtiNetMsgBuilder();

        /// <summary>
        /// Cancelled during FormClosing; the IsCancellationRequested check makes sure Cancel is
        /// only requested once.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();

        /// <summary>
        /// Kept only while the About dialog is up, so CloseAllForms can force it shut;
        /// af_FormClosed clears it.
        /// </summary>
        private AboutForm af;
        /// <summary>
        /// Snapshot of the site's failover role and state, refreshed after login and in
        /// DisplaySiteDetails. A role other than None together with an Inactive state restricts the
        /// menus through InactiveControllerMenu and SetAdminRoleMenu.
        /// </summary>
        private FailoverRole selectedControlRole;
        private FailoverState selectedControlState;
        /// <summary>
        /// Replaced on every new connection and not cleared by DoDisconnect, so after a disconnect
        /// handlers still see the last connection object, with its reboot state reset to NONE.
        /// </summary>
        private NtiNetConnection ntiNetConn;

        /// <summary>
        /// Builds VERSION once for the type. Customer builds get only the version string. Other
        /// builds add the build number, or "**DEVELOPER**" when that number is 0, and then the
        /// branch when it is not blank, each part preceded by three spaces. Example: a lab build
        /// with buildNumber 0 and an empty branch gives the version string, three spaces, and key
        /// 101 formatted with "**DEVELOPER**".
        /// </summary>
        static Main() {
            // Append the VERSION string based on whether this is a customer or lab build
            StringBuilder buildVersion = new StringBuilder();
            buildVersion.Append(NnmMessaging.Util.NtiVersion.CurrentVersion().GetVersionString());

            bool isCustomerBuild = NnmMessaging.Util.NtiVersion.CurrentVersion().IsCustomerBuild;
            if (!isCustomerBuild) {
                buildVersion.Append("   ");
                buildVersion.AppendFormat(Translator.Lang.GetString("@Main_KEY_101"),
                    NnmMessaging.Util.NtiVersion.CurrentVersion().buildNumber != 0 ?
                        NnmMessaging.Util.NtiVersion.CurrentVersion().buildNumber.ToString() : "**DEVELOPER**");

                // A null, empty or whitespace-only branch adds nothing, so the branch separator
                // never appears alone.
                if (!String.IsNullOrWhiteSpace(NnmMessaging.Util.NtiVersion.CurrentVersion().buildBranch)) {
                    buildVersion.Append("   ");
                    buildVersion.AppendFormat(Translator.Lang.GetString("@Main_KEY_102"),
                        NnmMessaging.Util.NtiVersion.CurrentVersion().buildBranch);
                }
            }
            VERSION = buildVersion.ToString();
        }

        /// <summary>
        /// Read access to the connection that all child windows are given.
        /// </summary>
        public NtiNetConnection NtiNetConn {
            get {
                return ntiNetConn;
            }
            set {
            }
        }

        /// <summary>
        /// Makes sure the log folder exists and, only if the log config file is missing, writes it
        /// from the embedded resource. An existing file is never overwritten. If the resource is
        /// not found, no file is written, but both paths are still published to CommonConfig.
        /// </summary>
        private void CreateCllLogDirAndFiles() {
            if (!Directory.Exists(CommonPaths.CllLogFolderPath)) {
                Directory.CreateDirectory(CommonPaths.CllLogFolderPath);
            }
            if (!File.Exists(CommonPaths.CllLogConfigFilePath)) {
                using (Stream resourceStream = this.GetType().Assembly.GetManifestResourceStream(CommonPaths.CllLogConfigFileResourcesPath)) {
                    if (resourceStream != null) {
                        // The file was just found missing, so OpenWrite creates it new and no
                        // leftover bytes can trail the copied content.
                        using (FileStream fileStream = File.OpenWrite(CommonPaths.CllLogConfigFilePath)) {
                            resourceStream.CopyTo(fileStream);
                        }
                    }
                }
            }
            CommonConfig.CllLogFolderPath = CommonPaths.CllLogFolderPath;
            CommonConfig.CllLogConfigFilePath = CommonPaths.CllLogConfigFilePath;
        }

        /// <summary>
        /// Argument layout when six or more are given: token, user name, connection type ("0"
        /// socket, "1" serial), host or serial port name, port number or baud rate, modem flag
        /// (serial only), and optionally "-ENABLEADVANCEDCONFIGTAB" at index 7. Example: {"tok",
        /// "user", "0", "siteHost", "4445", "x"} auto-connects by socket to siteHost port 4445 on
        /// load. With fewer arguments, only args[0] is checked, for the advanced-tab flag.
        /// </summary>
        public Main(string[] args) {
            // The designer controls must exist before CustomizeToolStrips and the event hookups
            // below use them.
            InitializeComponent();
            CreateCllLogDirAndFiles();
            // Marks the running application as the XRT tool in the process-wide AppIdentifier
            // before any connection is made.
            AppIdentifier.Instance.AppType = NnmMessaging.Util.ComEnum.DeviceTypeEnum.XRT;
            CustomizeToolStrips();
            this.Icon = Properties.Resources.XrtCtMainIcon;
            // Sizes the window to the primary screen's working area, which excludes the taskbar.
            this.Height = Screen.PrimaryScreen.WorkingArea.Height;
            this.Width = Screen.PrimaryScreen.WorkingArea.Width;
            this.MdiChildActivate += new EventHandler(Main_MdiChildActivate);

            // Even a socket launch, which never reads args[5], needs at least six arguments to
            // take this path.
            if (args.Length > 5) {
                // The flag is matched case-insensitively and only at index 7, so it needs at least
                // eight arguments.
                if (args.Length > 7 && args[7].ToUpper().Equals("-ENABLEADVANCEDCONFIGTAB")) {
                    DisplayAdvancedTab = true;
                }
                SecurityToken = args[0];
                Username = args[1];
                DefaultTitle += String.Format(Translator.Lang.GetString("@Main_KEY_2"), Username);
                // Only "0" and "1" are accepted; any other value shows an error and leaves both
                // auto-connect flags false.
                switch (args[2]) {
                    case "0": // Socket connect
                        sockArgs = new NtiSocketConnectionArgs();
                        sockArgs.Host = args[3];
                        int port = 0;
                        // A non-numeric port shows an error and leaves autoConnectSocket false, so
                        // the window closes below.
                        if (int.TryParse(args[4], out port)) {
                            sockArgs.Port = port;
                            autoConnectSocket = true;
                        } else {
                            MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_3"));
                        }
                        break;
                    case "1": // Serial
                        bool parseError = false;

                        serialArgs = new NtiSerialConnectionArgs();
                        serialArgs.PortName = args[3];
                        // TryParse writes straight into the args fields; on failure it leaves 0 or
                        // false there, and parseError stops the auto connect.
                        if (!int.TryParse(args[4], out serialArgs.BaudRate)) {
                            parseError = true;
                        }
                        if (!Boolean.TryParse(args[5], out serialArgs.EnableModem)) {
                            parseError = true;
                        }
                        if (parseError) {
                            MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_4"));
                        } else {
                            autoConnectSerial = true;
                        }
                        break;
                    default:
                        MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_5"));
                        break;
                }
                // Parsing failed or the type was unknown, so the window is closed instead of being
                // left open with no connection.
                if (!autoConnectSerial && !autoConnectSocket) {
                    Close();
                }
            } else if (args.Length > 0 && args[0].ToUpper().Equals("-ENABLEADVANCEDCONFIGTAB")) {
                DisplayAdvancedTab = true;
            }
            // The version part is appended after the optional user-name part, so the title reads
            // default text, then user, then version.
            DefaultTitle += String.Format(Translator.Lang.GetString("@Main_KEY_6"), VERSION);
            this.Text = DefaultTitle;
        }

        /// <summary>
        /// Lets both strips overflow, pads their overflow buttons, clears the status labels until a
        /// site is shown, and pushes reboot count, site version and OS version to the right end of
        /// the status bar.
        /// </summary>
        private void CustomizeToolStrips() {
            menuStrip1.CanOverflow = true;
            menuStrip1.OverflowButton.Padding = new Padding(0, 0, 15, 0);
            menuStrip1.Renderer = new CustomTsProfessionalRenderer();

            statusStrip1.CanOverflow = true;
            statusStrip1.OverflowButton.Padding = new Padding(0, 0, 30, 0);

            tssNumberOfReboots.Text = "";
            tssSiteNumber.Text = "";
            tssSiteVersion.Text = "";
            tssControllerRoleAndState.Text = "";

            tssNumberOfReboots.Alignment = ToolStripItemAlignment.Right;
            tssSiteVersion.Alignment = ToolStripItemAlignment.Right;

            tssSiteOsVersion.Text = "";
            tssSiteOsVersion.Alignment = ToolStripItemAlignment.Right;
        }

        /// <summary>
        /// Runs only once site info is cached, and then turns the Features entry off for sites
        /// whose NtiVersion is below the threshold and on otherwise. An uncached site leaves the
        /// entry as it was.
        /// </summary>
        private void DisableUnsupportedOptions() {
            if (NtiNetConn.SiteInfoCache.IsCached) {
                if (NtiNetConn.SiteInfoCache.NtiVersion < 1125281432164UL) {
                    featuresToolStripMenuItem.Enabled = false;
                } else {
                    featuresToolStripMenuItem.Enabled = true;
                }
            }
        }
        #region Events
        /// <summary>
        /// Auto connect waits for Load, after the constructor, so the window exists to own the
        /// login and error dialogs.
        /// </summary>
        private void Main_Load(object sender, EventArgs e) {
            if (this.autoConnectSocket) {
                AutoConnectSocket();
            } else if (this.autoConnectSerial) {
                AutoConnectSerial();
            }
        }

        /// <summary>
        /// Skipped when another handler has already cancelled the close. Otherwise a live
        /// connection is disconnected, the temp folder is removed, and the token source is
        /// cancelled.
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e) {
            if (!e.Cancel) {
                // If the form is closing, disconnect if connected.
                if (ntiNetConn != null && ntiNetConn.Con != null) {
                    DoDisconnect();
                }
                removeTempFiles();
                if(!tokenSource.IsCancellationRequested) {
                    tokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Deletes the temp folder recursively. Any failure, such as a locked file, is swallowed
        /// and leaves the folder in place.
        /// </summary>
        private void removeTempFiles() {
            try {
                if (Directory.Exists(appDataTempPath)) {
                    Directory.Delete(appDataTempPath, true);
                }
            } catch (Exception) {
                // Unable to delete dir
            }
        }
        /// <summary>
        /// Event handler for received NTI network messages.
        /// Switch handles the appropriate action per message type
        /// </summary>
        /// <param name="msg"></param>
        private void con_NnmReceived(object sender, NtiNetMsg msg) {
            // Dispatches by opcode; each cast relies on the message object matching its opcode,
            // and other opcodes are ignored. The handlers that touch controls check InvokeRequired
            // themselves, so nothing is marshalled here.
            switch (msg.OpCode) {
                case (short)NtiOpCodes.NNM_PING: // Ping Pong
                    HandleNnmPing((NnmPing)msg);
                    break;
                case (short)NtiOpCodes.NNM_XRT_CHALLENGE_REQUEST:
                    HandleNnmChallengeRequest((NnmChallengeRequest)msg);
                    break;
                case (short)NtiOpCodes.NNM_XRT_CHALLENGE_RESPONSE:
                    HandleNnmChallengeResponse((NnmChallengeResponse)msg);
                    break;
                case (short)NtiOpCodes.NNM_XRT_ACCESS_RESPONSE:
                    HandleNnmAccessResponse((NnmAccessResponse)msg);
                    break;
                default:
                    break;
            }
        }

        #region Network Message Handling
        /// <summary>
        /// Sends the application access request
        /// </summary>
        private void SendAccessRequest() {
            // One-way send: the answer comes back through con_NnmReceived as an access response
            // and is handled by HandleNnmAccessResponse.
            NnmTrans trans = new NnmTrans(ntiNetConn.Con);
            NnmAccessRequest nnmAccessRequest = new NnmAccessRequest();
            nnmAccessRequest.Token = SecurityToken;
            trans.Send(nnmAccessRequest);
        }

        /// <summary>
        /// Handles maintaining of authenticated connections
        /// I.E. - Stops the application from automatically disconnecting at timeouts
        /// </summary>
        /// <param name="msg"></param>
        private void HandleNnmPing(NnmPing msg) {
            NnmPong pong = new NnmPong(msg);
            // The pong gets its own copy of the ping's message id bytes rather than a reference to
            // the same array.
            pong.MessageId.val = (byte[])msg.MessageId.val.Clone();
            if (ntiNetConn.Con != null) {
                ntiNetConn.Con.Send(pong);
                // Sending the pong and bumping the timeout both need a live connection; without
                // one the reply is skipped but the reboot state below is still read.
                ntiNetConn.Con.BumpTimeout();
            }

            // If the ping include the reboot state, then update the state.
            if (ntiNetConn.ProtocolVersion >= 3) {
                ntiNetConn.CachedRebootState.SetState(msg.RebootState, msg.YouAreTheRebootStateTokenHolder);
            }
        }

        /// <summary>
        /// Answers the site's challenge by returning the challenge code encrypted through the Tea
        /// instance in a challenge answer.
        /// </summary>
        private void HandleNnmChallengeRequest(NnmChallengeRequest msg) {
            byte[] challengeCode = msg.ChallengeCode;

            NnmChallengeAnswer answer = new NnmChallengeAnswer();
            Tea tea = new Tea();
            answer.EncryptedChallengeCode = tea.Encrypt(challengeCode);

            ntiNetConn.Con.Send(answer);
        }

        private void HandleNnmChallengeResponse(NnmChallengeResponse msg) {
            if (msg.ChallengeAccepted) {
                // ApplyVersion runs before the login prompt, so whatever it records on the
                // connection is already in place when the login request is built.
                NtiNetConn.ApplyVersion(msg);
                // Both guards stop a repeated challenge response from prompting again after a
                // successful login or while the login loop is already running.
                if ((!AuthorizedConnection) && (!LoginFormCurrentlyDisplayed)) {
                    SendLoginRequest();
                }
            }
        }

        /// <summary>
        /// The credentials last entered at login, replaced after a successful password change and
        /// handed to the change-password window.
        /// </summary>
        UserArgs loginCredentials = new UserArgs();
        /// <summary>
        /// Login loop on the UI thread. Each pass shows the Login dialog; Cancel, or a connection
        /// that has gone away, ends the loop. The request is sent with SendWait, which waits for
        /// the reply. LOGIN_OK opens the progress dialog, whose close starts the initial downloads.
        /// Three LOGIN_FAILED replies end the loop with a warning. Example: fail, Yes, fail, Yes,
        /// fail gives attempts 3, so the final warning shows and the connection is dropped. Any
        /// unsuccessful exit disconnects.
        /// </summary>
        private void SendLoginRequest() {
            if (!this.InvokeRequired) {
                LoginFormCurrentlyDisplayed = true;
                bool success = false;
                int loginAttempts = 0;
                bool allowRetry;
                while (loginAttempts < 3) {
                    Login lf = new Login();
                    if (lf.ShowDialog(this) == DialogResult.OK && ntiNetConn.Con != null) {
                        if (lf.userArgs != null) {
                            NnmTrans trans = new NnmTrans(ntiNetConn.Con);
                            NtiNetMsg reqMsg = null;
                            // save the login credentials
                            loginCredentials = lf.userArgs;
                            // The message builder decides the request format: I18N requests carry
                            // both the legacy and the current encrypted password, while legacy
                            // requests carry only the legacy one inside EchoConnector credentials.
                            if (ntiNetConn.Con.MsgBuilder.IsI18N) {
                                NnmXrtLoginRequestI18N requestI18N = new NnmXrtLoginRequestI18N();
                                requestI18N.Username = lf.userArgs.Username;
                                requestI18N.EncryptedPasswordLegacy = lf.userArgs.EncryptedPasswordLegacy;
                                requestI18N.EncryptedPassword = lf.userArgs.EncryptedPassword;
                                reqMsg = requestI18N;
                            } else {
                                NnmLoginRequest requestLegacy = new NnmLoginRequest();
                                requestLegacy.LoginCredentials = new EchoConnectorLoginCredentials();
                                requestLegacy.LoginCredentials.Username = lf.userArgs.Username;
                                requestLegacy.LoginCredentials.Password = lf.userArgs.EncryptedPasswordLegacy;
                                reqMsg = requestLegacy;
                            }

                            // A null reply or a reply of any other type fails this pattern match
                            // and goes to the retry prompt in the else branch.
                            if (trans.SendWait(reqMsg) is NnmLoginResponse loginResponse) {
                                if (loginResponse.Response == NnmLoginResponse.NnmLoginResponseTypes.LOGIN_OK
                                        && !AuthorizedConnection) {
                                    AuthorizedConnection = true;
                                    // The progress dialog is modal; work continues in
                                    // progressFrm_FormClosed once it closes.
                                    FrmLoginProgress progressFrm = new FrmLoginProgress();
                                    progressFrm.FormClosed += new FormClosedEventHandler(progressFrm_FormClosed);
                                    progressFrm.ShowDialog(this);
                                    success = true;
                                    break;
                                } else if (loginResponse.Response == NnmLoginResponse.NnmLoginResponseTypes.LOGIN_FAILED && !AuthorizedConnection) {
                                    loginAttempts++;
                                    // if there is another attempt, display this message and offer the ability to retry
                                    if (loginAttempts < 3) {
                                        allowRetry = MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_7"), Translator.Lang.GetString("@Main_KEY_8"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error) == DialogResult.Yes;
                                        if (allowRetry) {
                                            continue;
                                        } else {
                                            break;
                                        }
                                    } else {
                                        MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_9"), Translator.Lang.GetString("@Main_KEY_10"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        break;
                                    }
                                }
                            } else {
                                allowRetry = MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_11"), Translator.Lang.GetString("@Main_KEY_12"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error) == DialogResult.Yes;
                                if (allowRetry) {
                                    continue;
                                } else {
                                    break;
                                }
                            }
                        }
                    } else {
                        break;
                    }
                }
                // Cleared whatever the outcome, so a later challenge response may start a new
                // login loop.
                LoginFormCurrentlyDisplayed = false;
                // Anything other than LOGIN_OK, including Cancel in the dialog, closes the
                // connection.
                if (!success) {
                    DoDisconnect();
                }
            } else {
                // Off the UI thread the whole method is queued to it and this call returns at
                // once.
                this.BeginInvoke(new MethodInvoker(SendLoginRequest));
            }
        }

        /// <summary>
        /// Completes login once the progress dialog closes: marks the connection authenticated,
        /// starts its initial downloads, snapshots the failover role and state, records the device
        /// in the cache, sets the properties-change entry from the connection's capability, then
        /// shows the site details.
        /// </summary>
        private void progressFrm_FormClosed(object sender, FormClosedEventArgs e) {
            Form f = (Form)sender;
            // A newly created delegate for the same method and target is equal to the one added,
            // so this removes the subscription.
            f.FormClosed -= new FormClosedEventHandler(progressFrm_FormClosed);
            ntiNetConn.IsAuthenticated = true;
            ntiNetConn.DoInitialDownloads();
            if (ntiNetConn.SiteInfoCache.IsCached) {
                selectedControlRole = ntiNetConn.SiteInfoCache.Role;
                selectedControlState = ntiNetConn.SiteInfoCache.State;
                diCache.AddDeviceInfo(ntiNetConn);
            }
            if (ntiNetConn.IsSupportsXrtRtpPropertiesChangeFile) {
                xRTPropertiesChangeFileToolStripMenuItem.Enabled = true;
            } else {
                xRTPropertiesChangeFileToolStripMenuItem.Enabled = false;
            }
            this.DisplaySiteDetails();
        }

        /// <summary>
        /// Handles whether the connecting app is authorized to send commands
        /// Displays an error message and closes the form if not authorized
        /// </summary>
        private void HandleNnmAccessResponse(NnmAccessResponse msg) {
            // A refusal shows a message and closes the main window through CloseForm, which
            // marshals to the UI thread. Acceptance refreshes the site details on a new thread,
            // and DisplaySiteDetails immediately queues itself back onto the UI thread.
            if (!msg.AuthorizedConnection) {
                MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_13"), Translator.Lang.GetString("@Main_KEY_14"));
                CloseForm();
            } else {
                Thread siteDetailsThread = new Thread(() => DisplaySiteDetails());
                siteDetailsThread.Start();
            }
            // The flag is updated after the branch, so it follows the site's latest answer
            // whichever way it went.
            AuthorizedConnection = msg.AuthorizedConnection;
        }

        /// <summary>
        /// Maps a numeric version type to the Tvt enum's description text. A number with no
        /// matching enum value gives an empty string.
        /// </summary>
        string DisplayVersion(int ntiVersionTypeNum) {
            string version = "";
            NnmMessaging.Util.Tvt tvt = default(NnmMessaging.Util.Tvt);
            if (ntiVersionTypeNum.TryConvertToEnum<NnmMessaging.Util.Tvt>(ref tvt)) {
                version = tvt.DescriptionAttr<NnmMessaging.Util.Tvt>();
            }
            return version;
        }

        /// <summary>
        /// Refreshes the status bar and the menu enablement from the connection's site info. With
        /// no connection, it disables the menus and clears the labels. Otherwise it loops until
        /// SiteInfoCache.Update succeeds or the connection disappears. After each failed update the
        /// user may retry; Cancel disconnects and returns.
        /// </summary>
        private void DisplaySiteDetails() {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(DisplaySiteDetails));
            } else {
                if (ntiNetConn != null) {
                    this.Cursor = Cursors.Default;
                    bool gotLock = false;
                    // Captured once before the loop; later reboot state changes arrive through
                    // CachedRebootState_RebootStateChanged instead.
                    bool isResetInProgress = ntiNetConn.CachedRebootState.RebootState == RebootFlags.REBOOT;
                    while (!gotLock && ntiNetConn.Con != null) {
                        // A true return ends the loop after this pass; a false return goes to the
                        // Retry/Cancel prompt.
                        if (NtiNetConn.SiteInfoCache.Update()) {
                            gotLock = true;
                            DisableUnsupportedOptions();
                            // Sites without alerts and alarms support get no further status or
                            // menu updates here.
                            if (ntiNetConn.IsSupportsAlertsAlarms) {
                                XRT_VERSION = NtiNetConn.SiteInfoCache.NtiVersion;

                                tssSiteNumber.Text = String.Format(Translator.Lang.GetString("@Main_KEY_15"), NtiNetConn.SiteInfoCache.SiteId.ToString());
                                if (NtiNetConn.SiteInfoCache.IsCached) {
                                    if (ntiNetConn.IsSupportsXrt15Features) {
                                        // The switch entry is turned on only for a primary or
                                        // secondary controller that is Active; a site with no
                                        // failover role shows key 63 and stays disabled.
                                        switch(NtiNetConn.SiteInfoCache.Role) {
                                            case FailoverRole.None:
                                                switchToToolStripMenuItem.Text = Translator.Lang.GetString("@Main_KEY_63");
                                                switchToToolStripMenuItem.Enabled = false;
                                                break;
                                            case FailoverRole.PrimaryController:
                                                switchToToolStripMenuItem.Text = Translator.Lang.GetString("@Main_KEY_64");
                                                if (NtiNetConn.SiteInfoCache.State == FailoverState.Active) {
                                                    switchToToolStripMenuItem.Enabled = true;
                                                } else {
                                                    switchToToolStripMenuItem.Enabled = false;
                                                }
                                                break;
                                            case FailoverRole.SecondaryController:
                                                switchToToolStripMenuItem.Text = Translator.Lang.GetString("@Main_KEY_65");
                                                if (NtiNetConn.SiteInfoCache.State == FailoverState.Active) {
                                                    switchToToolStripMenuItem.Enabled = true;
                                                } else {
                                                    switchToToolStripMenuItem.Enabled = false;
                                                }
                                                break;
                                        }
                                    } else {
                                        switchToToolStripMenuItem.Enabled = false;
                                    }

                                    UpdateUserRole(ntiNetConn.CachedRebootState.RebootState);
                                    AdccMaxTalkpaths = NtiNetConn.SiteInfoCache.AdccNoTalkpaths;

                                    // Alerts and alarms need the XRT 1.5 feature set and no reset
                                    // in progress, and are turned off on an inactive controller
                                    // that has a role.
                                    if (ntiNetConn.IsSupportsXrt15Features && !isResetInProgress) {
                                        if (NtiNetConn.SiteInfoCache.Role != FailoverRole.None
                                                && NtiNetConn.SiteInfoCache.State == FailoverState.Inactive) {
                                            alertsAlarmsToolStripMenuItem.Enabled = false;
                                        } else {
                                            alertsAlarmsToolStripMenuItem.Enabled = true;
                                        }
                                    } else {
                                        alertsAlarmsToolStripMenuItem.Enabled = false;
                                    }

                                    // disable menu items based on current controller state
                                    if (isResetInProgress || (NtiNetConn.SiteInfoCache.Role != FailoverRole.None && NtiNetConn.SiteInfoCache.State == FailoverState.Inactive)) {
                                        configurationToolStripMenuItem.Enabled = false;
                                        usersToolStripMenuItem.Enabled = false;
                                        multiSiteToolStripMenuItem.Enabled = false;
                                        siteAccessPermanentRegistrationToolStripMenuItem.Enabled = false;
                                        statusToolStripMenuItem.Enabled = false;
                                        backupToolStripMenuItem.Enabled = false;
                                        poolIDConfigurationToolStripMenuItem.Enabled = false;
                                        changePasswordToolStripMenuItem.Enabled = false;
                                    } else {
                                        configurationToolStripMenuItem.Enabled = true;
                                        usersToolStripMenuItem.Enabled = true;
                                        multiSiteToolStripMenuItem.Enabled = true;
                                        if (ntiNetConn.ProtocolVersion > 0) {
                                            siteAccessPermanentRegistrationToolStripMenuItem.Enabled = true;
                                        }
                                        statusToolStripMenuItem.Enabled = true;
                                        backupToolStripMenuItem.Enabled = true;
                                        poolIDConfigurationToolStripMenuItem.Enabled = true;
                                        changePasswordToolStripMenuItem.Enabled = true;
                                    }

                                    // A reboot count of 0 shows the text for key 17 instead of the
                                    // digit.
                                    tssNumberOfReboots.Text = (String.Format(Translator.Lang.GetString("@Main_KEY_16"),
                                        (NtiNetConn.SiteInfoCache.NtiReboots != 0) ? NtiNetConn.SiteInfoCache.NtiReboots.ToString() : Translator.Lang.GetString("@Main_KEY_17")));

                                    // Protocol 0 sites show the version-type description followed
                                    // by a version string built from NtiVersion divided by 65536,
                                    // which drops its low 16 bits. Example: NtiVersion equal to
                                    // 65536 × N + k passes N. Newer protocols show the
                                    // connection's BuildVersion.
                                    tssSiteVersion.Text = String.Format(Translator.Lang.GetString("@Main_KEY_43"),
                                        (NtiNetConn.ProtocolVersion == 0 ?
                                            DisplayVersion(NtiNetConn.SiteInfoCache.NtiVersionTypeNum) +
                                            NnmNtiInfoResp.GetNtiVersionString(NtiNetConn.SiteInfoCache.NtiVersion / 65536UL) :
                                            NtiNetConn.BuildVersion));
                                    selectedControlRole = NtiNetConn.SiteInfoCache.Role;
                                    selectedControlState = NtiNetConn.SiteInfoCache.State;

                                    // The OS version label is filled and enabled only for
                                    // NtiVersion at or above the threshold, and emptied and
                                    // disabled below it.
                                    if (NtiNetConn.SiteInfoCache.NtiVersion >= 1117094150395UL) {
                                        tssSiteOsVersion.Text = String.Format(Translator.Lang.GetString("@Main_KEY_86"), NtiNetConn.SiteInfoCache.WindRiverVersion);
                                        tssSiteOsVersion.Enabled = true;
                                    } else {
                                        tssSiteOsVersion.Text = "";
                                        tssSiteOsVersion.Enabled = false;
                                    }

                                    // EnableMenus turns every Settings entry back on, which is why
                                    // the inactive-controller restriction is applied again below.
                                    EnableMenus();
                                } else {
                                    if (switchToToolStripMenuItem.Enabled == true) {
                                        switchToToolStripMenuItem.Enabled = true;
                                        switchToToolStripMenuItem.Text = Translator.Lang.GetString("@Main_KEY_67");
                                        tssControllerRoleAndState.Text = "";
                                    }
                                    // Site info that is not cached shows key 17 in place of a
                                    // version.
                                    tssSiteVersion.Text = String.Format(Translator.Lang.GetString("@Main_KEY_43"), Translator.Lang.GetString("@Main_KEY_17"));
                                }
                                // Separate if due to thread lock
                                if (ntiNetConn.Args != null) {
                                    // The status text is chosen by connection type. Only a socket
                                    // host that parses as an IP address updates localIpAddress.
                                    if (ntiNetConn.Args is NtiSerialConnectionArgs) {
                                        NtiSerialConnectionArgs ntisArgs = ntiNetConn.Args as
                                            NtiSerialConnectionArgs;
                                        tssStatus.Text = String.Format(Translator.Lang.GetString("@Main_KEY_22"), ntisArgs.PortName,
                                            ntisArgs.BaudRate.ToString());
                                    } else if (ntiNetConn.Args is NtiSocketConnectionArgs) {
                                        NtiSocketConnectionArgs ntisArgs = ntiNetConn.Args as
                                            NtiSocketConnectionArgs;
                                        tssStatus.Text = String.Format(Translator.Lang.GetString("@Main_KEY_24"), ntisArgs.Host,
                                            ntisArgs.Port.ToString());

                                        IPAddress localIpAddr = null;
                                        if (IPAddress.TryParse(ntisArgs.Host, out localIpAddr)) {
                                            localIpAddress = localIpAddr;
                                        }
                                    }
                                }
                                // Reapplies the inactive-controller menu limits after the general
                                // enabling above.
                                if ((selectedControlRole != FailoverRole.None)
                                        && selectedControlState == FailoverState.Inactive) {
                                    InactiveControllerMenu();
                                }
                            }
                        } else {
                            // Offered after each failed update; Cancel disconnects and leaves the
                            // method.
                            DialogResult dr = MessageBox.Show(this, Translator.Lang.GetString("@XrtConfigForm_KEY_4"),
                                Translator.Lang.GetString("@XrtConfigForm_KEY_5"), MessageBoxButtons.RetryCancel);
                            if (dr == DialogResult.No || dr == DialogResult.Cancel) {
                                DoDisconnect();
                                return;
                            }
                        }
                    }
                } else {
                    // Called with no connection object at all: every connection menu is disabled
                    // and the site labels are cleared.
                    SetMenuStatus(false);

                    tssSiteVersion.Text = "";
                    tssSiteNumber.Text = "";
                    tssControllerRoleAndState.Text = "";
                    tssStatus.Text = Translator.Lang.GetString("@Main_KEY_2");
                }
            }
        }
        #endregion
        #endregion

        #region Reboot State
        /// <summary>
        /// Keeps the warning banner and the role label current. A REBOOT state that this client did
        /// not set itself also disables the menus and force-closes every child window.
        /// </summary>
        private void CachedRebootState_RebootStateChanged(object sender, NtiSiteRebootStateChangedEventArgs e) {
            UpdatePendingRebootUserSetDisplay(e.IsLocalSet, e.RebootState);
            UpdateUserRole(e.RebootState);
            // A reboot this client started itself is shown by its own FrmRebootStatus, so only a
            // reboot set elsewhere forces the windows closed here.
            if (e.RebootState == RebootFlags.REBOOT && !e.IsLocalSet) {
                UpdateRebootNow();
            }
        }

        /// <summary>
        /// Disables the menus and force-closes all children without ResetMenuItems, so the entries
        /// stay disabled while the site reboots.
        /// </summary>
        private void UpdateRebootNow() {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(UpdateRebootNow));
            } else {
                ToggleMenus(false);
                CloseAllForms(true, false);
            }
        }

        /// <summary>
        /// Shows the banner while a reboot is pending or in progress. The pending text is shown
        /// when not rebooting, and the rebooting text during REBOOT. Example: NONE with no pending
        /// flag hides the banner; REBOOT shows it with the rebooting label whatever the pending
        /// flag is.
        /// </summary>
        private void UpdatePendingRebootUserSetDisplay(bool isPendingReboot, RebootFlags rebootFlags) {
            if (!this.InvokeRequired) {
                bool isRebooting = rebootFlags == RebootFlags.REBOOT;
                lblPendingRebootWarningInfo.Visible = !isRebooting;
                lblRebootingWarningInfo.Visible = isRebooting;
                panelPendingRebootWarning.Visible = isPendingReboot || isRebooting;
            } else {
                // Invoke blocks the calling thread until the UI thread has updated the banner,
                // unlike the BeginInvoke used elsewhere.
                this.Invoke(new MethodInvoker(delegate () {
                    UpdatePendingRebootUserSetDisplay(isPendingReboot, rebootFlags);
                }));
            }
        }

        /// <summary>
        /// Writes role, state and an optional pending-reboot suffix into the status label, but only
        /// for sites with the XRT 1.5 feature set. A pending reboot also gives the label the
        /// warning background.
        /// </summary>
        private void UpdateUserRole(RebootFlags rebootState) {
            if (!this.InvokeRequired) {
                if (ntiNetConn.IsSupportsXrt15Features) {
                    tssControllerRoleAndState.Text = String.Format(Translator.Lang.GetString("@Main_KEY_66"),
                        NtiNetConn.SiteInfoCache.Role.Description(),
                        NtiNetConn.SiteInfoCache.State.Description(),
                        rebootState == RebootFlags.PENDING_REBOOT ? Translator.Lang.GetString("@Main_PendingReboot") : String.Empty);
                } else {
                    tssControllerRoleAndState.Text = String.Empty;
                }
                if (rebootState == RebootFlags.PENDING_REBOOT) {
                    tssControllerRoleAndState.BackColor = CommonConfig.WarningBackgroundColor;
                } else {
                    tssControllerRoleAndState.BackColor = SystemColors.Control;
                }
            } else {
                this.Invoke(new MethodInvoker(delegate () {
                    UpdateUserRole(rebootState);
                }));
            }
        }
        #endregion

        #region Child search boxes
        /// <summary>
        /// Enter in the user search box moves focus into the user grid.
        /// </summary>
        private void childSearchBoxUR_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == '\r') {
                childListUsersUR.Focus();
            }
        }

        private void childSearchBoxMS_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == '\r') {
                childListUsersMS.Focus();
            }
        }

        /// <summary>
        /// Feeds each change to the user form's live search, then gives focus back to the box that
        /// raised the event so typing continues there.
        /// </summary>
        private void childSearchBoxUR_TextChanged(object sender, EventArgs e) {
            if (ur != null) {
                ur.LiveSearch(childSearchBoxUR.Text);
                ((ToolStripTextBox)sender).Focus();
            }
        }

        private void childSearchBoxMS_TextChanged(object sender, EventArgs e) {
        }
        #endregion

        #region Window buttons
        /// <summary>
        /// Adds a taskbar-style button that brings its child forward. The caller stores the
        /// returned button in the child's Tag so the close handler can remove it. Only the first
        /// ampersand is doubled, so "Save &amp; Exit" becomes "Save &amp;&amp; Exit" and shows a
        /// literal "&amp;" instead of an underlined mnemonic.
        /// </summary>
        public Button AddWindowButton(Form f) {
            Button but = new Button();
            if (f.Text.Contains("&")) {
                but.Text = f.Text.Insert(f.Text.IndexOf("&"), "&");
            } else {
                but.Text = f.Text;
            }
            but.AutoSize = true;
            but.Click += new EventHandler(but_Click);
            but.Tag = f;
            // The button's Tag points back at the form, and the form's Tag will point at the
            // button, which links the two both ways.
            flpWindowButtons.Controls.Add(but);
            return but;
        }

        public void RemoveWindowButton(Button but) {
            flpWindowButtons.Controls.Remove(but);
        }

        /// <summary>
        /// Restores a minimized or normal child to Normal, leaves a maximized one maximized, and
        /// activates it.
        /// </summary>
        private void but_Click(object sender, EventArgs e) {
            Button but = (Button)sender;
            if (but.Tag != null && but.Tag is Form) {
                Form f = (Form)but.Tag;
                if (f.WindowState != FormWindowState.Maximized) {
                    f.WindowState = FormWindowState.Normal;
                }
                // Mono's Focus activates nothing on an MDI child with controls; Activate does.
                f.Activate();
            }
        }

        /// <summary>
        /// On every MDI activation the toolbar first drops whatever was merged, then takes in the
        /// user registration toolbar only when that form becomes the active child.
        /// </summary>
        private void Main_MdiChildActivate(object sender, EventArgs e) {
            try {
                ToolStripManager.RevertMerge(toolStrip1);
            } catch (ArgumentNullException) {
                // Mono throws when nothing is merged, where .NET returns false.
            }
            if (((Form)sender).ActiveMdiChild is UserRegForm) {
                ToolStripManager.Merge(((UserRegForm)((Form)sender).ActiveMdiChild).ChildToolStrip, toolStrip1);
            }
        }

        private bool CheckForOpenSettings() {
            return true;
        }
        #endregion

        #region Connection
        /// <summary>
        /// Opens a serial connection from the command-line arguments; on success it wraps the
        /// connection and starts the handshake through SetupConnection, and on failure it only
        /// updates the status text.
        /// </summary>
        private void AutoConnectSerial() {
            NtiConnection con = new NtiSerialConnection(xrtNetMsgBuilder);
            if (con.Connect(serialArgs)) {
                tssStatus.Text = String.Format(Translator.Lang.GetString("@Main_KEY_22"), serialArgs.PortName, serialArgs.BaudRate.ToString());
                ntiNetConn = new NtiNetConnection(con, NnmMessaging.Util.ComEnum.DeviceTypeEnum.XRT);
                SetupConnection();
            } else {
                tssStatus.Text = Translator.Lang.GetString("@Main_KEY_23");
            }
        }

        /// <summary>
        /// In command-line mode the same serial arguments are reused without a dialog. Otherwise
        /// the dialog hands over an already connected NtiConnection.
        /// </summary>
        private void ConnectSerial() {
            if (autoConnectSerial) {
                AutoConnectSerial();
                return;
            }
            SerialConnectForm serialForm = new SerialConnectForm(xrtNetMsgBuilder);
            if (serialForm.ShowDialog(this) == DialogResult.OK) {
                NtiConnection con = serialForm.con;
                ntiNetConn = new NtiNetConnection(con, NnmMessaging.Util.ComEnum.DeviceTypeEnum.XRT);
                SetupConnection();
                // The status text is set after the handshake has started and reads the port and
                // baud rate from the dialog's arguments.
                tssStatus.Text = String.Format(Translator.Lang.GetString("@Main_KEY_22"), serialForm.args.PortName, serialForm.args.BaudRate.ToString());
            } else {
                tssStatus.Text = Translator.Lang.GetString("@Main_KEY_23");
            }
        }

        /// <summary>
        /// Socket counterpart of AutoConnectSerial that also records the host as localIpAddress
        /// when it parses as an IP address.
        /// </summary>
        private void AutoConnectSocket() {
            NtiConnection con = new NtiSocketConnection(xrtNetMsgBuilder);
            if (con.Connect(sockArgs)) {
                tssStatus.Text = String.Format(Translator.Lang.GetString("@Main_KEY_24"), sockArgs.Host, sockArgs.Port.ToString());
                ntiNetConn = new NtiNetConnection(con, NnmMessaging.Util.ComEnum.DeviceTypeEnum.XRT);
                SetupConnection();
                IPAddress localIpAddr = null;
                if (IPAddress.TryParse(sockArgs.Host, out localIpAddr)) {
                    localIpAddress = localIpAddr;
                }
            } else {
                tssStatus.Text = Translator.Lang.GetString("@Main_KEY_23");
            }
        }

        /// <summary>
        /// Opens the socket dialog, defaulting to port 4445, with the saved hosts and ports as
        /// autocomplete. After OK it starts the handshake, rewrites the recent lists, and takes the
        /// address and port shown in the status bar from the connected socket.
        /// </summary>
        private void ConnectSocket() {
            if (autoConnectSocket) {
                AutoConnectSocket();
                return;
            }
            // Reset so the challenge response on this new connection can start a login loop.
            LoginFormCurrentlyDisplayed = false;
            SocketConnectForm socketForm = new SocketConnectForm(xrtNetMsgBuilder, 4445);
            LoadRecentIpsAndPorts(socketForm, pathToRecentIp, pathToRecentPort);
            if (socketForm.ShowDialog(this) == DialogResult.OK) {
                NtiConnection con = socketForm.scon;
                ntiNetConn = new NtiNetConnection(con, NnmMessaging.Util.ComEnum.DeviceTypeEnum.XRT);
                SetupConnection();
                // Saves the dialog's lists as they stand after OK, including any entries the
                // dialog added.
                SaveRecentIpsAndPorts(socketForm);
                tssStatus.Text = String.Format(Translator.Lang.GetString("@Main_KEY_24"), socketForm.scon.address.ToString(), socketForm.scon.port.ToString());
                localIpAddress = socketForm.scon.address;
            } else {
                tssStatus.Text = Translator.Lang.GetString("@Main_KEY_23");
            }
        }

        /// <summary>
        /// Hooks the message, connection-loss and reboot-state events before sending the challenge
        /// connect, so the site's challenge request cannot arrive unhandled. It also swaps Connect
        /// for Disconnect in the menu. The wait cursor stays until DoDisconnect or
        /// DisplaySiteDetails resets it.
        /// </summary>
        private void SetupConnection() {
            this.Cursor = Cursors.WaitCursor;
            ntiNetConn.Con.NnmReceived += new NnmHandler(con_NnmReceived);
            ntiNetConn.Con.NnmConnectionLoss += new NnmConnectionStatus(con_NnmConnectionLoss);
            ntiNetConn.CachedRebootState.RebootStateChanged += new EventHandler<NtiSiteRebootStateChangedEventArgs>(CachedRebootState_RebootStateChanged);
            connectToolStripMenuItem.Visible = false;
            disconnectToolStripMenuItem1.Visible = true;
            // First step of the handshake: challenge connect, then the site's challenge request,
            // the answer, the challenge response, and finally login.
            NnmXrtChallengeConnect challengeConnect = new NnmXrtChallengeConnect();
            ntiNetConn.Con.Send(challengeConnect);
        }

        /// <summary>
        /// Enables or disables the top-level connection menus. When enabling, the alerts and switch
        /// entries follow XRT 1.5 support; when disabling, the switch entry is left as it was.
        /// </summary>
        private void SetMenuStatus(bool enable) {
            if (this.InvokeRequired) {
                // Invoke runs the update synchronously on the UI thread with the same bool.
                CallInvokeWithBool d = new CallInvokeWithBool(SetMenuStatus);
                this.Invoke(d, new object[] { enable });
            } else {
                settingsToolStripMenuItem.Enabled = enable;
                networkToolStripMenuItem.Enabled = enable;
                siteControlToolStripMenuItem.Enabled = enable;
                logsToolStripMenuItem.Enabled = enable;
                if (!enable) {
                    alertsAlarmsToolStripMenuItem.Enabled = enable;
                } else {
                    alertsAlarmsToolStripMenuItem.Enabled = ntiNetConn.IsSupportsXrt15Features;
                    switchToToolStripMenuItem.Enabled = ntiNetConn.IsSupportsXrt15Features;
                }
            }
        }

        /// <summary>
        /// Handles a dropped link on the UI thread: forces a disconnect, tells the user unless a
        /// reboot status window is open, resets the title, closes the app in command-line mode, and
        /// clears the reboot state.
        /// </summary>
        private void con_NnmConnectionLoss(object sender) {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(delegate () {
                    con_NnmConnectionLoss(sender);
                }));
                return;
            }
            // Forcing means a child that refuses to close cannot keep the dead connection in
            // place.
            Disconnect(true);
            bool rebootStatusOpen = false;
            // Only the presence of any FrmRebootStatus window matters; while one is open, the loss
            // message is not shown.
            foreach (object openForm in Application.OpenForms) {
                if (openForm is FrmRebootStatus) {
                    rebootStatusOpen = true;
                    break;
                }
            }
            if (!rebootStatusOpen) {
                MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_26"), Translator.Lang.GetString("@Main_KEY_27"));
            }
            this.Text = DefaultTitle;
            // In command-line mode the window serves only one connection, so losing it ends the
            // program.
            if (autoConnectSerial || autoConnectSocket) {
                Close();
            }
            if (ntiNetConn != null) {
                ntiNetConn.CachedRebootState.SetState(RebootFlags.NONE, false);
            }
        }

        /// <summary>
        /// Closes every MDI child. With force set, forms that implement IForceClose are shut
        /// without the chance to refuse. Any other child that cancels its Close stops the loop and
        /// returns false, leaving the remaining children and the menus as they are. Children that
        /// did close are disposed, the About dialog is forced shut, and the menu items are
        /// optionally reset.
        /// </summary>
        private bool CloseAllForms(bool force, bool resetMenuItems = true) {
            // MdiChildren returns an array copy, so closing children during the loop does not
            // alter the collection being walked.
            foreach (Form child in MdiChildren) {
                // The user registration reference is dropped so it is not reused after its form is
                // gone.
                if (force && child is IForceClose) {
                    ((IForceClose)child).ForceClose();
                    if (child is UserRegForm) {
                        ur = null;
                    }
                } else {
                    bool didClose = false;
                    // Close gives no result, so the Closed event records whether the child
                    // actually closed or cancelled.
                    EventHandler onClosed = (s, a) => { didClose = true; };
                    child.Closed += onClosed;
                    try {
                        child.Close();
                    } finally {
                        child.Closed -= onClosed;
                    }
                    if (didClose) {
                        child.Dispose();
                    } else {
                        // Stops at the first refusal; children after it in the array are never
                        // asked to close.
                        return false;
                    }
                }
            }
            // Errors from closing the About dialog are swallowed so they cannot block the
            // disconnect.
            try {
                if (af != null) {
                    af.ForceClose();
                }
            } catch (Exception) {
            }
            if (resetMenuItems) {
                ResetMenuItems();
            }
            return true;
        }

        /// <summary>
        /// File.CreateText truncates each file, so the dialog's current lists replace the saved
        /// ones entirely, one entry per line.
        /// </summary>
        private void SaveRecentIpsAndPorts(SocketConnectForm conForm) {
            using (StreamWriter ipWriter = File.CreateText(pathToRecentIp)) {
                foreach (string ip in conForm.autoCompleteIpList) {
                    ipWriter.WriteLine(ip);
                }
            }
            using (StreamWriter portWriter = File.CreateText(pathToRecentPort)) {
                foreach (string port in conForm.autoCompletePortList) {
                    portWriter.WriteLine(port);
                }
            }
        }

        /// <summary>
        /// Fills the dialog's autocomplete lists from the saved files; a missing file is skipped.
        /// Lines are appended as read, with no duplicate filtering here. The parameters shadow the
        /// fields of the same names.
        /// </summary>
        private void LoadRecentIpsAndPorts(SocketConnectForm conForm, string pathToRecentIp, string pathToRecentPort) {
            if (File.Exists(pathToRecentIp)) {
                using (StreamReader ipReader = File.OpenText(pathToRecentIp)) {
                    string line;
                    while ((line = ipReader.ReadLine()) != null) {
                        conForm.autoCompleteIpList.Add(line);
                    }
                }
            }
            if (File.Exists(pathToRecentPort)) {
                using (StreamReader portReader = File.OpenText(pathToRecentPort)) {
                    string line;
                    while ((line = portReader.ReadLine()) != null) {
                        conForm.autoCompletePortList.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// Off the UI thread the call is queued and returns false at once, so the caller cannot
        /// learn the outcome. On the UI thread CloseAllForms always runs first; forcing then
        /// disconnects even if a child refused to close, while an unforced call stops and returns
        /// false.
        /// </summary>
        private bool Disconnect(bool force = false) {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(delegate () {
                    Disconnect(force);
                }));
            } else if (CloseAllForms(force, true) || force) {
                DoDisconnect();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tears down the session: unhooks the handlers that SetupConnection added, disconnects,
        /// resets the reboot state, clears the login flags so the next connection prompts again,
        /// blanks the status labels, and shows Connect again.
        /// </summary>
        private void DoDisconnect() {
            this.Cursor = Cursors.Default;
            // The connection object itself is kept; only its event handlers are removed and its
            // link is closed.
            if (ntiNetConn.Con != null) {
                ntiNetConn.Con.NnmReceived -= new NnmHandler(con_NnmReceived);
                ntiNetConn.Con.NnmConnectionLoss -= new NnmConnectionStatus(con_NnmConnectionLoss);
                ntiNetConn.Con.Disconnect();
            }
            // Resetting to NONE may raise RebootStateChanged, which hides the warning banner.
            if (ntiNetConn != null) {
                ntiNetConn.CachedRebootState.SetState(RebootFlags.NONE, false);
            }
            // Both flags must be false before the next connection, or its challenge response would
            // skip the login prompt.
            LoginFormCurrentlyDisplayed = false;
            AuthorizedConnection = false;
            tssStatus.Text = Translator.Lang.GetString("@Main_KEY_28");
            tssSiteNumber.Text = "";
            tssSiteVersion.Text = "";
            tssNumberOfReboots.Text = "";
            tssControllerRoleAndState.Text = "";
            tssSiteOsVersion.Text = "";
            connectToolStripMenuItem.Visible = true;
            disconnectToolStripMenuItem1.Visible = false;
            // The disconnect entry was hidden just above, so this always passes false.
            ToggleMenus(disconnectToolStripMenuItem1.Visible);
            this.Text = DefaultTitle;
        }

        /// <summary>
        /// Applies SetMenuStatus, then keeps the Settings menu reachable with every entry under it
        /// disabled except Features. With no connection, Features still opens the offline
        /// device-info view.
        /// </summary>
        private void ToggleMenus(bool enable) {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(delegate () {
                    ToggleMenus(enable);
                }));
                return;
            }
            SetMenuStatus(enable);
            settingsToolStripMenuItem.Enabled = true;
            foreach (ToolStripItem s in settingsToolStripMenuItem.DropDownItems) {
                s.Enabled = false;
            }
            // Re-enables Features after the dropdown loop turned it off.
            featuresToolStripMenuItem.Enabled = true;
        }

        private void RebootSite() {
            RebootSite(false);
        }

        /// <summary>
        /// Reboots the site through the modal reboot status dialog. With overrideWarning true the
        /// Yes/No confirmation is skipped, which lets close handlers reboot straight away. A hidden
        /// Connect entry is used as the sign of a live connection.
        /// </summary>
        private void RebootSite(bool overrideWarning) {
            if (!connectToolStripMenuItem.Visible) {
                if (overrideWarning || MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_29"),
                        Translator.Lang.GetString("@Main_KEY_30"), MessageBoxButtons.YesNoCancel) == DialogResult.Yes) {
                    // The reboot status dialog is modal, so the caller waits until it closes.
                    FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.Rebooting);
                    fr.ShowDialog(this);
                }
            } else {
                MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_33"));
            }
        }

        /// <summary>
        /// Re-enables the menu entries and strips the open suffix from each after all children have
        /// closed, then empties the window-button bar. The switch entry follows XRT 1.5 support,
        /// and site access needs protocol version above 0.
        /// </summary>
        private void ResetMenuItems() {
            backupToolStripMenuItem.Enabled = true;
            backupToolStripMenuItem.Text = backupToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            dateTimeToolStripMenuItem.Enabled = true;
            dateTimeToolStripMenuItem.Text = dateTimeToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            statusToolStripMenuItem.Enabled = true;
            statusToolStripMenuItem.Text = statusToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            switchToToolStripMenuItem.Enabled = ntiNetConn.IsSupportsXrt15Features;
            switchToToolStripMenuItem.Text = switchToToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            usersToolStripMenuItem.Enabled = true;
            usersToolStripMenuItem.Text = usersToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            settingsToolStripMenuItem1.Enabled = true;
            settingsToolStripMenuItem1.Text = settingsToolStripMenuItem1.Text.Replace(MENU_OPEN_TEXT, "");
            multiSiteToolStripMenuItem.Enabled = true;
            multiSiteToolStripMenuItem.Text = multiSiteToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            if (ntiNetConn != null && ntiNetConn.ProtocolVersion > 0) {
                siteAccessPermanentRegistrationToolStripMenuItem.Enabled = true;
            }
            siteAccessPermanentRegistrationToolStripMenuItem.Text = siteAccessPermanentRegistrationToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            firmwareToolStripMenuItem.Enabled = true;
            firmwareToolStripMenuItem.Text = firmwareToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            eventLogsToolStripMenuItem.Enabled = true;
            eventLogsToolStripMenuItem.Text = eventLogsToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            poolIDConfigurationToolStripMenuItem.Enabled = true;
            poolIDConfigurationToolStripMenuItem.Text = poolIDConfigurationToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            changePasswordToolStripMenuItem.Enabled = true;
            changePasswordToolStripMenuItem.Text = changePasswordToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            // Every child is gone at this point, so all window buttons are removed together.
            flpWindowButtons.Controls.Clear();
        }
        #endregion

        #region Time helpers
        /// <summary>
        /// Converts milliseconds since the Unix epoch (UTC) to a DateTime. Multiplying by 10000
        /// turns milliseconds into 100-nanosecond ticks: 1000 ms gives 10,000,000 ticks, which is
        /// the epoch plus one second.
        /// </summary>
        public static DateTime JavaTimeToDateTime(long ticks) {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.Add(new TimeSpan(ticks * 10000L)).ToUniversalTime();
        }

        /// <summary>
        /// Integer division truncates to whole seconds: 1999 ms gives 1 second.
        /// </summary>
        public static string GetElapsedTimeString(long milliseconds) {
            int seconds = (int)(milliseconds / 1000L);
            return GetElapsedTimeString(seconds);
        }

        /// <summary>
        /// Splits seconds into hours, minutes and seconds and picks the shortest format. Example:
        /// 3725 gives minutes 62, hours 1, then minutes 62 − 60 = 2 and seconds 3725 − (2 + 60) ×
        /// 60 = 5, so the hours format gets 5, 2, 1. An input of 59 or less uses the seconds-only
        /// format.
        /// </summary>
        public static string GetElapsedTimeString(int sec) {
            int minutes = sec / 60;
            int hours = minutes / 60;
            minutes -= hours * 60;
            sec -= (minutes + hours * 60) * 60;
            string elapsed = "";
            // The format arguments always go seconds first, then minutes, then hours.
            if (hours > 0) {
                elapsed = String.Format(Translator.Lang.GetString("@Main_KEY_34"), sec.ToString(), minutes.ToString(), hours.ToString());
            } else if (minutes > 0) {
                elapsed = String.Format(Translator.Lang.GetString("@Main_KEY_35"), sec.ToString(), minutes.ToString());
            } else {
                elapsed = String.Format(Translator.Lang.GetString("@Main_KEY_36"), sec.ToString());
            }
            return elapsed;
        }
        #endregion

        private void CloseForm() {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(CloseForm));
            } else {
                Close();
            }
        }

        #region Menu Strip handlers

        #region Help
        private void contentsToolStripMenuItem_Click(object sender, EventArgs e) {
            // Path is ProgramData\Help Files\XRT\<two-letter language of the selected
            // culture>\index.html, opened with the system's default handler.
            string helpPath = Path.Combine(CommonPaths.ProgramDataPath, "Help Files", "XRT",
                XrtCurrentUserSettings.Instance.LangSelMgr.SelectedCulture.TwoLetterISOLanguageName, "index.html");
            try {
                // A missing file shows its path. Any failure while starting the viewer falls to
                // the catch, which shows a second message with the same path.
                if (File.Exists(helpPath)) {
                    Process.Start(helpPath);
                } else {
                    MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_37") + helpPath);
                }
            } catch {
                MessageBox.Show(this, String.Format(Translator.Lang.GetString("@Main_KEY_42"), helpPath));
            }
        }
        #endregion

        #region Pool ID Configuration
        /// <summary>
        /// Opens the pool ID window as an MDI child. The menu entry is disabled and marked open
        /// until cic_FormClosed reverses that.
        /// </summary>
        private void clientIDConfigurationToolStripMenuItem_Click(object sender, EventArgs e) {
            poolIDConfigurationToolStripMenuItem.Enabled = false;
            poolIDConfigurationToolStripMenuItem.Text += MENU_OPEN_TEXT;
            XrtUserIdConfig cic = new XrtUserIdConfig(ntiNetConn);
            cic.FormClosed += new FormClosedEventHandler(cic_FormClosed);
            cic.MdiParent = this;
            // Fixed margins of 165 pixels in height and 35 in width keep the child inside the
            // parent's client area beneath its strips.
            cic.Height = this.Height - 165;
            cic.Width = this.Width - 35;
            cic.Tag = AddWindowButton(cic);
            cic.Show();
        }

        /// <summary>
        /// Restores the menu entry, removes the window button, and reboots the site without
        /// confirmation when the window reports that one is needed.
        /// </summary>
        private void cic_FormClosed(object sender, FormClosedEventArgs e) {
            // The entry stays disabled while the site is rebooting. Because ntiNetConn is not
            // cleared on disconnect, this reads the last connection, whose reboot state
            // DoDisconnect has reset to NONE.
            poolIDConfigurationToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            poolIDConfigurationToolStripMenuItem.Text = poolIDConfigurationToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            XrtUserIdConfig cic = (XrtUserIdConfig)sender;
            cic.FormClosed -= new FormClosedEventHandler(cic_FormClosed);
            if (cic.Tag != null && cic.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)cic.Tag);
            }
            if (cic.rebootNeeded) {
                RebootSite(true);
            }
        }
        #endregion

        #region Site Management
        /// <summary>
        /// Click event for "Connect by Socket" menu item
        /// Instantiates a connection method
        /// </summary>
        private void socketToolStripMenuItem_Click(object sender, EventArgs e) {
            ConnectSocket();
        }
        /// <summary>
        /// Click event for "Connect by Serial" menu item
        /// Instantiates a connection method
        /// </summary>
        private void serialToolStripMenuItem_Click(object sender, EventArgs e) {
            ConnectSerial();
        }
        #endregion

        #region Configuration
        /// <summary>
        /// Click event for "User Management" menu item inside settings
        /// Opens the user registration screen
        /// </summary>
        private void usersToolStripMenuItem_Click(object sender, EventArgs e) {
            // Opens user registration, links its search box and user grid to this form's handlers,
            // marks the entry open, then reorders the menu strip.
            if (CheckForOpenSettings()) {
                ur = new UserRegForm(ntiNetConn);
                ur.Tag = AddWindowButton(ur);
                ur.FormClosed += UserRegFormClosed;
                ur.MdiParent = this;
                ur.Height = this.Height - 165;
                ur.Width = this.Width - 35;
                ur.Show();
                childSearchBoxUR = ur.ChildSearchBox;
                childSearchBoxUR.TextChanged += new EventHandler(childSearchBoxUR_TextChanged);
                childSearchBoxUR.KeyPress += new KeyPressEventHandler(childSearchBoxUR_KeyPress);
                childListUsersUR = ur.ChildListUsers;
                usersToolStripMenuItem.Enabled = false;
                usersToolStripMenuItem.Text += MENU_OPEN_TEXT;

                // Takes whichever item sits fourth from the end of the menu strip at this moment
                // and moves it to the end; which item that is depends on how many items the strip
                // currently holds.
                ToolStripItem help = menuStrip1.Items[menuStrip1.Items.Count - 4];
                menuStrip1.Items.Remove(help);
                menuStrip1.Items.Add(help);
            }
        }

        /// <summary>
        /// Undoes the toolbar merge made for this form, restores the Users entry text from its
        /// translation key instead of stripping the suffix, and removes the window button.
        /// </summary>
        private void UserRegFormClosed(object sender, FormClosedEventArgs e) {
            ToolStripManager.RevertMerge(toolStrip1, ((UserRegForm)sender).ChildToolStrip);
            usersToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            usersToolStripMenuItem.Text = Translator.Lang.GetString("@&Users");
            Form f = (Form)sender;
            f.FormClosed -= new FormClosedEventHandler(UserRegFormClosed);
            if (f.Tag != null && f.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)f.Tag);
            }
        }


        /// <summary>
        /// Click event for "Configuration" menu item inside settings
        /// Opens the configuration screen
        /// </summary>
        private void configurationToolStripMenuItem_Click(object sender, EventArgs e) {
            // Opens the configuration window; the advanced tab appears only when the command-line
            // flag was given.
            if (CheckForOpenSettings()) {
                configurationToolStripMenuItem.Enabled = false;
                configurationToolStripMenuItem.Text += MENU_OPEN_TEXT;
                XrtConfigForm cf = new XrtConfigForm(ntiNetConn, DisplayAdvancedTab);
                cf.FormClosed += NtiConfigFormClose;
                cf.MdiParent = this;
                cf.Height = this.Height - 165;
                cf.Width = this.Width - 35;
                cf.Tag = AddWindowButton(cf);
                cf.Show();
            }
        }
        /// <summary>
        /// Shows a status screen when the configuration is saved
        /// </summary>
        private void NtiConfigFormClose(object sender, FormClosedEventArgs e) {
            configurationToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            configurationToolStripMenuItem.Text = configurationToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            Form f = (Form)sender;
            f.FormClosed -= new FormClosedEventHandler(NtiConfigFormClose);
            if (f.Tag != null && f.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)f.Tag);
            }
            XrtConfigForm cf = (XrtConfigForm)sender;
            if (cf.IsDisconnectNeeded) {
                if (ntiNetConn != null) {
                    cf.Hide();
                    FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.UpdatingSite);
                    fr.ShowDialog(this);
                }
            } else if (cf.IsManualResetNeeded) {
                cf.Dispose();
                RebootSite(true);
            }
        }

        /// <summary>
        /// Sites with the XRT 1.5 feature set get the controller IP address window, and others get
        /// the older network config form. Both register handlers for close and dispose.
        /// </summary>
        private void networkSettingsToolStripMenuItem1_Click(object sender, EventArgs e) {
            if (CheckForOpenSettings() && ntiNetConn != null) {
                if (ntiNetConn.IsSupportsXrt15Features) {
                    CPFormsControlsLib.Failover.FrmControllerIpAddress conform = 
                        new CPFormsControlsLib.Failover.FrmControllerIpAddress(ntiNetConn);
                    conform.Tag = this.AddWindowButton(conform);
                    conform.FormClosed += new FormClosedEventHandler(nc_FormClosed);
                    conform.Disposed += new EventHandler(nc_Disposed);
                    conform.MdiParent = this;
                    conform.Show();
                } else {
                    XrtNtiNetConfigForm conform = new XrtNtiNetConfigForm(ntiNetConn);
                    conform.Tag = this.AddWindowButton(conform);
                    conform.FormClosed += new FormClosedEventHandler(nc_FormClosed);
                    conform.Disposed += new EventHandler(nc_Disposed);
                    conform.MdiParent = this;
                    conform.Show();
                }
                settingsToolStripMenuItem1.Enabled = false;
                settingsToolStripMenuItem1.Text += MENU_OPEN_TEXT;
            }
        }
        /// <summary>
        /// Handles the network config form disposed event
        /// Shows the reboot status if a disconnect is needed
        /// </summary>
        private void nc_Disposed(object sender, EventArgs e) {
            settingsToolStripMenuItem1.Enabled = true;
            settingsToolStripMenuItem1.Text = settingsToolStripMenuItem1.Text.Replace(MENU_OPEN_TEXT, "");

            Form nc = (Form)sender;
            nc.Disposed -= new EventHandler(nc_Disposed);
            if (nc.Tag != null && nc.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)nc.Tag);
            }

            if (ntiNetConn.IsSupportsXrt15Features) {
                if (((CPFormsControlsLib.Failover.FrmControllerIpAddress)nc).disconnect) {
                    if (ntiNetConn != null) {
                        nc.Hide();
                        FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.UpdatingSite);
                        fr.ShowDialog(this);
                    }
                    // In command-line mode the tool ends once the site update requires the link to
                    // go down.
                    if (autoConnectSerial || autoConnectSocket) {
                        Close();
                    }
                }
            } else {
                if (((XrtNtiNetConfigForm)nc).disconnect) {
                    if (ntiNetConn != null) {
                        nc.Hide();
                        FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.UpdatingSite);
                        fr.ShowDialog(this);
                    }
                    if (autoConnectSerial || autoConnectSocket) {
                        Close();
                    }
                }
            }
        }
        /// <summary>
        /// Restores the network entry unless a reboot is in progress and removes the window button,
        /// casting by the same capability test used when the window was opened.
        /// </summary>
        private void nc_FormClosed(object sender, FormClosedEventArgs e) {
            settingsToolStripMenuItem1.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            settingsToolStripMenuItem1.Text = settingsToolStripMenuItem1.Text.Replace(MENU_OPEN_TEXT, "");
            if (ntiNetConn.IsSupportsXrt15Features) {
                CPFormsControlsLib.Failover.FrmControllerIpAddress nc = 
                    (CPFormsControlsLib.Failover.FrmControllerIpAddress)sender;
                nc.FormClosed -= new FormClosedEventHandler(nc_FormClosed);
                if (nc.Tag != null && nc.Tag is Button) {
                    flpWindowButtons.Controls.Remove((Button)nc.Tag);
                }
            } else {
                XrtNtiNetConfigForm nc = (XrtNtiNetConfigForm)sender;
                nc.FormClosed -= new FormClosedEventHandler(nc_FormClosed);
                if (nc.Tag != null && nc.Tag is Button) {
                    flpWindowButtons.Controls.Remove((Button)nc.Tag);
                }
            }
        }

        /// <summary>
        /// Opens the multi-site spreadsheet with the connection and defaultUserRole.
        /// </summary>
        private void multiSiteToolStripMenuItem_Click(object sender, EventArgs e) {
            if (CheckForOpenSettings()) {
                ms = new NtiMultiSiteConfigSpreadsheet(ntiNetConn, defaultUserRole);
                ms.Tag = AddWindowButton(ms);
                ms.FormClosed += new FormClosedEventHandler(ms_FormClosed);
                ms.MdiParent = this;
                ms.Show();
                multiSiteToolStripMenuItem.Enabled = false;
                multiSiteToolStripMenuItem.Text += MENU_OPEN_TEXT;
            }
        }
        /// <summary>
        /// Restores the entry and the window button bar; a needed reboot takes precedence over a
        /// needed disconnect.
        /// </summary>
        private void ms_FormClosed(object sender, FormClosedEventArgs e) {
            multiSiteToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            multiSiteToolStripMenuItem.Text = multiSiteToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            NtiMultiSiteConfigSpreadsheet ms = (NtiMultiSiteConfigSpreadsheet)sender;
            ms.FormClosed -= new FormClosedEventHandler(ms_FormClosed);
            if (ms.Tag != null && ms.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)ms.Tag);
            }
            if (ms.IsRebootNeeded) {
                ms.Dispose();
                RebootSite(true);
            } else if (ms.IsDisconnectNeeded) {
                ms.Dispose();
                if (ntiNetConn != null) {
                    FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.UpdatingSite);
                    fr.ShowDialog(this);
                }
            }
        }
        #endregion

        #region Site Control
        /// <summary>
        /// Click event for "Reboot" menu item inside Site Management
        /// Sends a restart request to the connected site
        /// </summary>
        private void rebootToolStripMenuItem_Click(object sender, EventArgs e) {
            RebootSite();
        }
        /// <summary>
        /// Click event for "Firmware Update" menu item inside Site Management
        /// Opens the firmware update screen
        /// </summary>
        private void firmwareToolStripMenuItem_Click(object sender, EventArgs e) {
            if (CheckForOpenSettings()) {
                XrtConfigurationTool.Firmware.XrtFirmwareForm ff = new XrtConfigurationTool.Firmware.XrtFirmwareForm(ntiNetConn);
                ff.Tag = AddWindowButton(ff);
                ff.FormClosed += new FormClosedEventHandler(ff_FormClosed);
                ff.MdiParent = this;
                ff.Show();
                firmwareToolStripMenuItem.Enabled = false;
                firmwareToolStripMenuItem.Text += MENU_OPEN_TEXT;
            }
        }
        /// <summary>
        /// Hides the closed firmware window first, then shows the modal upgrade status dialog for
        /// the chosen file when an upgrade was requested.
        /// </summary>
        private void ff_FormClosed(object sender, FormClosedEventArgs e) {
            XrtConfigurationTool.Firmware.XrtFirmwareForm ff = (XrtConfigurationTool.Firmware.XrtFirmwareForm)sender;
            ff.Hide();
            ff.FormClosed -= new FormClosedEventHandler(ff_FormClosed);
            firmwareToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            firmwareToolStripMenuItem.Text = firmwareToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            if (ff.Tag != null && ff.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)ff.Tag);
            }
            if (ff.IsFirmwareUpgrade) {
                FrmUpgradeStatus fus = new FrmUpgradeStatus(ntiNetConn, ff.FirmwareUpgradeFileName);
                fus.ShowDialog(this);
            }
        }
        #endregion

        #region About
        /// <summary>
        /// Click event for "About" menu item
        /// Opens the About form
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e) {
            // The About dialog is modal; af is kept so CloseAllForms can force it shut if needed.
            af = new AboutForm(this);
            af.FormClosed += new FormClosedEventHandler(af_FormClosed);
            af.ShowDialog(this);
        }
        /// <summary>
        /// Clears the reference so CloseAllForms does not try to force-close a dialog that has
        /// already gone.
        /// </summary>
        private void af_FormClosed(object sender, FormClosedEventArgs e) {
            af.FormClosed -= new FormClosedEventHandler(af_FormClosed);
            af = null;

        }
        #endregion

        #region Site Status
        /// <summary>
        /// Opens site status only when site info is cached; otherwise the click does nothing.
        /// </summary>
        private void statusToolStripMenuItem_Click(object sender, EventArgs e) {
            if (CheckForOpenSettings() && NtiNetConn.SiteInfoCache.IsCached) {
                NtiSiteStatus ss = new NtiSiteStatus(ntiNetConn);
                ss.Tag = AddWindowButton(ss);
                ss.FormClosed += new FormClosedEventHandler(ss_FormClosed);
                ss.MdiParent = this;
                ss.Show();
                statusToolStripMenuItem.Enabled = false;
                statusToolStripMenuItem.Text += MENU_OPEN_TEXT;
            }
        }
        private void ss_FormClosed(object sender, FormClosedEventArgs e) {
            statusToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            statusToolStripMenuItem.Text = statusToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            Form ss = (Form)sender;
            ss.FormClosed -= new FormClosedEventHandler(ss_FormClosed);
            if (ss.Tag != null && ss.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)ss.Tag);
            }
        }
        #endregion

        #region Date / Time
        /// <summary>
        /// Passes the static XRT_VERSION, which stays 0 until site details have been shown for a
        /// site that supports alerts and alarms.
        /// </summary>
        private void dateTimeToolStripMenuItem_Click(object sender, EventArgs e) {
            if (CheckForOpenSettings()) {
                DateTimeForm tz = new DateTimeForm(ntiNetConn, Main.XRT_VERSION);
                tz.Tag = AddWindowButton(tz);
                tz.FormClosed += new FormClosedEventHandler(tz_FormClosed);
                tz.MdiParent = this;
                tz.Show();
                dateTimeToolStripMenuItem.Enabled = false;
                dateTimeToolStripMenuItem.Text += MENU_OPEN_TEXT;
            }
        }
        private void tz_FormClosed(object sender, FormClosedEventArgs e) {
            dateTimeToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            dateTimeToolStripMenuItem.Text = dateTimeToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            DateTimeForm tz = (DateTimeForm)sender;
            tz.FormClosed -= new FormClosedEventHandler(tz_FormClosed);
            if (tz.Tag != null && tz.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)tz.Tag);
            }
            // A date or time change that needs a disconnect disposes the window and shows the
            // reboot status dialog.
            if (tz.DisconnectNeeded) {
                tz.Dispose();
                if (ntiNetConn != null) {
                    FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.UpdatingSite);
                    fr.ShowDialog(this);
                }
            }
        }
        #endregion

        #region Backup and Restore
        /// <summary>
        /// Backup and restore work under myPath.
        /// </summary>
        private void backupToolStripMenuItem_Click(object sender, EventArgs e) {
            if (CheckForOpenSettings()) {
                XrtConfigurationTool.Backup.XrtBackupStatus bs = new XrtConfigurationTool.Backup.XrtBackupStatus(NtiNetConn, myPath);
                bs.Tag = AddWindowButton(bs);
                bs.FormClosed += new FormClosedEventHandler(bs_FormClosed);
                bs.MdiParent = this;
                bs.Show();
                backupToolStripMenuItem.Enabled = false;
                backupToolStripMenuItem.Text += MENU_OPEN_TEXT;
            }
        }
        /// <summary>
        /// A needed reboot happens without confirmation and takes precedence; otherwise a needed
        /// disconnect hides the window and shows the reboot status dialog.
        /// </summary>
        private void bs_FormClosed(object sender, FormClosedEventArgs e) {
            backupToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            backupToolStripMenuItem.Text = backupToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            XrtConfigurationTool.Backup.XrtBackupStatus bs = (XrtConfigurationTool.Backup.XrtBackupStatus)sender;
            bs.FormClosed -= new FormClosedEventHandler(bs_FormClosed);
            if (bs.Tag != null && bs.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)bs.Tag);
            }
            if (bs.RebootNeeded) {
                RebootSite(true);
            } else if (bs.DisconnectNeeded) {
                if (ntiNetConn != null) {
                    bs.Hide();
                    FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.UpdatingSite);
                    fr.ShowDialog(this);
                }
            }
        }
        #endregion

        #region Alarm Log
        /// <summary>
        /// Only removes the window button; there is no menu entry to restore.
        /// </summary>
        private void al_FormClosed(object sender, FormClosedEventArgs e) {
            Form al = (Form)sender;
            if (al.Tag != null && al.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)al.Tag);
            }
        }
        #endregion
        #region Util
        /// <summary>
        /// Returns false and closes the main window when the reply is a Nak with the DL_SUPRESSED
        /// reason; any other reply, including other Naks, returns true.
        /// </summary>
        private bool CheckAccess(NtiNetMsg msg) {
            bool retVal = true;
            if (msg is NnmNak) {
                if (((NnmNak)msg).NakReasonCode == (int)NnmNak.NAK_REASONS.DL_SUPRESSED) {
                    MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_54"));
                    retVal = false;
                    Close();
                }
            }
            return retVal;
        }
        #endregion
        #region Logs
        /// <summary>
        /// Clears the site's logs after a Yes confirmation, waiting for the reply. A null reply
        /// shows nothing; an Ack reports success, and any other reply that passes CheckAccess
        /// reports failure.
        /// </summary>
        private void clearLogsToolStripMenuItem_Click(object sender, EventArgs e) {
            DialogResult dr = MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_39"),
                    Translator.Lang.GetString("@Main_KEY_30"), MessageBoxButtons.YesNoCancel);
            if (dr == DialogResult.Yes) {
                NnmTrans trans = new NnmTrans(ntiNetConn.Con);
                NnmAirLoggerClear lclr = new NnmAirLoggerClear();
                NtiNetMsg retMsg = trans.SendWait(lclr);
                if (retMsg != null && CheckAccess(retMsg)) {
                    if (retMsg is NnmAck) {
                        MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_40"));
                    } else {
                        MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_41"));
                    }
                }
            }
        }
        #endregion

        #region Windows
        private void cascadeToolStripMenuItem_Click(object sender, EventArgs e) {
            LayoutMdi(MdiLayout.Cascade);
        }

        private void tileHorizontallyToolStripMenuItem_Click(object sender, EventArgs e) {
            LayoutMdi(MdiLayout.TileHorizontal);
        }

        private void tileVerticallyToolStripMenuItem_Click(object sender, EventArgs e) {
            LayoutMdi(MdiLayout.TileVertical);
        }
        #endregion

        /// <summary>
        /// A non-forced disconnect lets any child window refuse to close and cancel it; only when
        /// it succeeds does command-line mode close the app.
        /// </summary>
        private void disconnectToolStripMenuItem1_Click(object sender, EventArgs e) {
            DialogResult dr = MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_54"),
                Translator.Lang.GetString("@Main_KEY_45"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            // The dialog must return Yes before Disconnect is called at all, because the && stops
            // evaluation otherwise.
            if (dr == DialogResult.Yes && Disconnect(false)) {
                if (autoConnectSerial || autoConnectSocket) {
                    Close();
                }
                tssControllerRoleAndState.Text = "";
            }
        }

        #region Event Logs
        /// <summary>
        /// Picks the single-file event log adapter for sites below the NtiVersion threshold and the
        /// multi-file adapter at or above it, then opens the event viewer.
        /// </summary>
        private void eventLogsToolStripMenuItem_Click(object sender, EventArgs e) {
            eventLogsToolStripMenuItem.Enabled = false;
            eventLogsToolStripMenuItem.Text += MENU_OPEN_TEXT;

            EventLogAdapter elv = null;
            // The connection's site info must already be cached for this version to mean anything,
            // since the menu is only enabled after login.
            if (ntiNetConn.SiteInfoCache.NtiVersion < 1112715296969UL) {
                elv = new EventLogAdapterXrcXrt();
            } else {
                elv = new EventLogAdapterXrcXrtMultiFile();
            }
            EventViewerDatabound evf = new EventViewerDatabound(ntiNetConn, defaultUserRole, elv, myPath);
            evf.FormClosed += new FormClosedEventHandler(ev_FormClosed);
            evf.MdiParent = this;
            evf.Tag = AddWindowButton(evf);
            evf.Show();
        }
        private void ev_FormClosed(object sender, FormClosedEventArgs e) {
            eventLogsToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            eventLogsToolStripMenuItem.Text = eventLogsToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
            EventViewerDatabound evf = (EventViewerDatabound)sender;
            if (evf.Tag != null && evf.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)evf.Tag);
            }
        }
        #endregion
        /// <summary>
        /// Turns the connection menus back on after site details load. It does nothing while a
        /// reboot is in progress, so the menus stay disabled during a reset.
        /// </summary>
        private void EnableMenus() {
            if (ntiNetConn.CachedRebootState.RebootState == RebootFlags.REBOOT) {
                return;
            }
            settingsToolStripMenuItem.Enabled = true;
            // Every Settings dropdown item is enabled here, including separators and entries that
            // DisplaySiteDetails disabled earlier.
            foreach (ToolStripItem s in settingsToolStripMenuItem.DropDownItems) {
                s.Enabled = true;
            }
            networkToolStripMenuItem.Enabled = true;

            siteControlToolStripMenuItem.Enabled = true;

            logsToolStripMenuItem.Enabled = true;
            eventLogsToolStripMenuItem.Enabled = true;
            // Alerts and alarms, and site access, keep their own capability checks rather than
            // being turned on unconditionally.
            alertsAlarmsToolStripMenuItem.Enabled = ntiNetConn.IsSupportsXrt15Features;
            if (ntiNetConn != null && ntiNetConn.ProtocolVersion > 0) {
                siteAccessPermanentRegistrationToolStripMenuItem.Enabled = true;
            } else {
                siteAccessPermanentRegistrationToolStripMenuItem.Enabled = false;
            }
        }

        #region Change Password
        /// <summary>
        /// Opens the change-password window with the credentials captured at login.
        /// </summary>
        private void changePasswordToolStripMenuItem_Click(object sender, EventArgs e) {
            changePasswordToolStripMenuItem.Enabled = false;
            changePasswordToolStripMenuItem.Text += MENU_OPEN_TEXT;

            FrmChangePassword changePassword = new FrmChangePassword(ntiNetConn, loginCredentials);
            changePassword.FormClosed += new FormClosedEventHandler(changePassword_FormClosed);
            changePassword.MdiParent = this;
            changePassword.Tag = this.AddWindowButton(changePassword);
            changePassword.Show();
        }

        private void changePassword_FormClosed(object sender, FormClosedEventArgs e) {
            FrmChangePassword changePassword = (FrmChangePassword)sender;
            changePassword.FormClosed -= new FormClosedEventHandler(changePassword_FormClosed);
            if (changePassword.Tag != null && changePassword.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)changePassword.Tag);
            }

            // Only a successful change replaces the stored credentials, so a later change-password
            // window starts from the current ones.
            if (changePassword.IsSuccessfulChange) {
                loginCredentials = changePassword.UpdatedLoginCredentials;
            }

            changePasswordToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            changePasswordToolStripMenuItem.Text = changePasswordToolStripMenuItem.Text.Replace(MENU_OPEN_TEXT, "");
        }
        #endregion


        /// <summary>
        /// Disables every top-level menu except the MDI window buttons. If no upload or download is
        /// recorded as open, it then reapplies the normal rules from SetAdminRoleMenu with
        /// isEnabled, and it finishes by applying the inactive-controller limits. While a transfer
        /// is open, the menus stay fully disabled.
        /// </summary>
        public void ToggleMainMenuStatePreserveX(bool isEnabled) {
            if (InvokeRequired) {
                BeginInvoke(new MethodInvoker(delegate () {
                    this.ToggleMainMenuStatePreserveX(isEnabled);
                }));
            } else {
                // Both branches disable everything first, so a transfer window being open only
                // changes whether the normal rules are applied afterwards.
                if (IsUdProcessOpen()) {
                    ToggleMainMenuSubItemsState(false);
                } else {
                    ToggleMainMenuSubItemsState(false);
                    SetAdminRoleMenu(isEnabled);
                }

                if ((selectedControlRole != FailoverRole.None)
                        && selectedControlState == FailoverState.Inactive) {
                    InactiveControllerMenu();
                }
            }
        }

        /// <summary>
        /// Sets every top-level menu item to isEnabled except the control box items that the menu
        /// strip holds for a maximized MDI child, so that child's minimize, restore and close stay
        /// usable.
        /// </summary>
        private void ToggleMainMenuSubItemsState(bool isEnabled) {
            string controlBoxMenuItemStr;
            foreach (ToolStripMenuItem tsmi in menuStrip1.Items) {
                controlBoxMenuItemStr = tsmi.GetType().ToString();
                // The control box item type is not public, so it is recognized by its full type
                // name.
                if (controlBoxMenuItemStr == "System.Windows.Forms.MdiControlStrip+ControlBoxMenuItem") {
                    continue;
                }
                tsmi.Enabled = isEnabled;
            }
        }

        /// <summary>
        /// Applies the menu rules after a change of state. isEnabled is ANDed with having a
        /// connection that is not rebooting. Items without a name are skipped, and any item whose
        /// text carries the open suffix is disabled. Connect, Disconnect, Windows and Help stay
        /// enabled, and Features under Settings is always enabled. Alerts need support, an active
        /// controller and the XRT 1.5 feature set. Status and the four main Settings entries are
        /// off on an inactive controller with a role. Switch is off whenever the role is None or
        /// the state is Inactive.
        /// </summary>
        private void SetAdminRoleMenu(bool isEnabled) {
            NtiNetConnection ntiNetConn = this.NtiNetConn;
            // Even admins can't make changes when performing a site reset
            isEnabled &= ntiNetConn != null && ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT;
            foreach (ToolStripItem tsi in menuStrip1.Items) {
                ToolStripMenuItem tsmi = tsi as ToolStripMenuItem;
                // Separators and other non-menu items, and items without a name, are left
                // untouched.
                if (tsmi == null || tsmi.Name.Length <= 0) {
                    continue;
                }
                // With no connection the alerts entry keeps its current state.
                if (tsmi == alertsAlarmsToolStripMenuItem) {
                    if (ntiNetConn != null) {
                        if (!ntiNetConn.IsSupportsAlertsAlarms) {
                            tsmi.Enabled = false;
                        } else if (selectedControlRole != FailoverRole.None
                                        && selectedControlState == FailoverState.Inactive) {
                            tsmi.Enabled = false;
                        } else if (ntiNetConn.IsSupportsXrt15Features) {
                            tsmi.Enabled = isEnabled;
                        } else {
                            tsmi.Enabled = false;
                        }
                    }
                    continue;
                }
                // Site control entries other than status and switch keep whatever state they had.
                if (tsmi == siteControlToolStripMenuItem) {
                    tsmi.Enabled = isEnabled;
                    foreach (ToolStripItem tsid in tsmi.DropDownItems) {
                        if (tsid.Name.Length <= 0) {
                            continue;
                        }
                        if (tsid == statusToolStripMenuItem) {
                            if (selectedControlRole != FailoverRole.None
                                    && selectedControlState == FailoverState.Inactive) {
                                tsid.Enabled = false;
                            } else if (tsid.Text.Contains(OPEN_MENU_ITEM_SUFFIX)) {
                                tsid.Enabled = false;
                            } else {
                                tsid.Enabled = isEnabled;
                            }
                        } else if (tsid == switchToToolStripMenuItem) {
                            // Unlike the other checks, switching needs both a real role and a
                            // state other than Inactive.
                            if (selectedControlRole == FailoverRole.None
                                    || selectedControlState == FailoverState.Inactive) {
                                tsid.Enabled = false;
                            } else {
                                if (ntiNetConn.IsSupportsXrt15Features) {
                                    if (tsid.Text.Contains(OPEN_MENU_ITEM_SUFFIX)) {
                                        tsid.Enabled = false;
                                    } else {
                                        tsid.Enabled = isEnabled;
                                    }
                                } else {
                                    tsid.Enabled = false;
                                }
                            }
                        }
                    }
                    continue;
                }
                // The four main settings entries follow the inactive-controller rule; the rest
                // follow only the open-suffix rule and isEnabled.
                if (tsmi == settingsToolStripMenuItem) {
                    tsmi.Enabled = isEnabled;
                    foreach (ToolStripItem tsid in tsmi.DropDownItems) {
                        if (tsid.Name.Length <= 0) {
                            continue;
                        }
                        if (tsid == configurationToolStripMenuItem
                                || tsid == usersToolStripMenuItem
                                || tsid == multiSiteToolStripMenuItem
                                || tsid == siteAccessPermanentRegistrationToolStripMenuItem) {
                            if (selectedControlRole != FailoverRole.None
                                    && selectedControlState == FailoverState.Inactive) {
                                tsid.Enabled = false;
                            } else if (tsid.Text.Contains(OPEN_MENU_ITEM_SUFFIX)) {
                                tsid.Enabled = false;
                            } else {
                                tsid.Enabled = isEnabled;
                                // Site access is never enabled on protocol version 0, even when
                                // everything else allows it.
                                if (tsid.Enabled && tsid == siteAccessPermanentRegistrationToolStripMenuItem
                                            && ntiNetConn.ProtocolVersion == 0) {
                                    tsid.Enabled = false;
                                }
                            }
                        } else if (tsid.Text.Contains(OPEN_MENU_ITEM_SUFFIX)) {
                            tsid.Enabled = false;
                        } else {
                            tsid.Enabled = isEnabled;
                            // Features stays reachable whatever isEnabled is, matching
                            // ToggleMenus.
                            if (tsid == featuresToolStripMenuItem) {
                                tsid.Enabled = true;
                            }
                        }
                    }
                    continue;
                }
                // Connection, window layout and help entries are always left usable.
                if (tsmi == disconnectToolStripMenuItem1
                        || tsmi == connectToolStripMenuItem
                        || tsmi == windowsToolStripMenuItem
                        || tsmi == helpToolStripMenuItem) {
                    tsmi.Enabled = true;
                    continue;
                }
                // Any other top-level item is disabled while its window is open and otherwise
                // follows isEnabled.
                if (tsmi.Text.Contains(OPEN_MENU_ITEM_SUFFIX)) {
                    tsmi.Enabled = false;
                } else {
                    tsmi.Enabled = isEnabled;
                }
            }
        }

        /// <summary>
        /// On an inactive controller only reboot, firmware, uploads, network settings and event
        /// logs remain available; switching, alerts, configuration, users, multi-site, site access,
        /// status, backup and pool ID are turned off.
        /// </summary>
        private void InactiveControllerMenu() {
            siteControlToolStripMenuItem.Enabled = true;
            rebootToolStripMenuItem.Enabled = true;
            firmwareToolStripMenuItem.Enabled = true;
            uploadToolStripMenuItem.Enabled = true;
            networkToolStripMenuItem.Enabled = true;
            logsToolStripMenuItem.Enabled = true;
            eventLogsToolStripMenuItem.Enabled = true;
            switchToToolStripMenuItem.Enabled = false;
            alertsAlarmsToolStripMenuItem.Enabled = false;
            configurationToolStripMenuItem.Enabled = false;
            usersToolStripMenuItem.Enabled = false;
            multiSiteToolStripMenuItem.Enabled = false;
            siteAccessPermanentRegistrationToolStripMenuItem.Enabled = false;
            statusToolStripMenuItem.Enabled = false;
            backupToolStripMenuItem.Enabled = false;
            poolIDConfigurationToolStripMenuItem.Enabled = false;
        }

        /// <summary>
        /// Reads and writes the static localIpAddress, so the value is shared with every other use
        /// of that field.
        /// </summary>
        public IPAddress LocalIpAddress {
            get {
                return localIpAddress;
            }
            set {
                localIpAddress = value;
            }
        }

        /// <summary>
        /// Records whether a transfer of the given type is running; ToggleMainMenuStatePreserveX
        /// checks this record before re-enabling the menus.
        /// </summary>
        public void HandleUploadDownloadInProgress(object sender, UploadDownloadStateChangedEventArgs e) {
            SetUdpProcessState(e.UdType, e.IsUploadingDownloading);
        }

        #region Alerts and Alarms
        #region Software Managment
        /// <summary>
        /// Opens alerts and alarms management only with a connection. The close handler restores
        /// the entry text from its translation key instead of stripping the suffix.
        /// </summary>
        private void managementStripMenuItem_Click(object sender, EventArgs e) {
            if (CheckForOpenSettings() && ntiNetConn != null) {
                FrmAlertAlarmManagement frm = new FrmAlertAlarmManagement(ntiNetConn);
                frm.Tag = AddWindowButton(frm);
                frm.FormClosed += new FormClosedEventHandler(fm_FormClosed);
                frm.MdiParent = this;
                frm.Show();
                alertsAlarmsManagementToolStripMenuItem.Enabled = false;
                alertsAlarmsManagementToolStripMenuItem.Text += OPEN_MENU_ITEM_SUFFIX;
            }
        }
        private void fm_FormClosed(object sender, FormClosedEventArgs e) {
            alertsAlarmsManagementToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            alertsAlarmsManagementToolStripMenuItem.Text = Translator.Lang.GetString("@Main_KEY_62");
            Form frm = (Form)sender;
            if (frm.Tag != null && frm.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)frm.Tag);
            }
        }
        #endregion
        #region Notifications
        /// <summary>
        /// Opens the alert notifications window only when a connection object exists.
        /// </summary>
        private void notificationStripMenuItem_Click(object sender, EventArgs e) {
            if (CheckForOpenSettings() && ntiNetConn != null) {
                FrmAlertNotifications frm = new FrmAlertNotifications(ntiNetConn);
                frm.Tag = AddWindowButton(frm);
                frm.FormClosed += new FormClosedEventHandler(fn_FormClosed);
                frm.MdiParent = this;
                frm.Show();
                alertNotificationsToolStripMenuItem.Enabled = false;
                alertNotificationsToolStripMenuItem.Text += OPEN_MENU_ITEM_SUFFIX;
            }
        }
        private void fn_FormClosed(object sender, FormClosedEventArgs e) {
            alertNotificationsToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            alertNotificationsToolStripMenuItem.Text = alertNotificationsToolStripMenuItem.Text.Replace(OPEN_MENU_ITEM_SUFFIX, "");
            Form frm = (Form)sender;
            if (frm.Tag != null && frm.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)frm.Tag);
            }
        }
        #endregion
        #region SMTP
        /// <summary>
        /// Takes a local copy of the connection for the check and the new window.
        /// </summary>
        private void smtpStripMenuItem_Click(object sender, EventArgs e) {
            NtiNetConnection ntiNetConn = this.NtiNetConn;
            if (CheckForOpenSettings() && ntiNetConn != null) {
                FrmSmtpSetup frm = new FrmSmtpSetup(ntiNetConn);
                frm.Tag = AddWindowButton(frm);
                frm.FormClosed += new FormClosedEventHandler(smtp_FormClosed);
                frm.MdiParent = this;
                frm.Show();
                smtpSetupToolStripMenuItem.Enabled = false;
                smtpSetupToolStripMenuItem.Text += OPEN_MENU_ITEM_SUFFIX;
            }
        }
        private void smtp_FormClosed(object sender, FormClosedEventArgs e) {
            smtpSetupToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            smtpSetupToolStripMenuItem.Text = smtpSetupToolStripMenuItem.Text.Replace(OPEN_MENU_ITEM_SUFFIX, "");
            Form frm = (Form)sender;
            if (frm.Tag != null && frm.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)frm.Tag);
            }
        }
        #endregion
        #endregion
        private void switchToToolStripMenuItem_Click(object sender, EventArgs e) {
            SwitchSiteController();
        }

        /// <summary>
        /// Builds a confirmation message from the cached role and refreshes the role label, or uses
        /// key 73 when nothing is cached. Only Yes confirms; No, Cancel or a missing connection
        /// return false.
        /// </summary>
        private bool ConfirmSwitchSiteController() {
            bool isConfirmed = false;
            if (ntiNetConn != null) {
                StringBuilder sb = new StringBuilder();
                sb.Append(Translator.Lang.GetString("@Main_KEY_69"));
                // Refreshing the role label here makes the status bar match the role named in the
                // prompt.
                if (ntiNetConn.SiteInfoCache.IsCached) {
                    switch (ntiNetConn.SiteInfoCache.Role) {
                        case FailoverRole.PrimaryController:
                            sb.Append(Translator.Lang.GetString("@Main_KEY_70")); break;
                        case FailoverRole.SecondaryController:
                            sb.Append(Translator.Lang.GetString("@Main_KEY_71")); break;
                        case FailoverRole.None:
                        default:
                            sb.Append(Translator.Lang.GetString("@Main_KEY_72")); break;
                    }
                    UpdateUserRole(ntiNetConn.CachedRebootState.RebootState);
                } else {
                    sb.Append(Translator.Lang.GetString("@Main_KEY_73"));
                }
                sb.Append(Translator.Lang.GetString("@Main_KEY_74"));
                DialogResult dr = MessageBox.Show(this, sb.ToString(),
                    Translator.Lang.GetString("@Main_KEY_75"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes) {
                    isConfirmed = true;
                }
            }
            return isConfirmed;
        }

        /// <summary>
        /// Asks the site to switch controllers, disabling the menus first. An Ack tells the user,
        /// then disconnects through the connection object, and the menus stay disabled. A Nak or no
        /// reply shows an error and re-enables the menus.
        /// </summary>
        private void SwitchSiteController() {
            if (ConfirmSwitchSiteController() && ntiNetConn != null) {
                ToggleMainMenuStatePreserveX(false);

                NnmTrans trans = new NnmTrans(ntiNetConn.Con);
                NnmSwitchControllerRequest switchControllerReqMsg =
                    new NnmSwitchControllerRequest();
                // SendWait returns null when no reply arrives, which leads to the final else
                // branch.
                NtiNetMsg retMsg = trans.SendWait(switchControllerReqMsg);
                if (retMsg != null) {
                    if (retMsg is NnmAck) {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(Translator.Lang.GetString("@Main_KEY_76"));
                        if (ntiNetConn.SiteInfoCache.IsCached) {
                            switch (ntiNetConn.SiteInfoCache.Role) {
                                case FailoverRole.None:
                                    sb.Append(Translator.Lang.GetString("@Main_KEY_77")); break;
                                case FailoverRole.PrimaryController:
                                    sb.Append(Translator.Lang.GetString("@Main_KEY_78")); break;
                                case FailoverRole.SecondaryController:
                                    sb.Append(Translator.Lang.GetString("@Main_KEY_79")); break;
                                default:
                                    break;
                            }
                        } else {
                            sb.Append(Translator.Lang.GetString("@Main_KEY_80"));
                        }
                        MessageBox.Show(this, sb.ToString(),
                            Translator.Lang.GetString("@Main_KEY_81"),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // The connection object's own Disconnect is used here, not the form's
                        // Disconnect.
                        ntiNetConn.Disconnect();
                    } else if (retMsg is NnmNak) {
                        MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_82"),
                            Translator.Lang.GetString("@Main_KEY_83"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ToggleMainMenuStatePreserveX(true);
                    }
                } else {
                    MessageBox.Show(this, Translator.Lang.GetString("@Main_KEY_84"),
                        Translator.Lang.GetString("@Main_KEY_85"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ToggleMainMenuStatePreserveX(true);
                }
            }
        }

        /// <summary>
        /// Opens the properties change file upload, passing the site's NtiVersion, only while the
        /// connection is open.
        /// </summary>
        private void xRTPropertiesChangeFileToolStripMenuItem_Click(object sender, EventArgs e) {
            NtiNetConnection ntiNetConn = this.ntiNetConn;
            if (CheckForOpenSettings() && ntiNetConn.Con != null) {
                CPFormsControlsLib.FileUpload.NtiPropertiesFileUpload xrtPropertiesFileUpload =
                    new CPFormsControlsLib.FileUpload.NtiPropertiesFileUpload(
                        ntiNetConn, ntiNetConn.SiteInfoCache.NtiVersion);
                xrtPropertiesFileUpload.Tag = this.AddWindowButton(xrtPropertiesFileUpload);
                xrtPropertiesFileUpload.FormClosed +=
                    new FormClosedEventHandler(xRTPropertiesChangeFileToolStripMenuItem_FormClosed);
                xrtPropertiesFileUpload.MdiParent = this;
                xrtPropertiesFileUpload.Show();
                xRTPropertiesChangeFileToolStripMenuItem.Enabled = false;
                xRTPropertiesChangeFileToolStripMenuItem.Text += OPEN_MENU_ITEM_SUFFIX;
            }
        }

        /// <summary>
        /// Restores the entry and the window button. A required reboot keeps the menus disabled and
        /// shows the reboot status dialog; otherwise the menu rules are reapplied with everything
        /// allowed.
        /// </summary>
        private void xRTPropertiesChangeFileToolStripMenuItem_FormClosed(object sender, FormClosedEventArgs e) {
            xRTPropertiesChangeFileToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            xRTPropertiesChangeFileToolStripMenuItem.Text =
                xRTPropertiesChangeFileToolStripMenuItem.Text.Replace(OPEN_MENU_ITEM_SUFFIX, "");
            CPFormsControlsLib.FileUpload.NtiPropertiesFileUpload xrtPropertiesFileUpload =
                    (CPFormsControlsLib.FileUpload.NtiPropertiesFileUpload)sender;
            if (xrtPropertiesFileUpload.Tag != null &&
                    xrtPropertiesFileUpload.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)xrtPropertiesFileUpload.Tag);
            }
            if (xrtPropertiesFileUpload.IsRebootRequired) {
                ToggleMainMenuStatePreserveX(false);
                if (ntiNetConn != null) {
                    xrtPropertiesFileUpload.Hide();
                    FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.UpdatingSite);
                    fr.ShowDialog(this);
                }
            } else {
                ToggleMainMenuStatePreserveX(true);
            }
        }

        #region UploadDownload Form management helpers
        // Keep track of whether or not an Upload/Download
        // window is open so any changes to menu state are
        // done at the end when the Upload/Download dialog
        // is closed.

        /// <summary>
        /// Used for close check from button click
        /// </summary>
        /// <returns>bool</returns>
        private bool IsUdProcessOpen() {
            // Reads the count under the same lock that SetUdpProcessState takes.
            int count = 0;
            lock (openUdProcesses) {
                count = openUdProcesses.Count;
            }
            return count > 0;
        }

        /// <summary>
        /// Treats the list as a set: each transfer type appears at most once, and removing a type
        /// that is not listed does nothing.
        /// </summary>
        private void SetUdpProcessState(UploadDownloadType udType, bool isOpen) {
            lock (openUdProcesses) {
                if (isOpen) {
                    if (!openUdProcesses.Contains(udType))
                        openUdProcesses.Add(udType);
                } else {
                    openUdProcesses.Remove(udType);
                }
            }
        }

        /// <summary>
        /// Every access locks this list, so updates from event handlers and reads from the menu
        /// code cannot interleave.
        /// </summary>
        private List<UploadDownloadType> openUdProcesses = new List<UploadDownloadType>();

        /// <summary>
        /// Hooks a window's transfer state events when it implements IUploadDownload; any other
        /// form is ignored.
        /// </summary>
        private void SubscribeToUdp(Form form) {
            IUploadDownload ud = form as IUploadDownload;
            if (ud != null) {
                ud.UploadDownloadStateChange += HandleUploadDownloadInProgress;
            }
        }

        private void UnsubscribeFromUdp(Form form) {
            IUploadDownload ud = form as IUploadDownload;
            if (ud != null) {
                ud.UploadDownloadStateChange -= HandleUploadDownloadInProgress;
            }
        }
        #endregion
        /// <summary>
        /// Opens feature status live, with the cache's output folder, when connected, or offline
        /// from the device-info cache otherwise. A constructor failure shows the missing-library
        /// message and opens nothing, leaving the menu entry as it was.
        /// </summary>
        private void featuresToolStripMenuItem_Click(object sender, EventArgs e) {
            FrmFeatureStatus frm = null;
            try {
                // The visible Disconnect entry is used as the sign that the connection is live.
                if (ntiNetConn != null && disconnectToolStripMenuItem1.Visible) {
                    frm = new FrmFeatureStatus(ntiNetConn, defaultUserRole, diCache.OutputFolder);
                } else {
                    frm = new FrmFeatureStatus(diCache);
                }
            } catch (System.Exception) {
                MessageBox.Show(this,
                    CPFormsControlsLib.Translator.Lang.GetString("@FeatureStatus_RequiredLibMissing_NoRecovery_Body"),
                    CPFormsControlsLib.Translator.Lang.GetString("@FeatureStatus_RequiredLibMissing_Title"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
            // frm stays null when the constructor threw, so the window setup is skipped.
            if (frm != null) {
                frm.Tag = AddWindowButton(frm);
                frm.FormClosed += new FormClosedEventHandler(nf_FormClosed);
                frm.MdiParent = this;
                frm.Show();
                featuresToolStripMenuItem.Enabled = false;
                featuresToolStripMenuItem.Text += OPEN_MENU_ITEM_SUFFIX;
            }
        }

        /// <summary>
        /// Re-enables Features without looking at reboot state, removes its window button, and
        /// shows the reboot status dialog if the feature change requires a disconnect.
        /// </summary>
        private void nf_FormClosed(object sender, FormClosedEventArgs e) {
            featuresToolStripMenuItem.Enabled = true;
            featuresToolStripMenuItem.Text = featuresToolStripMenuItem.Text.Replace(OPEN_MENU_ITEM_SUFFIX, "");
            CPFormsControlsLib.Features.FrmFeatureStatus frm = (CPFormsControlsLib.Features.FrmFeatureStatus)sender;
            if (frm != null) {
                System.Windows.Forms.Button tag = frm.Tag as Button;
                if (tag != null) {
                    flpWindowButtons.Controls.Remove(tag);
                }
                frm.FormClosed -= new FormClosedEventHandler(nf_FormClosed);
                if (frm.IsDisconnectRequired) {
                    if (ntiNetConn != null) {
                        frm.Hide();
                        FrmRebootStatus fr = new FrmRebootStatus(ntiNetConn, FrmRebootStatus.OperatingMode.UpdatingSite);
                        fr.ShowDialog(this);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the language selector for the current user's settings; its entry is not tied to
        /// any connection state.
        /// </summary>
        private void languageToolStripMenuItem_Click(object sender, EventArgs e) {
            LanguageSelectorForm frm = new LanguageSelectorForm(XrtCurrentUserSettings.Instance.LangSelMgr);
            frm.Tag = AddWindowButton(frm);
            frm.FormClosed += new FormClosedEventHandler(lf_FormClosed);
            frm.MdiParent = this;
            frm.Show();
            languageToolStripMenuItem.Enabled = false;
            languageToolStripMenuItem.Text += OPEN_MENU_ITEM_SUFFIX;
        }

        private void lf_FormClosed(object sender, FormClosedEventArgs e) {
            languageToolStripMenuItem.Enabled = true;
            languageToolStripMenuItem.Text = languageToolStripMenuItem.Text.Replace(OPEN_MENU_ITEM_SUFFIX, "");
            LanguageSelectorForm lang = (LanguageSelectorForm)sender;
            if (lang.Tag != null && lang.Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)lang.Tag);
            }
        }

        /// <summary>
        /// Opens the site access permanent registration window at the same size margins as the
        /// other full-size children.
        /// </summary>
        private void siteAccessPermanentRegistrationToolStripMenuItem_Click(object sender, EventArgs e) {
            SiteAccessPermRegForm saprForm = new SiteAccessPermRegForm(ntiNetConn);
            saprForm.Tag = AddWindowButton(saprForm);
            saprForm.FormClosed += new FormClosedEventHandler(saprForm_FormClosed);
            saprForm.MdiParent = this;
            saprForm.Height = this.Height - 165;
            saprForm.Width = this.Width - 35;
            saprForm.Show();
            siteAccessPermanentRegistrationToolStripMenuItem.Enabled = false;
            siteAccessPermanentRegistrationToolStripMenuItem.Text = siteAccessPermanentRegistrationToolStripMenuItem.Text + OPEN_MENU_ITEM_SUFFIX;
        }

        private void saprForm_FormClosed(object sender, FormClosedEventArgs e) {
            siteAccessPermanentRegistrationToolStripMenuItem.Enabled = (ntiNetConn == null) || (ntiNetConn.CachedRebootState.RebootState != RebootFlags.REBOOT);
            siteAccessPermanentRegistrationToolStripMenuItem.Text = siteAccessPermanentRegistrationToolStripMenuItem.Text.Replace(OPEN_MENU_ITEM_SUFFIX, "");

            // The window is removed from the button bar and then disposed explicitly once it has
            // closed.
            if (sender is SiteAccessPermRegForm && ((SiteAccessPermRegForm)sender).Tag is Button) {
                flpWindowButtons.Controls.Remove((Button)((SiteAccessPermRegForm)sender).Tag);
            }
            ((SiteAccessPermRegForm)sender).Dispose();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Container for designer-created components; Dispose releases it together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem usersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tssStatus;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripMenuItem networkToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem multiSiteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem siteControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rebootToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem firmwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel tssSiteNumber;
        private System.Windows.Forms.ToolStripStatusLabel tssSiteVersion;
        private System.Windows.Forms.ToolStripMenuItem socketToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem serialToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem backupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dateTimeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem logsToolStripMenuItem;
        private System.Windows.Forms.FlowLayoutPanel flpWindowButtons;
        private System.Windows.Forms.ToolStripMenuItem windowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cascadeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem tileHorizontallyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem tileVerticallyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem eventLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem contentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripMenuItem poolIDConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem changePasswordToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel tssNumberOfReboots;
        private System.Windows.Forms.ToolStripMenuItem alertsAlarmsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alertsAlarmsManagementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alertNotificationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem smtpSetupToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel tssControllerRoleAndState;
        private System.Windows.Forms.ToolStripMenuItem switchToToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel tssSiteOsVersion;
        private System.Windows.Forms.ToolStripMenuItem uploadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem xRTPropertiesChangeFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem featuresToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.Panel panelPendingRebootWarning;
        private System.Windows.Forms.TableLayoutPanel tlpPendingRebootWarning;
        private System.Windows.Forms.Label lblPendingRebootWarning;
        private System.Windows.Forms.Label lblPendingRebootWarningInfo;
        private System.Windows.Forms.ToolStripMenuItem siteAccessPermanentRegistrationToolStripMenuItem;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblRebootingWarningInfo;

        /// <summary>
        /// Disposes the designer components when the form is disposed explicitly, then lets the
        /// base Form clean up its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout: creates the menus, status strip, toolbar, window-button bar and
        /// reboot warning banner, applies the localized resources, and makes this form an MDI
        /// container. The order of the menu strip's AddRange is the order that index-based code and
        /// the item loops in SetAdminRoleMenu see.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.socketToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.usersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.multiSiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.siteAccessPermanentRegistrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.featuresToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.dateTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.backupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.poolIDConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.siteControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rebootToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.firmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changePasswordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switchToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xRTPropertiesChangeFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.networkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.alertsAlarmsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alertsAlarmsManagementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alertNotificationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.smtpSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.eventLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cascadeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.tileHorizontallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.tileVerticallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tssStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tssSiteNumber = new System.Windows.Forms.ToolStripStatusLabel();
            this.tssControllerRoleAndState = new System.Windows.Forms.ToolStripStatusLabel();
            this.tssSiteVersion = new System.Windows.Forms.ToolStripStatusLabel();
            this.tssSiteOsVersion = new System.Windows.Forms.ToolStripStatusLabel();
            this.tssNumberOfReboots = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.flpWindowButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.panelPendingRebootWarning = new System.Windows.Forms.Panel();
            this.tlpPendingRebootWarning = new System.Windows.Forms.TableLayoutPanel();
            this.lblPendingRebootWarning = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblRebootingWarningInfo = new System.Windows.Forms.Label();
            this.lblPendingRebootWarningInfo = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panelPendingRebootWarning.SuspendLayout();
            this.tlpPendingRebootWarning.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.disconnectToolStripMenuItem1,
            this.settingsToolStripMenuItem,
            this.siteControlToolStripMenuItem,
            this.networkToolStripMenuItem,
            this.alertsAlarmsToolStripMenuItem,
            this.logsToolStripMenuItem,
            this.windowsToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.socketToolStripMenuItem,
            this.serialToolStripMenuItem});
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            resources.ApplyResources(this.connectToolStripMenuItem, "connectToolStripMenuItem");
            // 
            // socketToolStripMenuItem
            // 
            this.socketToolStripMenuItem.Name = "socketToolStripMenuItem";
            resources.ApplyResources(this.socketToolStripMenuItem, "socketToolStripMenuItem");
            this.socketToolStripMenuItem.Click += new System.EventHandler(this.socketToolStripMenuItem_Click);
            // 
            // serialToolStripMenuItem
            // 
            this.serialToolStripMenuItem.Name = "serialToolStripMenuItem";
            resources.ApplyResources(this.serialToolStripMenuItem, "serialToolStripMenuItem");
            this.serialToolStripMenuItem.Click += new System.EventHandler(this.serialToolStripMenuItem_Click);
            // 
            // disconnectToolStripMenuItem1
            // 
            this.disconnectToolStripMenuItem1.Name = "disconnectToolStripMenuItem1";
            this.disconnectToolStripMenuItem1.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            resources.ApplyResources(this.disconnectToolStripMenuItem1, "disconnectToolStripMenuItem1");
            this.disconnectToolStripMenuItem1.Click += new System.EventHandler(this.disconnectToolStripMenuItem1_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configurationToolStripMenuItem,
            this.toolStripSeparator13,
            this.usersToolStripMenuItem,
            this.toolStripSeparator12,
            this.multiSiteToolStripMenuItem,
            this.siteAccessPermanentRegistrationToolStripMenuItem,
            this.toolStripSeparator11,
            this.featuresToolStripMenuItem,
            this.toolStripSeparator2,
            this.dateTimeToolStripMenuItem,
            this.toolStripSeparator1,
            this.backupToolStripMenuItem,
            this.toolStripSeparator4,
            this.toolStripSeparator14,
            this.poolIDConfigurationToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            resources.ApplyResources(this.settingsToolStripMenuItem, "settingsToolStripMenuItem");
            // 
            // configurationToolStripMenuItem
            // 
            resources.ApplyResources(this.configurationToolStripMenuItem, "configurationToolStripMenuItem");
            this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            this.configurationToolStripMenuItem.Click += new System.EventHandler(this.configurationToolStripMenuItem_Click);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            resources.ApplyResources(this.toolStripSeparator13, "toolStripSeparator13");
            // 
            // usersToolStripMenuItem
            // 
            resources.ApplyResources(this.usersToolStripMenuItem, "usersToolStripMenuItem");
            this.usersToolStripMenuItem.Name = "usersToolStripMenuItem";
            this.usersToolStripMenuItem.Click += new System.EventHandler(this.usersToolStripMenuItem_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            // 
            // multiSiteToolStripMenuItem
            // 
            resources.ApplyResources(this.multiSiteToolStripMenuItem, "multiSiteToolStripMenuItem");
            this.multiSiteToolStripMenuItem.Name = "multiSiteToolStripMenuItem";
            this.multiSiteToolStripMenuItem.Click += new System.EventHandler(this.multiSiteToolStripMenuItem_Click);
            // 
            // siteAccessPermanentRegistrationToolStripMenuItem
            // 
            resources.ApplyResources(this.siteAccessPermanentRegistrationToolStripMenuItem, "siteAccessPermanentRegistrationToolStripMenuItem");
            this.siteAccessPermanentRegistrationToolStripMenuItem.Name = "siteAccessPermanentRegistrationToolStripMenuItem";
            this.siteAccessPermanentRegistrationToolStripMenuItem.Click += new System.EventHandler(this.siteAccessPermanentRegistrationToolStripMenuItem_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            // 
            // featuresToolStripMenuItem
            // 
            this.featuresToolStripMenuItem.Name = "featuresToolStripMenuItem";
            resources.ApplyResources(this.featuresToolStripMenuItem, "featuresToolStripMenuItem");
            this.featuresToolStripMenuItem.Click += new System.EventHandler(this.featuresToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // dateTimeToolStripMenuItem
            // 
            resources.ApplyResources(this.dateTimeToolStripMenuItem, "dateTimeToolStripMenuItem");
            this.dateTimeToolStripMenuItem.Name = "dateTimeToolStripMenuItem";
            this.dateTimeToolStripMenuItem.Click += new System.EventHandler(this.dateTimeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // backupToolStripMenuItem
            // 
            resources.ApplyResources(this.backupToolStripMenuItem, "backupToolStripMenuItem");
            this.backupToolStripMenuItem.Name = "backupToolStripMenuItem";
            this.backupToolStripMenuItem.Click += new System.EventHandler(this.backupToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            resources.ApplyResources(this.toolStripSeparator14, "toolStripSeparator14");
            // 
            // poolIDConfigurationToolStripMenuItem
            // 
            resources.ApplyResources(this.poolIDConfigurationToolStripMenuItem, "poolIDConfigurationToolStripMenuItem");
            this.poolIDConfigurationToolStripMenuItem.Name = "poolIDConfigurationToolStripMenuItem";
            this.poolIDConfigurationToolStripMenuItem.Click += new System.EventHandler(this.clientIDConfigurationToolStripMenuItem_Click);
            // 
            // siteControlToolStripMenuItem
            // 
            this.siteControlToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rebootToolStripMenuItem,
            this.toolStripSeparator3,
            this.firmwareToolStripMenuItem,
            this.statusToolStripMenuItem,
            this.changePasswordToolStripMenuItem,
            this.switchToToolStripMenuItem,
            this.uploadToolStripMenuItem});
            resources.ApplyResources(this.siteControlToolStripMenuItem, "siteControlToolStripMenuItem");
            this.siteControlToolStripMenuItem.Name = "siteControlToolStripMenuItem";
            this.siteControlToolStripMenuItem.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            // 
            // rebootToolStripMenuItem
            // 
            this.rebootToolStripMenuItem.Name = "rebootToolStripMenuItem";
            resources.ApplyResources(this.rebootToolStripMenuItem, "rebootToolStripMenuItem");
            this.rebootToolStripMenuItem.Click += new System.EventHandler(this.rebootToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // firmwareToolStripMenuItem
            // 
            this.firmwareToolStripMenuItem.Name = "firmwareToolStripMenuItem";
            resources.ApplyResources(this.firmwareToolStripMenuItem, "firmwareToolStripMenuItem");
            this.firmwareToolStripMenuItem.Click += new System.EventHandler(this.firmwareToolStripMenuItem_Click);
            // 
            // statusToolStripMenuItem
            // 
            this.statusToolStripMenuItem.Name = "statusToolStripMenuItem";
            resources.ApplyResources(this.statusToolStripMenuItem, "statusToolStripMenuItem");
            this.statusToolStripMenuItem.Click += new System.EventHandler(this.statusToolStripMenuItem_Click);
            // 
            // changePasswordToolStripMenuItem
            // 
            this.changePasswordToolStripMenuItem.Name = "changePasswordToolStripMenuItem";
            resources.ApplyResources(this.changePasswordToolStripMenuItem, "changePasswordToolStripMenuItem");
            this.changePasswordToolStripMenuItem.Click += new System.EventHandler(this.changePasswordToolStripMenuItem_Click);
            // 
            // switchToToolStripMenuItem
            // 
            this.switchToToolStripMenuItem.Name = "switchToToolStripMenuItem";
            resources.ApplyResources(this.switchToToolStripMenuItem, "switchToToolStripMenuItem");
            this.switchToToolStripMenuItem.Click += new System.EventHandler(this.switchToToolStripMenuItem_Click);
            // 
            // uploadToolStripMenuItem
            // 
            this.uploadToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.xRTPropertiesChangeFileToolStripMenuItem});
            this.uploadToolStripMenuItem.Name = "uploadToolStripMenuItem";
            resources.ApplyResources(this.uploadToolStripMenuItem, "uploadToolStripMenuItem");
            // 
            // xRTPropertiesChangeFileToolStripMenuItem
            // 
            this.xRTPropertiesChangeFileToolStripMenuItem.Name = "xRTPropertiesChangeFileToolStripMenuItem";
            resources.ApplyResources(this.xRTPropertiesChangeFileToolStripMenuItem, "xRTPropertiesChangeFileToolStripMenuItem");
            this.xRTPropertiesChangeFileToolStripMenuItem.Click += new System.EventHandler(this.xRTPropertiesChangeFileToolStripMenuItem_Click);
            // 
            // networkToolStripMenuItem
            // 
            this.networkToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem1});
            resources.ApplyResources(this.networkToolStripMenuItem, "networkToolStripMenuItem");
            this.networkToolStripMenuItem.Name = "networkToolStripMenuItem";
            this.networkToolStripMenuItem.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            // 
            // settingsToolStripMenuItem1
            // 
            this.settingsToolStripMenuItem1.Name = "settingsToolStripMenuItem1";
            resources.ApplyResources(this.settingsToolStripMenuItem1, "settingsToolStripMenuItem1");
            this.settingsToolStripMenuItem1.Click += new System.EventHandler(this.networkSettingsToolStripMenuItem1_Click);
            // 
            // alertsAlarmsToolStripMenuItem
            // 
            this.alertsAlarmsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alertsAlarmsManagementToolStripMenuItem,
            this.alertNotificationsToolStripMenuItem,
            this.smtpSetupToolStripMenuItem});
            resources.ApplyResources(this.alertsAlarmsToolStripMenuItem, "alertsAlarmsToolStripMenuItem");
            this.alertsAlarmsToolStripMenuItem.Name = "alertsAlarmsToolStripMenuItem";
            // 
            // alertsAlarmsManagementToolStripMenuItem
            // 
            this.alertsAlarmsManagementToolStripMenuItem.Name = "alertsAlarmsManagementToolStripMenuItem";
            resources.ApplyResources(this.alertsAlarmsManagementToolStripMenuItem, "alertsAlarmsManagementToolStripMenuItem");
            this.alertsAlarmsManagementToolStripMenuItem.Click += new System.EventHandler(this.managementStripMenuItem_Click);
            // 
            // alertNotificationsToolStripMenuItem
            // 
            this.alertNotificationsToolStripMenuItem.Name = "alertNotificationsToolStripMenuItem";
            resources.ApplyResources(this.alertNotificationsToolStripMenuItem, "alertNotificationsToolStripMenuItem");
            this.alertNotificationsToolStripMenuItem.Click += new System.EventHandler(this.notificationStripMenuItem_Click);
            // 
            // smtpSetupToolStripMenuItem
            // 
            this.smtpSetupToolStripMenuItem.Name = "smtpSetupToolStripMenuItem";
            resources.ApplyResources(this.smtpSetupToolStripMenuItem, "smtpSetupToolStripMenuItem");
            this.smtpSetupToolStripMenuItem.Click += new System.EventHandler(this.smtpStripMenuItem_Click);
            // 
            // logsToolStripMenuItem
            // 
            this.logsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator9,
            this.eventLogsToolStripMenuItem});
            resources.ApplyResources(this.logsToolStripMenuItem, "logsToolStripMenuItem");
            this.logsToolStripMenuItem.Name = "logsToolStripMenuItem";
            this.logsToolStripMenuItem.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // eventLogsToolStripMenuItem
            // 
            this.eventLogsToolStripMenuItem.Name = "eventLogsToolStripMenuItem";
            resources.ApplyResources(this.eventLogsToolStripMenuItem, "eventLogsToolStripMenuItem");
            this.eventLogsToolStripMenuItem.Click += new System.EventHandler(this.eventLogsToolStripMenuItem_Click);
            // 
            // windowsToolStripMenuItem
            // 
            this.windowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cascadeToolStripMenuItem,
            this.toolStripSeparator7,
            this.tileHorizontallyToolStripMenuItem,
            this.toolStripSeparator8,
            this.tileVerticallyToolStripMenuItem});
            this.windowsToolStripMenuItem.Name = "windowsToolStripMenuItem";
            this.windowsToolStripMenuItem.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            resources.ApplyResources(this.windowsToolStripMenuItem, "windowsToolStripMenuItem");
            // 
            // cascadeToolStripMenuItem
            // 
            this.cascadeToolStripMenuItem.Name = "cascadeToolStripMenuItem";
            resources.ApplyResources(this.cascadeToolStripMenuItem, "cascadeToolStripMenuItem");
            this.cascadeToolStripMenuItem.Click += new System.EventHandler(this.cascadeToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // tileHorizontallyToolStripMenuItem
            // 
            this.tileHorizontallyToolStripMenuItem.Name = "tileHorizontallyToolStripMenuItem";
            resources.ApplyResources(this.tileHorizontallyToolStripMenuItem, "tileHorizontallyToolStripMenuItem");
            this.tileHorizontallyToolStripMenuItem.Click += new System.EventHandler(this.tileHorizontallyToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // tileVerticallyToolStripMenuItem
            // 
            this.tileVerticallyToolStripMenuItem.Name = "tileVerticallyToolStripMenuItem";
            resources.ApplyResources(this.tileVerticallyToolStripMenuItem, "tileVerticallyToolStripMenuItem");
            this.tileVerticallyToolStripMenuItem.Click += new System.EventHandler(this.tileVerticallyToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsToolStripMenuItem,
            this.toolStripSeparator10,
            this.languageToolStripMenuItem,
            this.toolStripSeparator5,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // contentsToolStripMenuItem
            // 
            this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            resources.ApplyResources(this.contentsToolStripMenuItem, "contentsToolStripMenuItem");
            this.contentsToolStripMenuItem.Click += new System.EventHandler(this.contentsToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            resources.ApplyResources(this.languageToolStripMenuItem, "languageToolStripMenuItem");
            this.languageToolStripMenuItem.Click += new System.EventHandler(this.languageToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tssStatus,
            this.tssSiteNumber,
            this.tssControllerRoleAndState,
            this.tssSiteVersion,
            this.tssSiteOsVersion,
            this.tssNumberOfReboots});
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // tssStatus
            // 
            this.tssStatus.Name = "tssStatus";
            resources.ApplyResources(this.tssStatus, "tssStatus");
            this.tssStatus.Spring = true;
            // 
            // tssSiteNumber
            // 
            this.tssSiteNumber.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tssSiteNumber.Name = "tssSiteNumber";
            resources.ApplyResources(this.tssSiteNumber, "tssSiteNumber");
            this.tssSiteNumber.Spring = true;
            // 
            // tssControllerRoleAndState
            // 
            this.tssControllerRoleAndState.Name = "tssControllerRoleAndState";
            resources.ApplyResources(this.tssControllerRoleAndState, "tssControllerRoleAndState");
            // 
            // tssSiteVersion
            // 
            this.tssSiteVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tssSiteVersion.Name = "tssSiteVersion";
            resources.ApplyResources(this.tssSiteVersion, "tssSiteVersion");
            // 
            // tssSiteOsVersion
            // 
            this.tssSiteOsVersion.Name = "tssSiteOsVersion";
            resources.ApplyResources(this.tssSiteOsVersion, "tssSiteOsVersion");
            // 
            // tssNumberOfReboots
            // 
            this.tssNumberOfReboots.Name = "tssNumberOfReboots";
            resources.ApplyResources(this.tssNumberOfReboots, "tssNumberOfReboots");
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // flpWindowButtons
            // 
            resources.ApplyResources(this.flpWindowButtons, "flpWindowButtons");
            this.flpWindowButtons.BackColor = System.Drawing.Color.White;
            this.flpWindowButtons.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.flpWindowButtons.Name = "flpWindowButtons";
            // 
            // panelPendingRebootWarning
            // 
            resources.ApplyResources(this.panelPendingRebootWarning, "panelPendingRebootWarning");
            this.panelPendingRebootWarning.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.panelPendingRebootWarning.Controls.Add(this.tlpPendingRebootWarning);
            this.panelPendingRebootWarning.Name = "panelPendingRebootWarning";
            // 
            // tlpPendingRebootWarning
            // 
            resources.ApplyResources(this.tlpPendingRebootWarning, "tlpPendingRebootWarning");
            this.tlpPendingRebootWarning.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.tlpPendingRebootWarning.Controls.Add(this.lblPendingRebootWarning, 0, 0);
            this.tlpPendingRebootWarning.Controls.Add(this.tableLayoutPanel1, 1, 0);
            this.tlpPendingRebootWarning.Name = "tlpPendingRebootWarning";
            // 
            // lblPendingRebootWarning
            // 
            resources.ApplyResources(this.lblPendingRebootWarning, "lblPendingRebootWarning");
            this.lblPendingRebootWarning.Name = "lblPendingRebootWarning";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lblRebootingWarningInfo, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblPendingRebootWarningInfo, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lblRebootingWarningInfo
            // 
            resources.ApplyResources(this.lblRebootingWarningInfo, "lblRebootingWarningInfo");
            this.lblRebootingWarningInfo.Name = "lblRebootingWarningInfo";
            // 
            // lblPendingRebootWarningInfo
            // 
            resources.ApplyResources(this.lblPendingRebootWarningInfo, "lblPendingRebootWarningInfo");
            this.lblPendingRebootWarningInfo.Name = "lblPendingRebootWarningInfo";
            // 
            // Main
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelPendingRebootWarning);
            this.Controls.Add(this.flpWindowButtons);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Main";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.Load += new System.EventHandler(this.Main_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panelPendingRebootWarning.ResumeLayout(false);
            this.panelPendingRebootWarning.PerformLayout();
            this.tlpPendingRebootWarning.ResumeLayout(false);
            this.tlpPendingRebootWarning.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
