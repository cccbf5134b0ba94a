/*
 * Drives a small button that shows a mosaic icon over the chosen colour and opens a palette popup
 * on mouse-up, with colour swatches and an opacity slider. During construction every Border under
 * the popup's colour panel is collected and wired, so clicking one sets BrushKey and raises
 * BrushKeyChangedEvent. The slider and ColorOpacity feed each other: the slider holds a
 * transparency percentage, ColorOpacity stores one minus it, and ColorOpacity writes the slider
 * back. Size, thickness and brush-key properties push their values straight onto the named XAML
 * elements, while the hover keys are only read by the mouse-enter handler.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DataVisualization.Component;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// MosaicColorAndOpacityButton.xaml 的交互逻辑
    /// </summary>
    public partial class MosaicColorAndOpacityButton : UserControl
    {
        /// <summary>
        /// Raised only from a swatch click, even when the clicked key equals the current one;
        /// setting BrushKey in code does not raise it.
        /// </summary>
        public event Action<MosaicColorAndOpacityButton, string> BrushKeyChangedEvent;
        public event Action<MosaicColorAndOpacityButton, double> OpacityChangedEvent;
        /// <summary>
        /// Swatch borders found under PalettePop.plColor; the Tag of each one holds the brush key
        /// it stands for.
        /// </summary>
        private List<Border> colorBorders = new List<Border>();
        private string brushKey;

        public string BrushKey
        {
            get { return brushKey; }
            set
            {
                // An equal key skips the repaint; a new key highlights its swatch and paints both
                // the popup's inner border and BorderOut with it.
                if (brushKey != value)
                {
                    brushKey = value;
                    //背景色设置选中的颜色
                    SelectColorBorder(value);
                    BorderExtension.SetBackgroundKey(PalettePop.BoderIn, value);
                    BorderExtension.SetBackgroundKey(BorderOut, value);
                }
            }
        }
        /// <summary>
        /// Write-only; assigning it just forwards the value to SetEnableStyle.
        /// </summary>
        private bool _enable
        {
            set { SetEnableStyle(value); }
        }

        /// <summary>
        /// Starting at NaN makes the first assignment always pass the inequality check, because NaN
        /// compares unequal to every value.
        /// </summary>
        private double colorOpacity = double.NaN;

        public double ColorOpacity
        {
            get { return colorOpacity; }
            set
            {
                if (colorOpacity != value)
                {
                    // Handlers run before the field is updated, so reading ColorOpacity inside a
                    // handler gives the old value.
                    OpacityChangedEvent?.Invoke(this, value);
                    colorOpacity = value;
                    PalettePop.BoderIn.Opacity= colorOpacity;
                    BorderOut.Opacity = colorOpacity;
                    // The slider shows transparency, so opacity 0.7 puts it at 30. This write
                    // re-enters OpacitySlider_ValueChanged, which recomputes ColorOpacity; the
                    // inequality check ends the round trip once the value maps back unchanged.
                    PalettePop.OpacitySlider.Value = (1 - colorOpacity) * 100;
                }
            }
        }

        //按钮边框宽度
        private int _buttonBorderThickness = 1;

        public int ButtonBorderThickness
        {
            get => _buttonBorderThickness;
            set
            {
                _buttonBorderThickness = value;
                MainBorder.BorderThickness = new Thickness(value);
                // A zero thickness also squares the corners; a later non-zero thickness leaves the
                // radius at zero.
                if (value == 0)
                {
                    MainBorder.CornerRadius = new CornerRadius(0);
                }
            }
        }

        //主框背景色
        private string _mainBorderBackgroudKey = BrushKeys.F1;

        public string MainBorderBackgroudKey
        {
            get => _mainBorderBackgroudKey;
            set
            {
                _mainBorderBackgroudKey = value;
                BorderExtension.SetBackgroundKey(MainBorder, MainBorderBackgroudKey);
            }
        }
        //主框边框颜色
        private string _mainBorderBrushKey = BrushKeys.L2;

        public string MainBorderBrushKey
        {
            get => _mainBorderBrushKey;
            set
            {
                _mainBorderBrushKey = value;
                BorderExtension.SetBorderBrushKey(MainBorder, MainBorderBrushKey);
            }
        }

        //鼠标悬浮主框背景色
        private string _mainBorderMouseEnterBackgroundBrushKey = BrushKeys.F4;

        /// <summary>
        /// This key and the next one are only stored; Border_MouseEnter looks them up, so a change
        /// shows on the next mouse enter.
        /// </summary>
        public string MainBorderMouseEnterBackgroundBrushKey
        {
            get => _mainBorderMouseEnterBackgroundBrushKey;
            set
            {
                _mainBorderMouseEnterBackgroundBrushKey = value;
            }
        }

        //鼠标悬浮主框边框颜色
        private string _mainBorderMouseEnterBorderBrushKey = BrushKeys.L4;
        public string MainBorderMouseEnterBorderBrushKey
        {
            get => _mainBorderMouseEnterBorderBrushKey;
            set
            {
                _mainBorderMouseEnterBorderBrushKey = value;
            }
        }

        //主框宽
        private int _mainBorderWidth = 28;
        public int MainBorderWidth
        {
            get => _mainBorderWidth;
            set
            {
                _mainBorderWidth = value;
                MainBorder.Width = value;
            }
        }

        //主框高
        private int _mainBorderHeight = 24;
        public int MainBorderHeight
        {
            get => _mainBorderHeight;
            set
            {
                _mainBorderHeight = value;
                MainBorder.Height = value;
            }
        }

        //内框宽
        private int _borderOutWidth = 20;
        public int BorderOutWidth
        {
            get => _borderOutWidth;
            set
            {
                _borderOutWidth = value;
                // The icon stays 2 units inside the frame: a width of 20 gives an 18-unit icon,
                // while MosaicBorder and BorderOut get the full 20.
                MosaicIcon.Width = value - 2;
                MosaicBorder.Width = value;
                BorderOut.Width = value;
            }
        }

        //内框高
        private int _borderOutHeight = 16;
        public int BorderOutHeight
        {
            get => _borderOutHeight;
            set
            { 
                _borderOutHeight = value;
                MosaicIcon.Height = value - 2;
                MosaicBorder.Height = value;
                BorderOut.Height = value;
            }
        }

        public MosaicColorAndOpacityButton()
        {
            InitializeComponent();
            // Collects Borders depth-first under the colour panel. The search does not descend
            // into a matched Border, so Borders nested inside a swatch are not collected.
            this.FindChildControl(PalettePop.plColor, ref colorBorders);
            // The lambda parameter is each collected swatch, not the MainBorder field whose name
            // it shares.
            colorBorders?.ForEach(MainBorder => 
            { 
                MainBorder.MouseDown += ColorBorder_MouseDown; 
            });
            PalettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
        }

        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            // The swatch's Tag string becomes the key; the setter repaints before the event
            // reports the key.
            BrushKey = border.Tag.ToString();
            BrushKeyChangedEvent?.Invoke(this, BrushKey);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Theme.Brushes is indexed by the stored keys, so the hover look follows whatever
            // brushes the theme holds under those keys.
            this.MainBorder.BorderBrush = Theme.Brushes[this.MainBorderMouseEnterBorderBrushKey];
            this.MainBorder.Background = Theme.Brushes[this.MainBorderMouseEnterBackgroundBrushKey];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.MainBorder.BorderBrush = Theme.Brushes[this.MainBorderBrushKey];
            this.MainBorder.Background = Theme.Brushes[this.MainBorderBackgroudKey];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Routes the new enabled state through the write-only _enable property to
            // SetEnableStyle.
            this._enable = this.IsEnabled;
        }
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.PalettePop.ShowPopup();
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Both values are truncated to whole percents, so a move within one percent, such as
            // from 30.2 to 30.8, is ignored.
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (oldValue != newValue)
            {
                PalettePop.TxtPercent.Text = newValue + "%";
                // The slider value is a transparency percentage: 25 shows "25%" and gives an
                // opacity of 0.75.
                ColorOpacity =1- newValue / 100D;
            }
        }

        private void SetEnableStyle(bool isEnable)
        {
            if (isEnable)
            {
                BorderExtension.SetBackgroundKey(MainBorder, MainBorderBackgroudKey);
            }
            else
            {
                // A disabled button uses the F3 background; enabling it again restores
                // MainBorderBackgroudKey.
                BorderExtension.SetBackgroundKey(MainBorder, BrushKeys.F3);
            }
        }

        private void SelectColorBorder(string borderKey)
        {
            // Swatches whose Tag matches get a 2-unit Gray10 rounded frame and all others are
            // cleared; with no match, every swatch is left plain.
            colorBorders.ForEach(o =>
            {
                if (o.Tag.ToString().Equals(borderKey))
                {
                    o.BorderBrush = Theme.Brushes[BrushKeys.Gray10];
                    o.CornerRadius = new CornerRadius(3,3,3,3);
                    o.BorderThickness = new Thickness(2,2,2,2);
                }
                else
                {
                    o.BorderBrush = null;
                    o.CornerRadius = new CornerRadius(0, 0, 0, 0);
                    o.BorderThickness = new Thickness(0, 0, 0, 0);
                }
            });
        }

        private void FindChildControl<T>(DependencyObject dependencyObject, ref List<T> list) where T : DependencyObject
        {
            // A null list is replaced by a new one, which reaches the caller through ref;
            // otherwise matches are appended to what the list already holds.
            if (list == null)
            {
                list = new List<T>();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(dependencyObject, i);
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

        public void RefreshUI()
        {
            // Reapplies the border, background and selected-colour brushes from the stored keys;
            // does nothing while the control is disabled.
            if (this.IsEnabled)
            {
                BorderExtension.SetBorderBrushKey(MainBorder, MainBorderBrushKey);
                BorderExtension.SetBackgroundKey(MainBorder, MainBorderBackgroudKey);
                BorderExtension.SetBackgroundKey(PalettePop.BoderIn, BrushKey);
                BorderExtension.SetBackgroundKey(BorderOut, BrushKey);
                SelectColorBorder(this.brushKey);
            }
        }

        public void HidePopup() { 
            // Closes the palette by setting IsOpen directly.
            PalettePop.IsOpen = false;
        }
    }
}
