// Stand-in for the XRT site (a gateway device): the requests of the settings and site control
// windows: the site clock, this site's own entry in the site list, the feature list and the
// switch of the failover controllers. Changes the site takes up
// only as it starts make it restart.
using System;
using System.Linq;
using NnmMessaging;
using NnmMessaging.Failover;
using NnmMessaging.FileXfer;

namespace XrtSite
{
    public partial class Site
    {
        partial void HandleSettings(Session s, NtiNetMsg msg, ref NtiNetMsg reply)
        {
            SiteState st = State;
            switch (msg)
            {
                case NnmDateTimeGet _:
                    reply = new NnmDateTimeData { SiteTime = DateTime.Now.AddTicks(st.ClockOffsetTicks) };
                    break;
                case NnmDateTimeSet set:
                    st.ClockOffsetTicks = (set.SiteTime - DateTime.Now).Ticks;
                    RestartToApply("Date/time set to " + set.SiteTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    reply = new NnmAck();
                    break;
                case NnmFilePut put when put.Name == NtiSiteList.FileName && OwnEntry(st.GetFile(put.Name)) != OwnEntry(put.Content):
                    // This site's own entry (its address and port) is taken up only as the site starts.
                    st.PutFile(put.Name, put.Content);
                    RestartToApply("Saved " + put.Name);
                    reply = new NnmAck();
                    break;
                case NnmFileGet get when get.Name == SiteFeatureList.FileName && st.GetFile(get.Name) == null:
                    SiteFeatureList features = new SiteFeatureList();
                    features.Features.Add(new SiteFeature { Name = "Talkpaths", Enabled = true, Quantity = st.AdccNoTalkpaths });
                    features.Features.Add(new SiteFeature { Name = "Controller failover", Enabled = st.Role != FailoverRole.None });
                    reply = new NnmFileData { Name = get.Name, Content = NtiNetMsg.ToXml(features) };
                    break;
                case NnmSwitchControllerRequest _:
                    if (st.Role == FailoverRole.None)
                    {
                        reply = new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.INVALID_REQUEST };
                        break;
                    }
                    st.Role = st.Role == FailoverRole.PrimaryController ? FailoverRole.SecondaryController : FailoverRole.PrimaryController;
                    st.Log("Controller switch requested by " + s.User + ": now " + st.Role);
                    Persist();
                    reply = new NnmAck();
                    break;
            }
        }

        /// <summary>This site's entry in a site list, as XML; empty when it has none.</summary>
        private string OwnEntry(string siteList)
        {
            NtiSiteEntry own = NtiNetMsg.FromXml<NtiSiteList>(siteList).Sites.FirstOrDefault(x => x.SiteId == State.SiteId);
            return own == null ? "" : NtiNetMsg.ToXml(own);
        }
    }
}
