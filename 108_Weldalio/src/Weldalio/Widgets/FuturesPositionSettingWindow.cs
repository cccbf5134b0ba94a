/*
 * Shows a dialog with an OK/Cancel bottom bar for position-setting fields. A left tab list offers
 * futures and options, and the right pane holds one PositionSettingControl at a time. Each control
 * is built on first use from its dictionary of all fields and its list of fields not shown, then
 * kept for later tab switches. Before the user leaves a tab or closes the window, the current
 * tab's control is asked through CheckHasUnSave, and a false result keeps the user where they are.
 * On load, the window opens on the tab that matches the security's market.
 */
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Bratenor;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.Widgets
{
    public class FuturesPositionSettingWindow : BusinessWindow
    {
        /// <summary>
        /// Field sets keyed by uint; they are passed to the futures and options controls only when
        /// each control is first constructed.
        /// </summary>
        private Dictionary<uint, Field> _futureAllItemsDic;
        private Dictionary<uint, Field> _optionAllItemsDic;
        private PositionSettingControl _futurepositionSettingControl;
        private PositionSettingControl _optionpositionSettingControl;
        private Grid _gridMain;
        private Security _security;
        private List<Field> _unFutrueShowFields;
        private List<Field> _unOptionShowFields;
        private ListBox _listMenu;
        /// <summary>
        /// The two tab labels also serve as the ListBoxItem tags; the selection and closing
        /// handlers compare tags against them and pass them to CheckHasUnSave.
        /// </summary>
        private const string _future = "期货";
        private const string _option = "期权";
        public FuturesPositionSettingWindow(Dictionary<uint, Field> futureAllItemsDic, List<Field> unFutrueShowFields,
            Dictionary<uint, Field> optionAllItemsDic, List<Field> unOptionShowFields, int columeIndex,
            Security security)
            : base(null, BottomBarType.OkCancel)
        {
            this._security = security;
            this._futureAllItemsDic = futureAllItemsDic;
            this._optionAllItemsDic = optionAllItemsDic;
            this._unFutrueShowFields = unFutrueShowFields;
            this._unOptionShowFields = unOptionShowFields;
            
            // Building the content here creates _listMenu before the Loaded and Closing handlers,
            // which both use it, can run.
            this.DiyContentControl.Content = this.GetContentGrid();
            this.Closing += FuturesPositionSettingWindow_Closing;
            this.Loaded += FuturesPositionSettingWindow_Loaded;
            this.Title = "盘口数据设置";
        }

        void FuturesPositionSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Opens on the options tab only for a valid option security; anything else, including
            // BadSecurity, opens on futures. Index 1 is optionItem (options) and index 0 is futureItem
            // (futures).
            if (_security != Security.BadSecurity && _security.Market.IsOption())
            {
                _listMenu.SelectedIndex = 1;
            }
            else
            {
                _listMenu.SelectedIndex = 0;
            }
            this.ResizeMode = ResizeMode.NoResize;
        }

        void FuturesPositionSettingWindow_Closing(object sender, CancelEventArgs e)
        {
            // With no selected item, neither control is consulted and the close goes ahead.
            ListBoxItem selectedItem = _listMenu.SelectedItem as ListBoxItem;
            if (selectedItem != null)
            {
                if (selectedItem.Tag.ToString() == _future)
                {
                    // A false result from CheckHasUnSave cancels the close, and true lets it
                    // continue; only the control of the selected tab is checked, and that control
                    // exists because selecting the tab created it.
                    if (!this._futurepositionSettingControl.CheckHasUnSave(_future))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                else if (selectedItem.Tag.ToString() == _option)
                {
                    if (!this._optionpositionSettingControl.CheckHasUnSave(_option))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        private Grid GetContentGrid()
        {

            _gridMain = new Grid();
            // Layout: an 80-pixel tab column and a 596-pixel settings column in one 480-pixel row;
            // the active control goes in column 1, row 0.
            _gridMain.AddColumn(new GridLength(80, GridUnitType.Pixel));
            _gridMain.AddColumn(new GridLength(596, GridUnitType.Pixel));
            _gridMain.AddRow(new GridLength(480, GridUnitType.Pixel));
            this._listMenu = new ListBox();
            // The handler is attached before the items are added, but adding items selects
            // nothing, so it first fires when Loaded sets SelectedIndex.
            this._listMenu.SelectionChanged += ListBox_SelectionChanged;
            ListBoxItem futureItem = new ListBoxItem() { Tag=_future};
            futureItem.Content = new TextBlock()
            {
                Text = _future,
                Height = 20,
                FontSize = 14,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(19, 6, 0, 0),
            };
            ListBoxItem optionItem = new ListBoxItem() { Tag = _option };
            optionItem.Content = new TextBlock()
            {
                Text = _option,
                Height = 20,
                FontSize = 14,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(19, 6, 0, 0),
            };
            this._listMenu.Items.Add(futureItem);
            this._listMenu.Items.Add(optionItem);
            this._listMenu.SetBackgroundKey(BrushKeys.Transparent);
            var listBoxBoder = new Border() { BorderThickness = new Thickness(0, 0, 1, 0) };
            listBoxBoder.SetBackgroundKey(BrushKeys.F2);
            listBoxBoder.SetBorderBrushKey(BrushKeys.L1);
            listBoxBoder.Child = this._listMenu;
            this._gridMain.Children.Add(listBoxBoder);
            this._gridMain.SetChildColumnRow(_listMenu, 0, 0);
            return _gridMain;
        }

        void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any tag other than the futures label takes the options branch.
            if (((sender as ListBox).SelectedItem as ListBoxItem).Tag?.ToString() == _future)
            {
                // If the options control returns false, SelectedIndex goes back to 1, which
                // re-enters this handler on the options branch and puts the options control back
                // in the pane.
                if (this._optionpositionSettingControl != null && !this._optionpositionSettingControl.CheckHasUnSave(_option))
                {
                    this._listMenu.SelectedIndex = 1;
                    return;
                }
                // Clears the settings cell at column 1, row 0, so that only the chosen control
                // occupies the pane.
                this._gridMain.RemoveChild(1, 0);
                if (this._futurepositionSettingControl == null)
                {
                    // true builds the futures variant of the control; the options control is built
                    // with false.
                    this._futurepositionSettingControl = new PositionSettingControl(this._futureAllItemsDic, this._unFutrueShowFields, true);
                }
                this._gridMain.Children.Add(this._futurepositionSettingControl);
                this._gridMain.SetChildColumnRow(this._futurepositionSettingControl, 1, 0);
                // Reports the tab switch to BratenorControl with action 25168 and the tab name.
                BratenorControl.SendActionInPage(25168, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { _future, "关键数据设置" });
            }
            else
            {
                // This mirrors the check in the futures branch: a false result from the futures
                // control sends the selection back to index 0 and re-enters this handler.
                if (this._futurepositionSettingControl != null && !this._futurepositionSettingControl.CheckHasUnSave(_future))
                {
                    this._listMenu.SelectedIndex = 0;
                    return;
                }
                this._gridMain.RemoveChild(1, 0);
                if (this._optionpositionSettingControl == null)
                {
                    this._optionpositionSettingControl = new PositionSettingControl(this._optionAllItemsDic, this._unOptionShowFields, false);
                }
                this._gridMain.Children.Add(this._optionpositionSettingControl);
                this._gridMain.SetChildColumnRow(this._optionpositionSettingControl, 1, 0);
                BratenorControl.SendActionInPage(25168, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { _option, "关键数据设置" });
            }
        }
    }
}
