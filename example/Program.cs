using System;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EodChart;
using NorenPlugin;
using Terminal;

namespace SolriLia.Example
{
    /// <summary>
    /// Does the terminal's part: starts the end-of-day server stand-in on the port of
    /// EOD_CHART_ENDPOINT, composes the plug-ins of SolriLia.dll with MEF, hands each its
    /// services and the symbol (the first argument, else the first scrip of the table), calls
    /// GetPlugger() and shows the view in a window of its own. A main window lists the plug-ins,
    /// as the terminal's does: a press opens that plug-in again, and closing it ends the example.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var eodServer = new EodChartServer(Path.Combine(folder, "eod_bars.csv"), new Uri(ConfigurationManager.AppSettings["EOD_CHART_ENDPOINT"]).Port);
            eodServer.Start();

            var terminal = new TerminalActions();
            var api = new TerminalNorenApi(terminal);
            ScripData first = terminal.GetScrips().First();
            string symbol = args.Length > 0 ? args[0] : first.Exchange + "|" + first.Token + "|" + first.TradingSymbol;

            var container = new CompositionContainer(new AssemblyCatalog(Path.Combine(folder, "SolriLia.dll")));
            var pluginList = new StackPanel();
            app.MainWindow = new Window { Title = "Plug-ins", Content = pluginList, SizeToContent = SizeToContent.WidthAndHeight };
            foreach (IUFTPlugin plugin in container.GetExportedValues<IUFTPlugin>())
            {
                plugin.uftActions = terminal;
                plugin.GetNorenApi = api;
                plugin.uftDb = terminal;
                OpenPlugin(app, plugin, symbol);
                var button = new Button { Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { new Image { Source = plugin.PluginBitmap, Width = 16, Height = 16 }, new TextBlock { Text = plugin.PluggerName } } } };
                button.Click += (s, e) => OpenPlugin(app, plugin, symbol);
                pluginList.Children.Add(button);
            }
            app.Run(app.MainWindow);
            eodServer.Stop();
        }

        /// <summary>
        /// Hands the plug-in the symbol, calls GetPlugger() and shows the view in a new window,
        /// or activates the open window that already shows it (VWap hands back one shared control).
        /// </summary>
        static void OpenPlugin(Application app, IUFTPlugin plugin, string symbol)
        {
            plugin.args = new PluginParameters();
            plugin.args.Add("Symbol", symbol);
            object view = plugin.GetPlugger();
            Window shown = app.Windows.OfType<Window>().FirstOrDefault(w => w.Content == view);
            if (shown != null)
            {
                shown.Activate();
                return;
            }
            var dockWindow = view as UFT_DockWindow;
            var window = new Window { Title = dockWindow?.WinCaption ?? plugin.PluggerName, Content = view, Width = 1000, Height = 600 };
            window.Closed += (s, e) =>
            {
                window.Content = null;
                dockWindow?.OnDockWindowClose();
            };
            window.Show();
        }
    }
}
