/*
 * Code-behind for a bordered icon button whose MainBorder and MainIcon come from its XAML. Colours
 * are theme brush key strings: a setter stores the key and either looks it up at once through
 * Theme.Brushes or hands it to BorderExtension as an attached key. Hover and the checked state use
 * the same "mouse enter" keys, so mouse events restyle only an unchecked button.
 * HandleThemeColorChanged looks the brushes up again through RefreshUI. Most setters write to a
 * XAML element, so they work only after InitializeComponent has run in the constructor.
 */
using Weldalio.UI.Attach;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// SimpleSvgButton.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleSvgButton : UserControl, INewThemeColorChangedInterface, ICheckable
    {
        #region public props
        private bool _isChecked
;
        /// <summary>
        /// Virtual so that TipSvgButton can replace it. While the control is disabled, a set is
        /// ignored completely, so both the flag and the brushes keep their old values.
        /// </summary>
        public virtual bool IsChecked
        {
            get => _isChecked
;
            set
            {
                if (!IsEnabled)
                {
                    return;
                }

                _isChecked = value;

                SetBrushes(value);
            }
        }

        /// <summary>
        /// The brushes are looked up once, when this runs, so they do not follow a theme change
        /// until SetBrushes is called again. Checked uses the same three keys as mouse-enter, so a
        /// checked button looks permanently hovered.
        /// </summary>
        private void SetBrushes(bool isChecked)
        {
            if (isChecked)
            {
                MainBorder.BorderBrush = Theme.Brushes[MainBorderMouseEnterBorderBrushKey];
                MainBorder.Background = Theme.Brushes[MainBorderMouseEnterBackgroundBrushKey];
                MainIcon.IconFill = Theme.Brushes[IconFillHoverBrushKey];
            }
            else
            {
                MainBorder.BorderBrush = Theme.Brushes[MainBorderBrushKey];
                MainBorder.Background = Theme.Brushes[MainBorderBackgroudKey];
                MainIcon.IconFill = Theme.Brushes[IconFillBrushKey];
            }
        }

        /// <summary>
        /// These fields start at 0 or null, and their getters report that value until the matching
        /// setter has run.
        /// </summary>
        private double _cornerRadius;
        private int _iconWith;
        private int _iconHeight;
        private Geometry _mainIconGeometry;
        private string _mainIconGeometryKey;

        /// <summary>
        /// Border线条厚度，默认为1
        /// </summary>
        public int ButtonBorderThickness
        {
            get => _buttonBorderThickness;
            set
            {
                _buttonBorderThickness = value;
                // Applies the same thickness to all four sides; for example, 2 gives
                // Thickness(2,2,2,2).
                MainBorder.BorderThickness = new Thickness(value);
            }
        }

        /// <summary>
        /// Border背景色key, 默认为Brush.F1
        /// </summary>
        public string MainBorderBackgroudKey
        {
            get => _mainBorderBackgroudKey;
            set
            {
                _mainBorderBackgroudKey = value;
                // Unlike SetBrushes, this passes the key to BorderExtension rather than looking it
                // up here, so later brush assignments in this class can override it.
                BorderExtension.SetBackgroundKey(MainBorder, value);
            }
        }

        /// <summary>
        /// Border边线色key, 默认为Brush.L2
        /// </summary>
        public string MainBorderBrushKey
        {
            get => _mainBorderBrushKey;
            set
            {
                _mainBorderBrushKey = value;
                BorderExtension.SetBorderBrushKey(MainBorder, value);
            }
        }

        public string MainBorderMouseEnterBackgroundBrushKey { get; set; } = "Brush.F4";
        /// <summary>
        /// Private, so only this class can change the hover border key; the hover background key
        /// above is public.
        /// </summary>
        private string MainBorderMouseEnterBorderBrushKey { get; set; } = "Brush.L4";
        /// <summary>
        /// 设置宽度， 默认为20
        /// </summary>
        public int MainBorderWidth
        {
            // Reports the stored value. That value reaches MainBorder.Width only when this setter
            // runs, so the default of 20 is not applied by itself.
            get => _mainBorderWidth;
            set
            {
                _mainBorderWidth = value;
                this.MainBorder.Width = value;
            }
        }

        /// <summary>
        /// 设置高度， 默认为16
        /// </summary>
        public int MainBorderHeight
        {
            get => _mainBorderHeight;
            set
            {
                _mainBorderHeight = value;
                this.MainBorder.Height = value;
            }
        }

        /// <summary>
        /// 设置圆角角度
        /// </summary>
        public double CornerRadius
        {
            get => _cornerRadius;
            set
            {
                _cornerRadius = value;
                this.MainBorder.CornerRadius = new CornerRadius(value);
            }
        }

        private int _buttonBorderThickness = 1;
        private string _mainBorderBackgroudKey = "Brush.F1";
        private string _mainBorderBrushKey = "Brush.L2";
        private int _mainBorderWidth = 20;
        private int _mainBorderHeight = 16;
        private string _iconFillBrushKey = "Brush.Gray8";
        private string _iconFillHoverBrushKey = "Brush.Gray9";

        public string IconFillBrushKey
        {
            get => _iconFillBrushKey;
            set
            {
                _iconFillBrushKey = value;
                // Overwrites the icon's current fill at once, even while the button is checked or
                // hovered.
                MainIcon.IconFill = Theme.Brushes[value];
            }
        }

        public string IconFillHoverBrushKey
        {
            get => _iconFillHoverBrushKey;
            set
            {
                _iconFillHoverBrushKey = value;
                // Sets MainIcon's own hover fill. The mouse-enter handler also assigns this key's
                // brush directly to IconFill.
                MainIcon.IconHoverFill = Theme.Brushes[value];
            }
        }

        /// <summary>
        /// 设置Icon的宽度
        /// </summary>
        public int IconWidth
        {
            get => _iconWith;
            set
            {
                _iconWith = value;
                this.MainIcon.Width = value;
            }
        }

        /// <summary>
        /// 设置Icon的高度
        /// </summary>
        public int IconHeight
        {
            get => _iconHeight;
            set
            {
                _iconHeight = value;
                this.MainIcon.Height = value;
            }
        }

        /// <summary>
        /// 设置图标集合
        /// </summary>
        public Geometry MainIconGeometry
        {
            get => _mainIconGeometry;
            set
            {
                _mainIconGeometry = value;
                MainIcon.IconGeometry = value;
            }
        }

        /// <summary>
        /// 根据geometry key 设置图标集合
        /// </summary>
        public string MainIconGeometryKey
        {
            get => _mainIconGeometryKey;
            set
            {
                _mainIconGeometryKey = value;
                // Stores a resource reference, so the icon follows later changes to the resource.
                // Whichever of this and MainIconGeometry is set last decides the icon.
                MainIcon.SetResourceReference(WeldalioIcon.IconGeometryProperty, value);
            }
        }

        #endregion

        public SimpleSvgButton()
        {
            // Must come first, because MainIcon and MainBorder are created by InitializeComponent.
            InitializeComponent();
            MainIcon.IconStretch = Stretch.None;   //默认图标无拉伸
        }

        /// <summary>
        /// Called on theme change, because the brushes assigned earlier are fixed brush objects
        /// that do not update themselves.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            RefreshUI();
        }

        #region 事件

        private void MainBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            // Skipped while checked, because checked already shows these brushes. MouseLeave skips
            // for the same reason, so that leaving the button does not drop the checked look.
            if (!IsChecked)
            {
                MainBorder.BorderBrush = Theme.Brushes[MainBorderMouseEnterBorderBrushKey];
                MainBorder.Background = Theme.Brushes[MainBorderMouseEnterBackgroundBrushKey];
                MainIcon.IconFill = Theme.Brushes[IconFillHoverBrushKey];
            }
        }

        private void MainBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsChecked)
            {
                MainBorder.BorderBrush = Theme.Brushes[MainBorderBrushKey];
                MainBorder.Background = Theme.Brushes[MainBorderBackgroudKey];
                MainIcon.IconFill = Theme.Brushes[IconFillBrushKey];
            }
        }

        private void MainIcon_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads the control's own IsEnabled rather than the event's new value for MainIcon.
            SetEnableStyle(IsEnabled);
        }

        private void SetEnableStyle(bool isEnable)
        {
            if (isEnable)
            {
                // Uses fixed keys rather than MainBorderBackgroudKey, so enabling the icon again
                // resets a custom background key to "Brush.F1".
                BorderExtension.SetBackgroundKey(MainBorder, "Brush.F1");
            }
            else
            {
                BorderExtension.SetBackgroundKey(MainBorder, "Brush.F3");
            }
        }

        public void RefreshUI()
        {
            // While disabled, nothing is reapplied, so the disabled background set by
            // SetEnableStyle stays.
            if (IsEnabled)
            {
                SetBrushes(IsChecked);
            }
        }
        #endregion
    }
}
