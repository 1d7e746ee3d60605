// Stand-in for the XRT site (a gateway device): keeps its pool-ID users unchanged while a change
// of another client waits for a reboot, refusing the save as access denied.
using NnmMessaging;
using NnmMessaging.Connections;
using NnmMessaging.FileXfer;

namespace XrtSite
{
    public partial class Site
    {
        partial void HandleUsers(Session s, NtiNetMsg msg, ref NtiNetMsg reply)
        {
            if (msg is NnmFilePut put && (put.Name == NtiConfigurationManager.I18NClientsFile || put.Name == NtiConfigurationManager.LegacyClientsFile)
                && State.RebootState != RebootFlags.NONE && RebootStateHolder != s)
            {
                State.Log("Refused " + put.Name + ": reboot pending");
                reply = new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.SRV_ACC_DEN };
            }
        }
    }
}
