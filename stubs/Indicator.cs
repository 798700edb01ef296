/*
 * Stands in for the NinjaTrader 7 host: the base class of an indicator, with just the members that
 * the indicators in src/ call. The host's alert window, sounds and chart drawing are not rebuilt:
 * an alert and a drawing print one line each.
 */
namespace NinjaTrader.Indicator
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Xml.Serialization;
    using NinjaTrader.Cbi;
    using NinjaTrader.Data;
    using NinjaTrader.Gui.Chart;

    public delegate void CustomEvent(object state);

    public class GridCategoryAttribute : System.ComponentModel.CategoryAttribute
    {
        public GridCategoryAttribute(string category)
            : base(category)
        {
        }
    }

    /// <summary>
    /// The current session's high and low so far, one value a bar.
    /// </summary>
    public class CurrentDayOHL
    {
        internal CurrentDayOHL(Indicator owner)
        {
            CurrentHigh = new DataSeries(owner);
            CurrentLow = new DataSeries(owner);
        }

        public DataSeries CurrentHigh { get; private set; }
        public DataSeries CurrentLow { get; private set; }
    }

    public class Indicator : IDisposable
    {
        internal readonly List<Plot> Plots = new List<Plot>();
        internal readonly List<DataSeries> Values = new List<DataSeries>();
        internal readonly List<Line> Lines = new List<Line>();
        internal readonly CurrentDayOHL DayOHL;
        private readonly Dictionary<string, DateTime> rearmed = new Dictionary<string, DateTime>();

        public Indicator()
        {
            CalculateOnBarClose = true;
            CurrentBar = -1;
            High = new DataSeries(this);
            Low = new DataSeries(this);
            Close = new DataSeries(this);
            Time = new Series<DateTime>(this);
            DayOHL = new CurrentDayOHL(this);
        }

        public bool CalculateOnBarClose { get; set; }
        public bool Overlay { get; set; }
        public bool AutoScale { get; set; }
        public bool PaintPriceMarkers { get; set; }
        public int ZOrder { get; set; }

        [XmlIgnore]
        public int CurrentBar { get; internal set; }
        [XmlIgnore]
        public DataSeries High { get; private set; }
        [XmlIgnore]
        public DataSeries Low { get; private set; }
        [XmlIgnore]
        public DataSeries Close { get; private set; }
        [XmlIgnore]
        public Series<DateTime> Time { get; private set; }
        [XmlIgnore]
        public Bars Bars { get; internal set; }
        [XmlIgnore]
        public ChartControl ChartControl { get; internal set; }

        /// <summary>
        /// The series of the first plot.
        /// </summary>
        [XmlIgnore]
        public DataSeries Value
        {
            get { return Values[0]; }
        }

        [XmlIgnore]
        public Instrument Instrument
        {
            get { return Bars.Instrument; }
        }

        public double TickSize
        {
            get { return Instrument.MasterInstrument.TickSize; }
        }

        protected internal virtual void Initialize()
        {
        }

        protected internal virtual void OnStartUp()
        {
        }

        protected internal virtual void OnBarUpdate()
        {
        }

        protected internal virtual void OnMarketData(MarketDataEventArgs e)
        {
        }

        protected internal virtual void OnTermination()
        {
        }

        public virtual void Dispose()
        {
        }

        protected void Add(Plot plot)
        {
            Plots.Add(plot);
            Values.Add(new DataSeries(this));
        }

        protected void Add(Line line)
        {
            Lines.Add(line);
        }

        /// <summary>
        /// The time of day as HHmmss, so 9:30:15 gives 93015.
        /// </summary>
        protected int ToTime(DateTime time)
        {
            return time.Hour * 10000 + time.Minute * 100 + time.Second;
        }

        /// <summary>
        /// Unlike NinjaTrader, where CurrentDayOHL() is an indicator that also offers CurrentOpen,
        /// this returns one shared holder of just the session high and low, which the chart window
        /// fills on each trade.
        /// </summary>
        protected CurrentDayOHL CurrentDayOHL()
        {
            return DayOHL;
        }

        /// <summary>
        /// Both overloads run the delegate at once, and the second ignores its int argument,
        /// whereas NinjaTrader first sets its internal indexes and pointers before running the
        /// delegate.
        /// </summary>
        protected void TriggerCustomEvent(CustomEvent customEvent, object state)
        {
            customEvent(state);
        }

        protected void TriggerCustomEvent(CustomEvent customEvent, int barsAgo, object state)
        {
            customEvent(state);
        }

        /// <summary>
        /// Prints the alert, unless the same id has alerted within its rearm seconds.
        /// </summary>
        protected void Alert(string id, Priority priority, string message, string soundLocation, int rearmSeconds, Color backColor, Color foreColor)
        {
            DateTime until;
            if (rearmed.TryGetValue(id, out until) && DateTime.Now < until)
            {
                return;
            }
            rearmed[id] = DateTime.Now.AddSeconds(rearmSeconds);
            Console.WriteLine("Alert " + id + " " + priority + " " + message + " " + soundLocation);
        }

        protected void ResetAlert(string id)
        {
            rearmed.Remove(id);
        }

        /// <summary>
        /// Drawings ignore autoScale and barsAgo, and a repeated tag prints again, where
        /// NinjaTrader would move the drawing already holding that tag.
        /// </summary>
        protected void DrawDot(string tag, bool autoScale, int barsAgo, double y, Color color)
        {
            Draw("Dot", tag, y, color);
        }

        protected void DrawDiamond(string tag, bool autoScale, int barsAgo, double y, Color color)
        {
            Draw("Diamond", tag, y, color);
        }

        protected void DrawTriangleUp(string tag, bool autoScale, int barsAgo, double y, Color color)
        {
            Draw("TriangleUp", tag, y, color);
        }

        protected void DrawTriangleDown(string tag, bool autoScale, int barsAgo, double y, Color color)
        {
            Draw("TriangleDown", tag, y, color);
        }

        private void Draw(string kind, string tag, double y, Color color)
        {
            Console.WriteLine(kind + " " + tag + " " + y + " " + color.Name);
        }
    }
}
