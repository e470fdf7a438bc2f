/*
 * Base class for view models that raise INotifyPropertyChanged. RaisePropertyChangedEvent and both
 * OnPropertyChanged overloads send the event with this object as sender, and do nothing when no
 * handler is attached.
 */
using System.ComponentModel;

namespace SolriLia
{

    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var eventArgs = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, eventArgs);
            }
        }
        protected void OnPropertyChanged(string propertyName) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the delegate first keeps the null check and the call on the same handler
            // list.
            var evt = PropertyChanged;
            if (null != evt)
            {
                evt.Invoke(this, eventArgs);
            }
        }

    }

}
