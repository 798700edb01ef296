/*
 * Tests for the summary tapes JTSTape and JTStapeDepth, where each row covers one bid/ask price
 * level with its sold and bought volume and its delta. Rows joins each row's text and colour with
 * the second subitem's text and colour, which hold the delta. Printed filters the text Host
 * captures from alerts and chart markers by line prefix. Each test feeds scripted quotes and
 * trades, then checks rows or printed lines.
 */
namespace Tests
{
    using System;
    using System.Linq;
    using NinjaTrader.Gui.Chart;
    using NinjaTrader.Indicator;
    using Xunit;

    public class SummaryTapeTests
    {
        /// <summary>
        /// A level at 6000/6000.25 with 2 sold and 3 bought, then the bid rises to a level with 4
        /// bought, then the ask falls and 6 are sold.
        /// </summary>
        private static readonly string[] Levels =
        {
            "093000.000;Bid;6000;10", "093000.000;Ask;6000.25;10",
            "093000.100;Last;6000.25;3", "093000.200;Last;6000;2",
            "093000.300;Ask;6000.5;10", "093000.300;Bid;6000.25;10",
            "093000.400;Last;6000.5;4",
            "093000.500;Bid;5999.75;10", "093000.500;Ask;6000;10",
            "093000.600;Last;5999.75;6"
        };

        private static string[] Rows()
        {
            // Subitem 1 holds the delta, so a row reads text|fore colour|delta|delta colour, with
            // figure spaces turned into plain spaces.
            return Host.Rows().Select(r => (r.Text + "|" + r.ForeColor.Name + "|" + r.SubItems[1].Text.Trim() + "|" + r.SubItems[1].ForeColor.Name).Replace('\u2007', ' ')).ToArray();
        }

        private static string[] Printed(params string[] kinds)
        {
            // Keeps only the captured lines that start with one of the given kinds, such as
            // "Alert" or "Diamond".
            return Host.Printed.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(l => kinds.Any(l.StartsWith)).ToArray();
        }

        [Fact]
        public void ShowsOneRowAPriceLevel()
        {
            // With default settings the delta is cumulative: 3 - 2 = 1, then 1 + 4 = 5, then 5 - 6
            // = -1.
            ChartWindow chart = Host.Start<JTSTape>(null, Levels);
            // The top row is live; the first trade closes the empty level that the tape starts with.
            Assert.Equal(new[]
            {
                "09:30:00 5999.75    6    0 6000.00|White|-1|Red",
                "09:30:00 6000.25    0    4 6000.50|Red|5|Chartreuse",
                "09:30:00 6000.00    2    3 6000.25|Chartreuse|1|Chartreuse",
                "00:00:00  0.00    0    0 9999999.00|Red|0|Red"
            }, Rows());
            chart.Close();
        }

        [Fact]
        public void DepthShowsQuoteSizesAndRefreshesTheTopRow()
        {
            // Bid and ask sizes appear in parentheses. The 6000/6000.25 level shows sizes 7 and 9,
            // which arrived after its trade. The top row shows the ask size of 8 sent after the
            // last trade.
            ChartWindow chart = Host.Start<JTStapeDepth>(null, "093000.000;Bid;6000;10", "093000.000;Ask;6000.25;12", "093000.000;Bid;6000;10",
                "093000.100;Last;6000.25;3", "093000.200;Ask;6000.25;9", "093000.300;Bid;6000;7",
                "093000.400;Ask;6000.5;5", "093000.400;Bid;6000.25;4", "093000.500;Last;6000.5;1", "093000.600;Ask;6000.5;8");
            Assert.Equal(new[]
            {
                "09:30:00 6000.25 (   7)    0    1 (   8) 6000.50|White|4|Chartreuse",
                "09:30:00 6000.00 (   7)    0    3 (   9) 6000.25|Chartreuse|3|Chartreuse"
            }, Rows().Take(2));
            chart.Close();
        }

        [Fact]
        public void NonCumulativeDeltaStartsAgainAfterEachLevel()
        {
            ChartWindow chart = Host.Start<JTSTape>(Host.Settings<JTSTape>("<DType>NonCumulative</DType>"), Levels);
            // Compared with the default test, the deltas become -6, 4 and 1 instead of -1, 5 and
            // 1.
            Assert.Equal(new[] { "-6", "4", "1", "0" }, Rows().Select(r => r.Split('|')[2]));
            chart.Close();
        }

        [Fact]
        public void DeltaStartsAgainOnANewDateBeforeNoon()
        {
            // A buy of 3 just before midnight, then buys of 2 and 1 after it on the next date. The
            // delta starts again at the date change, so the top row shows 2 + 1 = 3 rather than 6.
            ChartWindow chart = Host.Start<JTSTape>(null, "20261218 235959.000;Bid;6000;10", "20261218 235959.000;Ask;6000.25;10",
                "20261218 235959.100;Last;6000.25;3", "20261219 000000.100;Last;6000.25;2", "20261219 000000.200;Last;6000.25;1");
            Assert.Equal("3", Rows()[0].Split('|')[2]);
            chart.Close();
        }

        [Fact]
        public void AlertsAndMarksALargeQuantity()
        {
            // With a minimum of 5, the buy of 6 at the ask marks a Cyan diamond and alerts with a
            // sound file.
            ChartWindow chart = Host.Start<JTSTape>(Host.Settings<JTSTape>("<LargeQtyAlert>true</LargeQtyAlert><PlotLargeQty>true</PlotLargeQty><LargeQtyMin>5</LargeQtyMin>"),
                "093000.000;Bid;6000;10", "093000.000;Ask;6000.25;10", "093000.100;Last;6000.25;6",
                "093000.200;Ask;6000.5;10", "093000.200;Bid;6000.25;10", "093000.300;Last;6000.5;1");
            // The level's end alerts again, without a sound.
            Assert.Equal(new[]
            {
                "Diamond 1 6000.25 Cyan",
                "Alert 1 High Large Qty Traded. 6000.00    0    6 6000.25 askvolume.wav",
                "Alert 1 High Large Qty Traded. 6000.00    0    6 6000.25 "
            }, Printed("Alert", "Diamond"));
            chart.Close();
        }

        [Fact]
        public void MarksALargeQuantityInEachLevelWithoutAlerts()
        {
            // Each level gets its own mark. The later sell of 7 at the bid price of 6000.25 is a
            // Red diamond numbered 2.
            ChartWindow chart = Host.Start<JTSTape>(Host.Settings<JTSTape>("<PlotLargeQty>true</PlotLargeQty><LargeQtyMin>5</LargeQtyMin>"),
                "093000.000;Bid;6000;10", "093000.000;Ask;6000.25;10", "093000.100;Last;6000.25;6",
                "093000.200;Ask;6000.5;10", "093000.200;Bid;6000.25;10", "093000.300;Last;6000.25;7");
            Assert.Equal(new[] { "Diamond 1 6000.25 Cyan", "Diamond 2 6000.25 Red" }, Printed("Alert", "Diamond"));
            chart.Close();
        }

        [Fact]
        public void AlertsAndMarksADivergence()
        {
            ChartWindow chart = Host.Start<JTSTape>(Host.Settings<JTSTape>("<DivergenceAlert>true</DivergenceAlert><PlotDivergence>true</PlotDivergence><DivAlertMin>3</DivAlertMin>"), Levels);
            // Only the second level's delta rose while its price fell.
            Assert.Equal(new[] { "Alert 1 High Delta, Tick Divergence. 6000.25    0    4 6000.50 beardivergence.wav", "Dot 1 6000 Red" }, Printed("Alert", "Dot"));
            chart.Close();
        }

        [Fact]
        public void AlertsAndMarksIcebergs()
        {
            ChartWindow chart = Host.Start<JTSTape>(Host.Settings<JTSTape>("<IcebergAlert>true</IcebergAlert><PlotIceberg>true</PlotIceberg>"),
                "093000.000;Bid;6000;10", "093000.000;Ask;6000.25;4", "093000.100;Last;6000.25;3", "093000.200;Last;6000.25;3",
                "093000.300;Bid;5999.75;4", "093000.400;Last;5999.75;6");
            // Six trade at each side where four were shown, and the iceberg timer looks every 500 ms.
            Host.Pump(1000);
            // Alerts and triangles are numbered in order: a red TriangleDown at the ask's price,
            // then a Cyan TriangleUp at the bid's price.
            Assert.Equal(new[]
            {
                "Alert 1 High Iceberg on Ask at 6000.25 Initial Limit 4, Traded 6, Curr Lmt 4 askice.wav",
                "TriangleDown 1 6000.25 Red",
                "Alert 2 High Iceberg on Bid at 5999.75  Initial Limit 4, Traded 6, Curr Lmt 4 bidice.wav",
                "TriangleUp 2 5999.75 Cyan"
            }, Printed("Alert", "Triangle"));
            chart.Close();
        }
    }
}
