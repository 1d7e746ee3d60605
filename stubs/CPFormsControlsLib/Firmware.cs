// Stand-in for the maker's CPFormsControlsLib: the firmware upgrade progress window.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CPFormsControlsLib.Reboot;
using NnmMessaging;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.Firmware
{
    /// <summary>
    /// Sends a firmware file to the site block by block and shows the progress; the site then
    /// reboots, which the reboot status window follows.
    /// </summary>
    public class FrmUpgradeStatus : Form
    {
        private const int BlockSize = 16384;

        private readonly NtiNetConnection netCon;
        private readonly string fileName;
        private readonly CancellationTokenSource tokenSource = new CancellationTokenSource();
        private readonly Label lblStatus = new Label { Height = 20 };
        private readonly ProgressBar bar = new ProgressBar { Height = 20 };

        public FrmUpgradeStatus(NtiNetConnection netCon, string fileName)
        {
            this.netCon = netCon;
            this.fileName = fileName;
            Dialogs.Layout(this, "Firmware Upgrade", new object[] { null, lblStatus, null, bar },
                Dialogs.Button("&Close", (s, e) => Close()));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            new Thread(Send) { IsBackground = true }.Start();
        }

        private void Send()
        {
            try
            {
                using (FileStream file = File.OpenRead(fileName))
                {
                    long offset = 0;
                    byte[] buffer = new byte[BlockSize];
                    do
                    {
                        int n = file.Read(buffer, 0, buffer.Length);
                        byte[] data = new byte[n];
                        Array.Copy(buffer, data, n);
                        netCon.Request<NnmAck>(new NnmFirmwareBlock
                        {
                            FileName = Path.GetFileName(fileName), FileSize = file.Length, Offset = offset, Data = data
                        }, tokenSource.Token);
                        offset += n;
                        long sent = offset, size = file.Length;
                        Ui(() =>
                        {
                            bar.Value = size == 0 ? 100 : (int)(sent * 100 / size);
                            lblStatus.Text = string.Format("Sent {0} of {1} bytes", sent, size);
                        });
                    }
                    while (offset < file.Length);
                }
                Ui(() =>
                {
                    new FrmRebootStatus(netCon, FrmRebootStatus.OperatingMode.UpdatingSite).ShowDialog(this);
                    Close();
                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Ui(() => lblStatus.Text = "The upgrade failed: " + ex.Message);
            }
        }

        private void Ui(MethodInvoker action)
        {
            try
            {
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            tokenSource.Cancel();
            base.OnFormClosed(e);
        }
    }
}
