/*
 * Loads VWAP bars for the scrip chosen in a VWapControl's search box and keeps them current. A
 * load builds an Exchange|Token|TradingSymbol key, clears all state and requests bars from today's
 * local midnight. Replies reach OnGetVwapHistory, which gathers rows in OneMinVWapList and copies
 * them to the bound VWapList on end-of-response. Each minute the timer asks for bars after the row
 * at VWapList's index 0, and OnGetVwapHistoryforSub buffers those in tempListdata until their
 * end-of-response, then puts them at the top. DatesList, shared by both paths, records every bar
 * timestamp taken so that a bar is never added twice; both callbacks hand their work to the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using NorenPlugin;

namespace SolriLia
{
    /// <summary>
    /// Loads VWAP bars for the selected scrip from today's midnight. A timer then requests newer
    /// bars every minute at the interval last sent, while the view is loaded.
    /// </summary>
    public class VWapViewModel : ObservableObject
    {
        /// <summary>
        /// Selects the first interval, "1", and sets a one-minute (60000 ms) refresh period. The
        /// timer does not start here; SendGetVwapHistory or SetUpdateTimer starts it.
        /// </summary>
        public VWapViewModel()
        {
            this.InitIntervals();
            this.Interval = IntervalSource[0];
            // The command always passes true, so a click first checks that a scrip is selected.
            cmdClickGetStatistics = new RelayCommand(() => GetStatisticsHandler(true));
            VwapUpdateTimer.Interval = TimeSpan.FromMilliseconds(60000);
            VwapUpdateTimer.Tick += VwapUpdateTimer_Tick;
        }

        /// <summary>
        /// Every value is whole-number text, so the int.TryParse in SendGetVwapHistory succeeds for
        /// each choice.
        /// </summary>
        public void InitIntervals()
        {
            IntervalSource = new List<string>();
            IntervalSource.Add("1");
            IntervalSource.Add("3");
            IntervalSource.Add("5");
            IntervalSource.Add("10");
            IntervalSource.Add("15");
            IntervalSource.Add("30");
            IntervalSource.Add("60");
            IntervalSource.Add("120");
            IntervalSource.Add("240");
        }

        /// <summary>
        /// Reads the scrip from the search box and sends a key such as "EX|123|SYM" built from
        /// Exchange, Token and TradingSymbol. SetTargetWin must have run first, since the check
        /// dereferences the control.
        /// </summary>
        public void GetStatisticsHandler(bool bCheck = true)
        {

            scripData = _targetWin?.ScripSearchBox.GetSelectedScrip();
            // With bCheck set, this returns quietly once the box reports no selection; the null
            // check below handles a call with bCheck false.
            if (bCheck && !_targetWin.ScripSearchBox.IsScripSelected(null, "Please Select Trading Symbol"))
                return;
            if (scripData == null)
            {
                _targetWin.ScripSearchBox.ClearSeacrh();
                SolriLiatores.uftActions.ShowMessageBox(null, "Error", "Please Select Trading Symbol", ApiConstants.IconType.Error);
                return;
            }
            if (scripData != null)
            {
                string dSym = scripData.Exchange + "|" + scripData.Token + "|" + scripData.TradingSymbol;
                this.SendGetVwapHistory(dSym);

            }
        }

        /// <summary>
        /// Asks only for bars after the row at index 0, where refresh batches are inserted. One
        /// minute past that row's time, in Unix seconds, becomes the start: a row at 10:15 sends
        /// the seconds for 10:16. Nothing is sent while VWapList is empty, and the empty catch
        /// swallows any failure for that tick.
        /// </summary>
        private void VwapUpdateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Drops any partial batch from a previous tick that never received its
                // end-of-response, and its timestamps, so the new request can bring it again.
                DatesList.RemoveAll(d => tempListdata.Exists(item => item.Timestamp == NorenChartUtils.GetDate((long)d)));
                tempListdata?.Clear();
                if (VWapList != null && VWapList.Count > 0)
                {
                    var firstitem= VWapList.FirstOrDefault().Timestamp;    
                   
                    DateTime fTime = firstitem.AddMinutes(1);
                    // DateTimeOffset applies the local offset to a local or unspecified time, so
                    // the result is the UTC second count of that local time.
                    long dTime = new DateTimeOffset(fTime).ToUnixTimeSeconds();
                    // Uses BackupInterval, the interval of the last load, not the current Interval
                    // choice, and sends replies to OnGetVwapHistoryforSub.
                    ReqHandler.SendGetVwapTpHistory(this.Symbol, OnGetVwapHistoryforSub, this.BackupInterval, false, true, dTime.ToString());

                }
             

            }
            catch
            {
            }

        }
        ~VWapViewModel()
        {
            VwapUpdateTimer.Stop();
            VwapUpdateTimer = null;
        }

        /// <summary>
        /// The refresh runs only while the view is loaded: unloading stops it, and loading again
        /// starts it once a symbol has been requested.
        /// </summary>
        public void SetUpdateTimer(bool bRun)
        {
            if (bRun && !string.IsNullOrEmpty(Symbol))
                VwapUpdateTimer.Start();
            else
                VwapUpdateTimer.Stop();
        }
        private string _selectedExch;

        public string SelectedExch
        {
            get
            {
                return _selectedExch;
            }
            set
            {
                if (string.Equals(_selectedExch, value, StringComparison.Ordinal))
                    return;
                _selectedExch = value;
                this.OnPropertyChanged("SelectedExch");
                // A new non-empty exchange points the search box at it, clears the search, and
                // empties all three lists and the timestamps. Later ticks then send nothing until
                // a new load fills VWapList. A null or empty value is only stored and notified.
                if (!string.IsNullOrEmpty(_selectedExch))
                {
                    _targetWin?.ScripSearchBox?.SetExchToLookUp(_selectedExch);
                    _targetWin?.ScripSearchBox.ClearSeacrh();
                    OneMinVWapList.Clear();
                    DatesList.Clear();
                    VWapList.Clear();
                }

            }
        }

        /// <summary>
        /// Scrip last read from the search box; the refresh callback scales its rows with this one
        /// rather than reading the box again.
        /// </summary>
        private ScripData scripData;
        /// <summary>
        /// Set through SetTargetWin; the scrip checks, exchange changes and button focus all go
        /// through it.
        /// </summary>
        private VWapControl _targetWin;
        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that created it, so the tick
        /// handler works on that thread.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer VwapUpdateTimer = new System.Windows.Threading.DispatcherTimer();

        private ObservableCollection<string> _enabledExch;
        public ObservableCollection<string> EnabledExch
        {
            get { return _enabledExch; }
            set
            {
                if (Equals(_enabledExch, value))
                    return;
                _enabledExch = value;
                OnPropertyChanged(nameof(EnabledExch));
            }
        }
        private bool _isLayoutsaved;
        public bool IsLayoutsaved
        {
            get { return _isLayoutsaved; }
            set
            {
                if (_isLayoutsaved == value)
                    return;
                _isLayoutsaved = value;
                OnPropertyChanged(nameof(IsLayoutsaved));
            }
        }
        private List<String> _intervalSource;
        public List<String> IntervalSource
        {
            get { return _intervalSource; }
            set
            {
                if (Equals(_intervalSource, value))
                    return;
                _intervalSource = value;
                OnPropertyChanged(nameof(IntervalSource));
            }
        }
        private ICommand _cmdclickGetStatistics;
        public ICommand cmdClickGetStatistics
        {
            get { return _cmdclickGetStatistics; }
            set
            {
                if (Equals(_cmdclickGetStatistics, value))
                    return;
                _cmdclickGetStatistics = value;
                OnPropertyChanged(nameof(cmdClickGetStatistics));
            }
        }
        /// <summary>
        /// Bound list of rows. A load replaces its contents in arrival order, and each refresh
        /// batch is inserted at the top.
        /// </summary>
        private ObservableCollection<VWapItem> _VWapList = new ObservableCollection<VWapItem>();
        public ObservableCollection<VWapItem> VWapList
        {
            get { return _VWapList; }
            set
            {
                if (Equals(_VWapList, value))
                    return;
                _VWapList = value;
                OnPropertyChanged(nameof(VWapList));
            }
        }
        /// <summary>
        /// A plain list, so it raises no collection notifications. It gathers a load until
        /// end-of-response and also receives every refresh row, appended at its end.
        /// </summary>
        private List<VWapItem> _OneMinVWapList = new List<VWapItem>();
        public List<VWapItem> OneMinVWapList
        {
            get { return _OneMinVWapList; }
            set
            {
                if (Equals(_OneMinVWapList, value))
                    return;
                _OneMinVWapList = value;
                OnPropertyChanged(nameof(OneMinVWapList));
            }
        }
        /// <summary>
        /// Holds the current refresh batch until its end-of-response arrives.
        /// </summary>
        private List<VWapItem> tempListdata = new List<VWapItem>();
        /// <summary>
        /// EvleriaTimeStamp of every row taken by a load or a refresh, so a bar already present is
        /// skipped. A new load or an exchange change empties it.
        /// </summary>
        private List<ulong> DatesList = new List<ulong>();
        private bool _isPartial;
        public bool IsPartial
        {
            get { return _isPartial; }
            set
            {
                if (_isPartial == value)
                    return;
                _isPartial = value;
                OnPropertyChanged(nameof(IsPartial));
            }
        }
        private string _Interval;
        public string Interval
        {
            get { return _Interval; }
            set
            {
                if (string.Equals(_Interval, value, StringComparison.Ordinal))
                    return;
                _Interval = value;
                OnPropertyChanged(nameof(Interval));
            }
        }
        /// <summary>
        /// Interval actually sent by the last load. The refresh keeps requesting at that interval
        /// even after Interval changes, and it is 0 if Interval did not parse.
        /// </summary>
        int _BackupInterval = 1;
        public int BackupInterval
        {
            get { return _BackupInterval; }
            set
            {
                if (_BackupInterval == value)
                    return;
                _BackupInterval = value;
                OnPropertyChanged(nameof(BackupInterval));
            }
        }
        /// <summary>
        /// Key of the last request. SetUpdateTimer starts the timer only once this is set.
        /// </summary>
        private string _Symbol;
        public string Symbol
        {
            get { return _Symbol; }
            set
            {
                if (string.Equals(_Symbol, value, StringComparison.Ordinal))
                    return;
                _Symbol = value;
                OnPropertyChanged(nameof(Symbol));
            }
        }
        private string _SelectedSymbol;
        public string SelectedSymbol
        {
            get { return _SelectedSymbol; }
            set
            {
                if (string.Equals(_SelectedSymbol, value, StringComparison.Ordinal))
                    return;
                _SelectedSymbol = value;
                OnPropertyChanged(nameof(SelectedSymbol));
            }
        }
        public void SetTargetWin(VWapControl win)
        {
            _targetWin = win;
        }
      
        /// <summary>
        /// Puts "ALL" first and selects it; if that differs from the previous choice, the
        /// SelectedExch setter also clears the lists.
        /// </summary>
        public void LoadExchangeCombo()
        {
            string[] ExchangeList = SolriLiatores.uftActions.GetEnabledExchange();

            EnabledExch = new ObservableCollection<string>();
            EnabledExch.Add("ALL");
            foreach (string exch in ExchangeList)
            {
                EnabledExch.Add(exch);
            }
            SelectedExch = EnabledExch[0];
        }
        public void OnGetVwapHistory(ProtoBuf.IExtensible Response, bool IsEndofResp, byte[] EchoBack, byte[] Payload)
        {
            OmsProtos.TimepriceParams timepriceParams = Response as OmsProtos.TimepriceParams;
            // Invoke blocks the calling thread until the body has run on the UI dispatcher, so
            // rows join the lists one at a time in arrival order.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (IsEndofResp)
                {
                    // Only end-of-response makes the gathered rows visible, by replacing
                    // VWapList's contents with OneMinVWapList.
                    AddToList(OneMinVWapList);
                    try
                    {
                        // A null EchoBack throws here and the empty catch swallows it. Otherwise
                        // the line is logged only when the echo text is non-empty and not "TRUE";
                        // Symbol "EX|123|SYM" logs exchange EX and symbol SYM.
                        string echoback = System.Text.Encoding.ASCII.GetString(EchoBack);
                        if (!string.IsNullOrEmpty(echoback) && echoback != "TRUE")
                        {
                            var arr = Symbol.Split('|');
                            string _msg = string.Format("Response Recieved for Get VWap Info : Exch : {0}, Trading Symbol : {1}, Total Data Recieved : {2}", arr[0], arr[arr.Length - 1],
                                OneMinVWapList.Count);
                            SolriLiatores.norenApi.Noren_AddToLog(_msg, "REQUEST");
                        }
                    }
                    catch { }
                }
                else
                {
                    if (timepriceParams != null)
                    {
                        // Skips a bar whose timestamp was already taken. With no scrip selected,
                        // the bar is dropped without recording its timestamp, so a later response
                        // can still bring it.
                        if (!DatesList.Contains(timepriceParams.EvleriaTimeStamp))
                        {
                            if(_targetWin?.ScripSearchBox.GetSelectedScrip()==null)
                                return;
                            // scripData is read again for each bar, so these rows use the
                            // precision of whichever scrip is currently selected.
                            scripData = _targetWin?.ScripSearchBox.GetSelectedScrip();
                            VWapItem item = new VWapItem(timepriceParams, scripData);
                            OneMinVWapList.Add(item);
                            DatesList.Add(timepriceParams.EvleriaTimeStamp);
                        }
                    }
                }

            }));
        }
        public void OnGetVwapHistoryforSub(ProtoBuf.IExtensible Response, bool IsEndofResp, byte[] EchoBack, byte[] Payload)
        {
            OmsProtos.TimepriceParams timepriceParams = Response as OmsProtos.TimepriceParams;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
              
                try
                {
                    if (IsEndofResp)
                    {
                        // Reversing before inserting each row at index 0 keeps the batch in
                        // arrival order at the top. For example, [a,b,c] becomes [c,b,a], and
                        // inserting c, then b, then a at 0 yields a,b,c ahead of the older rows.
                        tempListdata.Reverse();

                        foreach (var item in tempListdata)
                        {
                            OneMinVWapList.Add(item);
                            VWapList.Insert(0, item);
                        }
                        tempListdata.Clear();
                    }
                    else
                    {
                        if (timepriceParams != null)
                        {
                            try
                            {
                                // The timestamp is recorded as soon as the row is buffered, which
                                // is why the tick removes the timestamps of an unfinished batch
                                // before clearing it.
                                if (!DatesList.Contains(timepriceParams.EvleriaTimeStamp))
                                {
                                    // Scaled with the stored scripData; a null value falls back to
                                    // a divisor of 100 and 2 decimals.
                                    VWapItem item = new VWapItem(timepriceParams, scripData);                                  
                                    tempListdata.Add(item);
                                    DatesList.Add(timepriceParams.EvleriaTimeStamp);
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch { }

            }));
        }
        /// <summary>
        /// Resets every list and the timestamps, requests bars at the chosen interval, and starts
        /// the refresh timer without checking Symbol. Example: "EX|123|SYM" shows as "EX  SYM",
        /// with two spaces. A key with more than two parts also sets the exchange and the search
        /// box entry, then focuses the button.
        /// </summary>
        public void SendGetVwapHistory(string sym)
        {
            Symbol = sym;
            string[] arr = null;
            try
            {
                arr = sym.Split('|');
                SelectedSymbol = arr[0] + "  " + arr[arr.Length - 1];

            }
            catch { }
            OneMinVWapList.Clear();

            DatesList.Clear();
            VWapList.Clear();

            // DateTime.Today is a local time, so this is the UTC second count of local midnight.
            long intervaldate = new DateTimeOffset(DateTime.Today).ToUnixTimeSeconds();
            int i = 0;
            // If Interval does not parse, i stays 0, and that 0 is both sent and kept as
            // BackupInterval.
            int.TryParse(Interval, out i);
            BackupInterval = i;
            ReqHandler.SendGetVwapTpHistory(sym, OnGetVwapHistory, i, false, false,intervaldate.ToString());
            VwapUpdateTimer.Start();

            if (arr?.Length > 2)
            {
                // This empties the lists and the search again only if the exchange differs from
                // the current one.
                SelectedExch = arr[0];
                _targetWin.ScripSearchBox.SetExchTrdSym(arr[0], arr[1], true);
                _targetWin.btnStatistics.Focus();
            }
        }

        /// <summary>
        /// Clears and then adds the rows one by one, so bindings see a Reset followed by one Add
        /// for each row.
        /// </summary>
        public void AddToList(List<VWapItem> vwapitems)
        {
            VWapList.Clear();
            foreach (VWapItem item in vwapitems)
            {
                VWapList.Add(item);
            }
        }
    }
}
