using System;
using System.Windows.Forms;

namespace XrtConfigurationTool.FormUtil
{
    /// <summary>
    /// Lays out the plain settings windows: labelled rows that fill the window and a
    /// row of buttons along its bottom edge (add the rows first, then the buttons).
    /// </summary>
    public static class FormRows
    {
        /// <summary>
        /// Pairs of a label text and its control, one pair a row. The rows are placed by hand, not
        /// in a TableLayoutPanel, since an ErrorProvider puts its icon beside the control in the
        /// control's parent.
        /// </summary>
        public static Panel Rows(params object[] rows)
        {
            Panel panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            int labelWidth = 0;
            for (int i = 0; i < rows.Length; i += 2)
            {
                labelWidth = Math.Max(labelWidth, TextRenderer.MeasureText((string)rows[i], panel.Font).Width);
            }
            for (int i = 0; i < rows.Length; i += 2)
            {
                Control control = (Control)rows[i + 1];
                control.SetBounds(labelWidth + 24, 12 + i * 15, 240, control.Height);
                panel.Controls.Add(new Label { Text = (string)rows[i], AutoSize = true, Left = 12, Top = 15 + i * 15 });
                panel.Controls.Add(control);
            }
            return panel;
        }

        /// <summary>Sizes a window to hold its rows (with room for error icons) and its buttons.</summary>
        public static void Fit(Form form, Panel rows)
        {
            int right = 0, bottom = 0;
            foreach (Control c in rows.Controls)
            {
                right = Math.Max(right, c.Right);
                bottom = Math.Max(bottom, c.Bottom);
            }
            form.ClientSize = new System.Drawing.Size(right + 36, bottom + 48);
        }

        /// <summary>The buttons from right to left.</summary>
        public static FlowLayoutPanel Buttons(params Button[] buttons)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            panel.Controls.AddRange(buttons);
            return panel;
        }

        public static Button Button(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }
    }
}
