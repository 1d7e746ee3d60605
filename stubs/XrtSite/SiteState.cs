// Stand-in for the XRT site (a gateway device): what the site holds, optionally kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NnmMessaging;
using NnmMessaging.Adcc;
using NnmMessaging.auth;
using NnmMessaging.Connections;
using NnmMessaging.Failover;
using NnmMessaging.Util;

namespace XrtSite
{
    /// <summary>
    /// Keeps a site's state in memory: named files, where PutFile replaces any file of the same
    /// name and GetFile falls back to built-in default XML for the known configuration names (null
    /// for any other name), timestamped events, and the admin password in UTF-8 and ASCII encrypted
    /// forms, which SetAdminPassword keeps in step. Load and Save move the whole state through an
    /// XML file.
    /// </summary>
    public class SiteFile
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }

    public class SiteState
    {
        public string AdminUsername { get; set; } = "admin";
        public string AdminPassword { get; set; } = ByteShift.EncryptPasswordUtf8("admin");
        public string AdminPasswordLegacy { get; set; } = ByteShift.EncryptPasswordAscii("admin");
        public int ProtocolVersion { get; set; } = 14;
        public ulong NtiVersion { get; set; } = 1125281432164UL;

        /// <summary>What the site reports as its build: its NtiVersion's release and, from the low 16 bits, build number.</summary>
        public string BuildVersion => "XRT " + NnmNtiInfoResp.GetNtiVersionString(NtiVersion / 65536UL) + " build " + (NtiVersion & 0xFFFF);
        public int NtiVersionTypeNum { get; set; } = (int)Tvt.XRT;
        public int SiteId { get; set; } = 1;
        public FailoverRole Role { get; set; } = FailoverRole.None;
        public FailoverState State { get; set; } = FailoverState.Active;
        public int AdccNoTalkpaths { get; set; } = 16;
        public string WindRiverVersion { get; set; } = "RTOS 6.9";
        public int Reboots { get; set; }
        public RebootFlags RebootState { get; set; }
        /// <summary>How far the site's clock is from this machine's, as set from the Date/Time window.</summary>
        public long ClockOffsetTicks { get; set; }
        public List<SiteFile> Files { get; set; } = new List<SiteFile>();
        public List<string> Events { get; set; } = new List<string>();

        public void SetAdminPassword(string password)
        {
            AdminPassword = ByteShift.EncryptPasswordUtf8(password);
            AdminPasswordLegacy = ByteShift.EncryptPasswordAscii(password);
        }

        public bool IsI18N => ProtocolVersion >= NtiNetConnection.I18N_PROTOCOL_VERSION;

        /// <summary>A stored file's content; the XRT configuration, empty user lists and empty site files exist from the start.</summary>
        public string GetFile(string name)
        {
            SiteFile f = Files.FirstOrDefault(x => x.Name == name);
            if (f != null)
            {
                return f.Content;
            }
            switch (name)
            {
                case NtiConfigurationManager.XrtConfigFile: return NtiNetMsg.ToXml(new AdccConfiguration { MaxTalkpaths = AdccNoTalkpaths });
                case NtiConfigurationManager.I18NClientsFile: return NtiNetMsg.ToXml(new EchoUserFileI18N());
                case NtiConfigurationManager.LegacyClientsFile: return NtiNetMsg.ToXml(new EchoUserFileLegacy());
                case NtiNetworkSettings.FileName: return NtiNetMsg.ToXml(new NtiNetworkSettings { IpAddress = "127.0.0.1", SubnetMask = "255.0.0.0", Gateway = "" });
                case NtiConfig.FileName: return NtiNetMsg.ToXml(new NtiConfig());
                case NtiSiteList.FileName: return NtiNetMsg.ToXml(new NtiSiteList());
                case NtiUnitRecordList.FileName: return NtiNetMsg.ToXml(new NtiUnitRecordList());
                default: return null;
            }
        }

        public void PutFile(string name, string content)
        {
            Files.RemoveAll(x => x.Name == name);
            Files.Add(new SiteFile { Name = name, Content = content });
        }

        public T Get<T>(string name)
        {
            string content = GetFile(name);
            return content == null ? default(T) : NtiNetMsg.FromXml<T>(content);
        }

        public void Log(string text)
        {
            Events.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text);
        }

        public static SiteState Load(string path)
        {
            return NtiNetMsg.FromXml<SiteState>(File.ReadAllText(path));
        }

        public void Save(string path)
        {
            File.WriteAllText(path, NtiNetMsg.ToXml(this));
        }
    }
}
