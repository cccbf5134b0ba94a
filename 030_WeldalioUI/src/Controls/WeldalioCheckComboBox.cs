/*
 * A multi-select ListBox shown as a drop-down. Each item sits in a CheckComboBoxItem, and the
 * selected items appear as one semicolon-joined string in a template panel, which is also copied
 * into Text. OnApplyTemplate finds the template parts and wires the optional select-all item and
 * the popup's open and close events. UpdateTags rebuilds the text and is called on selection
 * changes, when container generation finishes and after select-all toggling. The _isInternalAction
 * flag keeps the select-all item and the per-item toggling from re-entering each other.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Weldalio.UI.Controls
{
    [TemplatePart(Name = _elementPanel, Type = typeof(Panel))]
    [TemplatePart(Name = _elementSelectAll, Type = typeof(CheckComboBoxItem))]
    public class WeldalioCheckComboBox : ListBox
    {
        /// <summary>
        /// Only the change to false does anything: it releases mouse capture through
        /// OnIsDropDownOpenChanged.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(WeldalioCheckComboBox),
                new PropertyMetadata(false, OnIsDropDownOpenChanged));

        public static readonly DependencyProperty ShowSelectAllButtonProperty = DependencyProperty.Register(
            "ShowSelectAllButton",
            typeof(bool), typeof(WeldalioCheckComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty ContentOrientaionProperty = DependencyProperty.Register(
            "ContentOrientaion",
            typeof(Orientation), typeof(WeldalioCheckComboBox), new PropertyMetadata(Orientation.Vertical));

        /// <summary>
        /// Reuses ComboBox's property with a default of a third of the primary screen height, so a
        /// screen 1080 high gives 360.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty = ComboBox.MaxDropDownHeightProperty
            .AddOwner(
                typeof(WeldalioCheckComboBox),
                new FrameworkPropertyMetadata(
                    SystemParameters.PrimaryScreenHeight / 3.0));

        /// <summary>
        /// Names a public property that is read by reflection from each selected item's content to
        /// build the text. When empty, the content's own string form is used.
        /// </summary>
        public static readonly DependencyProperty DisplayNamePathProperty = DependencyProperty.Register(
            "DisplayNamePath",
            typeof(string), typeof(WeldalioCheckComboBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Holds the last text UpdateTags built, such as "A;B;". Every entry ends with a semicolon,
        /// the last one included.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text),
            typeof(string), typeof(WeldalioCheckComboBox), new PropertyMetadata(string.Empty));

        private const string _elementPanel = "PART_Panel";
        private const string _elementSelectAll = "PART_SelectAll";
        private const string _elementPopup = "PART_Popup";

        private CheckComboBoxItem _selectAllItem;
        private Panel _panel;
        private Popup _popup;
        /// <summary>
        /// Set while the control itself writes IsSelected on containers or on the select-all item,
        /// so the Selected, Unselected and refresh calls that result return early instead of
        /// recursing.
        /// </summary>
        private bool _isInternalAction;

        public WeldalioCheckComboBox()
        {
            // UpdateTags reads content from generated containers, so it runs again each time
            // generation finishes.
            ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }


        public event EventHandler DropDownOpened;

        public event EventHandler DropDownOpenClosed;

        public event EventHandler UpdateTagsEvent;

        public bool ShowSelectAllButton
        {
            get => (bool)GetValue(ShowSelectAllButtonProperty);
            set => SetValue(ShowSelectAllButtonProperty, value);
        }

        public Orientation ContentOrientaion
        {
            get => (Orientation)GetValue(ContentOrientaionProperty);
            set => SetValue(ContentOrientaionProperty, value);
        }

        [Bindable(true)]
        [Category("Layout")]
        [TypeConverter(typeof(LengthConverter))]
        public double MaxDropDownHeight
        {
            get => (double)GetValue(MaxDropDownHeightProperty);
            set => SetValue(MaxDropDownHeightProperty, value);
        }

        public string DisplayNamePath
        {
            get => (string)GetValue(DisplayNamePathProperty);
            set => SetValue(DisplayNamePathProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public override void OnApplyTemplate()
        {
            // Detaches the handlers from a previous template's parts, so that reapplying a
            // template leaves no old part calling back.
            if (_selectAllItem != null)
            {
                _selectAllItem.Selected -= SelectAllItem_Selected;
                _selectAllItem.Unselected -= SelectAllItem_Unselected;
            }

            if (_popup != null)
            {
                _popup.Opened -= Popup_Opend;
                _popup.Closed -= Popup_Closed;
            }

            base.OnApplyTemplate();

            _panel = GetTemplateChild(_elementPanel) as Panel;
            _popup = GetTemplateChild(_elementPopup) as Popup;

            _selectAllItem = GetTemplateChild(_elementSelectAll) as CheckComboBoxItem;
            if (_selectAllItem != null)
            {
                _selectAllItem.Selected += SelectAllItem_Selected;
                _selectAllItem.Unselected += SelectAllItem_Unselected;
            }

            if (_popup != null)
            {
                _popup.Opened += Popup_Opend;
                _popup.Closed += Popup_Closed;
            }

            // Queued at DataBind priority, after the template is applied. The true-then-false
            // toggle leaves the drop-down closed, and the change to false releases mouse capture.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                IsDropDownOpen = true;
                IsDropDownOpen = false;
            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Does not call the base method and marks the arguments handled. UpdateTags is the
        /// control's whole response to a selection change.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            UpdateTags();
            e.Handled = true;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CheckComboBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CheckComboBoxItem();
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var level = (WeldalioCheckComboBox)d;

            // The capture release is queued at Send priority, the highest dispatcher priority.
            if (!(bool)e.NewValue)
            {
                level.Dispatcher.BeginInvoke(new Action(() => { Mouse.Capture(null); }), DispatcherPriority.Send);
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                UpdateTags();
        }

        private void SelectAllItem_Selected(object sender, RoutedEventArgs e)
        {
            SwitchAllItems(true);
        }

        private void SelectAllItem_Unselected(object sender, RoutedEventArgs e)
        {
            SwitchAllItems(false);
        }

        private void SwitchAllItems(bool selected)
        {
            // Returns during an internal update. Without this, UpdateTags setting the select-all
            // state would select or clear every item.
            if (_isInternalAction)
            {
                return;
            }

            _isInternalAction = true;
            foreach (var item in Items)
            {
                // Only items with a generated container are switched. Items without one keep their
                // selection.
                if (ItemContainerGenerator.ContainerFromItem(item) is CheckComboBoxItem container)
                {
                    container.SetCurrentValue(IsSelectedProperty, selected);
                }
            }

            _isInternalAction = false;

            // Runs after the flag is cleared, because UpdateTags returns early while it is set.
            // This single refresh covers every change made in the loop.
            UpdateTags();
        }


        private void UpdateTags()
        {
            // Does nothing before the template provides a panel, and does nothing during internal
            // updates.
            if (_panel == null || _isInternalAction)
            {
                return;
            }

            if (_selectAllItem != null)
            {
                _isInternalAction = true;
                // Select-all is checked exactly when the counts match. With zero items, 0 == 0, so
                // it is checked.
                _selectAllItem.SetCurrentValue(IsSelectedProperty, SelectedItems.Count == Items.Count);
                _isInternalAction = false;
            }

            _panel.Children.Clear();

            var strText = string.Empty;

            var t = new TextBlock
            {
                MaxWidth = _panel.ActualWidth,
                TextTrimming = TextTrimming.WordEllipsis,
            };

            if (SelectedItems != null)
            {
                foreach (var item in SelectedItems)
                {
                    // Selected items that have no generated CheckComboBoxItem container add
                    // nothing to the text.
                    if (ItemContainerGenerator.ContainerFromItem(item) is CheckComboBoxItem checkBox)
                    {
                        if (string.IsNullOrEmpty(DisplayNamePath))
                        {
                            var str = checkBox.Content + ";";
                            strText += str;
                            t.Text = strText;
                            continue;
                        }

                        // With DisplayNamePath "Name", contents whose Name values are "A" and "B"
                        // give "A;B;". A missing property, a null value or null content adds just
                        // ";".
                        var p = checkBox.Content?.GetType().GetProperty(DisplayNamePath);

                        strText += (p?.GetValue(checkBox.Content)?.ToString() ?? string.Empty) + ";";
                        t.Text = strText;
                    }
                }
            }

            _panel.Children.Add(t);

            // Fires when the text changed, and also on every refresh that yields empty text, even
            // when the text was already empty. The new text is passed as sender.
            if (strText != Text || string.IsNullOrEmpty(strText))
            {
                Text = strText;
                UpdateTagsEvent?.Invoke(Text, new EventArgs());
            }
        }

        private void Popup_Opend(object sender, EventArgs e)
        {
            this.DropDownOpened?.Invoke(sender, e);
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            this.DropDownOpenClosed?.Invoke(sender, e);
        }
    }
}
