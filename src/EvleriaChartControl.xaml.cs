/*
 * Shows a dockable chart window that hands symbol changes, chart loading and crosshair drawing to
 * its view model. A double-click on a series point opens order entry with the symbol, the clicked
 * price and the buy or sell side. On close it closes the view model and pushes the window onto
 * EvleriaChart.chartsInst.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using NorenPlugin;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolriLia
{
    /// <summary>
    /// Interaction logic for EvleriaChartControl.xaml
    /// </summary>
    public partial class EvleriaChartControl : UFT_DockWindow
    {
        public int iChartId;
        public ChartDataViewModel chartDataViewModel;

        public EvleriaChartControl()
        {
            InitializeComponent();
            // The view model is created before it becomes the DataContext, so bindings resolve
            // against it from the start.
            chartDataViewModel = new ChartDataViewModel();
            this.DataContext = chartDataViewModel;
            chartDataViewModel.SetTargetWin(this);
        }
        public void SetSymbol(string symbol)
        {
            chartDataViewModel.SetSymbol(symbol);
        }

        private void ChartControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ChartControl cc = sender as ChartControl;
            string symbol = chartDataViewModel.symbol;

            ChartHitInfo hitInfo = cc.CalcHitInfo(e.GetPosition(cc));
            // Only points whose Tag is exactly ChartData go on; a subclass or a hit outside a
            // point does nothing.
            if (hitInfo.InSeriesPoint && hitInfo.SeriesPoint.Tag.GetType() == typeof(ChartData))
            {
                ChartData cd = hitInfo.SeriesPoint.Tag as ChartData;

                if (cd != null)
                {
                    PluginParameters param = new PluginParameters();
                    param.Add("Symbol", symbol);
                    param.Add("Price", cd.Price);

                    // Sell only on a double-click with Ctrl as the sole modifier held; any other
                    // modifier combination gives a buy.
                    if(e.ClickCount >= 2 && Keyboard.Modifiers == ModifierKeys.Control)
                        param.Add("IsBuy", false);
                    else
                        param.Add("IsBuy", true);

                    // The symbol comes from the view model's current state, not from the clicked
                    // point.
                    SolriLiatores.uftActions.RequestNavigate("Order Entry", "OrderEntry", param);
                }
            }
        }
        public override void OnDockWindowClose()
        {
            // The view model is closed before the window is pushed onto EvleriaChart.chartsInst
            // and the base close runs.
            chartDataViewModel?.OnClose(null);
            EvleriaChart.chartsInst.Push(this);
            base.OnDockWindowClose();
        }

        private void ChartControl_Loaded(object sender, RoutedEventArgs e)
        {
            chartDataViewModel?.StockChartViewLoaded(chartControl);
        }

        private void ChartControl_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            chartDataViewModel?.CustomDrawCrosshair(e);
        }

    }
}
