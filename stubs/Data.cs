/*
 * Stands in for the NinjaTrader 7 host: bar series and market data events, with just the members
 * that the indicators in src/ call.
 */
namespace NinjaTrader.Data
{
    using System;
    using System.Collections.Generic;
    using NinjaTrader.Cbi;
    using Owner = NinjaTrader.Indicator.Indicator;

    public enum MarketDataType
    {
        Ask,
        Bid,
        Last,
        DailyHigh,
        DailyLow
    }

    /// <summary>
    /// One value a bar, read by bars ago from the indicator's current bar.
    /// </summary>
    public class Series<T>
    {
        private readonly Owner owner;
        private readonly List<T> values = new List<T>();

        public Series(Owner owner)
        {
            this.owner = owner;
        }

        public T this[int barsAgo]
        {
            get { return values[owner.CurrentBar - barsAgo]; }
        }

        /// <summary>
        /// Writes the value of the current bar.
        /// </summary>
        public void Set(T value)
        {
            Put(owner.CurrentBar, value);
        }

        internal void Put(int bar, T value)
        {
            while (values.Count <= bar)
            {
                values.Add(default(T));
            }
            values[bar] = value;
        }
    }

    public class DataSeries : Series<double>
    {
        public DataSeries(Owner owner)
            : base(owner)
        {
        }
    }

    public class Bars
    {
        internal readonly Series<bool> FirstBars;

        public Bars(Owner owner, Instrument instrument)
        {
            FirstBars = new Series<bool>(owner);
            Instrument = instrument;
        }

        public Instrument Instrument { get; private set; }

        /// <summary>
        /// True on the first bar and on the first bar of each new date.
        /// </summary>
        public bool FirstBarOfSession
        {
            get { return FirstBars[0]; }
        }
    }

    /// <summary>
    /// The latest event of each kind; each is null until one has come.
    /// </summary>
    public class MarketData
    {
        public MarketDataEventArgs Ask { get; private set; }
        public MarketDataEventArgs Bid { get; private set; }
        public MarketDataEventArgs Last { get; private set; }
        public MarketDataEventArgs DailyHigh { get; private set; }
        public MarketDataEventArgs DailyLow { get; private set; }

        internal void Update(MarketDataEventArgs e)
        {
            switch (e.MarketDataType)
            {
                case MarketDataType.Ask: Ask = e; break;
                case MarketDataType.Bid: Bid = e; break;
                case MarketDataType.Last: Last = e; break;
                case MarketDataType.DailyHigh: DailyHigh = e; break;
                default: DailyLow = e; break;
            }
        }
    }

    public class MarketDataEventArgs : EventArgs
    {
        public MarketDataEventArgs(MarketData marketData, MarketDataType marketDataType, double price, long volume, DateTime time)
        {
            MarketData = marketData;
            MarketDataType = marketDataType;
            Price = price;
            Volume = volume;
            Time = time;
        }

        public MarketData MarketData { get; private set; }
        public MarketDataType MarketDataType { get; private set; }
        public double Price { get; private set; }
        public long Volume { get; private set; }
        public DateTime Time { get; private set; }
    }
}
