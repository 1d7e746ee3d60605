// Stand-in for the maker's CPFormsControlsLib: the controller IP address (failover network) window.
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.Failover
{
    /// <summary>Network settings of the primary and secondary controllers.</summary>
    public class FrmControllerIpAddress : Form
    {
        private readonly NtiNetConnection netCon;

        /// <summary>Set when a saved change needs the connection dropped.</summary>
        public bool disconnect;

        public FrmControllerIpAddress(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }
    }
}
