/*
 * Checks that VWapItem turns one time-price bar into display text: date and time from
 * EvleriaTimeStamp in India time, and rates divided by the scrip's PricePrecision × Multiplier
 * with PreciPoints decimals, or by 100 with two decimals when there is no scrip. Each test sets
 * CurrentCulture first, since the expected strings depend on it.
 */
using System.Globalization;
using NorenPlugin;
using OmsProtos;
using Xunit;

namespace SolriLia.Tests
{
    public class VWapItemTests
    {
        static TimepriceParams Bar()
        {
            // 2025-12-14 03:45 UTC is 09:15 in India.
            return new TimepriceParams { EvleriaTimeStamp = 1765683900, OpenRate = 2500750, HighRate = 2504000, LowRate = 2499000, CloseRate = 2502500, VwapValue = 2501250, DifferentialVolume = 40, CumulativeVolume = 900, CumulativeOi = 7 };
        }

        [Fact]
        public void RowIsScaledByTheScripsPrecision()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            // Scale 1000 × 2 = 2000: OpenRate 2500750 / 2000 = 1250.375 and VwapValue 2501250 /
            // 2000 = 1250.625, shown with three decimals.
            var row = new VWapItem(Bar(), new ScripData { PricePrecision = 1000, Multiplier = 2, PreciPoints = 3 });

            Assert.Equal("12/14/2025", row.Date);
            Assert.Equal("09:15:00", row.Time);
            Assert.Equal("1,250.375", row.OpenRateStr);
            Assert.Equal("1,252.000", row.HighRateStr);
            Assert.Equal("1,249.500", row.LowRateStr);
            Assert.Equal("1,251.250", row.CloseRateStr);
            Assert.Equal("1,250.625", row.VwapValueStr);
            Assert.Equal(900, row.CumulativeVolume);
        }

        [Fact]
        public void RowWithoutScripIsInPaisa()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            var row = new VWapItem(Bar(), null);

            Assert.Equal("25,007.50", row.OpenRateStr);
            Assert.Equal("25,012.50", row.VwapValueStr);
        }

        [Fact]
        public void AfternoonRowKeepsTheTwelveHourDesignator()
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            TimepriceParams bar = Bar();
            // Six hours on moves the bar from 09:15 to 15:15 on the same day, which en-US shows
            // with a PM designator.
            bar.EvleriaTimeStamp += 6 * 3600;

            var row = new VWapItem(bar, null);

            Assert.Equal("12/14/2025", row.Date);
            Assert.Equal(new System.DateTime(2025, 12, 14, 15, 15, 0).ToLongTimeString(), row.Time);
            Assert.EndsWith("PM", row.Time);
        }
    }
}
