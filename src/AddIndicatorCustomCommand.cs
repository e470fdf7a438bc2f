/*
 * Wraps the chart's built-in add-indicator command and restyles the chart after it runs: every
 * legend after the first moves to the top, and every pane after the first gets a negative top
 * padding. Assigning Chart raises CanExecuteChanged, so bound controls re-query CanExecute, which
 * is true only once a chart is set.
 */
using System;
using System.Windows;
using System.Windows.Input;

using DevExpress.Xpf.Charts;

namespace SolriLia
{
    public class AddIndicatorCustomCommand : ICommand
    {

        private ChartControl chart;
        public ChartControl Chart
        {
            get { return chart; }
            set
            {
                chart = value;
                if (CanExecuteChanged != null) CanExecuteChanged(this, new EventArgs());
            }
        }
        public event EventHandler CanExecuteChanged;


        private void SetupIndicatorPane()
        {

            // The cast throws if the diagram is not an XYDiagram2D.
            XYDiagram2D diagram = (XYDiagram2D)chart.Diagram;

            for (int i = 1; i < chart.Legends.Count; i++)
                chart.Legends[i].VerticalPosition = VerticalPosition.Top;

            //Setting up External Panes (Indicators)
            for (int i = 1; i < diagram.Panes.Count; i++)
            {
                diagram.Panes[i].Padding = new Thickness(0, -19, 0, 0);
            }
        }

        public bool CanExecute(object parameter)
        {
            if (chart == null)
                return false;
            return true;
        }

        public void Execute(object parameter)
        {
            chart.Commands.AddIndicatorCommand.Execute(parameter);
            SetupIndicatorPane();
        }

    }
}
