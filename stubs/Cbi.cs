/*
 * Stands in for the NinjaTrader 7 host: the instrument that a chart runs on, with just the members
 * that the indicators in src/ call.
 */
namespace NinjaTrader.Cbi
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The priority of an alert.
    /// </summary>
    public enum Priority
    {
        High
    }

    public class Instrument
    {
        public Instrument(string fullName, double tickSize)
        {
            FullName = fullName;
            MasterInstrument = new MasterInstrument(tickSize);
        }

        public string FullName { get; private set; }

        public MasterInstrument MasterInstrument { get; private set; }
    }

    public class MasterInstrument
    {
        public MasterInstrument(double tickSize)
        {
            TickSize = tickSize;
        }

        public double TickSize { get; private set; }

        /// <summary>
        /// With a tick of 1/32 or 1/16 the fraction is shown in 32nds, two digits after an
        /// apostrophe (110.5 gives 110'16); with 1/64 or 1/128 in 32nds and tenths of a 32nd, three
        /// digits (110.515625 gives 110'165). Any other price gets as many decimals as the tick.
        /// </summary>
        public string FormatPrice(double price)
        {
            double whole = Math.Floor(price);
            double thirtySeconds = (price - whole) * 32;
            if (TickSize == 1.0 / 32 || TickSize == 1.0 / 16)
            {
                return whole + "'" + Math.Round(thirtySeconds).ToString("00");
            }
            if (TickSize == 1.0 / 64 || TickSize == 1.0 / 128)
            {
                return whole + "'" + Math.Floor(thirtySeconds * 10).ToString("000");
            }
            string tick = TickSize.ToString("0.##########", CultureInfo.InvariantCulture);
            return price.ToString("F" + (tick.Contains(".") ? tick.Length - tick.IndexOf('.') - 1 : 0));
        }
    }
}
