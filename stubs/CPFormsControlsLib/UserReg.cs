// Stand-in for the maker's CPFormsControlsLib: user registration windows (UserRegForm, SiteAccessPermRegForm).
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NnmMessaging;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.UserReg
{
    /// <summary>
    /// Lists the units registered with the site. Its tool strip (with the search box) is merged
    /// into the main window's tool strip by the caller.
    /// </summary>
    public class UserRegForm : Form, IForceClose
    {
        private readonly NtiNetConnection netCon;
        private readonly Label lblStatus = new Label { Dock = DockStyle.Bottom };

        public UserRegForm(NtiNetConnection netCon)
        {
            this.netCon = netCon;
            Text = "Users";

            ChildSearchBox = new ToolStripTextBox { ToolTipText = "Search", AutoSize = false, Width = 200 };
            // Mono lays the box out before its strip has a width, squeezing its text box to 1 px
            // for good (it then takes no click); a minimum width keeps it as wide as the box.
            ChildSearchBox.TextBox.MinimumSize = new Size(200, 0);
            ChildToolStrip = new ToolStrip();
            ChildToolStrip.Items.Add(ChildSearchBox);
            ChildListUsers = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            ChildListUsers.Columns.Add("UnitId", "Unit ID");
            ChildListUsers.Columns.Add("Name", "Name");
            Controls.Add(ChildListUsers);
            Controls.Add(ChildToolStrip);
            Controls.Add(lblStatus);
        }

        public ToolStrip ChildToolStrip { get; }

        public ToolStripTextBox ChildSearchBox { get; }

        public DataGridView ChildListUsers { get; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                NtiUnitRecordList units = netCon.GetFile<NtiUnitRecordList>(NtiUnitRecordList.FileName, CancellationToken.None);
                foreach (NtiUnitRecord unit in units.Units)
                {
                    ChildListUsers.Rows.Add(unit.Id, unit.Name);
                }
                lblStatus.Text = units.Units.Count + " registered units";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Load failed: " + ex.Message;
            }
        }

        /// <summary>Shows only the rows with a cell that contains the text (case-insensitive).</summary>
        public void LiveSearch(string text)
        {
            string needle = text ?? string.Empty;
            ChildListUsers.CurrentCell = null;
            foreach (DataGridViewRow row in ChildListUsers.Rows)
            {
                bool match = needle.Length == 0;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    string value = Convert.ToString(cell.Value);
                    if (value != null && value.IndexOf(needle, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        match = true;
                        break;
                    }
                }
                row.Visible = match;
            }
        }

        public void ForceClose()
        {
            Close();
        }

        /// <summary>
        /// The caller takes the search box back from its tool strip in its FormClosed handler,
        /// which can run after the form's controls are gone, so the box is disposed after it.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            ChildSearchBox.Dispose();
        }
    }

    /// <summary>Shows and saves the site's permanent site-access registrations.</summary>
    public class SiteAccessPermRegForm : SiteFileForm<SiteAccessRegistrationList>
    {
        public SiteAccessPermRegForm(NtiNetConnection netCon)
            : base(netCon, SiteAccessRegistrationList.FileName, "Site Access Permanent Registration")
        {
        }
    }
}
