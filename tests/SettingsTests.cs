/*
 * Checks that JTRTape settings changed at run time survive closing and reopening a chart that uses
 * the same settings file, including the font applied to the tape form's first control. It also
 * checks that ADX clamps a zero period.
 */
namespace Tests
{
    using System.Drawing;
    using System.IO;
    using NinjaTrader.Gui.Chart;
    using NinjaTrader.Indicator;
    using Xunit;

    public class SettingsTests
    {
        [Fact]
        public void SavesSettingsWhenTheChartClosesAndRestoresThem()
        {
            // GetTempFileName creates the file. Deleting it makes the first start run with no
            // saved settings, yet with a path that the close can write to.
            string settings = Path.GetTempFileName();
            File.Delete(settings);
            Font font = new Font(FontFamily.GenericMonospace, 11, FontStyle.Bold);
            ChartWindow chart = Host.Start<JTRTape>(settings, "093000.000;Bid;6000;10");
            JTRTape tape = (JTRTape)chart.Indicator;
            tape.AtAskColor = Color.Gold;
            tape.TextFont = font;
            tape.SizeFilter = 25;
            chart.Close();
            // Restarting with the same path must bring back the colour, the font and the size
            // filter set before the close.
            chart = Host.Start<JTRTape>(settings, "093000.000;Bid;6000;10");
            tape = (JTRTape)chart.Indicator;
            Assert.Equal(Color.Gold, tape.AtAskColor);
            Assert.Equal(font, tape.TextFont);
            Assert.Equal(font, Host.View().Controls[0].Font);
            Assert.Equal(25, tape.SizeFilter);
            chart.Close();
            // The setter keeps the period at least 1.
            chart = Host.Start<ADX>(Host.Settings<ADX>("<Period>0</Period>"), "093000.000;Last;10;1");
            Assert.Equal(1, ((ADX)chart.Indicator).Period);
            chart.Close();
        }
    }
}
