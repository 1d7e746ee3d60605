// Stand-in for the XRT site (a gateway device): serves its event log (SiteState.Events) as named
// files: one "eventlog" file below MultiFileLogVersion, and from it "eventlog.0", "eventlog.1"...
// (oldest first, LogFileLines lines each; "eventlog.0" exists even for an empty log).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NnmMessaging;
using NnmMessaging.FileXfer;

namespace XrtSite
{
    public partial class Site
    {
        /// <summary>The first NtiVersion whose event log is split over several files.</summary>
        public const ulong MultiFileLogVersion = 1112715296969UL;

        public const int LogFileLines = 50;

        partial void HandleLogs(Session s, NtiNetMsg msg, ref NtiNetMsg reply)
        {
            if (!(msg is NnmFileGet get) || get.Name == null || !get.Name.StartsWith("eventlog"))
            {
                return;
            }
            List<string> lines = null;
            int part;
            if (State.NtiVersion < MultiFileLogVersion)
            {
                lines = get.Name == "eventlog" ? State.Events : null;
            }
            else if (get.Name.StartsWith("eventlog.")
                && int.TryParse(get.Name.Substring(9), NumberStyles.None, CultureInfo.InvariantCulture, out part)
                && (part == 0 || (long)part * LogFileLines < State.Events.Count))
            {
                lines = State.Events.Skip(part * LogFileLines).Take(LogFileLines).ToList();
            }
            reply = lines == null ? (NtiNetMsg)new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.INVALID_REQUEST }
                : new NnmFileData { Name = get.Name, Content = NtiNetMsg.ToXml(lines) };
        }
    }
}
