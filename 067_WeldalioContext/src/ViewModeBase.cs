/*
 * Base for bindable objects, raising PropertyChanged with a property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.Context
{
    public class ViewModeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when there are no subscribers. CallerMemberName supplies the
            // calling member's name when no argument is passed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
