// Stand-in for the terminal's request API: it keeps each reply handler by request name and answers
// the time-price history request ("whiTPHsty") from the one-minute bar data; the log goes to the
// console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorenPlugin;
using OmsProtos;

namespace Terminal
{
    public class TerminalNorenApi : INorenApi
    {
        static readonly TimeZoneInfo IndiaZone = TimeZoneInfo.FindSystemTimeZoneById("India Standard Time");
        readonly IUFTActions actions;
        readonly Dictionary<string, INorenApiResponse> handlers = new Dictionary<string, INorenApiResponse>();

        public TerminalNorenApi(IUFTActions actions)
        {
            this.actions = actions;
        }

        public string GetRequestEndPoint() { return "request"; }
        public string GetFeedEndPoint() { return "feed"; }

        public void Noren_AddToLog(string msg, string category)
        {
            Console.WriteLine("[" + category + "] " + msg);
        }

        public void NorenApi_RegisterRequest(string reqName, INorenApiResponse handler, string endPoint)
        {
            lock (handlers)
                handlers[reqName] = handler;
        }

        public void NorenApi_AddSubscription(string desc, string endPoint, string[] parameters, INorenApiSubscription subscription)
        {
            Noren_AddToLog(desc + " is not served here: " + string.Join("|", parameters), "Error");
        }

        /// <summary>
        /// Answers off the caller's thread, as the terminal does: each bar, newest first, then the
        /// end of the response, each with the request's echo-back.
        /// </summary>
        public void NorenApi_SendRequest(string logMsg, string endPoint, string reqName, byte[] payload, byte[] echoBack)
        {
            if (!string.IsNullOrEmpty(logMsg))
                Noren_AddToLog(logMsg, "REQUEST");
            INorenApiResponse handler;
            lock (handlers)
                handlers.TryGetValue(reqName, out handler);
            if (reqName != "whiTPHsty" || handler == null)
            {
                Noren_AddToLog("No answer for request " + reqName, "Error");
                return;
            }
            KeyFields keys;
            using (var stream = new MemoryStream(payload))
                keys = ProtoBuf.Serializer.Deserialize<KeyFields>(stream);
            Task.Run(() =>
            {
                foreach (TimepriceParams bar in History(keys.Keys[0], keys.Keys[1], int.Parse(keys.Keys[2]), long.Parse(keys.Keys[3])))
                {
                    using (var stream = new MemoryStream())
                    {
                        ProtoBuf.Serializer.Serialize(stream, bar);
                        handler.OnMessage(stream.ToArray(), false, echoBack);
                    }
                }
                handler.OnMessage(null, true, echoBack);
            });
        }

        /// <summary>
        /// Bars of interval minutes from start on, newest first: each day from the start's day to
        /// today gets the token's one-minute bars, taken interval at a time, with the day's
        /// cumulative volume and running VWAP. Prices are scaled by PricePrecision x Multiplier.
        /// </summary>
        List<TimepriceParams> History(string exch, string token, int interval, long start)
        {
            ScripData scrip = actions.GetScripInfoFrmToken(exch, token);
            double scale = scrip == null ? 100 : scrip.PricePrecision * scrip.Multiplier;
            List<MinuteBar> minutes = MinuteBar.ForToken(token);
            interval = Math.Max(1, interval);
            var bars = new List<TimepriceParams>();
            DateTime today = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, IndiaZone).Date;
            for (DateTime day = TimeZoneInfo.ConvertTimeFromUtc(DateTimeOffset.FromUnixTimeSeconds(start).UtcDateTime, IndiaZone).Date; day <= today; day = day.AddDays(1))
            {
                long dayVolume = 0;
                double dayValue = 0;
                for (int i = 0; i < minutes.Count; i += interval)
                {
                    List<MinuteBar> chunk = minutes.Skip(i).Take(interval).ToList();
                    long volume = chunk.Sum(m => m.Volume);
                    dayVolume += volume;
                    dayValue += chunk.Sum(m => (m.High + m.Low + m.Close) / 3 * m.Volume);
                    long time = new DateTimeOffset(day + chunk[0].Time, IndiaZone.BaseUtcOffset).ToUnixTimeSeconds();
                    if (time < start)
                        continue;
                    bars.Add(new TimepriceParams
                    {
                        ExchSeg = exch,
                        Token = token,
                        IntervalMinute = interval.ToString(),
                        EvleriaTimeStamp = (ulong)time,
                        OpenRate = (long)Math.Round(chunk[0].Open * scale),
                        HighRate = (long)Math.Round(chunk.Max(m => m.High) * scale),
                        LowRate = (long)Math.Round(chunk.Min(m => m.Low) * scale),
                        CloseRate = (long)Math.Round(chunk[chunk.Count - 1].Close * scale),
                        VwapValue = (long)Math.Round(dayValue / dayVolume * scale),
                        DifferentialVolume = volume,
                        CumulativeVolume = dayVolume,
                    });
                }
            }
            bars.Reverse();
            return bars;
        }
    }
}
