/*
 * What the Recon Tape and the Summary Tape windows share: a row of coloured columns, the list that
 * keeps the newest rows on top, and the window that shows the list. The indicators reuse one row
 * object for every print, so the list keeps a copy of each row as the window will show it.
 */
namespace RalraVia
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// One tape row on its background colour.
    /// </summary>
    public abstract class JTRow
    {
        public Color BackColor { get; set; }

        /// <summary>
        /// A copy of the row as the window shows it: its columns, each in its own colour.
        /// </summary>
        internal abstract ListViewItem ToItem();
    }

    /// <summary>
    /// The newest rows first, at most as many as the list was made for.
    /// </summary>
    public class JTRowList
    {
        internal readonly List<ListViewItem> Items = new List<ListViewItem>();
        private readonly int rows;

        public JTRowList(int rows)
        {
            this.rows = rows;
        }

        /// <summary>
        /// Puts a copy of the row on top, dropping the oldest row when the list is full.
        /// </summary>
        public void Add(JTRow row)
        {
            Items.Insert(0, row.ToItem());
            if (Items.Count > rows)
            {
                Items.RemoveAt(rows);
            }
        }
    }

    /// <summary>
    /// The tape window: one line a row, in the given font, titled with the instrument's name.
    /// </summary>
    public class JTTapeView : Form
    {
        protected readonly ListView Rows = new ListView();

        /// <summary>
        /// position holds the window's left, top, right and bottom edges; -1 in all four means none
        /// was saved yet, and the window opens at the default place. columnChars gives the width of
        /// each column in digits.
        /// </summary>
        public JTTapeView(int numRows, string instrument, Font font, int[] position, bool alwaysOnTop, params int[] columnChars)
        {
            Text = instrument;
            TopMost = alwaysOnTop;
            Rows.View = View.Details;
            Rows.HeaderStyle = ColumnHeaderStyle.None;
            Rows.Dock = DockStyle.Fill;
            Rows.Font = font;
            Rows.BackColor = Color.Black;
            int width = 0;
            foreach (int chars in columnChars)
            {
                width += Rows.Columns.Add("", TextRenderer.MeasureText(new string('0', chars), font).Width).Width;
            }
            Controls.Add(Rows);
            ClientSize = new Size(width + SystemInformation.VerticalScrollBarWidth, numRows * (font.Height + 2));
            if (position[0] != -1 || position[1] != -1 || position[2] != -1 || position[3] != -1)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = Rectangle.FromLTRB(position[0], position[1], position[2], position[3]);
            }
        }

        /// <summary>
        /// Redraws every row from the list.
        /// </summary>
        public void DisplayTrades(JTRowList list)
        {
            Rows.BeginUpdate();
            Rows.Items.Clear();
            Rows.Items.AddRange(list.Items.ToArray());
            Rows.EndUpdate();
        }

        public void JTHide()
        {
            Hide();
        }

        public void JTAppear()
        {
            Show();
        }

        /// <summary>
        /// The window's left, top, right and bottom edges.
        /// </summary>
        public int[] SendWindowPosition()
        {
            return new int[] { Left, Top, Right, Bottom };
        }
    }
}
