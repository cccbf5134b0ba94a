/*
 * Shows a dropdown-style control whose click opens a popup of checkable items and passes each
 * check or uncheck on to its own listeners, tagged with the button's label. The popup is created
 * on the first mouse-up and reused after that. Its Closed event swaps the arrow icon back, so the
 * icon follows whether the popup is open.
 */
using Weldalio.DrawLineLib;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    public partial class CheckableCombobox : UserControl
    {
        public event Action<string, string> PeriodCheckedEventHandler;
        public event Action<string, string> PeriodUnCheckedEventHandler;
        /// <summary>
        /// Handed to the popup by reference when the popup is first built. Later edits to the
        /// collection's contents reach the popup, but assigning a new collection to this property
        /// after that point does not.
        /// </summary>
        public ObservableCollection<CrossPeriodItem> CustomItemsCollection { get; set; } = new ObservableCollection<CrossPeriodItem>();

        private CheckableItemsPopup _checkableItems;
        private string _buttonName;
        public string ButtonName
        {
            get { return _buttonName; }
            set
            {
                _buttonName = value;
                // ButtonNameTb's text is also the first argument of both period events.
                ButtonNameTb.Text = value;
            }
        }

        public CheckableCombobox()
        {
            InitializeComponent();
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_checkableItems == null)
                InitCheckItemsPopup();

            // Opening is unconditional, so a click while the popup is already open leaves it open
            // rather than toggling it.
            _checkableItems.IsOpen = true;
            UpDownIcon.SetResourceReference(Weldalio.UI.Controls.WeldalioIcon.IconGeometryProperty, "ChartConfig.UpAngle");
        }

        private void CheckableItems_ItemCheckedEventHandler(string period)
        {
            PeriodCheckedEventHandler?.Invoke(ButtonNameTb.Text, period);
        }

        private void CheckableItems_ItemUnCheckedEventHandler(string period)
        {
            PeriodUnCheckedEventHandler?.Invoke(ButtonNameTb.Text, period);
        }

        private void ItemsPopup_Closed(object sender, EventArgs e)
        {
            UpDownIcon.SetResourceReference(Weldalio.UI.Controls.WeldalioIcon.IconGeometryProperty, "ChartConfig.DownAngle");
        }

        private void InitCheckItemsPopup()
        {
            _checkableItems = new CheckableItemsPopup();
            _checkableItems.PlacementTarget = MainGrid;
            _checkableItems.SetItemsSource(CustomItemsCollection);
            _checkableItems.ItemCheckedEventHandler += CheckableItems_ItemCheckedEventHandler;
            _checkableItems.ItemUnCheckedEventHandler += CheckableItems_ItemUnCheckedEventHandler;
            _checkableItems.Closed += ItemsPopup_Closed;
        }
    }
}
