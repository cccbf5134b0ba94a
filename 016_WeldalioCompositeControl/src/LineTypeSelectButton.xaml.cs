/*
 * Button that shows a sample line in the chosen dash pattern and opens a list popup for picking
 * another pattern. The popup is created on the first mouse-up and kept afterwards. Its list box's
 * SelectionChanged feeds back into LineType, whose setter raises LineTypeChangedEvent, restyles
 * the sample through SetLineType and moves the list selection to match. The brush, size and corner
 * properties start from theme brushes and fixed sizes, and Disabled and IsEnableHoverChange follow
 * IsEnabled.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Interaction logic for LineTypeSelectButton.xaml
    /// </summary>
    public partial class LineTypeSelectButton
    {
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(LineTypeSelectButton), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register("Disabled", typeof(bool), typeof(LineTypeSelectButton), new PropertyMetadata(false));

        public static readonly DependencyProperty MainBorderThicknessProperty =
            DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(LineTypeSelectButton), new PropertyMetadata(new Thickness(1)));

        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
            DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(LineTypeSelectButton), new PropertyMetadata(new CornerRadius(2)));

        /// <summary>
        /// The Theme brush here is only the type-wide default; the constructor binds each brush
        /// property to the matching resource key instead.
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty =
            DependencyProperty.Register("MainBorderBrush", typeof(System.Windows.Media.Brush), typeof(LineTypeSelectButton),
                new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));

        public static readonly DependencyProperty MainBorderBackgroudProperty =
            DependencyProperty.Register("MainBorderBackgroud", typeof(System.Windows.Media.Brush), typeof(LineTypeSelectButton),
                new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
            DependencyProperty.Register("MainBorderHoverBackgroud", typeof(System.Windows.Media.Brush), typeof(LineTypeSelectButton),
                new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
            DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(System.Windows.Media.Brush), typeof(LineTypeSelectButton),
                new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public static readonly DependencyProperty MainBorderHoverBrushProperty =
            DependencyProperty.Register("MainBorderHoverBrush", typeof(System.Windows.Media.Brush), typeof(LineTypeSelectButton),
                new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public static readonly DependencyProperty MainBorderWidthProperty =
            DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(LineTypeSelectButton),
                new PropertyMetadata(28d));

        public static readonly DependencyProperty MainBorderHeightProperty =
            DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(LineTypeSelectButton),
                new PropertyMetadata(24d));

        /// <summary>
        /// Raised with the new value before SetLineType stores it, so a handler that reads LineType
        /// still sees the old value.
        /// </summary>
        public event System.Action<LineTypeSelectButton, int> LineTypeChangedEvent;

        private LineTypeSelectPopup _lineTypeSelectPopup;

        private int _lineType;
        public int LineType
        {
            get { return _lineType; }
            set
            {
                // Setting the current value does nothing: no event, no restyle and no list update.
                // This stops the loop when the list selection change below calls back into this
                // setter with the same value.
                if (_lineType != value)
                {
                    if (LineTypeChangedEvent != null)
                    {
                        LineTypeChangedEvent(this, value);
                    }

                    // Only 0, 1 and 2 are stored. Any other value still raises the event but
                    // leaves _lineType and the dash pattern as they were, so setting that value
                    // again raises the event again.
                    SetLineType(value);
                    if (this._lineTypeSelectPopup != null)
                    {
                        // The index is the line type itself, so the list items must sit in the
                        // order of their Tag values for the SelectionChanged round trip to settle
                        // on the same value.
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

        public System.Windows.Media.Brush MainBorderBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        public System.Windows.Media.Brush MainBorderBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        public System.Windows.Media.Brush MainBorderHoverBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public System.Windows.Media.Brush MainBorderDisabledBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public System.Windows.Media.Brush MainBorderHoverBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderHoverBrushProperty); }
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

            // Resource references replace the static defaults, so these brushes follow later
            // changes to the resources under those keys.
            this.SetResourceReference(LineTypeSelectButton.MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(LineTypeSelectButton.MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(LineTypeSelectButton.MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(LineTypeSelectButton.MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(LineTypeSelectButton.MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both flags are rederived from IsEnabled on every change, so a value set on them
            // directly lasts only until IsEnabled next changes.
            IsEnableHoverChange = this.IsEnabled;
            Disabled = !this.IsEnabled;
        }

        private void MainBorder_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The popup is built on the first click and reused afterwards. ShowLineTypePopup
            // toggles it, so clicks alternately open and close it.
            if (_lineTypeSelectPopup == null)
            {
                InitThicknessSelectPopup();
            }

            this._lineTypeSelectPopup.ShowLineTypePopup(this.MainBorder);
        }

        private void LineTypeLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a ListBoxItem whose Tag parses as an int changes LineType; for example, Tag "1"
            // gives the 3-on, 1-off dash. A missing selection, a missing Tag or a non-numeric Tag
            // leaves LineType unchanged.
            var dataValue = (sender as System.Windows.Controls.ListBox).SelectedItem as ListBoxItem;

            int itemValue = -1;
            if (dataValue != null && dataValue.Tag != null && int.TryParse(dataValue.Tag.ToString(), out itemValue))
            {
                this.LineType = itemValue;
            }
        }

        /// <summary>
        /// Dash lengths are multiples of the stroke thickness: {1, 0} draws a solid line, {3, 1}
        /// gives long dashes with short gaps, and {1.5, 1.5} gives equal dashes and gaps.
        /// </summary>
        private void SetLineType(int type)
        {
            switch (type)
            {
                case 0:
                    _lineType = 0;
                    this.line.StrokeDashArray = new DoubleCollection() { 1, 0 };
                    break;
                case 1:
                    _lineType = 1;
                    this.line.StrokeDashArray = new DoubleCollection() { 3, 1 };
                    break;
                case 2:
                    _lineType = 2;
                    this.line.StrokeDashArray = new DoubleCollection() { 1.5, 1.5 };
                    break;
            }
        }

        private void InitThicknessSelectPopup()
        {
            _lineTypeSelectPopup = new LineTypeSelectPopup();
            _lineTypeSelectPopup.PlacementTarget = this.MainBorder;
            // The current type is selected before the handler is attached, so this initial
            // selection does not call back into LineType.
            _lineTypeSelectPopup.LineTypeLB.SelectedIndex = this.LineType;
            _lineTypeSelectPopup.LineTypeLB.SelectionChanged += LineTypeLB_SelectionChanged;
        }

        public void HidePopup()
        {
            // There is nothing to close if the button was never clicked, since the popup is only
            // created on the first click.
            if (this._lineTypeSelectPopup != null)
            {
                this._lineTypeSelectPopup.IsOpen = false;
            }
        }
    }
}
