/*
 * Checks how Main connects to, follows and loses a local site: socket and serial logins,
 * launch-mode arguments, password retries, disconnecting, lost links, ping timeouts and reboot
 * states set from either side. Each test starts a SiteRunner, shows a Main, answers dialogs
 * through Ui.Answer handlers, and then reads status labels and menu items by field name. The
 * serial test needs socat to pair two pseudo-terminals, one end for the site and one for the tool.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Adcc;
using NnmMessaging.Connections;
using Xunit;

namespace XrtConfigurationTool.Tests
{
    public class ConnectTests
    {
        /// <summary>
        /// Reads a status strip label by field name; tssStatus is the general status text, which
        /// shows the connection's port or device path.
        /// </summary>
        private static string Status(Main main, string label = "tssStatus")
        {
            return Ui.Field<ToolStripStatusLabel>(main, label).Text;
        }

        [Fact]
        public void SocketLoginShowsSiteDetailsAndEnablesMenus()
        {
            // The site ID and failover role given on the command line must show up in their status
            // labels.
            using (SiteRunner site = new SiteRunner("--site-id", "42", "--role", "PrimaryController"))
            using (Shown shown = Session.ConnectedMain(site))
            {
                Main main = shown.Main;
                Assert.Contains("42", Status(main, "tssSiteNumber"));
                Assert.Contains(site.Site.Port.ToString(), Status(main));
                Assert.Contains(site.Site.State.BuildVersion, Status(main, "tssSiteVersion"));
                Assert.Contains("Primary", Status(main, "tssControllerRoleAndState"));
                Assert.True(Ui.Field<ToolStripMenuItem>(main, "configurationToolStripMenuItem").Enabled);
                Assert.True(Ui.Field<ToolStripMenuItem>(main, "disconnectToolStripMenuItem1").Visible);
                Assert.Contains(site.Site.State.Events, e => e.EndsWith("Login of admin"));
            }
        }

        [Fact]
        public void ThirdWrongPasswordEndsTheLoginAndDisconnects()
        {
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = new Shown(new string[0]))
            {
                Main main = shown.Main;
                // Dialogs with a Yes button are answered Yes and counted here; other message boxes
                // get OK.
                int prompts = 0;
                using (Session.Answers(site, "wrong"))
                using (Ui.Answer(f => f.Controls.OfType<Button>().Any(b => b.Text == "Yes") ? Ui.Press(f, "Yes") && ++prompts > 0
                                    : f.GetType().Name.Contains("MessageBox") && Ui.Press(f, "OK")))
                {
                    Ui.Click(main, "socketToolStripMenuItem");
                    // The login ends after three refused passwords, so only the first two failures
                    // ask again, hence two prompts.
                    Assert.True(Ui.WaitFor(() => site.Site.State.Events.Count(e => e.Contains("Failed login")) == 3
                        && Ui.Field<ToolStripMenuItem>(main, "connectToolStripMenuItem").Visible));
                }
                Assert.Equal(2, prompts);
            }
        }

        [Fact]
        public void LaunchModeConnectsOnLoadWithUserInTitle()
        {
            // Six launch arguments: the fifth is the site's port, and the user name in the second
            // appears in the window title.
            using (SiteRunner site = new SiteRunner())
            using (Session.Answers(site))
            using (Shown shown = new Shown(new[] { "TOKEN", "operator", "0", "127.0.0.1", site.Site.Port.ToString(), "x" }))
            {
                Main main = shown.Main;
                Assert.True(Ui.WaitFor(() => Status(main, "tssSiteNumber") != ""));
                Assert.Contains("operator", main.Text);
            }
        }

        [Fact]
        public void LaunchModeWithBadPortShowsMessageAndCloses()
        {
            int messages = 0;
            using (Ui.Answer(f => Ui.Press(f, "OK") && ++messages > 0))
            {
                // With a port that is not a number, CreateMain shows one message and returns null
                // instead of a Main.
                Assert.Null(Program.CreateMain(new[] { "TOKEN", "operator", "0", "127.0.0.1", "port", "x" }));
                Assert.Equal(1, messages);
            }
        }

        [Fact]
        public void DisconnectAsksThenClearsStatusAndShowsConnect()
        {
            // Yes answers the disconnect confirmation.
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Session.ConnectedMain(site))
            using (Ui.Answer(f => Ui.Press(f, "Yes")))
            {
                Main main = shown.Main;
                Ui.Click(main, "disconnectToolStripMenuItem1");
                Assert.True(Ui.WaitFor(() => Ui.Field<ToolStripMenuItem>(main, "connectToolStripMenuItem").Visible));
                Assert.Equal("", Status(main, "tssSiteNumber"));
                Assert.False(Ui.Field<ToolStripMenuItem>(main, "configurationToolStripMenuItem").Enabled);
            }
        }

        [Fact]
        public void LostLinkShowsMessageAndResetsMenus()
        {
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Session.ConnectedMain(site))
            {
                Main main = shown.Main;
                bool told = false;
                // told comes from Press's result, so it turns true once an OK button has been
                // pressed.
                using (Ui.Answer(f => told = Ui.Press(f, "OK")))
                {
                    site.Site.Stop();
                    Assert.True(Ui.WaitFor(() => told && Ui.Field<ToolStripMenuItem>(main, "connectToolStripMenuItem").Visible));
                }
                // After the lost link the cached reboot state is back to none.
                Assert.Equal(RebootFlags.NONE, main.NtiNetConn.CachedRebootState.RebootState);
            }
        }

        [Fact]
        public void RebootByAnotherClientDisablesTheMenus()
        {
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Session.ConnectedMain(site))
            {
                // Set only on the site side, with no call from the tool, so Main must pick it up
                // over the link.
                site.Site.State.RebootState = RebootFlags.REBOOT;
                Assert.True(Ui.WaitFor(() => !Ui.Field<ToolStripMenuItem>(shown.Main, "siteControlToolStripMenuItem").Enabled));
                Assert.True(Ui.Field<Label>(shown.Main, "lblRebootingWarningInfo").Visible);
            }
        }

        [Theory]
        [InlineData(500, true)]
        [InlineData(60000, false)]
        public void PingsKeepTheLinkSilenceLosesIt(int pingMs, bool kept)
        {
            using (SiteRunner site = new SiteRunner("--ping-ms", pingMs.ToString()))
            using (Shown shown = Session.ConnectedMain(site))
            using (Ui.Answer(f => Ui.Press(f, "OK")))
            {
                // The timeout is cut to 1500 ms after login and the never-true wait lets 3500 ms
                // pass: 500 ms pings arrive well within it, while 60000 ms pings leave the link
                // silent long enough to drop it, which clears Con.
                shown.Main.NtiNetConn.Con.Timeout = 1500;
                Ui.WaitFor(() => false, 3500);
                Assert.Equal(kept, shown.Main.NtiNetConn.Con != null);
            }
        }

        [Fact]
        public void RebootPendingFromOwnSaveShowsWarningPanel()
        {
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Session.ConnectedMain(site))
            {
                Main main = shown.Main;
                // A save from this client leaves the site pending a reboot; the warning panel
                // appears, and the reboot is not counted as pending from another client.
                main.NtiNetConn.PutFile(NtiConfigurationManager.XrtConfigFile, new AdccConfiguration(), CancellationToken.None);
                Assert.True(Ui.WaitFor(() => Ui.Field<Panel>(main, "panelPendingRebootWarning").Visible));
                Assert.False(main.NtiNetConn.CachedRebootState.IsDeviceRebootPendingNonLocal);
                Assert.Contains(Translator.Lang.GetString("@Main_PendingReboot"), Status(main, "tssControllerRoleAndState"));
            }
        }

        [Fact]
        public void SerialLineOverPtyLogsInAgainInTheSameRun()
        {
            // A folder per process keeps the pty links of separate runs apart; socat joins A and B
            // as the two ends of one raw line.
            string dir = Path.Combine(Path.GetTempPath(), "xrt-pty-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            string a = Path.Combine(dir, "A"), b = Path.Combine(dir, "B");
            using (Process socat = Process.Start(new ProcessStartInfo("socat", $"pty,link={a},raw,echo=0 pty,link={b},raw,echo=0") { UseShellExecute = false }))
            {
                try
                {
                    Assert.True(Ui.WaitFor(() => File.Exists(a) && File.Exists(b), 5000));
                    // The site uses end B and pings every 500 ms.
                    XrtSite.Site site = new XrtSite.Site(new XrtSite.SiteState()) { SerialPath = b, PingMs = 500 };
                    site.Start();
                    int otherMessages = 0;
                    // Assignments inside the conditions fill a form before pressing it: the serial
                    // form gets end A, the login the default admin password; any other dialog
                    // takes Yes, or else OK, which is counted.
                    using (Ui.Answer(f => f is CPFormsControlsLib.Connect.SerialConnectForm ? (Ui.Field<ComboBox>(f, "cbPort").Text = a) != "" && Ui.Press(f, "Connect")
                        : f is CPFormsControlsLib.Connect.Login ? (Ui.Field<TextBox>(f, "txtPassword").Text = "admin") != "" && Ui.Press(f, "OK")
                        : Ui.Press(f, "Yes") || (Ui.Press(f, "OK") && ++otherMessages > 0)))
                    using (Shown shown = new Shown(new string[0]))
                    {
                        Main main = shown.Main;
                        // The second run shows that a new serial login works in the same process
                        // after the first connection ended in a reboot.
                        for (int run = 1; run <= 2; run++)
                        {
                            Ui.Click(main, "serialToolStripMenuItem");
                            Assert.True(Ui.WaitFor(() => Status(main, "tssSiteNumber") != ""), "logged in over the pty, connection " + run);
                            Assert.Contains(a, Status(main));
                            if (run == 1)
                            {
                                main.NtiNetConn.Con.Timeout = 1500; // the site's reboot silence outlasts it
                                Ui.Click(main, "rebootToolStripMenuItem"); // returns when the reboot window has closed
                                Assert.True(Ui.Field<ToolStripMenuItem>(main, "connectToolStripMenuItem").Visible);
                            }
                        }
                        Assert.Equal(0, otherMessages);
                        Assert.Equal(1, site.State.Reboots);
                    }
                }
                finally
                {
                    // socat is killed even when an assertion fails, so the ptys do not outlive the
                    // test.
                    socat.Kill();
                }
            }
        }
    }
}
