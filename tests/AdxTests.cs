namespace Tests
{
    using System;
    using System.Globalization;
    using System.Linq;
    using NinjaTrader.Indicator;
    using Xunit;

    public class AdxTests
    {
        [Fact]
        public void PrintsOneValueABar()
        {
            Host.Start<ADX>(Host.Settings<ADX>("<Period>3</Period>"), "093000.100;Last;10;1", "093001.100;Last;10;1",
                "093002.100;Last;10;1", "093002.200;Last;12;1", "093002.300;Last;11;1",
                "093003.100;Last;11;1", "093003.200;Last;9;1").Close();
            string[] lines = Host.Printed.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "Plot ADX", "Line Lower 25", "Line Upper 75" }, lines.Take(3));
            Assert.Equal(new[] { "2026-12-18 09:30:01", "2026-12-18 09:30:02", "2026-12-18 09:30:03", "2026-12-18 09:30:04" }, lines.Skip(3).Select(l => l.Substring(0, 19)));
            // The first bar gives 50 and flat prices keep it; bar 2 still sums: DX 100 gives
            // (2*50+100)/3. Bar 3 smooths the sums to TR 2-2/3+2, +DM 2-2/3 and -DM 1, so +DI 40
            // and -DI 30 give DX 100*10/70 and (2*66.666667+14.285714)/3.
            Assert.Equal(new[] { 50, 50, 66.666667, 49.206349 }, lines.Skip(3).Select(l => Math.Round(double.Parse(l.Split(' ')[3], CultureInfo.InvariantCulture), 6)));
        }
    }
}
