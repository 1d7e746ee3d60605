// Stand-in for the maker's CPFormsControlsLib: alert/alarm windows (management, notifications, SMTP setup).
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.AlertsAlarms
{
    /// <summary>Alerts and alarms management.</summary>
    public class FrmAlertAlarmManagement : Form
    {
        private readonly NtiNetConnection netCon;

        public FrmAlertAlarmManagement(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }
    }

    /// <summary>Alert notification recipients.</summary>
    public class FrmAlertNotifications : Form
    {
        private readonly NtiNetConnection netCon;

        public FrmAlertNotifications(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }
    }

    /// <summary>Mail server settings for alert notifications.</summary>
    public class FrmSmtpSetup : Form
    {
        private readonly NtiNetConnection netCon;

        public FrmSmtpSetup(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }
    }
}
