/*
 * Compares two ListViewItems for sorting by the text of one column, either as numbers or as text,
 * reversed for a descending order.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CPFormsControlsLib;

namespace XrtConfigurationTool.FormUtil
{
    /// <summary>
    /// Sorts list view rows by SortColumn in Order. A column tagged CommonConfig.SORT_TYPE.NUMERIC
    /// compares the leading numbers of its texts; other columns compare text, ignoring case.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        public int SortColumn { get; set; }

        public SortOrder Order { get; set; } = SortOrder.None;

        public int Compare(object x, object y)
        {
            ListViewItem a = (ListViewItem)x, b = (ListViewItem)y;
            if (Order == SortOrder.None)
            {
                // With no order set, every pair compares equal.
                return 0;
            }
            // A row that has fewer sub-items than the column index counts as having empty text in
            // that column.
            string ta = SortColumn < a.SubItems.Count ? a.SubItems[SortColumn].Text : "";
            string tb = SortColumn < b.SubItems.Count ? b.SubItems[SortColumn].Text : "";
            int result;
            if (a.ListView?.Columns[SortColumn].Tag is CommonConfig.SORT_TYPE type && type == CommonConfig.SORT_TYPE.NUMERIC)
            {
                result = LeadingNumber(ta).CompareTo(LeadingNumber(tb));
            }
            else
            {
                result = string.Compare(ta, tb, StringComparison.CurrentCultureIgnoreCase);
            }
            return Order == SortOrder.Descending ? -result : result;
        }

        private static long LeadingNumber(string text)
        {
            Match m = Regex.Match(text, @"^\s*(\d+)");
            // Text without leading digits gives -1, so it sorts before every number: "12 dB" gives
            // 12, "007" gives 7, and "n/a" gives -1.
            return m.Success ? long.Parse(m.Groups[1].Value) : -1;
        }
    }
}
