// Stand-in for the maker's CPFormsControlsLib: connection dialogs (serial, socket) and the login dialog.
using System;
using System.Collections.Generic;
using System.IO.Ports;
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
        private readonly ComboBox cbPort = new ComboBox();
        private readonly ComboBox cbBaud = new ComboBox();

        /// <summary>The opened connection; null until the dialog succeeds.</summary>
        public NtiConnection con;

        /// <summary>The arguments the connection was opened with; null until the dialog succeeds.</summary>
        public NtiSerialConnectionArgs args;

        public SerialConnectForm(NtiNetMsgBuilder msgBuilder)
        {
            this.msgBuilder = msgBuilder;
            cbPort.Items.AddRange(SerialPort.GetPortNames());
            cbBaud.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            cbBaud.Text = "9600";
            Dialogs.Layout(this, "Serial Connection", new object[] { "Port:", cbPort, "Baud rate:", cbBaud },
                Dialogs.Button("&Connect", (s, e) => DoConnect()), Dialogs.Button("Cancel", (s, e) => DialogResult = DialogResult.Cancel));
        }

        private void DoConnect()
        {
            NtiSerialConnectionArgs a = new NtiSerialConnectionArgs { PortName = cbPort.Text.Trim() };
            NtiSerialConnection c = new NtiSerialConnection(msgBuilder);
            if (!int.TryParse(cbBaud.Text, out a.BaudRate) || !c.Connect(a))
            {
                MessageBox.Show(this, "Could not open " + a.PortName + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            con = c;
            args = a;
            DialogResult = DialogResult.OK;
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
        private readonly ComboBox cbHost = new ComboBox { AutoCompleteMode = AutoCompleteMode.SuggestAppend, AutoCompleteSource = AutoCompleteSource.ListItems };
        private readonly ComboBox cbPort = new ComboBox { AutoCompleteMode = AutoCompleteMode.SuggestAppend, AutoCompleteSource = AutoCompleteSource.ListItems };

        /// <summary>The opened connection; null until the dialog succeeds.</summary>
        public NtiSocketConnection scon;

        /// <summary>Recently used host addresses, offered for auto-completion.</summary>
        public List<string> autoCompleteIpList = new List<string>();

        /// <summary>Recently used ports, offered for auto-completion.</summary>
        public List<string> autoCompletePortList = new List<string>();

        public SocketConnectForm(NtiNetMsgBuilder msgBuilder, int defaultPort)
        {
            this.msgBuilder = msgBuilder;
            cbPort.Text = defaultPort.ToString();
            Dialogs.Layout(this, "Socket Connection", new object[] { "Host:", cbHost, "Port:", cbPort },
                Dialogs.Button("&Connect", (s, e) => DoConnect()), Dialogs.Button("Cancel", (s, e) => DialogResult = DialogResult.Cancel));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            cbHost.Items.AddRange(autoCompleteIpList.ToArray());
            cbPort.Items.AddRange(autoCompletePortList.ToArray());
            if (cbHost.Text == "" && autoCompleteIpList.Count > 0)
            {
                cbHost.Text = autoCompleteIpList[autoCompleteIpList.Count - 1];
            }
        }

        private void DoConnect()
        {
            NtiSocketConnection c = new NtiSocketConnection(msgBuilder);
            if (!int.TryParse(cbPort.Text, out int port) || !c.Connect(new NtiSocketConnectionArgs { Host = cbHost.Text.Trim(), Port = port }))
            {
                MessageBox.Show(this, "Could not connect to " + cbHost.Text + ":" + cbPort.Text + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Remember(autoCompleteIpList, cbHost.Text.Trim());
            Remember(autoCompletePortList, port.ToString());
            scon = c;
            DialogResult = DialogResult.OK;
        }

        private static void Remember(List<string> list, string entry)
        {
            list.Remove(entry);
            list.Add(entry);
        }
    }

    /// <summary>
    /// Asks for user name and password. After DialogResult.OK, <see cref="userArgs"/> holds the
    /// user name and the password in its legacy (ASCII) and UTF-8 byte-shift encodings.
    /// </summary>
    public class Login : Form
    {
        private readonly TextBox txtUser = new TextBox { Text = "admin" };
        private readonly TextBox txtPassword = new TextBox { UseSystemPasswordChar = true };

        /// <summary>The entered credentials; null until the dialog succeeds.</summary>
        public UserArgs userArgs;

        public Login()
        {
            Button ok = Dialogs.Button("OK", (s, e) =>
            {
                userArgs = new UserArgs
                {
                    Username = txtUser.Text,
                    EncryptedPasswordLegacy = ByteShift.EncryptPasswordAscii(txtPassword.Text),
                    EncryptedPassword = ByteShift.EncryptPasswordUtf8(txtPassword.Text)
                };
                DialogResult = DialogResult.OK;
            });
            Dialogs.Layout(this, "Login", new object[] { "User name:", txtUser, "Password:", txtPassword },
                ok, Dialogs.Button("Cancel", (s, e) => DialogResult = DialogResult.Cancel));
            AcceptButton = ok;
        }
    }
}
