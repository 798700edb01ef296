/*
 * The Recon Tape's window, its row list and row: one coloured line a print.
 */
namespace RalraVia.ConsolidatedTape
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// One print: its text in its colour.
    /// </summary>
    public class JTTrade : JTRow
    {
        public string TradeText { get; set; }
        public Color ForColor { get; set; }

        internal override ListViewItem ToItem()
        {
            return new ListViewItem(TradeText) { ForeColor = ForColor, BackColor = BackColor };
        }
    }

    public class JTCircularList : JTRowList
    {
        public JTCircularList(int rows)
            : base(rows)
        {
        }
    }

    public class JTCTMainView : JTTapeView
    {
        public JTCTMainView(int numRows, string instrument, Font font, int[] position, bool alwaysOnTop)
            : base(numRows, instrument, font, position, alwaysOnTop, 45)
        {
        }
    }
}
