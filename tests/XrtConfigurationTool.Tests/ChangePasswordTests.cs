/*
 * Exercises the Change Password window of a connected Main. A valid change must reach the site,
 * update the credentials Main keeps in both password encodings, and make later logins accept only
 * the new password, which LogsIn checks with a fresh Main. Invalid entries must show an error on
 * their own field and leave the site's password and events as they were.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging.auth;
using Xunit;

namespace XrtConfigurationTool.Tests
{
    public class ChangePasswordTests
    {
        /// <summary>Opens Site Control > Change Password and fills in its three fields.</summary>
        private static FrmChangePassword Open(Main main, string oldPw, string newPw, string confirm)
        {
            Ui.Click(main, "changePasswordToolStripMenuItem");
            FrmChangePassword form = main.MdiChildren.OfType<FrmChangePassword>().Single();
            Ui.Field<TextBox>(form, "txtOldPassword").Text = oldPw;
            Ui.Field<TextBox>(form, "txtNewPassword").Text = newPw;
            Ui.Field<TextBox>(form, "txtConfirmPassword").Text = confirm;
            return form;
        }

        private static bool IsMessageBox(Form f)
        {
            return f.GetType().Name.Contains("MessageBox");
        }

        /// <summary>Connects a new Main with the password; true when the login is accepted.</summary>
        private static bool LogsIn(SiteRunner site, string password)
        {
            // The fresh Main starts with no launch arguments and logs in once the Socket item is
            // clicked; message boxes raised on the way are answered No.
            using (Shown shown = new Shown(new string[0]))
            using (Session.Answers(site, password))
            using (Ui.Answer(f => IsMessageBox(f) && Ui.Press(f, "No")))
            {
                Main main = shown.Main;
                // Failures are counted before the attempt, so the wait ends on a shown site number
                // (accepted) or on one more failure with Connect visible again (refused); with 2
                // failures already logged it waits for a third.
                int failed = site.Site.State.Events.Count(e => e.Contains("Failed login"));
                Ui.Click(main, "socketToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => Ui.Field<ToolStripStatusLabel>(main, "tssSiteNumber").Text != ""
                    || site.Site.State.Events.Count(e => e.Contains("Failed login")) > failed
                        && Ui.Field<ToolStripMenuItem>(main, "connectToolStripMenuItem").Visible));
                return Ui.Field<ToolStripStatusLabel>(main, "tssSiteNumber").Text != "";
            }
        }

        // Non-ASCII passwords: their UTF-8 and legacy (ASCII) encodings differ.
        [Theory]
        [InlineData("14")]
        [InlineData("3")]
        public void ChangeReachesSiteAndNextLoginTakesTheNewPassword(string protocol)
        {
            const string OldPw = "\u00c4dmin-1", NewPw = "n\u00ebw-pass";
            // The site starts with the old password at the protocol under test.
            using (SiteRunner site = new SiteRunner("--protocol", protocol, "--password", OldPw))
            {
                using (Shown shown = Session.ConnectedMain(site, OldPw))
                {
                    Main main = shown.Main;
                    int messages = 0;
                    // ++messages > 0 is always true, so the condition still holds after counting
                    // each OK pressed.
                    using (Ui.Answer(f => IsMessageBox(f) && Ui.Press(f, "OK") && ++messages > 0))
                    {
                        FrmChangePassword form = Open(main, OldPw, NewPw, NewPw);
                        Ui.Field<Button>(form, "btnSaveChanges").PerformClick();
                        Assert.True(Ui.WaitFor(() => form.IsDisposed), "the success message closes the window");
                    }
                    // Exactly one message box: the success notice.
                    Assert.Equal(1, messages);
                    Assert.Contains(site.Site.State.Events, e => e.EndsWith("Admin credentials changed"));
                    // Main's stored login credentials hold the new password in both encodings.
                    UserArgs kept = Ui.Field<UserArgs>(main, "loginCredentials");
                    Assert.Equal(ByteShift.EncryptPasswordUtf8(NewPw), kept.EncryptedPassword);
                    Assert.Equal(ByteShift.EncryptPasswordAscii(NewPw), kept.EncryptedPasswordLegacy);
                    Assert.True(Ui.Field<ToolStripMenuItem>(main, "changePasswordToolStripMenuItem").Enabled);
                }
                // Each check runs after the window's session has closed, through a new connection;
                // the new password is tried first.
                Assert.True(LogsIn(site, NewPw), "new password accepted");
                Assert.False(LogsIn(site, OldPw), "old password refused");
            }
        }

        /// <summary>
        /// Cases: a wrong old password, a new password ("abcd") the form refuses, and a
        /// confirmation that differs; the last value names the TextBox that must carry the error.
        /// </summary>
        [Theory]
        [InlineData("wrong", "secret7", "secret7", "txtOldPassword")]
        [InlineData("admin", "abcd", "abcd", "txtNewPassword")]
        [InlineData("admin", "secret7", "secret8", "txtConfirmPassword")]
        public void InvalidEntryShowsItsErrorAndSendsNothing(string oldPw, string newPw, string confirm, string field)
        {
            using (SiteRunner site = new SiteRunner("--protocol", "3"))
            using (Shown shown = Session.ConnectedMain(site))
            {
                int messages = 0;
                using (Ui.Answer(f => IsMessageBox(f) && Ui.Press(f, "OK") && ++messages > 0))
                {
                    FrmChangePassword form = Open(shown.Main, oldPw, newPw, confirm);
                    Ui.Field<Button>(form, "btnSaveChanges").PerformClick();
                    // Waits up to 1500 ms for a message box; none is expected, so this only gives
                    // one time to appear, and its result is ignored.
                    Ui.WaitFor(() => messages > 0, 1500);
                    ErrorProvider errors = Ui.Field<ErrorProvider>(form, "errorProvider");
                    Assert.NotEqual("", errors.GetError(Ui.Field<TextBox>(form, field)));
                    Assert.False(form.IsDisposed);
                    Assert.True(Ui.Field<Button>(form, "btnSaveChanges").Enabled);
                }
                Assert.Equal(0, messages);
                // The site's legacy-encoded password is still the default.
                Assert.Equal(ByteShift.EncryptPasswordAscii("admin"), site.Site.State.AdminPasswordLegacy);
                Assert.DoesNotContain(site.Site.State.Events, e => e.Contains("credentials"));
            }
        }
    }
}
