/*
 * A line-thickness picker: a clickable border previews the current thickness in MainLine and opens
 * a LineThicknessSelectPopup whose list, ThicknessLB, offers thicknesses. The popup is built on
 * the first MouseUp and reused afterwards. A thickness maps to list position as index = thickness
 * - 1, and values below 1 fall back to 1 with no selection. The list handler stays attached while
 * code sets LineThickness, so once the popup exists a code-driven change can pass through
 * ListBox_SelectionChanged and raise LineThicknessChangedEvent.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// LineThicknessSelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class LineThicknessSelectButton : UserControl
    {
        /// <summary>
        /// Null until InitLineThicknessPopup runs; the LineThickness setter and HidePopup skip
        /// their list work while it is null.
        /// </summary>
        private LineThicknessSelectPopup _thicknessPopup;
        /// <summary>
        /// Never below 1, because the only writer, the LineThickness setter, maps zero and negative
        /// values to 1.
        /// </summary>
        private int _lineThickness = 1;//线条粗细
        /// <summary>
        /// 线段粗细改变事件
        /// </summary>
        public event Action<LineThicknessSelectButton, int> LineThicknessChangedEvent;
        /// <summary>
        /// 线段粗细
        /// </summary>
        public int LineThickness
        {
            get { return _lineThickness; }
            set
            {
                // Setting 3 draws a 3-unit line and selects index 2. Setting 0 or -4 takes the
                // else branch: it draws a 1-unit line, stores 1 and clears the list selection.
                if (value > 0)
                {
                    _lineThickness = value;
                    MainLine.StrokeThickness = value;
                    if (_thicknessPopup != null)
                    {
                        // Changing SelectedIndex raises SelectionChanged while
                        // ListBox_SelectionChanged is attached; that handler re-enters this setter
                        // with the item's Tag and raises LineThicknessChangedEvent.
                        _thicknessPopup.ThicknessLB.SelectedIndex = value - 1;
                    }
                }
                else
                {
                    _lineThickness = 1;
                    MainLine.StrokeThickness = 1;
                    if (_thicknessPopup != null)
                    {
                        // A cleared selection leaves SelectedItem null, so
                        // ListBox_SelectionChanged ignores it and raises nothing.
                        _thicknessPopup.ThicknessLB.SelectedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// 是否鼠标经过时背景颜色改变
        /// </summary>
        public bool IsEnableHoverChange
        {
            get { return (bool)this.GetValue(IsEnableHoverChangeProperty); }
            set { this.SetValue(IsEnableHoverChangeProperty, value); }
        }
        /// <summary>
        /// Defaults to true; UserControl_IsEnabledChanged overwrites it with the current IsEnabled
        /// each time it runs.
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
          DependencyProperty.Register(
          "IsEnableHoverChange",
          typeof(Boolean),
          typeof(LineThicknessSelectButton),
          new FrameworkPropertyMetadata(true));


        #region Disabled
        /// <summary>
        /// 是否可用; false为可用 true不可用
        /// </summary>
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        /// <summary>
        /// Kept as the inverse of IsEnabled by UserControl_IsEnabledChanged; the default false
        /// means the control is usable.
        /// </summary>
        public static readonly DependencyProperty DisabledProperty =
          DependencyProperty.Register("Disabled", typeof(bool), typeof(LineThicknessSelectButton), new PropertyMetadata(false));

        #endregion
        #region Border Thickness
        /// <summary>
        /// 边框粗细
        /// </summary>
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }
        public static readonly DependencyProperty MainBorderThicknessProperty =
          DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(LineThicknessSelectButton), new PropertyMetadata(new Thickness(1)));

        #endregion
        #region Border CornerRadius
        /// <summary>
        /// 边框圆角大小
        /// </summary>
        public CornerRadius MainBorderCornerRadius {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }
        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
          DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(LineThicknessSelectButton), new PropertyMetadata(new CornerRadius(2)));
        #endregion
        #region 边框颜色
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }
        /// <summary>
        /// Theme.Brushes supplies this default once, at static initialisation; the constructor then
        /// puts a resource reference under the same key on each instance.
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty =
          DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));
        #endregion
        #region 边框背景颜色
        /// <summary>
        /// 边框背景颜色
        /// </summary>
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderBackgroudProperty =
          DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        #endregion
        #region 边框鼠标经过的背景颜色
        /// <summary>
        /// 边框鼠标经过的背景颜色
        /// </summary>
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
          DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));
        #endregion
        #region 边框不可用时的背景颜色
        /// <summary>
        /// 边框不可用时的背景颜色
        /// </summary>
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
          DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        #endregion
        #region 边框鼠标经过的颜色
        /// <summary>
        /// 边框鼠标经过的颜色
        /// </summary>
        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBrushProperty =
          DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        #endregion
        #region 控件宽度
        /// <summary>
        /// 控件宽度
        /// </summary>
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }
        public static readonly DependencyProperty MainBorderWidthProperty =
          DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(LineThicknessSelectButton), new PropertyMetadata((double)28));
        #endregion
        #region 控件高度
        /// <summary>
        /// 控件高度
        /// </summary>
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHeightProperty =
          DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(LineThicknessSelectButton), new PropertyMetadata((double)24));
        #endregion
        #region constructor
        public LineThicknessSelectButton()
        {
            // InitializeComponent has to come first, because MainLine and MainBorder, which the
            // LineThickness setter and the handlers use, are created by it.
            this.InitializeComponent();
            // A resource reference tracks later changes to the keyed brush; a later local SetValue
            // on the property replaces the reference.
            this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }
        #endregion

        #region event
        /// <summary>
        /// Every mouse release over the border toggles the popup, creating it first if this is the
        /// first click.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_thicknessPopup == null)
            {
                InitLineThicknessPopup();
            }
            _thicknessPopup.ShowThicknessPopup(MainBorder);
        }
        /// <summary>
        /// Items with no integer Tag are ignored, and so is a cleared selection. Otherwise the Tag
        /// goes through the LineThickness setter, so a Tag of 0 or less is stored as 1, while the
        /// event still reports the parsed Tag.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            ListBoxItem item = lb.SelectedItem as ListBoxItem;
            if (item != null)
            {
                int lineThinness = 0;
                if (item.Tag != null && int.TryParse(item.Tag.ToString(), out lineThinness))
                {
                    LineThickness = lineThinness;
                    if (LineThicknessChangedEvent != null)
                        LineThicknessChangedEvent(this, lineThinness);
                }

            }
        }
        /// <summary>
        /// Disabling sets IsEnableHoverChange to false and Disabled to true; enabling reverses
        /// both.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }
        #endregion

        #region function
        /// <summary>
        /// The handler is attached before the stored thickness is applied again. That selection
        /// therefore also runs ListBox_SelectionChanged and can raise LineThicknessChangedEvent
        /// while the popup is being built. A further call builds a new popup, and the field then
        /// points only at the new one.
        /// </summary>
        public void InitLineThicknessPopup()
        {
            _thicknessPopup = new LineThicknessSelectPopup();
            _thicknessPopup.PlacementTarget = this.MainBorder;
            _thicknessPopup.ThicknessLB.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
            // Shows the stored value as the list selection; with the default of 1 this selects
            // index 0.
            this.LineThickness = _lineThickness;
        }

        /// <summary>
        /// Does nothing before the popup exists; otherwise it only closes the popup, and the next
        /// click reopens the same instance.
        /// </summary>
        public void HidePopup()
        {
            if (_thicknessPopup != null)
            {
                _thicknessPopup.IsOpen = false;
            }
        }
        #endregion
    }
}
