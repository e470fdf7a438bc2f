/*
 * Two small chart helpers: a converter that turns a double-click on a ChartControl into the
 * indicator under the pointer, or null for any other click or target, and a behavior that gives
 * its element a 7-unit left and right margin when attached.
 */
using System;
using System.Windows;

using DevExpress.Mvvm.UI;

using DevExpress.Xpf.Charts;
using DevExpress.Mvvm.UI.Interactivity;


namespace SolriLia
{
    public class MouseDoubleClickArgsConverter : EventArgsConverterBase<System.Windows.Input.MouseButtonEventArgs>
    {
        protected override object Convert(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            ChartControl chart = sender as ChartControl;
            if (args.ClickCount != 2 || chart == null || args == null)
                return null;

            // The hit test uses a 3-unit radius around the click point.
            ChartHitInfo hitInfo = chart.CalcHitInfo(args.GetPosition(chart), 3);
            if (hitInfo.InIndicator == true)
                return hitInfo.Indicator;
            return null;
        }
    }

    public class TabHeaderMarginBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Margin = new Thickness(7, 0, 7, 0);
        }
    }
}
