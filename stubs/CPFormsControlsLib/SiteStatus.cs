// Stand-in for the maker's CPFormsControlsLib: the site status window.
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.SiteStatus
{
    /// <summary>Shows the site's status.</summary>
    public class NtiSiteStatus : Form
    {
        private readonly NtiNetConnection netCon;

        public NtiSiteStatus(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }
    }
}
