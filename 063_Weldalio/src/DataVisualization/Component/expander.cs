/*
 * Shows a bordered, scrollable list of indicator packs in WPF, one row per pack, and sends row
 * events out to its owner. Expander fills an ExpanderListBox with ListBoxItems whose content is an
 * ExpanderItem, and keeps DiyItemPanleList in step with those rows as rows are added and removed.
 * Each ExpanderItem gets Expander's ClickItem, ClickImage and DeleteItem as callbacks. Those
 * callbacks forward to the public handler fields, which the owner must set before the user clicks.
 * IndicatorCombinationDragDataModel is a small cloneable model of a pack for dragging.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
namespace Weldalio.DataVisualization.Component
{
    public class Expander : UserControl
    {
        public IIndicatorManage _parent_widget;
        /// <summary>
        /// Invoked with no null check after each deletion that the user confirms, so it must be
        /// assigned before any row can be deleted.
        /// </summary>
        public RoutedEventHandler UpdateHandler;
        public RoutedEventHandler SelChangeHandler;
        public RoutedEventHandler ClickImageHandler;
        public RoutedEventHandler DeleteHandler;
        public RoutedEventHandler TestPackHandler;
        /// <summary>
        /// Holds the ExpanderItem of every ListBoxItem in DataPanel, in the order added. Every add
        /// path appends to both collections, and every remove path removes from both.
        /// </summary>
        public List<ExpanderItem> DiyItemPanleList = new List<ExpanderItem>();
        /// <summary>
        /// diy_type gives rows an edit icon and makes DeleteItem remove the row and persist the
        /// change. remove_after_delete lets UpdateShowIndex append new rows.
        /// </summary>
        public ExpanderType _type;
        public ExpanderListBox DataPanel = new ExpanderListBox();
        public ScrollViewer viewer = new ScrollViewer();
        public String _pagename = "";

        /// <summary>
        /// Set to true just before each arrow-key selection change, and this class never sets it
        /// back to false.
        /// </summary>
        public bool ignore_selection = false;


        /// <param name="show_name">显示名称/包名</param>
        /// <param name="pack_name">包名</param>
        /// <param name="is_system">是否是系统指标</param>
        /// <param name="is_main">是否是主图指标</param>
        /// <param name="is_txt">草稿指标</param>
        /// <param name="isfromindexmarket">是否可卸载</param>
        /// <param name="isMyLanguage">自己写的语法</param>
        public ExpanderItem Add(string show_name, string pack_name, bool is_system, bool is_main, bool is_txt, bool isfromindexmarket, bool isMyLanguage) 

        {
            ListBoxItem item = new ListBoxItem();
            ExpanderItem expander_item = new ExpanderItem(show_name, pack_name, is_system, is_main, _type, ClickItem, ClickImage, DeleteItem, item, isfromindexmarket);
            expander_item.Padding = new Thickness(0, 0, 0, 0);
            if (is_main)
            {
                expander_item.IsMainPack = true;
            }

            if (!is_system) expander_item.IsDiyPack = true;
            if(isMyLanguage) expander_item.IsMyLanguageSyntax = true;
            if (is_txt)  expander_item.IsTxt = is_txt;

            item.Content = expander_item;
            item.Padding = ThickNessHelper.zero;
            item.Margin = ThickNessHelper.zero;
            DockPanel.SetDock(item, Dock.Top);
            DataPanel.Items.Add(item);
            DiyItemPanleList.Add(expander_item);
            // Selecting the new row makes the arrow-key handlers step from it.
            DataPanel.SelectedItem = item;
            return expander_item;
        }
        public void clear_selection_state()
        {
            DataPanel.SelectedItem = null;
        }

        /// <summary>
        /// Rows are built by InitDataItems before the viewer and border exist. DataPanel is a field
        /// initialiser, so it is already available at that point.
        /// </summary>
        public Expander(string title_name, string pagename, List<IndicatorPackInfo> list_PackName, ExpanderType type,bool set_all=false)
        {
            Margin = new Thickness(1, 0, 0, 3);
            _type = type;
            _pagename = pagename;
            //创建暂时禁止获取焦点
            Focusable = false;
            InitDataItems(list_PackName, set_all);
            DockPanel HeaderDoc = new DockPanel() { LastChildFill = false };
            HeaderDoc.Height = 22;
            HeaderDoc.SetBackgroundKey(BrushKeys.F3);
            HeaderDoc.MouseEnter += delegate (object sender, MouseEventArgs e)
            {
                HeaderDoc.SetBackgroundKey(BrushKeys.F4);
            };
            HeaderDoc.MouseLeave += delegate (object sender, MouseEventArgs e)
            {
                HeaderDoc.SetBackgroundKey(BrushKeys.F3);
            };

            // The vertical scrollbar appears only when the rows are taller than the viewer. The
            // horizontal scrollbar stays hidden, so the fixed 220-wide border clips wide text.
            viewer.Content = DataPanel;

            //横滚动条
            viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            //竖滚动条
            viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            Border BorderDataPanel = new Border();
            BorderDataPanel.Width = 220;
            BorderDataPanel.Child = viewer;
            BorderDataPanel.BorderThickness = new Thickness(1.0);
            BorderDataPanel.SetBorderBrushKey(BrushKeys.L2);
            // The border and its scrolling list form the whole visible content of the control.
            Content = BorderDataPanel;

            // This handler runs on the tunnelling route before DataPanel's own handler. It always
            // consumes Up and Down, so the ListBox's built-in navigation never moves the
            // selection. Example: with 5 rows and index 4, Down changes nothing but is still
            // handled. With no selection (-1) and at least one row, Down selects row 0.
            PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Down)//
                {
                    if (DataPanel.SelectedIndex < DataPanel.Items.Count - 1)
                    {
                        ignore_selection = true;
                        DataPanel.SelectedIndex = DataPanel.SelectedIndex + 1;
                        if (DataPanel.SelectedItem != null)
                        {
                            // Scrolls the viewer so that the newly selected row stays visible.
                            DataPanel.ScrollIntoView(DataPanel.SelectedItem);
                        }
                    }

                    e.Handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    if (DataPanel.SelectedIndex > 0)
                    {
                        ignore_selection = true;
                        DataPanel.SelectedIndex = DataPanel.SelectedIndex - 1;
                        if (DataPanel.SelectedItem != null)
                        {
                            DataPanel.ScrollIntoView(DataPanel.SelectedItem);
                        }
                    }

                    e.Handled = true;
                }
            };

            // Uses the same bounds as the handler above but does not scroll. Up at index 0 or -1
            // leaves the selection unchanged.
            DataPanel.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Down)
                {
                    if (DataPanel.SelectedIndex < DataPanel.Items.Count - 1)
                    {
                        ignore_selection = true;
                        DataPanel.SelectedIndex = DataPanel.SelectedIndex + 1;
                    }

                    e.Handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    if (DataPanel.SelectedIndex > 0)
                    {
                        ignore_selection = true;
                        DataPanel.SelectedIndex = DataPanel.SelectedIndex - 1;
                    }

                    e.Handled = true;
                }
            };
        }
        /// <summary>
        /// Rebuilds every row from the list. Both collections are cleared first, so calling it
        /// again replaces the rows rather than appending to them.
        /// </summary>
        public void InitDataItems(List<IndicatorPackInfo> list_PackName,bool set_all=false)
        {
            DataPanel.Items.Clear();
            DiyItemPanleList.Clear();

            int index = 0;
            foreach (IndicatorPackInfo info in list_PackName)
            {
                // The two candle packs are never listed.
                if(info.PackName != IndicatorKeys.CandleCFQSet && info.PackName != IndicatorKeys.CandlePack)
                {
                    string show_name = "";
                    // On a miss, TryGetValue leaves show_name null. ExpanderItem then falls back
                    // to displaying the pack name.
                    system_variable_instance.instance.DicKeyToPackName.TryGetValue(info.PackName, out show_name);

                    bool is_main = false;
                    if (info.IsMainPack)
                    {
                        is_main = true;
                    }

                    ListBoxItem item = new ListBoxItem();
                    ExpanderItem expander_item = new ExpanderItem(show_name, info.PackName, !info.IsDiyPack, info.IsMainPack,
                                                                    _type, ClickItem, ClickImage, DeleteItem, item, info.IsFromIndexMarket);
                    expander_item.Padding = ThickNessHelper.zero;
                    if (info.IsMainPack || is_main)
                    {
                        expander_item.IsMainPack = true;
                    }

                    if (info.IsDiyPack)
                    {
                        expander_item.IsDiyPack = true;
                    }
                    if (info.IsTxt)
                    {
                        expander_item.IsTxt = true;
                    }
                    // index counts only the packs that were added, so the skipped candle packs
                    // leave no gaps.
                    Grid.SetRow(expander_item, index);
                    item.Content = expander_item;
                    item.Padding = ThickNessHelper.zero;
                    item.Margin = ThickNessHelper.zero;
                    DockPanel.SetDock(item, Dock.Top);
                    DataPanel.Items.Add(item);
                    // Set inside the loop, so AllowDrop changes only when at least one pack passes
                    // the filter.
                    DataPanel.AllowDrop = true;
                    DiyItemPanleList.Add(expander_item);
                    index++;
                }

            }
        }
        /// <summary>
        /// When is_deleted is true, removes the first row whose pack name matches, whatever the
        /// type. When it is false, appends a row only for remove_after_delete. That append does not
        /// check for an existing row with the same pack, so repeated calls add duplicate rows.
        /// </summary>
        public void UpdateShowIndex(string pack_name, string show_name, bool is_system, bool is_main, bool is_deleted)
        {
            if (is_deleted)
            {
                foreach (ExpanderItem item in DiyItemPanleList)
                {
                    if (pack_name == item._pack_name)
                    {
                        if (_type != ExpanderType.remove_after_delete && !is_deleted)
                        {
                            return;
                        }
                        for (int i = 0; i < DataPanel.Items.Count; i++)
                        {
                            var listitem = DataPanel.Items[i];
                            if (listitem is ListBoxItem && (listitem as ListBoxItem).Content == item)
                            {
                                DataPanel.Items.Remove(listitem as ListBoxItem);
                                // Returning straight after Remove matters. Continuing the foreach
                                // over the list it just changed would throw
                                // InvalidOperationException.
                                DiyItemPanleList.Remove(item);
                                return;
                            }
                        }
                        return;

                    }
                }
            }
            else
            {
                // Rows added here are never flagged as market packs and are not selected, only
                // scrolled into view.
                if (_type == ExpanderType.remove_after_delete && is_deleted ==false)
                {
                    ListBoxItem item = new ListBoxItem();
                    ExpanderItem expander_item = new ExpanderItem(show_name, pack_name, is_system, is_main,
                                                                    _type, ClickItem, ClickImage, DeleteItem, item,false);


                    if (is_main)
                    {
                        expander_item.IsMainPack = true;
                    }

                    if (!is_system) expander_item.IsDiyPack = true;
                    item.Content = expander_item;
                    item.Padding = ThickNessHelper.zero;
                    item.Margin = ThickNessHelper.zero;
                    DockPanel.SetDock(item, Dock.Top);
                    DataPanel.Items.Add(item);
                    DiyItemPanleList.Add(expander_item);
                    DataPanel.ScrollIntoView(item); 
                }
            }
        }
        /// <summary>
        /// Forwards a row click with the ExpanderItem as sender and null arguments.
        /// </summary>
        private void ClickItem(object sender, EventArgs e)
        {
            SelChangeHandler(sender, null);
        }

        /// <summary>
        /// 删除选中的指标
        /// </summary>
        private void DeleteItem(object sender, EventArgs e)
        {
            // Market packs are refused with a tip before any confirmation dialog, and no handler
            // runs.
            if ((sender as ExpanderItem).IsFromIndexMarket)
            {
                Sdk.TippBox.Show("Common.TipBox.UnInstallIndex", Application.Current.MainWindow, PlacementMode.Center, 1);
                return;
            }
            var notify_box = CommonPackName.MakeNotifyBox("确定要删除选中的指标吗?\r\n删除之后不可恢复。", "Common.DialogDelete", "Common.DialogCancel");
            // Cancelling returns before DeleteHandler or UpdateHandler run, so IsDeleted stays
            // false.
            if (notify_box.ShowDialog().Value == true)
            {
                (sender as ExpanderItem).IsDeleted = true;
            }
            else
            {
                return;
            }

            // DeleteHandler runs while the row is still in the list. The row is removed after it.
            DeleteHandler(sender, null);

            if (_type == ExpanderType.diy_type)
            {
                for (int i = 0; i < DataPanel.Items.Count; i++)
                {
                    var listitem = DataPanel.Items[i];
                    if (listitem is ListBoxItem && (listitem as ListBoxItem).Content == (sender as ExpanderItem))
                    {
                        DataPanel.Items.Remove(listitem as ListBoxItem);
                        DiyItemPanleList.Remove(sender as ExpanderItem);
                        // Removes the pack from the set of opened indicators for this page, then
                        // writes that set back through SaveIndicatorToFile.
                        HashSet<string> DiyPageCodeOpened = system_variable_instance.instance.DicPageNameToIndicator[_pagename];
                        DiyPageCodeOpened.Remove((sender as ExpanderItem)._pack_name);
                        system_variable_instance.instance.SaveIndicatorToFile(_pagename, DiyPageCodeOpened);
                        break;
                    }
                }
            }
            // Runs for every type once a deletion is confirmed, after any row removal.
            UpdateHandler(sender, null);
        }

        private void ClickImage(object sender, EventArgs e)
        {
            // Exceptions from the owner's handler, including one thrown because it is unset, are
            // reported to StatisticApmCenter instead of escaping the mouse event.
            try
            {
                ClickImageHandler(sender, null);
            }
            catch(Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = typeof(Expander).Name, Business = nameof(ClickImage) }, ex);
            }
        }

    }
    /// <summary>
    /// One list row. The text block sits on the left, and DelLab sits on the right and shows an
    /// edit icon only for diy_type.
    /// </summary>
    public class ExpanderItem : UserControl
    {
        public bool IsMainPack = false;
        public bool IsDiyPack = false;
        public bool IsMyLanguageSyntax = false;
        private bool _IsTxt = false;
        public bool IsDeleted = false;
        public Label DelLab = new Label() { VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero, Margin = new Thickness(0,0,12,0) };
        public string _pack_name = "";
        public string _show_name = "";
        public string _file_path = "";
        public bool IsFromIndexMarket { get; set; } = false;
        /// <summary>
        /// Setting true appends the draft suffix to the displayed text each time. Setting false
        /// leaves any suffix already there.
        /// </summary>
        public bool IsTxt
        {
            get
            {
                return _IsTxt;
            }
            set
            {
                if (value)
                {
                    bolck.Text += "(草稿)";
                }
                _IsTxt = value;
            }
        }
        ShowTipTextBlock bolck;
        RoutedEventHandler ImageClickHandler;
        public RoutedEventHandler ItemDeleteHandler;

        /// <summary>
        /// The first parameter, pack_name, is the display text, and PackName is kept as _pack_name.
        /// Expander passes its show name first. The constructor's IsSystem sets IsDiyPack to its
        /// inverse.
        /// </summary>
        public ExpanderItem(string pack_name, string PackName, bool IsSystem, bool is_main, ExpanderType type, RoutedEventHandler click_item_handler, RoutedEventHandler click_image_handler, RoutedEventHandler delete_handler, ListBoxItem rowItem,bool isfrommarket=false)
        {

            IsFromIndexMarket = isfrommarket; //这个是从指标门户下载的
            IsDiyPack = !IsSystem;
            IsMainPack = is_main;

            Height = 22;
            VerticalAlignment = VerticalAlignment.Center; ;
            DockPanel HeaderDoc = new DockPanel()
            {
                Width = 215,
                LastChildFill = false
            };
         
            _pack_name = PackName;

            // Falls back to the pack key when no display text is given, as when InitDataItems
            // finds no dictionary entry.
            if (string.IsNullOrEmpty(pack_name))
            {
                pack_name = PackName;

            }
            ImageClickHandler = click_image_handler;
            ItemDeleteHandler = delete_handler;
            _show_name = pack_name;

            bolck = new ShowTipTextBlock();
            bolck.Text = _show_name;
            
            bolck.SetResourceReference(ForegroundProperty, BrushKeys.C2);
            bolck.Margin = new Thickness(10, 0, 0, 0);
            DockPanel.SetDock(bolck, Dock.Left);

            HeaderDoc.Children.Add(bolck);

            
            if (type == ExpanderType.diy_type)
            {
                WeldalioIcon icon = new WeldalioIcon("DrawingGroup.Edit");
                DelLab.Content = icon;

                HeaderDoc.AddChild(DelLab, Dock.Right);
            }

            // For non-system packs, DelLab stays collapsed until the pointer is over the row. For
            // system packs it stays visible.
            if (IsSystem == false)
            {
                DelLab.Visibility = Visibility.Collapsed;
                if (rowItem != null)
                {
                    rowItem.MouseEnter += RowItem_MouseEnter;
                    rowItem.MouseLeave += RowItem_MouseLeave;
                }
            }
            // Market packs detach the hover handlers, so DelLab never appears for them. Removing
            // handlers that were never added does nothing.
            if (IsFromIndexMarket)
            {
                DelLab.Visibility = Visibility.Collapsed; //指标门户下载的,右边不显示删除按键  
                if (rowItem != null)
                {
                    rowItem.MouseEnter -= RowItem_MouseEnter;
                    rowItem.MouseLeave -= RowItem_MouseLeave;
                }
            }
            // Clicking DelLab calls ImageClickHandler, which is Expander.ClickImage. It then marks
            // the event handled, so later handlers on the route that do not ask for handled events
            // skip it.
            DelLab.PreviewMouseLeftButtonDown += OnImageClick;
 
            if (rowItem != null)
            {
                rowItem.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
                    {
                        // The row's preview handler runs before DelLab's on the tunnelling route.
                        // This check keeps an icon click from also counting as a row click.
                        if ((DelLab.IsMouseOver == false)
                            && click_item_handler != null)
                        {
                            click_item_handler(this, e);
                        }
                    };
            }
            Border border_doc = new Border();
            border_doc.Child = HeaderDoc;
            // Only a bottom edge is drawn, giving a separator line between rows.
            border_doc.BorderThickness = new Thickness(0, 0, 0, 1);
            border_doc.SetResourceReference(BorderBrushProperty, BrushKeys.L2);

            Content = border_doc;
        }
        private void RowItem_MouseLeave(object sender, MouseEventArgs e)
        {
            DelLab.Visibility = Visibility.Collapsed;
        }

        private void RowItem_MouseEnter(object sender, MouseEventArgs e)
        {
            DelLab.Visibility = Visibility.Visible;
        }
        private void OnImageClick(object sende, MouseEventArgs e)
        {
            ImageClickHandler(this, e);
            e.Handled = true;
        }


        /// <summary>
        /// Runs the same delete callback as Expander.DeleteItem with this row as sender, including
        /// its confirmation dialog.
        /// </summary>
        public void ItemDelete()
        {
            ItemDeleteHandler(this, null);
        }
    }

    public class ExpanderListBox : ListBox
    {
        public ExpanderListBox()
        {
            SetResourceReference(ListBox.BackgroundProperty, BrushKeys.F2);
            SetResourceReference(ListBox.BorderBrushProperty, BrushKeys.L1);

            //处理滚动事件
            PreviewMouseWheel += (sender, e) =>
            {
                // Each wheel turn is re-raised from this list box as a new MouseWheel event that
                // copies the device, timestamp and delta, with the original sender as its source.
                RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                });
            };
        }
    }

    class IndicatorCombinationDragDataModel : UI.Controls.IDragDataModel, ICloneable
    {
        /// <summary>
        /// Starts at -1 until a caller sets it.
        /// </summary>
        public int Default { get; set; } = -1;

        public string Name { get; set; }
        public string FullName { get; set; }
        public string PackName { get; set; }

        /// <summary>
        /// 创建一个浅复制
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every property is a string or an int, so the copy shares nothing that can be changed
            // through the original.
            return new IndicatorCombinationDragDataModel()
            {
                Name = Name,
                Default = Default,
                FullName = FullName,
                PackName = PackName
            };
        }
    }   
}
