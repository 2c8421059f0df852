/*
 * Orders ListView rows by the text of the SortColumn subitem and marks the sorted column's header.
 * Compare uses numbers, ignoring a trailing percent sign, when both cells parse as numbers.
 * Otherwise it uses dates, then case-insensitive text, and negates the result for descending
 * order. DrawSortArrow puts an arrow on the matching header and removes it from the rest.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace CyneVex.Helpers
{
    /// <summary>
    /// Sorts ListView rows by the text of one column, as numbers or dates when both cells hold one.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        public int SortColumn { get; set; }
        public SortOrder Order { get; set; } = SortOrder.None;

        public int Compare(object x, object y)
        {
            if (Order == SortOrder.None) return 0;
            string a = Cell((ListViewItem)x), b = Cell((ListViewItem)y);
            int result;
            // Example: "12%" and "9%" parse as 12 and 9, so "9%" comes first ascending, where text
            // order would put "12%" first.
            if (double.TryParse(a.TrimEnd('%'), NumberStyles.Any, CultureInfo.CurrentCulture, out var da) &&
                double.TryParse(b.TrimEnd('%'), NumberStyles.Any, CultureInfo.CurrentCulture, out var db))
                result = da.CompareTo(db);
            else if (DateTime.TryParse(a, out var ta) && DateTime.TryParse(b, out var tb))
                result = ta.CompareTo(tb);
            else
                result = string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
            return Order == SortOrder.Ascending ? result : -result;
        }

        private string Cell(ListViewItem item)
        {
            // A row with fewer subitems than SortColumn yields an empty cell, which parses as
            // neither number nor date.
            return SortColumn < item.SubItems.Count ? item.SubItems[SortColumn].Text : "";
        }
    }
}

namespace CyneVex.Extensions
{
    public static class ListViewExtensions
    {
        private const string Up = " \u25B2", Down = " \u25BC";

        /// <summary>Marks the sorted column's header with an arrow and clears the others.</summary>
        public static void DrawSortArrow(this ListView listView, SortOrder order, int column)
        {
            foreach (ColumnHeader header in listView.Columns)
            {
                // Up and Down are two characters each, a space and the arrow, so cutting two
                // characters strips an earlier marker before a new one is added.
                var text = header.Text.EndsWith(Up) || header.Text.EndsWith(Down) ? header.Text.Substring(0, header.Text.Length - 2) : header.Text;
                if (header.Index == column && order != SortOrder.None)
                    text += order == SortOrder.Ascending ? Up : Down;
                header.Text = text;
            }
        }
    }
}
