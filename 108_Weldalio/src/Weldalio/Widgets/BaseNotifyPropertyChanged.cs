/*
 * Raises PropertyChanged for a named property so listeners can react; with no subscribers the call
 * does nothing.
 */
using System.ComponentModel;

namespace Weldalio.Widgets
{
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
