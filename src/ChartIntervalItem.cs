using System;
using DevExpress.Xpf.Charts;

namespace SolriLia
{
    /// <summary>
    /// One entry of the chart's interval list, for example "5 minutes" is 5 of Minute.
    /// </summary>
    public class ChartIntervalItem
    {
        public string Caption { get; set; }
        public DateTimeMeasureUnit MeasureUnit { get; set; }
        public int MeasureUnitMultiplier { get; set; }
    }

    public static class DateTimeHelper
    {
        /// <summary>
        /// The span of count intervals. For example, 180 intervals of "5 minutes" is 900 minutes.
        /// </summary>
        public static TimeSpan ConvertInterval(ChartIntervalItem interval, int count)
        {
            int units = interval.MeasureUnitMultiplier * count;
            switch (interval.MeasureUnit)
            {
                case DateTimeMeasureUnit.Hour:
                    return TimeSpan.FromHours(units);
                case DateTimeMeasureUnit.Day:
                    return TimeSpan.FromDays(units);
                default:
                    return TimeSpan.FromMinutes(units);
            }
        }
    }

    public static class NorenChartConstants
    {
        public const string UFT_FILE_PLUGIN_LAYOUTS = "PluginLayouts.xml";
    }
}
