// Stand-in for the maker's NnmMessaging library: the site's general configuration, site list and
// unit records, and the backup file formats.
using System;
using NnmMessaging.Adcc;

namespace NnmMessaging
{
    public class NtiConfig
    {
    }

    public class NtiSiteList
    {
    }

    public class NtiUnitRecordList
    {
    }
}

namespace NnmMessaging.Backup
{
    public interface IBackupFile
    {
        bool Load(string path);
    }

    public class BackupFileZip : IBackupFile
    {
        public bool Load(string path)
        {
            throw new NotImplementedException();
        }
    }

    public class BackupFileXrtLegacy : IBackupFile
    {
        public BackupFileXrtLegacy(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList, AdccConfiguration xrtConfig, EchoUserFileI18N clients)
        {
            XrtConfig = xrtConfig;
            XrtClientFileI18N = clients;
        }

        public BackupFileXrtLegacy(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList, AdccConfiguration xrtConfig, EchoUserFileLegacy clients)
        {
            XrtConfig = xrtConfig;
            XrtClientFileLegacy = clients;
        }

        public BackupFileXrtLegacy(object decoder)
        {
        }

        public AdccConfiguration XrtConfig { get; set; }
        public EchoUserFileI18N XrtClientFileI18N { get; set; }
        public EchoUserFileLegacy XrtClientFileLegacy { get; set; }

        public bool Load(string path)
        {
            throw new NotImplementedException();
        }
    }
}
