/*
 * Computes an Average Directional Index value for each bar and plots it against fixed lines at 25
 * and 75. Each update derives the bar's true range and its upward and downward directional moves,
 * then keeps running sums of them in per-bar series. Those sums become +DI and -DI percentages,
 * and their normalized difference is averaged into the plotted value. Initialize must create the
 * plot and series before OnBarUpdate runs, and each bar reads the previous bar's sums and output.
 */
namespace NinjaTrader.Indicator
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using NinjaTrader.Data;
    using NinjaTrader.Gui.Chart;

    [Description("The Average Directional Index measures the strength of a prevailing trend as well as whether movement exists in the market. The ADX is measured on a scale of 0  100. A low ADX value (generally less than 20) can indicate a non-trending market with low volumes whereas a cross above 20 may indicate the start of a trend (either up or down). If the ADX is over 40 and begins to fall, it can indicate the slowdown of a current trend.")]
    public class ADX : Indicator
    {
        /// <summary>
        /// Smoothing length in bars; the setter clamps it to at least 1.
        /// </summary>
        private int period = 14;
        private DataSeries dmPlus;
        private DataSeries dmMinus;
        private DataSeries sumDmPlus;
        private DataSeries sumDmMinus;
        private DataSeries sumTr;
        private DataSeries tr;

        protected override void Initialize()
        {
            // Being the only plot, this is the series that base.Value writes to.
            base.Add(new Plot(Color.Green, "ADX"));
            base.Add(new Line(Color.DarkViolet, 25d, "Lower"));
            base.Add(new Line(Color.YellowGreen, 75d, "Upper"));
            this.dmPlus = new DataSeries(this);
            this.dmMinus = new DataSeries(this);
            this.sumDmPlus = new DataSeries(this);
            this.sumDmMinus = new DataSeries(this);
            this.sumTr = new DataSeries(this);
            this.tr = new DataSeries(this);
        }

        protected override void OnBarUpdate()
        {
            double range = base.High[0] - base.Low[0];
            // The first bar has no prior close or high/low, so true range is just high minus low,
            // both moves are zero, and the output is seeded at 50.
            if (base.CurrentBar == 0)
            {
                this.tr.Set(range);
                this.dmPlus.Set(0.0);
                this.dmMinus.Set(0.0);
                this.sumTr.Set(this.tr[0]);
                this.sumDmPlus.Set(this.dmPlus[0]);
                this.sumDmMinus.Set(this.dmMinus[0]);
                base.Value.Set(50.0);
            }
            else
            {
                // True range takes the largest of the bar's range and the gaps from the prior
                // close, so a gap from 10 to a bar of 12–13 gives 3, not 1.
                this.tr.Set(Math.Max(Math.Abs(base.Low[0] - base.Close[1]), Math.Max(range, Math.Abs(base.High[0] - base.Close[1]))));
                // Only the larger of the up and down moves counts, and only if positive; when they
                // are equal, both are zero.
                this.dmPlus.Set((((base.High[0] - base.High[1]) > (base.Low[1] - base.Low[0])) && ((base.High[0] - base.High[1]) > 0.0)) ? (base.High[0] - base.High[1]) : 0.0);
                this.dmMinus.Set((((base.Low[1] - base.Low[0]) > (base.High[0] - base.High[1])) && ((base.Low[1] - base.Low[0]) > 0.0)) ? (base.Low[1] - base.Low[0]) : 0.0);
                // For the first Period bars the sums simply accumulate.
                if (base.CurrentBar < this.Period)
                {
                    this.sumTr.Set(this.sumTr[1] + this.tr[0]);
                    this.sumDmPlus.Set(this.sumDmPlus[1] + this.dmPlus[0]);
                    this.sumDmMinus.Set(this.sumDmMinus[1] + this.dmMinus[0]);
                }
                else
                {
                    // After that, each sum keeps (Period-1)/Period of itself plus the new value:
                    // with Period 14 and sum 28, adding 1 gives 28-2+1=27.
                    this.sumTr.Set((this.sumTr[1] - (this.sumTr[1] / this.Period)) + this.tr[0]);
                    this.sumDmPlus.Set((this.sumDmPlus[1] - (this.sumDmPlus[1] / this.Period)) + this.dmPlus[0]);
                    this.sumDmMinus.Set((this.sumDmMinus[1] - (this.sumDmMinus[1] / this.Period)) + this.dmMinus[0]);
                }
                // Zero total range (flat prices) yields 0 rather than dividing by zero.
                double diPlus = 100.0 * ((this.sumTr[0] == 0.0) ? 0.0 : (this.sumDmPlus[0] / this.sumTr[0]));
                double diMinus = 100.0 * ((this.sumTr[0] == 0.0) ? 0.0 : (this.sumDmMinus[0] / this.sumTr[0]));
                double diDiff = Math.Abs(diPlus - diMinus);
                double diSum = diPlus + diMinus;
                // Blends DX into the prior output: Period 14, previous 20, DX 34 gives
                // (13*20+34)/14=21. If both DIs are zero, the output jumps back to 50.
                base.Value.Set((diSum == 0.0) ? 50.0 : ((((this.Period - 1) * base.Value[1]) + ((100.0 * diDiff) / diSum)) / this.Period));
            }
        }

        [Description("Numbers of bars used for calculations"), GridCategory("Parameters")]
        public int Period
        {
            get
            {
                return this.period;
            }
            set
            {
                this.period = Math.Max(1, value);
            }
        }
    }
}
