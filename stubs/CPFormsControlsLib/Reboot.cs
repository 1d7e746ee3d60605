// Stand-in for the maker's CPFormsControlsLib: the reboot/update progress dialog.
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.Reboot
{
    /// <summary>Shows the progress of a site reboot or of a site update that ends in one.</summary>
    public class FrmRebootStatus : Form
    {
        public enum OperatingMode
        {
            Rebooting,
            UpdatingSite
        }

        private readonly NtiNetConnection netCon;
        private readonly OperatingMode mode;

        public FrmRebootStatus(NtiNetConnection netCon, OperatingMode mode)
        {
            this.netCon = netCon;
            this.mode = mode;
        }
    }
}
