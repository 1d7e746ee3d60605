// Stand-in for the maker's CPFormsControlsLib: the properties-file upload window.
using System.Windows.Forms;
using NnmMessaging.Connections;

namespace CPFormsControlsLib.FileUpload
{
    /// <summary>Sends a properties change file to the site.</summary>
    public class NtiPropertiesFileUpload : Form
    {
        private readonly NtiNetConnection netCon;
        private readonly ulong ntiVersion;

        public NtiPropertiesFileUpload(NtiNetConnection netCon, ulong ntiVersion)
        {
            this.netCon = netCon;
            this.ntiVersion = ntiVersion;
        }

        /// <summary>Set when the uploaded file needs the site rebooted.</summary>
        public bool IsRebootRequired { get; set; }
    }
}
