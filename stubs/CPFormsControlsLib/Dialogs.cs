// Stand-in for the maker's CPFormsControlsLib: plain layout for the stand-in windows (labelled
// rows and a button row) and the base of the settings windows that edit one of the site's data
// files in a property grid.
using System;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib
{
    public static class Dialogs
    {
        /// <summary>Lays out labelled rows top to bottom and a row of buttons under them.</summary>
        public static void Layout(Form form, string title, object[] rows, params Button[] buttons)
        {
            form.Text = title;
            form.StartPosition = FormStartPosition.CenterParent;
            int y = 12;
            for (int i = 0; i < rows.Length; i += 2)
            {
                Control c = (Control)rows[i + 1];
                if (rows[i] != null)
                {
                    form.Controls.Add(new Label { Text = (string)rows[i], Left = 12, Top = y + 3, Width = 130 });
                }
                c.Left = rows[i] != null ? 150 : 12;
                c.Top = y;
                c.Width = rows[i] != null ? 220 : 358;
                form.Controls.Add(c);
                y += c.Height + 8;
            }
            int x = 370;
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                x -= 85;
                buttons[i].SetBounds(x, y + 4, 80, 26);
                form.Controls.Add(buttons[i]);
            }
            form.ClientSize = new System.Drawing.Size(384, y + 42);
        }

        public static Button Button(string text, EventHandler click)
        {
            Button b = new Button { Text = text };
            b.Click += click;
            return b;
        }
    }

    /// <summary>
    /// Loads one of the site's named data files, shows it in a property grid and saves it back.
    /// </summary>
    public class SiteFileForm<T> : Form where T : class, new()
    {
        protected readonly NtiNetConnection netCon;
        protected readonly CancellationTokenSource tokenSource = new CancellationTokenSource();
        private readonly string fileName;
        private readonly PropertyGrid grid = new PropertyGrid { Height = 260, ToolbarVisible = false };
        protected readonly Label lblStatus = new Label { Height = 20 };

        public SiteFileForm(NtiNetConnection netCon, string fileName, string title)
        {
            this.netCon = netCon;
            this.fileName = fileName;
            Dialogs.Layout(this, title, new object[] { null, grid, null, lblStatus },
                Dialogs.Button("&Save", (s, e) => Save()), Dialogs.Button("&Close", (s, e) => Close()));
        }

        public T Data { get; private set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                Data = netCon.GetFile<T>(fileName, tokenSource.Token);
            }
            catch (NnmMessaging.Util.Communication.NnmCommNakException)
            {
                Data = new T();
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Load failed: " + ex.Message;
                return;
            }
            grid.SelectedObject = Data;
        }

        /// <summary>Sends the edited data to the site; true when the site stored it.</summary>
        public bool Save()
        {
            try
            {
                netCon.PutFile(fileName, Data, tokenSource.Token);
                lblStatus.Text = "Saved.";
                OnSaved();
                return true;
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Save failed: " + ex.Message;
                return false;
            }
        }

        protected virtual void OnSaved()
        {
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            tokenSource.Cancel();
            base.OnFormClosed(e);
        }
    }
}
