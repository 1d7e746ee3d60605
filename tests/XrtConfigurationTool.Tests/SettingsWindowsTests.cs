/*
 * Checks the settings windows Main opens from its menus against a test site: users, multi-site,
 * site access registration, features, date and time, status, the controller switch and the
 * properties upload. It also checks the rules that turn menu items on and off. Connect logs in and
 * waits for the cached site details, and Open clicks an item, takes the single new child window
 * and checks that Main marked it open. Dialogs answers message boxes and reports reboot status
 * windows. Each test changes the site's stored state, acts in the window, then compares the site's
 * files and Main's menus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CPFormsControlsLib.Features;
using CPFormsControlsLib.FileUpload;
using CPFormsControlsLib.MultiSite;
using CPFormsControlsLib.NtiDateTime;
using CPFormsControlsLib.Reboot;
using CPFormsControlsLib.SiteStatus;
using CPFormsControlsLib.UserReg;
using NnmMessaging;
using NnmMessaging.Connections;
using NnmMessaging.Failover;
using NnmMessaging.Features.Disconnected;
using Xunit;

namespace XrtConfigurationTool.Tests
{
    public class SettingsWindowsTests
    {
        /// <summary>
        /// Menu items are found by field name, which is the short name plus ToolStripMenuItem, e.g.
        /// users gives usersToolStripMenuItem.
        /// </summary>
        private static ToolStripMenuItem Item(Main main, string name) => Ui.Field<ToolStripMenuItem>(main, name + "ToolStripMenuItem");

        private static string Key(string key) => Translator.Lang.GetString(key);

        /// <summary>
        /// Stores the object on the site in its XML form under the given file name.
        /// </summary>
        private static void Put(SiteRunner site, string name, object data) => site.Site.State.PutFile(name, NtiNetMsg.ToXml(data));

        // Opens a window from its menu item and checks the item is marked open and a window button added.
        private static T Open<T>(Main main, string item) where T : Form
        {
            Ui.Click(main, item + "ToolStripMenuItem");
            T f = main.MdiChildren.OfType<T>().Single();
            AssertOpen(main, item, f, true);
            return f;
        }

        private static void AssertOpen(Main main, string item, Form f, bool open)
        {
            // While a window is open, its item ends with MENU_OPEN_TEXT and is disabled, and a
            // window button tagged with that form sits in the button panel; a closed window
            // reverses all three.
            Assert.Equal(open, Item(main, item).Text.EndsWith(Main.MENU_OPEN_TEXT));
            Assert.Equal(!open, Item(main, item).Enabled);
            Assert.Equal(open, Ui.Field<FlowLayoutPanel>(main, "flpWindowButtons").Controls.OfType<Button>().Any(b => b.Tag == f));
        }

        // Connects as a user would and waits until Main has read the site's details.
        private static Shown Connect(SiteRunner site)
        {
            Shown shown = new Shown(new string[0]);
            using (Session.Answers(site))
            {
                Ui.Click(shown.Main, "socketToolStripMenuItem");
                // NtiNetConn is null until a connection exists, so the ?. with == true keeps the
                // wait false instead of throwing.
                Assert.True(Ui.WaitFor(() => shown.Main.NtiNetConn?.SiteInfoCache.IsCached == true));
            }
            return shown;
        }

        // Answers message boxes with Yes or OK, keeping their texts; tells of each reboot status window.
        private static IDisposable Dialogs(List<string> texts, Action onRebootStatus = null, Action<string> onText = null)
        {
            HashSet<Form> seen = new HashSet<Form>();
            return Ui.Answer(f =>
            {
                if (f is FrmRebootStatus)
                {
                    // Each status window is reported only the first time it is met, and returning
                    // false leaves it running unanswered.
                    if (seen.Add(f))
                    {
                        onRebootStatus?.Invoke();
                    }
                    return false;
                }
                if (f.GetType().Name != "MessageBoxForm")
                {
                    return false;
                }
                // The text is recorded before pressing, so the callback can act while the box is
                // still shown.
                texts.Add(Ui.Field<string>(f, "msgbox_text"));
                onText?.Invoke(texts.Last());
                // Yes is tried first; a box without it gets OK.
                return Ui.Press(f, "Yes") || Ui.Press(f, "OK");
            });
        }

        [Fact]
        public void UsersListsRegisteredUnitsWithItsSearchMergedIntoMain()
        {
            using (SiteRunner site = new SiteRunner())
            {
                Put(site, NtiUnitRecordList.FileName, new NtiUnitRecordList
                {
                    Units = { new NtiUnitRecord { Id = 101, Name = "North gate" }, new NtiUnitRecord { Id = 102, Name = "Yard" } }
                });
                using (Shown shown = Connect(site))
                {
                    Main main = shown.Main;
                    UserRegForm ur = Open<UserRegForm>(main, "users");
                    ToolStrip strip = Ui.Field<ToolStrip>(main, "toolStrip1");
                    // The search box appears on Main's tool strip once the window has loaded its
                    // two units.
                    Assert.True(Ui.WaitFor(() => ur.ChildListUsers.Rows.Count == 2 && strip.Items.Contains(ur.ChildSearchBox)));

                    // The filter matches North gate despite the upper-case text, so only unit 101
                    // stays visible.
                    ur.ChildSearchBox.Text = "NORTH";
                    Assert.Equal(new object[] { 101 }, ur.ChildListUsers.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.Cells[0].Value));
                    // OnKeyPress is protected; calling it with Enter moves focus to the unit list.
                    typeof(ToolStripControlHost).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(ur.ChildSearchBox, new object[] { new KeyPressEventArgs('\r') });
                    Assert.True(Ui.WaitFor(() => ur.ChildListUsers.Focused));

                    ur.Close();
                    // Closing gives back the plain &Users text and takes the search box off Main's
                    // tool strip.
                    AssertOpen(main, "users", ur, false);
                    Assert.Equal("&Users", Item(main, "users").Text);
                    Assert.DoesNotContain(ur.ChildSearchBox, strip.Items.Cast<ToolStripItem>());
                }
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MultiSiteSavesTheSiteListThenRebootsOrUpdates(bool ownEntry)
        {
            using (SiteRunner site = new SiteRunner("--site-id", "3"))
            {
                Put(site, NtiSiteList.FileName, new NtiSiteList { Sites = { new NtiSiteEntry { SiteId = 3, Name = "Here", Port = 4445 } } });
                using (Shown shown = Connect(site))
                {
                    int statusWindows = 0;
                    using (Dialogs(new List<string>(), () => statusWindows++))
                    {
                        NtiMultiSiteConfigSpreadsheet ms = Open<NtiMultiSiteConfigSpreadsheet>(shown.Main, "multiSite");
                        Assert.True(Ui.WaitFor(() => ms.Data != null));
                        ms.Data.Sites.Add(new NtiSiteEntry { SiteId = 4, Name = "East" });
                        // Changing the port of the site's own entry, id 3, makes the site restart
                        // itself and the window ask for a disconnect. Keeping it at 4445 and only
                        // adding East makes the window ask for a reboot instead.
                        ms.Data.Sites[0].Port = ownEntry ? 4446 : 4445;
                        Ui.Press(ms, "Save"); // a reboot asked for, or the site restarting by itself; both wait for it

                        Assert.Equal(!ownEntry, ms.IsRebootNeeded);
                        Assert.Equal(ownEntry, ms.IsDisconnectNeeded);
                        // Either way exactly one reboot status window appears and the site
                        // restarts once.
                        Assert.Equal(1, statusWindows);
                        Assert.Equal(1, site.Site.State.Reboots);
                        Assert.Equal("East", site.Site.State.Get<NtiSiteList>(NtiSiteList.FileName).Sites[1].Name);
                    }
                }
            }
        }

        [Fact]
        public void SiteAccessShowsAndSavesPermanentRegistrations()
        {
            using (SiteRunner site = new SiteRunner())
            {
                Put(site, SiteAccessRegistrationList.FileName, new SiteAccessRegistrationList { Registrations = { new SiteAccessRegistration { UnitId = 7, SiteId = 1 } } });
                using (Shown shown = Connect(site))
                {
                    SiteAccessPermRegForm f = Open<SiteAccessPermRegForm>(shown.Main, "siteAccessPermanentRegistration");
                    // Data is filled once the site answers, so it is awaited before a registration
                    // is added.
                    Assert.True(Ui.WaitFor(() => f.Data != null));
                    f.Data.Registrations.Add(new SiteAccessRegistration { UnitId = 8, SiteId = 2 });
                    Ui.Press(f, "Save");
                    // The saved list keeps the existing unit 7 and adds 8 after it.
                    Assert.Equal(new[] { 7, 8 }, site.Site.State.Get<SiteAccessRegistrationList>(SiteAccessRegistrationList.FileName).Registrations.Select(r => r.UnitId));
                    f.Close();
                    AssertOpen(shown.Main, "siteAccessPermanentRegistration", f, false);
                }
            }
        }

        [Fact]
        public void FeaturesShowTheSiteRefuseLicencesAndStayAvailableOffline()
        {
            using (SiteRunner site = new SiteRunner("--site-id", "9", "--talkpaths", "24"))
            using (Shown shown = Connect(site))
            {
                Main main = shown.Main;
                // The talkpath quantity 24 is already in Main's device info cache from login; the
                // offline part below expects the same value.
                Assert.Contains(Ui.Field<CpDeviceInfoCache>(main, "diCache").GetLastDeviceInfo().Features, x => x.Quantity == 24); // kept at login
                FrmFeatureStatus f = Open<FrmFeatureStatus>(main, "features");
                DataGridView grid = Ui.Field<DataGridView>(f, "grid");
                Assert.True(Ui.WaitFor(() => grid.Rows.Count == 2 && (int)grid.Rows[0].Cells[2].Value == 24));
                Ui.Field<TextBox>(f, "txtLicence").Text = "ABCD-1234";
                Ui.Press(f, "Apply");
                // The site turns the licence down; the window reports this and needs no
                // disconnect.
                Assert.StartsWith("Licence refused", Ui.Field<Label>(f, "lblStatus").Text);
                Assert.False(f.IsDisconnectRequired);
                f.Close();
                AssertOpen(main, "features", f, false);

                // Any dialog raised by disconnecting is answered Yes, and the connect item showing
                // again marks the link as down.
                using (Ui.Answer(x => Ui.Press(x, "Yes")))
                {
                    Ui.Click(main, "disconnectToolStripMenuItem1");
                    Assert.True(Ui.WaitFor(() => Item(main, "connect").Visible));
                }
                f = Open<FrmFeatureStatus>(main, "features");
                grid = Ui.Field<DataGridView>(f, "grid");
                // Offline the window shows the same two rows, and the site label begins with site
                // id 9.
                Assert.True(Ui.WaitFor(() => grid.Rows.Count == 2 && (int)grid.Rows[0].Cells[2].Value == 24));
                Assert.StartsWith("9 ", Ui.Field<Label>(f, "lblSite").Text);
            }
        }

        [Fact]
        public void DateTimeShowsTheSiteClockAndSetsIt()
        {
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Connect(site))
            {
                // The site's clock is set one day ahead, so the picker should show now plus one
                // day, within a minute.
                site.Site.State.ClockOffsetTicks = TimeSpan.FromDays(1).Ticks;
                int statusWindows = 0;
                using (Dialogs(new List<string>(), () => statusWindows++))
                {
                    DateTimeForm tz = Open<DateTimeForm>(shown.Main, "dateTime");
                    DateTimePicker picker = Ui.Field<DateTimePicker>(tz, "picker");
                    Assert.True(Ui.WaitFor(() => Math.Abs((picker.Value - DateTime.Now.AddDays(1)).TotalMinutes) < 1));
                    picker.Value = DateTime.Now.AddDays(-2);
                    Ui.Press(tz, "Set");
                    Assert.True(tz.DisconnectNeeded);
                    Assert.Equal(1, statusWindows);
                }
                // Setting the picker two days back moves the site's offset to about minus two
                // days; the 0.01-day margin allows for the time the test takes.
                Assert.InRange(TimeSpan.FromTicks(site.Site.State.ClockOffsetTicks).TotalDays, -2.01, -1.99);
            }
        }

        [Fact]
        public void StatusShowsTheSiteDetails()
        {
            using (SiteRunner site = new SiteRunner("--site-id", "17", "--role", "SecondaryController"))
            using (Shown shown = Connect(site))
            {
                NtiSiteStatus ss = Open<NtiSiteStatus>(shown.Main, "status");
                Label info = Ui.Field<Label>(ss, "lblInfo");
                // The info label fills once the site answers; the site number, build version and
                // secondary role all appear in it.
                Assert.True(Ui.WaitFor(() => info.Text.Contains("Site number: 17")));
                Assert.Contains(site.Site.State.BuildVersion, info.Text);
                Assert.Contains("Secondary", info.Text);
                ss.Close();
                AssertOpen(shown.Main, "status", ss, false);
            }
        }

        [Theory]
        [InlineData("ack", "@Main_KEY_76")]
        [InlineData("nak", "@Main_KEY_82")]
        [InlineData("none", "@Main_KEY_84")]
        public void SwitchAsksByRoleAndFollowsTheSiteAnswer(string answer, string resultKey)
        {
            using (SiteRunner site = new SiteRunner("--role", "PrimaryController"))
            using (Shown shown = Connect(site))
            {
                Main main = shown.Main;
                // A primary controller gets the switch item text of @Main_KEY_64.
                Assert.Equal(Key("@Main_KEY_64"), Item(main, "switchTo").Text);
                if (answer == "nak")
                {
                    // With its role cleared beforehand, the site answers the switch with a
                    // refusal.
                    site.Site.State.Role = FailoverRole.None;
                }
                List<string> texts = new List<string>();
                bool linkUpWhileTold = false;
                using (Dialogs(texts, onText: t =>
                {
                    // In the none case the site is stopped as soon as the @Main_KEY_69 box shows,
                    // so no answer ever comes.
                    if (answer == "none" && t.StartsWith(Key("@Main_KEY_69")))
                    {
                        site.Site.Stop();
                    }
                    if (t.StartsWith(Key("@Main_KEY_76")))
                    {
                        Thread.Sleep(500); // the site leaves the link to the tool, which closes it after this message
                        linkUpWhileTold = main.NtiNetConn.Con != null;
                    }
                }))
                {
                    Ui.Click(main, "switchToToolStripMenuItem");
                    Assert.True(Ui.WaitFor(() => texts.Any(t => t.StartsWith(Key(resultKey)))));
                }
                // In every case the first box contains the @Main_KEY_70 text.
                Assert.Contains(Key("@Main_KEY_70"), texts[0]);
                // Only an accepted switch changes the role to secondary; a refused one leaves the
                // cleared role, and a lost site stays primary.
                Assert.Equal(answer == "ack" ? FailoverRole.SecondaryController : answer == "nak" ? FailoverRole.None : FailoverRole.PrimaryController, site.Site.State.Role);
                Assert.Equal(answer == "ack", linkUpWhileTold);
                // The link is still up afterwards only after a refusal.
                Assert.Equal(answer == "nak", main.NtiNetConn.Con != null);
                if (answer == "ack")
                {
                    // Main closed the link itself; its loss handler reset it, with its own message
                    Assert.True(Item(main, "connect").Visible);
                    Assert.Equal(Key("@Main_KEY_28"), Ui.Field<ToolStripStatusLabel>(main, "tssStatus").Text);
                    Assert.Equal(Key("@Main_KEY_26"), texts.Last());
                }
                else
                {
                    // In the other cases the settings item stays enabled.
                    Assert.True(Item(main, "settings").Enabled);
                }
            }
        }

        [Fact]
        public void PropertiesChangeFileReachesTheSiteWithTheMenusOffWhileOpenItemsStayOff()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "rtp.port=5004\n");
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Connect(site))
            {
                Main main = shown.Main;
                Open<DateTimeForm>(main, "dateTime");
                NtiPropertiesFileUpload up = Open<NtiPropertiesFileUpload>(main, "xRTPropertiesChangeFile");
                up.Close(); // nothing sent: the menus come back, but not the item of a window still open
                // The date and time window is still open, so its item stays disabled while the
                // others are back.
                Assert.False(Item(main, "dateTime").Enabled);
                Assert.True(Item(main, "users").Enabled && Item(main, "xRTPropertiesChangeFile").Enabled);

                bool? menusOn = null;
                // The callback records whether the settings menu was on at the moment the reboot
                // status window appeared.
                using (Dialogs(new List<string>(), () => menusOn = Item(main, "settings").Enabled))
                {
                    up = Open<NtiPropertiesFileUpload>(main, "xRTPropertiesChangeFile");
                    Ui.Field<TextBox>(up, "txtFile").Text = path;
                    Ui.Press(up, "Upload");
                }
                Assert.True(up.IsRebootRequired);
                // The menus were off while the site was rebooting after the upload.
                Assert.False(menusOn);
                // The site stores the file's exact text as its properties file.
                Assert.Equal("rtp.port=5004\n", site.Site.State.GetFile(NtiConfigurationManager.XrtPropertiesFile));
            }
            // The temporary file is removed only after the site and window are disposed.
            File.Delete(path);
        }

        [Theory]
        [InlineData("--role PrimaryController --failover-state Inactive", "users- multiSite- siteAccessPermanentRegistration- status- switchTo- dateTime+ features+ reboot+")]
        [InlineData("--role PrimaryController", "users+ multiSite+ siteAccessPermanentRegistration+ status+ switchTo+ dateTime+ features+")]
        [InlineData("--protocol 0", "siteAccessPermanentRegistration- switchTo- users+ multiSite+ status+ dateTime+ features+")]
        [InlineData("--nti-version 1099511627776", "features-")]
        public void MenuRulesFollowTheSite(string options, string items)
        {
            using (SiteRunner site = new SiteRunner(options.Split(' ')))
            using (Shown shown = Connect(site))
            {
                // Each entry ends in + for an item that must be enabled or - for one that must be
                // disabled. The sign is trimmed off to get the item name, and the whole entry
                // serves as the failure message.
                foreach (string item in items.Split(' '))
                {
                    Assert.True(Item(shown.Main, item.TrimEnd('+', '-')).Enabled == item.EndsWith("+"), item);
                }
            }
        }

        [Theory]
        [InlineData(RebootFlags.PENDING_REBOOT, true)]
        [InlineData(RebootFlags.REBOOT, false)]
        public void ClosedWindowGivesItsItemBackUnlessTheSiteIsRebooting(RebootFlags state, bool enabledAfter)
        {
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Connect(site))
            {
                Main main = shown.Main;
                UserRegForm ur = Open<UserRegForm>(main, "users");
                site.Site.State.RebootState = state;
                // The new reboot state is awaited in Main's cache so that Main knows it before the
                // window is closed.
                Assert.True(Ui.WaitFor(() => main.NtiNetConn.CachedRebootState.RebootState == state));
                // With a pending reboot the test closes the window itself; during a reboot Main
                // closes it unasked, as the wait's message says.
                if (state == RebootFlags.PENDING_REBOOT)
                {
                    ur.Close();
                }
                Assert.True(Ui.WaitFor(() => !main.MdiChildren.Contains(ur)), "closed, by force while rebooting");
                Assert.Equal("&Users", Item(main, "users").Text);
                // In both cases the open marker is gone, but the item is enabled again only when
                // the site is not rebooting.
                Assert.Equal(enabledAfter, Item(main, "users").Enabled);
            }
        }
    }
}
