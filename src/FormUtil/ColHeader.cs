using System.Windows.Forms;

namespace XrtConfigurationTool.FormUtil
{
    /// <summary>
    /// A list view column made in one call: text, width, alignment, whether the user may resize
    /// it, and its key.
    /// </summary>
    public class ColHeader : ColumnHeader
    {
        public ColHeader(string text, int width, HorizontalAlignment align, bool resizable, string key)
        {
            Text = text;
            Width = width;
            TextAlign = align;
            Resizable = resizable;
            Name = key;
        }

        public bool Resizable { get; }
    }
}
