/*
 * Lets view models raise PropertyChanged by name; the null check skips raising when nothing is
 * subscribed.
 */
using System.ComponentModel;

namespace Weldalio.Sdk.ViewModel
{
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
