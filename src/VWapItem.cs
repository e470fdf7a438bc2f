/*
 * Builds one display row for a VWAP bar from a TimepriceParams message. The row holds the bar's
 * time (split into date and time text), its interval, open interest and volume counts, and OHLC
 * and VWAP rates scaled down by the scrip's price precision. Each property raises a change
 * notification only when its value changes, and each rate also notifies its formatted twin, so
 * bound text refreshes with the number. The twins render with PreciPoints decimals; the
 * constructor sets PreciPoints after the rates, and changing it renotifies all five twins. The
 * view model compares Timestamp with its own timestamps and uses it to build refresh requests.
 */
using System;
using System.Windows;
using NorenPlugin;

namespace SolriLia
{
    public class VWapItem : ObservableObject
    {
        string _intervalMinute;
        long _cumulativeOi = 0;
        long _differentialOi = 0;
        long _cumulativeVolume = 0;
        long _differentialVolume = 0;
        string _date;
        string _time;
        double _lowRate = 0;
        double _highRate = 0;
        double _closeRate = 0;
        double _openRate = 0;
        double _vwapValue = 0;
        /// <summary>
        /// Decimal count for the formatted rates. It stays 0 until the constructor sets it, so the
        /// twins format with N0 if construction fails before that point.
        /// </summary>
        int _preciPoints;
        string _token;
        string _exchSeg;
        ulong _evleriaNsecs = 0;
        DateTime _timestamp;

        /// <summary>
        /// Everything runs inside one try with an empty catch, so a failure part way leaves the
        /// properties set so far and defaults for the rest. Example: if the formatted date has no
        /// whitespace, sArray[1] throws after Timestamp and Date are set, and Time, the counts and
        /// all rates stay null or 0. A null message leaves every property at its default.
        /// </summary>
        public VWapItem(OmsProtos.TimepriceParams timepriceParams, ScripData scripData)
        {
            try
            {
                // The split below uses DateTime.ToString with the current culture, so the Date and
                // Time strings follow the user's regional format.
                DateTime dt = NorenChartUtils.GetDate((long)timepriceParams.EvleriaTimeStamp);
                // Splits the culture-formatted date/time at its first whitespace. Index 0 becomes
                // Date and index 1, the rest, becomes Time, so a 12-hour clock keeps its AM/PM.
                string[] sArray = dt.ToString().Split((char[])null, 2);

                // This is the divisor for every rate below: 100 when no scrip is given, else
                // PricePrecision times Multiplier. Example: a raw VwapValue of 250075 divided by
                // 100 gives 2500.75.
                double chartDataPriceprecision = scripData == null ? 100 : scripData.PricePrecision * scripData.Multiplier;

                // Timestamp keeps the full DateTime for comparisons, while Date and Time are
                // display strings only.
                Timestamp = dt;
                this.Date = sArray[0];
                this.Time = sArray[1];
                this.IntervalMinute = timepriceParams.IntervalMinute;
                // Open interest and volume counts are copied as they arrive; only the rates are
                // scaled.
                this.CumulativeOi = timepriceParams.CumulativeOi;
                this.DifferentialOi = timepriceParams.DifferentialOi;
                this.CumulativeVolume = timepriceParams.CumulativeVolume;
                this.DifferentialVolume = timepriceParams.DifferentialVolume;
                this.LowRate = timepriceParams.LowRate / chartDataPriceprecision;
                this.HighRate = timepriceParams.HighRate / chartDataPriceprecision;
                this.CloseRate = timepriceParams.CloseRate / chartDataPriceprecision;
                this.OpenRate = timepriceParams.OpenRate / chartDataPriceprecision;
                this.VwapValue = timepriceParams.VwapValue / chartDataPriceprecision;
                this.Token = timepriceParams.Token;
                this.ExchSeg = timepriceParams.ExchSeg;
                this.EvleriaNsecs = timepriceParams.EvleriaNsecs;
                try
                {
                    // A missing scrip and a throwing PreciPoints getter both fall back to 2
                    // decimals. Because this runs after the rates are set, any value other than 0
                    // renotifies every formatted rate once.
                    if (scripData != null)
                        PreciPoints = scripData.PreciPoints;
                    else
                        PreciPoints = 2;
                }
                catch
                {
                    PreciPoints = 2;
                }
            }
            catch { }
        }
       

        public string IntervalMinute
        {
            get { return _intervalMinute; }
            set
            {
                // Ordinal comparison treats strings that differ only in case as different values,
                // so such a change notifies.
                if (string.Equals(_intervalMinute, value, StringComparison.Ordinal))
                    return;
                _intervalMinute = value;
                this.OnPropertyChanged(nameof(IntervalMinute));
            }
        }
        public long CumulativeOi
        {
            get { return _cumulativeOi; }
            set
            {
                if (_cumulativeOi == value)
                    return;
                _cumulativeOi = value;
                this.OnPropertyChanged(nameof(CumulativeOi));
            }
        }
        public long DifferentialOi
        {
            get { return _differentialOi; }
            set
            {
                if (_differentialOi == value)
                    return;
                _differentialOi = value;
                this.OnPropertyChanged(nameof(DifferentialOi));
            }
        }
        public long CumulativeVolume
        {
            get { return _cumulativeVolume; }
            set
            {
                if (_cumulativeVolume == value)
                    return;
                _cumulativeVolume = value;
                this.OnPropertyChanged(nameof(CumulativeVolume));
            }
        }
        public long DifferentialVolume
        {
            get { return _differentialVolume; }
            set
            {
                if (_differentialVolume == value)
                    return;
                _differentialVolume = value;
                this.OnPropertyChanged(nameof(DifferentialVolume));
            }
        }
        public string Date
        {
            get { return _date; }
            set
            {
                if (string.Equals(_date, value, StringComparison.Ordinal))
                    return;
                _date = value;
                this.OnPropertyChanged(nameof(Date));
            }
        }
        public string Time
        {
            get { return _time; }
            set
            {
                if (string.Equals(_time, value, StringComparison.Ordinal))
                    return;
                _time = value;
                this.OnPropertyChanged(nameof(Time));
            }
        }
        public double LowRate
        {
            get { return _lowRate; }
            set
            {
                if (_lowRate == value)
                    return;
                _lowRate = value;
                // LowRateStr has no field of its own, so its notification has to be raised here
                // whenever the rate changes; the other rate setters follow the same pattern.
                this.OnPropertyChanged(nameof(LowRateStr));
                this.OnPropertyChanged(nameof(LowRate));
            }
        }

        public double HighRate
        {
            get { return _highRate; }
            set
            {
                if (_highRate == value)
                    return;
                _highRate = value;
                this.OnPropertyChanged(nameof(HighRateStr));
                this.OnPropertyChanged(nameof(HighRate));
            }
        }
        public double CloseRate
        {
            get { return _closeRate; }
            set
            {
                if (_closeRate == value)
                    return;
                _closeRate = value;
                this.OnPropertyChanged(nameof(CloseRateStr));
                this.OnPropertyChanged(nameof(CloseRate));
            }
        }
        public double OpenRate
        {
            get { return _openRate; }
            set
            {
                if (_openRate == value)
                    return;
                _openRate = value;
                this.OnPropertyChanged(nameof(OpenRateStr));
                this.OnPropertyChanged(nameof(OpenRate));
            }
        }
        public double VwapValue
        {
            get { return _vwapValue; }
            set
            {
                if (_vwapValue == value)
                    return;
                _vwapValue = value;
                this.OnPropertyChanged(nameof(VwapValueStr));
                this.OnPropertyChanged(nameof(VwapValue));
            }
        }
        public int PreciPoints
        {
            get { return _preciPoints; }
            set
            {
                if (_preciPoints == value)
                    return;
                _preciPoints = value;
                // All five formatted rates depend on this value, so each is renotified. A new rate
                // property with a formatted twin would need its own line here.
                this.OnPropertyChanged(nameof(VwapValueStr));
                this.OnPropertyChanged(nameof(OpenRateStr));
                this.OnPropertyChanged(nameof(HighRateStr));
                this.OnPropertyChanged(nameof(LowRateStr));
                this.OnPropertyChanged(nameof(CloseRateStr));
                this.OnPropertyChanged(nameof(PreciPoints));
            }
        }

        public string VwapValueStr
        {
            get
            {
                // Builds a format such as {0:N2} from the absolute decimal count, with
                // current-culture separators. Example: VwapValue 2500.75 with PreciPoints 2 gives
                // "2,500.75" under en-US, with 0 gives "2,501", and with -2 is formatted as N2.
                return string.Format("{0:N" + Math.Abs(PreciPoints) + "}", VwapValue);
            }
        }
        public string OpenRateStr
        {
            get
            {
                return string.Format("{0:N" + Math.Abs(PreciPoints) + "}", OpenRate);
            }
        }
        public string HighRateStr
        {
            get
            {
                return string.Format("{0:N" + Math.Abs(PreciPoints) + "}", HighRate);
            }
        }
        public string LowRateStr
        {
            get
            {
                return string.Format("{0:N" + Math.Abs(PreciPoints) + "}", LowRate);
            }
        }
        public string CloseRateStr
        {
            get
            {
                return string.Format("{0:N" + Math.Abs(PreciPoints) + "}", CloseRate);
            }
        }
        public string Token
        {
            get { return _token; }
            set
            {
                if (string.Equals(_token, value, StringComparison.Ordinal))
                    return;
                _token = value;
                this.OnPropertyChanged(nameof(Token));
            }
        }
        public string ExchSeg
        {
            get { return _exchSeg; }
            set
            {
                if (string.Equals(_exchSeg, value, StringComparison.Ordinal))
                    return;
                _exchSeg = value;
                this.OnPropertyChanged(nameof(ExchSeg));
            }
        }

        public ulong EvleriaNsecs
        {
            get { return _evleriaNsecs; }
            set
            {
                if (_evleriaNsecs == value)
                    return;
                _evleriaNsecs = value;
                this.OnPropertyChanged(nameof(EvleriaNsecs));
            }
        }
        /// <summary>
        /// Holds the bar time from GetDate. The view model matches it against its DatesList entries
        /// and adds a minute to the first row's value to form the start of the next refresh.
        /// </summary>
        public DateTime Timestamp
        {
            get { return _timestamp; }
            set
            {
                if (DateTime.Equals(_timestamp, value))
                    return;
                _timestamp = value;
                this.OnPropertyChanged(nameof(Timestamp));
            }
        }    
    }
}
