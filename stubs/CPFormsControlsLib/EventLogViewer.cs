// Stand-in for the maker's CPFormsControlsLib: the event log viewer and its log-format adapters.
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.EventLogViewer
{
    /// <summary>Reads one device family's event log format.</summary>
    public class EventLogAdapter
    {
    }

    /// <summary>XRC/XRT event log, single file.</summary>
    public class EventLogAdapterXrcXrt : EventLogAdapter
    {
        public EventLogAdapterXrcXrt()
        {
        }
    }

    /// <summary>XRC/XRT event log, split over several files.</summary>
    public class EventLogAdapterXrcXrtMultiFile : EventLogAdapter
    {
        public EventLogAdapterXrcXrtMultiFile()
        {
        }
    }

    /// <summary>Downloads the site's event log and shows it in a grid.</summary>
    public class EventViewerDatabound : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly UserRole.UserRolesEnum userRole;
        private readonly EventLogAdapter adapter;
        private readonly string outputPath;

        public EventViewerDatabound(NtiNetConnection netCon, UserRole.UserRolesEnum userRole, EventLogAdapter adapter, string outputPath)
        {
            this.netCon = netCon;
            this.userRole = userRole;
            this.adapter = adapter;
            this.outputPath = outputPath;
        }
    }
}
