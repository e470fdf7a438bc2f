// Stand-in for the commercial chart control. It stands in for a renderer: it draws nothing but
// its background, which takes the mouse, and it keeps what the plug-ins hand it (diagram, panes,
// series and their data, indicators, legends, visual range) and gives back hit tests and
// crosshair events from that data. Series points are taken as laid out oldest to newest, evenly
// across the control's width.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/charts", "DevExpress.Xpf.Charts")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Charts
{
    public enum DateTimeMeasureUnit { Minute, Hour, Day }
    public enum VerticalPosition { Top, Center, Bottom }

    [ContentProperty("Diagram")]
    public class ChartControl : ContentControl
    {
        public ChartControl()
        {
            Background = Brushes.Transparent;
            Legends.Add(new Legend());
            Commands = new ChartCommands(this);
        }

        public XYDiagram2D Diagram { get { return (XYDiagram2D)Content; } set { Content = value; } }
        public ObservableCollection<Legend> Legends { get; } = new ObservableCollection<Legend>();
        public ObservableCollection<Indicator> Indicators { get; } = new ObservableCollection<Indicator>();
        public ObservableCollection<Annotation> Annotations { get; } = new ObservableCollection<Annotation>();
        public ChartCommands Commands { get; }
        public event EventHandler<CustomDrawCrosshairEventArgs> CustomDrawCrosshair;

        /// <summary>
        /// An indicator of a separate-pane kind gets a pane and a legend of its own.
        /// </summary>
        public void AddIndicator(Type kind)
        {
            var indicator = (Indicator)Activator.CreateInstance(kind);
            if (indicator is SeparatePaneIndicator)
            {
                indicator.Pane = new Pane();
                indicator.Legend = new Legend();
                Diagram.Panes.Add(indicator.Pane);
                Legends.Add(indicator.Legend);
            }
            Indicators.Add(indicator);
        }

        public void RemoveIndicator(Indicator indicator)
        {
            if (indicator == null || !Indicators.Remove(indicator))
                return;
            Diagram.Panes.Remove(indicator.Pane);
            Legends.Remove(indicator.Legend);
        }

        /// <summary>
        /// The radius argument is ignored and InIndicator is never set here, unlike DevExpress,
        /// which uses the radius as the hit-test tolerance and reports an indicator under the
        /// point. Here a point maps by its share of the width and the data is taken as newest
        /// first: on a 1000-wide control with 200 points, X 500 gives fromLeft 100 and the point at
        /// index 99.
        /// </summary>
        public ChartHitInfo CalcHitInfo(Point point, int radius = 0)
        {
            List<SeriesPoint> points = Diagram?.Series.FirstOrDefault()?.Points;
            if (points == null || points.Count == 0 || ActualWidth <= 0 || point.X < 0 || point.X >= ActualWidth)
                return new ChartHitInfo();
            int fromLeft = (int)(point.X / ActualWidth * points.Count);
            return new ChartHitInfo { InSeriesPoint = true, SeriesPoint = points[points.Count - 1 - fromLeft] };
        }

        /// <summary>
        /// ContentControl's template draws no background, so it is drawn here: the whole area
        /// then takes the mouse, as the real control's does.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ChartHitInfo hitInfo = CalcHitInfo(e.GetPosition(this));
            // The event is raised on each mouse move over the data, and every series' element
            // holds that same point, whereas DevExpress raises it as it draws the crosshair, with
            // each series' own point.
            if (hitInfo.InSeriesPoint && CustomDrawCrosshair != null)
                CustomDrawCrosshair(this, new CustomDrawCrosshairEventArgs(Diagram.Series.Select(s => new CrosshairLegendElement { SeriesPoint = hitInfo.SeriesPoint }).ToList()));
        }
    }

    /// <summary>
    /// The chart's own commands: adding and removing indicators, the drawing tools (kept as
    /// indicators of the main pane) and annotations.
    /// </summary>
    public class ChartCommands
    {
        public ChartCommands(ChartControl chart)
        {
            AddIndicatorCommand = new ChartCommand(kind => chart.AddIndicator((Type)kind));
            DrawTrendLineCommand = new ChartCommand(p => chart.AddIndicator(typeof(TrendLine)));
            DrawFibonacciArcsCommand = new ChartCommand(p => chart.AddIndicator(typeof(FibonacciArcs)));
            DrawFibonacciFansCommand = new ChartCommand(p => chart.AddIndicator(typeof(FibonacciFans)));
            DrawFibonacciRetracementCommand = new ChartCommand(p => chart.AddIndicator(typeof(FibonacciRetracement)));
            AddTextAnnotationCommand = new ChartCommand(p => chart.Annotations.Add(new TextAnnotation()));
            AddImageAnnotationCommand = new ChartCommand(p => chart.Annotations.Add(new ImageAnnotation()));
            RemoveIndicatorCommand = new ChartCommand(p => chart.RemoveIndicator(p as Indicator ?? chart.Indicators.LastOrDefault()));
        }

        public ICommand AddIndicatorCommand { get; }
        public ICommand DrawTrendLineCommand { get; }
        public ICommand DrawFibonacciArcsCommand { get; }
        public ICommand DrawFibonacciFansCommand { get; }
        public ICommand DrawFibonacciRetracementCommand { get; }
        public ICommand AddTextAnnotationCommand { get; }
        public ICommand AddImageAnnotationCommand { get; }
        public ICommand RemoveIndicatorCommand { get; }
    }

    class ChartCommand : ICommand
    {
        readonly Action<object> execute;
        public ChartCommand(Action<object> execute) { this.execute = execute; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) { return true; }
        public void Execute(object parameter) { execute(parameter); }
    }

    /// <summary>
    /// Holds the series as its children, so that they take the chart's data context.
    /// </summary>
    public class XYDiagram2D : StackPanel
    {
        public static readonly DependencyProperty AxisXProperty = DependencyProperty.Register("AxisX", typeof(AxisX2D), typeof(XYDiagram2D));

        public Pane DefaultPane { get; set; }
        public ObservableCollection<Pane> Panes { get; } = new ObservableCollection<Pane>();
        public ObservableCollection<SecondaryAxisY2D> SecondaryAxesY { get; } = new ObservableCollection<SecondaryAxisY2D>();
        public AxisX2D AxisX { get { return (AxisX2D)GetValue(AxisXProperty); } set { SetValue(AxisXProperty, value); } }
        public AxisX2D ActualAxisX { get { return AxisX ?? (AxisX = new AxisX2D()); } }
        public IEnumerable<Series> Series { get { return Children.OfType<Series>(); } }
    }

    public class Pane : Border { }
    public class SecondaryAxisY2D : FrameworkElement { }

    public class Legend
    {
        public VerticalPosition VerticalPosition { get; set; } = VerticalPosition.Center;
    }

    public class AxisX2D : Freezable
    {
        public static readonly DependencyProperty VisualRangeProperty = DependencyProperty.Register("VisualRange", typeof(Range), typeof(AxisX2D));

        public Range VisualRange { get { return (Range)GetValue(VisualRangeProperty); } set { SetValue(VisualRangeProperty, value); } }
        /// <summary>
        /// Reading this stores a new empty Range into VisualRange when none was set, whereas
        /// DevExpress computes the actual range from the data and leaves VisualRange as it is.
        /// </summary>
        public Range ActualVisualRange { get { return VisualRange ?? (VisualRange = new Range()); } }
        protected override Freezable CreateInstanceCore() { return new AxisX2D(); }
    }

    public class Range : Freezable
    {
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(object), typeof(Range));

        public object MinValue { get { return GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }

        /// <summary>
        /// Returns the range to automatic; a binding on MinValue stays and sets it again.
        /// </summary>
        public void SetAuto() { SetCurrentValue(MinValueProperty, null); }
        protected override Freezable CreateInstanceCore() { return new Range(); }
    }

    public class Series : FrameworkElement
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(Series));
        public static readonly DependencyProperty PaneProperty = DependencyProperty.Register("Pane", typeof(Pane), typeof(Series));
        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register("AxisY", typeof(SecondaryAxisY2D), typeof(Series));

        public IEnumerable DataSource { get { return (IEnumerable)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        public Pane Pane { get { return (Pane)GetValue(PaneProperty); } set { SetValue(PaneProperty, value); } }
        public SecondaryAxisY2D AxisY { get { return (SecondaryAxisY2D)GetValue(AxisYProperty); } set { SetValue(AxisYProperty, value); } }
        public string ArgumentDataMember { get; set; }
        public List<SeriesPoint> Points { get { return DataSource?.Cast<object>().Select(item => new SeriesPoint { Tag = item }).ToList(); } }
    }

    public class CandleStickSeries2D : Series
    {
        public string OpenValueDataMember { get; set; }
        public string HighValueDataMember { get; set; }
        public string LowValueDataMember { get; set; }
        public string CloseValueDataMember { get; set; }
    }

    public class BarSideBySideSeries2D : Series
    {
        public string ValueDataMember { get; set; }
        public string ColorDataMember { get; set; }
    }

    public class SeriesPoint
    {
        public object Tag { get; set; }
    }

    public class Indicator
    {
        public Pane Pane { get; set; }
        public Legend Legend { get; set; }
    }

    public class SeparatePaneIndicator : Indicator { }
    public class SimpleMovingAverage : Indicator { }
    public class ExponentialMovingAverage : Indicator { }
    public class RelativeStrengthIndex : SeparatePaneIndicator { }
    public class MovingAverageConvergenceDivergence : SeparatePaneIndicator { }
    public class TrendLine : Indicator { }
    public class FibonacciArcs : Indicator { }
    public class FibonacciFans : Indicator { }
    public class FibonacciRetracement : Indicator { }

    public class Annotation { }
    public class TextAnnotation : Annotation { }
    public class ImageAnnotation : Annotation { }

    public class ChartHitInfo
    {
        public bool InSeriesPoint { get; set; }
        public SeriesPoint SeriesPoint { get; set; }
        public bool InIndicator { get; set; }
        public Indicator Indicator { get; set; }
    }

    public class CustomDrawCrosshairEventArgs : EventArgs
    {
        public CustomDrawCrosshairEventArgs(List<CrosshairLegendElement> elements) { CrosshairLegendElements = elements; }
        public List<CrosshairLegendElement> CrosshairLegendElements { get; }
    }

    public class CrosshairLegendElement
    {
        public SeriesPoint SeriesPoint { get; set; }
        public Brush Foreground { get; set; }
    }
}
