using NnmMessaging;
using NnmMessaging.auth;
using NnmMessaging.Connections;

namespace XrtConfigurationTool
{
    /// <summary>
    /// The message builder of an XRT link: the common messages plus the XRT-only ones (NNM_XRT_*).
    /// </summary>
    public class XrtNtiNetMsgBuilder : NtiNetMsgBuilder
    {
        public XrtNtiNetMsgBuilder()
        {
            Register(typeof(NnmXrtChallengeConnect), typeof(NnmChallengeRequest), typeof(NnmChallengeAnswer),
                typeof(NnmChallengeResponse), typeof(NnmAccessRequest), typeof(NnmAccessResponse),
                typeof(NnmXrtLoginRequestI18N), typeof(NnmXrtUserRolesSave));
        }
    }
}
