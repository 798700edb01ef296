/*
 * Stands in for the NinjaTrader 7 host: a chart that runs one indicator. It restores the indicator
 * from its settings file, replays a data file of quotes and trades at the pace of their times,
 * builds bars from the trades, prints each closed bar's plot values, and saves the settings when
 * the window closes. The data file has one event a line, yyyyMMdd HHmmss.fff;Type;Price;Volume,
 * with Type one of Ask, Bid, Last, DailyHigh and DailyLow.
 */
namespace NinjaTrader.Gui.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using NinjaTrader.Cbi;
    using NinjaTrader.Data;
    using NinjaTrader.Indicator;

    public class ChartWindow : Form
    {
        private readonly string settingsFile;
        private readonly int barSeconds;
        private readonly List<MarketDataEventArgs> events = new List<MarketDataEventArgs>();
        private readonly Timer replay = new Timer();
        private readonly Stopwatch clock = new Stopwatch();
        private int next;
        private int bars;
        private DateTime barTime;
        private DateTime sessionDate;
        private double high;
        private double low;
        private double dayHigh;
        private double dayLow;

        public ChartWindow(Type indicatorType, string dataFile, string instrument, double tickSize, int barSeconds, string settingsFile)
        {
            this.settingsFile = settingsFile;
            this.barSeconds = barSeconds;
            if (File.Exists(settingsFile))
            {
                using (FileStream stream = File.OpenRead(settingsFile))
                {
                    Indicator = (Indicator)new XmlSerializer(indicatorType).Deserialize(stream);
                }
            }
            else
            {
                Indicator = (Indicator)Activator.CreateInstance(indicatorType);
            }
            MarketData marketData = new MarketData();
            foreach (string line in File.ReadAllLines(dataFile))
            {
                string[] field = line.Split(';');
                events.Add(new MarketDataEventArgs(marketData, (MarketDataType)Enum.Parse(typeof(MarketDataType), field[1]), double.Parse(field[2], CultureInfo.InvariantCulture), long.Parse(field[3]),
                    DateTime.ParseExact(field[0], "yyyyMMdd HHmmss.fff", CultureInfo.InvariantCulture)));
            }
            Indicator.Bars = new Bars(Indicator, new Instrument(instrument, tickSize));
            Indicator.ChartControl = new ChartControl { Dock = DockStyle.Fill };
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add("Chart");
            tabs.TabPages.Add("Data");
            tabs.TabPages[0].Controls.Add(Indicator.ChartControl);
            Controls.Add(tabs);
            Text = instrument + " " + Indicator;
            Indicator.Initialize();
            Indicator.OnStartUp();
            foreach (Plot plot in Indicator.Plots)
            {
                Console.WriteLine("Plot " + plot.Name);
            }
            foreach (Line chartLine in Indicator.Lines)
            {
                Console.WriteLine("Line " + chartLine.Name + " " + chartLine.Value);
            }
            replay.Interval = 1;
            replay.Tick += Replay;
        }

        public Indicator Indicator { get; private set; }

        /// <summary>
        /// True once every event has been replayed and the last bar closed.
        /// </summary>
        public bool Replayed { get; private set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            clock.Start();
            replay.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            replay.Stop();
            Indicator.OnTermination();
            Indicator.Dispose();
            if (settingsFile != null)
            {
                using (FileStream stream = File.Create(settingsFile))
                {
                    new XmlSerializer(Indicator.GetType()).Serialize(stream, Indicator);
                }
            }
            base.OnFormClosed(e);
        }

        private void Replay(object sender, EventArgs e)
        {
            while (next < events.Count && events[next].Time - events[0].Time <= clock.Elapsed)
            {
                Dispatch(events[next++]);
            }
            if (next == events.Count)
            {
                replay.Stop();
                if (bars > 0)
                {
                    CloseBar();
                }
                Replayed = true;
            }
        }

        /// <summary>
        /// A trade updates its bar, and with CalculateOnBarClose false runs OnBarUpdate, before
        /// OnMarketData sees it.
        /// </summary>
        private void Dispatch(MarketDataEventArgs e)
        {
            e.MarketData.Update(e);
            if (e.MarketDataType == MarketDataType.Last)
            {
                DateTime time = e.Time.Date.AddSeconds((Math.Floor(e.Time.TimeOfDay.TotalSeconds / barSeconds) + 1) * barSeconds);
                if (bars == 0 || time != barTime)
                {
                    if (bars > 0)
                    {
                        CloseBar();
                    }
                    // A session here begins at the first trade and at each new calendar date of
                    // the trades, unlike NinjaTrader, where the instrument's session template sets
                    // where sessions begin and end.
                    bool firstOfSession = bars == 0 || e.Time.Date != sessionDate;
                    Indicator.Bars.FirstBars.Put(bars, firstOfSession);
                    Indicator.Time.Put(bars, time);
                    barTime = time;
                    sessionDate = e.Time.Date;
                    high = low = e.Price;
                    if (firstOfSession)
                    {
                        dayHigh = dayLow = e.Price;
                    }
                    bars++;
                }
                high = Math.Max(high, e.Price);
                low = Math.Min(low, e.Price);
                dayHigh = Math.Max(dayHigh, e.Price);
                dayLow = Math.Min(dayLow, e.Price);
                Indicator.High.Put(bars - 1, high);
                Indicator.Low.Put(bars - 1, low);
                Indicator.Close.Put(bars - 1, e.Price);
                Indicator.DayOHL.CurrentHigh.Put(bars - 1, dayHigh);
                Indicator.DayOHL.CurrentLow.Put(bars - 1, dayLow);
                if (!Indicator.CalculateOnBarClose)
                {
                    Indicator.CurrentBar = bars - 1;
                    Indicator.OnBarUpdate();
                }
            }
            // Every replayed event reaches OnMarketData, since this chart loads no history,
            // whereas NinjaTrader first runs OnBarUpdate over loaded historical bars without
            // calling OnMarketData.
            Indicator.OnMarketData(e);
        }

        /// <summary>
        /// Closes the newest bar: with CalculateOnBarClose true runs OnBarUpdate for it, then
        /// prints its time and each plot's value.
        /// </summary>
        private void CloseBar()
        {
            Indicator.CurrentBar = bars - 1;
            if (Indicator.CalculateOnBarClose)
            {
                Indicator.OnBarUpdate();
            }
            string text = barTime.ToString("yyyy-MM-dd HH:mm:ss");
            for (int i = 0; i < Indicator.Plots.Count; i++)
            {
                text += " " + Indicator.Plots[i].Name + " " + Indicator.Values[i][0].ToString(CultureInfo.InvariantCulture);
            }
            Console.WriteLine(text);
        }
    }
}
