// Stand-in for the maker's CPFormsControlsLib: the menu/tool strip renderer.
using System.Windows.Forms;

namespace CPFormsControlsLib.Toolstrips
{
    /// <summary>Renderer for the program's menu and tool strips.</summary>
    public class CustomTsProfessionalRenderer : ToolStripProfessionalRenderer
    {
        public CustomTsProfessionalRenderer()
        {
        }
    }
}
