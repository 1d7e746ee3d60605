// Stand-in for the maker's NnmMessaging library: the message classes this program and the site
// stand-in exchange. Each carries its data as public properties (see Wire.cs for the encoding).
using NnmMessaging.Failover;

namespace NnmMessaging
{
    public enum RebootFlags { NONE, PENDING_REBOOT, REBOOT }

    public class UserRole
    {
        public enum UserRolesEnum { ADMIN, USER }
    }

    public class NnmAck : NtiNetMsg
    {
        public NnmAck() : base(NtiOpCodes.NNM_ACK) { }
    }

    public class NnmNak : NtiNetMsg
    {
        public enum NAK_REASONS { UNKNOWN = 0, INVALID_REQUEST = 1, REBOOT_PENDING = 5, SRV_ACC_DEN = 7, DL_SUPRESSED = 12 }

        public NnmNak() : base(NtiOpCodes.NNM_NAK) { }

        public int NakReasonCode { get; set; }
    }

    public class NnmPing : NtiNetMsg
    {
        public NnmPing() : base(NtiOpCodes.NNM_PING) { }

        public RebootFlags RebootState { get; set; }

        public bool YouAreTheRebootStateTokenHolder { get; set; }
    }

    public class NnmPong : NtiNetMsg
    {
        public NnmPong() : base(NtiOpCodes.NNM_PONG) { }

        public NnmPong(NnmPing ping) : this()
        {
            MessageId = ping.MessageId;
        }
    }

    public class NnmNtiInfoReq : NtiNetMsg
    {
        public NnmNtiInfoReq() : base(NtiOpCodes.NNM_NTI_INFO_REQ) { }
    }

    /// <summary>The site's details, as NtiSiteInfoCache keeps them.</summary>
    public class NnmNtiInfoResp : NtiNetMsg
    {
        public NnmNtiInfoResp() : base(NtiOpCodes.NNM_NTI_INFO_RESP) { }

        public int SiteId { get; set; }
        public ulong NtiVersion { get; set; }
        public int NtiVersionTypeNum { get; set; }
        public FailoverRole Role { get; set; }
        public FailoverState State { get; set; }
        public int NtiReboots { get; set; }
        public string WindRiverVersion { get; set; }
        public int AdccNoTalkpaths { get; set; }

        /// <summary>An NtiVersion shifted right by 16 bits, as major.minor.revision.</summary>
        public static string GetNtiVersionString(ulong version)
        {
            return string.Format("{0}.{1}.{2}", (version >> 24) & 0xFF, (version >> 16) & 0xFF, (version >> 8) & 0xFF);
        }
    }

    public class NnmXrtChallengeConnect : NtiNetMsg
    {
        public NnmXrtChallengeConnect() : base(NtiOpCodes.NNM_XRT_CHALLENGE_CONNECT) { }
    }

    public class NnmChallengeRequest : NtiNetMsg
    {
        public NnmChallengeRequest() : base(NtiOpCodes.NNM_XRT_CHALLENGE_REQUEST) { }

        public byte[] ChallengeCode { get; set; }
    }

    public class NnmChallengeAnswer : NtiNetMsg
    {
        public NnmChallengeAnswer() : base(NtiOpCodes.NNM_XRT_CHALLENGE_ANSWER) { }

        public byte[] EncryptedChallengeCode { get; set; }
    }

    public class NnmChallengeResponse : NtiNetMsg
    {
        public NnmChallengeResponse() : base(NtiOpCodes.NNM_XRT_CHALLENGE_RESPONSE) { }

        public bool ChallengeAccepted { get; set; }
        public int ProtocolVersion { get; set; }
        public string BuildVersion { get; set; }
    }

    public class NnmAccessRequest : NtiNetMsg
    {
        public NnmAccessRequest() : base(NtiOpCodes.NNM_XRT_ACCESS_REQUEST) { }

        public string Token { get; set; }
    }

    public class NnmAccessResponse : NtiNetMsg
    {
        public NnmAccessResponse() : base(NtiOpCodes.NNM_XRT_ACCESS_RESPONSE) { }

        public bool AuthorizedConnection { get; set; }
    }

    public class NnmRebootRequest : NtiNetMsg
    {
        public NnmRebootRequest() : base(NtiOpCodes.NNM_REBOOT_REQUEST) { }
    }

    public class NnmAirLoggerClear : NtiNetMsg
    {
        public NnmAirLoggerClear() : base(NtiOpCodes.NNM_AIR_LOGGER_CLEAR) { }
    }

    public class NnmSwitchControllerRequest : NtiNetMsg
    {
        public NnmSwitchControllerRequest() : base(NtiOpCodes.NNM_SWITCH_CONTROLLER_REQUEST) { }
    }

    /// <summary>Asks whether any pool-ID user has site-all-call enabled; the site ACKs if one has.</summary>
    public class NnmQueryUserWithSiteAllCallEnabled : NtiNetMsg
    {
        public NnmQueryUserWithSiteAllCallEnabled() : base(NtiOpCodes.NNM_SAC_QUERY_CALL_IS_PERMITTED) { }
    }
}

namespace NnmMessaging.FileXfer
{
    /// <summary>Asks the site for one of its named data files; answered by NnmFileData or NnmNak.</summary>
    public class NnmFileGet : NtiNetMsg
    {
        public NnmFileGet() : base(NtiOpCodes.NNM_FILE_GET) { }

        public string Name { get; set; }
    }

    public class NnmFileData : NtiNetMsg
    {
        public NnmFileData() : base(NtiOpCodes.NNM_FILE_DATA) { }

        public string Name { get; set; }
        public string Content { get; set; }
    }

    /// <summary>Stores a named data file on the site; answered by NnmAck or NnmNak.</summary>
    public class NnmFilePut : NtiNetMsg
    {
        public NnmFilePut() : base(NtiOpCodes.NNM_FILE_PUT) { }

        public string Name { get; set; }
        public string Content { get; set; }
    }
}

namespace NnmMessaging.auth
{
    public class EchoConnectorLoginCredentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class NnmLoginRequest : NtiNetMsg
    {
        public NnmLoginRequest() : base(NtiOpCodes.NNM_LOGIN_REQUEST) { }

        public EchoConnectorLoginCredentials LoginCredentials { get; set; }
    }

    public class NnmXrtLoginRequestI18N : NtiNetMsg
    {
        public NnmXrtLoginRequestI18N() : base(NtiOpCodes.NNM_XRT_LOGIN_REQUEST_I18N) { }

        public string Username { get; set; }
        public string EncryptedPasswordLegacy { get; set; }
        public string EncryptedPassword { get; set; }
    }

    public class NnmLoginResponse : NtiNetMsg
    {
        public enum NnmLoginResponseTypes { LOGIN_OK, LOGIN_FAILED }

        public NnmLoginResponse() : base(NtiOpCodes.NNM_LOGIN_RESPONSE) { }

        public NnmLoginResponseTypes Response { get; set; }
    }

    /// <summary>
    /// New admin credentials: on an I18N site a role file checked against the old credentials,
    /// on a legacy site the new credentials alone.
    /// </summary>
    public class NnmXrtUserRolesSave : NtiNetMsg
    {
        public NnmXrtUserRolesSave() : base(NtiOpCodes.NNM_XRT_USER_ROLES_SAVE) { }

        public NtiUserRoleFileI18N Roles { get; set; }
        public UserArgs Credentials { get; set; }
    }
}
