/*
 * A WPF control that shows a titled header above a wrap panel of indicator pack items and keeps
 * each item's selected ("minus") state in step with its owner. The constructor builds the header
 * and calls InitDataItems, which fills DataPanel and DiyItemPanleList together. UpdateShowIndex
 * and SetShowIndex change those same collections from outside. Item callbacks (ClickImage,
 * DeleteItem, DoubleClickItem) change item state, may send an analytics action, and then call the
 * public handlers. The owner must assign those handlers before the user clicks, double-clicks or
 * deletes an item.
 */
using Weldalio.ContextImpl;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.CompositeControl;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Apm;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.DataVisualization.Component
{
    public class WrapExpander : UserControl
    {
        /// <summary>
        /// Holds the tip that ClickImage shows when the user tries to deselect the last selected
        /// non-diy item.
        /// </summary>
        MildTip _mustKeepOneTip;
        public Weldalio.DataVisualization.Interface.IIndicatorManage _parentWidget;
        /// <summary>
        /// Mirrors the WrapExpanderItem children of DataPanel in the same order, because every add,
        /// insert and remove below changes both collections together.
        /// </summary>
        public List<WrapExpanderItem> DiyItemPanleList = new List<WrapExpanderItem>();
        /// <summary>
        /// Each of these three handlers is invoked with the affected WrapExpanderItem as sender and
        /// null event args.
        /// </summary>
        public RoutedEventHandler UpdateHandler;
        public RoutedEventHandler DoubleClickHandler;
        public RoutedEventHandler DeleteHandler;
        /// <summary>
        /// 标题
        /// </summary>
        public Label HeaderNameBlock = new Label
        {
            FontSize = 16,
            Padding = new Thickness(0),
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        /// <summary>
        /// Attached to DataPanel in the constructor so that items in the panel can be dragged.
        /// </summary>
        DragDiyWrapPanelBehavior dragDiyWrapPanelBehavior = new DragDiyWrapPanelBehavior();
        /// <summary>
        /// 指标列表
        /// </summary>
        public WrapPanel DataPanel = new WrapPanel();
        /// <summary>
        /// Created only for the remove_after_delete type and null otherwise; no click handler is
        /// attached to it here.
        /// </summary>
        public Label RecoverImgLable;
        /// <summary>
        /// Page key used by DeleteItem to look up and save the page's persisted indicator list.
        /// </summary>
        public string _pagename = "";
        /// <summary>
        /// Passed to every item and chooses the removal behaviour: remove_after_delete drops items
        /// when they are toggled or updated, and diy_type deletes them from the saved page list.
        /// </summary>
        public ExpanderType _type;
        /// <summary>
        /// Sets an item's minus state to true exactly when its pack name appears in the list; for
        /// example, the list [A, A, B] with items A, B, C marks A and B and clears C.
        /// </summary>
        public void SetShowIndex(List<IndicatorPackInfo> PackName)
        {
            List<string> DisplayIndex = new List<string>();
            foreach (IndicatorPackInfo info in PackName)
            {
                // Duplicate pack names are collapsed here, but the result only feeds the
                // membership test below.
                if (!DisplayIndex.Contains(info.PackName))
                    DisplayIndex.Add(info.PackName);
            }
            foreach (WrapExpanderItem item in DiyItemPanleList)
            {
                bool isMins  = DisplayIndex.Contains(item._pack_name);
                item.IsMinsImge = isMins;
            }

        }
        /// <summary>
        /// Takes the first branch when the flag is being cleared or the pack was deleted. That
        /// branch updates or removes the first item with a matching pack name. The else branch runs
        /// only when is_minus is true and is_deleted is false, and it adds a new item.
        /// </summary>
        public void UpdateShowIndex(string pack_name, string show_name, bool is_minus, bool is_system, bool is_main, bool ispython, bool is_deleted, bool isfromindexmarket,bool isMyLanguageSyntax,bool isStrategySyntax,bool isPatternSyntax,bool isPineScript)
        {
            if (!is_minus || is_deleted)//更新，标志位
            {
                foreach (WrapExpanderItem item in DiyItemPanleList)
                {
                    if (pack_name==item._pack_name) 
                    {
                        item.IsMinsImge = is_minus;
                        // The matching item is removed only in remove_after_delete mode or when
                        // the pack was deleted; otherwise only its flag changes.
                        if (_type == ExpanderType.remove_after_delete || is_deleted )
                        {
                            // The item is found by reference in the panel, so the panel and the
                            // list lose the same element.
                            for (int index = 0; index < DataPanel.Children.Count; index++)
                            {
                                UIElement childItem = DataPanel.Children[index];
                                if (childItem == item)
                                {

                                    DataPanel.Children.Remove(childItem);
                                    DiyItemPanleList.Remove(item);
                                    break;
                                }
                            }

                        }
                        // The immediate return matters because DiyItemPanleList may have been
                        // modified inside the foreach, and continuing the enumeration would throw.
                        return;

                    }

                }
                return;
            }
            else//添加
            {
                // In this branch is_deleted is already false, so only _type decides whether the
                // item is added.
                if (_type == ExpanderType.remove_after_delete && !is_deleted)
                {
                    // is_system is passed through unchanged here, while InitDataItems passes the
                    // negated diy flag in the same position.
                    WrapExpanderItem item = new WrapExpanderItem(show_name, pack_name, is_system, is_main, ispython, false, isfromindexmarket, isMyLanguageSyntax, isStrategySyntax, isPatternSyntax, isPineScript, _type, ClickImage, DeleteItem, DoubleClickItem);
                    // A tooltip is set only for names longer than six characters, with "_nn_"
                    // shown as a space. For example, "ab_nn_cdef" (10 characters) gets the tooltip
                    // "ab cdef". When show_name is null, the pack name is used instead.
                    if (show_name == null)
                    {
                        if (pack_name.Length > 6)
                        {
                            item.ToolTip = pack_name.Replace("_nn_", " ");
                        }
                    }
                    else
                    {
                        if (show_name.Length > 6)
                        {
                            item.ToolTip = show_name.Replace("_nn_", " ");
                        }
                    }
                    if (is_main)
                        item.IsMainPack = true;
                    if (!is_system)
                        item.IsDiyPack = true;
                    // New items start selected and with their image label hidden.
                    item.IsMinsImge = true;
                    item.ImgLab.Visibility = Visibility.Hidden;
                    item.Margin = ThickNessHelper.zero;
                    item.Padding = ThickNessHelper.zero;
                    DockPanel.SetDock(item, Dock.Top);
                    // Inserting at index 0 in both collections keeps them in the same order.
                    DataPanel.Children.Insert(0, item);
                    DiyItemPanleList.Insert(0, item);
                }

            }
        }
        /// <summary>
        /// _type and _pagename are set before InitDataItems because every item is built with _type.
        /// </summary>
        public WrapExpander(string title_name, string pagename, List<IndicatorPackInfo> list_PackName, ExpanderType type,bool set_all=false) : base()
        {
            dragDiyWrapPanelBehavior.Attach(DataPanel); 
            Margin = new Thickness(1, 0, 0, 3);
            _type = type;
            _pagename = pagename;
            Focusable = false;
            InitDataItems(list_PackName,set_all);
            HeaderNameBlock.Content = title_name;
            DockPanel.SetDock(HeaderNameBlock, Dock.Left);
            // LastChildFill is false so that the title docked left does not stretch across the
            // header.
            DockPanel header = new DockPanel { LastChildFill = false, Height = 36 };
            // The recover label and the main/sub tag are built only for the remove_after_delete
            // type.
            if (type == ExpanderType.remove_after_delete)
            {
                RecoverImgLable = new Label
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Padding = ThickNessHelper.zero,
                    Margin = new Thickness(0, 0, 5, 0),
                    FontSize = 12

                };
                RecoverImgLable.Content = "恢复默认";
                DockPanel.SetDock(RecoverImgLable, Dock.Right);
                header.Children.Add(RecoverImgLable);
                //系统指标提示
                Border MainTag = new Border
                {
                    Height = 18,
                    Width = 18,
                    Margin = new Thickness(8, 4, 5, 0),
                };
                TextBlock TagText = new TextBlock
                {
                    Text = "主",
                    FontSize = 12 
                };
                TagText.SetForegroundKey(BrushKeys.C1);

                TagText.HorizontalAlignment = HorizontalAlignment.Center;
                TagText.VerticalAlignment = VerticalAlignment.Center;

                MainTag.SetBackgroundKey(BrushKeys.DataRise);
                MainTag.Child = TagText;
                // The tag defaults to the main label on the DataRise brush; only this exact title
                // switches it to the sub label on the T2 brush.
                if (title_name == "副图指标")
                {
                    TagText.Text = "副";
                    MainTag.SetBackgroundKey(BrushKeys.T2);
                }

                header.Children.Add(MainTag);
                DockPanel.SetDock(MainTag, Dock.Left);
            }
            // The title is added after the tag, and both dock left, so the tag appears to the left
            // of the title.
            header.Children.Add(HeaderNameBlock);

            DockPanel headerAndItems = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            headerAndItems.Children.Add(header);
            // DataPanel is the last child and headerAndItems keeps its default LastChildFill, so
            // the panel fills the space below the header.
            headerAndItems.Children.Add(DataPanel);

            Border border = new Border
            {
                Child = headerAndItems,
                BorderThickness = new Thickness(0),
            };
            border.SetBorderBrushKey(BrushKeys.L2);
            Content = border;
        }
        /// <summary>
        /// Rebuilds both collections from scratch in the input order. Both candle pack keys are
        /// skipped. Main packs are marked as main, and set_all marks every added item as selected.
        /// </summary>
        public void InitDataItems(List<IndicatorPackInfo> list_PackName, bool set_all=false)
        {
            DataPanel.Children.Clear();
            DiyItemPanleList.Clear();
            int row_count = 0;
        
        List<IndicatorPackInfo> packInfoToRemove = new List<IndicatorPackInfo>();
        foreach (IndicatorPackInfo indicatorPack in list_PackName)
        {
            if (indicatorPack.PackName == IndicatorKeys.CandleCFQSet || indicatorPack.PackName == IndicatorKeys.CandlePack)
            {
                continue;
            }


            string showname;
            // TryGetValue leaves showname null on a miss, which triggers the Pine script lookup by
            // pack name below.
            system_variable_instance.instance.DicKeyToPackName.TryGetValue(indicatorPack.PackName, out showname);

            if(showname == null)
            {
                var indicator = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByName(indicatorPack.PackName);
                if(indicator != null)
                {
                    showname = indicator.Name;
                }
            }

            // isMins only copies IsMainPack, so the check at the item below is the same as testing
            // IsMainPack alone.
            bool isMins = false;
            if (indicatorPack.IsMainPack)
            {
                isMins = true;
            }
            // The system flag is the negation of IsDiyPack.
            WrapExpanderItem item = new WrapExpanderItem(showname, indicatorPack.PackName, !indicatorPack.IsDiyPack, indicatorPack.IsMainPack, indicatorPack.IsPythonPack, false, indicatorPack.IsFromIndexMarket, indicatorPack.IsMyLanguageSyntax, indicatorPack.IsStrategySyntax, indicatorPack.IsPatternSyntax, indicatorPack.IsPineScriptSyntax, _type, ClickImage, DeleteItem, DoubleClickItem);
            if (showname == null)
            {
                if (indicatorPack.PackName.Length > 6)
                {
                    item.ToolTip = indicatorPack.PackName.Replace("_nn_", " ");
                }
            }
            else
            {
                if (showname.Length > 6)
                {
                    item.ToolTip = showname.Replace("_nn_", " ");
                }
            }
            if (indicatorPack.IsMainPack || isMins)
                item.IsMainPack = true;
            if (indicatorPack.IsDiyPack)
                item.IsDiyPack = true;
            // Records the item's position among the added packs (0, 1, 2, …); skipped candle packs
            // do not take up a number.
            item.SetValue(Grid.RowProperty, row_count);
            {
                item.Padding = ThickNessHelper.zero;
                item.Margin = ThickNessHelper.zero;
                DockPanel.SetDock(item, Dock.Top);
                DataPanel.Children.Add(item);
                // Drop is enabled only when at least one item is added; an empty list leaves
                // AllowDrop unchanged.
                DataPanel.AllowDrop = true;
                DiyItemPanleList.Add(item);
                if (set_all)
                {
                    item.IsMinsImge = true;
                }
                row_count++;

            }
        }
        foreach(var item in packInfoToRemove)
        {
            list_PackName.Remove(item);
        }

    }
        /// <summary>
        /// Forwards to DoubleClickHandler with null event args.
        /// </summary>
        private void DoubleClickItem(object sender, EventArgs e)
        {
            DoubleClickHandler(sender, null);
        }
        /// <summary>
        /// Asks the user for confirmation and returns before any change if they cancel. Once
        /// confirmed, DeleteHandler runs first, then the diy removal, then UpdateHandler for every
        /// expander type.
        /// </summary>
        private void DeleteItem(object sender, EventArgs e)
        {
            var message = "确定要删除选中的指标吗?\r\n删除之后不可恢复。";
            var notifyBox = CommonPackName.MakeNotifyBox(message, "Common.DialogDelete", "Common.DialogCancel");
            if (!notifyBox.ShowDialog().Value)
                return;
            DeleteHandler(sender, null);

            if (_type == ExpanderType.diy_type)//Diy 才走删
            {
                for (int index = 0; index < DataPanel.Children.Count; index++)
                {
                    UIElement childItem = DataPanel.Children[index];
                    // The sender is matched by reference against each child.
                    if (childItem as WrapExpanderItem == sender as WrapExpanderItem)
                    {
                        DataPanel.Children.Remove((childItem as WrapExpanderItem));
                        DiyItemPanleList.Remove((sender as WrapExpanderItem));
                        // When the page has no saved list, the item still leaves the panel, but
                        // nothing is saved.
                        system_variable_instance.instance.DicPageNameToIndicator.TryGetValue(_pagename, out var PackName);
                        if (PackName == null)
                        {
                            break;
                        }
                        // The pack name is removed from the page's list, and the whole list is
                        // written back through SaveIndicatorToFile.
                        PackName.Remove((sender as WrapExpanderItem)._pack_name);
                        system_variable_instance.instance.SaveIndicatorToFile(_pagename, PackName);
                        break;
                    }
                }
            }
           
            UpdateHandler(sender, null);
        }
        /// <summary>
        /// Sends an "add" action (event 25099) for the item, using its show name with "_nn_"
        /// replaced by a space, or an empty string if the show name is null. Main packs report
        /// "main" with "my" for diy packs or "sys" otherwise. Other packs report "sec": "sys" for
        /// index-market packs, otherwise "my" or "sys" by the diy flag.
        /// </summary>
        static void SendBratenor(object sender)
        {
            var name = (sender as WrapExpanderItem)._show_name?.Replace("_nn_", " ") ?? "";
            if (((sender as WrapExpanderItem).IsMainPack))
            {
                if (((sender as WrapExpanderItem).IsDiyPack))
                {
                    WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.Off, "indexstore", "mine", "main", "my", name, "add");

                }
                else
                {
                    WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.Off, "indexstore", "mine", "main", "sys", name, "add");

                }
            }
            else
            {
                if ((sender as WrapExpanderItem).IsFromIndexMarket)
                {
                    WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.Off, "indexstore", "mine", "sec", "sys", name, "add");

                }
                else
                {
                    if ((sender as WrapExpanderItem).IsDiyPack)
                    {
                        WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.Off, "indexstore", "mine", "sec", "my", name, "add");

                    }
                    else
                    {
                        WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.Off, "indexstore", "mine", "sec", "sys", name, "add");

                    }
                }
            }
        }
        /// <summary>
        /// Toggles the item's selected state. A non-diy item cannot be deselected when no other
        /// item remains selected. Every toggle that goes through sends the same "add" action, calls
        /// UpdateHandler, and in remove_after_delete mode also removes the item.
        /// </summary>
        private void ClickImage(object sender, EventArgs e)
        {
            try
            {
                if (sender is WrapExpanderItem item)
                {
                    var mins = (sender as WrapExpanderItem).IsMinsImge;
                    item.IsMinsImge = !mins;
                    if (mins)
                    {
                        if (!item.IsDiyPack)
                        {
                            // The item is already toggled off, so it is counted once by the
                            // reference check, and every other selected item adds one. For
                            // example, with A selected and B not, clicking A gives a count of 1,
                            // so A is re-selected. If B is also selected, the count is 2 and A is
                            // deselected.
                            int count = 0;
                            for (int index = 0; index < DataPanel.Children.Count; index++)
                            {
                                UIElement childItem = DataPanel.Children[index];
                                if (childItem is WrapExpanderItem && (!item.IsDiyPack) && (childItem as WrapExpanderItem).IsMinsImge)
                                    count += 1;
                                if (item == (childItem as WrapExpanderItem))
                                    count += 1;
                            }
                            if (count <= 1)
                            {
                                item.IsMinsImge = true;
                                _mustKeepOneTip = item.ShowDefaultTip(DirectionType.BottomLeft,
                                    TipIconType.Prompt, "Common.TipBox.MustKeepOne");
                                // Returning here skips the analytics action, the removal and
                                // UpdateHandler.
                                return;
                            }
                        }
                        SendBratenor(sender);
                    }
                    else
                    {
                        SendBratenor(sender);
                    }


                    // In remove_after_delete mode, the clicked item leaves both collections
                    // whichever way it was toggled.
                    if (_type == ExpanderType.remove_after_delete)
                    {
                        for (int index = 0; index < DataPanel.Children.Count; index++)
                        {
                            UIElement childItem = DataPanel.Children[index];
                            if (childItem as WrapExpanderItem == sender as WrapExpanderItem)
                            {
                                DataPanel.Children.Remove((childItem as WrapExpanderItem));
                                DiyItemPanleList.Remove(sender as WrapExpanderItem);
                            }

                        }
                        var w = sender as WrapExpanderItem;
                        if (w != null)
                        {
                            // Non-diy pattern, strategy or Pine script items are also flagged as
                            // deleted.
                            if (w.IsPatternSyntax || w.IsStrategySyntax || w.IsPineScriptSyntax)
                            {
                                if (!w.IsDiyPack)
                                    w.IsDeleted = true;
                            }
                        }
                    }
                    UpdateHandler(sender, null);

                }
            }
            catch (Exception ex)
            {
                // Any exception raised while handling the click is reported to APM under the
                // widget and business names instead of being passed to the caller.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {WidgetName = "WrapExpander", Business = "ClickImage"}, ex);
            }
        }
    }
}
