using System.Windows.Forms;
using CPFormsControlsLib.General;

namespace XrtConfigurationTool.FormUtil
{
    public static class StaticUtils
    {
        /// <summary>
        /// Tells the user that the site has a reboot pending from another change, so this form
        /// stays read-only until the site is rebooted.
        /// </summary>
        public static void ShowRebootPendingWarning(Form form)
        {
            ControlExtentions.ShowRebootPendingWarning(form);
        }
    }
}
