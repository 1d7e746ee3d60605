/*
 * Lets the user pick a firmware file with a browse dialog or by typing a path, and confirm the
 * upgrade. Upgrade checks that the trimmed path exists, then asks a yes/no question naming the
 * file. Only on Yes does it store the path and set IsFirmwareUpgrade before closing. Cancel, No or
 * a missing file leave IsFirmwareUpgrade false.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NnmMessaging.Connections;
using XrtConfigurationTool.FormUtil;

namespace XrtConfigurationTool.Firmware
{
    /// <summary>
    /// Chooses the firmware file to send to the site. After the user confirms, the form closes
    /// with IsFirmwareUpgrade set and Main sends the file.
    /// </summary>
    public class XrtFirmwareForm : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly TextBox txtFile = new TextBox();

        public XrtFirmwareForm(NtiNetConnection netCon)
        {
            this.netCon = netCon;
            this.Text = Translator.Lang.GetString("@XrtFirmwareForm_KEY_1");
            Panel rows = FormRows.Rows(Translator.Lang.GetString("@XrtFirmwareForm_KEY_2"), txtFile);
            FormRows.Fit(this, rows);
            this.Controls.Add(rows);
            this.Controls.Add(FormRows.Buttons(
                FormRows.Button(Translator.Lang.GetString("@XrtFirmwareForm_KEY_5"), (s, e) => Close()),
                FormRows.Button(Translator.Lang.GetString("@XrtFirmwareForm_KEY_4"), btnUpgrade_Click),
                FormRows.Button(Translator.Lang.GetString("@XrtFirmwareForm_KEY_3"), btnBrowse_Click)));
        }

        /// <summary>
        /// Set only together with FirmwareUpgradeFileName, so the name is null whenever this is
        /// false.
        /// </summary>
        public bool IsFirmwareUpgrade { get; private set; }

        public string FirmwareUpgradeFileName { get; private set; }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // The dialog itself refuses names that do not exist; a path typed into the box is
                // checked separately in btnUpgrade_Click.
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtFile.Text = dialog.FileName;
                }
            }
        }

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            string fileName = txtFile.Text.Trim();
            // File.Exists returns false for an empty path, so an empty box gets the same error
            // message, with an empty name.
            if (!File.Exists(fileName))
            {
                MessageBox.Show(this, string.Format(Translator.Lang.GetString("@XrtFirmwareForm_KEY_7"), fileName),
                    Translator.Lang.GetString("@XrtFirmwareForm_KEY_1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Only the file's name is shown in the question, not its folder.
            if (MessageBox.Show(this, string.Format(Translator.Lang.GetString("@XrtFirmwareForm_KEY_6"), Path.GetFileName(fileName)),
                    Translator.Lang.GetString("@XrtFirmwareForm_KEY_1"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                FirmwareUpgradeFileName = fileName;
                IsFirmwareUpgrade = true;
                Close();
            }
        }
    }
}
