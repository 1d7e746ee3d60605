// Stand-in for the XRT site (a gateway device): starts the site on a loopback TCP port or on a
// serial line (a pty) and serves until stopped.
using System;
using System.IO;
using System.Threading;
using NnmMessaging.Failover;

namespace XrtSite
{
    public static class Program
    {
        public const string Usage = "XrtSite (--port N | --serial PATH) [--user NAME] [--password PW] [--protocol N]\n" +
            "  [--nti-version N] [--site-id N] [--role None|PrimaryController|SecondaryController]\n" +
            "  [--failover-state Active|Inactive] [--talkpaths N] [--ping-ms N] [--state FILE]";

        public static int Main(string[] args)
        {
            Site site;
            try
            {
                site = Parse(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }
            site.Start();
            Console.WriteLine(site.SerialPath != null ? "XRT site listening on serial line " + site.SerialPath
                : "XRT site listening on 127.0.0.1:" + site.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public static Site Parse(string[] args)
        {
            int at = Array.IndexOf(args, "--state");
            string stateFile = at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
            SiteState s = stateFile != null && File.Exists(stateFile) ? SiteState.Load(stateFile) : new SiteState();
            int port = -1, pingMs = 5000;
            string serial = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("Missing value for " + args[i]);
                switch (args[i++])
                {
                    case "--port": port = int.Parse(value); break;
                    case "--serial": serial = value; break;
                    case "--user": s.AdminUsername = value; break;
                    case "--password": s.SetAdminPassword(value); break;
                    case "--protocol": s.ProtocolVersion = int.Parse(value); break;
                    case "--nti-version": s.NtiVersion = ulong.Parse(value); break;
                    case "--site-id": s.SiteId = int.Parse(value); break;
                    case "--role": s.Role = (FailoverRole)Enum.Parse(typeof(FailoverRole), value); break;
                    case "--failover-state": s.State = (FailoverState)Enum.Parse(typeof(FailoverState), value); break;
                    case "--talkpaths": s.AdccNoTalkpaths = int.Parse(value); break;
                    case "--ping-ms": pingMs = int.Parse(value); break;
                    case "--state": break;
                    default: throw new ArgumentException("Unknown option " + args[i - 1]);
                }
            }
            if (port < 0 && serial == null)
            {
                throw new ArgumentException("Give --port or --serial");
            }
            return new Site(s, stateFile) { Port = Math.Max(port, 0), SerialPath = serial, PingMs = pingMs };
        }
    }
}
