// Stand-in for the maker's CPFormsControlsLib: the feature (licence) status window and the
// feature-licence check, which in this stand-in always refuses.
using System;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;
using NnmMessaging.Features.Disconnected;

namespace CPFormsControlsLib.Features
{
    /// <summary>
    /// Shows the site's features, live over a connection (kept in the device-info cache) or from
    /// the device-info cache when not connected.
    /// </summary>
    public class FrmFeatureStatus : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly string outputFolder;
        private readonly CpDeviceInfoCache deviceInfoCache;
        private readonly Label lblSite = new Label();
        private readonly DataGridView grid = new DataGridView { Height = 160, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
        private readonly TextBox txtLicence = new TextBox();
        private readonly Label lblStatus = new Label { Height = 20 };

        public FrmFeatureStatus(NtiNetConnection netCon, UserRole.UserRolesEnum userRole, string outputFolder) : this()
        {
            this.netCon = netCon;
            this.outputFolder = outputFolder;
        }

        public FrmFeatureStatus(CpDeviceInfoCache deviceInfoCache) : this()
        {
            this.deviceInfoCache = deviceInfoCache;
        }

        private FrmFeatureStatus()
        {
            grid.Columns.Add("Feature", "Feature");
            grid.Columns.Add("Enabled", "Enabled");
            grid.Columns.Add("Quantity", "Quantity");
            Dialogs.Layout(this, "Features", new object[] { "Site:", lblSite, null, grid, "Licence key:", txtLicence, null, lblStatus },
                Dialogs.Button("&Apply", (s, e) => ApplyLicence()), Dialogs.Button("&Close", (s, e) => Close()));
        }

        /// <summary>Set when an applied change needs the connection dropped.</summary>
        public bool IsDisconnectRequired { get; set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            CpDeviceInfo info;
            if (netCon != null)
            {
                try
                {
                    info = new CpDeviceInfoCache(outputFolder).AddDeviceInfo(netCon);
                }
                catch (Exception ex)
                {
                    lblStatus.Text = "Load failed: " + ex.Message;
                    return;
                }
            }
            else
            {
                info = deviceInfoCache.GetLastDeviceInfo();
                if (info == null)
                {
                    lblStatus.Text = "No site has been cached yet.";
                    return;
                }
                lblStatus.Text = "Not connected: the last site's features.";
            }
            lblSite.Text = info.SiteId + " (" + info.BuildVersion + ")";
            foreach (SiteFeature f in info.Features)
            {
                grid.Rows.Add(f.Name, f.Enabled ? "Yes" : "No", f.Quantity);
            }
        }

        private void ApplyLicence()
        {
            if (!FeatureLicence.Check(txtLicence.Text, out string reason))
            {
                lblStatus.Text = "Licence refused: " + reason;
                return;
            }
            // An applied licence is taken up by the site as it restarts.
            IsDisconnectRequired = true;
            Close();
        }
    }

    /// <summary>The feature-licence check. This stand-in refuses every licence.</summary>
    public static class FeatureLicence
    {
        public static bool Check(string licenceKey, out string reason)
        {
            reason = "the licence cannot be verified.";
            return false;
        }
    }
}
