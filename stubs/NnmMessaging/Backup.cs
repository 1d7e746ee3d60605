// Stand-in for the maker's NnmMessaging library: the site's general configuration, site list and
// unit records (named site files), and the backup file formats.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using NnmMessaging.Adcc;
using NnmMessaging.Connections;

namespace NnmMessaging
{
    /// <summary>The site's general configuration.</summary>
    public class NtiConfig
    {
        public const string FileName = "nticonfig";

        public string SiteName { get; set; }
        public int ControlPort { get; set; }
        public int MediaPort { get; set; }
    }

    /// <summary>One site of a multi-site network.</summary>
    public class NtiSiteEntry
    {
        public int SiteId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
    }

    /// <summary>The sites this site knows in a multi-site network.</summary>
    public class NtiSiteList
    {
        public const string FileName = "sitelist";

        public List<NtiSiteEntry> Sites { get; set; } = new List<NtiSiteEntry>();
    }

    /// <summary>One unit (radio) registered on the site.</summary>
    public class NtiUnitRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The units registered on the site.</summary>
    public class NtiUnitRecordList
    {
        public const string FileName = "unitrecords";

        public List<NtiUnitRecord> Units { get; set; } = new List<NtiUnitRecord>();
    }
}

namespace NnmMessaging.Backup
{
    /// <summary>A backup of a site: its general configuration, site list and unit records.</summary>
    public interface IBackupFile
    {
        NtiConfig Config { get; }
        NtiSiteList SiteList { get; }
        NtiUnitRecordList UnitList { get; }

        /// <summary>Reads the file; false when it is not in this format.</summary>
        bool Load(string path);

        void Save(string path);
    }

    /// <summary>The archive format: a zip holding one XML entry per part.</summary>
    public class BackupFileZip : IBackupFile
    {
        public BackupFileZip()
        {
        }

        public BackupFileZip(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList)
        {
            Config = config;
            SiteList = siteList;
            UnitList = unitList;
        }

        public NtiConfig Config { get; private set; }
        public NtiSiteList SiteList { get; private set; }
        public NtiUnitRecordList UnitList { get; private set; }

        public bool Load(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                ZipArchive zip;
                try
                {
                    zip = new ZipArchive(fs, ZipArchiveMode.Read);
                }
                catch (InvalidDataException)
                {
                    return false;
                }
                using (zip)
                {
                    string[] names = { NtiConfig.FileName, NtiSiteList.FileName, NtiUnitRecordList.FileName };
                    if (names.Any(n => zip.GetEntry(n + ".xml") == null))
                    {
                        return false;
                    }
                    Config = Read<NtiConfig>(zip, names[0]);
                    SiteList = Read<NtiSiteList>(zip, names[1]);
                    UnitList = Read<NtiUnitRecordList>(zip, names[2]);
                }
            }
            return true;
        }

        private static T Read<T>(ZipArchive zip, string name)
        {
            using (StreamReader r = new StreamReader(zip.GetEntry(name + ".xml").Open(), Encoding.UTF8))
            {
                return NtiNetMsg.FromXml<T>(r.ReadToEnd());
            }
        }

        public void Save(string path)
        {
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                Write(zip, NtiConfig.FileName, Config);
                Write(zip, NtiSiteList.FileName, SiteList);
                Write(zip, NtiUnitRecordList.FileName, UnitList);
            }
        }

        private static void Write(ZipArchive zip, string name, object part)
        {
            using (StreamWriter w = new StreamWriter(zip.CreateEntry(name + ".xml").Open(), new UTF8Encoding(false)))
            {
                w.Write(NtiNetMsg.ToXml(part));
            }
        }
    }

    /// <summary>
    /// Codec of the legacy single-file format: a header line, then one line per part, its name and
    /// its XML in base64.
    /// </summary>
    public class BackupFileDecoder
    {
        public const string Header = "XRT LEGACY BACKUP 1";

        /// <summary>The parts of the file by name, or null when the file is not in this format.</summary>
        public Dictionary<string, string> Decode(string path)
        {
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0 || lines[0] != Header)
            {
                return null;
            }
            Dictionary<string, string> parts = new Dictionary<string, string>();
            foreach (string line in lines.Skip(1).Where(l => l.Length > 0))
            {
                string[] nameAndData = line.Split(' ');
                if (nameAndData.Length != 2)
                {
                    return null;
                }
                try
                {
                    parts[nameAndData[0]] = Encoding.UTF8.GetString(Convert.FromBase64String(nameAndData[1]));
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            return parts;
        }

        public void Encode(Dictionary<string, string> parts, string path)
        {
            File.WriteAllLines(path, new[] { Header }.Concat(
                parts.Select(p => p.Key + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(p.Value)))));
        }
    }

    /// <summary>The legacy backup of an XRT site: the site's parts plus its XRT configuration and pool-ID users.</summary>
    public class BackupFileXrtLegacy : IBackupFile
    {
        private readonly BackupFileDecoder decoder;

        public BackupFileXrtLegacy(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList, AdccConfiguration xrtConfig, EchoUserFileI18N clients)
            : this(config, siteList, unitList, xrtConfig)
        {
            XrtClientFileI18N = clients;
        }

        public BackupFileXrtLegacy(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList, AdccConfiguration xrtConfig, EchoUserFileLegacy clients)
            : this(config, siteList, unitList, xrtConfig)
        {
            XrtClientFileLegacy = clients;
        }

        private BackupFileXrtLegacy(NtiConfig config, NtiSiteList siteList, NtiUnitRecordList unitList, AdccConfiguration xrtConfig)
            : this(new BackupFileDecoder())
        {
            Config = config;
            SiteList = siteList;
            UnitList = unitList;
            XrtConfig = xrtConfig;
        }

        public BackupFileXrtLegacy(BackupFileDecoder decoder)
        {
            this.decoder = decoder;
        }

        public NtiConfig Config { get; private set; }
        public NtiSiteList SiteList { get; private set; }
        public NtiUnitRecordList UnitList { get; private set; }
        public AdccConfiguration XrtConfig { get; set; }
        public EchoUserFileI18N XrtClientFileI18N { get; set; }
        public EchoUserFileLegacy XrtClientFileLegacy { get; set; }

        /// <summary>Reads the file; the users come in both formats, whichever the file holds.</summary>
        public bool Load(string path)
        {
            Dictionary<string, string> parts = decoder.Decode(path);
            string[] needed = { NtiConfig.FileName, NtiSiteList.FileName, NtiUnitRecordList.FileName, NtiConfigurationManager.XrtConfigFile };
            if (parts == null || needed.Any(n => !parts.ContainsKey(n)))
            {
                return false;
            }
            Config = NtiNetMsg.FromXml<NtiConfig>(parts[needed[0]]);
            SiteList = NtiNetMsg.FromXml<NtiSiteList>(parts[needed[1]]);
            UnitList = NtiNetMsg.FromXml<NtiUnitRecordList>(parts[needed[2]]);
            XrtConfig = NtiNetMsg.FromXml<AdccConfiguration>(parts[needed[3]]);
            if (parts.TryGetValue(NtiConfigurationManager.I18NClientsFile, out string i18n))
            {
                XrtClientFileI18N = NtiNetMsg.FromXml<EchoUserFileI18N>(i18n);
                XrtClientFileLegacy = new EchoUserFileLegacy(XrtClientFileI18N);
            }
            else if (parts.TryGetValue(NtiConfigurationManager.LegacyClientsFile, out string legacy))
            {
                XrtClientFileLegacy = NtiNetMsg.FromXml<EchoUserFileLegacy>(legacy);
                XrtClientFileI18N = new EchoUserFileI18N(XrtClientFileLegacy);
            }
            else
            {
                return false;
            }
            return true;
        }

        public void Save(string path)
        {
            Dictionary<string, string> parts = new Dictionary<string, string>
            {
                [NtiConfig.FileName] = NtiNetMsg.ToXml(Config),
                [NtiSiteList.FileName] = NtiNetMsg.ToXml(SiteList),
                [NtiUnitRecordList.FileName] = NtiNetMsg.ToXml(UnitList),
                [NtiConfigurationManager.XrtConfigFile] = NtiNetMsg.ToXml(XrtConfig)
            };
            if (XrtClientFileI18N != null)
            {
                parts[NtiConfigurationManager.I18NClientsFile] = NtiNetMsg.ToXml(XrtClientFileI18N);
            }
            else
            {
                parts[NtiConfigurationManager.LegacyClientsFile] = NtiNetMsg.ToXml(XrtClientFileLegacy);
            }
            decoder.Encode(parts, path);
        }
    }
}
