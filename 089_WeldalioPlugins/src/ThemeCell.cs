/*
 * Holds one editable colour theme as five observable lists of colour key/value pairs, and raises
 * change notifications so bound views update. Each ObservableColorKeyValue parses its text value
 * into a brush and exposes IsBad and ErrorMessage for input that does not parse. GetKeyValue
 * flattens the five lists into one key-to-value map. ThemeStyleConverter turns a ThemeStyles value
 * into a bool for one named choice, and turns true back into that choice.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Weldalio.UI.Controls;
using Weldalio.Context;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Each property setter stores the new value and then raises PropertyChanged with the
    /// property's name.
    /// </summary>
    public class ThemeCell:INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private ThemeStyles _themeStyle;
        public ThemeStyles ThemeStyle
        {
            get { return this._themeStyle; }
            set { this._themeStyle = value; 
                this.OnPropertyChanged("ThemeStyle"); }
        }

        private string _displayName;
        public string DisplayName
        {
            get { return this._displayName; }
            set { this._displayName = value; 
                this.OnPropertyChanged("DisplayName"); }
        }

        private string _uniqueName;
        public string UniqueName
        {
            get { return this._uniqueName; }
            set { this._uniqueName = value;
                // CanEdit is computed from UniqueName, so its change is raised too and bound
                // controls ask again whether this is a system theme.
                this.OnPropertyChanged("CanEdit"); 
                this.OnPropertyChanged("UniqueName"); }
        }

        /// <summary>
        /// Computed on every read and left out of XML, so it is never written out or read back.
        /// </summary>
        [XmlIgnore]
        public bool CanEdit { get { return Weldalio.UI.Theme.IsSystemTheme(this.UniqueName) == false; } }

        /// <summary>
        /// 填充色
        /// </summary>
        ObservableCollection<ObservableColorKeyValue> _fillColors = new ObservableCollection<ObservableColorKeyValue>();
        /// <summary>
        /// 填充色
        /// </summary>
        public ObservableCollection<ObservableColorKeyValue> FillColors
        {
            get { return this._fillColors; }
            // Replacing the list raises FillColors here. Adding or removing items inside the list
            // is reported by the collection itself, not by this class; the same holds for the
            // other four lists.
            set { this._fillColors = value; 
                this.OnPropertyChanged("FillColors"); }
        }

        /// <summary>
        /// 标签色
        /// </summary>
        ObservableCollection<ObservableColorKeyValue> _tagColors = new ObservableCollection<ObservableColorKeyValue>();
        /// <summary>
        /// 标签色
        /// </summary>
        public ObservableCollection<ObservableColorKeyValue> TagColors
        {
            get { return this._tagColors; }
            set { this._tagColors = value; 
                this.OnPropertyChanged("TagColors"); }
        }
              
        /// <summary>
        /// 内容色
        /// </summary>
        ObservableCollection<ObservableColorKeyValue> _contentColors = new ObservableCollection<ObservableColorKeyValue>();
        /// <summary>
        /// 内容色
        /// </summary>
        public ObservableCollection<ObservableColorKeyValue> ContentColors
        {
            get { return this._contentColors; }
            set { this._contentColors = value; this.OnPropertyChanged("ContentColors"); }
        }

        /// <summary>
        /// 线色
        /// </summary>
        ObservableCollection<ObservableColorKeyValue> _lineColors = new ObservableCollection<ObservableColorKeyValue>();
        /// <summary>
        /// 线色
        /// </summary>
        public ObservableCollection<ObservableColorKeyValue> LineColors
        {
            get { return this._lineColors; }
            set { this._lineColors = value; this.OnPropertyChanged("LineColors"); }
        }

        /// <summary>
        /// 程序化交易界面颜色
        /// </summary>
        ObservableCollection<ObservableColorKeyValue> _functionColors = new ObservableCollection<ObservableColorKeyValue>();
        /// <summary>
        /// 程序化交易界面颜色
        /// </summary>
        public ObservableCollection<ObservableColorKeyValue> FunctionColors
        {
            get { return this._functionColors; }
            set { this._functionColors = value; this.OnPropertyChanged("FunctionColors"); }
        }

        /// <summary>
        /// Every colour of the theme by its brush key, the five lists in order (the theme server hands it on).
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> GetKeyValue()
        {
            var result = new System.Collections.Generic.Dictionary<string, string>();
            // The lists are merged in this fixed order, and a later entry overwrites an earlier
            // one with the same key. Example: a key in both FillColors and LineColors ends up with
            // the LineColors value. All five lists must be non-null, or the enumeration throws.
            foreach (var colors in new[] { FillColors, TagColors, ContentColors, LineColors, FunctionColors })
            {
                foreach (var color in colors)
                {
                    result[color.Key] = color.Value;
                }
            }
            return result;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied first, so a handler removed between the null test and the
            // call cannot lead to a call on null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One named colour: Key is the brush key, Value is its text form, and BrushValue is the brush
    /// parsed from that text.
    /// </summary>
    [Serializable]
    public class ObservableColorKeyValue : INotifyPropertyChanged
    {
        /// <summary>
        /// The event's backing field is kept out of binary serialization, so subscribers are not
        /// serialized along with the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private string _key;
        public string Key
        {
            get { return this._key; }
            set { this._key = value; 
                this.OnPropertyChanged("Key"); }
        }

        private string _value;
        public string Value
        {
            get { return this._value; }
            set
            {
                this._value = value; 
                // Value listeners are told before the brush is updated, so during that
                // notification they still see the previous BrushValue.
                this.OnPropertyChanged("Value");

                // Text such as "#FF0000" becomes a red solid brush. Any failure, such as text that
                // does not parse, is caught and leaves the brush null, which marks the entry as
                // bad.
                try
                {
                    Color col = (Color)ColorConverter.ConvertFromString(value);
                    this.BrushValue = new SolidColorBrush(col);
                }
                catch
                {
                    this.BrushValue = null;
                }   
            }
        }

        private SolidColorBrush _brushValue;
        /// <summary>
        /// 不序列化
        /// </summary>
        [XmlIgnore]
        public SolidColorBrush BrushValue
        {
            get { return this._brushValue; }
            set { this._brushValue = value; 
                // ErrorMessage and IsBad are both computed from the brush, so their changes are
                // raised together with it.
                this.OnPropertyChanged("ErrorMessage");
                this.OnPropertyChanged("IsBad");
                this.OnPropertyChanged("BrushValue"); }
        }

        /// <summary>
        /// 不序列化
        /// </summary>
        [XmlIgnore]
        public string ErrorMessage
        {
            // Empty when the brush parsed; otherwise the current-language text for the
            // invalid-input message.
            get { if (this.BrushValue != null) return string.Empty; return Weldalio.UI.Theme.Languages.GetCurrentLanguageText("非法输入"); }
        }

        /// <summary>
        /// 不序列化
        /// </summary>
        [XmlIgnore]
        public bool IsBad { get { return this.BrushValue == null; } }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create items while reading.
        /// </summary>
        public ObservableColorKeyValue()
        {

        }

        public ObservableColorKeyValue(string key, string value)
        {
            this.Key = key;
            // Key is set first; setting Value then builds the brush.
            this.Value = value;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class ThemeStyleConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter 成员

        /// <summary>
        /// Returns true only when the value is a ThemeStyles whose name equals the string
        /// parameter. Any other input, including a missing parameter, gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ThemeStyles)
            {
                ThemeStyles themeStyle = (ThemeStyles)value;

                string p = parameter as string;

                if (p != null)
                {
                    return themeStyle.ToString() == p;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only true converts back, by parsing the parameter as a member of targetType, so the
            // parameter must name one of that enum's members. False and non-bool values give null.
            if (value is bool && (bool)value)
            {
                return Enum.Parse(targetType, parameter.ToString());
            }

            return null;
        }

        #endregion
    }
}
