// Stand-in for the XRT site (a gateway device): serves the tool's requests from its SiteState,
// sends pings with its reboot state, and drops every link when it reboots.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using NnmMessaging;
using NnmMessaging.Adcc;
using NnmMessaging.auth;
using NnmMessaging.Connections;
using NnmMessaging.FileXfer;

namespace XrtSite
{
    public partial class Site
    {
        private readonly string stateFile;
        private readonly List<Session> sessions = new List<Session>();
        private TcpListener listener;
        private Timer pinger;

        public Site(SiteState state, string stateFile = null)
        {
            State = state;
            this.stateFile = stateFile;
        }

        public SiteState State { get; }
        public int Port { get; set; }
        public string SerialPath { get; set; }
        public int PingMs { get; set; } = 5000;
        public int RebootMs { get; set; } = 1500;

        /// <summary>How long a reboot keeps a serial line silent: longer than the tool's receive timeout, unless a new link starts.</summary>
        public int SerialRebootMs { get; set; } = 35000;

        /// <summary>The session that set the pending reboot, told so in its pings.</summary>
        internal Session RebootStateHolder { get; set; }

        public void Start()
        {
            if (SerialPath != null)
            {
                Stream input = new FileStream(SerialPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                Stream output = new FileStream(SerialPath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
                StartSession(input, output, null);
            }
            else
            {
                listener = new TcpListener(IPAddress.Loopback, Port);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                new Thread(AcceptLoop) { IsBackground = true }.Start(listener);
            }
            pinger = pinger ?? new Timer(_ => PingAll(), null, PingMs, PingMs);
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
            foreach (Session s in Sessions())
            {
                s.Close();
            }
        }

        internal Session[] Sessions()
        {
            lock (sessions)
            {
                return sessions.ToArray();
            }
        }

        private void AcceptLoop(object l)
        {
            TcpListener own = (TcpListener)l;
            try
            {
                while (true)
                {
                    TcpClient client = own.AcceptTcpClient();
                    StartSession(client.GetStream(), client.GetStream(), client);
                }
            }
            catch (Exception)
            {
            }
        }

        private void StartSession(Stream input, Stream output, IDisposable link)
        {
            Session s = new Session(this, input, output, link);
            lock (sessions)
            {
                sessions.Add(s);
            }
            new Thread(s.Run) { IsBackground = true }.Start();
        }

        internal void Ended(Session s)
        {
            lock (sessions)
            {
                sessions.Remove(s);
            }
        }

        private void PingAll()
        {
            foreach (Session s in Sessions())
            {
                s.Send(new NnmPing { RebootState = State.RebootState, YouAreTheRebootStateTokenHolder = RebootStateHolder == s });
            }
        }

        internal void Changed(Session by, string what)
        {
            lock (State)
            {
                State.Log(what);
                if (by != null && State.RebootState == RebootFlags.NONE)
                {
                    State.RebootState = RebootFlags.PENDING_REBOOT;
                    RebootStateHolder = by;
                }
                Persist();
            }
        }

        internal void Persist()
        {
            if (stateFile != null)
            {
                State.Save(stateFile);
            }
        }

        /// <summary>
        /// Tells every link it is rebooting, then drops them, counts the reboot, and listens again
        /// after RebootMs.
        /// </summary>
        public void Reboot()
        {
            State.RebootState = RebootFlags.REBOOT;
            PingAll();
            Thread.Sleep(300);
            lock (State)
            {
                State.Reboots++;
                State.RebootState = RebootFlags.NONE;
                RebootStateHolder = null;
                State.Log("Site rebooted");
                Persist();
            }
            DropLinks();
        }

        /// <summary>Drops every link as a restart does: a serial line stays open but goes silent.</summary>
        internal void DropLinks()
        {
            if (SerialPath != null)
            {
                foreach (Session s in Sessions())
                {
                    s.Reset(SerialRebootMs);
                }
                return;
            }
            Stop();
            Thread.Sleep(RebootMs);
            Start();
        }

        /// <summary>The reply to one request, or null for none.</summary>
        internal NtiNetMsg Handle(Session s, NtiNetMsg msg)
        {
            SiteState st = State;
            switch (msg)
            {
                case NnmXrtChallengeConnect _:
                    s.Challenge = new byte[8];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(s.Challenge);
                    }
                    return new NnmChallengeRequest { ChallengeCode = s.Challenge };
                case NnmChallengeAnswer answer:
                    bool ok = s.Challenge != null && answer.EncryptedChallengeCode != null
                        && new Tea().Encrypt(s.Challenge).SequenceEqual(answer.EncryptedChallengeCode);
                    s.ChallengePassed = ok;
                    return new NnmChallengeResponse { ChallengeAccepted = ok, ProtocolVersion = st.ProtocolVersion, BuildVersion = st.BuildVersion };
                case NnmPong _:
                    return null;
                case NnmXrtLoginRequestI18N i18n:
                    return Login(s, i18n.Username, st.IsI18N ? i18n.EncryptedPassword == st.AdminPassword : i18n.EncryptedPasswordLegacy == st.AdminPasswordLegacy);
                case NnmLoginRequest legacy:
                    return Login(s, legacy.LoginCredentials?.Username, legacy.LoginCredentials?.Password == st.AdminPasswordLegacy);
            }
            if (!s.LoggedIn)
            {
                return new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.SRV_ACC_DEN };
            }
            lock (st)
            {
                NtiNetMsg reply = null;
                HandleMaintenance(s, msg, ref reply);
                HandleSettings(s, msg, ref reply);
                HandleLogs(s, msg, ref reply);
                HandleUsers(s, msg, ref reply);
                if (reply != null)
                {
                    return reply;
                }
                switch (msg)
                {
                    case NnmNtiInfoReq _:
                        return new NnmNtiInfoResp
                        {
                            SiteId = st.SiteId, NtiVersion = st.NtiVersion, NtiVersionTypeNum = st.NtiVersionTypeNum, Role = st.Role,
                            State = st.State, NtiReboots = st.Reboots, WindRiverVersion = st.WindRiverVersion, AdccNoTalkpaths = st.AdccNoTalkpaths
                        };
                    case NnmFileGet get:
                        string content = st.GetFile(get.Name);
                        return content == null ? (NtiNetMsg)new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.INVALID_REQUEST }
                            : new NnmFileData { Name = get.Name, Content = content };
                    case NnmFilePut put:
                        st.PutFile(put.Name, put.Content);
                        Changed(s, "Saved " + put.Name);
                        return new NnmAck();
                    case NnmXrtUserRolesSave roles:
                        return SaveRoles(s, roles);
                    case NnmQueryUserWithSiteAllCallEnabled _:
                        return st.Get<AdccConfiguration>(NtiConfigurationManager.XrtConfigFile).IsSiteAllCallEnabled ? (NtiNetMsg)new NnmAck() : new NnmNak();
                    case NnmRebootRequest _:
                        st.Log("Reboot requested by " + s.User);
                        RebootStateHolder = s;
                        ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(200); Reboot(); });
                        return new NnmAck();
                }
            }
            return new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.INVALID_REQUEST };
        }

        // Requests of each group of windows, answered in Site.<Group>.cs; reply stays null when not handled.
        partial void HandleMaintenance(Session s, NtiNetMsg msg, ref NtiNetMsg reply);

        partial void HandleSettings(Session s, NtiNetMsg msg, ref NtiNetMsg reply);

        partial void HandleLogs(Session s, NtiNetMsg msg, ref NtiNetMsg reply);

        partial void HandleUsers(Session s, NtiNetMsg msg, ref NtiNetMsg reply);

        private NtiNetMsg Login(Session s, string user, bool passwordOk)
        {
            bool ok = s.ChallengePassed && passwordOk && string.Equals(user, State.AdminUsername, StringComparison.Ordinal);
            s.LoggedIn = ok;
            s.User = user;
            lock (State)
            {
                State.Log((ok ? "Login of " : "Failed login of ") + user);
            }
            return new NnmLoginResponse { Response = ok ? NnmLoginResponse.NnmLoginResponseTypes.LOGIN_OK : NnmLoginResponse.NnmLoginResponseTypes.LOGIN_FAILED };
        }

        private NtiNetMsg SaveRoles(Session s, NnmXrtUserRolesSave roles)
        {
            SiteState st = State;
            if (st.RebootState != RebootFlags.NONE && RebootStateHolder != s)
            {
                return new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.REBOOT_PENDING };
            }
            if (roles.Roles != null)
            {
                NtiUserRoleI18N admin = roles.Roles.UserRoles.FirstOrDefault(r => r.UserType == UserRole.UserRolesEnum.ADMIN);
                if (admin == null || roles.Credentials?.Username != st.AdminUsername || roles.Credentials.EncryptedPassword != st.AdminPassword)
                {
                    return new NnmNak { NakReasonCode = (int)NnmNak.NAK_REASONS.SRV_ACC_DEN };
                }
                st.AdminUsername = admin.Username;
                st.AdminPassword = admin.EncryptedPassword;
            }
            else
            {
                st.AdminUsername = roles.Credentials.Username;
                st.AdminPasswordLegacy = roles.Credentials.EncryptedPasswordLegacy;
            }
            st.Log("Admin credentials changed");
            Persist();
            return new NnmAck();
        }
    }

    /// <summary>One link to the tool.</summary>
    public class Session
    {
        private readonly Site site;
        private readonly Stream input;
        private readonly Stream output;
        private readonly IDisposable link;
        private readonly NtiNetMsgBuilder builder = new NtiNetMsgBuilder();

        public Session(Site site, Stream input, Stream output, IDisposable link)
        {
            this.site = site;
            this.input = input;
            this.output = output;
            this.link = link;
            builder.Register(typeof(NnmXrtChallengeConnect), typeof(NnmChallengeRequest), typeof(NnmChallengeAnswer),
                typeof(NnmChallengeResponse), typeof(NnmAccessRequest), typeof(NnmAccessResponse),
                typeof(NnmXrtLoginRequestI18N), typeof(NnmXrtUserRolesSave));
        }

        internal byte[] Challenge { get; set; }
        internal bool ChallengePassed { get; set; }
        internal bool LoggedIn { get; set; }

        private DateTime silentUntil;
        internal string User { get; set; }

        public void Run()
        {
            try
            {
                NtiNetMsg msg;
                while ((msg = builder.ReadFrame(input)) != null)
                {
                    if (msg is NnmXrtChallengeConnect)
                    {
                        silentUntil = DateTime.MinValue; // a new link: a reboot's silence has done its work
                    }
                    NtiNetMsg reply = DateTime.UtcNow < silentUntil ? null : site.Handle(this, msg);
                    if (reply != null)
                    {
                        reply.MessageId = msg.MessageId;
                        Send(reply);
                    }
                }
            }
            catch (Exception)
            {
            }
            Close();
        }

        public void Send(NtiNetMsg msg)
        {
            if (DateTime.UtcNow < silentUntil)
            {
                return;
            }
            byte[] frame = msg.ToFrame();
            lock (output)
            {
                try
                {
                    output.Write(frame, 0, frame.Length);
                    output.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Forgets the handshake and login and stays silent for silentMs, as a site rebooting on a
        /// line that stays open.
        /// </summary>
        public void Reset(int silentMs)
        {
            silentUntil = DateTime.UtcNow.AddMilliseconds(silentMs);
            Challenge = null;
            ChallengePassed = LoggedIn = false;
        }

        public void Close()
        {
            site.Ended(this);
            try { (link ?? input).Dispose(); } catch (Exception) { }
            try { output.Dispose(); } catch (Exception) { }
        }
    }
}
