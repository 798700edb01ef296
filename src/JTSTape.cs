#region Using declarations
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Indicator;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using RalraVia.SummaryTape;

#endregion

// This namespace holds all indicators and is required. Do not change it.
namespace NinjaTrader.Indicator
{
    /// <summary>
    /// This displays Time, Last, and Delta per trade in a Summary Tape like format. Alerts, Markers on Chart of Large Qty Trades and Bid/Ask Divergence, and Iceberg qty.
    /// </summary>
    /// 
    [Description("JTSummaryTape")]
    public class JTSTape : Indicator
    {
        private int                         columnSpacing           = 1;       // Variable for Property ColumnSpacing
        private String                      columnSpacer            = "";      // Defines the spacing used if multiple columns are displayed
        private int                         depthMultiplier         = 1;       // Variable for Property DepthMult
        private Boolean                     alwaysOnTop;                       // Variable for Property AlwaysOnTop
       
        private bool divergenceAlert;                           // Variable for Property DivergenceAlert
        private int divergenceAlertMin;                           // Variable for Property DivAlertMin
        private bool plotDivergence;                           // Variable for Property PlotDivergence
        private String bearDivergenceWav  = "beardivergence.wav";                 // Variable for Property BearDivAlertWav
        private String bullDivergenceWav = "bulldivergence.wav";                  // Variable for Property BullDivAlertWav
        private System.Drawing.Color bullishDivergenceColor = Color.Cyan;// bullish divergence marker colour
        private System.Drawing.Color bearishDivergenceColor = Color.Red;// bearish divergence marker colour
		private DeltaType					deltaType				= DeltaType.Cumulative;
		private bool				icebergAlert;					// Enable Iceberg alert
        private int                 icebergAlertMinQty;             // Variable for Property IceberAlertMinQty
        private String              askIcebergWav = "askice.wav";            // Variable for Property AskIcebergAlertWav
        private String              bidIcebergWav = "bidice.wav";           // Variable for Property BidIcebergAlertWav
        private System.Drawing.Color bidIcebergColor = Color.Cyan;// iceberg bid marker colour
        private System.Drawing.Color askIcebergColor = Color.Red;// iceberg ask marker colour
        private bool plotIceberg;                           // Variable for Property PlotIceberg
        private int                 markerCount;                          // used to give each chart marker a unique tag
        private bool                largeQtyAlert;                               // Variable for Property LargeQtyAlert
        private int largeQtyMin;                             // Variable for Property LargeQtyMin
        private bool                plotLargeQty;                           // Variable for Property PlotLargeQty
        private String              askLargeQtyWav = "askvolume.wav";           // Variable for Property AskLargeQtyAlertWav
        private String              bidLargeQtyWav = "bidvolume.wav";           // Variable for Property BidLargeQtyAlertWav
        private System.Drawing.Color                    bidLargeQtyColor = Color.Red;			// bearish qty marker colour
        private System.Drawing.Color                    askLargeQtyColor = Color.Cyan;		// bullish qty marker colour
        private bool                                    largeQtyFound;
        private int                                     numRows = 70;                // Number of lines to display on the summary tape - user setable
        private bool showDelta = true;                    // displays delta tick column
        private bool showQtyLast = true;                    // Displays qty and last price columns
        private bool                                    showTime;	// Displays the time column
        private bool                                    initialised;
        private bool                                    askFlag;
        private bool                                    bidFlag;
        private bool                                    fractionalTicks;
        private bool chartHasFocus = true;                    // used by catchup thread to pause processing
        private bool                                    bidIcebergTracked;
        private bool                                    askIcebergTracked;
        private bool buyerAggressor = true;                    // if true indicates the buyer was the aggressor
        private Stopwatch stopwatch = new Stopwatch();
        private Timer focusTimer = new Timer();// polls the focus state of the chart
        private Timer positionTimer = new Timer();// polls the position of the summary tape window
        private Timer icebergTimer = new Timer(); // Determines how long the iceberg monitor will stay active after the bid or ask changes
        private int                                     tradeCounter;
        private Font                                    textFont;
        private String   tradeLineFormat = "";			// last trade line format
        private String deltaFormat = "";            // Formatting string used for Volume column in summary tape
        private String alertLineFormat = "";            // Line for alert boxes which includes price divergence    
        private String priceFormat = "";            // price format used in iceberg alerts, one space appended
        private String priceText = "";			// defined locally to save memory thrashing
        private String decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator; // value to replace " ' " symbol which was being returned by the server for certain instruments
        private String                                  integerPart = "";		// used for Range Trimming	
        private Color spareColorA;
        private Color spareColorB;
        private Color upTickColor = Color.Chartreuse;// up tick colour
        private Color downTickColor = Color.Red;// down tick colour
        private Color currentColor = Color.White;// neutral tick colour
        private Color backgroundColor = Color.Black;// background colour for tape
        private Color markerColor = Color.DarkSlateGray;
        private double                          askPrice;
        private double                          bidPrice;
        private double barLow = 9.999999e+06;                            // Low of Current bar
        private double barHigh;                             // High of Current bar
       
        private double lastAsk = 9.999999e+06;                             // last ask price
        private double lastBid;                                            // last bid price
        private double trimmedPrice;                                       // price used to size the price column
        private double spareHigh;
        private double spareLow;
        private long                                    delta;
        private long prevDelta;                            // delta at the end of the previous bar    
        private long maxQty;                            // larger of bid qty or ask qty in the current bar
        private long spareQty;
        private long bidQty;                            // volume traded at the bid in the current bar
        private long askQty;                            // volume traded at the ask in the current bar
        private long bidTrackedQty;                            // bid iceberg volume, used by performance tracker
        private long askTrackedQty;                            // ask iceberg volume, used by performance tracker
        private long bidTradedQty;                            // used to track the volume of trades on the bid in a loop
        private long askTradedQty;                            // used to track the volume of trades on the ask in a loop
        private long bidInitialLimit;
        private long askInitialLimit;
        private double bidIcebergThreshold;                          // qty that has to trade at the bid to flag an iceberg
        private double askIcebergThreshold;                          // qty that has to trade at the ask to flag an iceberg
        private long bidDepthQty;                                // used to store the qty bid on the most recent market depth update
        private long askDepthQty;                                // used to store the qty offered on the most recent market depth update
        private bool bidIcebergPending;                    // used to check if the iceberg timer has expired on the bid
        private bool askIcebergPending;                    // used to check if the iceberg timer has expired on the ask
        private int                                     spareCount;
        private int deltaDirection;                           // used to indicate the direction of transaction from a cumulative perspective
        private int                                     sessionStartBar;                      // bar on which the delta was last reset for a new session
        private DateTime                                tradeTime;
        private int qtyWidth = 4;                       // Width of qty columns for formatting purposes
        private int deltaWidth = 5;                       // Width of delta column for formatting purposes
        private int                                     alertCount;			// Count of alerts in a session
        private int largeQtyAlertId;      // id of the most recent large qty alert
       
        private int                                     leastSignificantDigits;                      // Used in forming the Summary Tape lines for formatting last price
        private int priceDecimals;                           // Used in forming the Summary Tape lines for formatting last price
        private int priceWidth;                             // Used in forming the Summary Tape lines for formatting last price
        private long qtyWidthLimit = 9999L;                               // Used in forming the Summary Tape lines to track column widths
        private long priceWidthLimit = 9999L;                               // Used in forming the Summary Tape lines to track column widths
        private long deltaWidthLimit = 99999L;                              // Used in forming the Summary Tape lines to track column widths
        private String largeQtyText = "";
        private String                                  alertMessage = "";                     // Used by tracker to form the message line in Alerts and Performance Tracker

        private int spareDecimals = 2;
        private int tickDecimals = 2;                       // number of price decimals
        private JTCircularList                          tradeList;
        private JTCTMainView                            mainView;
        private JTTrade                                 currentTrade = new JTTrade();			// current trade being displayed
        private OperatingSystem                          operatingSystem = Environment.OSVersion;
        private int integerDigits = 9;                       // digits in the integer part of the price
        private long bidIcebergStart;
        private long askIcebergStart;
        private int[] displayPosition = new int[] { -1, -1, -1, -1 };// this is the default pixel location of top left, bottom left, top right, bottom right of summary tape window - this is first time on position
		private List<long> icebergAlerts = new List<long>();
        private string alertWav;// sound file played with the current alert
        public JTSTape()
        {
        }
        
          
        protected override void Initialize()
        {
            base.CalculateOnBarClose = false;

            base.Overlay = true;
            base.AutoScale = false;
            base.PaintPriceMarkers = false;
            // set the time for ignoring duplicate updates in TickByTick
            stopwatch.Start();
            for (int i = 1; i <= columnSpacing; i++)
            {
                columnSpacer = columnSpacer + " ";
            }
            base.ZOrder=1;//JTSummaryTape gets drawn on top of indicators (such as JumpTrade MAs) but behind orders and alerts.
        }

        /// <summary>
        /// Called on indicator initialization when a chart is being loaded.
        /// </summary>
        protected override void OnStartUp()
        {
            if (textFont == null)
            {
                textFont = GetSafeFont();
            }
            tradeList = new JTCircularList(NumRows);
            // open the summary tape window
            mainView = new JTCTMainView(NumRows, Instrument.FullName, textFont, DisplayPosition, AlwaysOnTop);
            mainView.Show();

        }
        /// <summary>
        /// Called on indicator destruction
        /// </summary>
        protected override void OnTermination()
        {
            mainView.Close();
        }

        /// <summary>
        /// Called on each bar update event (incoming tick).
        /// </summary>
        protected override void OnBarUpdate()
        {
        
            if (CurrentBar == 0 && !focusTimer.Enabled)
            {
                //setup a timer to read back the position of the Main Summary Tape window

                positionTimer.Tick += new EventHandler(this.positionTimer_Tick);
                positionTimer.Interval = 10000;
                positionTimer.Start();

                // This timer tracks the focus state of the chart in order to pause processing when a user is on another chart

                 
                focusTimer.Tick +=new EventHandler(this.focusTimer_Tick);
                focusTimer.Interval = 250;
                focusTimer.Start();

                // setup iceberg monitor
                if (IcebergAlert || PlotIceberg)
                {
                    icebergTimer.Tick +=new EventHandler(this.icebergTimer_Tick);
                    icebergTimer.Interval = 500;
                    icebergTimer.Start();
                }

            }

            if (Bars.FirstBarOfSession && ToTime(Time[0]) <= 120000 && CurrentBar != sessionStartBar)
            { // remember this is in Chart Time
                sessionStartBar = CurrentBar;
                delta = 0L;
            }
        }
        /// <summary>
        /// Periodically reads back the position of the Main Summary Window.
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void positionTimer_Tick(object sender, EventArgs e)
        {
            TriggerCustomEvent(new CustomEvent(SaveWindowPosition), positionTimer.Interval);
        }
        /// <summary>
        /// This routine pauses processing when the focus is on another chart (multiple charts use up a lot of processing power regardless of whether the indicator has a focus or not)
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>

        private void focusTimer_Tick(object sender, EventArgs e)
        {
            TriggerCustomEvent(new CustomEvent(CatchUpProcess),0,focusTimer.Interval);   
        }
        /// <summary>
        /// This routine looks for iceberg orders.
        /// The iceberg monitor is deactivated when the bid or ask changes. The start volume of the bid or ask has to be captured.
        /// The Trade Comparison has to trade more than the volume of the ask/bid that was showing at the time the iceberg monitor was activated.
        /// But then allow enough time to elapse for the ask/bid to be replenished 
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void icebergTimer_Tick(object sender, EventArgs e)
        {
            TriggerCustomEvent(new CustomEvent(IcebergProcess), 0, icebergTimer.Interval);   
        }

        /// <summary>
        /// Called when a new Marketdata event occurs.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMarketData(MarketDataEventArgs e)
        {

            // This Routine returns last, bid and ask
            //	if this is the first tick of the session initialise the qty markers so spurious tick divergence alerts are not generated
            if (!initialised)
            {
                // Get decimals to determine price format
                fractionalTicks = false; // subpennies in use flag

                if (TickSize == 0.015625) //Eurodollars, 5 year t note
                {
                    tickDecimals = 3; // subpenny prices
                    fractionalTicks = true;
                }
                else if (TickSize == 0.0078125) //10year t note
                {
                    tickDecimals = 3; // subpenny prices
                    fractionalTicks = true;
                }
                else if (TickSize == 0.0625) // silver
                {
                    tickDecimals = 2; // subpenny prices
                    fractionalTicks = true;
                }
                else if (TickSize == 0.03125) // 30yr t bond, corn, wheat, gold
                {
                    tickDecimals = 2; // subpenny prices
                    fractionalTicks = true;
                }
                else
                {
                     tickDecimals = CountDecimals(TickSize);
                }
                setSummaryTapeFormats(e.Price);

                initialised = true;
            }
            // Process the new tick
            if (e.MarketDataType == MarketDataType.Ask )
            {
                askDepthQty = e.Volume * depthMultiplier;	// used for Iceberg monitoring, this is the qty being offered on the ask at an update
                if (askPrice != e.Price)
                {			// this is a new ask price level

                    buyerAggressor = false;

                    if (e.Price < askPrice)
                    {
                        // the ask has moved down - set the time window over which this level needs to be monitored

                        askIcebergStart = stopwatch.ElapsedMilliseconds + 1500;

                        askPrice = e.Price;
                        askIcebergPending = true;// start the iceberg timer
                        return;
                    }
                    // the ask has moved up so reset monitors
                    askInitialLimit = e.Volume * depthMultiplier;
                    askIcebergThreshold = Math.Max(e.Volume * depthMultiplier * 1.5, IceberAlertMinQty);
                    askIcebergPending = false;
                    askIcebergTracked = false;	// set the flag to indicate that the iceberg monitor has been deactivated after a price change
                    askTradedQty = 0L;
                    askPrice = e.Price;
                    askIcebergPending = false;
                    return;
                }
            }
            else if (e.MarketDataType == MarketDataType.Bid )
            {

                bidDepthQty = e.Volume * depthMultiplier;	// used for Iceberg monitoring, this is the qty being hit on the bid at an update
                if (bidPrice != e.Price )
                {
                    buyerAggressor = true;
                    if (e.Price > bidPrice)
                    {	// the bid has moved up - set the time window over which this level needs to be monitored

                        bidIcebergStart = stopwatch.ElapsedMilliseconds + 1500;

                        bidPrice = e.Price;
                        bidIcebergPending = true;// start the iceberg timer
                        return;
                    }
                    // the bid has moved down so reset monitors
                    bidInitialLimit = e.Volume * depthMultiplier;
                    bidIcebergThreshold = Math.Max(e.Volume * depthMultiplier * 1.5, IceberAlertMinQty);
                    bidIcebergTracked = false;	// set the flag to indicate that the iceberg monitor has been deactivated after a price change
                    bidIcebergPending = false;
                    bidTradedQty = 0L;
                    bidPrice = e.Price;
                    bidIcebergPending = false;
                    return;
                    
                }

            }
            else if (e.MarketDataType == MarketDataType.Last )
            {
                // Manage distribution of volume between ask (bought at ask) or bid (sold at bid)

                if (askPrice < barLow)
                {    // the ask has dropped below the bottom of the bar so the bar is complete with a down move
                    deltaDirection = -1;	// probably better named cumlative delta direction
                    FormTradeLine(true);
                    bidQty = 0L;
                    askQty = 0L;
                    barLow = askPrice;
                    barHigh = bidPrice;

                }
                else if (bidPrice > barHigh)
                {  // the bid has risen above the top of the bar so the bar is complete with an up move
                    deltaDirection = 1;
                    FormTradeLine(true);
                    bidQty = 0L;
                    askQty = 0L;
                    barLow = askPrice;
                    barHigh = bidPrice;
                }

                // Last Price equals last ask price and last bid price so the distribution of volume between bid and ask is
                // somewhat unclear
                if (e.Price == askPrice && askPrice == bidPrice)
                {
                    if (buyerAggressor == true)
                    {  // if true indicates the last update move was an incr in bid
                        askQty += e.Volume;  // add the volume to the ask
                        delta += e.Volume;
                        FormTradeLine(false);
                    }
                    else
                    {  // bid was reduced so lifted offers
                        bidQty += e.Volume;	// add volume to bid count
                        delta -= e.Volume;
                        FormTradeLine(false);
                    }
                }
                else if (e.Price >= askPrice)
                {  // trades up on the ask
                    askQty += e.Volume;	// add volume to ask count
                    askTradedQty += e.Volume; // used to moinitor iceberg ask qty
                    delta += e.Volume;
                    FormTradeLine(false);
                }
                else if (e.Price <= bidPrice)
                {  // trades down on the bid
                    bidQty += e.Volume;	// add volume to bid count
                    bidTradedQty += e.Volume;
                    delta -= e.Volume;
                    FormTradeLine(false);
                }
                tradeTime = e.Time;
           
            }
            
        }
        /// <summary>
        /// Monitors the level of size trading at the ask and bid. Alerts if it is believed that there may be hidden size present.
        /// </summary>
        public void IcebergProcess(Object state)
        {
            if (askIcebergPending && stopwatch.ElapsedMilliseconds >= askIcebergStart)
            {	// iceberg monitor has been running for specified time without change in ask price - start monitoring
                askIcebergPending = false;
                askIcebergTracked = false;
                askInitialLimit = askDepthQty;
                askIcebergThreshold = Math.Max(askInitialLimit * 1.5, IceberAlertMinQty);
                askTradedQty = 0L;
            }
            if (askTradedQty != askTrackedQty)
            {
                askTrackedQty = askTradedQty; // used by performance tracker
            }

            if (askTradedQty >= askIcebergThreshold && askIcebergTracked == false && !askIcebergPending && askInitialLimit != 0L)
            {	// we are in monitor mode and the level being tracked has not been removed - this should never return true while the monitor is deactivated
                // but should only do this if there is enough time for the level if is traded through to be replenished
	
                if (IcebergAlert || PlotIceberg)
                {
                    askIcebergTracked = true;	// flag the level as being tracked for iceberg so not to alert multiple times on same ask price

                    if (IcebergAlert == true)
                    {
                        alertCount++;
                        alertMessage = string.Format(priceFormat, TrimPrice(askPrice, leastSignificantDigits, tickDecimals)) + "Initial Limit " + Convert.ToString(askInitialLimit) + ", Traded " + Convert.ToString(askTradedQty) + ", Curr Lmt " + Convert.ToString(askDepthQty);
                        Alert(Convert.ToString(alertCount), Priority.High, "Iceberg on Ask at " + alertMessage, AskIcebergAlertWav, 1,
					   currentTrade.BackColor, DownTickColor);
                    }
                    if (PlotIceberg == true)
                    {
                        markerCount++;
                        DrawTriangleDown("" + markerCount, true, 0, askPrice, AskIcebergColor);
                    }
                }
            }
			if (bidIcebergPending && stopwatch.ElapsedMilliseconds >= bidIcebergStart)
            {	// iceberg monitor has been running for specified time without change in bid price - start monitoring
                bidIcebergPending = false;
                bidIcebergTracked = false;
                bidInitialLimit = bidDepthQty;
                bidIcebergThreshold = Math.Max(bidInitialLimit * 1.5, IceberAlertMinQty);
                bidTradedQty = 0L;
            }
            if (bidTradedQty != bidTrackedQty)
            {
                bidTrackedQty = bidTradedQty; // used by performance tracker
            }

            if (bidTradedQty >= bidIcebergThreshold && bidIcebergTracked == false && !bidIcebergPending && bidInitialLimit != 0L)
            {	// we are in monitor mode and the level being tracked has not been removed
                if (IcebergAlert || PlotIceberg)
                {
                    bidIcebergTracked = true;
                    if (IcebergAlert == true)
                    {
                        alertCount++;
                        alertMessage = string.Format(priceFormat, TrimPrice(bidPrice, leastSignificantDigits, tickDecimals)) + " Initial Limit " + Convert.ToString(bidInitialLimit) + ", Traded " + Convert.ToString(bidTradedQty) + ", Curr Lmt " + Convert.ToString(bidDepthQty);
                        Alert(Convert.ToString(alertCount), Priority.High, "Iceberg on Bid at " + alertMessage, BidIcebergAlertWav, 1,
					       currentTrade.BackColor, UpTickColor);
                    }
                    if (PlotIceberg == true)
                    {
                        markerCount++;
                        DrawTriangleUp("" + markerCount, true, 0, bidPrice, BidIcebergColor);
                    }
                }
            }
        }
		/// <summary>
		///  Returns a common font that works on both Vista and XP
		///  Used when a user has not defined a font
		/// </summary>
		/// <returns></returns>
        private Font GetSafeFont()
        {
            if (Environment.OSVersion.Version.Major < 6)
            {
                return new Font("Arial Unicode MS", 8, FontStyle.Regular);
            }
            else
            {
                return new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            }
        }
        /// <summary>
        /// This method pauses processing when the Chart for the indicator loses focus.
        /// </summary>
        public void CatchUpProcess(Object state)
        {
            if (chartHasFocus != ChartControl.CanFocus)
            {	// only call an update when there has been a state change (this is faster)

                if (!ChartControl.CanFocus)
                {	// TRUE indicates a state change is needed
                    chartHasFocus = false;
                    mainView.JTHide();
                }
                else
                {
                    chartHasFocus = true;
                    mainView.JTAppear();
                }
            }
        }

        /// <summary>
        /// Returns the indicator name when applied to a chart.
        /// </summary>
        public override string ToString()
        {
            return "Summary Tape";
        }

        /// <summary>
        /// Reads back the current position of the summary tape window
        /// Called by the position timer
        /// </summary>
        private void SaveWindowPosition(Object sender)
        {
            displayPosition = mainView.SendWindowPosition();
        }
        /// <summary>
        /// Forms the current line of the summary tape.
        /// For a completed bar the line is added to the tape and divergence alerts and markers are raised,
        /// otherwise the first line is refreshed and large qty alerts and markers are checked.
        /// </summary>
        private void FormTradeLine(bool isBarComplete)
        {
       
            trimmedPrice = TrimPrice(askPrice, leastSignificantDigits, tickDecimals);

            maxQty = Math.Max(bidQty, askQty);

            if (maxQty > qtyWidthLimit || (trimmedPrice > priceWidthLimit && LeastSignificantDigits == 0) || delta > deltaWidthLimit)
            { // redo the string formatting column widths if new max size we better do this before we get to large numbers
                if (maxQty > qtyWidthLimit)
                {
                    qtyWidth = maxQty.ToString().Length;
                    qtyWidthLimit = 0L;
                    long multiplier = 1L;
                    for (int i = 0; i < qtyWidth; i++)
                    {
                        qtyWidthLimit += 9L * multiplier;
                        multiplier *= 10L;
                    }
                }
                if (trimmedPrice > priceWidthLimit && LeastSignificantDigits == 0)
                {
                    integerPart = Convert.ToString(Math.Floor(trimmedPrice));
                    integerDigits = integerPart.Length;	// a price between 100s 0 decimals seems to push the limit of .00 and .000
                    priceWidthLimit = 0L;
                    long multiplier = 1L;
                    for (int i = 0; i < integerDigits; i++)
                    {
                        priceWidthLimit += 9L * multiplier;
                        multiplier *= 10L;
                    }

                }

                if (delta > deltaWidthLimit)
                {
                    deltaWidth = delta.ToString().Length;
                    deltaWidthLimit = 0L;
                    long multiplier = 1L;
                    for (int i = 0; i < deltaWidth; i++)
                    {
                        deltaWidthLimit += 9L * multiplier;
                        multiplier *= 10L;
                    }
                }
                setSummaryTapeFormats(trimmedPrice);
            }

            currentTrade.BackColor = BackgroundColor;
            currentTrade.DeltaText = string.Format(deltaFormat, delta);

            if (delta > prevDelta)
            {				// Set the default color of the last price and delta to green for up
                currentTrade.DeltaForeColor = UpTickColor;
            }
            else
            {
                currentTrade.DeltaForeColor = DownTickColor;
            }
		
			if (isBarComplete == true)
			{	// this is a completed bar so we can count the contents and form the trade line irrespective of what the user has requested
				if (largeQtyFound && largeQtyAlert)
				{	// largeQtyFound = TRUE indicates this is the first qty that has exceeded the threshold for this bar
					// NOTE that duplicate alerts will be generated for fragmented volume - this is useful
					alertMessage = string.Format(alertLineFormat, TrimPrice(lastBid, leastSignificantDigits, tickDecimals), TrimPrice(lastAsk, leastSignificantDigits, tickDecimals), bidQty, askQty);
					ResetAlert("" + largeQtyAlertId);
					if (bidQty > askQty)
					{	// the last trade was a lifted bid
						Alert("" + largeQtyAlertId, Priority.High, "Large Qty Traded. " + alertMessage, "", 0, currentTrade.BackColor, DownTickColor);
					}
					else
					{	// the last trade was a lifted ask
						Alert("" + largeQtyAlertId, Priority.High, "Large Qty Traded. " + alertMessage, "", 0, currentTrade.BackColor, UpTickColor);
					}
				}
				largeQtyFound = false;

				if (deltaDirection == 1)
				{
					currentTrade.TickForeColor = UpTickColor;
				}
				else
				{
					currentTrade.TickForeColor = DownTickColor;
				}
				prevDelta = delta;

				currentTrade.TickText = string.Format(tradeLineFormat, tradeTime, TrimPrice(lastBid, leastSignificantDigits, tickDecimals), TrimPrice(lastAsk, leastSignificantDigits, tickDecimals), bidQty, askQty).Replace(' ', '\u2007');

                if (fractionalTicks)
                {
                    currentTrade.TickText = currentTrade.TickText.Replace(decimalSeparator, "'");
                }


				tradeList.Append(currentTrade);
				tradeList.Add(currentTrade);

				mainView.DisplayTrades(tradeList);

				tradeCounter = 0;

				// This section is executed for each completed bar and will create markers and alerts

				if (currentTrade.DeltaForeColor != currentTrade.TickForeColor)
				{	// use enhanced logic to track if this variable needs to be set again if the delta gets a lot of volume 
                    if (DivergenceAlert || PlotDivergence)
					{	// only go further if one of these conditions is true

						if ((Math.Abs(bidQty - askQty)) >= DivAlertMin)
						{	// only show bar if delta volume >= minimum specified
							if (DivergenceAlert == true)
							{
                                if (deltaDirection == 1)
                                {
                                    alertWav = BullDivAlertWav;
                                }
                                else
                                {
                                    alertWav = BearDivAlertWav;
                                }
                                alertCount++;
								alertMessage = string.Format(alertLineFormat, TrimPrice(lastBid, leastSignificantDigits, tickDecimals), TrimPrice(lastAsk, leastSignificantDigits, tickDecimals), bidQty, askQty);
                                Alert(Convert.ToString(alertCount), Priority.High, "Delta, Tick Divergence. " + alertMessage, alertWav, 1,
									currentTrade.BackColor, currentTrade.TickForeColor);
							}
							if (PlotDivergence == true)
							{
								if (deltaDirection == 1)
								{	// indicates a net buy bar
									markerCount++;
									DrawDot("" + markerCount, true, 0, askPrice, BullishDivergenceColor);
								}
								else
								{	// indicates a net sell bar
									markerCount++;
									DrawDot("" + markerCount, true, 0, askPrice, BearishDivergenceColor);
								}
							}
						}
					}
				}

				if (deltaType == DeltaType.NonCumulative)
				{
					delta = 0L;
				}
			}
			else
			{	// alerts are done for the current bar as well
                currentTrade.TickForeColor = currentColor;
                currentTrade.TickText = string.Format(tradeLineFormat, tradeTime, TrimPrice(bidPrice, leastSignificantDigits, tickDecimals), TrimPrice(askPrice, leastSignificantDigits, tickDecimals), bidQty, askQty).Replace(' ', '\u2007');
                if (fractionalTicks)
                {
                    currentTrade.TickText = currentTrade.TickText.Replace(decimalSeparator, "'");
                }
                tradeList.Append(currentTrade);

                lastAsk = askPrice;
                lastBid = bidPrice;
                mainView.DisplayFirstLine(tradeList);

                if (largeQtyAlert || plotLargeQty)
                {
                    if (largeQtyFound == false)
                    {	// only check the steps involved when a qty alert has not been found
                        if (bidQty >= largeQtyMin || askQty >= largeQtyMin)
                        {	// at least one of the lifted qtys is high enough to display or alert on
                            largeQtyFound = true;
                            if (plotLargeQty)
                            {	// if this is false there is no point in going any further
                                if (bidQty >= largeQtyMin && bidQty > askQty)
                                {
                                    markerCount++;
                                    DrawDiamond("" + markerCount, true, 0, bidPrice, BidLargeQtyColor);
                                }
                                else if (askQty >= largeQtyMin && askQty >= bidQty)
                                {
                                    markerCount++;
                                    DrawDiamond("" + markerCount, true, 0, askPrice, AskLargeQtyColor);
                                }
                            }
                            if (largeQtyAlert)
                            {	// largeQtyAlert = true (indicates the user wants the alert triggered) - this is the first time this one has exceeded in this bar - flagged by largeQtyFound
                                alertCount++;
                                largeQtyAlertId = alertCount;
                                alertWav = bidQty > askQty ? BidLargeQtyAlertWav : AskLargeQtyAlertWav;

                                alertMessage = string.Format(alertLineFormat, TrimPrice(bidPrice, leastSignificantDigits, tickDecimals), TrimPrice(askPrice, leastSignificantDigits, tickDecimals), bidQty, askQty);
                                Alert("" + alertCount, Priority.High, "Large Qty Traded. " + alertMessage, alertWav, 0,
                                    currentTrade.BackColor, CurrentColor);
                            }
                        }
                    }
                }
            }
        }
		/// <summary>
		///  Releases the timers.
		/// </summary>
		public override void Dispose()
		{
            base.Dispose();
			this.focusTimer.Dispose();
			this.positionTimer.Dispose();
			this.icebergTimer.Dispose();
		}
        private int CountDecimals(double price)
        {
            int dec = 0;
            while ((price % 1) > 0)
            {
                price = price * 10;
                dec++;
            }
            return dec;
        }

        private double TrimPrice(double price, int digits, int decimals)
        {
            if (fractionalTicks)
            {
                priceText = Bars.Instrument.MasterInstrument.FormatPrice(price);
                priceText = priceText.Replace("'", decimalSeparator);
                price = Convert.ToDouble(priceText); 
            }
            if (digits == 0)
            {
                return price;
            }
            int shift = digits - decimals;
            if (shift == 0)
            {
                price = price - Math.Floor(price);
                if (decimals >= 0)
                {
                    price = price * Math.Pow(10.0, digits);
                }
            }
            else if (shift < 0)
            {
                price = price * Math.Pow(10.0, shift * -1);
                price = price - Math.Floor(price);
                if (decimals >= 0)
                {
                    price = price * Math.Pow(10.0, digits);
                }
            }
            else 
            {
                price = price / Math.Pow(10.0, shift);
                price = (price - Math.Floor(price)) * Math.Pow(10.0, shift);
                if (decimals >= digits)
                {
                    price = price * Math.Pow(10.0, digits);
                }
            }
            return price;
        }

        private void setSummaryTapeFormats(double price)
        {
            priceDecimals = tickDecimals;
            priceWidth = 0;

            integerPart = Convert.ToString(Math.Floor(price));
            integerDigits = integerPart.Length;	// a price between 100s 0 decimals seems to push the limit of .00 and .000

            if (priceDecimals >= leastSignificantDigits && leastSignificantDigits != 0)
            {
                priceDecimals = 0;
                priceWidth = leastSignificantDigits;
            }
            else
            {
                if (leastSignificantDigits != 0)
                {
                    priceWidth = leastSignificantDigits + 1;
                }
                else
                {	// selected all digits or 0 - (these are stored as 9s in the chart cell)
                    priceWidth = integerDigits + 1;
                }
            }
            deltaFormat = "{0," + Convert.ToString(deltaWidth) + "}"; // used for Volume column in summary tape

            tradeLineFormat = "{0:HH:mm:ss}" + columnSpacer + "{1," + Convert.ToString(priceWidth) + ":F" + priceDecimals.ToString() + "}" +
                columnSpacer + "{3," + qtyWidth.ToString() + "}" + columnSpacer + "{4," + qtyWidth.ToString() + "}" + columnSpacer +
                "{2," + Convert.ToString(priceWidth) + ":F" + priceDecimals.ToString() + "}";
            // the line forms Time, Bid, Bid Qty, Ask Qty, Ask

            alertLineFormat = "{0," + Convert.ToString(priceWidth) + ":F" + priceDecimals.ToString() + "}" +
                columnSpacer + "{2," + qtyWidth.ToString() + "}" + columnSpacer + "{3," + qtyWidth.ToString() + "}" +
                columnSpacer + "{1," + Convert.ToString(priceWidth) + ":F" + priceDecimals.ToString() + "}";
            // used for the alerts for last hit bid or ask

            priceFormat = "{0," + Convert.ToString(priceWidth) + ":F" + priceDecimals.ToString() + "} ";
            // this is the price at the start of the iceberg alert message
        }


        #region Properties 
        /// <summary>
        /// If set to true the Summary Tape window will lay above all other windows, including Ninjatrader itself
        /// </summary>
        [GridCategory("\t\t\tSettings")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tAlways On Top")]
        [Description("Always On Top")]
        public bool AlwaysOnTop
        {
            get { return alwaysOnTop; }
            set { alwaysOnTop = value; }
        }
        /// <summary>
        /// Variable for property NumRows. Defines the number of lines on the JTTape.
        /// </summary>
       
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tNumber of Rows")]
        [Description("Number of rows of data to display.")]
        [GridCategory("\t\t\tSettings")]
         public int NumRows
        {
            get { return numRows; }
            set { numRows = value; }
        }

        /// Used to determine which delta logic to use; CumDelta gives the running balance; NonCumulative gives the volume of the last bar, 
		[GridCategory("\t\t\tSettings")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tDelta Type")]
		[Description("Type of Delta to Display")]
		public DeltaType DType
		{
			get {return deltaType; }
			set { deltaType = value; }
		}
		
		[GridCategory("\t\t\tSettings")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tLeast Significant Digits")]
		[Description("Price - Least Significant Digits (0 for all digits)")]
		public int LeastSignificantDigits
		{
			get { return leastSignificantDigits; }
			set { leastSignificantDigits = value; }
		}
		[GridCategory("\t\t\tSettings")]
		[Gui.Design.DisplayName("\t\t\tColumn Spacing")]
		[Description("Column Spacing, number of spaces between columns")]
		public int ColumnSpacing
		{
			get { return columnSpacing; }
			set { columnSpacing = Math.Max(value, 1);}
		}
		
		[GridCategory("\t\t\tSettings")]
		[Gui.Design.DisplayName("\t\t\tDepth Multiplier")]
		[Description("Depth Multiplier. For use then the data provider sends depth in one unit (100s) but volume in another. ")]
		public int DepthMult
		{
			get { return depthMultiplier; }
			set { depthMultiplier = Math.Max(value, 1);}
		}

        
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tPrice Delta Divergence Alert")]
		[Description("Alert when price and delta move in opposite directions")]
		public bool DivergenceAlert
		{
			get { return divergenceAlert; }
			set { divergenceAlert = value; }
		}
				
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tPrice Delta Divergence Alert Min Qty")]
		[Description("Minimum Qty Divergence to trigger alert ")]
		public int DivAlertMin
		{
			get { return divergenceAlertMin; }
			set { divergenceAlertMin = value; }
		}
		//begin WAV file selector 
		
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tPrice/Delta Bearish Divergence Alert Audio")]
		[Description("Alert Audio when price moves down but delta moves up (bearish divergence)")]
		public string BearDivAlertWav 
		{
			get { return bearDivergenceWav; }
			set {	bearDivergenceWav = value; }
		}
		
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tPrice/Delta Bullish Divergence Alert Audio")]
		[Description("Alert Audio when price moves down but delta moves up (bearish divergence)")]
		public string BullDivAlertWav 
		{
			get { return bullDivergenceWav; }
			set {	bullDivergenceWav = value; }
		}
		
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tPrice Delta Divergence Marker")]
		[Description("Plot a Circle when price and delta move in opposite directions")]
		public bool PlotDivergence
		{
			get { return plotDivergence; }
			set { plotDivergence = value; }
		}
        [GridCategory("Alerts")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tBullish Divergence Color")]
        [Description("Bullish Divergence Color")]
        [XmlIgnore()]
        public System.Drawing.Color BullishDivergenceColor
        {
            get { return bullishDivergenceColor; }
            set { bullishDivergenceColor = value; }
        }
        [Browsable(false)]
        public string BullishDivergenceColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(bullishDivergenceColor); }
            set { bullishDivergenceColor = Gui.Design.SerializableColor.FromString(value); }
        }
        [GridCategory("Alerts")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\tBearish Divergence Color")]
        [Description("Bearish Divergence Color")]
        [XmlIgnore()]
        public System.Drawing.Color BearishDivergenceColor
        {
            get { return bearishDivergenceColor; }
            set { bearishDivergenceColor = value; }
        }
        [Browsable(false)]
        public string BearishDivergenceColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(bearishDivergenceColor); }
            set { bearishDivergenceColor = Gui.Design.SerializableColor.FromString(value); }
        }
		//end WAV file selector

        //start Iceberg alert
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\tIceberg Alert")]
		[Description("Alert when iceberg may be present")]
		public bool IcebergAlert
		{
			get { return icebergAlert; }
			set { icebergAlert = value; }
		}
        
        //begin WAV file selector
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\tBid Iceberg Alert Audio")]
		[Description("Alert Audio when iceberg may be present on the Bid")]
		public string BidIcebergAlertWav 
		{
			get { return bidIcebergWav; }
			set {	bidIcebergWav = value; }
		}
        
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\tAsk Iceberg Alert Audio")]
		[Description("Alert Audio when iceberg may be present on the Ask")]
		public string AskIcebergAlertWav 
		{
			get { return askIcebergWav; }
			set {	askIcebergWav = value; }
		}
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\tIceberg Alert Min Qty")]
		[Description("Minimum Qty traded to trigger iceberg alert ")]
		public int IceberAlertMinQty
		{
			get { return icebergAlertMinQty; }
			set { icebergAlertMinQty = value; }
		}
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\tIceberg Marker")]
		[Description("Plot a Triangle when price and delta move in opposite directions")]
		public bool PlotIceberg
		{
			get { return plotIceberg; }
			set { plotIceberg = value; }
		}
        [GridCategory("Alerts")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\tBid Iceberg Color")]
        [Description("Bid Iceberg Marker Color")]
        [XmlIgnore()]
        public System.Drawing.Color BidIcebergColor
        {
            get { return bidIcebergColor; }
            set { bidIcebergColor = value; }
        }
        [Browsable(false)]
        public string BidIcebergColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(bidIcebergColor); }
            set { bidIcebergColor = Gui.Design.SerializableColor.FromString(value); }
        }
        [GridCategory("Alerts")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\tAsk Iceberg Color")]
        [Description("Ask Iceberg Marker Color")]
        [XmlIgnore()]
        public System.Drawing.Color AskIcebergColor
        {
            get { return askIcebergColor; }
            set { askIcebergColor = value; }
        }
        [Browsable(false)]
        public string AskIcebergColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(askIcebergColor); }
            set { askIcebergColor = Gui.Design.SerializableColor.FromString(value); }
        }
		//end WAV file selector

		//start Large Qty Alert
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\t\t\tLarge Qty Alert")]
		[Description("Alert when a large qty trades at bid or ask")]
		public bool LargeQtyAlert
		{
			get { return largeQtyAlert; }
			set { largeQtyAlert = value; }
		}

		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\tLarge Qty Alert Min Qty")]
		[Description("Minimum Qty to trigger large qty alert ")]
		public int LargeQtyMin
		{
			get { return largeQtyMin; }
			set { largeQtyMin = value; }
		}
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\tLarge Volume at Ask Alert Audio")]
		[Description("Alert Audio when large qty is traded at the Ask")]
		public string AskLargeQtyAlertWav 
		{
			get { return askLargeQtyWav; }
			set {	askLargeQtyWav = value; }
		}	
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\t\tLarge Volume at Bid Alert Audio")]
		[Description("Alert Audio when large qty is traded at the Bid")]
		public string BidLargeQtyAlertWav 	
		{
			get { return bidLargeQtyWav; }
			set {	bidLargeQtyWav = value; }
		}
		[GridCategory("Alerts")]
		[Gui.Design.DisplayName("\t\t\tLarge Qty Traded Marker")]
		[Description("Plot a Diamond when large qty is traded")]
		public bool PlotLargeQty
		{
			get { return plotLargeQty; }
			set { plotLargeQty = value; }
		}
        [GridCategory("Alerts")]
        [Gui.Design.DisplayName("\t\tLarge Trades at Bid Color")]
        [Description("Large Trades at Bid Color")]
        [XmlIgnore()]
        public System.Drawing.Color BidLargeQtyColor
        {
            get { return bidLargeQtyColor; }
            set { bidLargeQtyColor = value; }
        }
        [Browsable(false)]
        public string BidLargeQtyColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(bidLargeQtyColor); }
            set { bidLargeQtyColor = Gui.Design.SerializableColor.FromString(value); }
        }
        [GridCategory("Alerts")]
        [Gui.Design.DisplayName("\tLarge Trades at Ask Color")]
        [Description("Large Trades at Ask Color")]
        [XmlIgnore()]
        public System.Drawing.Color AskLargeQtyColor
        {
            get { return askLargeQtyColor; }
            set { askLargeQtyColor = value; }
        }
        [Browsable(false)]
        public string AskLargeQtyColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(askLargeQtyColor); }
            set { askLargeQtyColor = Gui.Design.SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Font property definition.
        /// </summary>
        [GridCategory("\tFonts & Colors")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\tFont")]
        [Description("Font")]
        [XmlIgnore()]
        public Font TextFont
        {
            get { return textFont; }
            set { textFont = value; }
        }
        [Browsable(false)]
        public string TextFontSerialize
        {
            get { return Gui.Design.SerializableFont.ToString(textFont); }
            set { textFont = Gui.Design.SerializableFont.FromString(value); }
        }


        /// <summary>
        /// Property with Color serialization support.
        /// </summary>


        [GridCategory("\tFonts & Colors")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\tUp Tick Foreground")]
        [Description("Up Tick Foreground Color")]
		[XmlIgnore()]
        public System.Drawing.Color UpTickColor
        {
            get { return upTickColor; }
            set { upTickColor = value; }
        }
        [Browsable(false)]
        public string UpTickColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(upTickColor); }
            set { upTickColor = Gui.Design.SerializableColor.FromString(value); }
        }
		
        [GridCategory("\tFonts & Colors")]
        [Gui.Design.DisplayName("\t\t\t\t\tDown Tick Foreground")]
        [Description("Down Tick Foreground Color")]
		[XmlIgnore()]
        public System.Drawing.Color DownTickColor
        {
            get { return downTickColor; }
            set { downTickColor = value; }
        }
        [Browsable(false)]
        public string DownTickColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(downTickColor); }
            set { downTickColor = Gui.Design.SerializableColor.FromString(value); }
        }
		
        [GridCategory("\tFonts & Colors")]
        [Gui.Design.DisplayName("\t\t\t\tCurrent Foreground")]
        [Description("Current Foreground Color")]
		[XmlIgnore()]
        public System.Drawing.Color CurrentColor
        {
            get { return currentColor; }
            set { currentColor = value; }
        }
        [Browsable(false)]
        public string CurrentColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(currentColor); }
            set { currentColor = Gui.Design.SerializableColor.FromString(value); }
        }
		
        [GridCategory("\tFonts & Colors")]
        [Gui.Design.DisplayName("\t\t\tBackground ")]
        [Description("Background  Color")]
		[XmlIgnore()]
        public System.Drawing.Color BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }
        [Browsable(false)]
        public string BackGroundColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(backgroundColor); }
            set { backgroundColor = Gui.Design.SerializableColor.FromString(value); }
        }
		





        public int[] DisplayPosition
        {
            get { return displayPosition; }
            set	{ displayPosition = value;}					// corner 1 is the upper left of NT window - corner 2 is the lower left - corner 3 is the upper 
        }			// right - corner 4 is the lower right

        #endregion
       
    }
}
