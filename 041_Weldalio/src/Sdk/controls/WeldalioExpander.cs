using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A list of indicator rows (108 FuncEditor's system and user lists): a row click selects the
    /// indicator, a row's icon edits it, and a delete (asked first) removes a user's row and its
    /// pack from the page's saved set. Every row in DataPanel is also kept in DiyItemPanleList.
    /// 063's Expander is the newer form.
    /// </summary>
    public class WeldalioExpander : UserControl
    {
        public Weldalio.Sdk.ModuleModel.Widget _parent_widget;
        public RoutedEventHandler UpdateHandler;
        public RoutedEventHandler SelChangeHandler;
        public RoutedEventHandler ClickImageHandler;
        public RoutedEventHandler DeleteHandler;
        public List<WeldalioExpanderItem> DiyItemPanleList = new List<WeldalioExpanderItem>();
        public WeldalioExpanderType _type;
        public ListBox DataPanel = new ListBox();
        public string _pagename = "";

        public WeldalioExpander(string title_name, string pagename, List<PackInfo> list_PackName, WeldalioExpanderType type)
        {
            Margin = new Thickness(1, 0, 0, 3);
            _type = type;
            _pagename = pagename;
            ToolTip = title_name;
            Focusable = false;
            DataPanel.SetResourceReference(BackgroundProperty, Weldalio.UI.BrushKeys.F2);
            InitDataItems(list_PackName, false);
            var viewer = new ScrollViewer { Content = DataPanel, HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            var border = new Border { Width = 220, Child = viewer, BorderThickness = new Thickness(1) };
            border.SetResourceReference(Border.BorderBrushProperty, Weldalio.UI.BrushKeys.L2);
            Content = border;
        }

        /// <summary>Rebuilds the rows from the list; the candle and its adjustment set are never listed. With set_all every row is selected in turn, the last staying selected.</summary>
        public void InitDataItems(List<PackInfo> list_PackName, bool set_all)
        {
            DataPanel.Items.Clear();
            DiyItemPanleList.Clear();
            foreach (PackInfo info in list_PackName)
            {
                if (info.PackName == IndicatorKeys.CandleCFQSet || info.PackName == IndicatorKeys.CandlePack)
                    continue;
                system_variable_instance.instance.DicKeyToPackName.TryGetValue(info.PackName, out string show_name);
                WeldalioExpanderItem item = AddRow(show_name, info.PackName, !info.IsDiyPack, info.IsMainPack, info.IsTxt, info.IsFromIndexMarket);
                if (set_all)
                    DataPanel.SelectedItem = item.Parent;
            }
        }

        /// <summary>Adds a row at the end and selects it.</summary>
        public WeldalioExpanderItem add(string show_name, string pack_name, bool is_system, bool is_main, bool is_txt, bool is_from_index_market = false)
        {
            WeldalioExpanderItem item = AddRow(show_name, pack_name, is_system, is_main, is_txt, is_from_index_market);
            DataPanel.SelectedItem = item.Parent;
            return item;
        }

        /// <summary>A deleted pack's row leaves the list; a new pack gets a row in a list that drops rows on delete (the user's list).</summary>
        public void UpdateShowIndex(string pack_name, string show_name, bool is_system, bool is_deleted)
        {
            WeldalioExpanderItem found = DiyItemPanleList.Find(it => it._pack_name == pack_name);
            if (is_deleted)
            {
                if (found != null)
                    RemoveRow(found);
            }
            else if (found == null && _type == WeldalioExpanderType.DIY)
            {
                DataPanel.ScrollIntoView(AddRow(show_name, pack_name, is_system, false, false, false).Parent);
            }
        }

        private WeldalioExpanderItem AddRow(string show_name, string pack_name, bool is_system, bool is_main, bool is_txt, bool is_from_index_market)
        {
            var item = new WeldalioExpanderItem(pack_name, show_name, is_system, is_main, _type) { IsFromIndexMarket = is_from_index_market, Padding = new Thickness(0) };
            item.IsTxt = is_txt;
            item.ImageClickHandler = (s, e) => ClickImageHandler?.Invoke(s, e);
            item.ItemDeleteHandler = DeleteItem;
            var row = new ListBoxItem { Content = item, Padding = new Thickness(0), Margin = new Thickness(0) };
            row.PreviewMouseLeftButtonDown += (s, e) =>
            {
                if (!item.DelLab.IsMouseOver)
                    SelChangeHandler?.Invoke(item, e);
            };
            DataPanel.Items.Add(row);
            DiyItemPanleList.Add(item);
            return item;
        }

        private void RemoveRow(WeldalioExpanderItem item)
        {
            DataPanel.Items.Remove(item.Parent);
            DiyItemPanleList.Remove(item);
        }

        private void DeleteItem(object sender, RoutedEventArgs e)
        {
            var item = (WeldalioExpanderItem)sender;
            if (!Confirm("确定要删除选中的指标吗?\r\n删除之后不可恢复。", "Common.DialogDelete", "Common.DialogCancel"))
                return;
            item.IsDeleted = true;
            DeleteHandler?.Invoke(sender, e);
            if (_type == WeldalioExpanderType.DIY)
            {
                RemoveRow(item);
                if (system_variable_instance.instance.DicPageNameToIndicator.TryGetValue(_pagename, out var page_set))
                {
                    page_set.Remove(item._pack_name);
                    system_variable_instance.instance.SaveIndicatorToFile(_pagename, page_set);
                }
            }
            UpdateHandler?.Invoke(sender, e);
        }

        /// <summary>The indicator lists' yes/no question, in the notice box over the main window.</summary>
        internal static bool Confirm(string text, string yes_key, string no_key)
        {
            var box = new NotifyBox { Mode = Weldalio.Sdk.NotifyType.Normal };
            box.MessageContent.Text = text;
            box.MessageTitle.Visibility = Visibility.Collapsed;
            box.LeftButton.SetContentKey(yes_key);
            box.RightButton.SetContentKey(no_key);
            return box.MakeNotifyWindow(box, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示").ShowDialog() == true;
        }
    }
}
