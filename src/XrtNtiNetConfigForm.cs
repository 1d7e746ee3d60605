/*
 * Edits the site's IP address, subnet mask and gateway. OnShown downloads the NtiNetworkSettings
 * file and fills the boxes, then enables Save. Save checks the three boxes and writes a new
 * settings object built from the trimmed texts back with PutFile. It then sets disconnect and
 * closes. Closing cancels the token that both transfers use.
 */
using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging.Connections;
using XrtConfigurationTool.FormUtil;

namespace XrtConfigurationTool
{
    /// <summary>The site's network settings: loaded, edited and saved back.</summary>
    public class XrtNtiNetConfigForm : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly CancellationTokenSource tokenSource = new CancellationTokenSource();
        private readonly ErrorProvider errProv = new ErrorProvider();
        private readonly TextBox txtIpAddress = new TextBox();
        private readonly TextBox txtSubnetMask = new TextBox();
        private readonly TextBox txtGateway = new TextBox();
        /// <summary>
        /// Stays disabled until the current settings are shown; a failed load closes the form with
        /// it still disabled.
        /// </summary>
        private readonly Button btnSave;

        public XrtNtiNetConfigForm(NtiNetConnection netCon)
        {
            this.netCon = netCon;
            this.Text = Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_1");
            btnSave = FormRows.Button(Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_6"), btnSave_Click);
            btnSave.Enabled = false;
            Panel rows = FormRows.Rows(
                Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_2"), txtIpAddress,
                Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_3"), txtSubnetMask,
                Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_4"), txtGateway);
            FormRows.Fit(this, rows);
            this.Controls.Add(rows);
            this.Controls.Add(FormRows.Buttons(FormRows.Button(Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_7"), (s, e) => Close()), btnSave));
        }

        /// <summary>
        /// Set once new settings are saved: the site restarts to apply them, so the connection
        /// drops.
        /// </summary>
        public bool disconnect;

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            NtiNetworkSettings settings;
            try
            {
                settings = netCon.GetFile<NtiNetworkSettings>(NtiNetworkSettings.FileName, tokenSource.Token);
            }
            catch (Exception)
            {
                MessageBox.Show(this, Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_8"));
                // Closing and returning here keeps a null settings object from being read below.
                Close();
                return;
            }
            txtIpAddress.Text = settings.IpAddress;
            txtSubnetMask.Text = settings.SubnetMask;
            txtGateway.Text = settings.Gateway;
            btnSave.Enabled = true;
        }

        /// <summary>
        /// The address and the mask must be IPv4 addresses; the gateway may be left empty. After
        /// a save the form closes, so Main can follow the site's restart.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // The single & runs all three checks, so every bad box is marked at once.
            bool valid = CheckAddress(txtIpAddress, "@XrtNtiNetConfigForm_KEY_2", false)
                & CheckAddress(txtSubnetMask, "@XrtNtiNetConfigForm_KEY_3", false)
                & CheckAddress(txtGateway, "@XrtNtiNetConfigForm_KEY_4", true);
            if (!valid)
            {
                return;
            }
            // Uses the same trimmed texts that CheckAddress accepted.
            NtiNetworkSettings settings = new NtiNetworkSettings
            {
                IpAddress = txtIpAddress.Text.Trim(),
                SubnetMask = txtSubnetMask.Text.Trim(),
                Gateway = txtGateway.Text.Trim()
            };
            try
            {
                netCon.PutFile(NtiNetworkSettings.FileName, settings, tokenSource.Token);
            }
            catch (Exception)
            {
                // The form stays open with the edits, and disconnect stays false.
                MessageBox.Show(this, Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_9"));
                return;
            }
            disconnect = true;
            Close();
        }

        private bool CheckAddress(TextBox obj, string fieldKey, bool mayBeEmpty)
        {
            string text = obj.Text.Trim();
            IPAddress address;
            bool valid = (mayBeEmpty && text == "")
                || (IPAddress.TryParse(text, out address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && text.Split('.').Length == 4);
            // An empty string clears the mark; otherwise the message gets the field's name as
            // argument 0.
            errProv.SetError(obj, valid ? "" : string.Format(Translator.Lang.GetString("@XrtNtiNetConfigForm_KEY_5"), Translator.Lang.GetString(fieldKey)));
            return valid;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            tokenSource.Cancel();
            base.OnFormClosed(e);
        }
    }
}
