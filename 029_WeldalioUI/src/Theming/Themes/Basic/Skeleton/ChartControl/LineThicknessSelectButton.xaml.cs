/*
 * A small bordered button that draws a line at the current thickness and opens a list popup for
 * picking a new one. The popup is created on the first mouse-up, and its list's SelectionChanged
 * is wired to this control. Each selection whose item Tag parses as an integer updates
 * LineThickness and raises LineThicknessChangedEvent. The LineThickness setter in turn moves the
 * list's selection, so the two stay in step in both directions. The dependency properties carry
 * the border's size, corner radius and brushes, and the constructor binds the brushes to theme
 * resources.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// The custom controlled button for line thickness select
    /// </summary>
    public partial class LineThicknessSelectButton : UserControl
    {
        /// <summary>
        /// Raised with this button and the new thickness after a list selection is applied. It also
        /// fires when a code-side LineThickness change moves the popup's selection, because that
        /// change re-enters ListBox_SelectionChanged.
        /// </summary>
        public event Action<LineThicknessSelectButton, int> LineThicknessChangedEvent;

        private LineThicknessSelectPopup _thicknessPopup;
        /// <summary>
        /// Stays at 1 or more, because the setter replaces zero and negative values with 1.
        /// </summary>
        private int _lineThickness = 1;

        public int LineThickness
        {
            get { return _lineThickness; }
            // List item i is taken to hold thickness i + 1, so a value of 3 selects index 2. When
            // the index changes, SelectionChanged calls back into this setter with the same value.
            // That second pass leaves the index unchanged, so the loop stops there.
            set
            {
                if (value > 0)
                {
                    _lineThickness = value;
                    this.MainLine.StrokeThickness = value;
                    if (_thicknessPopup != null)
                    {
                        _thicknessPopup.ThicknessLB.SelectedIndex = value - 1;
                    }
                }
                else
                {
                    // A non-positive value falls back to a 1-unit line but clears the list
                    // selection instead of selecting the first item. A cleared selection has no
                    // item, so the handler raises no event.
                    _lineThickness = 1;
                    this.MainLine.StrokeThickness = 1;
                    if (_thicknessPopup != null)
                    {
                        _thicknessPopup.ThicknessLB.SelectedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to true and is kept equal to IsEnabled by UserControl_IsEnabledChanged;
        /// Disabled below is kept as its inverse.
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(LineThicknessSelectButton), new FrameworkPropertyMetadata(true));
        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }

        public static readonly DependencyProperty DisabledProperty =
             DependencyProperty.Register("Disabled", typeof(bool), typeof(LineThicknessSelectButton), new PropertyMetadata(false));
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        public static readonly DependencyProperty MainBorderThicknessProperty =
         DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(LineThicknessSelectButton), new PropertyMetadata(new Thickness(1)));
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
            DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(LineThicknessSelectButton), new PropertyMetadata(new CornerRadius(2)));
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        /// <summary>
        /// The registration default reads Theme.Brushes once, when the type is initialised. The
        /// constructor then replaces it on each instance with a resource reference under the same
        /// key.
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty =
             DependencyProperty.Register("MainBorderBrush", typeof(System.Windows.Media.Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));
        public System.Windows.Media.Brush MainBorderBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBackgroudProperty =
            DependencyProperty.Register("MainBorderBackgroud", typeof(System.Windows.Media.Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        public System.Windows.Media.Brush MainBorderBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
            DependencyProperty.Register("MainBorderHoverBackgroud", typeof(System.Windows.Media.Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));
        public System.Windows.Media.Brush MainBorderHoverBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
            DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(System.Windows.Media.Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public System.Windows.Media.Brush MainBorderDisabledBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBrushProperty =
            DependencyProperty.Register("MainBorderHoverBrush", typeof(System.Windows.Media.Brush), typeof(LineThicknessSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        public System.Windows.Media.Brush MainBorderHoverBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderWidthProperty =
            DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(LineThicknessSelectButton), new PropertyMetadata(28.0));
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHeightProperty =
            DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(LineThicknessSelectButton), new PropertyMetadata(24.0));
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }

        public LineThicknessSelectButton()
        {
            InitializeComponent();

            // Resource references let these brushes follow later changes to the BrushKeys
            // resources visible from this control, which the static defaults cannot do. The hover
            // border and the disabled background share key F3.
            this.SetResourceReference(LineThicknessSelectButton.MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(LineThicknessSelectButton.MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(LineThicknessSelectButton.MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(LineThicknessSelectButton.MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(LineThicknessSelectButton.MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        private void MainBorder_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The popup is built on first use, so before the first click LineThickness changes
            // only the drawn line.
            if (_thicknessPopup == null)
            {
                InitLineThicknessPopup();
            }
            // Toggles the popup open or closed beneath the main border.
            _thicknessPopup.ShowThicknessPopup(this.MainBorder);
        }

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ListBoxItem listBoxItem = (sender as System.Windows.Controls.ListBox).SelectedItem as System.Windows.Controls.ListBoxItem;
            int thickness = 0;
            // Items without a Tag, or with a Tag that is not an integer, are ignored. Example: Tag
            // "4" sets LineThickness to 4 and raises the event with 4.
            if (listBoxItem != null && listBoxItem.Tag != null && int.TryParse(listBoxItem.Tag.ToString(), out thickness))
            {
                LineThickness = thickness;

                LineThicknessChangedEvent?.Invoke(this, thickness);
            }
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }

        public void InitLineThicknessPopup()
        {
            // Creates the popup and anchors it to the main border.
            _thicknessPopup = new LineThicknessSelectPopup();
            _thicknessPopup.PlacementTarget = this.MainBorder;

            _thicknessPopup.ThicknessLB.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);

            // Re-applies the stored thickness so the new list shows it as selected. The handler is
            // already attached, so this raises LineThicknessChangedEvent when the selection moves.
            this.LineThickness = _lineThickness;
        }

        public void HidePopup()
        {
            // Does nothing when the popup has not been created yet.
            if (_thicknessPopup != null)
            {
                _thicknessPopup.IsOpen = false;
            }
        }
    }
}
