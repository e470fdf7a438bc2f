/*
 * Holds one price bar (open, high, low, close, price, volume and date) that raises a change
 * notification only for values that actually change, and derives a half-transparent volume colour
 * from the bar's direction. A bar is filled in one of three ways: from text fields parsed with the
 * invariant culture, by copying another bar, or from a TimepriceParams message whose integer rates
 * are scaled down by the scrip's price precision. Each fill path ends in UpdateVolumeColor,
 * because the Open and Close setters do not recompute the colour. TransactionData is a plain
 * record of one side's volume at a price, with no notifications.
 */
using NorenPlugin;
using System;
using System.Globalization;

using System.Windows.Media;

namespace SolriLia
{
    public class ChartData : ObservableObject
    {
        /// <summary>
        /// Divisor for raw integer rates. It is 100 until Assign with TimepriceParams replaces it
        /// with PricePrecision times Multiplier; the other constructors and Assign(ChartData) leave
        /// it alone, so a copied bar keeps 100.
        /// </summary>
        public double priceprecision=100;
        public ChartData()
        {
        }

        /// <summary>
        /// Takes every bar value and recomputes the volume colour through Assign; the source's
        /// priceprecision is not carried over.
        /// </summary>
        public ChartData(ChartData data)
        {
            this.Assign(data);
        }

        /// <summary>
        /// Each field is parsed independently, with the server's dot as the decimal separator
        /// whatever the regional settings. Unparsable text leaves that value at 0 or the default
        /// date, so the bar may be partial.
        /// </summary>
        public ChartData(ChartDataItem item)
        {
            double num;
            if (double.TryParse(item.into, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                this.Open = num;
            if (double.TryParse(item.inth, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                this.High = num;
            if (double.TryParse(item.intl, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                this.Low = num;
            if (double.TryParse(item.intc, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
            {
                // A parsed close also sets Price, so Price mirrors the closing value; when the
                // close text does not parse, both stay at 0.
                this.Close = num;
                this.Price = num;
            }
            if (double.TryParse(item.intv, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                this.Volume = (long)num;
            long result;
            // ssboe is parsed as an integer in the current culture, so fractional or empty text
            // leaves Date at DateTime's default value.
            if (long.TryParse(item.ssboe, out result))
                this.Date = NorenChartUtils.GetDate(result);
            this.UpdateVolumeColor();
        }

        /// <summary>
        /// Copies through the setters, so only values that differ raise notifications, then
        /// recomputes the colour rather than copying it.
        /// </summary>
        public void Assign(ChartData data)
        {
            this.Date = data.Date;
            this.Price = data.Price;
            this.Open = data.Open;
            this.Close = data.Close;
            this.High = data.High;
            this.Low = data.Low;
            this.Volume = data.Volume;
            this.UpdateVolumeColor();
        }
        public void Assign(OmsProtos.TimepriceParams timepriceParams, ScripData scripData)
        {
            // A missing scrip falls back to 100. Example: PricePrecision 100 and Multiplier 1 give
            // 100, so a raw OpenRate of 12345 becomes 123.45.
            priceprecision = scripData == null? 100: scripData.PricePrecision * scripData.Multiplier;
            this.Open = timepriceParams.OpenRate;
            this.Open /= priceprecision;
            this.High = timepriceParams.HighRate;
            this.High /= priceprecision;
            this.Low = timepriceParams.LowRate;
            this.Low /= priceprecision;
            this.Close = timepriceParams.CloseRate;
            this.Close /= priceprecision;
            // Price takes the already scaled Close, so this must follow the division above.
            this.Price = Close;
            this.Volume = timepriceParams.DifferentialVolume;
            this.Date = NorenChartUtils.GetDate((long)timepriceParams.EvleriaTimeStamp);
            this.UpdateVolumeColor();
        }

       
        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (DateTime.Equals(_date, value))
                    return;
                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }
        private double _price;
        public double Price
        {
            get { return _price; }
            set
            {
                // Returning early on an equal value keeps bindings from seeing a no-op; NaN never
                // equals itself, so assigning NaN notifies every time.
                if (_price == value)
                    return;
                _price = value;
                OnPropertyChanged(nameof(Price));
            }
        }
        private double _open;
        public double Open
        {
            get { return _open; }
            set
            {
                if (_open == value)
                    return;
                _open = value;
                OnPropertyChanged(nameof(Open));
            }
        }
        private double _close;
        public double Close
        {
            get { return _close; }
            set
            {
                if (_close == value)
                    return;
                _close = value;
                OnPropertyChanged(nameof(Close));
            }
        }
        private double _high;
        public double High
        {
            get { return _high; }
            set
            {
                if (_high == value)
                    return;
                _high = value;
                OnPropertyChanged(nameof(High));
            }
        }
        private double _low;
        public double Low
        {
            get { return _low; }
            set
            {
                if (_low == value)
                    return;
                _low = value;
                OnPropertyChanged(nameof(Low));
            }
        }
        private long _volume;
        public long Volume
        {
            get { return _volume; }
            set
            {
                if (_volume == value)
                    return;
                _volume = value;
                OnPropertyChanged(nameof(Volume));
            }
        }
        private Color _volumeColor;
        public Color VolumeColor
        {
            get { return _volumeColor; }
            set
            {
                if (Color.Equals(_volumeColor, value))
                    return;
                _volumeColor = value;
                OnPropertyChanged(nameof(VolumeColor));
            }
        }

        public void UpdateVolumeColor()
        {
            // A bar whose Close equals its Open counts as up. Alpha 127 of 255 makes either colour
            // about half transparent, green for up and red for down.
            if (this.Close >= this.Open)
            {
                this.VolumeColor = Color.FromArgb(127, 80, 205, 80);
            }
            else
            {
                this.VolumeColor = Color.FromArgb(127, 255, 0, 0);
            }
        }
    }

    /// <summary>
    /// One side's volume at a price. Volume and Price may be changed later, but the side is fixed
    /// at construction, and nothing here raises change notifications.
    /// </summary>
    public class TransactionData
    {
        string transactionType;
        int volume;
        double price;
        public TransactionData(string transactionType, int volume, double price)
        {
            this.volume = volume;
            this.price = price;
            this.transactionType = transactionType;
        }

        public int Ask
        {
            // Compares with case-sensitive equality, so a type of "ask" yields 0 from both Ask and
            // Bid while Volume still returns the stored count.
            get { if (transactionType != "Ask") return 0; else return volume; }
        }

        public int Bid
        {
            get { if (transactionType != "Bid") return 0; else return volume; }
        }

        public int Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        public double Price
        {
            get { return price; }
            set { price = value; }
        }

        public string TransactionType
        {
            get
            {
                return transactionType;
            }
        }
    }
}
