/*
 * Holds one editable indicator parameter: its name, its value, and its maximum and minimum
 * defaults. All of them are kept as strings and raised through PropertyChanged on change. Nothing
 * here parses them or checks the value against the bounds.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.DataVisualization.Component
{
    public class PropertySettingViewModel : INotifyPropertyChanged
    {
        private string _paramName;
        private string _val;
        private string _maxVal;
        /// <summary>
        /// Backs MinVal.
        /// </summary>
        private string _minVale;
        /// <summary>
        /// Leaves every string null until it is set through its property.
        /// </summary>
        public PropertySettingViewModel() { }
        public PropertySettingViewModel(string paramName, string val, string maxValue, string minValue)
        {
            _paramName = paramName;
            _val = val;
            _maxVal = maxValue;
            _minVale = minValue;
        }
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ParamName
        {
            get { return this._paramName; }
            set
            {
                this.OnPropertyChanged(value, ref this._paramName);
            }
        }
        /// <summary>
        /// 参数值
        /// </summary>
        public string Val
        {
            get { return this._val; }
            set
            {
                this.OnPropertyChanged(value, ref this._val);
            }
        }
        /// <summary>
        /// 参数最大默认值
        /// </summary>
        public string MaxVal
        {
            get { return this._maxVal; }
            set
            {
                this.OnPropertyChanged(value, ref this._maxVal);
            }
        }
        /// <summary>
        /// 参数最小默认值
        /// </summary>
        public string MinVal
        {
            get { return this._minVale; }
            set
            {
                this.OnPropertyChanged(value, ref this._minVale);
            }
        }
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged<T>(T value, ref T result,
            [CallerMemberName] string propertyName = null)
        {
            // Writes and raises the caller's property name only when object.Equals reports a
            // difference, so setting the same text again is silent.
            if (!object.Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }
        #endregion
    }
}
