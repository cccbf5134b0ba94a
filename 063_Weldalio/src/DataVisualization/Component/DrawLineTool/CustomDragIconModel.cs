/*
 * Holds the display state of one drawing-tool entry: a label, an image resource key, two selection
 * flags, an optional geometry and a start/end angle pair. Only the label and key come through the
 * constructor; the other values keep their defaults (false, null, 0) until assigned. Every setter
 * passes the new value and its backing field by reference to the inherited OnPropertyChanged
 * helper instead of assigning the field itself, so all property changes go through that one path.
 */
using Weldalio.Sdk;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class CustomDragIconModel : NotifyPropertyChanged
    {
        /// <summary>
        /// name fills ChineseName and key fills NameKey; neither is checked for null.
        /// </summary>
        public CustomDragIconModel(string name, string key)
        {
            this.ChineseName = name;
            this.NameKey = key;
        }

        #region 属性

        /// <summary>
        /// IsChecked and IsSelected are independent flags, and nothing here keeps them in step.
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { this.OnPropertyChanged(value, ref _isChecked); }
        }

        private bool _isSelected;
        /// <summary>
        /// 鼠标停留或当前选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.OnPropertyChanged(value, ref _isSelected); }
        }

        private string _chineseName;
        /// <summary>
        /// 工具栏显示的名称
        /// </summary>
        public string ChineseName
        {
            get { return _chineseName; }
            set { this.OnPropertyChanged(value, ref _chineseName); }
        }

        private string _nameKey;
        /// <summary>
        /// 图像资源的Key
        /// </summary>
        public string NameKey
        {
            get { return _nameKey; }
            set { this.OnPropertyChanged(value, ref _nameKey); }
        }

        /// <summary>
        /// 标识
        /// </summary>
        public Geometry GeometryValue
        {
            get { return _geometryValue; }
            set { this.OnPropertyChanged(value, ref _geometryValue); }
        }
        /// <summary>
        /// GeometryValue stays null until set.
        /// </summary>
        private Geometry _geometryValue;

        /// <summary>
        /// 开始角度
        /// </summary>
        public double StartAngle
        {
            get { return _startAngle; }
            set { OnPropertyChanged(value, ref _startAngle); }
        }
        /// <summary>
        /// The angles are stored as given; nothing requires StartAngle to be below EndAngle or
        /// limits their range.
        /// </summary>
        private double _startAngle;

        /// <summary>
        /// 结束角度
        /// </summary>
        public double EndAngle
        {
            get { return _endAngle; }
            set { OnPropertyChanged(value, ref _endAngle); }
        }
        private double _endAngle;
        #endregion
    }
}
