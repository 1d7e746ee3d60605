// Stand-in for the maker's NnmMessaging library: the messages and data of the maintenance jobs
// (saving the XRT configuration, sending firmware) and the site's network settings file.
using NnmMessaging.Adcc;

namespace NnmMessaging
{
    /// <summary>Stores the XRT configuration on the site; answered by NnmXrtConfigSaveResp or NnmNak.</summary>
    public class NnmXrtConfigSave : NtiNetMsg
    {
        public NnmXrtConfigSave() : base(NtiOpCodes.NNM_XRT_CONFIG_SAVE) { }

        public AdccConfiguration Config { get; set; }
    }

    /// <summary>IsSiteRestarting: the site restarts itself to apply the change; else it waits for a reboot.</summary>
    public class NnmXrtConfigSaveResp : NtiNetMsg
    {
        public NnmXrtConfigSaveResp() : base(NtiOpCodes.NNM_XRT_CONFIG_SAVE_RESP) { }

        public bool IsSiteRestarting { get; set; }
    }

    /// <summary>One block of a firmware image, sent in order from offset 0; each is answered by NnmAck or NnmNak.</summary>
    public class NnmFirmwareBlock : NtiNetMsg
    {
        public NnmFirmwareBlock() : base(NtiOpCodes.NNM_FIRMWARE_BLOCK) { }

        public string FileName { get; set; }
        public long FileSize { get; set; }
        public long Offset { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>The firmware image the site last received, kept as its named file FileName.</summary>
    public class NtiFirmwareImage
    {
        public const string FileName = "firmware";

        public string Name { get; set; }
        public long Size { get; set; }
    }
}

namespace NnmMessaging.Connections
{
    /// <summary>The site's network settings, kept as its named file FileName.</summary>
    public class NtiNetworkSettings
    {
        public const string FileName = "network";

        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
    }
}
