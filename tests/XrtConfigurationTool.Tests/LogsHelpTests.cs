/*
 * Covers Main's event log, alert and alarm windows, window buttons, help, language choice, About
 * box and two time helpers. Tests that touch the user's settings file or chosen language wrap
 * themselves in SavedSettings so both are put back afterwards. Log and alert tests seed the site's
 * state first, open the window from its menu item, and compare what it shows or saves with the
 * site's files and events. The language test also runs the program's own entry point to read the
 * culture it picks at start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CPFormsControlsLib;
using CPFormsControlsLib.AlertsAlarms;
using CPFormsControlsLib.EventLogViewer;
using CPFormsControlsLib.Language;
using NnmMessaging;
using Xunit;

namespace XrtConfigurationTool.Tests
{
    public class LogsHelpTests
    {
        /// <summary>Puts the user's settings file and chosen language back as they were.</summary>
        private sealed class SavedSettings : IDisposable
        {
            /// <summary>
            /// Field initialisers run before the constructor body, so the culture is captured at
            /// construction, alongside the file bytes.
            /// </summary>
            private readonly string path = CommonPaths.CurrentUserSettingsPath;
            private readonly byte[] content;
            private readonly CultureInfo culture = XrtCurrentUserSettings.Instance.LangSelMgr.SelectedCulture;

            public SavedSettings()
            {
                // null marks a settings file that did not exist, which Dispose then deletes rather
                // than rewrites.
                content = File.Exists(path) ? File.ReadAllBytes(path) : null;
            }

            public void Dispose()
            {
                XrtCurrentUserSettings.Instance.LangSelMgr.SelectedCulture = culture;
                if (content == null)
                {
                    File.Delete(path);
                }
                else
                {
                    File.WriteAllBytes(path, content);
                }
            }
        }

        [Theory]
        [InlineData(1108101562368UL, 3)]                       // 1.2: the one-file log
        [InlineData(XrtSite.Site.MultiFileLogVersion, 120)]   // the first multi-file version: three files
        public void EventLogsShowAndSaveTheSiteLog(ulong ntiVersion, int events)
        {
            using (SiteRunner site = new SiteRunner("--nti-version", ntiVersion.ToString()))
            {
                // Events are logged before connecting; the login adds its own "Login of admin"
                // event after them.
                for (int i = 0; i < events; i++)
                {
                    site.Site.State.Log("Test event " + i);
                }
                using (Shown shown = Session.ConnectedMain(site))
                {
                    Ui.Click(shown.Main, "eventLogsToolStripMenuItem");
                    EventViewerDatabound ev = shown.Main.MdiChildren.OfType<EventViewerDatabound>().Single();
                    Label status = Ui.Field<Label>(ev, "lblStatus");
                    // The viewer reports "saved to " and the file path when done; the status text
                    // becomes the failure message if it never does.
                    Assert.True(Ui.WaitFor(() => status.Text.Contains("saved to ")), status.Text);
                    string[] expected = site.Site.State.Events.ToArray();
                    List<EventLogEntry> rows = (List<EventLogEntry>)Ui.Field<DataGridView>(ev, "grid").DataSource;
                    // Each event line starts with a yyyy-MM-dd HH:mm:ss timestamp (19 characters)
                    // and a space, so Substring(20) leaves the text the grid shows.
                    Assert.Equal(expected.Select(l => l.Substring(20)), rows.Select(r => r.Event));
                    Assert.Contains(rows, r => r.Event == "Login of admin" && r.Time.HasValue);
                    // The path follows the 9 characters of "saved to ".
                    string file = status.Text.Substring(status.Text.IndexOf("saved to ") + 9);
                    // The saved file holds the full lines, timestamps included, in the site's
                    // order.
                    Assert.Equal(expected, File.ReadAllLines(file));
                    File.Delete(file);
                    ev.Close();
                    Assert.True(Ui.Field<ToolStripMenuItem>(shown.Main, "eventLogsToolStripMenuItem").Enabled);
                }
            }
        }

        /// <summary>
        /// Each row gives the menu item, the site file its window reads and writes, and the object
        /// stored there beforehand.
        /// </summary>
        public static IEnumerable<object[]> AlertWindows()
        {
            yield return new object[] { "alertsAlarmsManagementToolStripMenuItem", "alerts.management",
                new AlertAlarmSettings { AlarmsEnabled = true, Rules = { new AlertAlarmRule { Condition = "Link lost", Level = AlertAlarmLevel.Alarm } } } };
            yield return new object[] { "alertNotificationsToolStripMenuItem", "alerts.notifications",
                new AlertNotificationSettings { Recipients = { new AlertRecipient { Name = "Ops", EmailAddress = "ops@site.test", SendAlarms = true } } } };
            yield return new object[] { "smtpSetupToolStripMenuItem", "alerts.smtp", new SmtpSettings { Server = "mail.site.test", Port = 587 } };
        }

        [Theory]
        [MemberData(nameof(AlertWindows))]
        public void AlertAlarmWindowsReadAndSaveTheirSiteFile(string item, string file, object stored)
        {
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Session.ConnectedMain(site))
            {
                site.Site.State.PutFile(file, NtiNetMsg.ToXml(stored));
                Ui.Click(shown.Main, item);
                Form f = shown.Main.MdiChildren.Single();
                // Each alert window exposes a public Data property, read through reflection
                // because the three window types differ.
                Func<object> data = () => f.GetType().GetProperty("Data").GetValue(f);
                Assert.True(Ui.WaitFor(() => data() != null));
                Assert.Equal(NtiNetMsg.ToXml(stored), NtiNetMsg.ToXml(data()));
                // The site file is replaced after loading, so the check below shows that Save
                // writes the window's data over it instead of keeping the site's copy.
                site.Site.State.PutFile(file, "<changed elsewhere/>");
                Ui.Press(f, "Save");
                Assert.Equal(NtiNetMsg.ToXml(data()), site.Site.State.GetFile(file));
                Assert.Contains(site.Site.State.Events, e => e.EndsWith("Saved " + file));
                // The menu item stays disabled while its window is open.
                Assert.False(Ui.Field<ToolStripMenuItem>(shown.Main, item).Enabled);
                f.Close();
                Assert.True(Ui.Field<ToolStripMenuItem>(shown.Main, item).Enabled);
            }
        }

        /// <summary>
        /// The 1.2 site and an inactive primary controller both leave the Alerts and Alarms menu
        /// disabled; the default site enables it.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false, "--nti-version", "1108101562368")]   // 1.2: no 1.5 features
        [InlineData(false, "--role", "PrimaryController", "--failover-state", "Inactive")]
        public void AlertsAlarmsMenuFollowsTheSite(bool enabled, params string[] options)
        {
            using (SiteRunner site = new SiteRunner(options))
            using (Shown shown = Session.ConnectedMain(site))
            {
                Assert.Equal(enabled, Ui.Field<ToolStripMenuItem>(shown.Main, "alertsAlarmsToolStripMenuItem").Enabled);
            }
        }

        /// <summary>A child window shown the way the stand-in windows show under Mono (see EventViewerDatabound).</summary>
        private sealed class Child : Form
        {
            /// <summary>
            /// Shown without taking activation, so making it active is left to the window button.
            /// </summary>
            protected override bool ShowWithoutActivation => true;
        }

        [Theory]
        [InlineData("Backup & Restore", "Backup && Restore")]
        [InlineData("A&B&C", "A&&B&C")]
        [InlineData("Event Log", "Event Log")]
        public void WindowButtonDoublesTheFirstAmpersandAndRestoresItsWindow(string title, string text)
        {
            using (Shown shown = new Shown(new string[0]))
            {
                Form child = new Child { Text = title, MdiParent = shown.Main, Controls = { new TextBox() } };
                child.Show();
                child.WindowState = FormWindowState.Minimized;
                // Only the first ampersand of the title is doubled, so A&B&C gives A&&B&C.
                Button b = shown.Main.AddWindowButton(child);
                // Showing another child after the minimized one means it is no longer active when
                // its button is clicked.
                new Form { MdiParent = shown.Main }.Show();
                Assert.Equal(text, b.Text);
                b.PerformClick();
                Assert.Equal(FormWindowState.Normal, child.WindowState);
                Assert.Same(child, shown.Main.ActiveMdiChild);
            }
        }

        [Theory]
        [InlineData("en", "en")]
        [InlineData("pt-BR", "pt")]
        public void HelpContentsLooksUnderTheSelectedLanguage(string culture, string folder)
        {
            using (new SavedSettings())
            using (Shown shown = new Shown(new string[0]))
            {
                XrtCurrentUserSettings.Instance.LangSelMgr.SelectedCulture = CultureInfo.GetCultureInfo(culture);
                // Built from ProgramData's Help Files/XRT folder and the language folder; the file
                // must be missing so the not-found message appears.
                string expected = Path.Combine(CommonPaths.ProgramDataPath, "Help Files", "XRT", folder, "index.html");
                Assert.False(File.Exists(expected));
                string told = null;
                // The message box's text is read from its msgbox_text field.
                using (Ui.Answer(f => (told = Ui.Field<string>(f, "msgbox_text")) != null && Ui.Press(f, "OK")))
                {
                    Ui.Click(shown.Main, "contentsToolStripMenuItem");
                }
                Assert.Equal("The help file could not be found: " + expected, told);
            }
        }

        [Fact]
        public void LanguageChoiceIsSavedAndReadAtTheNextStart()
        {
            string pack = Path.Combine(CommonPaths.LangPackPath, "fr");
            // made is what the finally block deletes: the whole language-pack folder if it did not
            // exist, only fr if just that was missing, and nothing if both were already there.
            string made = Directory.Exists(CommonPaths.LangPackPath) ? Directory.Exists(pack) ? null : pack : CommonPaths.LangPackPath;
            Directory.CreateDirectory(pack);
            try
            {
                using (new SavedSettings())
                using (Shown shown = new Shown(new string[0]))
                {
                    XrtCurrentUserSettings.Instance.LangSelMgr.SelectedCulture = CultureInfo.GetCultureInfo("en");
                    Ui.Click(shown.Main, "languageToolStripMenuItem");
                    LanguageSelectorForm lf = shown.Main.MdiChildren.OfType<LanguageSelectorForm>().Single();
                    ListBox list = Ui.Field<ListBox>(lf, "lstLanguages");
                    Assert.Contains("en", list.Items.Cast<CultureInfo>().Select(c => c.Name));
                    list.SelectedItem = list.Items.Cast<CultureInfo>().Single(c => c.Name == "fr");
                    Ui.Press(lf, "OK");
                    Assert.True(Ui.WaitFor(() => Ui.Field<ToolStripMenuItem>(shown.Main, "languageToolStripMenuItem").Enabled));
                    // A new manager reading the same settings and pack paths reads the choice as
                    // the next start would.
                    LanguageSelectionManager nextStart = new LanguageSelectionManager(CommonPaths.CurrentUserSettingsPath, CommonPaths.LangPackPath);
                    Assert.Equal("fr", nextStart.SelectedCulture.Name);
                    Assert.Equal("fr", UiCultureAtStart());
                }
            }
            finally
            {
                if (made != null)
                {
                    Directory.Delete(made, true);
                }
            }
        }

        /// <summary>Starts the program as it starts, and reads the UI thread's culture once its window is up.</summary>
        private static string UiCultureAtStart()
        {
            // The thread's cultures and the process defaults are saved so that whatever
            // Program.Main sets is undone afterwards.
            Thread thread = Thread.CurrentThread;
            CultureInfo[] before = { thread.CurrentCulture, thread.CurrentUICulture, CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture };
            string culture = null;
            // Mains already open are left out, so the timer closes only the one Program.Main
            // creates.
            Main[] open = Application.OpenForms.OfType<Main>().ToArray();
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // A Windows Forms timer ticks on this thread's message loop, so it fires while
                // Program.Main's window runs; it records the UI culture, then closes the new Main,
                // which ends the call below.
                closer.Tick += (s, e) =>
                {
                    foreach (Main main in Application.OpenForms.OfType<Main>().Except(open).ToArray())
                    {
                        culture = thread.CurrentUICulture.Name;
                        main.Close();
                    }
                };
                closer.Start();
                try
                {
                    // Program.Main is private and static, so it is found by reflection and called
                    // with no arguments, as a plain start.
                    typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
                }
                finally
                {
                    thread.CurrentCulture = before[0];
                    thread.CurrentUICulture = before[1];
                    CultureInfo.DefaultThreadCurrentCulture = before[2];
                    CultureInfo.DefaultThreadCurrentUICulture = before[3];
                }
            }
            return culture;
        }

        [Fact]
        public void AboutShowsProductNameAndVersion()
        {
            using (Shown shown = new Shown(new string[0]))
            {
                string texts = null;
                // Joins the text of every label in the About box with newlines before pressing OK.
                using (Ui.Answer(f => f is AboutForm && (texts = string.Join("\n", Ui.All(f).OfType<Label>().Select(l => l.Text))) != null && Ui.Press(f, "OK")))
                {
                    Ui.Click(shown.Main, "aboutToolStripMenuItem");
                }
                Assert.Contains("XRT Configuration Tool", texts);
                Assert.Contains(Main.VERSION, texts);
                // After the box closes, Main's af field no longer refers to it.
                Assert.Null(Ui.Field<AboutForm>(shown.Main, "af"));
            }
        }

        [Fact]
        public void JavaTimeIsMillisecondsSinceTheEpochInUtc()
        {
            // 1,700,000,000,000 ms is 1,700,000,000 s after the epoch; the result must be UTC so
            // the string does not depend on the local time zone.
            DateTime t = Main.JavaTimeToDateTime(1700000000000L);
            Assert.Equal(DateTimeKind.Utc, t.Kind);
            Assert.Equal("2023-11-14 22:13:20", t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 125 s is 2 min 5 s, and 3725 s is 3600 + 120 + 5, that is 1 h 2 min 5 s; leading units
        /// that are zero are left out.
        /// </summary>
        [Theory]
        [InlineData(5, "5 s")]
        [InlineData(125, "2 min 5 s")]
        [InlineData(3725, "1 h 2 min 5 s")]
        [InlineData(-5, "-5 s")]
        public void ElapsedSecondsShowHoursAndMinutesOnlyWhenThere(int sec, string text)
        {
            Assert.Equal(text, Main.GetElapsedTimeString(sec));
            // The millisecond overload gets the same seconds plus 999 ms when not negative, so it
            // must drop leftover milliseconds rather than round: 5999 ms still shows "5 s", and
            // -5000 ms shows "-5 s".
            Assert.Equal(text, Main.GetElapsedTimeString(sec * 1000L + (sec < 0 ? 0 : 999)));
        }
    }
}
