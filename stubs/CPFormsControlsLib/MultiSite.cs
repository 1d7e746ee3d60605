// Stand-in for the maker's CPFormsControlsLib: multi-site configuration window.
using System;
using System.Linq;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.MultiSite
{
    /// <summary>Shows the site's multi-site list and saves it back.</summary>
    public class NtiMultiSiteConfigSpreadsheet : SiteFileForm<NtiSiteList>
    {
        private string ownEntryAsLoaded;

        public NtiMultiSiteConfigSpreadsheet(NtiNetConnection netCon, UserRole.UserRolesEnum userRole)
            : base(netCon, NtiSiteList.FileName, "Multi-Site")
        {
        }

        /// <summary>Set when a saved change needs the site rebooted.</summary>
        public bool IsRebootNeeded { get; set; }

        /// <summary>Set when a saved change needs the connection dropped.</summary>
        public bool IsDisconnectNeeded { get; set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ownEntryAsLoaded = OwnEntry();
        }

        /// <summary>
        /// The site restarts to take up a change of its own entry, so the link goes; any other
        /// change takes effect when the site restarts, which the user may ask for now.
        /// </summary>
        protected override void OnSaved()
        {
            if (OwnEntry() != ownEntryAsLoaded)
            {
                IsDisconnectNeeded = true;
            }
            else
            {
                IsRebootNeeded = MessageBox.Show(this, "The site list takes effect when the site restarts. Reboot the site now?",
                    Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            if (IsRebootNeeded || IsDisconnectNeeded)
            {
                Close();
            }
        }

        private string OwnEntry()
        {
            NtiSiteEntry own = Data?.Sites.FirstOrDefault(x => x.SiteId == netCon.SiteInfoCache.SiteId);
            return own == null ? "" : NtiNetMsg.ToXml(own);
        }
    }
}
