/*
 * Drives a font-size picker button. Releasing the mouse on the main border calls the popup's
 * ShowPopup. Choosing an entry in the popup's FontSizeLB list parses the entry as a double, stores
 * it, shows it in FontSizeTB and raises FontSizeChangedEvent. Setting TextFontSize from code works
 * the other way round: it selects the list entry by its string form and updates the text box. The
 * other properties hold theme keys and sizes for the main border, which the hover, enable and
 * RefreshUI paths read back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// FontSizeSelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class FontSizeSelectButton : UserControl
    {
        private double _textFontSize = 14;
        public double TextFontSize
        {
            get { return _textFontSize; }
            set
            {
                // Repeats and NaN are ignored. Because _textFontSize starts at 14, assigning 14
                // before any other size leaves the list and text box untouched.
                if (_textFontSize != value && !double.IsNaN(value))
                {
                    _textFontSize = value;
                    // The list entry is matched by the value's string form, so 10.5 selects only
                    // an entry whose value text is "10.5". If the selection changes,
                    // SelectionChanged fires and FontSizeLB_SelectionChanged also raises
                    // FontSizeChangedEvent.
                    PalettePop.FontSizeLB.SelectedValue = value.ToString();
                    FontSizeTB.Text = value.ToString();
                }
            }
        }

        /// <summary>
        /// Raised only from the list's selection handler, with the parsed size, even when it equals
        /// the previous size.
        /// </summary>
        public event Action<FontSizeSelectButton, double> FontSizeChangedEvent;


        /// <summary>
        /// 设置是否启用的属性
        /// </summary>        
        private bool _enable
        {
            // Write-only: assigning it only runs SetEnableStyle, and the flag itself is not
            // stored.
            set
            {
                SetEnableStyle(value);
            }
        }

        private int _buttonBorderThickness = 1;

        public int ButtonBorderThickness
        {
            get { return _buttonBorderThickness; }
            set
            {
                _buttonBorderThickness = value;
                MainBorder.BorderThickness = new Thickness(value);
                // A zero thickness also squares the corners. A later non-zero value does not set
                // the radius again.
                if (value == 0)
                {
                    MainBorder.CornerRadius = new CornerRadius(0);
                }
            }
        }

        private string _mainBorderBackgroudKey = BrushKeys.F1;
        /// <summary>
        /// 主Border背景颜色
        /// </summary>
        public string MainBorderBackgroudKey
        {
            get { return _mainBorderBackgroudKey; }
            set
            {
                _mainBorderBackgroudKey = value;
                MainBorder.SetBackgroundKey(value);
            }
        }

        /// <summary>
        /// 主Border边框颜色
        /// </summary>
        private string _mainBorderBrushKey = BrushKeys.L2;
        public string MainBorderBrushKey
        {
            get { return _mainBorderBrushKey; }
            set
            {
                _mainBorderBrushKey = value;
                MainBorder.SetBorderBrushKey(value);
            }
        }

        /// <summary>
        /// 鼠标进入时的背景色
        /// </summary>
        private string _mainBorderMouseEnterBackgroundBrushKey = BrushKeys.F4;
        public string MainBorderMouseEnterBackgroundBrushKey
        {
            get { return _mainBorderMouseEnterBackgroundBrushKey; }
            set
            {
                // Only stored; it takes effect at the next Border_MouseEnter.
                _mainBorderMouseEnterBackgroundBrushKey = value;
            }
        }
        /// <summary>
        /// 鼠标进入时的边框色
        /// </summary>
        private string _mainBorderMouseEnterBorderBrushKey = BrushKeys.L4;
        public string MainBorderMouseEnterBorderBrushKey
        {
            get { return _mainBorderMouseEnterBorderBrushKey; }
            set
            {
                _mainBorderMouseEnterBorderBrushKey = value;
            }
        }

        /// <summary>
        /// 主Border宽度
        /// </summary>
        private int _mainBorderWidth = 20;
        public int MainBorderWidth
        {
            get { return _mainBorderWidth; }
            set
            {
                _mainBorderWidth = value;
                // Sizes MainBorder itself. The height setter below does the same.
                MainBorder.Width = value;
            }
        }

        /// <summary>
        /// 主Border高度
        /// </summary>
        private int _mainBorderHeight = 16;
        public int MainBorderHeight
        {
            get { return _mainBorderHeight; }
            set
            {
                _mainBorderHeight = value;
                MainBorder.Height = value;
            }
        }

        /// <summary>
        /// 初始化函数
        /// </summary>
        public FontSizeSelectButton()
        {
            InitializeComponent();

            // Attached in code after InitializeComponent has created PalettePop and its list.
            PalettePop.FontSizeLB.SelectionChanged += FontSizeLB_SelectionChanged;
        }

        private void FontSizeLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives a null SelectedValue and is ignored. An entry whose text
            // does not parse as a number is ignored as well, leaving the size and text box
            // unchanged.
            if (PalettePop.FontSizeLB.SelectedValue != null)
            {
                if (double.TryParse(PalettePop.FontSizeLB.SelectedValue.ToString(), out double result))
                {
                    // _textFontSize follows the user's pick, so the getter and the guard see it.
                    _textFontSize = result;
                    // The field is written directly rather than through TextFontSize, so the
                    // setter does not write SelectedValue back into the list during the list's own
                    // selection change.
                    FontSizeTB.Text = result.ToString();
                    FontSizeChangedEvent?.Invoke(this, result);
                }
            }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only the border and background change on hover; this button has no icon fill to
            // swap.
            MainBorder.BorderBrush = Theme.Brushes[MainBorderMouseEnterBorderBrushKey];
            MainBorder.Background = Theme.Brushes[MainBorderMouseEnterBackgroundBrushKey];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[MainBorderBrushKey];
            MainBorder.Background = Theme.Brushes[MainBorderBackgroudKey];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the background in step with IsEnabled through the write-only _enable setter.
            _enable = IsEnabled;
        }

        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PalettePop.ShowPopup();
        }

        /// <summary>
        /// 设置启用状态，样式也随着发生变化的
        /// </summary>
        /// <param name="isEnable"></param>
        private void SetEnableStyle(bool isEnable)
        {
            if (isEnable)
            {
                MainBorder.SetBackgroundKey(MainBorderBackgroudKey);
            }
            else
            {
                // The disabled look is the fixed F3 background key, whatever keys are configured.
                MainBorder.SetBackgroundKey(BrushKeys.F3);
            }
        }

        /// <summary>
        /// 遍历控件树获取<T> 指定类型的控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dependencyObject"></param>
        /// <param name="list"></param>
        private void FindChildControl<T>(DependencyObject dependencyObject, ref List<T> list) where T : DependencyObject
        {
            // Through ref, a null list is replaced by a new one that the caller then sees, and
            // every recursive call fills that same list.
            if (list == null)
            {
                list = new List<T>();
            }

            var count = VisualTreeHelper.GetChildrenCount(dependencyObject);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(dependencyObject, i);
                // A match is added without searching below it. Other children are searched
                // depth-first in child-index order.
                if (child is T)
                {
                    list.Add(child as T);
                }
                else
                {
                    FindChildControl(child, ref list);
                }
            }
        }
        /// <summary>
        /// 刷新UI
        /// </summary>
        public void RefreshUI()
        {
            // Reapplies only the border and background keys and only while enabled. The text box
            // and list selection are left as they are.
            if (IsEnabled)
            {
                MainBorder.SetBorderBrushKey(MainBorderBrushKey);
                MainBorder.SetBackgroundKey(MainBorderBackgroudKey);
            }
        }

        /// <summary>
        /// 关闭字体列表
        /// </summary>
        public void HidePopup()
        {
            // Closes the list outright instead of going through ShowPopup.
            PalettePop.IsOpen = false;
        }
    }
}
