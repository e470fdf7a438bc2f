/*
 * Keeps the candle data for one chart window and feeds it from three sources. SetSymbol clears the
 * lists and requests history for the selected interval. Intraday replies are gathered in
 * OneMinChart, with DatesList rejecting repeated timestamps, while daily replies go through
 * OneDayChart and EodDateList; each finished reply replaces ChartDataSource and starts a live
 * watch. A 60-second timer then asks for bars newer than the front bar and inserts them at index
 * 0, and each watch update rewrites the high, low, close and volume of that front bar. Throughout,
 * index 0 of ChartDataSource is treated as the newest bar.
 */
using System;
using DevExpress.Xpf.Charts;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using NorenPlugin;
using OmsProtos;
using System.Windows.Threading;
using System.Linq;
using ProtoBuf;
using System.Windows.Input;
using System.Windows.Media;

namespace SolriLia
{
    //This class provides access to the ChartData class properties. The ChartData class stores date, open, high, low, close, and volume data for each business period. To display data on the diagram, the chart needs an array of such structures.
    public partial class ChartDataViewModel : ObservableObject
    {
        readonly AddIndicatorCustomCommand addIndicatorCommand;
        /// <summary>
        /// Set once, by StockChartViewLoaded; until then InitChartRange does nothing, so the
        /// visible range stays unset.
        /// </summary>
        ChartControl currentChart;
        public string Token;
        public string Exchange;
        /// <summary>
        /// Checked by OnClose before stopping the timer; set when the timer starts and when a
        /// history reply is published.
        /// </summary>
        bool TimerRunning;

        object title;
        public virtual object Title
        {
            get { return title; }
            protected set
            {
                if (Equals(title, value))
                    return;
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public System.Windows.Input.ICommand AddIndicatorCommand { get { return addIndicatorCommand; } }

        System.Windows.Input.ICommand _cmdSettings;
        public System.Windows.Input.ICommand cmdSettings
        {
            get { return _cmdSettings; }
            set
            {
                if (object.Equals(_cmdSettings, value))
                    return;
                _cmdSettings = value;
                OnPropertyChanged("cmdSettings");
            }
        }

        /// <summary>
        /// Only the first non-null control is kept; later calls leave currentChart and the
        /// indicator command unchanged.
        /// </summary>
        public void StockChartViewLoaded(ChartControl chartControl)
        {
            if (chartControl != null && currentChart == null)
            {
                currentChart = chartControl;
                addIndicatorCommand.Chart = chartControl;
            }
        }

        /// <summary>
        /// Stops the refresh timer and removes the live watch for the current symbol. The event
        /// arguments are not read, so SetSymbol calls it with null. Any exception is shown through
        /// the debug message hook rather than thrown.
        /// </summary>
        public void OnClose(CancelEventArgs e)
        {

            try
            {
                if (TimerRunning && ChartUpdateTimer != null)
                {
                    ChartUpdateTimer.Stop();
                }

                if (!string.IsNullOrEmpty(symbol) && !string.IsNullOrWhiteSpace(symbol))
                {
                    // Parts 0 and 1 are the exchange and token, the same pair the history handlers
                    // pass to AddWatchFromPlugin along with the same callback and hash code.
                    string[] sym = symbol.Split('|');
                    SolriLiatores.uftActions.RemoveWatchFromPlugin(OnWatchUpdate, sym[0], sym[1], GetHashCode());
                    // A history response that arrives after this finds no symbol and starts no
                    // watch.
                    symbol = null;
                }
            }
            catch (Exception ex)
            {
                SolriLiatores.uftActions.NPlugShow_DebugMessage(ex);
            }

        }

		bool _IsPartial;
        public bool IsPartial
        {
            get { return _IsPartial; }
            set
            {
                if (_IsPartial == value)
                    return;
                _IsPartial = value;
                OnPropertyChanged("IsPartial");
            }
        }

        /// <summary>
        /// Raw exchange|token|trading symbol string; null after OnClose, which makes
        /// SendGetVwapRequest and the history handlers do nothing.
        /// </summary>
        public string symbol;
        string selectedSymb;
        DispatcherTimer ChartUpdateTimer = new DispatcherTimer();
        ScripData _scripData;

        ChartData data;
        EvleriaChartControl _targetWin;
        /// <summary>
        /// Bars from the periodic fetch that wait here for the end of that reply.
        /// </summary>
        List<ChartData> tempListdata = new List<ChartData>();
        /// <summary>
        /// Intraday bars in reply order; copied to ChartDataSource when a full history reply ends.
        /// </summary>
        List<ChartData> OneMinChart= new List<ChartData>();
        List<ChartData> OneDayChart = new List<ChartData>();
        /// <summary>
        /// Timestamps, as the text of EvleriaTimeStamp, of every intraday bar taken so far; a bar
        /// whose timestamp is listed is skipped. Cleared on symbol and interval change.
        /// </summary>
        List<string> DatesList = new List<string>();
        /// <summary>
        /// ssboe values of the daily bars taken so far, used the same way for the daily chart.
        /// </summary>
        List<string> EodDateList = new List<string>();

        /// <summary>
        /// SetSymbol switches the view model to a new instrument. The old instrument's live watch
        /// is removed and the timer is stopped first so that no tick or one-minute fetch for the
        /// old symbol lands in the lists while they are being cleared.
        /// </summary>
        public void SetSymbol(string symb)
        {
            // Must come before symbol is replaced, because OnClose splits the old symbol to find
            // the watch to remove.
            OnClose(null);
            if (ChartUpdateTimer != null)
            {
                ChartUpdateTimer.Stop();
            }   
            ChartDataSource?.Clear();
            OneMinChart?.Clear();
            OneDayChart?.Clear();
            DatesList?.Clear();
            EodDateList.Clear();
            // Blanked so the header shows nothing of the old instrument until new history arrives.
            SymbolName = null;
            CrosshairCurrentFinancialText = null;
            CrosshairCurrentVolumeText = null;
            // Stored before parsing, so the requests below use it even when the parse fails.
            symbol = symb;
            try
            {
                // The expected format is exchange|token|trading symbol, the last part being shown
                // as the trading symbol. If there are fewer than two parts, the exception is
                // swallowed and history is still requested with whatever fields were set before
                // the failure.
                string[] symbols = symb.Split('|');
                // For EX|101|ABC this gives "EX  ABC", exchange EX and token 101.
                selectedSymb = symbols[0] + "  " + symbols[symbols.Length - 1];
                Exchange = symbols[0];
                Token = symbols[1];

                // Looked up once per symbol and passed into every bar built from intraday history
                // replies.
                _scripData = SolriLiatores.uftActions.GetScripInfoFrmToken(Exchange, Token);
            }
            catch { }
            // Requests full history first; the timer started next only fetches bars newer than
            // what that request has placed in ChartDataSource, and sends nothing while the source
            // is empty.
            UpdateBindingData();
            ChartUpdateTimer.Start();
            TimerRunning = true;
        }

        /// <summary>
        /// Each tick asks for bars newer than the latest candle. tempListdata is cleared first so
        /// that leftovers from a response that never finished are not inserted; their timestamps
        /// leave DatesList, so the new request can bring them again.
        /// </summary>
        private void ChartUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Entries are the text of a long timestamp, so long.Parse reverses the ToString used
            // when they were added; an entry is dropped when NorenChartUtils.GetDate of it equals
            // the Date of a pending item.
            DatesList.RemoveAll(d => tempListdata.Exists(itm => itm.Date == NorenChartUtils.GetDate(long.Parse(d))));
            tempListdata.Clear();
            // Uses the symbol field, so after OnClose has nulled it the request returns at once.
            SendGetVwapRequest(symbol, true);
        }

        /// <summary>
        /// Exchange and trading symbol joined by two spaces, as built in SetSymbol.
        /// </summary>
        public string SelectedSymbol
        {
            get { return selectedSymb; }
        }

        public ChartData chartData
        {
            get { return data; }
            private set
            {
                if (Equals(data, value))
                    return;
                data = value;
                OnPropertyChanged("chartData");
            }
        }

        /// <summary>
        /// Copies the given bar into the existing chartData object, then signals Price and Volume,
        /// not chartData, as changed.
        /// </summary>
        public void Assign(ChartData data)
        {
            chartData.Assign(data);
            OnPropertyChanged("Price");
            OnPropertyChanged("Volume");
        }

        public void SetTargetWin(EvleriaChartControl win)
        {
            _targetWin = win;
        }

        /// <summary>
        /// Number of points the initial visible range covers, passed to
        /// DateTimeHelper.ConvertInterval by InitChartRange.
        /// </summary>
        const int initialVisiblePointsCount = 180;
        const int maxVisiblePointsCount = 800;
        /// <summary>
        /// False means the next InitChartRange call sets MinVisibleDate; ReinitChartRange clears it
        /// on interval change and in Init.
        /// </summary>
        bool initRange;
        object minVisibleDate;
        public object MinVisibleDate
        {
            get { return minVisibleDate; }
            set
            {
                if (Equals(minVisibleDate, value))
                    return;
                minVisibleDate = value;
                OnPropertyChanged("MinVisibleDate");
            }
        }

        ChartIntervalItem selectedInterval;
        public ChartIntervalItem SelectedInterval
        {
            get { return selectedInterval; }
            set
            {
                if (Equals(selectedInterval, value))
                    return;
                selectedInterval = value;
                // Runs before the change notice, so the new history request is already sent when
                // bound controls see the new value.
                OnSelectedIntervalChanged();
                OnPropertyChanged("SelectedInterval");
            }
        }

        List<ChartIntervalItem> intervalsSource;
        public List<ChartIntervalItem> IntervalsSource
        {
            get { return intervalsSource; }
            private set
            {
                if (Equals(intervalsSource, value))
                    return;
                intervalsSource = value;
                OnPropertyChanged("IntervalsSource");
            }
        }

        string crosshairCurrentFinancialText;
        public string CrosshairCurrentFinancialText
        {
            get { return crosshairCurrentFinancialText; }
            set
            {
                if (string.Equals(crosshairCurrentFinancialText, value, StringComparison.Ordinal))
                    return;
                crosshairCurrentFinancialText = value;
                OnPropertyChanged("CrosshairCurrentFinancialText");
            }
        }

        string crosshairCurrentVolumeText;
        public string CrosshairCurrentVolumeText
        {
            get { return crosshairCurrentVolumeText; }
            set
            {
                if (string.Equals(crosshairCurrentVolumeText, value, StringComparison.Ordinal))
                    return;
                crosshairCurrentVolumeText = value;
                OnPropertyChanged("CrosshairCurrentVolumeText");
            }
        }

        string symbolName;
        public string SymbolName
        {
            get { return symbolName; }
            set
            {
                if (string.Equals(symbolName, value, StringComparison.Ordinal))
                    return;
                symbolName = value;
                OnPropertyChanged("SymbolName");
            }
        }

        double currentPrice;
        public double CurrentPrice
        {
            get { return currentPrice; }
            set
            {
                if (currentPrice == value)
                    return;
                currentPrice = value;
                OnPropertyChanged("CurrentPrice");
            }
        }

        Color priceIndicatorColor;
        public Color PriceIndicatorColor
        {
            get { return priceIndicatorColor; }
            set
            {
                if (Color.Equals(priceIndicatorColor, value))
                    return;
                priceIndicatorColor = value;
                OnPropertyChanged("PriceIndicatorColor");
            }
        }

        public ChartDataViewModel()
        {
            // 60000 ms, so one fetch of newer bars per minute; the timer is only started by
            // SetSymbol.
            ChartUpdateTimer.Interval = TimeSpan.FromMilliseconds(60000);
            ChartUpdateTimer.Tick += ChartUpdateTimer_Tick;

            addIndicatorCommand = new AddIndicatorCustomCommand();
            cmdSettings = new RelayCommand(()=> { ClickcmdSettingsHandler(); });
            IntervalsSource = new List<ChartIntervalItem>();
            InitIntervals();
            // The index saved in the settings window picks one of the ten entries from
            // InitIntervals; -1 means none is saved and the first, 1 minute, is used. Setting the
            // property here already runs OnSelectedIntervalChanged, before any symbol is set.
            if (SolriLiatores.winSettings.viewmodel.SelectedInterval != -1)
                SelectedInterval = IntervalsSource[SolriLiatores.winSettings.viewmodel.SelectedInterval];
            else
                SelectedInterval = IntervalsSource[0];
        }

        /// <summary>
        /// Shows the shared settings window, restoring it if minimized, and brings it to the front.
        /// </summary>
        public void ClickcmdSettingsHandler()
        {
            if (!SolriLiatores.winSettings.IsVisible)
                SolriLiatores.winSettings.Show();
            if (SolriLiatores.winSettings.WindowState == WindowState.Minimized)
                SolriLiatores.winSettings.WindowState = WindowState.Normal;

            SolriLiatores.winSettings.Activate();
            SolriLiatores.winSettings.Focus();
        }

        /// <summary>
        /// After UpdateCrosshairText swaps the names for indexes, the date shows day-month-year
        /// with a 12-hour clock and each price with two decimals, so an open of 101.5 appears as
        /// O101.50.
        /// </summary>
        public string pattern = "  {A:dd-MM-yyyy hh:mm:ss tt}  O{OV:f2}  H{HV:f2}  L{LV:f2}  C{CV:f2}  ";

        ObservableCollection<ChartData> chartDataSource = new ObservableCollection<ChartData>();
        public ObservableCollection<ChartData> ChartDataSource
        {
            get { return chartDataSource; }
            set
            {
                if (Equals(chartDataSource, value))
                    return;
                chartDataSource = value;
                OnPropertyChanged("ChartDataSource");
            }
        }

        /// <summary>
        /// Replaces the whole source, keeping the order of the list given; the history handlers use
        /// it to publish a finished reply.
        /// </summary>
        public void AddToList(List<ChartData> charts)
        {
            ChartDataSource.Clear();
            foreach (var chart in charts)
                ChartDataSource.Add(chart);
        }
        /// <summary>
        /// Adds after the existing bars, on the older side, since index 0 holds the newest.
        /// </summary>
        public void AppendToList(List<ChartData> charts)
        {
            foreach (var chart in charts)
                ChartDataSource.Add(chart);
        }
        /// <summary>
        /// Index 0 is the newest position, read by UpdateLastPoint, UpdateCrosshairText and the
        /// periodic fetch.
        /// </summary>
        public void InsertToList(ChartData chart)
        {
            ChartDataSource.Insert(0,chart);
        }
        /// <summary>
        /// Removes the newest bar; on an empty source RemoveAt throws ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveFromList()
        {
            ChartDataSource.RemoveAt(0);
        }

        /// <summary>
        /// The order fixes the index saved in settings: 0 is 1 minute and 9 is 1 day. The caption
        /// "1 day" is compared as text elsewhere to choose the daily request, so changing that
        /// caption changes the routing.
        /// </summary>
        void InitIntervals()
        {
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "1 minute", MeasureUnit = DateTimeMeasureUnit.Minute, MeasureUnitMultiplier = 1 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "3 minute", MeasureUnit = DateTimeMeasureUnit.Minute, MeasureUnitMultiplier = 3 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "5 minutes", MeasureUnit = DateTimeMeasureUnit.Minute, MeasureUnitMultiplier = 5 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "10 minutes", MeasureUnit = DateTimeMeasureUnit.Minute, MeasureUnitMultiplier = 10 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "15 minutes", MeasureUnit = DateTimeMeasureUnit.Minute, MeasureUnitMultiplier = 15 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "30 minutes", MeasureUnit = DateTimeMeasureUnit.Minute, MeasureUnitMultiplier = 30 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "1 hour", MeasureUnit = DateTimeMeasureUnit.Hour, MeasureUnitMultiplier = 1 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "2 hour", MeasureUnit = DateTimeMeasureUnit.Hour, MeasureUnitMultiplier = 2 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "4 hour", MeasureUnit = DateTimeMeasureUnit.Hour, MeasureUnitMultiplier = 4 });
            IntervalsSource.Add(new ChartIntervalItem() { Caption = "1 day", MeasureUnit = DateTimeMeasureUnit.Day, MeasureUnitMultiplier = 1 });
        }

        /// <summary>
        /// Sets the initial range if it is still pending and refreshes the header text; both do
        /// nothing while ChartDataSource is empty.
        /// </summary>
        void AppendChartData()
        {
            InitChartRange(currentChart);
            UpdateCrosshairText();
        }

        void InitChartRange(ChartControl chart)
        {
            // Runs once per reset of initRange, and only after the chart view has loaded and data
            // exists.
            if (!initRange && chart != null && ChartDataSource != null && ChartDataSource.Count > 0)
            {
                // The front bar is the newest, so the range ends there; MinVisibleDate starts it
                // the span DateTimeHelper.ConvertInterval gives for initialVisiblePointsCount
                // intervals earlier.
                DateTime closestVisibleDate = ChartDataSource.FirstOrDefault().Date;
                ((XYDiagram2D)chart.Diagram).ActualAxisX.ActualVisualRange.SetAuto();
                MinVisibleDate = closestVisibleDate - DateTimeHelper.ConvertInterval(SelectedInterval, initialVisiblePointsCount);
            initRange = true;
            }
        }
        void ReinitChartRange()
        {
            initRange = false;
        }

        protected void OnSelectedIntervalChanged()
        {
            ReinitChartRange();
            // The daily chart uses the end-of-day request and its own dedupe list; all other
            // intervals request intraday history in minutes.
            if (SelectedInterval.Caption == "1 day")
            {
                ChartDataSource?.Clear();
                EodDateList?.Clear();
                ReqHandler.SendGetRestTpHistory(symbol, OnGetRestVwapTpHistory, true, false);
            }
            else
            {
                // Hours become minutes: "2 hour" gives 2 × 60 = 120, "15 minutes" gives 15.
                int chartDuration = SelectedInterval.MeasureUnitMultiplier;
                if (SelectedInterval.MeasureUnit == DateTimeMeasureUnit.Hour)
                    chartDuration *= 60;
                ChartDataSource?.Clear();
                // OneMinChart and DatesList are cleared too; otherwise bars of the old interval
                // would be published with the new ones, and their timestamps would block the new
                // bars.
                OneMinChart?.Clear();
                DatesList?.Clear();
                ReqHandler.SendGetVwapTpHistory(symbol, OnGetVwapTpHistory, chartDuration, true, false);
                // With the source just cleared, this has effect only if the reply has already
                // filled it.
                AppendChartData();
            }
        }

        public void UpdateLastPoint(double price, long volumeChange)
        {
            try
            {
                // A zero price leaves the bar untouched. Otherwise the bar at index 0 is widened
                // to take the price: with high 105 and low 100, a price of 106 makes the high 106
                // and a price of 99 the low 99. The close becomes the price and the volume grows
                // by volumeChange.
                if (price != 0)
                {
                    var lastPoint = ChartDataSource.FirstOrDefault();
                    if (lastPoint == null)
                        return;

                    double high = lastPoint.High;
                    if (price > high)
                        high = price;
                    double low = lastPoint.Low;
                    if (price < low)
                        low = price;
                    lastPoint.High = high;
                    lastPoint.Low = low;

                    lastPoint.Close = price;
                    lastPoint.Volume += volumeChange;
                    // The bar recomputes its volume color, which then becomes the price indicator
                    // color.
                    lastPoint.UpdateVolumeColor();

                    CurrentPrice = price;
                    PriceIndicatorColor = lastPoint.VolumeColor;
                }
            }
            catch { }
        }

        /// <summary>
        /// Entry point for watch updates: the front bar changes first, then the header text is
        /// rebuilt from it.
        /// </summary>
        public void UpdateData(double Price, long volume)
        {
            UpdateLastPoint(Price, volume);
            UpdateCrosshairText();
        }

        /// <summary>
        /// Shows the newest bar above the chart: the pattern's A is its date, OV, HV, LV and CV its
        /// open, high, low and close. Nothing changes while there is no bar.
        /// </summary>
        void UpdateCrosshairText()
        {
            ChartData lastPoint = ChartDataSource.FirstOrDefault();
            if (lastPoint == null)
                return;
            // Turns the named placeholders into positions 0 to 4 so string.Format can fill them
            // with the date, open, high, low and close.
            string format = pattern.Replace("{A:", "{0:").Replace("{OV:", "{1:").Replace("{HV:", "{2:").Replace("{LV:", "{3:").Replace("{CV:", "{4:");
            CrosshairCurrentFinancialText = string.Format(format, lastPoint.Date, lastPoint.Open, lastPoint.High, lastPoint.Low, lastPoint.Close);
            CrosshairCurrentVolumeText = "  V" + lastPoint.Volume + "  ";
        }

        public void Init(string newSymbol)
        {
            // AppendChartData sets the range only if it was pending; resetting initRange and
            // calling InitChartRange again moves the visible range to the newest bar on every
            // call.
            AppendChartData();
            ReinitChartRange();
            InitChartRange(currentChart);
            SymbolName = newSymbol;
            // The current price starts from the newest bar's close and is then kept up by
            // UpdateLastPoint.
            if (ChartDataSource != null && ChartDataSource.Count > 0)
                CurrentPrice = ChartDataSource.FirstOrDefault().Close;
        }

        public void OnGetRestVwapTpHistory(EvleriaListResponseMsg<ChartDataItem> ListResponse, bool isok)
        {
            // Invoke runs the body on the application's UI thread and blocks until it ends, so the
            // bound collections are only changed there.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    // A null response does nothing; a reply of another type makes the cast throw,
                    // and the outer catch drops it.
                    ChartDataResponse Response = (ChartDataResponse)ListResponse;
                    if (Response != null)
                    {

                        OneDayChart.Clear();
                        foreach (var ChartItm in Response.list)
                        {
                            // Bars whose ssboe is already in EodDateList are skipped, so
                            // OneDayChart holds only the bars new in this reply.
                            if (!EodDateList.Contains(ChartItm.ssboe))
                            {
                                ChartData temp = new ChartData(ChartItm);
                                OneDayChart.Add(temp);
                                EodDateList.Add(ChartItm.ssboe);
                            }
                        }

                        // With symbol nulled by OnClose, the reply is collected but not shown and
                        // no watch is added.
                        if (!string.IsNullOrEmpty(symbol) && !string.IsNullOrWhiteSpace(symbol))
                        {
                            string[] sym = symbol.Split('|');
                            AddToList(OneDayChart);
                            Init(selectedSymb);
                            // Live updates start only now, once there is a front bar for
                            // UpdateLastPoint to change.
                            SolriLiatores.uftActions.AddWatchFromPlugin(OnWatchUpdate, sym[0], sym[1], GetHashCode());
                            TimerRunning = true;
                            try
                            {
                                // Logging failures are ignored so they cannot stop the chart from
                                // showing.
                                string msg = string.Format("Response Recieved for Get Chart Info : Exch : {0}, Trading Symbol : {1}, Total Data Received : {2}", sym[0], sym[sym.Length - 1], OneDayChart.Count);
                                SolriLiatores.norenApi.Noren_AddToLog(msg, "REQUEST");
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
                catch (Exception)
                { }
            }));
        }

        /// <summary>
        /// Handles the streamed full intraday history: each call before the end adds at most one
        /// bar, and the final call publishes them all.
        /// </summary>
        public void OnGetVwapTpHistory(ProtoBuf.IExtensible Response, bool IsEndofResp, byte[] EchoBack, byte[] Payload)
        {
            // Cast with as, so a different message type gives null and adds no bar.
            TimepriceParams timepriceParams = Response as TimepriceParams;
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (IsEndofResp)
                {
                    if (!string.IsNullOrEmpty(symbol) && !string.IsNullOrWhiteSpace(symbol))
                    {
                        string[] sym = symbol.Split('|');
                        // Publishes all collected bars in arrival order, sets the range and price,
                        // and only then starts the watch.
                        AddToList(OneMinChart);
                        Init(selectedSymb);
                        SolriLiatores.uftActions.AddWatchFromPlugin(OnWatchUpdate, sym[0], sym[1], GetHashCode());
                        TimerRunning = true;
                        try
                        {
                            string msg = string.Format("Response Recieved for Get Chart Info : Exch : {0}, Trading Symbol : {1}, Total Data Received : {2}", sym[0], sym[sym.Length - 1], OneMinChart.Count);
                            SolriLiatores.norenApi.Noren_AddToLog(msg, "REQUEST");
                        }
                        catch
                        { }
                    }
                }
                else
                {
                    if (timepriceParams != null)
                    {
                        try
                        {
                            // The timestamp text is the dedupe key shared with the periodic fetch,
                            // so a bar already taken by either path is not added twice.
                            if (!DatesList.Contains(timepriceParams.EvleriaTimeStamp.ToString()))
                            {
                                ChartData temp = new ChartData();
                                temp.Assign(timepriceParams, _scripData);
                                OneMinChart.Add(temp);
                                DatesList.Add(timepriceParams.EvleriaTimeStamp.ToString());
                            }
                        }
                        catch
                        { }
                    }
                }
            }));
        }

        /// <summary>
        /// The reply to the one-minute fetch is collected in tempListdata. The list is reversed at
        /// the end and each item is inserted at index 0, so the new bars go in newest first.
        /// </summary>
        public void OnGetVwapTpHistoryforSub(ProtoBuf.IExtensible Response, bool IsEndofResp, byte[] EchoBack, byte[] Payload)
        {
            TimepriceParams timepriceParams = Response as TimepriceParams;

            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    if (IsEndofResp)
                    {
                        tempListdata.Reverse();
                        // Example: bars arriving as 10:05 then 10:04 are reversed to 10:04, 10:05.
                        // Inserting 10:04 at 0 and then 10:05 at 0 leaves 10:05, 10:04 at the
                        // front, the arrival order, just as AddToList keeps it for the first load.
                        foreach (var itm in tempListdata)
                        {
                            OneMinChart.Add(itm);
                            InsertToList(itm);
                        }
                        // Cleared so the next tick's cleanup in ChartUpdateTimer_Tick finds
                        // nothing pending.
                        tempListdata.Clear();
                    }
                    else
                    {
                        if (timepriceParams != null)
                        {
                            try
                            {
                                // Same timestamp key as the full history, so bars already loaded
                                // are not inserted again.
                                if (!DatesList.Contains(timepriceParams.EvleriaTimeStamp.ToString()))
                                {
                                    ChartData temp = new ChartData();
                                    temp.Assign(timepriceParams, _scripData);
                                    tempListdata.Add(temp);
                                    DatesList.Add(timepriceParams.EvleriaTimeStamp.ToString());
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                catch { }
            }));
        }

        public void OnElseTpHistory(ProtoBuf.IExtensible Response, string[] sSubScriptionKey)
        {
            TimepriceParams timepriceParams = Response as TimepriceParams;
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (timepriceParams != null)
                {
                }
            }));
        }

        /// <summary>
        /// Full load for the current symbol, as opposed to the periodic fetch the timer sends.
        /// </summary>
        private void UpdateBindingData()
        {
            SendGetVwapRequest(symbol, false);
        }

        private void SendGetVwapRequest(string Symb, bool IsSubscribe = false)
        {
            // A blank or null symbol, as after OnClose, sends nothing.
            if (string.IsNullOrEmpty(Symb) || string.IsNullOrWhiteSpace(Symb))
                return;
            
            try
            {
                // Same minutes conversion as OnSelectedIntervalChanged: hours × 60.
                int chartDuration = SelectedInterval.MeasureUnitMultiplier;
                if (SelectedInterval.MeasureUnit == DateTimeMeasureUnit.Hour)
                    chartDuration *= 60;
                if (IsSubscribe)
                {
                    // Daily bars come from the end-of-day request only, so the daily chart takes
                    // no one-minute fetch.
                    if (ChartDataSource != null && ChartDataSource.Count > 0 && SelectedInterval.MeasureUnit != DateTimeMeasureUnit.Day)
                    {
                        // The request starts one minute after the newest bar, so a front bar at
                        // 10:15 asks from 10:16. The cast to DateTimeOffset reads an unspecified
                        // or local DateTime as local time before it becomes Unix seconds.
                        var dtDate = ChartDataSource.FirstOrDefault().Date;
                        dtDate = dtDate.AddMinutes(1);
                        long lTime = ((DateTimeOffset)dtDate).ToUnixTimeSeconds();
                        ReqHandler.SendGetVwapTpHistory(Symb, OnGetVwapTpHistoryforSub, chartDuration, true, true, lTime.ToString());
                    }
                }
                else if (SelectedInterval.Caption == "1 day")
                {
                    ReqHandler.SendGetRestTpHistory(symbol, OnGetRestVwapTpHistory, true, false);
                }
                else
                {
                    ReqHandler.SendGetVwapTpHistory(Symb, OnGetVwapTpHistory, chartDuration, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Feeds each watch item's LTP and LTQ to UpdateData; null items are ignored.
        /// </summary>
        public void OnWatchUpdate(MwItem mwItem)
        {
            if (mwItem != null)
            {
                UpdateData(mwItem.LTP, mwItem.LTQ);
            }
        }

        /// <summary>
        /// Colors each crosshair legend line by its point's bar: green when close is at or above
        /// open, red below, so a bar with equal open and close shows green.
        /// </summary>
        public void CustomDrawCrosshair(CustomDrawCrosshairEventArgs e)
        {
            foreach (CrosshairLegendElement crosshairLegendElement in e.CrosshairLegendElements)
            {
                // The point's Tag must be a ChartData or null; a null tag keeps the default color.
                ChartData tag = (ChartData)crosshairLegendElement.SeriesPoint.Tag;
                if (tag != null)
                {
                    Color priceColor;
                    if (tag.Close >= tag.Open)
                        priceColor = Colors.DarkGreen;
                    else
                        priceColor = Colors.Red;
                    // Forces full opacity on the chosen color before it becomes a brush.
                    priceColor.A = 255;

                    crosshairLegendElement.Foreground = new SolidColorBrush(priceColor);
                }
            }
        }
    }
}
