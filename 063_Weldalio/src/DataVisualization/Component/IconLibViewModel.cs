/*
 * A view model holding a single icon source string that a view can bind to. Changes to IconSource
 * reach the view through PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.DataVisualization.Component
{
    public class IconLibViewModel : INotifyPropertyChanged
    {
        private string _iconSource;
        public IconLibViewModel(string iconSource)
        {
            _iconSource = iconSource;
        }

        #region 属性
        public string IconSource
        {
            get
            {
                return this._iconSource;
            }
            set
            {
                OnPropertyChanged(value, ref this._iconSource);
            }
        }
        #endregion
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged<T>(T value, ref T result,
            [CallerMemberName] string propertyName = null)
        {
            // Assigns and raises the caller's property name only when object.Equals reports a
            // change, so assigning the same source again is silent.
            if (!object.Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }

        #endregion
    }
}
