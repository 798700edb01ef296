/*
 * Streams one instrument's best bid, best ask and trades into a separate tape window. OnMarketData
 * does the core work. Bid and ask events record the current quote and its sizes. Each trade either
 * opens a new price level, when the ask falls below or the bid rises above the last recorded
 * level, or adds its volume to the sell or buy side and to the session delta. Every change goes
 * through UpdateDisplay, which widens the column formats as numbers grow and writes a row into the
 * shared trade list. A level change commits that row, while quotes and trades only refresh the top
 * line. Two WinForms timers, started on the first bar, hide or show the window with the chart and
 * save the window's position.
 */
#region Using declarations
using System;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using System.Threading;
using System.Globalization;
using System.Management;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using RalraVia.SummaryTape;
#endregion

namespace NinjaTrader.Indicator
{
    [Description("JTSummaryTape Depth")]
    public  class JTStapeDepth : Indicator
    {
        #region Declaring Variables
        /// <summary>
        /// Fixed at startup: it sizes both the circular trade list and the window's row count.
        /// </summary>
        private int numRows = 70;
        private bool alwaysOnTop = false;
        private bool formatsInitialized = false;
        private bool fractionalPrices = false;
        private bool chartVisible = true;
        private Font textFont = null;
        /// <summary>
        /// Polls every 250 ms whether the chart can take focus, to hide or show the tape window
        /// with it.
        /// </summary>
        private System.Windows.Forms.Timer visibilityTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Every 10 s copies the window's position into displayPosition.
        /// </summary>
        private System.Windows.Forms.Timer positionTimer = new System.Windows.Forms.Timer();
        private string tickFormat = "";
        private string deltaFormat = "";
        private string formattedPrice = "";
        /// <summary>
        /// The current culture's separator, swapped with an apostrophe when prices are shown
        /// fractionally.
        /// </summary>
        private string decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        private string integerPart =  ""; 
        private Color upTickColor = System.Drawing.Color.Chartreuse;
        private Color downTickColor = System.Drawing.Color.Red;
        private Color currentColor = System.Drawing.Color.White;
        private Color backgroundColor = System.Drawing.Color.Black;
        private double askPrice = 0;
        private double bidPrice = 0;
        /// <summary>
        /// Starts far above any real ask, so the first trade always finds askPrice lower and opens
        /// a new level with tickDirection -1.
        /// </summary>
        private double lastAskPrice = 9999999;
        private double lastBidPrice = 0;
        /// <summary>
        /// The bid and ask shown on the top row; they are copied from the live quote only when a
        /// trade is drawn, so quote-only updates keep showing the prices of the last trade.
        /// </summary>
        private double displayedAskPrice = 9999999;
        private double displayedBidPrice = 0;
        private long askVolume = 0;
        private long bidVolume = 0;
        /// <summary>
        /// Running buys minus sells, cleared at the first bar of a session that starts no later
        /// than 12:00:00.
        /// </summary>
        private long sessionDelta = 0;
        /// <summary>
        /// Delta at the last committed level, used to colour the delta as rising or falling.
        /// </summary>
        private long lastDelta = 0;
        private long maxVolume = 0;
        /// <summary>
        /// +1 after the bid rose, -1 after the ask fell; picks the colour of the committed row.
        /// </summary>
        private int tickDirection = 1;
        /// <summary>
        /// Bar index of the last delta reset, so a reset happens once even though OnBarUpdate runs
        /// on every tick.
        /// </summary>
        private int sessionResetBar = -1;
        private int volumeWidth = 4;
        private int deltaWidth = 5;
        /// <summary>
        /// Sell and buy volume traded at the current level; both return to zero when a new level
        /// opens.
        /// </summary>
        private long sellVolume = 0;
        private long buyVolume = 0;
        /// <summary>
        /// Quote sizes captured when a bid or ask arrives at the recorded level's price; shown on
        /// the committed row for that level.
        /// </summary>
        private long lastBidVolume = 0;
        private long lastAskVolume = 0;
        /// <summary>
        /// Each limit is the largest number that fits its column width, for example 9999 for width
        /// 4; a value above it widens the column.
        /// </summary>
        private long volumeWidthLimit = 9999;
        private long priceWidthLimit = 9999;
        private long deltaWidthLimit = 99999; 
        private double trimmedPrice;
        private DateTime lastTradeTime;
        private int priceDecimals = 2;
        private int leastSignificantDigits;
        private int formatDecimals;
        private int priceWidth;
        private int priceDigits = 9;
        /// <summary>
        /// Window position handed to the view at startup and refreshed from it by the position
        /// timer.
        /// </summary>
        private int[] displayPosition = new int[] {-1,-1,-1,-1};

        /// <summary>
        /// A single row object whose fields are overwritten before every hand-off to the trade
        /// list.
        /// </summary>
        private JTTrade trade = new JTTrade();
        private JTCircularList trades;
        private JTCTMainView mainView;
        #endregion

        #region Functions
        protected override void Initialize()
        {
            // With this false, OnBarUpdate runs on every incoming tick, not only when a bar
            // closes.
            CalculateOnBarClose = false;
            Overlay = true;
            AutoScale = false;
            PaintPriceMarkers = false;
        }

        protected override void OnStartUp()
        {        
            // A font restored from saved settings is kept; otherwise a default is chosen by OS
            // version.
            if (textFont == null)   
            {
                textFont = CreateFont();
            }
            // The list and window must exist before the first market data event, since every
            // UpdateDisplay call writes to them.
            trades = new JTCircularList(NumRows);
            mainView = new JTCTMainView(NumRows, Instrument.FullName, textFont, DisplayPosition, AlwaysOnTop);
            mainView.Show();
        }
        protected override void OnTermination()
        {
            mainView.Close();
        }
        protected override void OnBarUpdate()
        {
            // Handlers are attached only on the first tick of the first bar, so each timer gets one
            // handler and starts once.
            if (CurrentBar == 0 && !visibilityTimer.Enabled)
            {
                positionTimer.Tick += new EventHandler(positionTimer_Tick);
                positionTimer.Interval = 10000;
                positionTimer.Start();
                visibilityTimer.Tick += new EventHandler(visibilityTimer_Tick);
                visibilityTimer.Interval = 250;
                visibilityTimer.Start();
             }
            // ToTime gives HHmmss as an integer, so 120000 is noon; the sessionResetBar check
            // stops repeat resets while ticks keep arriving on the same first bar.
            if (Bars.FirstBarOfSession && ToTime(Time[0]) <= 120000 && CurrentBar != sessionResetBar)
            {
                sessionResetBar = CurrentBar;
                sessionDelta = 0;
            }
        }
        void positionTimer_Tick(object sender, EventArgs e)
        {
            // The save runs through TriggerCustomEvent rather than directly on the timer thread's
            // call.
            TriggerCustomEvent(new CustomEvent(SaveWindowPosition), positionTimer.Interval);
        }
        void visibilityTimer_Tick(object sender, EventArgs e)
        {
            TriggerCustomEvent(CatchUpProcess, 0, visibilityTimer.Interval);
        }
        protected override void OnMarketData(MarketDataEventArgs e)
        {
            // Formats are built once, from the tick size and the first price seen; after that only
            // UpdateDisplay widens them.
            if (!formatsInitialized)
            {
                fractionalPrices = false;
                // These four tick sizes are shown with an apostrophe in place of the decimal
                // separator; all other tick sizes use as many decimals as the tick size has.
                if (this.TickSize == 0.015625 || this.TickSize == 0.0078125)
                {
                    priceDecimals = 3;
                    fractionalPrices = true;
                }
                else if (this.TickSize == 0.0625 || this.TickSize == 0.03125)
                {
                    priceDecimals = 2;
                    fractionalPrices = true;
                }
                else
                {
                    priceDecimals = CountDecimals(this.TickSize);                    
                }
                BuildFormats(e.Price);
                formatsInitialized = true;
            }
            // Events are handled only once both sides of the book have a value.
            if (e.MarketData.Ask != null && e.MarketData.Bid != null)
            {
                if (e.MarketDataType == MarketDataType.Ask)
                {
                    askPrice = e.Price;                    
                    // A size change is shown only while the ask is at or above the recorded level;
                    // a lower ask is left for the next trade to open a new level.
                    if (askVolume != e.Volume && askPrice >= lastAskPrice)
                    {
                        askVolume = e.Volume;
                        UpdateDisplay(false, true);
                    }
                    // At the recorded level the size is kept as the level's ask size for the
                    // committed row.
                    if (askPrice == lastAskPrice)
                    {
                        lastAskVolume = askVolume;
                        return;
                    }
                }
                else if (e.MarketDataType == MarketDataType.Bid)
                {
                    bidPrice = e.Price;
                    // Mirrors the ask case: a size change is shown only while the bid is at or
                    // below the recorded level.
                    if (bidVolume != e.Volume && bidPrice <= lastBidPrice)
                    {
                        bidVolume = e.Volume;
                        UpdateDisplay(false, true);
                    }
                    if (bidPrice == lastBidPrice)
                    {
                        lastBidVolume = bidVolume;
                        return;
                    }
                }
                else if (e.MarketDataType == MarketDataType.Last)
                {
                    // The level check comes before the trade is classified, so the finished
                    // level's row is committed with its old volumes and this trade counts toward
                    // the new level. Example: recorded ask 100.50, ask now 100.25, so the row for
                    // 100.50 is committed with a down colour, then the counters restart.
                    if (askPrice < lastAskPrice)
                    {
                        tickDirection = -1;
                        UpdateDisplay(true, false);
                        sellVolume = 0;
                        buyVolume = 0;
                        lastAskPrice = askPrice;
                        lastBidPrice = bidPrice;
                    }
                    else if (bidPrice > lastBidPrice)
                    {
                        tickDirection = 1;
                        UpdateDisplay(true, false);
                        sellVolume = 0;
                        buyVolume = 0;
                        lastAskPrice = askPrice;
                        lastBidPrice = bidPrice;
                    }
                    // A trade at or through the bid counts as selling and one at or through the
                    // ask as buying; a trade strictly inside the spread changes neither side nor
                    // the delta.
                    if (e.Price <= bidPrice)
                    {
                        sellVolume += e.Volume;
                        sessionDelta -= e.Volume;
                        UpdateDisplay(false, false);
                    }
                    else if (e.Price >= askPrice)
                    {
                        buyVolume += e.Volume;
                        sessionDelta += e.Volume;
                        UpdateDisplay(false, false);
                    }
                    this.lastTradeTime = e.Time;
                }
                return;
            }
        }
        /// <summary>
        /// Windows versions with a major number below 6 get Arial Unicode MS, newer ones Microsoft
        /// Sans Serif, both at 8 points.
        /// </summary>
        private Font CreateFont()
        {
            if (System.Environment.OSVersion.Version.Major < 6)
            {
                return new Font("Arial Unicode MS", 8, FontStyle.Regular);
            }
            else
            {
                return new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            }
        }

        /// <summary>
        /// Uses ChartControl.CanFocus as the test for the chart being visible and acts only when
        /// that state changes, so the window is not hidden or shown again on every 250 ms tick.
        /// </summary>
        public void CatchUpProcess(object state)
        {
            if (chartVisible != ChartControl.CanFocus)
            {
                if (!ChartControl.CanFocus)
                {
                    chartVisible = false;
                    mainView.JTHide();
                }
                else
                {
                    chartVisible = true;
                    mainView.JTAppear();
                }
            }
        }
        public override string ToString()
        {
            return "Summary Tape Depth";
        }

        #endregion

        #region Custom Event functions
        private void SaveWindowPosition(object state)
        {
           displayPosition = mainView.SendWindowPosition();
        }
        /// <summary>
        /// Builds the row text in one of three ways. newLevel commits the row for the finished
        /// level, using the displayed prices and the saved level sizes. quoteUpdate redraws the top
        /// line with the displayed prices and the live sizes. Otherwise, on a trade, the top line
        /// takes the live prices, which then become the displayed prices.
        /// </summary>
        private void UpdateDisplay(bool newLevel, bool quoteUpdate)
        {
            trimmedPrice = TrimPrice(askPrice, this.leastSignificantDigits, this.priceDecimals);
            maxVolume = Math.Max(sellVolume, buyVolume);
            // Column widths only grow. Example: maxVolume 12345 exceeds 9999, so volumeWidth
            // becomes 5 and the loop sets the limit to 9+90+900+9000+90000 = 99999; the formats
            // are then rebuilt.
            if (maxVolume > volumeWidthLimit || ((trimmedPrice > priceWidthLimit && leastSignificantDigits == 0) || sessionDelta > deltaWidthLimit))
            {
                if (maxVolume > volumeWidthLimit)
                {
                    volumeWidth = maxVolume.ToString().Length;
                    volumeWidthLimit = 0;
                    long multiplier = 1;
                    for (int i = 0; i < volumeWidth; i++)
                    {
                        volumeWidthLimit += 9 * multiplier;
                        multiplier *= 10;
                    }
                }
                // The price width is checked only when full prices are shown; trimmed prices have
                // a fixed width set by LeastSignificantDigits.
                if (trimmedPrice > priceWidthLimit && leastSignificantDigits == 0)
                {
                    integerPart = Convert.ToString(Math.Floor(trimmedPrice));
                    priceDigits = integerPart.Length;
                    priceWidthLimit = 0;
                    long multiplier = 1;
                    for (int i = 0; i < priceDigits; i++)
                    {
                        priceWidthLimit += 9 * multiplier;
                        multiplier *= 10;
                    }
                }
                if (sessionDelta > deltaWidthLimit)
                {
                    deltaWidth = sessionDelta.ToString().Length;
                    deltaWidthLimit = 0;
                    long multiplier = 1;
                    for (int i = 0; i < deltaWidth; i++)
                    {
                        deltaWidthLimit += 9 * multiplier;
                        multiplier *= 10;
                    }
                }            
                BuildFormats(trimmedPrice);
            }
            trade.BackColor = this.backgroundColor;
            trade.DeltaText = string.Format(this.deltaFormat, sessionDelta);
            // The delta is coloured up only when it is above its value at the last committed
            // level; an equal value takes the down colour.
            if (sessionDelta > lastDelta)
            {
                trade.DeltaForeColor = this.upTickColor;
            }
            else
            {
                trade.DeltaForeColor = this.downTickColor;
            }
            if (newLevel)
            {
                if (tickDirection == 1)
                {
                    trade.TickForeColor = this.upTickColor;
                }
                else
                {
                    trade.TickForeColor = this.downTickColor;
                }
                lastDelta = sessionDelta;
                // Spaces are turned into U+2007 figure spaces, which are as wide as a digit, so
                // padded columns line up even in a proportional font.
                trade.TickText = string.Format(this.tickFormat, this.lastTradeTime, TrimPrice(displayedBidPrice, this.leastSignificantDigits, this.priceDecimals), TrimPrice(displayedAskPrice, this.leastSignificantDigits, this.priceDecimals), sellVolume, buyVolume, lastBidVolume, lastAskVolume).Replace(' ', '\u2007');
                if (fractionalPrices)
                {
                    trade.TickText = trade.TickText.Replace(decimalSeparator, "'");
                }

                // On a new level the row is added to the list and the whole list is redrawn; the
                // other paths pass the list only to DisplayFirstLine.
                trades.Append(trade);                           
                trades.Add(trade);                
                mainView.DisplayTrades(trades);
                return;
            }
            if (quoteUpdate)
            {
                trade.TickForeColor = this.currentColor;
                trade.TickText = string.Format(this.tickFormat, this.lastTradeTime, TrimPrice(displayedBidPrice, this.leastSignificantDigits, this.priceDecimals), TrimPrice(displayedAskPrice, this.leastSignificantDigits, this.priceDecimals), sellVolume, buyVolume, bidVolume, askVolume).Replace(' ', '\u2007');
                if (fractionalPrices)
                {
                    trade.TickText = trade.TickText.Replace(decimalSeparator, "'");
                }
                trades.Append(trade);                    
                mainView.DisplayFirstLine(trades);
                return;
            }
            trade.TickForeColor = this.currentColor;
            trade.TickText = string.Format(this.tickFormat, this.lastTradeTime, TrimPrice(bidPrice, this.leastSignificantDigits, this.priceDecimals), TrimPrice(askPrice, this.leastSignificantDigits, this.priceDecimals), sellVolume, buyVolume, bidVolume, askVolume).Replace(' ', '\u2007');
            if (fractionalPrices)
            {
                trade.TickText = trade.TickText.Replace(decimalSeparator, "'");
            }
            trades.Append(trade);
           
            this.displayedAskPrice = this.askPrice;
            this.displayedBidPrice = this.bidPrice;
            mainView.DisplayFirstLine(trades);
        }
        #endregion

        public override void Dispose()
        {
            // Both timers are disposed after the base class, which stops their ticks.
            base.Dispose();
            visibilityTimer.Dispose();
            positionTimer.Dispose();
        }
        
        /// <summary>
        /// Multiplies by ten until no fraction remains. Example: 0.25 becomes 2.5, then 25, giving
        /// 2.
        /// </summary>
        private int CountDecimals(double value)
        {
            int count = 0;
            while (value % 1 > 0)
            {
                value *= 10;
                count++;
            }
            return count;
        }
        /// <summary>
        /// Keeps only the last digits of a price when digits is nonzero. Example, digits 2 and
        /// decimals 4: 1.2345 becomes 123.45, then keeps .45, then 45. Example, digits 3 and
        /// decimals 2: 4512.75 becomes 451.275, keeps .275 times 10, giving 2.75, which is one
        /// integer digit plus the decimals.
        /// </summary>
        private double TrimPrice(double price, int digits, int decimals)
        {
            if (fractionalPrices)
            {
                // Fractional prices are rendered by the instrument's own formatter and parsed back
                // after the apostrophe is replaced by the decimal separator.
                formattedPrice = base.Bars.Instrument.MasterInstrument.FormatPrice(price);               
                formattedPrice = formattedPrice.Replace("'", decimalSeparator);
                price = Convert.ToDouble(formattedPrice);
            }

            if (digits == 0)
            {
                return price;
            }
            int shift = digits - decimals;
            if (shift == 0)
            {
                price -= Math.Floor(price);
                if (decimals >= 0)
                {
                    price *= Math.Pow(10, digits);
                }
            }
            else if (shift < 0)
            {
                price *= Math.Pow(10, shift * -1);
                price -= Math.Floor(price);
                if (decimals >= 0)
                {
                    price *= Math.Pow(10, digits);
                }
            }
            else
            {
                price /= Math.Pow(10, shift);
                price = (price - Math.Floor(price)) * Math.Pow(10, shift);
                if (decimals >= digits)
                {
                    price *= Math.Pow(10, digits);
                }
            }
            return price;
        }
        /// <summary>
        /// Width rules: when the decimals cover the trimmed digits the price prints as an integer
        /// of LeastSignificantDigits characters; a trimmed price with integer digits gets one extra
        /// place for the point; full prices get the integer length plus one.
        /// </summary>
        private void BuildFormats(double price)
        {
            formatDecimals = this.priceDecimals;
            this.priceWidth = 0;
            integerPart = Convert.ToString(Math.Floor(price));
            priceDigits = integerPart.Length;
            if (this.formatDecimals >= this.leastSignificantDigits && this.leastSignificantDigits != 0)
            {
                this.formatDecimals = 0;
                this.priceWidth = this.leastSignificantDigits;
            }
            else if (this.leastSignificantDigits != 0)
            {
                this.priceWidth = this.leastSignificantDigits + 1;
            }
            else
            {
                this.priceWidth = this.priceDigits + 1;
            }
            this.deltaFormat = "{0," + Convert.ToString(this.deltaWidth) + "}";
            // Field order in the row: time, bid price, (bid size), sell volume, buy volume, (ask
            // size), ask price. Example, width 8, 2 decimals and volume width 4: {1,8:F2} ({5,4})
            // {3,4} {4,4} ({6,4}) {2,8:F2}.
            this.tickFormat = "{0:HH:mm:ss} {1," + Convert.ToString(this.priceWidth) + ":F" + this.formatDecimals.ToString() + "} ({5," + this.volumeWidth.ToString() + "}) {3," + this.volumeWidth.ToString() + "} {4," + this.volumeWidth.ToString() + "} ({6," + this.volumeWidth.ToString() + "}) {2," + Convert.ToString(this.priceWidth) + ":F" + this.formatDecimals.ToString() + "}";

        }
        #region Properties
        #region General Properties
        /// <summary>
        /// Read only when the window is created in OnStartUp.
        /// </summary>
        [Description("Always On Top")]
        [GridCategory("\t\t\tSettings")]
        [Gui.Design.DisplayName("Always On Top")]
        public bool AlwaysOnTop
        {
            get
            {
                return alwaysOnTop;
            }
            set
            {
                alwaysOnTop = value;
            }
        }

        [Description("Number of rows of data to display.")]
        [GridCategory("\t\t\tSettings")]
        [Gui.Design.DisplayName("\tNumber of Rows")]
        public int NumRows
        {
            get
            {
                return numRows;

            }
            set
            {
                numRows = value;
            }
        }
        [Description("Price - Least Significant Digits (0 for all digits)")]
        [Gui.Design.DisplayName("Least Significant Digits")]
        [GridCategory("\t\t\tSettings")]
        public int LeastSignificantDigits
        {
            get
            {
                return leastSignificantDigits;
            }
            set
            {
                leastSignificantDigits = value;
            }
        }
        /// <summary>
        /// The leading tab characters sort before printable characters and so set where the entry
        /// appears in the property grid.
        /// </summary>
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\tFont")]
        [Description("Font")]
        [XmlIgnore()]
        [GridCategory("Fonts & Colors")]
        public Font TextFont
        {
            get
            {
                return textFont;
            }
            set
            {
                textFont = value;
            }
        }
        /// <summary>
        /// Hidden from the grid; exists only so the font is saved and restored as text.
        /// </summary>
        [Browsable(false)]
        public string TextFontSerialize
        {
            get
            {
                return Gui.Design.SerializableFont.ToString(textFont);
            }
            set
            {
                textFont = Gui.Design.SerializableFont.FromString(value);
            }
        }
        [Description("Up Tick Foreground Color")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\tUp Tick Foreground")]
        [XmlIgnore()]
        [GridCategory("Fonts & Colors")]
        public Color UpTickColor
        {
            get
            {
                return upTickColor;
            }
            set
            {
                upTickColor = value;
            }
        }
        /// <summary>
        /// Same string round trip as TextFontSerialize, one for each colour property.
        /// </summary>
        [Browsable(false)]
        public string UpTickColorSerialize
        {
            get
            {
                return Gui.Design.SerializableColor.ToString(upTickColor);
            }
            set
            {
                upTickColor = Gui.Design.SerializableColor.FromString(value);
            }
        }
        [Description("Down Tick Foreground Color")]
        [Gui.Design.DisplayName("\t\t\t\t\tDown Tick Foreground")]
        [XmlIgnore()]
        [GridCategory("Fonts & Colors")]
        public Color DownTickColor
        {
            get
            {
                return downTickColor;
            }
            set
            {
                downTickColor = value;
            }
        }
        [Browsable(false)]
        public string DownTickColorSerialize
        {
            get
            {
                return Gui.Design.SerializableColor.ToString(downTickColor);
            }
            set
            {
                downTickColor = Gui.Design.SerializableColor.FromString(value);
            }
            
        }
        [Description("Current Foreground Color")]
        [Gui.Design.DisplayName("\t\t\t\tCurrent Foreground")]
        [XmlIgnore()]
        [GridCategory("Fonts & Colors")]
        public Color CurrentColor
        {
            get
            {
                return currentColor;
            }
            set
            {
                currentColor = value;
            }
        }
        [Browsable(false)]
        public string CurrentColorSerialize
        {
            get
            {
                return Gui.Design.SerializableColor.ToString(currentColor);
            }
            set
            {
                currentColor = Gui.Design.SerializableColor.FromString(value);
            }
        }
        [Description("Background  Color")]
        [Gui.Design.DisplayName("\t\t\tBackground ")]
        [XmlIgnore()]
        [GridCategory("Fonts & Colors")]
        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }
        [Browsable(false)]
        public string BackGroundColorSerialize
        {
            get
            {
                return Gui.Design.SerializableColor.ToString(backgroundColor);
            }
            set
            {
                backgroundColor = Gui.Design.SerializableColor.FromString(value);
            }
        }
        public int[] DisplayPosition
        {
            get
            {
                return this.displayPosition;
            }
            set
            {
                this.displayPosition = value;
            }
        }
       
        #endregion

        #endregion
    }

}

#region Enums
/// <summary>
/// Declared outside any namespace, so these enum names are global.
/// </summary>
public enum Algorithm
{
    CMESplit = 1,
    Fuzzy = 2
}

public enum PrintMode
{
    AllTrades = 1,
    BuyOnly = 2,
    SellOnly = 3
}

public enum DeltaType
{
    Cumulative = 1,
    NonCumulative = 2
}


public enum ConsolidationMode
{
    ConsolidateLargeTrades = 1,
    ConsolidateSmallTrades = 2,
    AllSmallTrades = 3,
    AllTrades = 4
}   

#endregion
