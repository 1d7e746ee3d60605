// Stand-in for the maker's CPFormsControlsLib: the site date/time window.
using System;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.NtiDateTime
{
    /// <summary>Shows and sets the site's date and time.</summary>
    public class DateTimeForm : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss" };
        private readonly Label lblStatus = new Label { Height = 20 };

        public DateTimeForm(NtiNetConnection netCon, ulong xrtVersion)
        {
            this.netCon = netCon;
            Dialogs.Layout(this, "Date/Time", new object[] { "Site date/time:", picker, null, lblStatus },
                Dialogs.Button("&Set", (s, e) => SetTime()), Dialogs.Button("&Close", (s, e) => Close()));
        }

        /// <summary>Set when a saved change needs the connection dropped.</summary>
        public bool DisconnectNeeded { get; set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                picker.Value = netCon.Request<NnmDateTimeData>(new NnmDateTimeGet(), CancellationToken.None).SiteTime;
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Load failed: " + ex.Message;
            }
        }

        /// <summary>The site takes up a new clock as it restarts, so the link goes after a set.</summary>
        private void SetTime()
        {
            try
            {
                netCon.Request<NnmAck>(new NnmDateTimeSet { SiteTime = picker.Value }, CancellationToken.None);
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Set failed: " + ex.Message;
                return;
            }
            DisconnectNeeded = true;
            Close();
        }
    }
}
