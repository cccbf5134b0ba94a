using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Base of the view models: a setter stores the new value and raises PropertyChanged under the
    /// property's name, only when the value changed.
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool OnPropertyChanged<T>(T value, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return OnPropertyChanged(value, ref field, propertyName);
        }
    }
}
