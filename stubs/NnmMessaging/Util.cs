// Stand-in for the maker's NnmMessaging library: version, enum and list helpers, the
// communication exceptions, and the namespaces the program imports.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace NnmMessaging.Util
{
    /// <summary>A list with the linked-list calls the program uses, kept serializable.</summary>
    public class NtiList<T> : List<T>
    {
        public void AddFirst(T item) { Insert(0, item); }

        public void AddLast(T item) { Add(item); }
    }

    public class ComEnum
    {
        public enum DeviceTypeEnum { XRT, XRC }
    }

    public class AppIdentifier
    {
        public static AppIdentifier Instance { get; } = new AppIdentifier();

        public ComEnum.DeviceTypeEnum AppType { get; set; }
    }

    /// <summary>Site type numbers, as reported in NtiVersionTypeNum.</summary>
    public enum Tvt
    {
        [Description("XRT ")] XRT = 1,
        [Description("XRC ")] XRC = 2,
        [Description("XRT Lab ")] XRT_LAB = 3
    }

    /// <summary>This program's own version, read from its entry assembly.</summary>
    public class NtiVersion
    {
        public string buildBranch = "";
        public int buildNumber;
        private Version version;

        public bool IsCustomerBuild => buildNumber == 0 && string.IsNullOrEmpty(buildBranch);

        /// <summary>The NtiVersion number of a major.minor release: major and minor in the top bytes.</summary>
        public static ulong Of(int major, int minor)
        {
            return ((ulong)major << 40) | ((ulong)minor << 32);
        }

        public static NtiVersion CurrentVersion()
        {
            Assembly a = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            Version v = a.GetName().Version;
            return new NtiVersion { version = v, buildNumber = v.Revision };
        }

        public string GetVersionString()
        {
            return version.ToString(3);
        }
    }

    public static class EnumExtensions
    {
        public static bool TryConvertToEnum<T>(this int value, ref T result) where T : struct
        {
            if (!Enum.IsDefined(typeof(T), value))
            {
                return false;
            }
            result = (T)Enum.ToObject(typeof(T), value);
            return true;
        }

        public static string DescriptionAttr<T>(this T value)
        {
            FieldInfo field = typeof(T).GetField(value.ToString());
            DescriptionAttribute d = field?.GetCustomAttribute<DescriptionAttribute>();
            return d != null ? d.Description : value.ToString();
        }

        public static string Description(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute d = field?.GetCustomAttribute<DescriptionAttribute>();
            return d != null ? d.Description : value.ToString();
        }
    }
}

namespace NnmMessaging.Util.Communication
{
    public class NnmCommNakException : Exception
    {
        public NnmCommNakException(NnmNak.NAK_REASONS reason) : base("NAK: " + reason)
        {
            NakReason = reason;
        }

        public NnmNak.NAK_REASONS NakReason { get; }
    }

    public class NnmCommTimeoutException : Exception
    {
        public NnmCommTimeoutException() : base("No reply from the site") { }
    }
}

namespace NnmMessaging.Util.Translate
{
    /// <summary>Marks this namespace; the program imports it but uses none of its types.</summary>
    public static class TranslateNamespace
    {
    }
}

namespace Trident
{
    /// <summary>Marks this namespace; the program imports it but uses none of its types.</summary>
    public static class TridentNamespace
    {
    }
}

namespace NnmMessaging.Failover
{
    public enum FailoverRole
    {
        [Description("None")] None,
        [Description("Primary")] PrimaryController,
        [Description("Secondary")] SecondaryController
    }

    public enum FailoverState { Active, Inactive }
}
