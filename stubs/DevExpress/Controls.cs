// Stand-in for the commercial library's bars, editors, MVVM helpers and layout serializer: plain
// WPF controls under the library's names.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Bars
{
    /// <summary>
    /// Shows its bars in a tray along the top, above its content.
    /// </summary>
    public class BarManager : DockPanel
    {
        public List<Bar> Bars { get; } = new List<Bar>();

        /// <summary>
        /// Bars is read only here, once, so a bar added after initialization never shows, whereas
        /// the DevExpress BarManager also shows bars added later.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var tray = new ToolBarTray();
            foreach (Bar bar in Bars)
                tray.ToolBars.Add(bar);
            SetDock(tray, Dock.Top);
            Children.Insert(0, tray);
        }
    }

    public class Bar : ToolBar { }
    public class BarButtonItem : Button { }
    public class BarCheckItem : ToggleButton { }

    public class BarSubItem : MenuItem
    {
        public object Content { get { return Header; } set { Header = value; } }
    }
}

namespace DevExpress.Xpf.Editors
{
    public class ComboBoxEdit : ComboBox { }
}

namespace DevExpress.Xpf.Core.Serialization
{
    public static class DXSerializer
    {
        public static readonly DependencyProperty SerializationIDProperty = DependencyProperty.RegisterAttached("SerializationID", typeof(string), typeof(DXSerializer));

        public static void SetSerializationID(DependencyObject element, string value) { element.SetValue(SerializationIDProperty, value); }
        public static string GetSerializationID(DependencyObject element) { return (string)element.GetValue(SerializationIDProperty); }
    }
}

namespace DevExpress.Mvvm.UI
{
    public abstract class EventArgsConverterBase<TArgs>
    {
        protected abstract object Convert(object sender, TArgs args);
    }
}

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior<T> where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        protected virtual void OnAttached() { }
    }
}
