// Stand-in for the maker's CPFormsControlsLib: the feature (licence) status window.
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;
using NnmMessaging.Features.Disconnected;

namespace CPFormsControlsLib.Features
{
    /// <summary>
    /// Shows the site's features, live over a connection or from the device-info cache when
    /// not connected.
    /// </summary>
    public class FrmFeatureStatus : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly UserRole.UserRolesEnum userRole;
        private readonly string outputFolder;
        private readonly CpDeviceInfoCache deviceInfoCache;

        public FrmFeatureStatus(NtiNetConnection netCon, UserRole.UserRolesEnum userRole, string outputFolder)
        {
            this.netCon = netCon;
            this.userRole = userRole;
            this.outputFolder = outputFolder;
        }

        public FrmFeatureStatus(CpDeviceInfoCache deviceInfoCache)
        {
            this.deviceInfoCache = deviceInfoCache;
        }

        /// <summary>Set when an applied change needs the connection dropped.</summary>
        public bool IsDisconnectRequired { get; set; }
    }
}
