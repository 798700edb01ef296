/*
 * Shows a live time-and-sales tape for a chart's instrument in a separate window, sorting each
 * trade by where it printed against the last seen bid and ask and colouring it by that class.
 * OnMarketData tracks bid and ask prices and sizes and the session high and low, then either
 * prints each trade at once or merges consecutive trades into one pending print. ProcessTrade
 * later flushes that print according to the consolidation mode and size filter. PrintString picks
 * the condition text and colours, TrimPrice and PrintLenRefresh build the shown price and the row
 * format, and PrintTrade adds the row and redraws the window. The pending fields are shared by
 * these methods, so a flush has to happen before a new trade overwrites them.
 */
namespace NinjaTrader.Indicator
{
	 using System;
	 using System.Xml.Serialization;
	 using System.Collections.Generic;
     using System.ComponentModel;
	 using System.Diagnostics;
	 using System.Drawing;
	 using System.Drawing.Drawing2D;
	 using System.Globalization;
	 using NinjaTrader.Cbi;
	 using NinjaTrader.Data;
	 using NinjaTrader.Gui.Chart;
	 using RalraVia.ConsolidatedTape;
	 using System.Windows.Forms;

    /// <summary>
    /// Indicator that draws nothing on the chart itself and sends its rows to its own window. Two
    /// Windows Forms timers started on the first bar drive a periodic flush with a visibility
    /// check, and a periodic save of the window position.
    /// </summary>
    [Description("JTRTape")]
    public class JTRTape : Indicator
    {
        #region Variables
        /// <summary>
        /// Number of rows held by the circular list and the window; the NumRows setter keeps it at
        /// 10 or more.
        /// </summary>
        private int numRows = 70;
        /// <summary>
        /// Milliseconds of quiet after which a pending consolidated print is flushed. It is
        /// compared with eventTime in OnMarketData and CatchUpProcess, and the setter clamps it to
        /// 0..1000.
        /// </summary>
        private long sensitivity = 20;
        private bool alwaysOnTop = false;
        /// <summary>
        /// Used directly as tBuildUp.Interval, which Windows Forms timers read in milliseconds.
        /// </summary>
        private int secsCatchUp = 100;
        /// <summary>
        /// Size threshold that ProcessTrade uses to tell small pending prints from large ones; the
        /// setter keeps it at 1 or more.
        /// </summary>
        private int sizeFilter = 60;
        private bool sweepColors = false;
        private ConsolidationMode consolidationMode = ConsolidationMode.AllTrades;
        private Algorithm algorithm = Algorithm.Fuzzy;
        private PrintMode printMode = PrintMode.AllTrades;
        /// <summary>
        /// When set, a print that reached the session high or low has its foreground and background
        /// colours swapped in PrintString.
        /// </summary>
        private bool reverseHighLow = true;
        /// <summary>
        /// True when the current Last trade met or passed the session high or low; SaveHLFlag
        /// carries the value for the pending print.
        /// </summary>
        private bool hlFlag = true;
        private bool SaveHLFlag = true;
        /// <summary>
        /// False until the first Last trade seeds SaveDHigh and SaveDLow. OnBarUpdate clears it on
        /// each session's first bar so the next trade seeds them again.
        /// </summary>
        private bool HLFromHistory = false;
        private bool hlSession = true;
        private bool chartVisible = true;
        /// <summary>
        /// Records which side's price moved last: false after an ask price change and true after a
        /// bid price change. It is read only when bid equals ask, to choose between AtAsk and
        /// AtBid.
        /// </summary>
        private bool askFlag = true;
        /// <summary>
        /// One-shot guard so the digit and format setup runs only on the first market data event.
        /// </summary>
        private bool calcHiLoFlag = false;
        /// <summary>
        /// Set for four specific tick sizes. TrimPrice then re-reads the price through the
        /// instrument's own formatting, and PrintTrade shows the decimal separator as an
        /// apostrophe.
        /// </summary>
        private bool seconddigitflag = false;
        /// <summary>
        /// Set only inside Ask or Bid events under the CMESplit algorithm, and cleared at the start
        /// of every OnMarketData call.
        /// </summary>
        private bool askSweepFlag = false;
        private bool bidSweepFlag = false;
        /// <summary>
        /// Copy of consolidationMode taken when the timers start on the first bar; every mode check
        /// uses this copy.
        /// </summary>
        private ConsolidationMode tMode;
        /// <summary>
        /// Column slots 1 to 6 read by PrintLenRefresh. A value of 0, or any value outside 1..6,
        /// leaves that column out.
        /// </summary>
        private int colPosition = 1;
        private int pricePosition = 2;
        private int volPosition = 3;
        private int condPosition = 0;
        private int bidPosition = 0;
        private int askPosition = 0;
        /// <summary>
        /// Spaces placed after each column; Initialize turns it into strFmtStr once.
        /// </summary>
        private int colSpace = 1;
        /// <summary>
        /// Time since the last trade joined the pending print. It is restarted each time one does,
        /// and compared with sensitivity to decide when to flush.
        /// </summary>
        private Stopwatch eventTime = new Stopwatch();
        private System.Windows.Forms.Timer tBuildUp = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer positionTimer = new System.Windows.Forms.Timer();
        private Font textFont;        // Font to use
        private string tapeStr = "";    // Format string for a tape row
        private string priceText = "";  // Integer part of the price
        private string strFmtStr = "";  // Spacing between columns
        /// <summary>
        /// Foreground colours indexed by (int)PrintType, so their order has to match the enum's
        /// order.
        /// </summary>
        private Color[] dcol = new Color[]{Color.Chartreuse, // At ask
										   Color.Red,        // At bid
										   Color.White,      // Between
										   Color.Chartreuse, // Above ask
										   Color.Red,        // Below bid
										   Color.Cyan,       // Sweep ask
										   Color.Magenta };  // Sweep bid
		
        /// <summary>
        /// Background colours, indexed in parallel with dcol.
        /// </summary>
        private Color[] dcol_back = new Color[]{Color.Black,Color.Black,Color.Black,Color.Black,Color.Black,Color.Black,Color.Black};
        private Color foreColor;
        private Color backColor;
        /// <summary>
        /// Latest ask and bid prices; both start at 0 until the first quote of each side arrives.
        /// </summary>
        private double savedAsk;
        private double savedBid;
        private long BidVolume;
        private long AskVolume;
        /// <summary>
        /// Ask and bid sizes copied at each Last trade. They feed the sweep colour test and the bid
        /// and ask columns.
        /// </summary>
        private long sSavedAskVolume;
        private long sSavedBidVolume;
        /// <summary>
        /// Size of the pending print. It is summed across merged trades, or set to one trade's size
        /// in AllTrades mode, and ProcessTrade resets it to zero.
        /// </summary>
        private long SaveSize;
        /// <summary>
        /// Running total of the sizes recorded in tickVol in AllSmallTrades mode. Recording stops
        /// once it reaches sizeFilter.
        /// </summary>
        private long tradeVol;
        private PrintType printType = PrintType.Between;
        private PrintType SavePrintType;
        private double savePrice;  // Last price this script traded at
        /// <summary>
        /// Price whose trimmed form is cached in trimmedPrice. The 99999 start forces a trim on the
        /// first print.
        /// </summary>
        private double oldPrice = 99999;
        private double trimmedPrice;
        private double SaveDHigh;
        private double SaveDLow;
        private DateTime SavedTradeTime;
        /// <summary>
        /// Column width for sizes, paired with prevMaxVal, the largest value that fits in that
        /// width (4 digits gives 9999).
        /// </summary>
        private int volLength = 4;    // Max integer digits in volume
        private long prevMaxVal = 9999;  // Top of volume variable
        /// <summary>
        /// Largest whole price that fits the current price width; only used when all price digits
        /// are shown.
        /// </summary>
        private long prevSaveDHigh = 9999;  // Top of price variable
        private string conditionText = "";
        /// <summary>
        /// Decimal separator of the current culture, swapped with an apostrophe for fractional
        /// prices.
        /// </summary>
        private string sep = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        private string formattedPrice = "";
        /// <summary>
        /// Decimal places used to format prices, set from the tick size on the first market data
        /// event.
        /// </summary>
        private int leastDigitsDisplayed = 2;
        /// <summary>
        /// Count of trailing price digits to show, from LeastSignificantDigits; 0 shows the whole
        /// price.
        /// </summary>
        private int chkDigits;
        private int decDigits;
        private int priceWidth;
        private int priceLength = 9;
        /// <summary>
        /// Window position passed to the view at start-up, refreshed by SaveWindowPosition and
        /// persisted through DisplayPosition.
        /// </summary>
        private int[] sPosition = new int[]{-1,-1,-1,-1};
        /// <summary>
        /// Individual trade sizes kept in AllSmallTrades mode so ProcessTrade can print them as
        /// separate rows.
        /// </summary>
        private List<long> tickVol = new List<long>();
        /// <summary>
        /// One instance whose text and colours are overwritten before each Add to LastPrints.
        /// </summary>
        private JTTrade LTrade = new JTTrade();
        private JTCircularList LastPrints;
        private JTCTMainView mainView;
        #endregion
        #region Initialize Events
        protected override void Initialize()
        {
            // Running per tick lets OnBarUpdate see each session's first bar as soon as it starts.
            CalculateOnBarClose = false;
            Overlay = true;
            AutoScale = false;
            PaintPriceMarkers = false;

            // Started here so the first Last trade already has an elapsed time to compare against
            // sensitivity.
            eventTime.Start();
            // Builds the column spacer once from colSpace, for example colSpace 2 gives two
            // spaces.
            for(int i = 1; i <= colSpace; i++)
            strFmtStr += " ";
        }
        #endregion
        #region OnStart
        protected override void OnStartUp()
        {
            // Falls back to a font chosen by Windows version when none was set or restored from
            // settings.
            if(textFont == null)
            textFont = GetFont();
            
            // The ring buffer and the window are both sized from numRows.
            LastPrints = new JTCircularList(numRows);
            mainView = new JTCTMainView(numRows,Instrument.FullName,textFont,sPosition,alwaysOnTop);
            mainView.Show();
        }
        #endregion
        #region On Termination
        protected override void OnTermination()
        {
            // Closes the separate tape window along with the indicator.
            mainView.Close();
        }
        #endregion
        #region On Bar Update
        protected override void OnBarUpdate()
        {
            // The Enabled check keeps repeat calls on bar 0 from attaching the Tick handlers
            // twice.
            if(CurrentBar == 0 && !tBuildUp.Enabled)
            {
                // Taking the mode here fixes it for the rest of the run; later changes to CMode
                // are not read.
                tMode = consolidationMode;
                this.tBuildUp.Tick += new EventHandler(tBuildUp_Tick);
                this.tBuildUp.Interval = secsCatchUp;
                this.tBuildUp.Start();
                this.positionTimer.Tick += new EventHandler(positionTimer_Tick);
                // Interval in milliseconds, so the window position is saved every ten seconds.
                this.positionTimer.Interval = 10000; //10 seconds
                this.positionTimer.Start();
            }
            // Forces the next Last trade to reseed the session high and low.
            if (Bars.FirstBarOfSession)
            {
                HLFromHistory = false;
            }
        }
        #endregion
        #region timer_Tick
        private void tBuildUp_Tick(Object sender, EventArgs e)
        {
            // Runs CatchUpProcess through TriggerCustomEvent so it works in the indicator's event
            // context on the same fields as OnMarketData. The state argument is ignored by the
            // callback.
            TriggerCustomEvent(CatchUpProcess,0,tBuildUp.Interval);
        }
        private void positionTimer_Tick(Object sender,EventArgs e)
        {
            // Same marshalling for the periodic window position save.
            TriggerCustomEvent(SaveWindowPosition,positionTimer.Interval);
        }
        #endregion
        #region On Market Data
        protected override void OnMarketData(MarketDataEventArgs marketDataUpdate)
        {
            askSweepFlag = false;
            bidSweepFlag = false;
            // Runs once, on the first event of any type, and uses that event's price to size the
            // price column.
            if(!calcHiLoFlag)
            {
                seconddigitflag = false;
                // These four tick sizes switch on fractional display, showing three decimals for
                // the first pair and two for the second.
                if(TickSize == 0.015625 || TickSize == 0.0078125)
                {
                    leastDigitsDisplayed = 3;
                    seconddigitflag = true;
                }
                else if(TickSize == 0.0625 || TickSize == 0.03125)
                {
                    leastDigitsDisplayed = 2;
                    seconddigitflag = true;
                }
                else
                    leastDigitsDisplayed     =     CalcDecDigits(TickSize);
                PrintLenRefresh(marketDataUpdate.Price);
                calcHiLoFlag = true;
            }
            
            #region Process Level I
            // Nothing is processed until the market data holds both an ask and a bid.
            if(marketDataUpdate.MarketData.Ask != null && marketDataUpdate.MarketData.Bid != null)
            {
                if(marketDataUpdate.MarketDataType == MarketDataType.Ask)
                {
                    // Under CMESplit, a change in ask size flushes the pending print before the
                    // new size is stored.
                    if(AskVolume != marketDataUpdate.Volume && algorithm == Algorithm.CMESplit)
                    {
                        askSweepFlag = true;
                        ProcessTrade();
                    }
                    // The size is recorded for every algorithm; Last events later copy it for
                    // sweep tests.
                    AskVolume = marketDataUpdate.Volume;
                }
                if(marketDataUpdate.MarketDataType == MarketDataType.Bid)
                {
                    if(BidVolume != marketDataUpdate.Volume && algorithm == Algorithm.CMESplit)
                    {
                        bidSweepFlag = true;
                        ProcessTrade();
                    }
                    BidVolume = marketDataUpdate.Volume;
                }
                // A new ask price is stored and the event ends. Ask events at an unchanged price
                // fall through and match no later branch.
                if(marketDataUpdate.MarketDataType == MarketDataType.Ask && savedAsk != marketDataUpdate.Price)
                {
                    savedAsk = marketDataUpdate.Price;
                    askFlag = false;
                    return;    //return here because nothing else to process
                }
                if(marketDataUpdate.MarketDataType == MarketDataType.Bid && savedBid != marketDataUpdate.Price)
                {
                    savedBid = marketDataUpdate.Price;
                    askFlag = true;
                    return;    //return here because nothing else to process
                }
                // Only trades reach the classification and consolidation logic below.
                if(marketDataUpdate.MarketDataType == MarketDataType.Last)
                {
                   
                    // Copies the sizes quoted just before this trade, for the sweep test and the
                    // bid and ask columns.
                    sSavedAskVolume = AskVolume;
                    sSavedBidVolume = BidVolume;
                    if(!HLFromHistory)
                    {
                        if(hlSession)
                        {
                            // Session mode reads the current day's high and low. A zero high means
                            // there is no value yet, so the current bar's range is used instead.
                            SaveDHigh = CurrentDayOHL().CurrentHigh[0];
                            SaveDLow = CurrentDayOHL().CurrentLow[0];
                            if(SaveDHigh == 0)
                            {
                                SaveDHigh = High[0];
                                SaveDLow = Low[0];
                            }
                        }
                        else
                        {
                            // Non-session mode takes the feed's daily high and low. Any exception,
                            // such as a missing daily value, falls back to the current bar's
                            // range.
                            try
                            {
                                SaveDHigh = marketDataUpdate.MarketData.DailyHigh.Price;
                                SaveDLow = marketDataUpdate.MarketData.DailyLow.Price;
                            }
                            catch
                            {
                                SaveDHigh = High[0];
                                SaveDLow = Low[0];
                            }
                        }
                        HLFromHistory = true;
                    }


                    // Uses >= and <=, so a trade equal to the high or low also sets hlFlag. For
                    // example, with a high of 100.50 a trade at 100.50 is marked.
                    hlFlag = false;
                    if(marketDataUpdate.Price >= SaveDHigh)
                    {
                        SaveDHigh = marketDataUpdate.Price;
                        hlFlag = true;
                    }
                    if(marketDataUpdate.Price <= SaveDLow)
                    {
                        SaveDLow = marketDataUpdate.Price;
                        hlFlag = true;
                    }
                    
                    #region processing printType
                    
                    // When bid equals ask, the side that moved last decides the class. Otherwise,
                    // with bid 100.00 and ask 100.50, a trade at 100.75 is AboveAsk, 100.50 is
                    // AtAsk, 100.25 is Between, 100.00 is AtBid and 99.75 is BelowBid.
                    if(marketDataUpdate.Price == savedAsk && savedBid == savedAsk)
                    {
                        if(askFlag)
                            printType = PrintType.AtAsk;
                        else
                            printType = PrintType.AtBid;
                    }
                    else if(marketDataUpdate.Price > savedAsk)
                        printType = PrintType.AboveAsk;
                    else if(marketDataUpdate.Price == savedAsk)
                        printType = PrintType.AtAsk;
                    else if(marketDataUpdate.Price < savedBid)
                        printType = PrintType.BelowBid;
                    else if(marketDataUpdate.Price == savedBid)
                        printType = PrintType.AtBid;
                    else
                        printType = PrintType.Between;
                    #endregion
                    // In AllTrades mode each trade is printed at once with its own size. The early
                    // return skips the merge fields and the stopwatch restart.
                    if(tMode == ConsolidationMode.AllTrades)    //Full Tape
                    {
                        savePrice = marketDataUpdate.Price;
                        SavedTradeTime = marketDataUpdate.Time;
                        SavePrintType = printType;
                        SaveHLFlag = hlFlag;
                        SaveSize = marketDataUpdate.Volume;
                        PrintString();
                        PrintTrade(true);
                        return;
                    }
                    // Flushes the pending print when the class or price changes or more than
                    // sensitivity milliseconds have passed. With 20 ms, two same-price, same-class
                    // trades 15 ms apart merge, while 25 ms apart the first is flushed. The sweep
                    // terms read flags that only Ask and Bid events set.
                    if(printType != SavePrintType || marketDataUpdate.Price != savePrice || eventTime.ElapsedMilliseconds > sensitivity || ((SavePrintType == PrintType.AboveAsk || SavePrintType == PrintType.AtAsk) && askSweepFlag) || ((SavePrintType == PrintType.AtBid || SavePrintType == PrintType.BelowBid) && bidSweepFlag))
                    {
                        ProcessTrade();
                    }
                    // Records individual sizes until their total reaches sizeFilter. With a filter
                    // of 60 and sizes 30, 20 and 15, all three are recorded (tradeVol ends at 65)
                    // and a fourth is not, so the flush then skips the small-trade branch.
                    if(tMode == ConsolidationMode.AllSmallTrades && tradeVol < sizeFilter)
                    {
                        tickVol.Add(marketDataUpdate.Volume);
                        tradeVol += marketDataUpdate.Volume;
                    }
                    // The current trade becomes, or extends, the pending print; sizes add up until
                    // the next flush.
                    savePrice = marketDataUpdate.Price;
                    SavedTradeTime = marketDataUpdate.Time;
                    SavePrintType = printType;
                    SaveHLFlag = hlFlag;
                    SaveSize += marketDataUpdate.Volume;
                    // Restarting here means the quiet time is measured from the latest merged
                    // trade.
                    eventTime.Reset();
                    eventTime.Start();
                
                }
            
            }
            #endregion
        }
        #endregion
        #region GetFont
        //To deal with differences between Windows 2000, Win XP and Win Vista and Windows 7 fonts
        private Font GetFont()
        {
            if(Environment.OSVersion.Version.Major < 6)
            {
                return new Font("Arial Unicode MS", 8, FontStyle.Regular);
            }
            else
            {
                return new Font("Microsoft Sans Serif",8,FontStyle.Regular);
            }
           
        }
        #endregion
        #region ToString
        public override string ToString()
        {
            return "Recon Tape";
        }
        #endregion
       
        #region Catchup Process
        /// <summary>
        /// Timer callback that flushes a pending print once no trade has joined it for more than
        /// sensitivity milliseconds. After a flush SaveSize is zero and sizeFilter is at least 1,
        /// so later ticks print nothing until a new trade arrives.
        /// </summary>
        public void CatchUpProcess(Object state)
        {
            if(eventTime.ElapsedMilliseconds > sensitivity) //flush the pending print
            {
                ProcessTrade();
            }
            // Hides or shows the tape window only when the chart's CanFocus state differs from the
            // last state seen.
            if (chartVisible != ChartControl.CanFocus)
            {
                if (!ChartControl.CanFocus)
                {
                    chartVisible = false;
                    mainView.JTHide();
                    return;
                }
                chartVisible = true;
                mainView.JTAppear();
            }
        }
        #endregion
        #region SaveWindowPosition
        /// <summary>
        /// Copies the view's reported position into sPosition, so DisplayPosition returns it when
        /// settings are saved.
        /// </summary>
        private void SaveWindowPosition(Object state)
        {
            // store the current window position
            sPosition = mainView.SendWindowPosition();
        }
        #endregion
        #region Process Print Direction
        /// <summary>
        /// Sets conditionText, foreColor and backColor for the pending print from SavePrintType,
        /// SaveHLFlag and SaveSize. With reverseHighLow and a high or low print, the class colour
        /// becomes the background.
        /// </summary>
        private void PrintString()
        {
            conditionText = "Between";
            if(SavePrintType == PrintType.BelowBid)
            conditionText = "Below";
            else if(SavePrintType == PrintType.AboveAsk) 
            conditionText = "Above";
            else if(SavePrintType == PrintType.AtAsk) 
            conditionText = "At Ask";
            else if(SavePrintType == PrintType.AtBid)
            conditionText = "At Bid";
            // Swapped colours apply only when reversal is on and the pending print reached the
            // session high or low.
            if(reverseHighLow && SaveHLFlag)
            {
                backColor = dcol[(int)SavePrintType];
                foreColor = dcol_back[(int)SavePrintType];
                if(SavePrintType == PrintType.AtAsk || SavePrintType == PrintType.AboveAsk)
                {
                    // Sweep test: the pending size is at least the ask size seen at the last
                    // trade. For example, an ask size of 40 and a buy print of 50 gets the
                    // SweepAsk colours.
                    if(SaveSize >= sSavedAskVolume && sweepColors)
                    {
                        backColor = dcol[(int)PrintType.SweepAsk];
                        foreColor = dcol_back[(int)PrintType.SweepAsk];
                        return;
                    }
                }
                // Same sweep test on the bid side, using the bid size seen at the last trade.
                if((SavePrintType == PrintType.AtBid || SavePrintType == PrintType.BelowBid) && SaveSize >= sSavedBidVolume && sweepColors)
                {
                    backColor = dcol[(int)PrintType.SweepBid];
                    foreColor = dcol_back[(int)PrintType.SweepBid];
                    return;
                }
            }
            else
            {
                // Normal colouring: the class colour is the text and the paired colour is the
                // background.
                foreColor = dcol[(int)SavePrintType];
                backColor = dcol_back[(int)SavePrintType];
                if(SavePrintType == PrintType.AtAsk || SavePrintType == PrintType.AboveAsk)
                {
                    if(SaveSize >= sSavedAskVolume && sweepColors)
                    {
                        foreColor = dcol[(int)PrintType.SweepAsk];
                        backColor = dcol_back[(int)PrintType.SweepAsk];
                        return;
                    }
                }
                if(SavePrintType == PrintType.AtBid || SavePrintType == PrintType.BelowBid)
                {
                    if(SaveSize >= sSavedBidVolume && sweepColors)
                    {
                        foreColor = dcol[(int)PrintType.SweepBid];
                        backColor = dcol_back[(int)PrintType.SweepBid];
                    }
                }
            }
                
        }
        #endregion
        #region Print the trade
        /// <summary>
        /// Prints the pending print according to tMode and then clears all pending state.
        /// ConsolidateLargeTrades prints only totals of at least sizeFilter and drops smaller ones;
        /// ConsolidateSmallTrades prints only totals below it. AllTrades prints nothing here, since
        /// OnMarketData already printed each trade.
        /// </summary>
        private void ProcessTrade()
        {
            if(SaveSize >= sizeFilter  && tMode == ConsolidationMode.ConsolidateLargeTrades)
            {
                PrintString();
                PrintTrade(true);
            }
            else if(SaveSize < sizeFilter && SaveSize > 0 && tMode == ConsolidationMode.AllSmallTrades)
            {
                // Colours are chosen once from the merged size, then SaveSize is overwritten with
                // each recorded size. Each size becomes a row with the same price, time and class,
                // and only the last row triggers a redraw.
                PrintString();
                for(int i = 0; i < tickVol.Count; i++)
                {
                    SaveSize = tickVol[i];
                    if(i < tickVol.Count - 1)
                    PrintTrade(false);
                    else
                    PrintTrade(true);
                }
            }
            else if(SaveSize < sizeFilter && SaveSize > 0 && tMode == ConsolidationMode.ConsolidateSmallTrades)
            {
                PrintString();
                PrintTrade(true);
            }
            // Resetting here keeps trades from a flushed print out of the next one.
            tickVol.Clear();
            SaveSize = 0;
            tradeVol = 0;
        }
        #endregion
        #region Dispose
        public override void Dispose()
        {
            base.Dispose();
            // The timers are disposed together with the indicator.
            tBuildUp.Dispose();
            positionTimer.Dispose();
        }
        #endregion
        #region Calc Dec Digits
        /// <summary>
        /// Counts decimal places by multiplying by 10 until no fraction is left; 0.25 becomes 2.5
        /// and then 25, giving 2. An input of 0 or a whole number gives 0.
        /// </summary>
        private int CalcDecDigits(double v)
        {
            int result = 0;
            while(v % 1 > 0)
            {
                v *=10;
                result++;
            }
            return result;
        }
        #endregion
        #region Trim Price
        /// <summary>
        /// Keeps only the last digs digits of the price, counted with minTick decimal places. A
        /// digs of 0 returns the whole price.
        /// </summary>
        private double TrimPrice(double targ,int digs,int minTick)
        {
            if(seconddigitflag)
            {
                // Fractional prices are passed through the instrument's formatter, their
                // apostrophe is replaced by the culture separator, and the result is parsed back.
                formattedPrice = Bars.Instrument.MasterInstrument.FormatPrice(targ);
                formattedPrice = formattedPrice.Replace("'",sep);
                targ = Convert.ToDouble(formattedPrice);
            }
            if(digs == 0) 
            return targ;
            // diffDigs is the number of whole-number digits to keep.
            int diffDigs = digs - minTick;
            if(diffDigs == 0)
            {
                // Keeps only the decimals. With digs 2 and minTick 2, 1234.75 becomes 0.75 and
                // then 75, which PrintLenRefresh shows with no decimals.
                targ -= Math.Floor(targ);
                if(minTick >= 0) targ *= Math.Pow(10,digs);
            }
            else if(diffDigs < 0)
            {
                // Drops extra decimal digits too. With digs 1 and minTick 2, 1234.75 becomes
                // 12347.5, then 0.5, then 5.
                targ *= Math.Pow(10,diffDigs * -1);
                targ -= Math.Floor(targ);
                if(minTick >= 0) targ *= Math.Pow(10,digs);
            }
            else
            {
                // Keeps diffDigs whole digits plus the decimals. With digs 3 and minTick 2,
                // 1234.75 becomes 123.475, then 0.475, then 4.75.
                targ /= Math.Pow(10,diffDigs);
                targ = (targ - Math.Floor(targ)) * Math.Pow(10,diffDigs);
                if(minTick >= digs)
                targ *= Math.Pow(10,digs);
            }
            return targ;
        }
        #endregion
        #region Process & Print
        /// <summary>
        /// Formats the pending print into LTrade and adds it to LastPrints, redrawing the window
        /// only when print is true. Column widths only ever grow, and every growth rebuilds
        /// tapeStr.
        /// </summary>
        private void PrintTrade(bool print)
        {
                // The trimmed price is recomputed only when the price changes.
                if(oldPrice != savePrice)
                {
                    
                    trimmedPrice = TrimPrice(savePrice,chkDigits,leastDigitsDisplayed);
                    oldPrice = savePrice;
                }
                
                // && binds tighter than ||, so the price test counts only when all digits are
                // shown (chkDigits 0).
                if(SaveSize > prevMaxVal || savePrice > prevSaveDHigh && chkDigits == 0)
                {
                    if(SaveSize > prevMaxVal)
                    {
                        // Widens the size column to the new size's digit count. A size of 12345
                        // sets volLength to 5 and prevMaxVal to 99999.
                        volLength = SaveSize.ToString().Length;
                        prevMaxVal = 0;
                        long rep = 1;
                        for(int j = 0; j < volLength; j++)
                        {
                            prevMaxVal = prevMaxVal + (9*rep);
                            rep *= 10;
                        }
                    }
                    if(trimmedPrice > prevSaveDHigh && chkDigits == 0)
                    {
                        // Same widening for the whole part of the price when all digits are shown.
                        priceText = Convert.ToString(Math.Floor(trimmedPrice));
                        priceLength = priceText.Length;
                        prevSaveDHigh = 0;
                        long rep = 1;
                        for(int j = 0; j < priceLength; j++)
                        {
                            prevSaveDHigh = prevSaveDHigh + (9*rep);
                            rep *= 10;
                        }
                    }
                    PrintLenRefresh(trimmedPrice);
                 
                }
                // Print mode filter: BuyOnly keeps AtAsk and AboveAsk prints, SellOnly keeps AtBid
                // and BelowBid, and Between prints appear only in AllTrades.
                if(printMode == PrintMode.AllTrades || (printMode == PrintMode.BuyOnly && (SavePrintType == PrintType.AboveAsk || SavePrintType == PrintType.AtAsk)) || (printMode == PrintMode.SellOnly && (SavePrintType == PrintType.AtBid || SavePrintType == PrintType.BelowBid)))
                {
                    // Spaces become U+2007 figure spaces, which have digit width, so padded
                    // columns stay aligned in a proportional font.
                    LTrade.TradeText = String.Format(tapeStr,SavedTradeTime,trimmedPrice,SaveSize,conditionText,sSavedBidVolume,sSavedAskVolume).Replace(' ','\u2007');
                    if(seconddigitflag)//show fractional prices with an apostrophe
                    LTrade.TradeText = LTrade.TradeText.Replace(sep,"'");
                    LTrade.ForColor = foreColor;
                    LTrade.BackColor = backColor;
                    LastPrints.Add(LTrade);   //add to Circular list
                    if(print) // update display
                    mainView.DisplayTrades(LastPrints);
                
                }
        }
        #endregion
        #region PrintLenRefresh
        /// <summary>
        /// Rebuilds tapeStr, the composite format string for one row: argument 0 is the time, 1 the
        /// price, 2 the size, 3 the condition, 4 the bid size and 5 the ask size. With default
        /// positions, chkDigits 0, two decimals, price 1234.75, volLength 4 and one space, it
        /// yields "{0:HH:mm:ss} {1,5:F2} {2,4} ".
        /// </summary>
        private void PrintLenRefresh(double val)
        {
            decDigits = leastDigitsDisplayed;
            priceWidth = 0;
            priceText = Convert.ToString(Math.Floor(val));
            priceLength = priceText.Length;
            tapeStr = "";
            // When the shown digits are all decimals, as in TrimPrice's diffDigs of 0 or less, the
            // trimmed value is already whole, so it is printed with no decimals.
            if(decDigits >= chkDigits && chkDigits != 0)
            {
                decDigits = 0;
                priceWidth = chkDigits;
            }
            else if(chkDigits != 0)
            {
                priceWidth = chkDigits + 1;
            }
            else
            {
                priceWidth = priceLength + 1;
            }

            // Slots are visited from 1 to 6. Columns sharing a slot are all added, in the order
            // time, price, size, condition, bid, ask.
            for(int i = 1; i < 7; i++)
            {
                if(i == colPosition) tapeStr += "{0:HH:mm:ss}" + strFmtStr;
                if(i == pricePosition) tapeStr += "{1," + Convert.ToString(priceWidth) + ":F" + decDigits + "}" + strFmtStr;
                if(i == volPosition) tapeStr += "{2," + volLength + "}" + strFmtStr;
                // Width 7 matches "Between", the longest condition text.
                if(i == condPosition) tapeStr += "{3,7}" + strFmtStr;
                // Bid and ask sizes are bracketed and padded to the same width as the size column.
                if(i == bidPosition) tapeStr += "({4," + volLength + "})" + strFmtStr;
                if(i == askPosition) tapeStr += "({5," + volLength + "})" + strFmtStr;
            }
            
        }
        #endregion
        #region Properties
        /// <summary>
        /// Read only when the window is created in OnStartUp.
        /// </summary>
        [GridCategory("\t\t\tSettings")]
        [Gui.Design.DisplayName("\t\t\t\tAlways On Top")]
        [Description("Always On Top")]
        public bool AlwaysOnTop
        {
            get { return alwaysOnTop; }
            set { alwaysOnTop = value; }
        }
        /// <summary>
        /// Copied into tMode when the timers start on the first bar.
        /// </summary>
        [GridCategory("\t\t\tSettings")]
        [Gui.Design.DisplayName("\t\t\tConsolidation Mode")]
        [Description("Sets the operation mode for the display. See the manual for more details.")]
        public ConsolidationMode CMode
        {
            get { return consolidationMode; }
            set { consolidationMode = value; }
        }
        [GridCategory("\t\t\tSettings")]
        [Description("Show all prints, buys only or sells only")]
        [Gui.Design.DisplayName("\t\t\tPrint Mode")]
        public PrintMode PMode
        {
            get { return printMode; }
            set { printMode = value; }
        }
        /// <summary>
        /// Values below 10 are raised to 10.
        /// </summary>
        [GridCategory("\t\t\tSettings")]
        [Gui.Design.DisplayName("\t\t\tNumber of Rows")]
        [Description("Number of rows of data to display.")]
        public int NumRows
        {
            get { return numRows; }
            set { numRows = Math.Max(value, 10); }
        }
        /// <summary>
        /// Values below 1 are raised to 1.
        /// </summary>
        [Description("Filter Size - number of shares/contracts to filter. For example, Consolidation mode of 'ConsolidateLargeTrades' and a Filter Size of 50 will consolidate trades and display consolidated trades of size 50 and above")]
        [GridCategory("\t\t\tSettings")]
        [Gui.Design.DisplayName("Filter Size")]
        public int SizeFilter
        {
            get { return sizeFilter; }
            set { sizeFilter = Math.Max(value, 1); }
        }
        /// <summary>
        /// Clamped to 0..1000 milliseconds.
        /// </summary>
        [Gui.Design.DisplayName("\tSensitivity")]
        [Description("Sensitivity. Enter a whole number between 1 and 100. This will alter the sensitivity of the consolidation algorithm. If you are not consolidating, this setting will be ignored. Note that higher numbers are more sensitive and will result in less consolidated trades.")]
        [GridCategory("\t\t\tSettings")]
        public long Sensitivity
        {
            get { return sensitivity; }
            set { sensitivity = Math.Min(1000L, Math.Max(value, 0L)); }
        }
        /// <summary>
        /// Only the CMESplit value is tested in this class.
        /// </summary>
        [GridCategory("\t\t\tSettings")]
        [Description("Matching Algorithm")]
        [Gui.Design.DisplayName("Matching Algorithm")]
        public Algorithm UseAlgorithm
        {
            get { return algorithm; }
            set { algorithm = value; }
        }
        /// <summary>
        /// Chooses between session-based highs and lows and the feed's daily values when seeding
        /// SaveDHigh and SaveDLow.
        /// </summary>
        [GridCategory("\t\t\tSettings")]
        [Gui.Design.DisplayName("High/Low From Session")]
        [Description("Get daily high/low based on session times.")]
        public bool HLSession
        {
            get { return hlSession; }
            set { hlSession = value; }
        }
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\tReverse High & Low")]
        [Description("Reverse colors at the high and low of the day")]
        [GridCategory("Display")]
        public bool ReverseHighLow
        {
            get { return reverseHighLow; }
            set { reverseHighLow = value; }
        }
        /// <summary>
        /// Slot 1..6 for the time column; 0 hides it.
        /// </summary>
        [GridCategory("Display")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\tTime Column Position")]
        [Description("Column Position - Time (Enter zero for no time)")]
        public int TimePosition
        {
            get { return colPosition; }
            set { colPosition = value; }
        }
        [Description("Column Position - Price (Enter zero for no price)")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\tPrice Column Position")]
        [GridCategory("Display")]
        public int PricePosition
        {
            get { return pricePosition; }
            set { pricePosition = value; }
        }
        [Description("Column Position - Volume (Enter zero for no volume)")]
        [GridCategory("Display")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\tVolume Column Position")]
        public int VolPosition
        {
            get { return volPosition; }
            set { volPosition = value; }
        }
        [Gui.Design.DisplayName("\t\t\t\t\t\tCondition Column Position")]
        [Description("Column Position - Condition (Enter zero for no condition)")]
        [GridCategory("Display")]
        public int CondPosition
        {
            get { return condPosition; }
            set { condPosition = value; }
        }
        [GridCategory("Display")]
        [Gui.Design.DisplayName("\t\t\t\t\tBid Volume Column Position")]
        [Description("Column Position - Bid Volume (Enter zero for no Bid Volume)")]
        public int BidPosision
        {
            get { return bidPosition; }
            set { bidPosition = value; }
        }
        [Gui.Design.DisplayName("\t\t\t\tAsk Volume Column Position")]
        [Description("Column Position - Ask Volume (Enter zero for no Ask Volume)")]
        [GridCategory("Display")]
        public int AskPosision
        {
            get { return askPosition; }
            set { askPosition = value; }
        }
        /// <summary>
        /// Backs chkDigits; 0 shows the whole price.
        /// </summary>
        [Description("Price - Least Significant Digits (0 for all digits)")]
        [Gui.Design.DisplayName("\t\t\tLeast Significant Digits")]
        [GridCategory("Display")]
        public int LeastSignificantDigits
        {
            get { return chkDigits; }
            set { chkDigits = value; }
        }
        /// <summary>
        /// Values below 1 are raised to 1; the spacer string is built from this value in
        /// Initialize.
        /// </summary>
        [Gui.Design.DisplayName("\t\tColumn Spacing")]
        [GridCategory("Display")]
        [Description("Column Spacing, number of spaces between columns")]
        public int ColumnSpacing
        {
            get { return colSpace; }
            set { colSpace = Math.Max(value, 1); }
        }
        [Description("Use Sweep Colors")]
        [GridCategory("Display")]
        [Gui.Design.DisplayName("\t\tUse Sweep Colors")]
        public bool SweepColors
        {
            get { return sweepColors; }
            set { sweepColors = value; }
        }
        /// <summary>
        /// Excluded from XML; persisted as text through TextFontSerialize.
        /// </summary>
        [GridCategory("Fonts & Colors")]
        [Description("Font")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tFont")]
        [XmlIgnore]
        public Font TextFont
        {
            get { return textFont; }
            set { textFont = value; }
        }
        /// <summary>
        /// String form of textFont used for saving and restoring settings.
        /// </summary>
        [Browsable(false)]
        public string TextFontSerialize
        {
            get { return Gui.Design.SerializableFont.ToString(textFont); }
            set { textFont = Gui.Design.SerializableFont.FromString(value); }
        }
        /// <summary>
        /// Each colour appears as a Color property excluded from XML and a hidden string twin that
        /// is saved. The array index is the PrintType value, here AtAsk.
        /// </summary>
        [XmlIgnore]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tAt Ask Foreground")]
        [Description("At Ask Foreground Color")]
        [GridCategory("Fonts & Colors")]
        public Color AtAskColor
        {
            get { return dcol[0]; }
            set { dcol[0] = value; }
        }
        [Browsable(false)]
        public string AtAskColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol[0]); }
            set { dcol[0] = Gui.Design.SerializableColor.FromString(value); }
        }
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\t\tAt Ask Background")]
        [XmlIgnore]
        [Description("At Ask Background Color")]
        [GridCategory("Fonts & Colors")]
        public Color AtAskBackColor
        {
            get { return dcol_back[0]; }
            set { dcol_back[0] = value; }
        }
        [Browsable(false)]
        public string AtAskBackColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol_back[0]); }
            set { dcol_back[0] = Gui.Design.SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Index 5 is PrintType.SweepAsk, used by PrintString's sweep test on the ask side.
        /// </summary>
        [XmlIgnore]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\t\tSweep Ask Foreground")]
        [GridCategory("Fonts & Colors")]
        [Description("Sweep Ask Foreground Color  - for BUY trade size equal to or greater than inside Ask")]
        public Color SweepAskColor
        {
            get { return dcol[5]; }
            set { dcol[5] = value; }
        }
        [Browsable(false)]
        public string SweepAskColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol[5]); }
            set { dcol[5] = Gui.Design.SerializableColor.FromString(value); }
        }
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\t\tSweep Ask Background")]
        [GridCategory("Fonts & Colors")]
        [XmlIgnore]
        [Description("Sweep Ask Background Color - for BUY trade size equal to or greater than inside Ask")]
        public Color SweepAskBackColor
        {
            get { return dcol_back[5]; }
            set { dcol_back[5] = value; }
        }
        [Browsable(false)]
        public string SweepAskBackColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol_back[5]); }
            set { dcol_back[5] = Gui.Design.SerializableColor.FromString(value); }
        }
        [GridCategory("Fonts & Colors")]
        [XmlIgnore]
        [Description("At Bid Foreground Color")]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\t\tAt Bid Foreground")]
        public Color AtBidColor
        {
            get { return dcol[1]; }
            set { dcol[1] = value; }
        }
        [Browsable(false)]
        public string AtBidColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol[1]); }
            set { dcol[1] = Gui.Design.SerializableColor.FromString(value); }
        }
        [XmlIgnore]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\t\tAt Bid Background")]
        [Description("At Bid Background Color")]
        [GridCategory("Fonts & Colors")]
        public Color AtBidBackColor
        {
            get { return dcol_back[1]; }
            set { dcol_back[1] = value; }
        }
        [Browsable(false)]
        public string AtBidBackColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol_back[1]); }
            set { dcol_back[1] = Gui.Design.SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Index 6 is PrintType.SweepBid, used by PrintString's sweep test on the bid side.
        /// </summary>
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\t\tSweep Bid Foreground")]
        [GridCategory("Fonts & Colors")]
        [XmlIgnore]
        [Description("Sweep Bid Foreground Color - for SELL trade size equal to or greater than inside bid")]
        public Color SweepBidColor
        {
            get { return dcol[6]; }
            set { dcol[6] = value; }
        }
        [Browsable(false)]
        public string SweepBidColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol[6]); }
            set { dcol[6] = Gui.Design.SerializableColor.FromString(value); }
        }
        [GridCategory("Fonts & Colors")]
        [Description("Sweep Bid Background Color - for SELL trade size equal to or greater than inside bid")]
        [XmlIgnore]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\t\tSweep Bid Background")]
        public Color SweepBidBackColor
        {
            get { return dcol_back[6]; }
            set { dcol_back[6] = value; }
        }
        [Browsable(false)]
        public string SweepBidBackColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol_back[6]); }
            set { dcol_back[6] = Gui.Design.SerializableColor.FromString(value); }
        }
        [GridCategory("Fonts & Colors")]
        [Description("Above Ask Foreground Color")]
        [XmlIgnore]
        [Gui.Design.DisplayName("\t\t\t\t\t\t\tAbove Ask Foreground")]
        public Color AboveAskColor
        {
            get { return dcol[3]; }
            set { dcol[3] = value; }
        }
        [Browsable(false)]
        public string AboveAskColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol[3]); }
            set { dcol[3] = Gui.Design.SerializableColor.FromString(value); }
        }
        [GridCategory("Fonts & Colors")]
        [XmlIgnore]
        [Gui.Design.DisplayName("\t\t\t\t\t\tAbove Ask Background")]
        [Description("Above Ask Background Color")]
        public Color AboveAskBackColor
        {
            get { return dcol_back[3]; }
            set { dcol_back[3] = value; }
        }
        [Browsable(false)]
        public string AboveAskBackColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol_back[3]); }
            set { dcol_back[3] = Gui.Design.SerializableColor.FromString(value); }
        }
        [Gui.Design.DisplayName("\t\t\t\t\tBelow Bid Foreground")]
        [GridCategory("Fonts & Colors")]
        [XmlIgnore]
        [Description("Below Bid Foreground Color")]
        public Color BelowBidColor
        {
            get { return dcol[4]; }
            set { dcol[4] = value; }
        }
        [Browsable(false)]
        public string BelowBidColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol[4]); }
            set { dcol[4] = Gui.Design.SerializableColor.FromString(value); }
        }
        [XmlIgnore]
        [Description("Below Bid Background Color")]
        [GridCategory("Fonts & Colors")]
        [Gui.Design.DisplayName("\t\t\t\tBelow Bid Background")]
        public Color BelowBidBackColor
        {
            get { return dcol_back[4]; }
            set { dcol_back[4] = value; }
        }
        [Browsable(false)]
        public string BelowBidBackColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol_back[4]); }
            set { dcol_back[4] = Gui.Design.SerializableColor.FromString(value); }
        }
        [Description("Between Bid & Ask Foreground Color")]
        [Gui.Design.DisplayName("\t\t\tBetween Bid/Ask Foreground")]
        [XmlIgnore]
        [GridCategory("Fonts & Colors")]
        public Color BetweenColor
        {
            get { return dcol[2]; }
            set { dcol[2] = value; }
        }
        [Browsable(false)]
        public string BetweenColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol[2]); }
            set { dcol[2] = Gui.Design.SerializableColor.FromString(value); }
        }
        [Gui.Design.DisplayName("\t\tBetween Bid/Ask Background")]
        [GridCategory("Fonts & Colors")]
        [XmlIgnore]
        [Description("Between Bid & Ask Background Color")]
        public Color BetweenBackColor
        {
            get { return dcol_back[2]; }
            set { dcol_back[2] = value; }
        }
        [Browsable(false)]
        public string BetweenBackColorSerialize
        {
            get { return Gui.Design.SerializableColor.ToString(dcol_back[2]); }
            set { dcol_back[2] = Gui.Design.SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Window position array, starting as four -1 values; saved with the indicator's settings
        /// and passed to the view at start-up.
        /// </summary>
        public int[] DisplayPosition
        {
            get { return sPosition; }
            set { sPosition = value; }
        }
        #endregion
        /// <summary>
        /// Trade classes whose order sets the dcol and dcol_back indices. SweepAsk and SweepBid are
        /// only colour slots and are never given to a trade as its class.
        /// </summary>
        private enum PrintType
        {
            AtAsk,
            AtBid,
            Between,
            AboveAsk,
            BelowBid,
            SweepAsk,
            SweepBid,
        }
    }
}
