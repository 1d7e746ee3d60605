// Stand-in for the maker's CPFormsControlsLib: the properties-file upload window.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;
using NnmMessaging.FileXfer;

namespace CPFormsControlsLib.FileUpload
{
    /// <summary>Sends a chosen properties change file to the site.</summary>
    public class NtiPropertiesFileUpload : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly TextBox txtFile = new TextBox();
        private readonly Label lblStatus = new Label { Height = 20 };

        public NtiPropertiesFileUpload(NtiNetConnection netCon, ulong ntiVersion)
        {
            this.netCon = netCon;
            Dialogs.Layout(this, "XRT Properties Change File", new object[] { "Properties file:", txtFile, null, lblStatus },
                Dialogs.Button("&Browse...", (s, e) => Browse()), Dialogs.Button("&Upload", (s, e) => Upload()),
                Dialogs.Button("&Close", (s, e) => Close()));
        }

        /// <summary>Set when the uploaded file needs the site rebooted.</summary>
        public bool IsRebootRequired { get; set; }

        private void Browse()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Properties files (*.properties)|*.properties|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtFile.Text = dialog.FileName;
                }
            }
        }

        /// <summary>The site takes up the file as it restarts.</summary>
        private void Upload()
        {
            try
            {
                string content = File.ReadAllText(txtFile.Text);
                netCon.Request<NnmAck>(new NnmFilePut { Name = NtiConfigurationManager.XrtPropertiesFile, Content = content }, CancellationToken.None);
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Upload failed: " + ex.Message;
                return;
            }
            IsRebootRequired = true;
            Close();
        }
    }
}
