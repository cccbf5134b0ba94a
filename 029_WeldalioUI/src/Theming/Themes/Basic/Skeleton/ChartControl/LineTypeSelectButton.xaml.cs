/*
 * Implements a small chart toolbar button that shows the current dash style on its line shape and
 * lets the user pick another style from a LineTypeSelectPopup that is created on first use.
 * Clicking the border builds the popup once and then toggles it. Choosing an item in the popup's
 * list parses that item's Tag into a line type and writes it to LineType. That setter raises
 * LineTypeChangedEvent, redraws the dash pattern and pushes the index back to the list. Styling is
 * exposed as dependency properties whose brushes are bound to theme resources in the constructor,
 * and the enable state is mirrored into two flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// LineTypeSelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class LineTypeSelectButton : UserControl
    {
        /// <summary>
        /// Mirrors IsEnabled, as set in UserControl_IsEnabledChanged; it defaults to true, matching
        /// the false default of Disabled.
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(LineTypeSelectButton), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register("Disabled", typeof(bool), typeof(LineTypeSelectButton), new PropertyMetadata(false));
        public static readonly DependencyProperty MainBorderThicknessProperty =
            DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(LineTypeSelectButton), new PropertyMetadata(new Thickness(1.0)));

        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
            DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(LineTypeSelectButton), new PropertyMetadata(new CornerRadius(2.0)));
        /// <summary>
        /// Brush defaults are read from Theme.Brushes once, when the type is initialised; the
        /// constructor then replaces them on each instance with resource references under the same
        /// keys.
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty =
            DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));
        public static readonly DependencyProperty MainBorderBackgroudProperty =
            DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
            DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
            DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public static readonly DependencyProperty MainBorderHoverBrushProperty =
            DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(LineTypeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public static readonly DependencyProperty MainBorderWidthProperty =
            DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(LineTypeSelectButton), new PropertyMetadata(28.0));
        public static readonly DependencyProperty MainBorderHeightProperty =
            DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(LineTypeSelectButton), new PropertyMetadata(24.0));

        /// <summary>
        /// Stays null until the first click on the border and is reused after that, which is why
        /// LineType and HidePopup check it before use.
        /// </summary>
        private LineTypeSelectPopup _lineTypeSelectPopup;
        /// <summary>
        /// Starts at 0, so assigning 0 before any other value is ignored by the setter's equality
        /// check and leaves the dash pattern as it was.
        /// </summary>
        private int _lineType;

        public event Action<LineTypeSelectButton, int> LineTypeChangedEvent;

        /// <summary>
        /// The event fires before SetLineType runs, so a handler that reads LineType still sees the
        /// old value. Only 0, 1 and 2 update _lineType and the dash pattern; any other value still
        /// fires the event and is still written to the list's SelectedIndex.
        /// </summary>
        public int LineType
        {
            get
            {
                return _lineType;
            }
            set
            {
                if (_lineType != value)
                {
                    LineTypeChangedEvent?.Invoke(this, value);
                    SetLineType(value);
                    // Changing SelectedIndex can raise SelectionChanged, which re-enters this
                    // setter through LineTypeLB_SelectionChanged; the inequality check above ends
                    // that loop when the selected item's Tag equals the stored value.
                    if (_lineTypeSelectPopup != null)
                    {
                        _lineTypeSelectPopup.LineTypeLB.SelectedIndex = value;
                    }
                }

            }
        }
        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }
        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }
        public LineTypeSelectButton()
        {
            InitializeComponent();

            // Resource references replace the static defaults so each brush tracks the resource
            // under its key; the hover border and the disabled background share key F3.
            this.SetResourceReference(LineTypeSelectButton.MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(LineTypeSelectButton.MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(LineTypeSelectButton.MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(LineTypeSelectButton.MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(LineTypeSelectButton.MainBorderDisabledBackgroudProperty, BrushKeys.F3);

        }


        /// <summary>
        /// Derives both flags from IsEnabled on every change, so they always hold opposite values.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsEnableHoverChange = this.IsEnabled;
            Disabled = !this.IsEnabled;

        }

        /// <summary>
        /// The first click builds the popup; every click after that toggles it, because
        /// ShowLineTypePopup flips IsOpen.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_lineTypeSelectPopup == null)
            {
                InitThicknessSelectPopup();
            }
            _lineTypeSelectPopup.ShowLineTypePopup(MainBorder);
        }

        /// <summary>
        /// Deselection, items that are not ListBoxItem, and missing or non-numeric Tags are all
        /// ignored, leaving LineType unchanged.
        /// </summary>
        private void LineTypeLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lB = sender as ListBox;
            var item = lB.SelectedItem as ListBoxItem;
            if (item != null && item.Tag != null)
            {
                if (int.TryParse(item.Tag.ToString(), out int tag))
                {
                    LineType = tag;
                }
            }
        }

        /// <summary>
        /// StrokeDashArray entries are multiples of the line's StrokeThickness. {1,0} draws a solid
        /// line. With a thickness of 2, {3,1} gives 6-unit dashes and 2-unit gaps, and {1.5,1.5}
        /// gives dashes and gaps of equal length. Any other value matches no case and changes
        /// nothing.
        /// </summary>
        private void SetLineType(int type)
        {
            switch (type)
            {
                case 0:
                    _lineType = 0;
                    line.StrokeDashArray = new System.Windows.Media.DoubleCollection
                        {
                            1, 0
                        };
                    break;
                case 1:
                    _lineType = 1;
                    line.StrokeDashArray = new System.Windows.Media.DoubleCollection
                {
                    3, 1
                        };
                    break;
                case 2:
                    _lineType = 2;
                    line.StrokeDashArray = new System.Windows.Media.DoubleCollection
                    {
                        1.5, 1.5
                    };
                    break;
            }
        }

        private void InitThicknessSelectPopup()
        {
            // The initial index is set before the handler is attached, so syncing the list to the
            // current LineType does not call the setter again.
            _lineTypeSelectPopup = new LineTypeSelectPopup();
            _lineTypeSelectPopup.PlacementTarget = MainBorder;
            _lineTypeSelectPopup.LineTypeLB.SelectedIndex = LineType;
            _lineTypeSelectPopup.LineTypeLB.SelectionChanged += LineTypeLB_SelectionChanged;
        }

        /// <summary>
        /// Does nothing if the popup has never been created.
        /// </summary>
        public void HidePopup()
        {
            if (_lineTypeSelectPopup != null)
            {
                _lineTypeSelectPopup.IsOpen = false;
            }
        }
    }
}
