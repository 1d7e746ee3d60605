// Stand-in for the XRT site (a gateway device): saving the XRT configuration, the network
// settings and the properties change file, and receiving firmware. Changes the site applies by
// restarting make it restart.
using System.IO;
using System.Threading;
using NnmMessaging;
using NnmMessaging.Adcc;
using NnmMessaging.Connections;
using NnmMessaging.FileXfer;

namespace XrtSite
{
    public partial class Site
    {
        /// <summary>The firmware image being received, null between transfers.</summary>
        private MemoryStream firmware;

        partial void HandleMaintenance(Session s, NtiNetMsg msg, ref NtiNetMsg reply)
        {
            switch (msg)
            {
                case NnmXrtConfigSave save:
                    // The RTP values are taken up only when the site starts, so it restarts to
                    // apply them; the other values wait for a reboot.
                    AdccConfiguration old = State.Get<AdccConfiguration>(NtiConfigurationManager.XrtConfigFile);
                    bool restart = old.RtpBasePort != save.Config.RtpBasePort || old.JitterBufferMs != save.Config.JitterBufferMs;
                    State.PutFile(NtiConfigurationManager.XrtConfigFile, NtiNetMsg.ToXml(save.Config));
                    if (restart)
                    {
                        RestartToApply("Saved " + NtiConfigurationManager.XrtConfigFile);
                    }
                    else
                    {
                        Changed(s, "Saved " + NtiConfigurationManager.XrtConfigFile);
                    }
                    reply = new NnmXrtConfigSaveResp { IsSiteRestarting = restart };
                    break;
                case NnmFilePut put when put.Name == NtiNetworkSettings.FileName || put.Name == NtiConfigurationManager.XrtPropertiesFile:
                    State.PutFile(put.Name, put.Content);
                    RestartToApply("Saved " + put.Name);
                    reply = new NnmAck();
                    break;
                case NnmFirmwareBlock block:
                    reply = ReceiveFirmware(block);
                    break;
            }
        }

        private NtiNetMsg ReceiveFirmware(NnmFirmwareBlock block)
        {
            if (block.Offset == 0)
            {
                firmware = new MemoryStream();
            }
            byte[] data = block.Data ?? new byte[0];
            if (firmware == null || firmware.Length != block.Offset || block.Offset + data.Length > block.FileSize)
            {
                firmware = null;
                return new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.INVALID_REQUEST };
            }
            firmware.Write(data, 0, data.Length);
            if (firmware.Length == block.FileSize)
            {
                firmware = null;
                State.PutFile(NtiFirmwareImage.FileName, NtiNetMsg.ToXml(new NtiFirmwareImage { Name = block.FileName, Size = block.FileSize }));
                RestartToApply("Firmware " + block.FileName + " received (" + block.FileSize + " bytes)");
            }
            return new NnmAck();
        }

        /// <summary>Logs the change and restarts shortly after the answer has gone out.</summary>
        private void RestartToApply(string what)
        {
            State.Log(what + "; restarting to apply it");
            Persist();
            ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(500); Reboot(); });
        }
    }
}
