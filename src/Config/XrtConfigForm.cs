/*
 * Lets the user view and edit the site's XRT call settings, with the RTP base port and jitter
 * buffer on a second tab that is built only when displayAdvancedTab is true. The constructor
 * builds the tabs with Save disabled. OnShown fetches the configuration, fills the boxes, clears
 * the change flag and enables Save. Save checks every box against its bounds, copies the valid
 * numbers into a new AdccConfiguration, and sends it only if something was edited. From the site's
 * answer it records whether a disconnect or a manual reset follows. Closing the form cancels the
 * token that every load and save is given.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging.Adcc;
using NnmMessaging.Connections;
using XrtConfigurationTool.FormUtil;

namespace XrtConfigurationTool.Config
{
    /// <summary>The site's XRT configuration: loaded, edited and saved back.</summary>
    public class XrtConfigForm : Form
    {
        /// <summary>
        /// Bounds of the values the form edits, both inclusive. The talkpath maximum is bounded by
        /// the talkpaths the site reports.
        /// </summary>
        private const int MIN_TALKPATHS = 1;
        private const int MIN_HANG_TIME = 0, MAX_HANG_TIME = 60;
        private const int MIN_CALL_TIMEOUT = 1, MAX_CALL_TIMEOUT = 600;
        private const int MIN_RTP_BASE_PORT = 1024, MAX_RTP_BASE_PORT = 65534;
        private const int MIN_JITTER_BUFFER = 20, MAX_JITTER_BUFFER = 500;

        private readonly NtiNetConnection netCon;
        /// <summary>
        /// When false, the advanced boxes are never shown, and btnSave_Click keeps the loaded RTP
        /// base port and jitter buffer instead of reading those boxes.
        /// </summary>
        private readonly bool displayAdvancedTab;
        /// <summary>
        /// Passed to the load in OnShown and to the save in btnSave_Click, and cancelled in
        /// OnFormClosed.
        /// </summary>
        private readonly CancellationTokenSource tokenSource = new CancellationTokenSource();
        private readonly ErrorProvider errProv = new ErrorProvider();
        private readonly TextBox txtMaxTalkpaths = new TextBox();
        private readonly TextBox txtHangTime = new TextBox();
        private readonly TextBox txtCallTimeout = new TextBox();
        private readonly CheckBox chkSiteAllCall = new CheckBox();
        private readonly TextBox txtRtpBasePort = new TextBox();
        private readonly TextBox txtJitterBuffer = new TextBox();
        private readonly Button btnSave;

        /// <summary>The configuration as loaded; values the form does not show are saved unchanged.</summary>
        private AdccConfiguration config;

        /// <summary>
        /// True once any box or the check box has changed since OnShown filled them; btnSave_Click
        /// sends only when it is set.
        /// </summary>
        private bool isChanged;

        public XrtConfigForm(NtiNetConnection netCon, bool displayAdvancedTab)
        {
            this.netCon = netCon;
            this.displayAdvancedTab = displayAdvancedTab;
            this.Text = Translator.Lang.GetString("@XrtConfigForm_KEY_6");
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(Page("@XrtConfigForm_KEY_7", FormRows.Rows(
                Translator.Lang.GetString("@XrtConfigForm_KEY_8"), txtMaxTalkpaths,
                Translator.Lang.GetString("@XrtConfigForm_KEY_9"), txtHangTime,
                Translator.Lang.GetString("@XrtConfigForm_KEY_10"), txtCallTimeout,
                Translator.Lang.GetString("@XrtConfigForm_KEY_11"), chkSiteAllCall)));
            if (displayAdvancedTab)
            {
                tabs.TabPages.Add(Page("@XrtConfigForm_KEY_12", FormRows.Rows(
                    Translator.Lang.GetString("@XrtConfigForm_KEY_13"), txtRtpBasePort,
                    Translator.Lang.GetString("@XrtConfigForm_KEY_14"), txtJitterBuffer)));
            }
            btnSave = FormRows.Button(Translator.Lang.GetString("@XrtConfigForm_KEY_15"), btnSave_Click);
            // Enabled only by OnShown after config is loaded, because btnSave_Click reads config
            // and would dereference null before that.
            btnSave.Enabled = false;
            this.Controls.Add(tabs);
            // Closing through this button leaves both follow-up flags false.
            this.Controls.Add(FormRows.Buttons(FormRows.Button(Translator.Lang.GetString("@XrtConfigForm_KEY_16"), (s, e) => Close()), btnSave));
            // The advanced boxes are hooked too; when their tab is hidden they are only filled by
            // OnShown, so they never set the flag afterwards.
            foreach (Control c in new Control[] { txtMaxTalkpaths, txtHangTime, txtCallTimeout, txtRtpBasePort, txtJitterBuffer })
            {
                c.TextChanged += (s, e) => isChanged = true;
            }
            chkSiteAllCall.CheckedChanged += (s, e) => isChanged = true;
        }

        /// <summary>Set after a saved change that the site applies by restarting.</summary>
        public bool IsDisconnectNeeded { get; private set; }

        /// <summary>Set after a saved change that takes effect when the site is rebooted.</summary>
        public bool IsManualResetNeeded { get; private set; }

        private static TabPage Page(string titleKey, Control content)
        {
            TabPage page = new TabPage(Translator.Lang.GetString(titleKey));
            page.Controls.Add(content);
            return page;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                // The configuration comes with the user list of the site's kind; only the
                // configuration is used here.
                if (this.netCon.Con.MsgBuilder.IsI18N)
                {
                    this.netCon.ConfigurationManager.LoadXrtConfigAndI18NUsers(tokenSource.Token, out config, out _);
                }
                else
                {
                    this.netCon.ConfigurationManager.LoadXrtConfigAndLegacyClients(tokenSource.Token, out config, out _);
                }
            }
            catch (Exception)
            {
                // The form closes with Save still disabled, and the return keeps the boxes from
                // being filled from a null config.
                MessageBox.Show(this, Translator.Lang.GetString("@XrtConfigForm_KEY_17"));
                Close();
                return;
            }
            // All boxes are filled, including the advanced ones when their tab is hidden.
            txtMaxTalkpaths.Text = config.MaxTalkpaths.ToString();
            txtHangTime.Text = config.HangTimeSeconds.ToString();
            txtCallTimeout.Text = config.CallTimeoutSeconds.ToString();
            chkSiteAllCall.Checked = config.IsSiteAllCallEnabled;
            txtRtpBasePort.Text = config.RtpBasePort.ToString();
            txtJitterBuffer.Text = config.JitterBufferMs.ToString();
            // Filling the boxes above raised TextChanged, which set the flag; clearing it means
            // only the user's own edits count, so Save without edits just closes.
            isChanged = false;
            btnSave.Enabled = true;
        }

        /// <summary>
        /// Every shown value is checked (all errors are marked at once) and nothing is sent while
        /// one fails. An unchanged configuration is not sent. After a save the site's answer
        /// tells which follow-up Main runs, and the form closes.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // Starts from the loaded RTP port and jitter buffer so they are kept when the advanced
            // tab is hidden; the other numbers are set by the CheckIntRanges callbacks below, and
            // only for values that pass.
            AdccConfiguration edited = new AdccConfiguration
            {
                RtpBasePort = config.RtpBasePort,
                JitterBufferMs = config.JitterBufferMs,
                IsSiteAllCallEnabled = chkSiteAllCall.Checked
            };
            // The single & makes every check run, so all bad boxes are marked at once; with && a
            // bad hang time would leave a bad call timeout unmarked. The upper bound for talkpaths
            // comes from the site: if it reports 8, then 1 to 8 is accepted.
            bool valid = CheckIntRanges(txtMaxTalkpaths, "@XrtConfigForm_KEY_8", MIN_TALKPATHS, netCon.SiteInfoCache.AdccNoTalkpaths, v => edited.MaxTalkpaths = v)
                & CheckIntRanges(txtHangTime, "@XrtConfigForm_KEY_9", MIN_HANG_TIME, MAX_HANG_TIME, v => edited.HangTimeSeconds = v)
                & CheckIntRanges(txtCallTimeout, "@XrtConfigForm_KEY_10", MIN_CALL_TIMEOUT, MAX_CALL_TIMEOUT, v => edited.CallTimeoutSeconds = v);
            if (displayAdvancedTab)
            {
                // Also uses the single & inside, so both advanced boxes get checked and marked.
                valid &= CheckIntRanges(txtRtpBasePort, "@XrtConfigForm_KEY_13", MIN_RTP_BASE_PORT, MAX_RTP_BASE_PORT, v => edited.RtpBasePort = v)
                    & CheckIntRanges(txtJitterBuffer, "@XrtConfigForm_KEY_14", MIN_JITTER_BUFFER, MAX_JITTER_BUFFER, v => edited.JitterBufferMs = v);
            }
            if (!valid)
            {
                // Nothing is sent and the form stays open, with the marks showing which boxes
                // failed.
                return;
            }
            // The flag is set by any edit, so text that was typed and then put back still counts
            // as a change and gets sent.
            if (isChanged)
            {
                try
                {
                    // Exactly one of the two follow-up flags becomes true, depending on whether
                    // the site reports that it restarts.
                    bool isSiteRestarting = netCon.ConfigurationManager.SaveXrtConfig(tokenSource.Token, edited);
                    IsDisconnectNeeded = isSiteRestarting;
                    IsManualResetNeeded = !isSiteRestarting;
                }
                catch (Exception)
                {
                    // The form stays open with the user's edits so the save can be tried again;
                    // both flags keep their earlier values.
                    MessageBox.Show(this, Translator.Lang.GetString("@XrtConfigForm_KEY_18"));
                    return;
                }
            }
            Close();
        }

        /// <summary>Marks the text box when it is not a number from min to max; else passes the number on.</summary>
        private bool CheckIntRanges(TextBox obj, string fieldKey, int min, int max, Action<int> use)
        {
            int val;
            string error = "";
            // Int32.TryParse accepts surrounding white space and a sign, so " 30" passes; empty
            // text and numbers beyond the int range fail here with the not-a-number message.
            if (!Int32.TryParse(obj.Text, out val))
            {
                error = Translator.Lang.GetString("@XrtConfigForm_KEY_2");
            }
            else if (val < min || val > max)
            {
                error = Translator.Lang.GetString("@XrtConfigForm_KEY_1");
            }
            else
            {
                // Runs only for a value in range, so a failing box never writes into the edited
                // configuration.
                use(val);
            }
            // An empty string clears the box's mark. Otherwise the message gets the field name,
            // min and max as arguments 0, 1 and 2; for example, a call timeout of 700 is reported
            // with 1 and 600.
            errProv.SetError(obj, error == "" ? "" : string.Format(error, Translator.Lang.GetString(fieldKey), min, max));
            return error == "";
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cancels the token used by the load and the save, in case one of them is still
            // running when the window closes.
            tokenSource.Cancel();
            base.OnFormClosed(e);
        }
    }
}
