/*
 * Drives the backup and restore window of a connected Main against a local site, and checks the
 * site's stored files directly. The helpers write users into whichever clients file the site's
 * protocol uses and read them back the same way, so one test body covers both protocols. A backup
 * is taken, the site is changed, and the restore must put the earlier content back and flag a
 * reboot, which Main takes over when the window closes. Zip backups carry site configuration only,
 * and files in neither format are refused before anything reaches the site.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CPFormsControlsLib.Reboot;
using NnmMessaging;
using NnmMessaging.Adcc;
using NnmMessaging.Backup;
using NnmMessaging.Connections;
using XrtConfigurationTool.Backup;
using XrtSite;
using Xunit;

namespace XrtConfigurationTool.Tests
{
    public class BackupTests
    {
        /// <summary>
        /// Each user gets its name's length as Id in SetUsers, so alpha gets 5 and charlie 7.
        /// </summary>
        private static readonly string[] Names = { "alpha", "bravo", "charlie" };

        /// <summary>
        /// Creates a temporary file holding the content, or an empty file when none is given; each
        /// test deletes it at its end.
        /// </summary>
        private static string TempFile(string content = null)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, content ?? "");
            return path;
        }

        /// <summary>Stores the given pool-ID users on the site, in the file of its protocol.</summary>
        private static void SetUsers(SiteState st, params string[] names)
        {
            // The list is always built in legacy form and, for an I18N site, converted through the
            // EchoUserFileI18N constructor, so both protocols hold the same users in the same
            // order.
            EchoUserFileLegacy legacy = new EchoUserFileLegacy();
            foreach (string n in names)
            {
                legacy.EchoUserList.AddLast(new EchoUserLegacy { Id = n.Length, Username = n, UserPassword = n + "pw", MaxTalkpaths = 2 });
            }
            // Only the file of the site's protocol is written; the other clients file keeps what
            // it held, or GetFile's empty default.
            st.PutFile(st.IsI18N ? NtiConfigurationManager.I18NClientsFile : NtiConfigurationManager.LegacyClientsFile,
                st.IsI18N ? NtiNetMsg.ToXml(new EchoUserFileI18N(legacy)) : NtiNetMsg.ToXml(legacy));
        }

        private static string[] Users(SiteState st)
        {
            // Reads the same protocol-chosen file as SetUsers; I18N entries are cast to EchoUser
            // so both branches give one sequence of names in stored order.
            return (st.IsI18N ? st.Get<EchoUserFileI18N>(NtiConfigurationManager.I18NClientsFile).EchoUserList.Cast<EchoUser>()
                : st.Get<EchoUserFileLegacy>(NtiConfigurationManager.LegacyClientsFile).EchoUserList).Select(u => u.Username).ToArray();
        }

        private static XrtBackupStatus Open(Main main)
        {
            Ui.Click(main, "backupToolStripMenuItem");
            return main.MdiChildren.OfType<XrtBackupStatus>().Single();
        }

        private static void Restore(XrtBackupStatus bs, string path)
        {
            // Tab index 1 holds the restore controls.
            Ui.Field<TabControl>(bs, "tabControl1").SelectedIndex = 1;
            Ui.Field<TextBox>(bs, "tbRestoreFilename").Text = path;
            Assert.True(Ui.Press(bs, "Start Restore"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BackupHoldsSiteConfigurationAndUsersAndRestoreSendsThemBack(bool legacy)
        {
            string path = TempFile();
            // The legacy case starts the site at protocol 3 instead of its default protocol
            // version.
            using (SiteRunner site = new SiteRunner(legacy ? new[] { "--protocol", "3" } : new string[0]))
            using (Shown shown = Session.ConnectedMain(site))
            {
                SiteState st = site.Site.State;
                // Non-default values, so the backup file can be checked for content that came from
                // the site rather than from GetFile's defaults.
                st.PutFile(NtiConfig.FileName, NtiNetMsg.ToXml(new NtiConfig { SiteName = "North", ControlPort = 4445 }));
                st.PutFile(NtiUnitRecordList.FileName, NtiNetMsg.ToXml(new NtiUnitRecordList { Units = { new NtiUnitRecord { Id = 7, Name = "Van 7" } } }));
                st.PutFile(NtiConfigurationManager.XrtConfigFile, NtiNetMsg.ToXml(new AdccConfiguration { MaxTalkpaths = 12 }));
                SetUsers(st, Names);
                XrtBackupStatus bs = Open(shown.Main);
                Ui.Field<TextBox>(bs, "tbBackupFilename").Text = path;
                Assert.True(Ui.Press(bs, "Start Backup"));
                Assert.Contains(path, Ui.Field<Label>(bs, "lblBackupSuccess").Text);

                // The file is read back with the legacy XRT reader in both cases, and it must hold
                // both clients lists, whichever file the site kept its users in.
                BackupFileXrtLegacy file = new BackupFileXrtLegacy(new BackupFileDecoder());
                Assert.True(file.Load(path));
                Assert.Equal("North", file.Config.SiteName);
                Assert.Equal("Van 7", file.UnitList.Units.Single().Name);
                Assert.Equal(12, file.XrtConfig.MaxTalkpaths);
                Assert.Equal(Names, file.XrtClientFileI18N.EchoUserList.Select(u => u.Username));
                Assert.Equal("charliepw", file.XrtClientFileLegacy.EchoUserList.Last().UserPassword);

                // A user deletes one and changes the site, then restores the backup.
                SetUsers(st, "alpha", "charlie");
                st.PutFile(NtiConfig.FileName, NtiNetMsg.ToXml(new NtiConfig { SiteName = "Changed" }));
                // With these files gone GetFile would answer with defaults (MaxTalkpaths 16, no
                // units), so the checks for 12 and unit 7 below pass only if the restore wrote
                // them back.
                st.Files.RemoveAll(f => f.Name == NtiUnitRecordList.FileName || f.Name == NtiConfigurationManager.XrtConfigFile);
                Restore(bs, path);
                Assert.True(bs.RebootNeeded);
                Assert.Equal(Names, Users(st));
                Assert.Equal("North", st.Get<NtiConfig>(NtiConfig.FileName).SiteName);
                Assert.Equal(7, st.Get<NtiUnitRecordList>(NtiUnitRecordList.FileName).Units.Single().Id);
                Assert.Equal(12, st.Get<AdccConfiguration>(NtiConfigurationManager.XrtConfigFile).MaxTalkpaths);

                // Closing the window hands the reboot to Main.
                bool rebootShown = false;
                // The assignment inside the condition records that the reboot window appeared, and
                // Close returns true so the whole condition holds.
                using (Ui.Answer(f => f is FrmRebootStatus && (rebootShown = true) && Close(f)))
                {
                    bs.Close();
                    Assert.True(Ui.WaitFor(() => rebootShown));
                }
            }
            File.Delete(path);
        }

        /// <summary>
        /// Closes the form and returns true, so it can end an &amp;&amp; chain inside a Ui.Answer
        /// condition.
        /// </summary>
        private static bool Close(Form f)
        {
            f.Close();
            return true;
        }

        [Fact]
        public void ZipBackupRestoresSiteConfigurationOnly()
        {
            string path = TempFile();
            // The zip holds a site config, a site list with one entry and an empty unit list, but
            // no users and no XRT configuration.
            new BackupFileZip(new NtiConfig { SiteName = "South" }, new NtiSiteList { Sites = { new NtiSiteEntry { SiteId = 2, Name = "East" } } },
                new NtiUnitRecordList()).Save(path);
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Session.ConnectedMain(site))
            {
                SiteState st = site.Site.State;
                SetUsers(st, Names);
                XrtBackupStatus bs = Open(shown.Main);
                Restore(bs, path);
                Assert.True(bs.RebootNeeded);
                Assert.Equal("South", st.Get<NtiConfig>(NtiConfig.FileName).SiteName);
                Assert.Equal("East", st.Get<NtiSiteList>(NtiSiteList.FileName).Sites.Single().Name);
                // The users set before the restore are untouched, and no site event names the XRT
                // configuration file, so this restore did not write it.
                Assert.Equal(Names, Users(st));
                Assert.DoesNotContain(st.Events, e => e.Contains(NtiConfigurationManager.XrtConfigFile));
                using (Ui.Answer(f => f is FrmRebootStatus && Close(f)))
                {
                    bs.Close();
                }
            }
            File.Delete(path);
        }

        /// <summary>
        /// The last two cases start with the decoder's header, so the refusal must come from the
        /// nticonfig line that follows, not from a missing header.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("site backup of last week")]
        [InlineData(BackupFileDecoder.Header + "\nnticonfig %%%")]
        [InlineData(BackupFileDecoder.Header + "\nnticonfig PG5vdD4=")]
        public void FileInNeitherFormatIsRefusedAndNothingSent(string content)
        {
            string path = TempFile(content);
            using (SiteRunner site = new SiteRunner())
            using (Shown shown = Session.ConnectedMain(site))
            {
                XrtBackupStatus bs = Open(shown.Main);
                string told = null;
                // Records the message box's caption, then presses OK; the != null keeps the &&
                // chain going.
                using (Ui.Answer(f => f.GetType().Name.Contains("MessageBox") && (told = f.Text) != null && Ui.Press(f, "OK")))
                {
                    Restore(bs, path);
                }
                Assert.Equal("Restore", told);
                Assert.Contains("not a backup file", Ui.Field<Label>(bs, "lblErrorCount").Text);
                Assert.False(bs.RebootNeeded);
                // No "Saved" event means the restore sent no file to the site.
                Assert.DoesNotContain(site.Site.State.Events, e => e.Contains("Saved"));
                bs.Close();
            }
            File.Delete(path);
        }
    }
}
