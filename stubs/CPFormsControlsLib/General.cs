// Stand-in for the maker's CPFormsControlsLib: general control helpers (ControlExtentions).
using System.Windows.Forms;

namespace CPFormsControlsLib.General
{
    /// <summary>Extension helpers for controls (the maker's spelling is kept).</summary>
    public static class ControlExtentions
    {
        /// <summary>
        /// Tells the user that the site has a reboot pending. Runs on the control's UI thread.
        /// </summary>
        public static void ShowRebootPendingWarning(this Control c)
        {
            if (c.InvokeRequired)
            {
                c.Invoke((MethodInvoker)delegate { ShowRebootPendingWarning(c); });
                return;
            }
            MessageBox.Show(c, Translator.Lang.GetString("@ControlExtentions_RebootPending"));
        }

        /// <summary>
        /// Makes the control's contents read-only: text boxes become ReadOnly, containers are
        /// walked, every other child control is disabled. The control itself stays enabled.
        /// </summary>
        public static void SetReadOnly(this Control c, bool readOnly)
        {
            foreach (Control child in c.Controls)
            {
                if (child is TextBoxBase textBox)
                {
                    textBox.ReadOnly = readOnly;
                }
                else if (child.HasChildren)
                {
                    child.SetReadOnly(readOnly);
                }
                else
                {
                    child.Enabled = !readOnly;
                }
            }
        }
    }
}
