/*
 * Defines the line-style codes and the code side of a button that previews the current style and
 * opens a lazily created LineTypeSelectPopup to change it. A mouse-up on MainBorder builds the
 * popup on first use and toggles it. Picking a list item parses its Tag as an int and assigns
 * LineType. That setter raises LineTypeChangedEvent, reapplies the dash pattern to line and moves
 * the popup's selection to the same index. The dependency properties carry the border's size,
 * shape and brushes, and the enabled-state handler keeps IsEnableHoverChange and Disabled in step
 * with IsEnabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 线型
    /// </summary>
    public class DrawLineType
    {
        /// <summary>
        /// These values double as list positions: LineType is written straight into
        /// LineTypeLB.SelectedIndex, and SetLineType switches on them to pick a dash pattern.
        /// </summary>
        public const int SolidLine = 0;//实线
        public const int DottedLine1 = 1;//点线1 短线
        public const int DottedLine2 = 2;//点线2 长线
    }
    /// <summary>
    /// 线型选择按钮
    /// </summary>
    public partial class LineTypeSelectButton
    {
        /// <summary>
        /// Null until the first mouse-up on MainBorder; the LineType setter and HidePopup check for
        /// null, so they work before it exists.
        /// </summary>
        LineTypeSelectPopup _lineTypeSelectPopup;
        /// <summary>
        /// The resource references replace the Theme.Brushes defaults from the metadata and track
        /// later changes to those named resources. The 22 by 22 size overrides the 28 by 24
        /// metadata defaults.
        /// </summary>
        public LineTypeSelectButton()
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
        /// Starts true; UserControl_IsEnabledChanged sets it to the current IsEnabled.
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(LineTypeSelectButton), new FrameworkPropertyMetadata(true));

        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }

        /// <summary>
        /// False by default; UserControl_IsEnabledChanged sets it to the inverse of IsEnabled.
        /// </summary>
        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register("Disabled", typeof(bool), typeof(LineTypeSelectButton), new PropertyMetadata(false));

        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮背景边框厚度
        /// </summary>
        public static readonly DependencyProperty MainBorderThicknessProperty =
            DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(LineTypeSelectButton), new PropertyMetadata(new Thickness(1)));

        /// <summary>
        /// 线型选择按钮背景边框厚度
        /// </summary>
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮背景边框圆角
        /// </summary>
        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
            DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(LineTypeSelectButton), new PropertyMetadata(new CornerRadius(2)));

        /// <summary>
        /// 线型选择按钮背景边框圆角
        /// </summary>
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮背景边框颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty =
            DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes["Brush.L2"]));

        /// <summary>
        /// 线型选择按钮背景边框颜色
        /// </summary>
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮背景颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderBackgroudProperty =
            DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes["Brush.F1"]));

        /// <summary>
        /// 线型选择按钮背景颜色
        /// </summary>
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮鼠标覆盖后背景颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
            DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes["Brush.F4"]));

        /// <summary>
        /// 线型选择按钮鼠标覆盖后背景颜色
        /// </summary>
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮禁用背景颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
            DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes["Brush.F3"]));
        
        /// <summary>
        /// 线型选择按钮禁用背景颜色
        /// </summary>
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮鼠标覆盖后边框颜色
        /// </summary>
        public static readonly DependencyProperty MainBorderHoverBrushProperty =
            DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes["Brush.F3"]));

        /// <summary>
        /// 线型选择按钮鼠标覆盖后边框颜色
        /// </summary>
        public Brush MainBorderHoverBrush
        {
            // After construction the value comes from the Brush.L4 resource reference set in the
            // constructor, not from the Brush.F3 metadata default.
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮宽度
        /// </summary>
        public static readonly DependencyProperty MainBorderWidthProperty =
            DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(LineTypeSelectButton), new PropertyMetadata(28.0));

        /// <summary>
        /// 线型选择按钮宽度
        /// </summary>
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        /// <summary>
        /// 线型选择按钮高度
        /// </summary>
        public static readonly DependencyProperty MainBorderHeightProperty =
            DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(LineTypeSelectButton), new PropertyMetadata(24.0));

        /// <summary>
        /// 线型选择按钮高度
        /// </summary>
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }
        #endregion

        #region Event
        /// <summary>
        /// 线型变化事件
        /// </summary>
        public event System.Action<LineTypeSelectButton, int> LineTypeChangedEvent;

        #endregion
        #region Private User Methods
        /// <summary>
        /// Disabling turns hover change off and sets Disabled; enabling reverses both.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }
        /// <summary>
        /// 0 is DrawLineType.SolidLine and also list index 0.
        /// </summary>
        private int _lineType = 0;
        public int LineType
        {
            get => _lineType;
            set
            {
                // Equal values return early, so assigning the current type raises no event and
                // redraws nothing.
                if (_lineType != value)
                {
                    // Handlers get the new type as the argument while LineType still returns the
                    // old one, because the field is written after the event.
                    LineTypeChangedEvent?.Invoke(this, value);
                    SetLineType(value);
                    // The field is stored before the list index moves. Setting SelectedIndex
                    // raises SelectionChanged, which assigns LineType again, and the equality
                    // check stops that nested call when the item's Tag parses to the same number.
                    _lineType = value;
                    if (_lineTypeSelectPopup != null)
                    {
                        _lineTypeSelectPopup.LineTypeLB.SelectedIndex = value;
                    }
                }
            }
        }
        /// <summary>
        /// The first click creates the popup through InitThicknessSelectPopup; each click then
        /// toggles it through ShowLineTypePopup, which also redraws its outline.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_lineTypeSelectPopup == null)
            {
                InitThicknessSelectPopup();
            }
            _lineTypeSelectPopup?.ShowLineTypePopup(MainBorder);
        }

        //选择了线型
        private void LineTypeLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, a non-ListBoxItem, a missing Tag or a Tag that does not parse
            // as an int leaves LineType unchanged.
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                var listBoxItem = listBox.SelectedItem as ListBoxItem;
                if (listBoxItem != null && listBoxItem.Tag != null)
                {
                    int type = 0;
                    if (int.TryParse(listBoxItem.Tag.ToString(), out type))
                    {
                        LineType = type;
                    }
                }
            }
        }

        /// <summary>
        /// WPF measures dash and gap lengths in multiples of the stroke thickness. {1, 0} leaves no
        /// gap and draws solid, {3, 1} gives dashes three times their gaps, and {1.5, 1.5} gives
        /// equal dashes and gaps. Any other value matches no case and keeps the previous pattern,
        /// though the setter still stores it.
        /// </summary>
        private void SetLineType(int type)
        {
            switch (type)
            {
                case DrawLineType.SolidLine:
                    this.line.StrokeDashArray = new DoubleCollection() { 1, 0 };
                    break;
                case DrawLineType.DottedLine1:
                    this.line.StrokeDashArray = new DoubleCollection() { 3, 1 };
                    break;
                case DrawLineType.DottedLine2:
                    this.line.StrokeDashArray = new DoubleCollection() { 1.5, 1.5 };
                    break;
            }
        }
        /// <summary>
        /// Creates the popup anchored to MainBorder and selects the current LineType before
        /// subscribing, so the initial selection does not come back through
        /// LineTypeLB_SelectionChanged.
        /// </summary>
        private void InitThicknessSelectPopup()
        {
            _lineTypeSelectPopup = new LineTypeSelectPopup();
            _lineTypeSelectPopup.PlacementTarget = MainBorder;
            _lineTypeSelectPopup.LineTypeLB.SelectedIndex = LineType;
            _lineTypeSelectPopup.LineTypeLB.SelectionChanged += LineTypeLB_SelectionChanged;
        }
        /// <summary>
        /// Closes the popup if one exists; before the first click it does nothing.
        /// </summary>
        public void HidePopup()
        {
            if (_lineTypeSelectPopup != null)
            {
                _lineTypeSelectPopup.IsOpen = false;
            }
        }
        #endregion
    }
}
