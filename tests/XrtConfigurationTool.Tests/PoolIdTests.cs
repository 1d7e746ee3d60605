/*
 * Exercises the pool ID window, XrtUserIdConfig, against a test site whose user file SiteWith
 * prepares. Tests open the window through Open, which waits until the list has all eight columns
 * and the busy cursor is gone. They act through the window's private fields via F and answer
 * message boxes chosen by translated text through Reply. Results are checked twice: Stored reads
 * the user file back from the site, and Rows reads what the list shows, so a save must reach both.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CPFormsControlsLib.Reboot;
using NnmMessaging;
using NnmMessaging.Adcc;
using NnmMessaging.Connections;
using NnmMessaging.Util;
using XrtConfigurationTool.Config;
using Xunit;

namespace XrtConfigurationTool.Tests
{
    public class PoolIdTests
    {
        /// <summary>
        /// Builds a site whose I18N user file holds one user per name:max pair, numbered from 0.
        /// The default gives Alpha with id 0, four talkpaths, groups 1-3 and billing on, and Bravo
        /// with id 1, two talkpaths and neither.
        /// </summary>
        private static SiteRunner SiteWith(string users = "Alpha:4,Bravo:2")
        {
            SiteRunner site = new SiteRunner();
            EchoUserFileI18N file = new EchoUserFileI18N();
            file.EchoUserList.AddRange(users.Split(',').Select((u, i) => new EchoUserI18N
                { Id = i, Username = u.Split(':')[0], MaxTalkpaths = int.Parse(u.Split(':')[1]), UserPassword = "secret", GroupTalkpaths = i == 0 ? "1-3" : "", IsBillingEnabled = i == 0 }));
            site.Site.State.PutFile(NtiConfigurationManager.I18NClientsFile, NtiNetMsg.ToXml(file));
            return site;
        }

        private static string Stored(SiteRunner site, bool legacy = false)
        {
            NtiList<EchoUserLegacy> l = legacy ? site.Site.State.Get<EchoUserFileLegacy>(NtiConfigurationManager.LegacyClientsFile).EchoUserList : null;
            // With legacy unset, l stays null and the ?? falls through to the I18N file. Each user
            // becomes id:name:max:groups, so the default site reads 0:Alpha:4:1-3,1:Bravo:2: with
            // an empty group for Bravo.
            return string.Join(",", (l ?? site.Site.State.Get<EchoUserFileI18N>(NtiConfigurationManager.I18NClientsFile).EchoUserList.Cast<EchoUser>())
                .Select(u => u.Id + ":" + u.Username + ":" + u.MaxTalkpaths + ":" + u.GroupTalkpaths));
        }

        private static XrtUserIdConfig Open(Main main)
        {
            Ui.Click(main, "poolIDConfigurationToolStripMenuItem");
            XrtUserIdConfig w = null;
            // The assignment inside the lambda keeps the window that satisfied the wait, so it can
            // be returned.
            Assert.True(Ui.WaitFor(() => (w = main.MdiChildren.OfType<XrtUserIdConfig>().FirstOrDefault()) != null
                && F<ListView>(w, "lstUser").Columns.Count == 8 && w.Cursor == Cursors.Default), "pool ID window loaded");
            return w;
        }

        private static T F<T>(XrtUserIdConfig w, string name)
        {
            return Ui.Field<T>(w, name);
        }

        private static string[] Rows(XrtUserIdConfig w)
        {
            // Each row's cell texts are joined by a bar, e.g. Alpha|4|True|False|False|False|1-3|
            // for the default first user.
            return F<ListView>(w, "lstUser").Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        private static string Lang(string key)
        {
            // Keys already starting with @ are looked up as they are; bare keys get the
            // XrtUserIdConfig prefix, so KEY_6 becomes @XrtUserIdConfig_KEY_6.
            return CPFormsControlsLib.Translator.Lang.GetString(key.StartsWith("@") ? key : "@XrtUserIdConfig_" + key);
        }

        /// <summary>Answers the message box showing the key's text (KEY_n: of XrtUserIdConfig) with the button; counts in seen.</summary>
        private static IDisposable Reply(string key, string button, int[] seen = null)
        {
            string text = Lang(key);
            // Only a MessageBoxForm with exactly this text is answered, which leaves other boxes
            // to other handlers. The count rises only after the button was pressed, and the
            // pre-increment keeps the whole condition true.
            return Ui.Answer(f => f.GetType().Name == "MessageBoxForm" && Ui.Field<string>(f, "msgbox_text") == text && Ui.Press(f, button) && (seen == null || ++seen[0] > 0));
        }

        private static void Fill(XrtUserIdConfig w, string name, string pw, string max, string field = null, string value = null)
        {
            F<TextBox>(w, "txtUsername").Text = name;
            // The chained assignment gives the password and its confirmation the same text, so the
            // match check passes unless a test overrides one of them.
            F<TextBox>(w, "txtUserPassword").Text = F<TextBox>(w, "txtConfirmedPw").Text = pw;
            F<TextBox>(w, "txtMaxTalkpaths").Text = max;
            if (field != null)
            {
                F<TextBox>(w, field).Text = value;
            }
        }

        [Fact]
        public void SiteUsersAreListedFirstShown()
        {
            using (SiteRunner site = SiteWith())
            using (Shown shown = Session.ConnectedMain(site))
            {
                // While the site holds back its answer, the shown window waits with New off.
                lock (site.Site.State)
                {
                    Ui.Click(shown.Main, "poolIDConfigurationToolStripMenuItem");
                    XrtUserIdConfig loading = shown.Main.MdiChildren.OfType<XrtUserIdConfig>().Single();
                    Assert.True(Ui.WaitFor(() => loading.Cursor == Cursors.WaitCursor && !F<Button>(loading, "btnNew").Enabled, 5000));
                }
                // Once the lock is released, Open waits for the loaded list, and the first user's
                // id and name fill the edit fields.
                XrtUserIdConfig w = Open(shown.Main);
                Assert.True(F<Button>(w, "btnNew").Enabled);
                Assert.Equal(new[] { "Alpha|4|True|False|False|False|1-3|", "Bravo|2|False|False|False|False||" }, Rows(w));
                Assert.Equal("0 Alpha", F<TextBox>(w, "txtUserId").Text + " " + F<TextBox>(w, "txtUsername").Text);
            }
        }

        [Theory]
        [InlineData("14")]
        [InlineData("3")]
        public void NewUserSavedReachesTheSiteWithRangesNormalised(string protocol)
        {
            using (SiteRunner site = new SiteRunner("--protocol", protocol))
            using (Shown shown = Session.ConnectedMain(site))
            {
                XrtUserIdConfig w;
                // This site has no prepared user file, and the box raised while the window opens
                // is answered with OK.
                using (Reply("KEY_27", "OK"))
                {
                    w = Open(shown.Main);
                }
                Ui.Press(w, "New");
                // The groups 5,1-3,2 are expected back as 1-3,5, both on the site and in the text
                // box: 2 falls inside 1-3, and the ranges come out in ascending order.
                Fill(w, "Charlie", "secret", "3", "txtGroupTalkpaths", "5,1-3,2");
                using (Reply("KEY_6", "No"))
                {
                    Ui.Press(w, "Save");
                    Assert.True(Ui.WaitFor(() => Stored(site, protocol == "3") != ""));
                }
                // Protocol 3 stores the user in the legacy file and protocol 14 in the I18N file;
                // the new user gets id 0 either way.
                Assert.Equal("0:Charlie:3:1-3,5", Stored(site, protocol == "3"));
                Assert.Equal("1-3,5", F<TextBox>(w, "txtGroupTalkpaths").Text);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EditUpdatesTheSameIdOrRevertsWhenTheSiteRefuses(bool otherClientsRebootPending)
        {
            using (SiteRunner site = SiteWith())
            using (Shown shown = Session.ConnectedMain(site))
            {
                XrtUserIdConfig w = Open(shown.Main);
                // A pending reboot from other clients makes the site refuse the edit, so the
                // window shows the reboot-pending warning and must put the old value back.
                site.Site.State.RebootState = otherClientsRebootPending ? RebootFlags.PENDING_REBOOT : RebootFlags.NONE;
                int[] warned = { 0 }, asked = { 0 };
                // The refusal comes back on the save's worker thread; the list must still be rebuilt on
                // the UI thread. The reboot prompt waits for the site's answer: a refused save asks nothing.
                Control.CheckForIllegalCrossThreadCalls = true;
                try
                {
                    using (Reply("KEY_6", "No", asked))
                    using (Reply("@ControlExtentions_RebootPending", "OK", warned))
                    {
                        F<TextBox>(w, "txtMaxTalkpaths").Text = "5";
                        Ui.Press(w, "Save");
                        // More than one site event shows the save request arrived. The counts then
                        // tell which path ran: one warning and no prompt when refused, one prompt
                        // and no warning when accepted.
                        Assert.True(Ui.WaitFor(() => site.Site.State.Events.Count > 1 && warned[0] == (otherClientsRebootPending ? 1 : 0)
                            && asked[0] == (otherClientsRebootPending ? 0 : 1)));
                    }
                }
                finally
                {
                    // The setting is process-wide, so it is turned off again even when the wait
                    // fails.
                    Control.CheckForIllegalCrossThreadCalls = false;
                }
                // A refused edit leaves Alpha at 4 on the site and in the list; an accepted one
                // gives 5, keeping id 0 and leaving Bravo untouched.
                string max = otherClientsRebootPending ? "4" : "5";
                Assert.Equal($"0:Alpha:{max}:1-3,1:Bravo:2:", Stored(site));
                Assert.Contains($"Alpha|{max}|True|False|False|False|1-3|", Rows(w));
            }
        }

        [Theory]
        [InlineData("txtUsername", "Abcd", "KEY_13")]
        [InlineData("txtUsername", "Abcde1", "KEY_12")]
        [InlineData("txtUsername", "ALPHA", "KEY_14")]
        [InlineData("txtUserPassword", "1234", "KEY_9")]
        [InlineData("txtUserPassword", "256", "KEY_9")]
        [InlineData("txtConfirmedPw", "secreT", "KEY_29")]
        [InlineData("txtMaxTalkpaths", "17", "@XrtConfigForm_KEY_1")]
        [InlineData("txtMaxTalkpaths", "many", "@XrtConfigForm_KEY_2")]
        [InlineData("txtMaxTalkpaths", "11", "KEY_11")]
        [InlineData("txtGroupTalkpaths", "3-1", "KEY_10")]
        [InlineData("txtPrivateTalkpaths", "1-2-3", "KEY_10")]
        [InlineData("txtPrivateTalkpaths", "x", "KEY_10")]
        public void SaveRefusesABadFieldAndSendsNothing(string field, string value, string key)
        {
            using (SiteRunner site = SiteWith())
            using (Shown shown = Session.ConnectedMain(site))
            {
                XrtUserIdConfig w = Open(shown.Main);
                Ui.Press(w, "New");
                // For the 256 case the password field gets 256 letters p, so the check is on its
                // length.
                Fill(w, "Charlie", "secret", "1", field, value == "256" ? new string('p', 256) : value);
                using (Reply("KEY_6", "No"))
                {
                    Ui.Press(w, "Save");
                    // A fixed pause that always runs to its limit, giving any save that was sent
                    // time to reach the site before the checks.
                    Ui.WaitFor(() => false, 300);
                }
                // Messages shared with XrtConfigForm take the label's text and the range 0 to 16;
                // the window's own messages are formatted with 16 and 17.
                string want = key.StartsWith("@") ? string.Format(Lang(key), F<Label>(w, "label2").Text, 0, 16) : string.Format(Lang(key), 16, 17);
                Assert.Equal(want, F<ErrorProvider>(w, "errProv").GetError(F<TextBox>(w, field)));
                Assert.DoesNotContain(site.Site.State.Events, e => e.Contains("Saved"));
                // The default site's two users are still the only rows, so the new user was not
                // added.
                Assert.Equal(2, Rows(w).Length);
            }
        }

        [Fact]
        public void ColumnClickSortsNumbersAsNumbersThenReverses()
        {
            using (SiteRunner site = SiteWith("Alpha:4,bravo:10,Charlie:9"))
            using (Shown shown = Session.ConnectedMain(site))
            {
                ListView list = F<ListView>(Open(shown.Main), "lstUser");
                Func<int, string> click = c =>
                {
                    // OnColumnClick is protected, so it is called through reflection to run the
                    // column-click handling without a mouse.
                    typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new ColumnClickEventArgs(c) });
                    return string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text));
                };
                // Column 1 holds the talkpath counts 4, 10 and 9. Sorted as numbers they give 4,
                // 9, 10, where text order would put 10 first. A second click on the same column
                // reverses the order, and column 0 sorts names regardless of case, putting bravo
                // between Alpha and Charlie.
                Assert.Equal("Alpha,Charlie,bravo", click(1));
                Assert.Equal("bravo,Charlie,Alpha", click(1));
                Assert.Equal("Alpha,bravo,Charlie", click(0));
            }
        }

        [Fact]
        public void DeleteReachesTheSiteThenAcceptedRebootPromptClosesAndMainReboots()
        {
            using (SiteRunner site = SiteWith())
            using (Shown shown = Session.ConnectedMain(site))
            {
                XrtUserIdConfig w = Open(shown.Main);
                bool rebootShown = false;
                // Both prompts of the delete are answered Yes. The third handler records that a
                // reboot status window appeared and closes it, with Close returning true so the
                // window counts as answered.
                using (Reply("KEY_15", "Yes"))
                using (Reply("KEY_28", "Yes"))
                using (Ui.Answer(f => f is FrmRebootStatus && (rebootShown = true) && Close(f)))
                {
                    Ui.Press(w, "Delete");
                    Assert.True(Ui.WaitFor(() => rebootShown));
                }
                // Delete acts on the selected first row, so Alpha with id 0 is gone and Bravo
                // keeps id 1.
                Assert.Equal("1:Bravo:2:", Stored(site));
                Assert.True(w.rebootNeeded && w.IsDisposed);
            }
        }

        [Fact]
        public void FailedLoadShowsItsMessageAndCloses()
        {
            using (SiteRunner site = SiteWith())
            using (Shown shown = Session.ConnectedMain(site))
            {
                int[] told = { 0 };
                // The user file is replaced with text that is not user data, so loading it fails.
                site.Site.State.PutFile(NtiConfigurationManager.I18NClientsFile, "not a user file");
                using (Reply("KEY_1", "OK", told))
                {
                    Ui.Click(shown.Main, "poolIDConfigurationToolStripMenuItem");
                    // The failure message appears exactly once and the window closes itself,
                    // leaving Main with no child windows.
                    Assert.True(Ui.WaitFor(() => told[0] == 1 && shown.Main.MdiChildren.Length == 0));
                }
            }
        }

        /// <summary>
        /// Closes the form and returns true so it can end a chain of conditions in an answer
        /// handler.
        /// </summary>
        private static bool Close(Form f)
        {
            f.Close();
            return true;
        }
    }
}
