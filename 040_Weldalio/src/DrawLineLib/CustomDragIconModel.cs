/*
 * View model for one draw-line icon entry. Each property setter calls the generic
 * OnPropertyChanged. That method stores the value and raises PropertyChanged with the caller's
 * property name, but only when object.Equals says the value differs. The constructor sets the
 * display key and the draw-line type key through the same path.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Weldalio.DrawLineLib
{
    public class CustomDragIconModel : INotifyPropertyChanged
    {
        private bool _isChecked;
        private bool _isSelected;
        private string _displayNameKey;
        private string _nameKey;
        private Geometry _geometryValue;
        private double _startAngle;
        private double _endAngle;

        public bool IsChecked
        {
            get { return this._isChecked; }
            set { this.OnPropertyChanged(value, ref this._isChecked); }
        }

        public bool IsSelected
        {
            get { return this._isSelected; }
            set { this.OnPropertyChanged(value, ref this._isSelected); }
        }

        public string DisplayNameKey
        {
            get { return this._displayNameKey; }
            set { this.OnPropertyChanged(value, ref this._displayNameKey); }
        }

        /// <summary>
        /// Stored in _nameKey and raised under the name DrawlineTypeKey.
        /// </summary>
        public string DrawlineTypeKey
        {
            get { return this._nameKey; }
            set { this.OnPropertyChanged(value, ref this._nameKey); }
        }

        public Geometry GeometryValue
        {
            get { return this._geometryValue; }
            set { this.OnPropertyChanged(value, ref this._geometryValue); }
        }

        public double StartAngle
        {
            get { return this._startAngle; }
            set { this.OnPropertyChanged(value, ref this._startAngle); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public double EndAngle
        {
            get { return this._endAngle; }
            set { this.OnPropertyChanged(value, ref this._endAngle); }
        }

        /// <summary>
        /// A value equal to the stored one raises nothing. For example, setting IsChecked to true
        /// twice raises one event. Value types are boxed and compared by value, so a StartAngle of
        /// 30.0 set again stays silent.
        /// </summary>
        protected void OnPropertyChanged<T>(T value, ref T result, [CallerMemberName] string propertyName = null)
        {
            if (!object.Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }

        /// <summary>
        /// name goes to DisplayNameKey and key to DrawlineTypeKey. These setters raise events, but
        /// no handler can be attached yet.
        /// </summary>
        public CustomDragIconModel(string name, string key)
        {          
            this.DisplayNameKey = name;
            this.DrawlineTypeKey = key;
        }
    }
}
