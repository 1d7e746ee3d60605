using System.Windows.Forms;
using NnmMessaging.Connections;

namespace XrtConfigurationTool.Firmware
{
    /// <summary>Chooses the firmware file to send to the site.</summary>
    public class XrtFirmwareForm : Form
    {
        private readonly NtiNetConnection netCon;

        public XrtFirmwareForm(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }

        public bool IsFirmwareUpgrade { get; private set; }

        public string FirmwareUpgradeFileName { get; private set; }
    }
}
