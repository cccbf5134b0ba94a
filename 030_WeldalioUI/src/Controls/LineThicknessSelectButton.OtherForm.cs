/*
 * Implements the code side of a button that shows the current line thickness and opens a lazily
 * created LineThicknessSelectPopup to pick a new one. A mouse-up on MainBorder creates the popup
 * on first use and toggles it. Choosing a list item parses the item's Tag and assigns
 * LineThickness, whose setter raises LineThicknessChangedEvent, restrokes ls and moves the popup's
 * selection to match. The dependency properties hold the border's size, shape and brushes, and the
 * enabled-state handler keeps IsEnableHoverChange and Disabled in step with IsEnabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 线粗选择按钮
    /// </summary>
    public partial class LineThicknessSelectButton
    {
        /// <summary>
        /// Null until the first mouse-up on MainBorder; the LineThickness setter and HidePopup
        /// check for null, so both work before the popup exists.
        /// </summary>
        private LineThicknessSelectPopup _LineThicknessSelectPopup;
        /// <summary>
        /// The resource references are set after InitializeComponent and replace the Theme.Brushes
        /// defaults from the property metadata, so these brushes follow later changes to the named
        /// resources. Width and height are set locally to 22, overriding the 28 and 24 metadata
        /// defaults.
        /// </summary>
        public LineThicknessSelectButton()
        {
            InitializeComponent();
            SetResourceReference(MainBorderBrushProperty, "Brush.L2");
            SetResourceReference(MainBorderBackgroudProperty, "Brush.Transparent");
            SetResourceReference(MainBorderHoverBackgroudProperty, "Brush.F4");
            SetResourceReference(MainBorderHoverBrushProperty, "Brush.L4");
            SetResourceReference(MainBorderDisabledBackgroudProperty, "Brush.F3");
            MainBorderWidth = 22;
            MainBorderHeight = 22;
        }

        #region DependencyProperties

        /// <summary>
        /// Defaults to true; UserControl_IsEnabledChanged sets it to the current IsEnabled.
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(LineThicknessSelectButton), new FrameworkPropertyMetadata(true));

        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }

        /// <summary>
        /// UserControl_IsEnabledChanged writes it as the inverse of IsEnabled; false by default.
        /// </summary>
        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register("Disabled", typeof(bool), typeof(LineThicknessSelectButton), new PropertyMetadata(false));

        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮背景边框厚度
        /// </summary>
        public static readonly DependencyProperty MainBorderThicknessProperty =
            DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(LineThicknessSelectButton), new PropertyMetadata(new Thickness(1)));

        /// <summary>
        /// 线粗选择按钮背景边框厚度
        /// </summary>
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮背景边框圆角
        /// </summary>
        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
            DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(LineThicknessSelectButton), new PropertyMetadata(new CornerRadius(2)));

        /// <summary>
        /// 线粗选择按钮背景边框圆角
        /// </summary>
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮背景边框颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty =
            DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes["Brush.L2"]));

        /// <summary>
        /// 线粗选择按钮背景边框颜色
        /// </summary>
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮背景颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderBackgroudProperty =
            DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes["Brush.F1"]));

        /// <summary>
        /// 线粗选择按钮背景颜色
        /// </summary>
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮鼠标覆盖后背景颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
            DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes["Brush.F4"]));

        /// <summary>
        /// 线粗选择按钮鼠标覆盖后背景颜色
        /// </summary>
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮禁止背景颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
            DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes["Brush.F3"]));

        /// <summary>
        /// 线粗选择按钮禁止背景颜色
        /// </summary>
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮鼠标覆盖后边框颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderHoverBrushProperty =
            DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes["Brush.F3"]));

        /// <summary>
        /// 线粗选择按钮鼠标覆盖后边框颜色
        /// </summary>
        public Brush MainBorderHoverBrush
        {
            // After construction the value comes from the Brush.L4 resource reference set in the
            // constructor, not from the Brush.F3 metadata default.
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮宽度
        /// </summary>
        public static readonly DependencyProperty MainBorderWidthProperty =
            DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(LineThicknessSelectButton), new PropertyMetadata(28.0));

        /// <summary>
        /// 线粗选择按钮宽度
        /// </summary>
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        /// <summary>
        /// 线粗选择按钮高度
        /// </summary>
        public static readonly DependencyProperty MainBorderHeightProperty =
            DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(LineThicknessSelectButton), new PropertyMetadata(24.0));

        /// <summary>
        /// 线粗选择按钮高度
        /// </summary>
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }
        #endregion

        #region Event
        /// <summary>
        /// 线粗变化事件
        /// </summary>
        public event System.Action<LineThicknessSelectButton, double> LineThicknessChangedEvent;

        #endregion
        #region Private User Methods
        /// <summary>
        /// Copies IsEnabled into the two flags: when disabled, hover change is off and Disabled is
        /// true; when enabled again, both flip back.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }
        /// <summary>
        /// Starts at 2, which maps to list index 0 through the Ceiling(value - 2) rule used below.
        /// </summary>
        private double _lineThickness = 2;
        /// <summary>
        /// Assigning a value equal to the current one returns early, so it raises no event and
        /// redraws nothing.
        /// </summary>
        public double LineThickness
        {
            get => _lineThickness;
            set
            {
                if (_lineThickness != value)
                {
                    // The event fires before the field is updated, so a handler that reads
                    // LineThickness still sees the old value; the new one arrives as the argument.
                    LineThicknessChangedEvent?.Invoke(this, value);
                    SetThickness(value);
                    // The field is stored before the list index moves. Setting SelectedIndex
                    // raises SelectionChanged, which assigns LineThickness again, and the equality
                    // check above ends that nested call when the item's Tag parses to the same
                    // number.
                    _lineThickness = value;
                    if (_LineThicknessSelectPopup != null)
                    {
                        // Maps thickness to list index as Ceiling(value - 2): 2 gives 0, 3 gives
                        // 1, 2.5 gives 1, and 1 gives -1, which leaves the ListBox with no
                        // selection.
                        _LineThicknessSelectPopup.ThicknessLB.SelectedIndex = (int)Math.Ceiling(value - 2);
                    }
                }
            }
        }
        /// <summary>
        /// The first click builds the popup; each click then toggles it open or closed through
        /// ShowThicknessPopup, which also redraws its outline.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_LineThicknessSelectPopup == null)
            {
                InitThicknessSelectPopup();
            }
            _LineThicknessSelectPopup?.ShowThicknessPopup(MainBorder);
        }

        //选择了线条厚度
        private void ThicknessLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, an item that is not a ListBoxItem, a missing Tag or a Tag that
            // does not parse as a double is ignored. Parsing uses the current culture's number
            // format.
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                var listBoxItem = listBox.SelectedItem as ListBoxItem;
                if (listBoxItem != null && listBoxItem.Tag != null)
                {
                    double thickness = 0;
                    if (double.TryParse(listBoxItem.Tag.ToString(), out thickness))
                    {
                        LineThickness = thickness;
                    }
                }
            }
        }

        /// <summary>
        /// Only the drawn stroke of ls changes here; the LineThickness setter keeps the value
        /// itself in _lineThickness.
        /// </summary>
        private void SetThickness(double thickness)
        {
            ls.StrokeThickness = thickness;
        }
        private void InitThicknessSelectPopup()
        {
            _LineThicknessSelectPopup = new LineThicknessSelectPopup();
            _LineThicknessSelectPopup.PlacementTarget = MainBorder;
            // The initial selection is set before the handler is attached, so it does not come
            // back through ThicknessLB_SelectionChanged.
            _LineThicknessSelectPopup.ThicknessLB.SelectedIndex = (int)Math.Ceiling(LineThickness - 2);
            _LineThicknessSelectPopup.ThicknessLB.SelectionChanged += ThicknessLB_SelectionChanged;
        }
        /// <summary>
        /// Closes the popup if it has been created; before the first click this does nothing.
        /// </summary>
        public void HidePopup()
        {
            if (_LineThicknessSelectPopup != null)
            {
                _LineThicknessSelectPopup.IsOpen = false;
            }
        }
        #endregion
    }
}
