// Stand-in for the terminal's actions and scrip database: a small scrip table, a market watch
// that replays the one-minute bar data as ticks, message boxes and an app-data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NorenPlugin;

namespace Terminal
{
    public class TerminalActions : IUFTActions, IUFTDb
    {
        readonly List<ScripData> scrips = new List<ScripData>
        {
            new ScripData { Exchange = "NSE", Token = "1001", TradingSymbol = "ALPHA-EQ", CompanyName = "Alpha Industries", PricePrecision = 100, Multiplier = 1, PreciPoints = 2 },
            new ScripData { Exchange = "NSE", Token = "1002", TradingSymbol = "BETA-EQ", CompanyName = "Beta Motors", PricePrecision = 100, Multiplier = 1, PreciPoints = 2 },
            new ScripData { Exchange = "CDS", Token = "2001", TradingSymbol = "USDINR26DECFUT", CompanyName = "US Dollar Indian Rupee", PricePrecision = 10000000, Multiplier = 1, PreciPoints = 4 },
        };
        readonly Dictionary<string, Watch> watches = new Dictionary<string, Watch>();
        readonly DispatcherTimer watchTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

        class Watch
        {
            public Action<MwItem> OnUpdate;
            public List<MinuteBar> Bars;
            public int Next;
        }

        public TerminalActions()
        {
            watchTimer.Tick += (s, e) => SendTicks();
        }

        public IEnumerable<ScripData> GetScrips() { return scrips; }

        public ScripData GetScripInfoFrmToken(string exch, string token)
        {
            return scrips.FirstOrDefault(s => s.Exchange == exch && s.Token == token);
        }

        public string[] GetEnabledExchange() { return scrips.Select(s => s.Exchange).Distinct().ToArray(); }

        /// <summary>
        /// Each watch gets the closes and volumes of its scrip's one-minute bars in turn, one tick
        /// every two seconds, until it is removed. A second watch of the same owner on the same
        /// scrip replaces the first.
        /// </summary>
        public void AddWatchFromPlugin(Action<MwItem> onUpdate, string exch, string token, int owner)
        {
            watches[exch + "|" + token + "|" + owner] = new Watch { OnUpdate = onUpdate, Bars = MinuteBar.ForToken(token) };
            watchTimer.Start();
        }

        public void RemoveWatchFromPlugin(Action<MwItem> onUpdate, string exch, string token, int owner)
        {
            watches.Remove(exch + "|" + token + "|" + owner);
            if (watches.Count == 0)
                watchTimer.Stop();
        }

        void SendTicks()
        {
            foreach (Watch watch in watches.Values.Where(w => w.Bars.Count > 0).ToList())
            {
                MinuteBar bar = watch.Bars[watch.Next++ % watch.Bars.Count];
                watch.OnUpdate(new MwItem { LTP = bar.Close, LTQ = bar.Volume / 10 });
            }
        }

        public void ShowMessageBox(Window owner, string caption, string message, ApiConstants.IconType icon)
        {
            MessageBoxImage image = icon == ApiConstants.IconType.Error ? MessageBoxImage.Error
                : icon == ApiConstants.IconType.Warning ? MessageBoxImage.Warning : MessageBoxImage.Information;
            if (owner != null)
                MessageBox.Show(owner, message, caption, MessageBoxButton.OK, image);
            else
                MessageBox.Show(message, caption, MessageBoxButton.OK, image);
        }

        public void NPlugShow_DebugMessage(Exception ex) { Console.Error.WriteLine(ex); }

        /// <summary>
        /// Shows the view the plug-in asked for and the order entry parameters it handed on.
        /// </summary>
        public void RequestNavigate(string caption, string target, PluginParameters param)
        {
            string text = caption + " (" + target + ")";
            foreach (string key in new[] { "Symbol", "Price", "IsBuy" })
                if (param.TryGetValue(key, out object value))
                    text += Environment.NewLine + key + ": " + value;
            MessageBox.Show(text, "Navigate");
        }

        public string GetApplicationAppDataPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolriLiaTerminal");
        }
    }
}
