// Stand-in for the maker's NnmMessaging library: the messages of the settings and site control
// windows (site clock) and the site's named data files that only they
// show: the permanent site-access registrations and the features.
using System;
using System.Collections.Generic;

namespace NnmMessaging
{
    /// <summary>Asks for the site's clock; answered by NnmDateTimeData.</summary>
    public class NnmDateTimeGet : NtiNetMsg
    {
        public NnmDateTimeGet() : base(NtiOpCodes.NNM_DATE_TIME_GET) { }
    }

    public class NnmDateTimeData : NtiNetMsg
    {
        public NnmDateTimeData() : base(NtiOpCodes.NNM_DATE_TIME_DATA) { }

        public DateTime SiteTime { get; set; }
    }

    /// <summary>Sets the site's clock; answered by NnmAck. The site applies it when it restarts.</summary>
    public class NnmDateTimeSet : NtiNetMsg
    {
        public NnmDateTimeSet() : base(NtiOpCodes.NNM_DATE_TIME_SET) { }

        public DateTime SiteTime { get; set; }
    }

    public class SiteAccessRegistration
    {
        public int UnitId { get; set; }
        public int SiteId { get; set; }
    }

    /// <summary>Units permanently allowed on a site (named file "siteaccess").</summary>
    public class SiteAccessRegistrationList
    {
        public const string FileName = "siteaccess";

        public List<SiteAccessRegistration> Registrations { get; set; } = new List<SiteAccessRegistration>();
    }

    public class SiteFeature
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>The site's features (named file "features").</summary>
    public class SiteFeatureList
    {
        public const string FileName = "features";

        public List<SiteFeature> Features { get; set; } = new List<SiteFeature>();
    }
}
