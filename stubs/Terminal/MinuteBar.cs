// Part of the terminal's stand-in services: the one-minute bars of minute_bars.csv, with prices in
// rupees and times of day in India time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Terminal
{
    public class MinuteBar
    {
        static readonly string[][] rows = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "minute_bars.csv"))
            .Skip(1).Where(line => line.Length > 0).Select(line => line.Split(',')).ToArray();

        public TimeSpan Time;
        public double Open, High, Low, Close;
        public long Volume;

        public static List<MinuteBar> ForToken(string token)
        {
            return rows.Where(f => f[0] == token).Select(f => new MinuteBar
            {
                Time = TimeSpan.Parse(f[1], CultureInfo.InvariantCulture),
                Open = double.Parse(f[2], CultureInfo.InvariantCulture),
                High = double.Parse(f[3], CultureInfo.InvariantCulture),
                Low = double.Parse(f[4], CultureInfo.InvariantCulture),
                Close = double.Parse(f[5], CultureInfo.InvariantCulture),
                Volume = long.Parse(f[6], CultureInfo.InvariantCulture),
            }).ToList();
        }
    }
}
