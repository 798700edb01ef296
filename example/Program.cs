/*
 * The start: does the host's part for one indicator of src/. It opens a chart of the instrument,
 * replays the data file into the indicator and, when the chart closes, saves the indicator's
 * settings to the settings file that it read them from.
 */
namespace Example
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;
    using NinjaTrader.Gui.Chart;

    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 5 || args.Length > 6)
            {
                Console.WriteLine("usage: Chart.exe INDICATOR DATAFILE INSTRUMENT TICKSIZE BARSECONDS [SETTINGSFILE]");
                return 1;
            }
            Type indicator = typeof(NinjaTrader.Indicator.ADX).Assembly.GetType("NinjaTrader.Indicator." + args[0], true);
            Application.Run(new ChartWindow(indicator, args[1], args[2], double.Parse(args[3], CultureInfo.InvariantCulture), int.Parse(args[4]), args.Length > 5 ? args[5] : null));
            return 0;
        }
    }
}
