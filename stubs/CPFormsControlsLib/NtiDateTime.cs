// Stand-in for the maker's CPFormsControlsLib: the site date/time window.
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.NtiDateTime
{
    /// <summary>Shows and sets the site's date, time and time zone.</summary>
    public class DateTimeForm : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly ulong xrtVersion;

        public DateTimeForm(NtiNetConnection netCon, ulong xrtVersion)
        {
            this.netCon = netCon;
            this.xrtVersion = xrtVersion;
        }

        /// <summary>Set when a saved change needs the connection dropped.</summary>
        public bool DisconnectNeeded { get; set; }
    }
}
