// Stand-in for the maker's CPFormsControlsLib: the event log viewer and its log-format adapters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;
using NnmMessaging.Util.Communication;

namespace CPFormsControlsLib.EventLogViewer
{
    /// <summary>One line of the site's event log: "yyyy-MM-dd HH:mm:ss text".</summary>
    public class EventLogEntry
    {
        public DateTime? Time { get; set; }
        public string Event { get; set; }
    }

    /// <summary>Reads one device family's event log format.</summary>
    public abstract class EventLogAdapter
    {
        /// <summary>The site's log lines, oldest first.</summary>
        public abstract List<string> Download(NtiNetConnection netCon, CancellationToken token);

        public static EventLogEntry Parse(string line)
        {
            DateTime time;
            if (line.Length > 20 && DateTime.TryParseExact(line.Substring(0, 19), "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return new EventLogEntry { Time = time, Event = line.Substring(20) };
            }
            return new EventLogEntry { Event = line };
        }
    }

    /// <summary>XRC/XRT event log, single file.</summary>
    public class EventLogAdapterXrcXrt : EventLogAdapter
    {
        public override List<string> Download(NtiNetConnection netCon, CancellationToken token)
        {
            return netCon.GetFile<List<string>>("eventlog", token);
        }
    }

    /// <summary>XRC/XRT event log, split over several files: "eventlog.0", "eventlog.1"... oldest first.</summary>
    public class EventLogAdapterXrcXrtMultiFile : EventLogAdapter
    {
        public override List<string> Download(NtiNetConnection netCon, CancellationToken token)
        {
            List<string> lines = new List<string>();
            for (int part = 0; ; part++)
            {
                try
                {
                    lines.AddRange(netCon.GetFile<List<string>>("eventlog." + part, token));
                }
                catch (NnmCommNakException) when (part > 0)
                {
                    return lines;
                }
            }
        }
    }

    /// <summary>Downloads the site's event log, shows it in a grid and saves a copy under the output folder.</summary>
    public class EventViewerDatabound : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly EventLogAdapter adapter;
        private readonly string outputPath;
        private readonly CancellationTokenSource tokenSource = new CancellationTokenSource();
        private readonly DataGridView grid = new DataGridView
        {
            Height = 300, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        private readonly Label lblStatus = new Label { Height = 34 };

        public EventViewerDatabound(NtiNetConnection netCon, UserRole.UserRolesEnum userRole, EventLogAdapter adapter, string outputPath)
        {
            this.netCon = netCon;
            this.adapter = adapter;
            this.outputPath = outputPath;
            Dialogs.Layout(this, "Event Log", new object[] { null, grid, null, lblStatus },
                Dialogs.Button("&Refresh", (s, e) => LoadLog()), Dialogs.Button("&Close", (s, e) => Close()));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            LoadLog();
        }

        private void LoadLog()
        {
            List<string> lines;
            try
            {
                lines = adapter.Download(netCon, tokenSource.Token);
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Download failed: " + ex.Message;
                return;
            }
            grid.DataSource = lines.Select(EventLogAdapter.Parse).ToList();
            try
            {
                Directory.CreateDirectory(outputPath);
                string file = Path.Combine(outputPath, string.Format("EventLog_Site{0}_{1:yyyyMMdd_HHmmss}.txt",
                    netCon.SiteInfoCache.SiteId, DateTime.Now));
                File.WriteAllLines(file, lines);
                lblStatus.Text = lines.Count + " entries, saved to " + file;
            }
            catch (Exception ex)
            {
                lblStatus.Text = lines.Count + " entries, not saved: " + ex.Message;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            tokenSource.Cancel();
            base.OnFormClosed(e);
        }
    }
}
