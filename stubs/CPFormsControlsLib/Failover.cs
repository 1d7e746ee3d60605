// Stand-in for the maker's CPFormsControlsLib: the controller IP address (failover network) window.
using NnmMessaging.Connections;

namespace CPFormsControlsLib.Failover
{
    /// <summary>
    /// The site's network settings (address, mask, gateway). The site applies saved settings by
    /// restarting, so a save sets disconnect and closes the window.
    /// </summary>
    public class FrmControllerIpAddress : SiteFileForm<NtiNetworkSettings>
    {
        /// <summary>Set when a saved change needs the connection dropped.</summary>
        public bool disconnect;

        public FrmControllerIpAddress(NtiNetConnection netCon) : base(netCon, NtiNetworkSettings.FileName, "Controller IP Address")
        {
        }

        protected override void OnSaved()
        {
            disconnect = true;
            Close();
        }
    }
}
