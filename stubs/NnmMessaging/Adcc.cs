// Stand-in for the maker's NnmMessaging library: the site's XRT (ADCC) configuration and its
// pool-ID users, as stored on the site.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using NnmMessaging.Util;

namespace NnmMessaging.Adcc
{
    public class AdccConfiguration
    {
        public int MaxTalkpaths { get; set; } = 16;
        public int HangTimeSeconds { get; set; } = 5;
        public int CallTimeoutSeconds { get; set; } = 60;
        public int RtpBasePort { get; set; } = 5000;
        public int JitterBufferMs { get; set; } = 60;
        public bool IsSiteAllCallEnabled { get; set; }

        /// <summary>Parses "1-3,5" into the sorted distinct numbers; throws FormatException on a bad range.</summary>
        public static List<int> GetIntegerRange(string text)
        {
            SortedSet<int> numbers = new SortedSet<int>();
            foreach (string part in text.Split(','))
            {
                string[] ends = part.Split('-');
                if (ends.Length > 2)
                {
                    throw new FormatException(part);
                }
                int from = int.Parse(ends[0].Trim()), to = int.Parse(ends[ends.Length - 1].Trim());
                if (from < 0 || to < from)
                {
                    throw new FormatException(part);
                }
                for (int n = from; n <= to; n++)
                {
                    numbers.Add(n);
                }
            }
            return numbers.ToList();
        }

        /// <summary>Writes sorted numbers as ranges: 1,2,3,5 gives "1-3,5".</summary>
        public static string GetRangeString(List<int> numbers)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < numbers.Count; i++)
            {
                int start = numbers[i];
                while (i + 1 < numbers.Count && numbers[i + 1] == numbers[i] + 1)
                {
                    i++;
                }
                parts.Add(start == numbers[i] ? start.ToString() : start + "-" + numbers[i]);
            }
            return string.Join(",", parts);
        }
    }

    public abstract class EchoUser
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public int MaxTalkpaths { get; set; }
        public string UserPassword { get; set; }
        public bool IsBillingEnabled { get; set; }
        public bool IsNWACEnabled { get; set; }
        public bool IsDataPathRegAuthorized { get; set; }
        public bool IsConfigApiEnabled { get; set; }
        public string GroupTalkpaths { get; set; } = "";
        public string PrivateTalkpaths { get; set; } = "";

        public void SetGroupTalkpaths(string ranges) { GroupTalkpaths = ranges; }

        public void SetPrivateTalkpaths(string ranges) { PrivateTalkpaths = ranges; }

        public string GetGrouptalkpaths() { return GroupTalkpaths; }

        public string GetPrivateTalkpaths() { return PrivateTalkpaths; }

        public string GetBillingString() { return IsBillingEnabled.ToString(); }

        public string GetNWACString() { return IsNWACEnabled.ToString(); }

        /// <summary>The same user in the other file format.</summary>
        public T CopyAs<T>() where T : EchoUser, new()
        {
            return new T
            {
                Id = Id, Username = Username, MaxTalkpaths = MaxTalkpaths, UserPassword = UserPassword,
                IsBillingEnabled = IsBillingEnabled, IsNWACEnabled = IsNWACEnabled,
                IsDataPathRegAuthorized = IsDataPathRegAuthorized, IsConfigApiEnabled = IsConfigApiEnabled,
                GroupTalkpaths = GroupTalkpaths, PrivateTalkpaths = PrivateTalkpaths
            };
        }
    }

    public class EchoUserI18N : EchoUser
    {
    }

    public class EchoUserLegacy : EchoUser
    {
    }

    public class EchoUserFileI18N
    {
        public EchoUserFileI18N() { }

        public EchoUserFileI18N(EchoUserFileLegacy legacy)
        {
            foreach (EchoUserLegacy u in legacy.EchoUserList)
            {
                EchoUserList.AddLast(u.CopyAs<EchoUserI18N>());
            }
        }

        public NtiList<EchoUserI18N> EchoUserList { get; set; } = new NtiList<EchoUserI18N>();
    }

    public class EchoUserFileLegacy
    {
        public EchoUserFileLegacy() { }

        public EchoUserFileLegacy(EchoUserFileI18N i18n)
        {
            foreach (EchoUserI18N u in i18n.EchoUserList)
            {
                EchoUserList.AddLast(u.CopyAs<EchoUserLegacy>());
            }
        }

        public NtiList<EchoUserLegacy> EchoUserList { get; set; } = new NtiList<EchoUserLegacy>();
    }
}
