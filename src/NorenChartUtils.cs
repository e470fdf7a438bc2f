/*
 * Shared conversions for chart data: protobuf-net serialization to and from byte arrays,
 * Unix-second timestamps to India Standard Time, and raw integer prices to decimal prices. The
 * serialization and date helpers swallow exceptions and return null, default(T) or DateTime's
 * default value instead, so callers must test the result rather than catch.
 */
using System;
using System.Windows;

using OmsProtos;
using NorenPlugin;


namespace SolriLia
{
    internal static class NorenChartUtils
    {
        /// <summary>
        /// The Unspecified kind lets ConvertTimeFromUtc accept the derived values as UTC.
        /// </summary>
        public static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
        public static TimeZoneInfo INDIAN_ZONE = TimeZoneInfo.FindSystemTimeZoneById("India Standard Time");

        public static byte[] ProtoSerialize<T>(T record) where T : class
        {
            if (null == record) return null;

            try
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    ProtoBuf.Serializer.Serialize(stream, record);
                    return stream.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static T ProtoDeSerializer<T>(byte[] record)
        {
            try
            {
                using (var stream = new System.IO.MemoryStream(record))
                {
                    // A null array makes the MemoryStream constructor throw, and the catch turns
                    // that into default(T).
                    return (T)Convert.ChangeType(ProtoBuf.Serializer.Deserialize<T>(stream), typeof(T));
                }
            }
            catch (Exception)
            {
                return default(T);
            }

        }
        public static DateTime FromUnixTime(long unixTime)
        {
            return epoch.AddSeconds(unixTime);
        }

        public static DateTime GetDate(long lValue)
        {
            DateTime strDate = new DateTime();
            try
            {
                // Example: 0 gives 1970-01-01 05:30, since IST is five and a half hours ahead of
                // UTC. If conversion throws, strDate keeps DateTime's default value.
                strDate = TimeZoneInfo.ConvertTimeFromUtc(NorenChartUtils.FromUnixTime(lValue), INDIAN_ZONE);

            }
            catch (Exception)
            {

            }

            return strDate;
        }

        /// <summary>
        /// Divides the raw price by ten to the precision times multiplier and rounds the result to
        /// the precision's digits. Without scrip info, 12345 becomes 123.45. Zero returns early,
        /// before any division.
        /// </summary>
        public static double ConvertPaisaToRupees(long lPrice, OmsProtos.Scripupdate scripInfo)
        {
            double dPrecision = 100;
            double dMultiplier = 1;
            int iFmtPrecision = 2;

            if (lPrice == 0) return 0;
            if (null != scripInfo)
            {
                dPrecision = Math.Pow(10, scripInfo.PricePrecision);
                dMultiplier = scripInfo.Multiplier;

                iFmtPrecision = scripInfo.PricePrecision;
            }

            // With PricePrecision 4 and Multiplier 1, 1234567 becomes 123.4567. Rounding uses the
            // same digit count as the divisor.
            return decimal.ToDouble(Math.Round(Convert.ToDecimal(lPrice / (dPrecision * dMultiplier)), iFmtPrecision));


        }
    }
}
