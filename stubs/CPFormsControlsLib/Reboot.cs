// Stand-in for the maker's CPFormsControlsLib: the reboot/update progress dialog.
using System;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.Reboot
{
    /// <summary>
    /// Shows the progress of a site reboot or of a site update that ends in one: in Rebooting mode
    /// it asks the site to reboot; in both modes it waits until the site drops the link and then
    /// until the site takes connections again, and closes. The link is dropped while this window
    /// is open, which tells the main window that the loss is expected.
    /// </summary>
    public class FrmRebootStatus : Form
    {
        public enum OperatingMode
        {
            Rebooting,
            UpdatingSite
        }

        private const int DropWaitMs = 60000;
        private const int RestartWaitMs = 300000;

        private readonly NtiNetConnection netCon;
        private readonly OperatingMode mode;
        private readonly CancellationTokenSource tokenSource = new CancellationTokenSource();
        private readonly Label lblStatus = new Label { Height = 20 };
        private readonly ProgressBar bar = new ProgressBar { Maximum = 3, Height = 20 };

        public FrmRebootStatus(NtiNetConnection netCon, OperatingMode mode)
        {
            this.netCon = netCon;
            this.mode = mode;
            Dialogs.Layout(this, mode == OperatingMode.Rebooting ? "Rebooting the site" : "Updating the site",
                new object[] { null, lblStatus, null, bar }, Dialogs.Button("&Close", (s, e) => Close()));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            CancellationToken token = tokenSource.Token;
            try
            {
                if (mode == OperatingMode.Rebooting)
                {
                    Status("Asking the site to reboot...", 0);
                    netCon.Request<NnmAck>(new NnmRebootRequest(), token);
                }
                Status("Waiting for the site to restart...", 1);
                WaitUntil(() => netCon.Con == null, DropWaitMs, token);
                Status("The site is restarting...", 2);
                WaitUntil(SiteTakesConnections, RestartWaitMs, token);
                Status("The site is back.", 3);
                BeginInvoke(new MethodInvoker(Close));
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Status((mode == OperatingMode.Rebooting ? "The reboot failed: " : "The update failed: ") + ex.Message, -1);
            }
        }

        private static void WaitUntil(Func<bool> condition, int timeoutMs, CancellationToken token)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("the site did not answer in time.");
                }
                token.WaitHandle.WaitOne(250);
                token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>True when the site's address takes a connection again; a serial line has nothing to probe.</summary>
        private bool SiteTakesConnections()
        {
            if (!(netCon.Args is NtiSocketConnectionArgs args))
            {
                return true;
            }
            try
            {
                using (TcpClient probe = new TcpClient())
                {
                    probe.Connect(args.Host, args.Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>Shows the text and, unless step is -1, the steps done of the three.</summary>
        private void Status(string text, int step)
        {
            try
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    lblStatus.Text = text;
                    bar.Value = step < 0 ? bar.Value : step;
                }));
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
