using System.Windows.Forms;
using NnmMessaging.Connections;

namespace XrtConfigurationTool.Config
{
    /// <summary>The site's XRT configuration: loaded, edited and saved back.</summary>
    public class XrtConfigForm : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly bool displayAdvancedTab;

        public XrtConfigForm(NtiNetConnection netCon, bool displayAdvancedTab)
        {
            this.netCon = netCon;
            this.displayAdvancedTab = displayAdvancedTab;
        }

        public bool IsDisconnectNeeded { get; private set; }

        public bool IsManualResetNeeded { get; private set; }
    }
}
