// Stand-in for the maker's CPFormsControlsLib: multi-site configuration window.
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.MultiSite
{
    /// <summary>Edits the site list as a spreadsheet.</summary>
    public class NtiMultiSiteConfigSpreadsheet : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly UserRole.UserRolesEnum userRole;

        public NtiMultiSiteConfigSpreadsheet(NtiNetConnection netCon, UserRole.UserRolesEnum userRole)
        {
            this.netCon = netCon;
            this.userRole = userRole;
        }

        /// <summary>Set when a saved change needs the site rebooted.</summary>
        public bool IsRebootNeeded { get; set; }

        /// <summary>Set when a saved change needs the connection dropped.</summary>
        public bool IsDisconnectNeeded { get; set; }
    }
}
