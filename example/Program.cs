using System;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using EodChart;
using NorenPlugin;
using Terminal;

namespace SolriLia.Example
{
    /// <summary>
    /// Does the terminal's part: starts the end-of-day server stand-in on the port of
    /// EOD_CHART_ENDPOINT, composes the plug-ins of SolriLia.dll with MEF, hands each its
    /// services and the symbol (the first argument, else the first scrip of the table), calls
    /// GetPlugger() and shows the view in a window of its own.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var eodServer = new EodChartServer(Path.Combine(folder, "eod_bars.csv"), new Uri(ConfigurationManager.AppSettings["EOD_CHART_ENDPOINT"]).Port);
            eodServer.Start();

            var terminal = new TerminalActions();
            var api = new TerminalNorenApi(terminal);
            ScripData first = terminal.GetScrips().First();
            string symbol = args.Length > 0 ? args[0] : first.Exchange + "|" + first.Token + "|" + first.TradingSymbol;

            var container = new CompositionContainer(new AssemblyCatalog(Path.Combine(folder, "SolriLia.dll")));
            int openWindows = 0;
            foreach (IUFTPlugin plugin in container.GetExportedValues<IUFTPlugin>())
            {
                plugin.args = new PluginParameters();
                plugin.args.Add("Symbol", symbol);
                plugin.uftActions = terminal;
                plugin.GetNorenApi = api;
                plugin.uftDb = terminal;
                object view = plugin.GetPlugger();
                var dockWindow = view as UFT_DockWindow;
                var window = new Window { Title = dockWindow?.WinCaption ?? plugin.PluggerName, Content = view, Width = 1000, Height = 600 };
                window.Closed += (s, e) =>
                {
                    window.Content = null;
                    dockWindow?.OnDockWindowClose();
                    if (--openWindows == 0)
                        app.Shutdown();
                };
                openWindows++;
                window.Show();
            }
            app.Run();
            eodServer.Stop();
        }
    }
}
