// Stand-in for the maker's CPFormsControlsLib: the firmware upgrade progress window.
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.Firmware
{
    /// <summary>Sends a firmware file to the site and shows the progress.</summary>
    public class FrmUpgradeStatus : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly string fileName;

        public FrmUpgradeStatus(NtiNetConnection netCon, string fileName)
        {
            this.netCon = netCon;
            this.fileName = fileName;
        }
    }
}
