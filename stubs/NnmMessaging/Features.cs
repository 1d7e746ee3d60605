// Stand-in for the maker's NnmMessaging library: the device-info cache that keeps the last
// logged-in site's details (and the features last read from it) on disk, so the Features window
// can show them while disconnected.
using System.Collections.Generic;
using System.IO;
using NnmMessaging.Connections;

namespace NnmMessaging.Features.Disconnected
{
    public class CpDeviceInfo
    {
        public int SiteId { get; set; }
        public ulong NtiVersion { get; set; }
        public string BuildVersion { get; set; }
        public List<SiteFeature> Features { get; set; } = new List<SiteFeature>();
    }

    public class CpDeviceInfoCache
    {
        public CpDeviceInfoCache(string path)
        {
            OutputFolder = path;
        }

        public string OutputFolder { get; }

        public string CacheFile => Path.Combine(OutputFolder, "DeviceInfo.xml");

        /// <summary>Keeps the connected site's details, with its features when they were read.</summary>
        public CpDeviceInfo AddDeviceInfo(NtiNetConnection netCon, List<SiteFeature> features = null)
        {
            CpDeviceInfo info = new CpDeviceInfo
            {
                SiteId = netCon.SiteInfoCache.SiteId,
                NtiVersion = netCon.SiteInfoCache.NtiVersion,
                BuildVersion = netCon.BuildVersion,
                Features = features ?? new List<SiteFeature>()
            };
            Directory.CreateDirectory(OutputFolder);
            File.WriteAllText(CacheFile, NtiNetMsg.ToXml(info));
            return info;
        }

        /// <summary>The last cached site, or null when none was cached.</summary>
        public CpDeviceInfo GetLastDeviceInfo()
        {
            return File.Exists(CacheFile) ? NtiNetMsg.FromXml<CpDeviceInfo>(File.ReadAllText(CacheFile)) : null;
        }
    }
}
