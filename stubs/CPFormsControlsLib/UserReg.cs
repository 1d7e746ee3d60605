// Stand-in for the maker's CPFormsControlsLib: user registration windows (UserRegForm, SiteAccessPermRegForm).
using System;
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.UserReg
{
    /// <summary>
    /// Lists the site's registered users. Its tool strip (with the search box) is merged into the
    /// main window's tool strip by the caller.
    /// </summary>
    public class UserRegForm : Form, IForceClose
    {
        private readonly NtiNetConnection netCon;

        public UserRegForm(NtiNetConnection netCon)
        {
            this.netCon = netCon;

            ChildSearchBox = new ToolStripTextBox();
            ChildToolStrip = new ToolStrip();
            ChildToolStrip.Items.Add(ChildSearchBox);
            ChildListUsers = new DataGridView { Dock = DockStyle.Fill };
            Controls.Add(ChildListUsers);
            Controls.Add(ChildToolStrip);
        }

        public ToolStrip ChildToolStrip { get; }

        public ToolStripTextBox ChildSearchBox { get; }

        public DataGridView ChildListUsers { get; }

        /// <summary>Shows only the rows with a cell that contains the text (case-insensitive).</summary>
        public void LiveSearch(string text)
        {
            string needle = text ?? string.Empty;
            foreach (DataGridViewRow row in ChildListUsers.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }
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
    }

    /// <summary>Site access permanent registration.</summary>
    public class SiteAccessPermRegForm : Form
    {
        private readonly NtiNetConnection netCon;

        public SiteAccessPermRegForm(NtiNetConnection netCon)
        {
            this.netCon = netCon;
        }
    }
}
