using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using XrtSite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XrtConfigurationTool.Tests
{
    /// <summary>Drives WinForms from a test: pumps messages and answers modal dialogs.</summary>
    public static class Ui
    {
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    return (T)f.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void Click(Form main, string menuItem)
        {
            Field<ToolStripMenuItem>(main, menuItem).PerformClick();
        }

        /// <summary>
        /// While the returned object lives, each new open form that the handler accepts (returns
        /// true) counts as answered; the handler presses its buttons. A WinForms timer runs it, so
        /// it also fires inside ShowDialog's and MessageBox's loops.
        /// </summary>
        public static IDisposable Answer(Func<Form, bool> handler)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Visible && !(x is Main)).ToArray())
                {
                    if (handler(f))
                    {
                        break;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>Presses the button whose text (without &amp;) is the given one.</summary>
        public static bool Press(Control form, string text)
        {
            Button b = All(form).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == text);
            b?.PerformClick();
            return b != null;
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control g in All(child))
                {
                    yield return g;
                }
            }
        }
    }

    /// <summary>Connects a shown Main to a site as a user would.</summary>
    public static class Session
    {
        /// <summary>Answers the socket dialog with the site's address and the login with the password.</summary>
        public static IDisposable Answers(SiteRunner site, string password = "admin")
        {
            return Ui.Answer(f =>
            {
                if (f is CPFormsControlsLib.Connect.SocketConnectForm)
                {
                    Ui.Field<ComboBox>(f, "cbHost").Text = "127.0.0.1";
                    Ui.Field<ComboBox>(f, "cbPort").Text = site.Site.Port.ToString();
                    return Ui.Press(f, "Connect");
                }
                if (f is CPFormsControlsLib.Connect.Login)
                {
                    Ui.Field<TextBox>(f, "txtPassword").Text = password;
                    return Ui.Press(f, "OK");
                }
                return false;
            });
        }

        public static Shown ConnectedMain(SiteRunner site, string password = "admin")
        {
            Shown shown = new Shown(new string[0]);
            using (Answers(site, password))
            {
                Ui.Click(shown.Main, "socketToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => Ui.Field<ToolStripStatusLabel>(shown.Main, "tssSiteNumber").Text != ""), "site details shown");
            }
            return shown;
        }
    }

    /// <summary>A shown Main, closed as a user closes it (which disconnects) when disposed.</summary>
    public sealed class Shown : IDisposable
    {
        public Shown(string[] args, bool show = true)
        {
            Main = new Main(args);
            if (show && !Main.IsDisposed)
            {
                Main.Show();
            }
        }

        public Main Main { get; }

        public void Dispose()
        {
            if (!Main.IsDisposed)
            {
                Main.Close();
                Main.Dispose();
            }
        }
    }

    /// <summary>A site stand-in on a free loopback port.</summary>
    public sealed class SiteRunner : IDisposable
    {
        public SiteRunner(params string[] options)
        {
            Site = XrtSite.Program.Parse(new[] { "--port", "0", "--ping-ms", "500" }.Concat(options).ToArray());
            Site.RebootMs = 300;
            Site.Start();
        }

        public Site Site { get; }

        public void Dispose()
        {
            Site.Stop();
        }
    }
}
