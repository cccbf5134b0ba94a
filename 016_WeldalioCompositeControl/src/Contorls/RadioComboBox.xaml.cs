/*
 * Adaptive ComboBox that shows its items as a row of buttons, as buttons plus an overflow
 * drop-down, or as a drop-down alone, depending on its actual width. Loading, width changes and
 * item changes all run UpdateDisplayMode, which picks a mode, and UpdateItemsSource, which splits
 * Items into ButtonItems and ComboBoxItems for the template to bind. Button clicks arrive through
 * SelectItemCommand and drop-down picks through the inner PART_ComboBox's SelectionChanged, and
 * both set the base SelectedItem. The inner drop-down is either bound one-way to that selection or
 * parked on a hidden "更多" placeholder while a button holds the selection. Two converters turn the
 * mode into visibility and decide which button shows as checked.
 */
using Weldalio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>
    ///  自适应的组合型控件：根据控件宽度动态显示按钮组或组合框
    /// </summary>
    public partial class RadioComboBox : ComboBox
    {
        /// <summary>
        /// Placeholder appended to the overflow list in partial mode; selecting it in the inner
        /// drop-down stands for "the selection is one of the buttons". It is collapsed so it does
        /// not appear as a row in the open list.
        /// </summary>
        protected readonly ComboBoxItem MoreItemItem;

        /// <summary>
        /// Computed from the width, so the setter is private; it starts as FullButtons until the
        /// first measurement.
        /// </summary>
        public static readonly DependencyProperty CurrentDisplayModeProperty = DependencyProperty.Register("CurrentDisplayMode", typeof(DisplayMode), typeof(RadioComboBox), new PropertyMetadata(DisplayMode.FullButtons));
        /// <summary>
        /// Set only by UpdateItemsSource; null while the mode shows no buttons.
        /// </summary>
        public static readonly DependencyProperty ButtonItemsProperty = DependencyProperty.Register("ButtonItems", typeof(IEnumerable), typeof(RadioComboBox), new PropertyMetadata());
        /// <summary>
        /// Set only by UpdateItemsSource; null in FullButtons mode.
        /// </summary>
        public static readonly DependencyProperty ComboBoxItemsProperty = DependencyProperty.Register("ComboBoxItems", typeof(IEnumerable), typeof(RadioComboBox), new PropertyMetadata());

        public static readonly DependencyProperty ButtonMinWidthProperty = DependencyProperty.Register("ButtonMinWidth", typeof(double), typeof(RadioComboBox), new PropertyMetadata(30.00));
        public static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register("ButtonWidth", typeof(double), typeof(RadioComboBox), new PropertyMetadata(30.00));
        public static readonly DependencyProperty ButtonMarginProperty = DependencyProperty.Register("ButtonMargin", typeof(Thickness), typeof(RadioComboBox), new PropertyMetadata(new Thickness(2, 0, 2, 0)));

        public static readonly DependencyProperty ComboBoxWidthProperty = DependencyProperty.Register("ComboBoxWidth", typeof(double), typeof(RadioComboBox), new PropertyMetadata(45.00));
        public static readonly DependencyProperty ComboBoxMarginProperty = DependencyProperty.Register("ComboBoxMargin", typeof(Thickness), typeof(RadioComboBox), new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        /// <summary>
        /// True when the current selection lies in the drop-down part rather than among the
        /// buttons.
        /// </summary>
        public static readonly DependencyProperty IsComboBoxSelectedProperty = DependencyProperty.Register("IsComboBoxSelected", typeof(bool), typeof(RadioComboBox), new PropertyMetadata(false));

        public enum DisplayMode
        {
            FullButtons,
            PartialButtons,
            ComboBoxOnly
        }
        public DisplayMode CurrentDisplayMode
        {
            get { return (DisplayMode)GetValue(CurrentDisplayModeProperty); }

            private set { SetValue(CurrentDisplayModeProperty, value); }
        }
        public IEnumerable ButtonItems
        {
            get { return (IEnumerable)GetValue(ButtonItemsProperty); }
            private set { SetValue(ButtonItemsProperty, value); }
        }
        public IEnumerable ComboBoxItems
        {
            get { return (IEnumerable)GetValue(ComboBoxItemsProperty); }
            private set { SetValue(ComboBoxItemsProperty, value); }

        }
        public double ButtonMinWidth
        {
            get { return (double)GetValue(ButtonMinWidthProperty); }
            set { SetValue(ButtonMinWidthProperty, value); }
        }
        public double ButtonWidth
        {
            get { return (double)GetValue(ButtonWidthProperty); }
            set { SetValue(ButtonWidthProperty, value); }
        }
        public Thickness ButtonMargin
        {
            get { return (Thickness)GetValue(ButtonMarginProperty); }
            set { SetValue(ButtonMarginProperty, value); }
        }
        public double ComboBoxWidth
        {
            get { return (double)GetValue(ComboBoxWidthProperty); }
            set { SetValue(ComboBoxWidthProperty, value); }
        }
        public Thickness ComboBoxMargin
        {
            get { return (Thickness)GetValue(ComboBoxMarginProperty); }
            set { SetValue(ComboBoxMarginProperty, value); }
        }
        public bool IsComboBoxSelected
        {
            get { return (bool)GetValue(IsComboBoxSelectedProperty); }
            private set { SetValue(IsComboBoxSelectedProperty, value); }
        }
        public RelayCommand SelectItemCommand { get; set; }
        /// <summary>
        /// Cleared while a resize rebuilds the inner drop-down, so selection changes it raises
        /// meanwhile are not taken as user picks.
        /// </summary>
        private bool _isManualOperateCombox = true;
        private ComboBox _comboBox;
        public ComboBox ComboBox
        {
            get
            {
                if (_comboBox == null)
                {
                    // Looked up lazily because template parts exist only once the template is
                    // applied; the result is cached, so the handler is attached once.
                    _comboBox = VisualTreeHelperExtension.find_visual_children<ComboBox>(this).FirstOrDefault(c => c.Name == "PART_ComboBox");
                    _comboBox.SelectionChanged += ComboBox_SelectionChanged;
                }
                return _comboBox;
            }
        }

        static RadioComboBox()
        {
            // Makes the control take the style keyed by its own type instead of the plain ComboBox
            // style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioComboBox), new FrameworkPropertyMetadata(typeof(RadioComboBox)));
        }

        public RadioComboBox()
        {
            MoreItemItem = new ComboBoxItem { Content = "更多", Visibility = Visibility.Collapsed };

            InitializeComponent();

            // The command a button invokes with its item; it routes to SelectButtonItem.
            SelectItemCommand = new RelayCommand(null, (obj) =>
            {
                SelectButtonItem(obj);
            });

            // Loaded gives the first real ActualWidth; SizeChanged then re-evaluates the mode on
            // every resize.
            this.Loaded += OnLoaded;
            this.SizeChanged += OnSizeChanged;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isManualOperateCombox && ComboBox.SelectedItem != null && ComboBox.SelectedItem != this.MoreItemItem)
            {
                // A pick made in the inner drop-down is pushed back as this control's selection.
                // The "更多" placeholder, and the empty selection the drop-down shows when the
                // control's selection is one of the buttons, are never pushed through.
                base.SelectedItem = ComboBox.SelectedItem;
                IsComboBoxSelected = true;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateDisplayMode();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width affects the layout, so height-only changes are ignored.
            if (e.WidthChanged)
            {
                _isManualOperateCombox = false;
                UpdateDisplayMode();
                UpdateItemsSource();
                _isManualOperateCombox = true;
            }
        }

        private void UpdateDisplayMode()
        {
            // With no items, or before layout has given a width, the mode falls back to
            // FullButtons and returns without rebuilding the sources; OnSizeChanged and
            // OnItemsChanged rebuild them right after.
            if (Items.Count == 0 || ActualWidth <= 0)
            {
                CurrentDisplayMode = DisplayMode.FullButtons;
                return;
            }

            // Example with the defaults: each button takes 30 + 2 + 2 = 34, so five items need
            // 170. A width of 200 gives FullButtons; 90 or less (30 × 1.5 + 45) gives
            // ComboBoxOnly; 120 gives PartialButtons.
            var allButtonsWidth = Items.Count * (ButtonWidth + ButtonMargin.Left + ButtonMargin.Right);
            var availableWidth = ActualWidth;
            if (availableWidth >= allButtonsWidth)
            {
                // 宽度非常充足，显示完整的按钮组
                CurrentDisplayMode = DisplayMode.FullButtons;
            }
            else if (availableWidth <= ButtonWidth * 1.5 + ComboBoxWidth)
            {
                // 宽度极小的情况，仅显示下拉列表
                CurrentDisplayMode = DisplayMode.ComboBoxOnly;
            }
            else 
            {
                CurrentDisplayMode = DisplayMode.PartialButtons;
            }
            UpdateItemsSource();
        }

        /// <summary>
        /// Runs on every add, remove or reset of Items, so the split follows the collection's
        /// contents as well as the width.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            //更新Items数据源
            UpdateDisplayMode();
            UpdateItemsSource();
        }

        private void UpdateItemsSource()
        {
            switch (CurrentDisplayMode)
            {
                case DisplayMode.FullButtons:
                    {
                        // Buttons bind to the live Items collection, so they show every item and
                        // follow later changes directly.
                        ButtonItems = base.Items;
                        ComboBoxItems = null;
                        this.IsComboBoxSelected = false;
                    }
                    break;
                case DisplayMode.ComboBoxOnly:
                    {
                        ButtonItems = null;
                        // The drop-down gets every item, and nothing is counted as a button.
                        ComboBoxItems = base.Items;

                        IsComboBoxSelected = false;

                        // 使ComboBox的SelectedItem与RadioComboBox当前的SelectedItem保持一致
                        ComboBox.SetBinding(ComboBox.SelectedItemProperty, new Binding
                        {
                            Source = this,
                            Path = new PropertyPath(SelectedItemProperty),
                            Mode = BindingMode.OneWay
                        });
                    }
                    break;
                case DisplayMode.PartialButtons:
                    {
                        //计算显示单选按钮的数量
                        var maxButtonsCount = (int)Math.Floor((this.ActualWidth - ComboBoxWidth - ComboBoxMargin.Left - ComboBoxMargin.Right) / (ButtonWidth + ButtonMargin.Left + ButtonMargin.Right));
                        // Capped at Items.Count - 1 so at least one real item stays in the
                        // drop-down, and raised to 1 when the width leaves room for none. With
                        // five items, count stays 2.
                        var count = Math.Max(1, Math.Min(maxButtonsCount, Items.Count - 1));
                        // A snapshot: ButtonItems is a deferred Take over this list, so the
                        // buttons change only when the split is rebuilt.
                        var items = this.Items.Cast<object>().ToList();
                        ButtonItems = items.Take(count);

                        var otherItems = items.Skip(count).ToList();
                        // The placeholder goes last, after the real overflow items.
                        otherItems.Add(this.MoreItemItem);
                        ComboBoxItems = otherItems;

                        if (ComboBox != null)
                        {
                            // Also taken when nothing is selected, since SelectedIndex is then -1.
                            // Assigning directly here replaces a OneWay binding made earlier,
                            // which is why the other branch sets the binding again.
                            if (this.SelectedIndex < count)
                            {
                                ComboBox.SelectedItem = this.MoreItemItem;
                            }
                            else
                            {
                                // 使ComboBox的SelectedItem与RadioComboBox当前的SelectedItem保持一致
                                ComboBox.SetBinding(ComboBox.SelectedItemProperty, new Binding
                                {
                                    Source = this,
                                    Path = new PropertyPath(SelectedItemProperty),
                                    Mode = BindingMode.OneWay
                                });
                            }
                        }

                        // In the example, selecting the third item (index 2) marks the drop-down
                        // side as selected.
                        IsComboBoxSelected = this.SelectedIndex >= count;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets this control's selection from a button and parks the inner drop-down on the
        /// placeholder so it does not keep showing an overflow item. The handler ignores that
        /// placeholder, so the selection is not pushed back.
        /// </summary>
        private void SelectButtonItem(object obj)
        {
            base.SelectedItem = obj;
            IsComboBoxSelected = false;
            if (ComboBox != null)
            {
                ComboBox.SelectedItem = this.MoreItemItem;
            }
        }
    }

    // 辅助转换器：根据DisplayMode返回可见性
    internal class DisplayModeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The parameter names the part being asked about: "Buttons" is visible only in FullButtons
        /// mode, "ComboBox" only in ComboBoxOnly, and in PartialButtons any parameter is visible. A
        /// wrong value type or a missing string parameter gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is RadioComboBox.DisplayMode mode && parameter is string param)
            {
                switch (mode)
                {
                    case RadioComboBox.DisplayMode.FullButtons:
                        return param == "Buttons" ? Visibility.Visible : Visibility.Collapsed;
                    case RadioComboBox.DisplayMode.ComboBoxOnly:
                        return param == "ComboBox" ? Visibility.Visible : Visibility.Collapsed;
                    case RadioComboBox.DisplayMode.PartialButtons:
                        //Partial模式下，两个子部分都需要显示
                        return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// One-way only: nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Decides whether a button shows as checked by comparing the selected item with the button's
    /// item.
    /// </summary>
    internal class RadioComboBoxBtnCheckedConverter : IMultiValueConverter
    {
        /// <summary>
        /// Needs exactly two values, both strings, compared by value. Non-string items or a null
        /// selection always give false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() == 2)
            {
                if (values[0] is String)
                {
                    var selectedItem = values[0] as String;
                    if (values[1] is String)
                    {
                        var item = values[1] as String;
                        return selectedItem == item;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// One-way only: nothing is converted back.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
