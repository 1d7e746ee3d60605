// Stand-in for the maker's CPFormsControlsLib: connection dialogs (serial, socket) and the login dialog.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NnmMessaging.auth;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.Connect
{
    /// <summary>
    /// Asks for a serial port and opens it. After DialogResult.OK, <see cref="con"/> is the open
    /// connection and <see cref="args"/> the arguments it was opened with.
    /// </summary>
    public class SerialConnectForm : Form
    {
        private readonly NtiNetMsgBuilder msgBuilder;

        /// <summary>The opened connection; null until the dialog succeeds.</summary>
        public NtiConnection con;

        /// <summary>The arguments the connection was opened with; null until the dialog succeeds.</summary>
        public NtiSerialConnectionArgs args;

        public SerialConnectForm(NtiNetMsgBuilder msgBuilder)
        {
            this.msgBuilder = msgBuilder;
        }
    }

    /// <summary>
    /// Asks for a host and port and opens a socket connection. After DialogResult.OK,
    /// <see cref="scon"/> is the open connection. The recent-entry lists are filled by the
    /// caller before showing and read back after.
    /// </summary>
    public class SocketConnectForm : Form
    {
        private readonly NtiNetMsgBuilder msgBuilder;
        private readonly int defaultPort;

        /// <summary>The opened connection; null until the dialog succeeds.</summary>
        public NtiSocketConnection scon;

        /// <summary>Recently used host addresses, offered for auto-completion.</summary>
        public List<string> autoCompleteIpList = new List<string>();

        /// <summary>Recently used ports, offered for auto-completion.</summary>
        public List<string> autoCompletePortList = new List<string>();

        public SocketConnectForm(NtiNetMsgBuilder msgBuilder, int defaultPort)
        {
            this.msgBuilder = msgBuilder;
            this.defaultPort = defaultPort;
        }
    }

    /// <summary>
    /// Asks for user name and password. After DialogResult.OK, <see cref="userArgs"/> holds the
    /// user name and the encrypted passwords.
    /// </summary>
    public class Login : Form
    {
        /// <summary>The entered credentials; null until the dialog succeeds.</summary>
        public UserArgs userArgs;

        public Login()
        {
        }
    }
}
