/*
 * Acts as a drop-down button that opens a popup of checkable period items. The popup is built on
 * the first click from CustomItemsCollection. Its checked and unchecked events are raised again,
 * paired with the button's text. The arrow icon points up while the popup is open and switches
 * back to down when it closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// CheckableCombobox.xaml 的交互逻辑
    /// </summary>
    public partial class CheckableCombobox : UserControl
    {
        private CheckableItemsPopup _checkableItems;
        private string _buttonName;

        /// <summary>
        /// The setter also writes the text block, and that text is sent as the first argument of
        /// both period events.
        /// </summary>
        public string ButtonName
        {
            get { return _buttonName; }
            set
            {
                _buttonName = value;
                ButtonNameTb.Text = value;
            }
        }

        /// <summary>
        /// The popup receives this collection only once, when it is created, so a collection
        /// assigned after the first click is not shown.
        /// </summary>
        private ObservableCollection<CrossPeriodItem> _customItemsCollection = new ObservableCollection<CrossPeriodItem>() { };
        public ObservableCollection<CrossPeriodItem> CustomItemsCollection
        {
            get
            {
                return _customItemsCollection;
            }
            set
            {
                _customItemsCollection = value;
            }
        }

        /// <summary>
        /// Handlers receive the button text first and the period text second.
        /// </summary>
        public event Action<string, string> PeriodCheckedEventHandler;
        public event Action<string, string> PeriodUnCheckedEventHandler;

        public CheckableCombobox()
        {
            InitializeComponent();
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is built on the first click and reused afterwards.
            if (_checkableItems == null)
            {
                InitCheckItemsPopup();
            }
            // Every click opens the popup; it is closed by the popup's own behaviour, which raises
            // Closed.
            _checkableItems.IsOpen = true;

            //更换图标
            this.UpDownIcon.SetResourceReference(UI.Controls.WeldalioIcon.IconGeometryProperty, "ChartConfig.UpAngle");
        }

        private void CheckableItems_ItemCheckedEventHandler(string period)
        {
            PeriodCheckedEventHandler?.Invoke(ButtonNameTb.Text, period);
        }

        private void CheckableItems_ItemUnCheckedEventHandler(string period)
        {
            PeriodUnCheckedEventHandler?.Invoke(ButtonNameTb.Text, period);
        }

        /// <summary>
        /// The down arrow is restored whenever the popup closes, however it was dismissed.
        /// </summary>
        private void ItemsPopup_Closed(object sender, EventArgs e)
        {
            //更换图标
            UpDownIcon.SetResourceReference(UI.Controls.WeldalioIcon.IconGeometryProperty, "ChartConfig.DownAngle");
        }

        private void InitCheckItemsPopup()
        {
            _checkableItems = new CheckableItemsPopup();
            // The popup is positioned relative to MainGrid.
            _checkableItems.PlacementTarget = MainGrid;
            _checkableItems.SetItemsSource(CustomItemsCollection);
            _checkableItems.ItemCheckedEventHandler += CheckableItems_ItemCheckedEventHandler;
            _checkableItems.ItemUnCheckedEventHandler += CheckableItems_ItemUnCheckedEventHandler;
            _checkableItems.Closed += ItemsPopup_Closed;
        }
    }
}
