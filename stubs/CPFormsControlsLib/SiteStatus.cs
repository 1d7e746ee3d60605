// Stand-in for the maker's CPFormsControlsLib: the site status window.
using System;
using System.Windows.Forms;
using NnmMessaging.Connections;
using NnmMessaging.Util;

namespace CPFormsControlsLib.SiteStatus
{
    /// <summary>Shows the site's details, asked again from the site on show and on Refresh.</summary>
    public class NtiSiteStatus : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly Label lblInfo = new Label { Height = 130 };

        public NtiSiteStatus(NtiNetConnection netCon)
        {
            this.netCon = netCon;
            Dialogs.Layout(this, "Site Status", new object[] { null, lblInfo },
                Dialogs.Button("&Refresh", (s, e) => ShowStatus()), Dialogs.Button("&Close", (s, e) => Close()));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ShowStatus();
        }

        private void ShowStatus()
        {
            NtiSiteInfoCache c = netCon.SiteInfoCache;
            string note = c.Update() ? "" : "\nNo answer from the site: last known details.";
            lblInfo.Text = string.Format("Site number: {0}\nVersion: {1}\nOS version: {2}\nController: {3} ({4})\nReboots: {5}\nTalkpaths: {6}{7}",
                c.SiteId, netCon.BuildVersion, c.WindRiverVersion, c.Role.Description(), c.State.Description(), c.NtiReboots, c.AdccNoTalkpaths, note);
        }
    }
}
