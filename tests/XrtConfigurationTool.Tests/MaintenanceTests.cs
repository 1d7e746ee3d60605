/*
 * Drives Main against a running test site through the maintenance menus: reboot, configuration,
 * network settings and firmware upgrade. Each test connects through Connected and answers every
 * dialog with AnswerYes. It then saves or uploads something, reads back what the site stored, and
 * ends with AssertRestartedQuietly. That check expects exactly one site reboot and Main back in
 * its disconnected state with no extra message box. The otherMessages counter is shared between
 * AnswerYes and AssertRestartedQuietly within one test instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CPFormsControlsLib.Failover;
using NnmMessaging;
using NnmMessaging.Adcc;
using NnmMessaging.Connections;
using NnmMessaging.Util;
using XrtConfigurationTool.Config;
using XrtConfigurationTool.Firmware;
using Xunit;

namespace XrtConfigurationTool.Tests
{
    public class MaintenanceTests
    {
        private const string Mask = "255.255.255.0";

        /// <summary>
        /// Counts message boxes answered with OK instead of Yes; xUnit builds a new class instance
        /// per test, so it starts at zero each time.
        /// </summary>
        private int otherMessages;

        /// <summary>Answers questions with Yes and counts any other message box (such as "connection lost").</summary>
        private IDisposable AnswerYes()
        {
            // A Yes button is tried first. Only when there is none does a form whose type name
            // contains MessageBox get OK pressed, and the count rises only if that press
            // succeeded. The pre-increment keeps the last term true, so the box counts as handled.
            return Ui.Answer(f => Ui.Press(f, "Yes") || (f.GetType().Name.Contains("MessageBox") && Ui.Press(f, "OK") && ++otherMessages > 0));
        }

        private static Shown Connected(SiteRunner site, params string[] args)
        {
            Shown shown = new Shown(args);
            using (Session.Answers(site))
            {
                Ui.Click(shown.Main, "socketToolStripMenuItem");
                // The site number label fills only once Main has read the site's details, so a
                // non-empty text marks the connection as ready before the dialog answers are
                // released.
                Assert.True(Ui.WaitFor(() => Ui.Field<ToolStripStatusLabel>(shown.Main, "tssSiteNumber").Text != ""));
            }
            return shown;
        }

        /// <summary>The site restarted once and Main lost the link without its connection-lost message.</summary>
        private void AssertRestartedQuietly(SiteRunner site, Main main)
        {
            Assert.True(Ui.WaitFor(() => Ui.Field<ToolStripMenuItem>(main, "connectToolStripMenuItem").Visible));
            // A bounded wait that gives a late connection-lost box time to appear and be counted;
            // its result is ignored because the expected outcome is that nothing arrived.
            Ui.WaitFor(() => otherMessages > 0, 1000);
            Assert.Equal(0, otherMessages);
            Assert.Equal(1, site.Site.State.Reboots);
        }

        [Fact]
        public void RebootReachesSite()
        {
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Connected(site))
            using (AnswerYes())
            {
                Ui.Click(shown.Main, "rebootToolStripMenuItem");
                Assert.Contains(site.Site.State.Events, e => e.EndsWith("Reboot requested by admin"));
                AssertRestartedQuietly(site, shown.Main);
            }
        }

        [Theory]
        [InlineData(false)] // a general value: the site waits for a reboot, which Main then asks for
        [InlineData(true)] // an RTP value: the site restarts itself to apply it
        public void ConfigurationSavedIsOnSiteAndOutOfRangeIsRefused(bool advanced)
        {
            using (SiteRunner site = new SiteRunner("--talkpaths", "8"))
            using (Shown shown = Connected(site, advanced ? new[] { "-ENABLEADVANCEDCONFIGTAB" } : new string[0]))
            using (AnswerYes())
            {
                Ui.Click(shown.Main, "configurationToolStripMenuItem");
                XrtConfigForm cf = shown.Main.MdiChildren.OfType<XrtConfigForm>().Single();
                TextBox talkpaths = Ui.Field<TextBox>(cf, "txtMaxTalkpaths");
                Assert.True(Ui.WaitFor(() => talkpaths.Text == "8"));
                // The advanced argument adds a second tab page to the configuration window.
                Assert.Equal(advanced ? 2 : 1, Ui.All(cf).OfType<TabPage>().Count());
                // Nine exceeds the eight talkpaths the site was started with, so Save must flag
                // the field and send nothing to the site.
                talkpaths.Text = "9";
                Ui.Press(cf, "Save");
                Assert.NotEqual("", Ui.Field<ErrorProvider>(cf, "errProv").GetError(talkpaths));
                Assert.DoesNotContain(site.Site.State.Events, e => e.Contains("Saved"));

                talkpaths.Text = "4";
                // The RTP base port is filled in both cases, but the saved value shows it reaches
                // the site only when the advanced tab is shown; otherwise the site keeps 5000.
                Ui.Field<TextBox>(cf, "txtRtpBasePort").Text = "6000";
                Ui.Press(cf, "Save");
                Assert.Equal(advanced, cf.IsDisconnectNeeded);
                Assert.Equal(!advanced, cf.IsManualResetNeeded);
                AdccConfiguration saved = site.Site.State.Get<AdccConfiguration>(NtiConfigurationManager.XrtConfigFile);
                Assert.Equal(4, saved.MaxTalkpaths);
                Assert.Equal(advanced ? 6000 : 5000, saved.RtpBasePort);
                AssertRestartedQuietly(site, shown.Main);
            }
        }

        [Theory]
        [InlineData(false)] // FrmControllerIpAddress
        [InlineData(true)] // XrtNtiNetConfigForm
        public void NetworkSettingsSavedReachSiteAndSetDisconnect(bool before15)
        {
            using (SiteRunner site = new SiteRunner(before15 ? new[] { "--nti-version", NtiVersion.Of(1, 4).ToString() } : new string[0]))
            using (Shown shown = Connected(site))
            using (AnswerYes())
            {
                Ui.Click(shown.Main, "settingsToolStripMenuItem1");
                Form form = shown.Main.MdiChildren.Single();
                Assert.Equal(before15, form is XrtNtiNetConfigForm);
                // Sites from 1.5 on give FrmControllerIpAddress, whose data object is edited once
                // it has loaded. The 1.4 site gives XrtNtiNetConfigForm, whose mask box is filled
                // once the site's current value appears.
                if (form is FrmControllerIpAddress ip)
                {
                    Assert.True(Ui.WaitFor(() => ip.Data != null));
                    ip.Data.SubnetMask = Mask;
                }
                else
                {
                    TextBox mask = Ui.Field<TextBox>(form, "txtSubnetMask");
                    Assert.True(Ui.WaitFor(() => mask.Text != ""));
                    mask.Text = Mask;
                }
                Ui.Press(form, "Save");
                // The form's private disconnect flag must be set by the save, marking that Main
                // has to drop the link.
                Assert.True(Ui.Field<bool>(form, "disconnect"));
                Assert.Equal(Mask, site.Site.State.Get<NtiNetworkSettings>(NtiNetworkSettings.FileName).SubnetMask);
                AssertRestartedQuietly(site, shown.Main);
            }
        }

        [Fact]
        public void FirmwareFileReachesSiteWithNameAndSize()
        {
            string file = Path.Combine(Path.GetTempPath(), "xrt-firmware-test.bin");
            // A 40000-byte file of zeros; on the site only its name without the folder and its
            // length are checked.
            File.WriteAllBytes(file, new byte[40000]);
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Connected(site))
            using (AnswerYes())
            {
                Ui.Click(shown.Main, "firmwareToolStripMenuItem");
                XrtFirmwareForm ff = shown.Main.MdiChildren.OfType<XrtFirmwareForm>().Single();
                Ui.Field<TextBox>(ff, "txtFile").Text = file;
                Ui.Press(ff, "Upgrade");
                NtiFirmwareImage image = site.Site.State.Get<NtiFirmwareImage>(NtiFirmwareImage.FileName);
                Assert.Equal("xrt-firmware-test.bin", image.Name);
                Assert.Equal(40000, image.Size);
                AssertRestartedQuietly(site, shown.Main);
            }
        }
    }
}
