/*
 * The Summary Tape's window, its row list and row: one line a price level, its delta beside it, and
 * a live top row that each trade and quote rewrites.
 */
namespace RalraVia.SummaryTape
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// One price level: its tick text and its delta, each in its own colour.
    /// </summary>
    public class JTTrade : JTRow
    {
        public string TickText { get; set; }
        public Color TickForeColor { get; set; }
        public string DeltaText { get; set; }
        public Color DeltaForeColor { get; set; }

        internal override ListViewItem ToItem()
        {
            ListViewItem item = new ListViewItem(TickText) { ForeColor = TickForeColor, BackColor = BackColor, UseItemStyleForSubItems = false };
            ListViewItem.ListViewSubItem delta = item.SubItems.Add(DeltaText);
            delta.ForeColor = DeltaForeColor;
            delta.BackColor = BackColor;
            return item;
        }
    }

    /// <summary>
    /// Row 0 is the live line.
    /// </summary>
    public class JTCircularList : JTRowList
    {
        public JTCircularList(int rows)
            : base(rows)
        {
        }

        /// <summary>
        /// Overwrites the live row with a copy of the row, or adds it to an empty list.
        /// </summary>
        public void Append(JTTrade trade)
        {
            if (Items.Count == 0)
            {
                Add(trade);
            }
            else
            {
                Items[0] = trade.ToItem();
            }
        }
    }

    public class JTCTMainView : JTTapeView
    {
        public JTCTMainView(int numRows, string instrument, Font font, int[] position, bool alwaysOnTop)
            : base(numRows, instrument, font, position, alwaysOnTop, 50, 8)
        {
        }

        /// <summary>
        /// Redraws the live row alone.
        /// </summary>
        public void DisplayFirstLine(JTCircularList list)
        {
            Rows.Items[0] = list.Items[0];
        }
    }
}
