/*
 * A context-menu item that hosts a CheckSettingControl in mark mode as the header of its only
 * sub-item, so the control appears inline in the submenu. The control pulls the securities it
 * works on through GetSecurities. Each menu opening refills that list with the chart's current
 * security.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using PrefabComponent.Business;
using Weldalio.CompositeControl;
using Weldalio.UI.Attach;

namespace Weldalio.DataVisualization.Component
{
    public class MarkMenuItem : MenuItem, IMenuItem
    {
        #region fields

        private CheckSettingControl _checkSettingControl;
        private string _headerTextKey = "Charting.Mark.Futures";
        /// <summary>
        /// The same list instance is handed to the control every time, so the refills in
        /// OnNotifyContextMenuOpening are seen without registering the handler again.
        /// </summary>
        private List<Security> _securities = new List<Security>();

        #endregion

        public MarkMenuItem()
        {
            _checkSettingControl = new CheckSettingControl(CheckSettingFuncType.Mark);
            _checkSettingControl.GetSecuritiesHandler = GetSecurities;
            _checkSettingControl.OnClickStickyNoteItem = WeldalioMarkHelper.HandleClickStickyNoteItem;

            MenuItem Sub_item = new MenuItem {BorderThickness = new Thickness(0), Padding = new Thickness(0)};
            Sub_item.Header = _checkSettingControl;
            Sub_item.Loaded += Sub_item_Loaded;
            HeaderTextKey = _headerTextKey;
            Items.Add(Sub_item);

            this.SetResourceReference(MenuItem.StyleProperty, typeof(MenuItem));
            Sub_item.SetValue(WeldalioInfoElement.VisibilityProperty, Visibility.Collapsed);
        }

        public static void Sub_item_Loaded(object sender, RoutedEventArgs e)
        {
            // GetTemplateChild is protected, so it is reached by reflection on the loaded item. If
            // the template has a Grid named templateGrid, its column definitions are cleared;
            // otherwise nothing changes.
            if (typeof(MenuItem).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(sender, new object[] { "templateGrid" }) is Grid grid)
            {
                grid.ColumnDefinitions.Clear();
            }
        }

        #region IMenuItem 实现

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set
            {
                _headerTextKey = value;
                this.set_header_text(value);
            }
        }

        public List<Security> GetSecurities()
        {
            return _securities;
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // Clearing and then adding keeps exactly one security in the list after each opening.
            _securities.Clear();
            _securities.Add(security);
        }

        #endregion
    }
}
