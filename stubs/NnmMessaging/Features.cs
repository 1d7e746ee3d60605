// Stand-in for the maker's NnmMessaging library: the device-info cache that keeps the last
// logged-in site's details and features on disk, so the Features window can show them while
// disconnected.
using System.Collections.Generic;
using System.IO;
using System.Threading;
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

        /// <summary>Keeps the connected site's details with its features, read over the connection.</summary>
        public CpDeviceInfo AddDeviceInfo(NtiNetConnection netCon)
        {
            CpDeviceInfo info = new CpDeviceInfo
            {
                SiteId = netCon.SiteInfoCache.SiteId,
                NtiVersion = netCon.SiteInfoCache.NtiVersion,
                BuildVersion = netCon.BuildVersion,
                Features = netCon.GetFile<SiteFeatureList>(SiteFeatureList.FileName, CancellationToken.None).Features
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
