[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using NinjaTrader.Gui.Chart;
    using RalraVia;

    /// <summary>
    /// Starts an indicator the way the example does: a chart window of "ES 03-27" with one-second
    /// bars on a data file, and a settings file when one is given, pumping the window's messages
    /// until the replay is done.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// What the host has printed since the last start.
        /// </summary>
        public static StringWriter Printed { get; private set; }

        public static ChartWindow Start<T>(string settings, params string[] events)
        {
            return Start<T>(0.25, settings, events);
        }

        /// <summary>
        /// Each event is "HHmmss.fff;Type;Price;Volume" on 18 Dec 2026, unless it begins with its
        /// own date.
        /// </summary>
        public static ChartWindow Start<T>(double tickSize, string settings, params string[] events)
        {
            foreach (Form left in Application.OpenForms.Cast<Form>().ToArray())
            {
                left.Close();
            }
            string data = Path.GetTempFileName();
            File.WriteAllLines(data, events.Select(e => e[8] == ' ' ? e : "20261218 " + e));
            Printed = new StringWriter();
            Console.SetOut(Printed);
            ChartWindow chart = new ChartWindow(typeof(T), data, "ES 03-27", tickSize, 1, settings);
            chart.Show();
            Pump(() => chart.Replayed);
            return chart;
        }

        /// <summary>
        /// A settings file holding the given settings of the indicator.
        /// </summary>
        public static string Settings<T>(string xml)
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, "<" + typeof(T).Name + ">" + xml + "</" + typeof(T).Name + ">");
            return settings;
        }

        public static JTTapeView View()
        {
            return Application.OpenForms.OfType<JTTapeView>().Single();
        }

        public static ListViewItem[] Rows()
        {
            return ((ListView)View().Controls[0]).Items.Cast<ListViewItem>().ToArray();
        }

        public static void Pump(int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            Pump(() => clock.ElapsedMilliseconds >= milliseconds);
        }

        private static void Pump(Func<bool> until)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!until())
            {
                if (clock.Elapsed.TotalSeconds > 30)
                {
                    throw new TimeoutException();
                }
                Application.DoEvents();
                Thread.Sleep(1);
            }
        }
    }
}
