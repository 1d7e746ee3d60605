// Stand-in for the maker's CPFormsControlsLib: alert/alarm windows (management, notifications, SMTP setup),
// each editing one of the site's named data files.
using System.Collections.Generic;
using System.ComponentModel;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.AlertsAlarms
{
    public enum AlertAlarmLevel
    {
        Alert,
        Alarm
    }

    /// <summary>A site condition and whether it raises an alert or an alarm.</summary>
    public class AlertAlarmRule
    {
        public string Condition { get; set; }
        public AlertAlarmLevel Level { get; set; }
        public bool Enabled { get; set; }
    }

    public class AlertAlarmSettings
    {
        public bool AlertsEnabled { get; set; }
        public bool AlarmsEnabled { get; set; }
        public List<AlertAlarmRule> Rules { get; set; } = new List<AlertAlarmRule>();
    }

    public class AlertRecipient
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public bool SendAlerts { get; set; }
        public bool SendAlarms { get; set; }
    }

    public class AlertNotificationSettings
    {
        public List<AlertRecipient> Recipients { get; set; } = new List<AlertRecipient>();
    }

    public class SmtpSettings
    {
        public string Server { get; set; }
        public int Port { get; set; } = 25;
        public bool UseSsl { get; set; }
        public string UserName { get; set; }
        [PasswordPropertyText(true)]
        public string Password { get; set; }
        public string SenderAddress { get; set; }
    }

    /// <summary>Alerts and alarms management.</summary>
    public class FrmAlertAlarmManagement : SiteFileForm<AlertAlarmSettings>
    {
        public FrmAlertAlarmManagement(NtiNetConnection netCon)
            : base(netCon, "alerts.management", "Alerts/Alarms Management")
        {
        }
    }

    /// <summary>Alert notification recipients.</summary>
    public class FrmAlertNotifications : SiteFileForm<AlertNotificationSettings>
    {
        public FrmAlertNotifications(NtiNetConnection netCon)
            : base(netCon, "alerts.notifications", "Alert Notifications")
        {
        }
    }

    /// <summary>Mail server settings for alert notifications.</summary>
    public class FrmSmtpSetup : SiteFileForm<SmtpSettings>
    {
        public FrmSmtpSetup(NtiNetConnection netCon)
            : base(netCon, "alerts.smtp", "SMTP Setup")
        {
        }
    }
}
