/*
 * Shared base that lets the widget data classes announce a changed property by name through
 * PropertyChanged.
 */
using System.ComponentModel;

namespace Weldalio.Widgets
{
    public class RRInfoBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string name)
        {
            // PropertyChanged is null while no handler is subscribed, so invoking it unchecked
            // would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

}
