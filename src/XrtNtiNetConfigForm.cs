using System.Windows.Forms;
using NnmMessaging.Connections;

namespace XrtConfigurationTool
{
    /// <summary>The site's network settings: loaded, edited and saved back.</summary>
    public class XrtNtiNetConfigForm : Form
    {
        private readonly NtiNetConnection netCon;

        public XrtNtiNetConfigForm(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }

        public bool disconnect;
    }
}
