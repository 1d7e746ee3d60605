// Stand-in for the maker's NnmMessaging library: a link to the site over a byte stream (a TCP
// socket, or a serial line opened as a plain stream), with a reader thread, request/reply
// matching by message id and a receive timeout that reports the link as lost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace NnmMessaging.Connections
{
    public delegate void NnmHandler(object sender, NtiNetMsg msg);

    public delegate void NnmConnectionStatus(object sender);

    public abstract class NtiConnectionArgs
    {
    }

    public class NtiSocketConnectionArgs : NtiConnectionArgs
    {
        public string Host { get; set; }
        public int Port { get; set; }
    }

    public class NtiSerialConnectionArgs : NtiConnectionArgs
    {
        public string PortName { get; set; }
        public int BaudRate = 9600;
        public bool EnableModem;
    }

    public abstract class NtiConnection
    {
        private readonly object writeLock = new object();
        private readonly Dictionary<int, NtiNetMsg[]> waiters = new Dictionary<int, NtiNetMsg[]>();
        private Stream input;
        private Stream output;
        private Timer watchdog;
        private DateTime lastTraffic;
        private int nextId;
        private bool closing;

        protected NtiConnection(NtiNetMsgBuilder builder)
        {
            MsgBuilder = builder;
        }

        public event NnmHandler NnmReceived;

        public event NnmConnectionStatus NnmConnectionLoss;

        public NtiNetMsgBuilder MsgBuilder { get; }

        public NtiConnectionArgs Args { get; private set; }

        /// <summary>Milliseconds without traffic from the site before the link counts as lost.</summary>
        public int Timeout { get; set; } = 30000;

        public bool IsConnected { get; private set; }

        protected abstract void Open(NtiConnectionArgs args, out Stream input, out Stream output);

        public bool Connect(NtiConnectionArgs args)
        {
            try
            {
                Open(args, out input, out output);
            }
            catch (Exception)
            {
                return false;
            }
            Args = args;
            IsConnected = true;
            closing = false;
            BumpTimeout();
            new Thread(ReadLoop) { IsBackground = true, Name = "NtiConnection reader" }.Start();
            watchdog = new Timer(_ => { if ((DateTime.UtcNow - lastTraffic).TotalMilliseconds > Timeout) Lost(); }, null, 1000, 1000);
            return true;
        }

        public void BumpTimeout()
        {
            lastTraffic = DateTime.UtcNow;
        }

        public void Send(NtiNetMsg msg)
        {
            lock (writeLock)
            {
                if (BitConverter.ToInt32(msg.MessageId.val, 0) == 0)
                {
                    msg.MessageId.val = BitConverter.GetBytes(Interlocked.Increment(ref nextId));
                }
                if (!IsConnected)
                {
                    return;
                }
                byte[] frame = msg.ToFrame();
                try
                {
                    output.Write(frame, 0, frame.Length);
                    output.Flush();
                }
                catch (Exception)
                {
                    Lost();
                }
            }
        }

        /// <summary>Sends and waits for the reply that carries the same message id; null on timeout.</summary>
        public NtiNetMsg SendWait(NtiNetMsg msg, int timeoutMs)
        {
            msg.MessageId.val = BitConverter.GetBytes(Interlocked.Increment(ref nextId));
            int id = BitConverter.ToInt32(msg.MessageId.val, 0);
            NtiNetMsg[] slot = new NtiNetMsg[1];
            lock (waiters)
            {
                waiters[id] = slot;
            }
            Send(msg);
            lock (waiters)
            {
                DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
                while (slot[0] == null && IsConnected && DateTime.UtcNow < end)
                {
                    Monitor.Wait(waiters, end - DateTime.UtcNow);
                }
                waiters.Remove(id);
            }
            return slot[0];
        }

        /// <summary>Closes the link; like a loss, it raises NnmConnectionLoss.</summary>
        public void Disconnect()
        {
            Lost();
        }

        private void Close()
        {
            IsConnected = false;
            watchdog?.Dispose();
            try { input?.Close(); } catch (Exception) { }
            try { output?.Close(); } catch (Exception) { }
            lock (waiters)
            {
                Monitor.PulseAll(waiters);
            }
        }

        /// <summary>
        /// Reports the loss once, before the link reads as closed, so that whoever waits for the
        /// drop (the reboot window) sees it only after the handlers were told.
        /// </summary>
        private void Lost()
        {
            bool report;
            lock (writeLock)
            {
                report = IsConnected && !closing;
                closing = true;
            }
            if (report)
            {
                NnmConnectionLoss?.Invoke(this);
            }
            lock (writeLock)
            {
                Close();
            }
        }

        private void ReadLoop()
        {
            try
            {
                NtiNetMsg msg;
                while ((msg = MsgBuilder.ReadFrame(input)) != null)
                {
                    BumpTimeout();
                    int id = BitConverter.ToInt32(msg.MessageId.val, 0);
                    bool matched = false;
                    lock (waiters)
                    {
                        if (waiters.TryGetValue(id, out NtiNetMsg[] slot) && !(msg is NnmPing))
                        {
                            slot[0] = msg;
                            matched = true;
                            Monitor.PulseAll(waiters);
                        }
                    }
                    if (!matched)
                    {
                        NnmReceived?.Invoke(this, msg);
                    }
                }
            }
            catch (Exception)
            {
            }
            Lost();
        }
    }

    public class NtiSocketConnection : NtiConnection
    {
        public IPAddress address;
        public int port;

        public NtiSocketConnection(NtiNetMsgBuilder builder) : base(builder) { }

        protected override void Open(NtiConnectionArgs args, out Stream input, out Stream output)
        {
            NtiSocketConnectionArgs a = (NtiSocketConnectionArgs)args;
            if (!IPAddress.TryParse(a.Host, out address))
            {
                address = Dns.GetHostAddresses(a.Host)[0];
            }
            port = a.Port;
            TcpClient client = new TcpClient();
            client.Connect(address, port);
            input = output = client.GetStream();
        }
    }

    /// <summary>
    /// Opens PortName as a plain byte stream (a serial device or a pty), since Mono's SerialPort
    /// cannot open a pty; the baud rate is the line's own setting.
    /// </summary>
    public class NtiSerialConnection : NtiConnection
    {
        public NtiSerialConnection(NtiNetMsgBuilder builder) : base(builder) { }

        protected override void Open(NtiConnectionArgs args, out Stream input, out Stream output)
        {
            string port = ((NtiSerialConnectionArgs)args).PortName;
            input = new LineInput(port);
            output = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
        }

        /// <summary>
        /// The line's input. Under Mono, closing a pty does not wake a read blocked on it, and that
        /// reader would take the next connection's bytes; so a read waits in short polls. Once
        /// closed, the reader goes on to the line's first silence, so that it stops between
        /// frames, and closing waits for it before the descriptor goes. Opening drops what the
        /// line held from before, such as frames sent while no link had it open.
        /// </summary>
        private sealed class LineInput : FileStream
        {
            private readonly object reading = new object();
            private readonly ManualResetEventSlim stopped = new ManualResetEventSlim();
            private readonly int fd;
            private volatile bool closed;
            private bool released;

            public LineInput(string port) : base(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1)
            {
                fd = (int)SafeFileHandle.DangerousGetHandle();
                tcflush(fd, 0); // TCIFLUSH
            }

            private struct PollFd
            {
                public int Fd;
                public short Events;
                public short Revents;
            }

            [DllImport("libc")]
            private static extern int poll(ref PollFd fds, uint count, int timeoutMs);

            [DllImport("libc")]
            private static extern int tcflush(int fd, int queue);

            [DllImport("libc")]
            private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);

            public override int Read(byte[] buffer, int offset, int count)
            {
                lock (reading)
                {
                    PollFd wait = new PollFd { Fd = fd, Events = 1 }; // POLLIN
                    while (!released && poll(ref wait, 1, 100) <= 0)
                    {
                        if (closed)
                        {
                            stopped.Set();
                            return 0;
                        }
                    }
                    if (released)
                    {
                        return 0;
                    }
                    byte[] got = new byte[count];
                    int n = Math.Max((int)read(fd, got, (IntPtr)count), 0);
                    Array.Copy(got, 0, buffer, offset, n);
                    return n;
                }
            }

            protected override void Dispose(bool disposing)
            {
                closed = true;
                stopped.Wait(500);
                lock (reading)
                {
                    released = true;
                    base.Dispose(disposing);
                }
            }
        }
    }

    /// <summary>One request to the site: a plain send, or a send that waits for its reply.</summary>
    public class NnmTrans
    {
        public enum NNM_MSGIDS { NNM_SAC_QUERY_CALL_IS_PERMITTED = NtiOpCodes.NNM_SAC_QUERY_CALL_IS_PERMITTED }

        private readonly NtiConnection con;

        public NnmTrans(NtiConnection con)
        {
            this.con = con;
        }

        /// <summary>The message type whose reply ends the wait.</summary>
        public int SatisfyTimerOnMsgType;

        public int Timeout = 10000;

        public void Send(NtiNetMsg msg)
        {
            con.Send(msg);
        }

        /// <summary>The reply, or null when none came in time or there is no link.</summary>
        public NtiNetMsg SendWait(NtiNetMsg msg)
        {
            return con?.SendWait(msg, Timeout);
        }
    }
}
