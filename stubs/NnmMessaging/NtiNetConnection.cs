// Stand-in for the maker's NnmMessaging library: one logged-in site link with its cached site
// details, reboot state and the configuration transfers that the windows use.
using System;
using System.Threading;
using NnmMessaging.Adcc;
using NnmMessaging.auth;
using NnmMessaging.Failover;
using NnmMessaging.FileXfer;
using NnmMessaging.Util;
using NnmMessaging.Util.Communication;

namespace NnmMessaging.Connections
{
    public class NtiNetConnection
    {
        /// <summary>Sites from this protocol version take the I18N login and user files.</summary>
        public const int I18N_PROTOCOL_VERSION = 4;

        private readonly NtiConnection con;

        public NtiNetConnection(NtiConnection con, ComEnum.DeviceTypeEnum type)
        {
            this.con = con;
            SiteInfoCache = new NtiSiteInfoCache(this);
            ConfigurationManager = new NtiConfigurationManager(this);
        }

        /// <summary>The link, or null once it is closed.</summary>
        public NtiConnection Con => con != null && con.IsConnected ? con : null;

        public NtiConnectionArgs Args => con?.Args;

        public NtiSiteInfoCache SiteInfoCache { get; }

        public NtiCachedRebootState CachedRebootState { get; } = new NtiCachedRebootState();

        public NtiConfigurationManager ConfigurationManager { get; }

        public int ProtocolVersion { get; private set; }

        public string BuildVersion { get; private set; }

        public bool IsAuthenticated { get; set; }

        public bool IsSupportsAlertsAlarms => SiteInfoCache.NtiVersion >= NtiVersion.Of(1, 2);

        public bool IsSupportsXrt15Features => SiteInfoCache.NtiVersion >= NtiVersion.Of(1, 5);

        public bool IsSupportsXrtRtpPropertiesChangeFile => SiteInfoCache.NtiVersion >= NtiVersion.Of(1, 6);

        public void ApplyVersion(NnmChallengeResponse response)
        {
            ProtocolVersion = response.ProtocolVersion;
            BuildVersion = response.BuildVersion;
            con.MsgBuilder.IsI18N = ProtocolVersion >= I18N_PROTOCOL_VERSION;
        }

        public void DoInitialDownloads()
        {
            SiteInfoCache.Update();
        }

        public void Disconnect()
        {
            con?.Disconnect();
        }

        /// <summary>Sends a request and returns its reply; a NAK throws NnmCommNakException, no reply NnmCommTimeoutException.</summary>
        public T Request<T>(NtiNetMsg request, CancellationToken token) where T : NtiNetMsg
        {
            token.ThrowIfCancellationRequested();
            NtiConnection link = Con;
            NtiNetMsg reply = link == null ? null : new NnmTrans(link).SendWait(request);
            if (reply is NnmNak nak)
            {
                throw new NnmCommNakException((NnmNak.NAK_REASONS)nak.NakReasonCode);
            }
            if (!(reply is T answer))
            {
                throw new NnmCommTimeoutException();
            }
            return answer;
        }

        /// <summary>Reads one of the site's named data files.</summary>
        public T GetFile<T>(string name, CancellationToken token)
        {
            return NtiNetMsg.FromXml<T>(Request<NnmFileData>(new NnmFileGet { Name = name }, token).Content);
        }

        /// <summary>Stores one of the site's named data files.</summary>
        public void PutFile(string name, object content, CancellationToken token)
        {
            Request<NnmAck>(new NnmFilePut { Name = name, Content = NtiNetMsg.ToXml(content) }, token);
        }
    }

    public class NtiSiteInfoCache
    {
        private readonly NtiNetConnection owner;

        public NtiSiteInfoCache(NtiNetConnection owner)
        {
            this.owner = owner;
        }

        public bool IsCached { get; private set; }
        public int SiteId { get; private set; }
        public ulong NtiVersion { get; private set; }
        public int NtiVersionTypeNum { get; private set; }
        public FailoverRole Role { get; private set; }
        public FailoverState State { get; private set; }
        public int NtiReboots { get; private set; }
        public string WindRiverVersion { get; private set; }
        public int AdccNoTalkpaths { get; private set; }

        /// <summary>Asks the site for its details; false when it does not answer.</summary>
        public bool Update()
        {
            NnmNtiInfoResp info;
            try
            {
                info = owner.Request<NnmNtiInfoResp>(new NnmNtiInfoReq(), CancellationToken.None);
            }
            catch (Exception)
            {
                return false;
            }
            SiteId = info.SiteId;
            NtiVersion = info.NtiVersion;
            NtiVersionTypeNum = info.NtiVersionTypeNum;
            Role = info.Role;
            State = info.State;
            NtiReboots = info.NtiReboots;
            WindRiverVersion = info.WindRiverVersion;
            AdccNoTalkpaths = info.AdccNoTalkpaths;
            IsCached = true;
            return true;
        }
    }

    public class NtiSiteRebootStateChangedEventArgs : EventArgs
    {
        public bool IsLocalSet { get; set; }
        public RebootFlags RebootState { get; set; }
    }

    /// <summary>The site's reboot state as its pings report it; isLocal tells whether this client set it.</summary>
    public class NtiCachedRebootState
    {
        private bool isLocalSet;

        public event EventHandler<NtiSiteRebootStateChangedEventArgs> RebootStateChanged;

        public RebootFlags RebootState { get; private set; }

        public bool IsDeviceRebootPendingNonLocal => RebootState == RebootFlags.PENDING_REBOOT && !isLocalSet;

        public void SetState(RebootFlags state, bool isLocal)
        {
            bool changed = state != RebootState || isLocal != isLocalSet;
            RebootState = state;
            isLocalSet = isLocal;
            if (changed)
            {
                RebootStateChanged?.Invoke(this, new NtiSiteRebootStateChangedEventArgs { IsLocalSet = isLocal, RebootState = state });
            }
        }
    }

    /// <summary>The site's XRT configuration, pool-ID users and admin credentials, as named data files.</summary>
    public class NtiConfigurationManager
    {
        public const string XrtConfigFile = "xrtconfig";
        public const string I18NClientsFile = "xrtclients.i18n";
        public const string LegacyClientsFile = "xrtclients.legacy";
        public const string XrtPropertiesFile = "xrt.properties";

        private readonly NtiNetConnection netCon;

        public NtiConfigurationManager(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }

        public bool LoadXrtConfigAndI18NUsers(CancellationToken token, out AdccConfiguration config, out EchoUserFileI18N users)
        {
            config = netCon.GetFile<AdccConfiguration>(XrtConfigFile, token);
            users = netCon.GetFile<EchoUserFileI18N>(I18NClientsFile, token);
            return true;
        }

        public bool LoadXrtConfigAndLegacyClients(CancellationToken token, out AdccConfiguration config, out EchoUserFileLegacy users)
        {
            config = netCon.GetFile<AdccConfiguration>(XrtConfigFile, token);
            users = netCon.GetFile<EchoUserFileLegacy>(LegacyClientsFile, token);
            return true;
        }

        public bool SaveXrtConfigAndI18NClients(CancellationToken token, AdccConfiguration config, EchoUserFileI18N users)
        {
            netCon.PutFile(XrtConfigFile, config, token);
            return SaveXrtI18NClients(token, users);
        }

        public bool SaveXrtConfigAndLegacyClients(CancellationToken token, AdccConfiguration config, EchoUserFileLegacy users)
        {
            netCon.PutFile(XrtConfigFile, config, token);
            return SaveXrtLegacyClients(token, users);
        }

        /// <summary>Stores the XRT configuration; true when the site restarts itself to apply it.</summary>
        public bool SaveXrtConfig(CancellationToken token, AdccConfiguration config)
        {
            return netCon.Request<NnmXrtConfigSaveResp>(new NnmXrtConfigSave { Config = config }, token).IsSiteRestarting;
        }

        public bool SaveXrtI18NClients(CancellationToken token, EchoUserFileI18N users)
        {
            netCon.PutFile(I18NClientsFile, users, token);
            return true;
        }

        public bool SaveXrtLegacyClients(CancellationToken token, EchoUserFileLegacy users)
        {
            netCon.PutFile(LegacyClientsFile, users, token);
            return true;
        }

        public bool SaveXrtI18NUserRoles(CancellationToken token, NtiUserRoleFileI18N roles, UserArgs oldCredentials)
        {
            netCon.Request<NnmAck>(new NnmXrtUserRolesSave { Roles = roles, Credentials = oldCredentials }, token);
            return true;
        }

        public bool SaveXrtLegacyUserRoles(CancellationToken token, UserArgs newCredentials)
        {
            netCon.Request<NnmAck>(new NnmXrtUserRolesSave { Credentials = newCredentials }, token);
            return true;
        }
    }
}
