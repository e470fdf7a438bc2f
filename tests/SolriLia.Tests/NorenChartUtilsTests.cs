/*
 * Covers NorenChartUtils' protobuf round trip and null handling, its Unix-seconds-to-India-time
 * conversion and its scaled price conversion, and DateTimeHelper.ConvertInterval, which multiplies
 * one chart interval by a count.
 */
using System;
using DevExpress.Xpf.Charts;
using OmsProtos;
using SolriLia;
using Xunit;

namespace SolriLia.Tests
{
    public class NorenChartUtilsTests
    {
        [Fact]
        public void ProtoRoundTripGivesTheKeysBack()
        {
            var keys = new KeyFields();
            // The keys follow the order TerminalNorenApi reads for the history request: exchange,
            // token, interval minutes, start in Unix seconds.
            keys.Keys.AddRange(new[] { "NSE", "1001", "5", "1765683000" });

            KeyFields back = NorenChartUtils.ProtoDeSerializer<KeyFields>(NorenChartUtils.ProtoSerialize(keys));

            Assert.Equal(keys.Keys, back.Keys);
        }

        [Fact]
        public void NullInputsGiveNullAndDefault()
        {
            Assert.Null(NorenChartUtils.ProtoSerialize<KeyFields>(null));
            Assert.Null(NorenChartUtils.ProtoDeSerializer<KeyFields>(null));
        }

        [Fact]
        public void GetDateIsIndiaTime()
        {
            // Unix second 0 is midnight UTC on 1 January 1970; India is five and a half hours
            // ahead, hence 05:30.
            Assert.Equal(new DateTime(1970, 1, 1, 5, 30, 0), NorenChartUtils.GetDate(0));
        }

        [Fact]
        public void PaisaWithoutScripInfoAreDividedByHundred()
        {
            Assert.Equal(123.45, NorenChartUtils.ConvertPaisaToRupees(12345, null));
            Assert.Equal(0, NorenChartUtils.ConvertPaisaToRupees(0, null));
        }

        [Fact]
        public void PaisaWithScripInfoAreDividedByTenToThePrecision()
        {
            // PricePrecision counts decimal places here: 2 gives 12345 / 10^2 = 123.45 and 0 gives
            // 12345 / 1; Multiplier stays 1 so only the precision varies.
            Assert.Equal(123.45, NorenChartUtils.ConvertPaisaToRupees(12345, new Scripupdate { PricePrecision = 2, Multiplier = 1 }));
            Assert.Equal(12345, NorenChartUtils.ConvertPaisaToRupees(12345, new Scripupdate { PricePrecision = 0, Multiplier = 1 }));
        }
    }

    public class DateTimeHelperTests
    {
        [Fact]
        public void ConvertIntervalSpansTheCountOfIntervals()
        {
            // Each span is multiplier × count of the unit: 5 × 180 = 900 minutes, 2 × 180 = 360
            // hours, 1 × 180 = 180 days.
            Assert.Equal(TimeSpan.FromMinutes(900), DateTimeHelper.ConvertInterval(Interval(DateTimeMeasureUnit.Minute, 5), 180));
            Assert.Equal(TimeSpan.FromHours(360), DateTimeHelper.ConvertInterval(Interval(DateTimeMeasureUnit.Hour, 2), 180));
            Assert.Equal(TimeSpan.FromDays(180), DateTimeHelper.ConvertInterval(Interval(DateTimeMeasureUnit.Day, 1), 180));
        }

        static ChartIntervalItem Interval(DateTimeMeasureUnit unit, int multiplier)
        {
            return new ChartIntervalItem { Caption = "any", MeasureUnit = unit, MeasureUnitMultiplier = multiplier };
        }
    }
}
