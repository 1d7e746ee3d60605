/*
 * Checks that a freshly built Main window starts disconnected, with its menu and status texts
 * loaded and its version in the title. It also checks that starting the window writes the log
 * configuration file to its common path.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace XrtConfigurationTool.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void StartsDisconnectedWithMenusFromResourcesAndLogConfigCopied()
        {
            // The file is removed first so that finding it afterwards proves Main wrote it during
            // this start-up rather than an earlier run.
            if (File.Exists(CommonPaths.CllLogConfigFilePath))
            {
                File.Delete(CommonPaths.CllLogConfigFilePath);
            }
            using (Main main = new Main(new string[0]))
            {
                main.Show();
                Ui.WaitFor(() => main.Visible);
                Assert.Equal("&Connect", Ui.Field<ToolStripMenuItem>(main, "connectToolStripMenuItem").Text);
                Assert.Equal("&Users", Ui.Field<ToolStripMenuItem>(main, "usersToolStripMenuItem").Text);
                Assert.Equal("Disconnected", Ui.Field<ToolStripStatusLabel>(main, "tssStatus").Text);
                Assert.False(Ui.Field<ToolStripMenuItem>(main, "disconnectToolStripMenuItem1").Visible);
                Assert.Contains(Main.VERSION, main.Text);
                Assert.Contains("<", File.ReadAllText(CommonPaths.CllLogConfigFilePath));
            }
        }
    }
}
