/*
 * Bindable item describing one draggable icon: check and selection flags, a Chinese name and a
 * key, a Geometry value, and a start and end angle. Each setter passes the new value and its
 * backing field to OnPropertyChanged from the NotifyPropertyChanged base.
 */
using System.Windows.Media;
using Jalsavan.Sdk;
using Weldalio.Sdk;

namespace Weldalio.DrawLineTool.Model
{
    public class CustomDragIconModel : NotifyPropertyChanged
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { OnPropertyChanged(value, ref _isChecked); }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { OnPropertyChanged(value, ref _isSelected); }
        }

        private string _chineseName;
        /// <summary>
        /// 中文名称
        /// </summary>
        public string ChineseName
        {
            get { return _chineseName; }
            set { OnPropertyChanged(value, ref _chineseName); }
        }

        private string _nameKey;
        /// <summary>
        ///  英文名称
        /// </summary>
        public string NameKey
        {
            get { return _nameKey; }
            set { OnPropertyChanged(value, ref _nameKey); }
        }

        private Geometry _geometryValue;
        /// <summary>
        /// hevoicon图标值
        /// </summary>
        public Geometry GeometryValue
        {
            get { return _geometryValue; }
            set { OnPropertyChanged(value, ref _geometryValue); }
        }

        private double _startAngle;

        public double StartAngle
        {
            get { return _startAngle; }
            set { OnPropertyChanged(value, ref _startAngle); }
        }

        private double _endAngle;

        public double EndAngle
        {
            get { return _endAngle; }
            set
            {
                // The explicit <double> names the type argument that the other setters leave to
                // inference.
                OnPropertyChanged<double>(value, ref _endAngle);
            }
        }

        /// <summary>
        /// Names are assigned through the properties, so the base class's change path runs during
        /// construction; the flags, geometry and angles keep their defaults (false, null, 0).
        /// </summary>
        public CustomDragIconModel(string name, string key)
        {
            this.ChineseName = name;
            this.NameKey = key;
        }
    }


}
