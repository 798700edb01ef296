/*
 * Tests for the JTRTape indicator. Each test starts a chart through Host.Start with settings from
 * Host.Settings and a scripted feed of time;kind;price;size events, then reads the tape's rows
 * through Host.Rows and checks their text or colours before closing the chart. Every expected list
 * is newest print first. Quotes and Prints are shared feeds, and Texts normalises row text so that
 * tests can split it on spaces.
 */
namespace Tests
{
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using NinjaTrader.Gui.Chart;
    using NinjaTrader.Indicator;
    using Xunit;

    public class ReconTapeTests
    {
        /// <summary>
        /// Sets a bid of 6000 and an ask of 6000.25 before any trade, so a trade appended at
        /// 6000.25 is at the ask and one at 6000 is at the bid.
        /// </summary>
        private static readonly string[] Quotes = { "093000.000;Bid;6000;10", "093000.000;Ask;6000.25;10", "093000.000;Bid;6000;10" };

        /// <summary>
        /// At the ask, at the bid, between, above the ask and below the bid, after a first print at
        /// the session's high and low and a second at a new low.
        /// </summary>
        private static readonly string[] Prints =
        {
            "093000.000;Bid;6000.75;10", "093000.000;Ask;6001;10", "093000.000;Bid;6000.75;10",
            "093000.100;Last;6001;3",
            "093000.200;Bid;5999;10", "093000.200;Ask;5999.25;10",
            "093000.300;Last;5999;2",
            "093000.400;Ask;6000.5;10", "093000.400;Bid;6000;10",
            "093000.500;Last;6000.5;4", "093000.600;Last;6000;5", "093000.700;Last;6000.25;6",
            "093000.800;Last;6000.75;7", "093000.900;Last;5999.75;8"
        };

        /// <summary>
        /// Row text is padded with figure spaces (U+2007); turning them into plain spaces and
        /// trimming lets callers use Split(' ') and fixed offsets.
        /// </summary>
        private static string[] Texts()
        {
            return Host.Rows().Select(r => r.Text.Replace('\u2007', ' ').Trim()).ToArray();
        }

        [Fact]
        public void ShowsEachPrintClassedAndColoured()
        {
            // Against the last quotes (bid 6000, ask 6000.5), 6000.5 is At Ask, 6000.25 is
            // Between, 6000.75 is Above and 5999.75 is Below.
            ChartWindow chart = Host.Start<JTRTape>(Host.Settings<JTRTape>("<CondPosition>4</CondPosition>"), Prints);
            // The prints at the session's high and low have their colours reversed.
            Assert.Equal(new[]
            {
                "09:30:00 5999.75    8   Below |Red|Black",
                "09:30:00 6000.75    7   Above |Chartreuse|Black",
                "09:30:00 6000.25    6 Between |White|Black",
                "09:30:00 6000.00    5  At Bid |Red|Black",
                "09:30:00 6000.50    4  At Ask |Chartreuse|Black",
                "09:30:00 5999.00    2  At Bid |Black|Red",
                "09:30:00 6001.00    3  At Ask |Black|Chartreuse"
            }, Host.Rows().Select(r => r.Text.Replace('\u2007', ' ') + "|" + r.ForeColor.Name + "|" + r.BackColor.Name));
            chart.Close();
        }

        /// <summary>
        /// Prints of the same price and side within the sensitivity merge: 2 and 4 into 6, then 3
        /// alone, then 1 and 1 at the bid into 2.
        /// </summary>
        [Theory]
        [InlineData("ConsolidateLargeTrades", new[] { "6" })]
        [InlineData("ConsolidateSmallTrades", new[] { "2", "3" })]
        [InlineData("AllSmallTrades", new[] { "1", "1", "3" })]
        public void ConsolidatesBySizeFilter(string mode, string[] volumes)
        {
            // The trailing bid event comes after every trade. Only the volumes of the rows shown
            // under each mode are compared, newest first.
            ChartWindow chart = Host.Start<JTRTape>(Host.Settings<JTRTape>("<CMode>" + mode + "</CMode><SizeFilter>5</SizeFilter>"), Quotes.Concat(new[]
            {
                "093000.100;Last;6000.25;2", "093000.100;Last;6000.25;4", "093000.300;Last;6000.25;3",
                "093000.500;Last;6000;1", "093000.500;Last;6000;1", "093000.700;Bid;6000;10"
            }).ToArray());
            // The volume is the last space-separated token of each row.
            Assert.Equal(volumes, Texts().Select(t => t.Split(' ').Last()));
            chart.Close();
        }

        [Theory]
        [InlineData("BuyOnly", new[] { "Above", "At Ask", "At Ask" })]
        [InlineData("SellOnly", new[] { "Below", "At Bid", "At Bid" })]
        public void PrintsOneSideOnly(string mode, string[] conditions)
        {
            ChartWindow chart = Host.Start<JTRTape>(Host.Settings<JTRTape>("<PMode>" + mode + "</PMode><CondPosition>4</CondPosition>"), Prints);
            // Offset 22 skips the time, price and volume columns: "09:30:00 5999.75    8 " is 22
            // characters, leaving the condition. With BuyOnly the expected rows are 6000.75
            // (Above), 6000.5 and 6001 (At Ask).
            Assert.Equal(conditions, Texts().Select(t => t.Substring(22).Trim()));
            chart.Close();
        }

        [Fact]
        public void KeepsTheNewestRows()
        {
            // Twelve trades at times .120 to .340 (i * 20 + 100), sized 1 to 12, all at the ask.
            // With NumRows of 10, only sizes 12 down to 3 stay.
            ChartWindow chart = Host.Start<JTRTape>(Host.Settings<JTRTape>("<NumRows>10</NumRows>"), Quotes.Concat(Enumerable.Range(1, 12).Select(i => "093000." + (i * 20 + 100) + ";Last;6000.25;" + i)).ToArray());
            Assert.Equal(new[] { "12", "11", "10", "9", "8", "7", "6", "5", "4", "3" }, Texts().Select(t => t.Split(' ').Last()));
            chart.Close();
        }

        /// <summary>
        /// A tick of 1/32 shows 32nds after an apostrophe; two least significant digits show 25 for
        /// 6000.25.
        /// </summary>
        [Theory]
        [InlineData(0.03125, 0, "110.5", "09:30:00 110'16 1")]
        [InlineData(0.25, 2, "6000.25", "09:30:00 25 1")]
        public void ShowsPricesAsSet(double tickSize, int digits, string price, string row)
        {
            // This overload also takes the tick size. With a tick of 0.03125, 110.5 is 110 and
            // 16/32, shown as 110'16. With two digits, 6000.25 shows as 25.
            ChartWindow chart = Host.Start<JTRTape>(tickSize, Host.Settings<JTRTape>("<LeastSignificantDigits>" + digits + "</LeastSignificantDigits>"),
                "093000.000;Bid;100;1", "093000.000;Ask;200;1", "093000.000;Bid;100;1", "093000.100;Last;" + price + ";1");
            // Runs of spaces are collapsed so that only the columns are compared, not their
            // padding.
            Assert.Equal(row, string.Join(" ", Texts().Single().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)));
            chart.Close();
        }

        /// <summary>
        /// Without HLSession the day's high and low come from the feed: the first print is inside
        /// them, and only the print at the daily high is reversed.
        /// </summary>
        [Fact]
        public void ReversesColoursAtTheFeedsDailyHigh()
        {
            // The feed's daily high is 6010 and its low is 5990. The trade at 6000.25 keeps
            // Chartreuse on Black; the later trade at 6010 is listed first and reversed.
            ChartWindow chart = Host.Start<JTRTape>(Host.Settings<JTRTape>("<HLSession>false</HLSession>"),
                Quotes.Concat(new[] { "093000.000;DailyHigh;6010;0", "093000.000;DailyLow;5990;0", "093000.100;Last;6000.25;1", "093000.300;Last;6010;1" }).ToArray());
            Assert.Equal(new[] { "Black|Chartreuse", "Chartreuse|Black" }, Host.Rows().Select(r => r.ForeColor.Name + "|" + r.BackColor.Name));
            chart.Close();
        }

        /// <summary>
        /// A buy as large as the ask's size takes the sweep colour.
        /// </summary>
        [Fact]
        public void ColoursSweeps()
        {
            // The ask shows size 5, so the buy of 5 is Cyan and the later buy of 1 is Chartreuse.
            // ReverseHighLow is off, so the first print, which is at the session high, keeps its
            // normal colours.
            ChartWindow chart = Host.Start<JTRTape>(Host.Settings<JTRTape>("<SweepColors>true</SweepColors><ReverseHighLow>false</ReverseHighLow>"),
                "093000.000;Bid;6000;10", "093000.000;Ask;6000.25;5", "093000.000;Bid;6000;10", "093000.100;Last;6000.25;5", "093000.300;Last;6000.25;1");
            Assert.Equal(new[] { "Chartreuse", "Cyan" }, Host.Rows().Select(r => r.ForeColor.Name));
            chart.Close();
        }

        [Fact]
        public void WindowFollowsTheChartTabAndReopensWhereItWasLeft()
        {
            string settings = Host.Settings<JTRTape>("<AlwaysOnTop>true</AlwaysOnTop>");
            string[] events = Quotes.Concat(new[] { "093000.100;Last;6000.25;1" }).ToArray();
            ChartWindow chart = Host.Start<JTRTape>(settings, events);
            // Host.View returns the tape's own form, whose TopMost follows AlwaysOnTop.
            Form view = Host.View();
            Assert.True(view.TopMost);
            TabControl tabs = (TabControl)chart.Controls[0];
            // Selecting another tab of the chart must hide the tape form, and selecting the first
            // tab must show it again. Pumping lets those events run.
            tabs.SelectedIndex = 1;
            Host.Pump(500);
            Assert.False(view.Visible);
            tabs.SelectedIndex = 0;
            Host.Pump(500);
            Assert.True(view.Visible);
            // The moved location is expected to be restored when a chart is started again with the
            // same settings and events.
            view.Location = new Point(321, 123);
            Host.Pump(10000);
            chart.Close();
            Assert.False(view.Visible);
            chart = Host.Start<JTRTape>(settings, events);
            Assert.Equal(new Point(321, 123), Host.View().Location);
            chart.Close();
        }
    }
}
