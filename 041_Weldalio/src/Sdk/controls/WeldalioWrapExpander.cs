using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.CompositeControl;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A titled panel of indicator tiles (108 IndexManager's main-chart, sub-chart and pending
    /// lists). Every tile in DataPanel is also kept in DiyItemPanleList. In a chart list
    /// (系统预置) a tile whose icon is clicked leaves the list, and a "restore" label sits in the
    /// header; in the pending list a tile already on a chart is hidden. Tiles can be dragged to
    /// reorder them. 063's WrapExpander is the newer form.
    /// </summary>
    public class WeldalioWrapExpander : UserControl
    {
        public Weldalio.Sdk.ModuleModel.Widget _parent_widget;
        public List<WeldalioWrapExpanderItem> DiyItemPanleList = new List<WeldalioWrapExpanderItem>();
        public RoutedEventHandler UpdateHandler;
        public RoutedEventHandler DoubleClickHandler;
        public RoutedEventHandler DeleteHandler;
        public WrapPanel DataPanel = new WrapPanel();
        public Label RecoverImgLable;
        public string _pagename = "";
        public WeldalioExpanderType _type;
        private readonly DragDiyWrapPanelBehavior drag_behavior = new DragDiyWrapPanelBehavior();

        public WeldalioWrapExpander(string title_key, string pagename, List<PackInfo> list_PackName, WeldalioExpanderType type, bool set_all = false)
        {
            drag_behavior.Attach(DataPanel);
            Margin = new Thickness(1, 0, 0, 3);
            _type = type;
            _pagename = pagename;
            Focusable = false;
            InitDataItems(list_PackName, set_all);
            var title = new TextBlock { FontSize = 16, VerticalAlignment = VerticalAlignment.Center };
            title.set_ui_text(title_key);
            var header = new DockPanel { LastChildFill = false, Height = 36 };
            if (type == WeldalioExpanderType.系统预置)
            {
                RecoverImgLable = new Label { VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero, Margin = new Thickness(0, 0, 5, 0), FontSize = 12, Content = "恢复默认" };
                DockPanel.SetDock(RecoverImgLable, Dock.Right);
                header.Children.Add(RecoverImgLable);
                // The main/sub mark: "副" on the sub-chart list, "主" on the main-chart list.
                bool is_sub = title_key == "IndexManager.SubIndex";
                var tag_text = new TextBlock { Text = is_sub ? "副" : "主", FontSize = 12, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                tag_text.SetForegroundKey(BrushKeys.C1);
                var tag = new Border { Height = 18, Width = 18, Margin = new Thickness(8, 4, 5, 0), Child = tag_text };
                tag.SetBackgroundKey(is_sub ? BrushKeys.T2 : BrushKeys.DataRise);
                DockPanel.SetDock(tag, Dock.Left);
                header.Children.Add(tag);
            }
            DockPanel.SetDock(title, Dock.Left);
            header.Children.Add(title);
            var header_and_items = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            header_and_items.Children.Add(header);
            header_and_items.Children.Add(DataPanel);
            Content = header_and_items;
        }

        /// <summary>
        /// Rebuilds all tiles from the list (the candle and its adjustment set are never tiles);
        /// with set_all every tile starts marked.
        /// </summary>
        public void InitDataItems(List<PackInfo> list_PackName, bool set_all = false)
        {
            DataPanel.Children.Clear();
            DiyItemPanleList.Clear();
            foreach (PackInfo info in list_PackName)
            {
                if (info.PackName == IndicatorKeys.CandleCFQSet || info.PackName == IndicatorKeys.CandlePack)
                    continue;
                system_variable_instance.instance.DicKeyToPackName.TryGetValue(info.PackName, out string show_name);
                var item = NewItem(show_name, info.PackName, !info.IsDiyPack, info.IsMainPack, info.IsPythonPack, info.IsFromIndexMarket);
                DataPanel.Children.Add(item);
                DiyItemPanleList.Add(item);
                if (set_all)
                    item.IsMinsImge = true;
            }
        }

        /// <summary>Marks the tiles whose pack is in the list and clears the others.</summary>
        public void SetShowIndex(List<PackInfo> shown)
        {
            var names = new HashSet<string>();
            foreach (PackInfo info in shown)
                names.Add(info.PackName);
            foreach (WeldalioWrapExpanderItem item in DiyItemPanleList)
                item.IsMinsImge = names.Contains(item._pack_name);
        }

        /// <summary>
        /// Follows a tile changed in another list: a removal (or a deleted pack) updates the tile
        /// of that pack, which leaves a chart list; an addition makes a new first tile in a chart list.
        /// </summary>
        public void UpdateShowIndex(string pack_name, string show_name, bool is_minus, bool is_system, bool is_main, bool is_python, bool is_deleted, bool is_from_index_market)
        {
            if (!is_minus || is_deleted)
            {
                WeldalioWrapExpanderItem found = DiyItemPanleList.Find(it => it._pack_name == pack_name);
                if (found == null)
                    return;
                found.IsMinsImge = is_minus;
                if (_type == WeldalioExpanderType.系统预置 || is_deleted)
                {
                    DataPanel.Children.Remove(found);
                    DiyItemPanleList.Remove(found);
                }
                return;
            }
            if (_type != WeldalioExpanderType.系统预置)
                return;
            var item = NewItem(show_name, pack_name, is_system, is_main, is_python, is_from_index_market);
            item.IsMinsImge = true;
            DataPanel.Children.Insert(0, item);
            DiyItemPanleList.Insert(0, item);
        }

        private WeldalioWrapExpanderItem NewItem(string show_name, string pack_name, bool is_system, bool is_main, bool is_python, bool is_from_index_market)
        {
            return new WeldalioWrapExpanderItem(show_name, pack_name, is_system, is_main, is_python, false, is_from_index_market, _type,
                ClickImage, null, DeleteItem, (s, e) => DoubleClickHandler?.Invoke(s, e))
            {
                Margin = ThickNessHelper.zero,
                Padding = ThickNessHelper.zero
            };
        }

        /// <summary>A delete asks first; the owner then deletes the pack and the other lists follow.</summary>
        private void DeleteItem(object sender, RoutedEventArgs e)
        {
            if (!WeldalioExpander.Confirm("确定要删除选中的指标吗?\r\n删除之后不可恢复。", "Common.DialogDelete", "Common.DialogCancel"))
                return;
            DeleteHandler?.Invoke(sender, e);
            UpdateHandler?.Invoke(sender, e);
        }

        /// <summary>
        /// The tile's icon flips its mark. A chart list keeps at least one tile of its own (a
        /// system pack cannot be the last one removed); in a chart list the flipped tile leaves.
        /// </summary>
        private void ClickImage(object sender, RoutedEventArgs e)
        {
            if (!(sender is WeldalioWrapExpanderItem item))
                return;
            bool was_marked = item.IsMinsImge;
            item.IsMinsImge = !was_marked;
            if (was_marked && !item.IsDiyPack && _type == WeldalioExpanderType.系统预置 && DiyItemPanleList.TrueForAll(it => it == item || !it.IsMinsImge))
            {
                item.IsMinsImge = true;
                item.ShowDefaultTip(DirectionType.BottomLeft, TipIconType.Normal, "Common.TipBox.MustKeepOne");
                return;
            }
            if (_type == WeldalioExpanderType.系统预置)
            {
                DataPanel.Children.Remove(item);
                DiyItemPanleList.Remove(item);
            }
            UpdateHandler?.Invoke(sender, e);
        }
    }
}
