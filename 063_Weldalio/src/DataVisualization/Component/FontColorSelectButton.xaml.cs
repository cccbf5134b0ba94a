/*
 * Drives a font-colour picker button. Releasing the mouse on the main border calls the palette
 * popup's ShowPopup. Each Border found inside the popup's plColor element is a swatch whose Tag
 * holds a theme brush key. Clicking a swatch stores its key in BrushKey, which frames only the
 * matching swatch, paints the popup's BoderIn and the ColorRectBorder strip with that colour, and
 * then raises FontBrushKeyChangedEvent. The styling properties keep their theme keys in fields,
 * and the hover, enable and RefreshUI paths read those fields back to restore the idle look.
 */
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// FontColorSelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class FontColorSelectButton : UserControl
    {
        /// <summary>
        /// Swatch borders collected once by the constructor from the palette's visual tree.
        /// SelectColorBorder and the click wiring use only this list, so a Border not found at
        /// construction is neither clickable nor highlighted.
        /// </summary>
        private List<Border> colorBorders = new List<Border>();

        /// <summary>
        /// Raised only by a swatch click, after BrushKey has been updated, with this control and
        /// the clicked key. Assigning BrushKey from code updates the visuals but does not raise it.
        /// </summary>
        public event Action<FontColorSelectButton, string> FontBrushKeyChangedEvent;//字体颜色发生变化

        private string brushKey;

        public string BrushKey
        {
            get { return brushKey; }
            set
            {
                // Assigning the current key again skips all restyling. Clicking the already
                // selected swatch therefore changes nothing on screen, but ColorBorder_MouseDown
                // still raises the event.
                if (brushKey != value)
                {
                    brushKey = value;
                    SelectColorBorder(value);

                    // The popup's BoderIn and the small ColorRectBorder strip both show the chosen
                    // colour; value and brushKey are equal at this point.
                    PalettePop.BoderIn.SetBackgroundKey(value);
                    ColorRectBorder.SetBackgroundKey(brushKey);
                }
            }
        }

        /// <summary>
        /// 设置是否启用的属性
        /// </summary>        
        private bool _enable
        {
            // Write-only: assigning it only runs the background swap in SetEnableStyle, and the
            // flag itself is not stored.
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

        /// <summary>
        /// Idle background key. Besides its setter, Border_MouseLeave, SetEnableStyle (when
        /// enabling) and RefreshUI apply it.
        /// </summary>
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
                // Only stored; the new key takes effect at the next Border_MouseEnter.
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
                // Only stored; it is read at the next Border_MouseEnter.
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
                // Applied to MainGrid rather than MainBorder. The height setter below does the
                // same.
                MainGrid.Width = value;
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
                MainGrid.Height = value;
            }
        }

        /// <summary>
        /// 外边框宽度
        /// </summary>
        private int _borderOutWidth = 14;
        public int BorderOutWidth
        {
            get { return _borderOutWidth; }
            set
            {
                _borderOutWidth = value;
                FontAIcon.Width = value;
                // When this setter runs, the colour strip is one unit narrower than the icon and a
                // sixth of that in height, using integer division. For example, 14 gives a strip
                // 13 wide and 13 / 6 = 2 high.
                ColorRectBorder.Width = value - 1;
                ColorRectBorder.Height = (value - 1) / 6;
            }
        }

        /// <summary>
        /// 外边框高度
        /// </summary>
        private int _borderOutHeight = 14;
        public int BorderOutHeight
        {
            get { return _borderOutHeight; }
            set
            {
                _borderOutHeight = value;
                FontAIcon.Height = value;
            }
        }

        /// <summary>
        /// 设置字体图标、颜色的填充色
        /// </summary>
        private string _iconFillBrushKey = BrushKeys.Gray9;
        public string IconFillBrushKey
        {
            get { return _iconFillBrushKey; }
            set
            {
                _iconFillBrushKey = value;
                // The brush is looked up once here. Border_MouseLeave and RefreshUI look it up
                // again from the stored key.
                FontAIcon.IconFill = Theme.Brushes[value];
            }
        }

        /// <summary>
        /// 设置字体图标、颜色光标悬停的填充色
        /// </summary>
        private string _iconHoverBrushKey = BrushKeys.Gray9;
        public string IconHoverBrushKey
        {
            get { return _iconHoverBrushKey; }
            set
            {
                _iconHoverBrushKey = value;
                FontAIcon.IconHoverFill = Theme.Brushes[value];
            }
        }



        /// <summary>
        /// 初始化函数
        /// </summary>
        public FontColorSelectButton()
        {
            InitializeComponent();

            
            // The search stops descending at each Border it finds, so a Border nested inside a
            // swatch is not collected. If no Border is reachable yet, the list stays empty and no
            // swatch reacts to clicks.
            FindChildControl(PalettePop.plColor, ref colorBorders);

            // The lambda parameter reuses the name MainBorder, but here it is each swatch, not the
            // main border field.
            colorBorders?.ForEach(MainBorder =>
            {
                MainBorder.MouseDown += ColorBorder_MouseDown;
            });
        }

        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The swatch's Tag text becomes the new key, so each Tag must hold a key that
            // SetBackgroundKey and Theme.Brushes accept.
            BrushKey = (sender as Border).Tag.ToString();
            FontBrushKeyChangedEvent?.Invoke(this, BrushKey);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover switches border, background and icon fill to the hover keys. Border_MouseLeave
            // restores the idle keys instead of whatever was shown before.
            MainBorder.BorderBrush = Theme.Brushes[MainBorderMouseEnterBorderBrushKey];
            MainBorder.Background = Theme.Brushes[MainBorderMouseEnterBackgroundBrushKey];
            FontAIcon.IconFill = Theme.Brushes[IconHoverBrushKey];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[MainBorderBrushKey];
            MainBorder.Background = Theme.Brushes[MainBorderBackgroudKey];
            FontAIcon.IconFill = Theme.Brushes[IconFillBrushKey];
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
                // Enabling restores the configured MainBorderBackgroudKey.
                MainBorder.SetBackgroundKey(MainBorderBackgroudKey);
            }
            else
            {
                // The disabled look is the fixed F3 background key, whatever keys are configured.
                // The border brush and icon fill are left as they are.
                MainBorder.SetBackgroundKey(BrushKeys.F3);
            }
        }

        /// <summary>
        /// 选中选项变色
        /// </summary>
        private void SelectColorBorder(string borderKey)
        {
            // Swatches whose Tag text equals borderKey get a 2-unit Gray10 frame with 3-unit
            // corners, and all others lose frame and rounding. A key that matches no Tag, or a
            // null key, clears every highlight.
            colorBorders.ForEach(o =>
            {
                if (o.Tag.ToString().Equals(borderKey))
                {
                    o.BorderBrush = Theme.Brushes[BrushKeys.Gray10];
                    o.CornerRadius = new CornerRadius(3);
                    o.BorderThickness = new Thickness(2);
                }
                else
                {
                    o.BorderBrush = null;
                    o.CornerRadius = new CornerRadius(0);
                    o.BorderThickness = new Thickness(0);
                }
            });
        }

        /// <summary>
        /// 遍历控件树获取<T> 指定类型的控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dependencyObject"></param>
        /// <param name="list"></param>
        private void FindChildControl<T>(DependencyObject dependencyObject, ref List<T> list) where T : DependencyObject
        {
            // Through ref, a null list is replaced by a new one that the caller then sees.
            // Recursive calls pass the same list down, so every match lands in one list.
            if (list == null)
            {
                list = new List<T>();
            }

            var count = VisualTreeHelper.GetChildrenCount(dependencyObject);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(dependencyObject, i);
                // A match is added without searching its own children, so only the outermost T on
                // each branch is collected. Children that do not match are searched depth-first in
                // child-index order.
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
            // Does nothing while disabled, so the F3 background stays. When enabled, it looks up
            // every stored key again, including the BrushKey shown in BoderIn and the swatch
            // highlight.
            if (IsEnabled)
            {
                MainBorder.SetBorderBrushKey(MainBorderBrushKey);
                MainBorder.SetBackgroundKey(MainBorderBackgroudKey);

                PalettePop.BoderIn.SetBackgroundKey(BrushKey);

                FontAIcon.IconFill = Theme.Brushes[IconFillBrushKey];
                FontAIcon.IconHoverFill = Theme.Brushes[IconHoverBrushKey];
                SelectColorBorder(brushKey);
            }
        }

        /// <summary>
        /// 关闭颜色列表
        /// </summary>
        public void HidePopup()
        {
            // Closes the palette outright instead of going through ShowPopup.
            PalettePop.IsOpen = false;
        }
    }
}
