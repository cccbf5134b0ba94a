/*
 * Edits which indicator packs a chart group shows in its two chart lists, and installs or
 * uninstalls indicator cards. The left panel has two view tags and an edit button. Checking a tag
 * switches the right side between two views: a scroll viewer that holds three expanders (the two
 * chart lists and a pool of addable packs) and a card grid that is built once. list_zhutu_name,
 * list_melvinex_name and HasChanged are state shared by many methods. ReloadAll rebuilds the
 * expanders from the two lists. Update, the restore buttons, remove_old, OnItemDelete and
 * Card_setUpHappended change that state, and CheckHasUnSave prompts before a view switch or an
 * editor opening throws away unsaved work. SaveIndicator turns the expanders' contents into
 * prefixed keys, writes them and pushes them to the chart group, so ReloadAll must have created
 * the expanders first.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using NotifyType = Weldalio.Sdk.NotifyType;
using TagButton = Weldalio.CompositeControl.TagButton;
using Weldalio.DataModel.Business;
using Weldalio.Core.Auth.V1;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Charting.IndexManager;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    public partial class IndexManager : UserControl
    {
        /// <summary>
        /// Chart group this control edits. Its ReloadListZhutuName refreshes both chart lists by
        /// ref, and its ReStoreDefaultIndicators applies a saved key set.
        /// </summary>
        ChartGroupWidget parent_widget;
        /// <summary>
        /// Closed by the Save and Cancel handlers, which check it for null first. It is also handed
        /// to the card grid built in ReloadRightAll.
        /// </summary>
        WeldalioWindow parent_window;
        public List<string> IndicatorKeys = new List<string>();
        public List<string> RemoveIndicatorKeys = new List<string>();
        /// <summary>
        /// Wraps one chart list in an expander of type 系统预置 and ties it to the chart group.
        /// ReloadAll calls it for list_melvinex_name and for list_zhutu_name, and every call makes
        /// a new expander.
        /// </summary>
        public WeldalioWrapExpander SetItems(string name_key, List<PackInfo> list_pack_name, ChartGroupWidget parent_widget)
        {

            return new WeldalioWrapExpander(name_key, this._page_name, list_pack_name, WeldalioExpanderType.系统预置, true)
            {
                _parent_widget = parent_widget,
            };
        }

        /// <summary>
        /// These three stay null until the first ReloadAll, and every later ReloadAll replaces them
        /// instead of reusing them. SaveIndicator, Update, RestoreIndex and remove_old use them
        /// without null checks, so those paths need ReloadAll to have run.
        /// </summary>
        WeldalioWrapExpander zhutu_expander;
        WeldalioWrapExpander melvinex_expander;
        WeldalioWrapExpander UnSelected_expander;

        /// <summary>
        /// Twenty extra keys. ReloadItems and ReloadAll append them after their base futures sub
        /// lists, and only when the current market is China futures.
        /// </summary>
        readonly List<string> _futuresSystemIndicators = new List<string>
        {
            indictorskeys.CandleKDPack,
            indictorskeys.CandleMTMPack,
            indictorskeys.CandlePSYPack,
            indictorskeys.CandleARBRPack,
            indictorskeys.CandleROCPack,
            indictorskeys.CandleADTMPack,
            indictorskeys.CandleATRPack,
            indictorskeys.CandleB3612Pack,
            indictorskeys.CandleCRPack,
            indictorskeys.CandleDBCDPack,
            indictorskeys.CandleDDIPack,
            indictorskeys.CandleMIPack,
            indictorskeys.CandleMICDPack,
            indictorskeys.CandleQHLSRPack,
            indictorskeys.CandleRCPack,
            indictorskeys.CandleRCCDPack,
            indictorskeys.CandleSRDMPack,
            indictorskeys.CandleZDZBPack,
            indictorskeys.CandleShortLinePack,
            indictorskeys.CandleLongLinePack,
        };


        //待加载系统包名（已经排除取消勾选的一些项，即不占用表格的一些系统指标）
        List<string> ListSystemPackName = new List<string>();

        Dictionary<string, Weldalio.Sdk.Controls.WeldalioWrapExpanderItem> dic_packname_expanderitem = new Dictionary<string, Weldalio.Sdk.Controls.WeldalioWrapExpanderItem>();

        /// <summary>
        /// Page key passed to every expander, to FuncEditor, to SaveIndicatorToFile and to
        /// ReStoreDefaultIndicators, so all of them read and write the same saved set.
        /// </summary>
        public string _page_name = "";
        /// <summary>
        /// These two lists are the working state of both chart lists. ReloadListZhutuName may
        /// replace them through ref, and remove_old can swap in a new list built by Union, so other
        /// code should not keep its own reference to an older instance.
        /// </summary>
        public List<PackInfo> list_melvinex_name;
        public List<PackInfo> list_zhutu_name;

        //页面根 - 右边
        private DockPanel right_whole_grid_dock = new DockPanel();
        private StackPanel right_index_manager_panel = new StackPanel();//用来存放 卡片

        /// <summary>
        /// Shows right_index_manager_panel in the my-index view and is collapsed in the all-index
        /// view. The constructor fixes its height.
        /// </summary>
        private ScrollViewer viewer;
        /// <summary>
        /// Only its Market is read here. It picks the futures or securities default lists and hides
        /// one pack on futures. The constructor replaces this initial value with the security it is
        /// given.
        /// </summary>
        private Security _currentSecurity = Security.BadSecurity;
        /// <summary>
        /// Holds Save and Cancel. The my-index branch of the Checked handler makes it visible and
        /// the all-index branch collapses it.
        /// </summary>
        private DockPanel right_index_edit = new DockPanel() //保存和关闭按钮的dock
        {
            LastChildFill = false,
            Margin = new Thickness(0, 0, 20, 0)
        };
        private DockPanel left_panel = new DockPanel
        {
            Width = 200,
            HorizontalAlignment = HorizontalAlignment.Center,
            LastChildFill = false
        };//左边包括按钮（所有指标，我得指标）
        /// <summary>
        /// One shared element. CreateMenuItem adds it only to the my-index tag, since a WPF element
        /// can have only one parent. An install event shows it, and checking the my-index tag hides
        /// it again.
        /// </summary>
        private Ellipse ellipse = new Ellipse
        {
            Width = 5,
            Height = 5,
            Visibility = Visibility.Collapsed,
        };//红点
        public bool is_btn_click = false;
        private bool right_is_load = false;//右边内容是否已经加载，在点击“所有指标”时使用
        /// <summary>
        /// Set by ReloadRightAll from the card grid and null before that. Card_setUpHappended looks
        /// cards up here by IndexId.
        /// </summary>
        private List<CardBaseClass> cards;

        /// <summary>
        /// Card_setUpHappended removes a name on install and adds it on uninstall. ShowFuncEditor
        /// passes the list to FuncEditor.UpdatePanelTag each time the editor is reopened.
        /// </summary>
        private List<string> setupIndex = new List<string>(); // 记录安装过的指标的名字
        /// <summary>
        /// Created on the first ShowFuncEditor and after that only hidden, because its Closing
        /// handler cancels every close. Later calls show the same window again.
        /// </summary>
        private WeldalioWindow module_window = null;
        /// <summary>
        /// Lives as long as this control. Its list_remove_name and list_changeinfo collect edits,
        /// and remove_old applies them to the chart lists after the editor window is dismissed.
        /// </summary>
        private FuncEditor _funcEditor = null;
        /// <summary>
        /// Marks an unsaved arrangement or restore. Update and the two restore clicks set it. Save,
        /// Cancel, remove_old and HasChangedHappend clear it. CheckHasUnSave prompts only while it
        /// is true.
        /// </summary>
        public bool HasChanged = false;
        /// <summary>
        /// OnItemDelete searches this list for a button whose text equals a deleted item's show
        /// name and clears that button's IsUnSave flag.
        /// </summary>
        private List<TagButton> list_tagbutton = new List<TagButton>();
        public TagButton CurSelectedButton;
        private Dictionary<TagButton, WeldalioWrapExpanderItem> dic_btn_to_expanderitem = new Dictionary<TagButton, WeldalioWrapExpanderItem>();

        /// <summary>
        /// Stores the inputs and builds the layout. The left panel is 200 wide and holds the two
        /// view tags and the edit button. The right side stacks the expander viewer, the card dock
        /// and the Save/Cancel dock. No chart data is loaded here: the expanders come from
        /// ReloadAll and the card grid from ReloadRightAll, and the tags' Checked handler starts
        /// both.
        /// </summary>
        public IndexManager(WeldalioWindow parwindow, string page_name, List<PackInfo> list_zhutu_name, List<PackInfo> list_melvinex_name, ChartGroupWidget parent, Security sec)
        {
            this.list_melvinex_name = list_melvinex_name;
            this.list_zhutu_name = list_zhutu_name;
            this._currentSecurity = sec;
            parent_window = parwindow;
            parent_widget = parent;
            _page_name = page_name;
            DockPanel _dkp_root = new DockPanel();
            Content = _dkp_root;
            left_panel.SetBackgroundKey(BrushKeys.F2);
            Border right_root = new Border().SetBackgroundKey(BrushKeys.F1);
            DockPanel right_root_DockPanel = new DockPanel();
            right_root.Child = right_root_DockPanel;
            right_root_DockPanel.SetBackgroundKey(BrushKeys.F1);//右边系统指标列表的背景
            _dkp_root.Children.Add(left_panel);
            _dkp_root.Children.Add(right_root);
            DockPanel.SetDock(left_panel, Dock.Left);
            DockPanel.SetDock(right_root, Dock.Right);

            right_index_manager_panel.Visibility = Visibility.Collapsed;
            var viewer1 = new ScrollViewer();
            viewer1.Padding = new Thickness(0, 7, 0, 0);
            viewer1.Height = 600 - 17;//为上边距
            viewer1.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            viewer1.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            // viewer is kept in a field because the tags' Checked handler toggles it. It must be
            // assigned before the tags are created below, since that handler reads it.
            viewer = viewer1;
            viewer.Content = right_index_manager_panel;
            right_root_DockPanel.Children.Add(viewer);
            right_root_DockPanel.Children.Add(right_whole_grid_dock);
            right_root_DockPanel.Children.Add(right_index_edit);
            DockPanel.SetDock(viewer, Dock.Top);
            DockPanel.SetDock(right_index_edit, Dock.Bottom);
            DockPanel.SetDock(right_whole_grid_dock, Dock.Top);
            var oper_btn = new Button
            {
                Width = 72,
                Height = 31,
                Margin = new Thickness(0, 0, 8, 0),
            };
            var edit_btn = new Button
            {
                Width = 72,
                Height = 31
            };
            oper_btn.set_ui_text("Common.Save");
            edit_btn.set_ui_text("Common.Cancel");
            right_index_edit.Children.Add(edit_btn);
            right_index_edit.Children.Add(oper_btn);
            // Both buttons dock right in the order they were added, so Cancel sits at the far
            // right and Save to its left, 8 pixels apart because of Save's right margin.
            DockPanel.SetDock(edit_btn, Dock.Right);
            DockPanel.SetDock(oper_btn, Dock.Right);


            // Save works in this order: SaveIndicator writes the two expanders' contents and
            // pushes them to the chart group, then HasChanged is cleared, then the window closes.
            // Nothing unsaved is left when the close runs.
            oper_btn.Click += (se, e) =>
            {
                SaveIndicator(true);
                HasChanged = false;
                if (parent_window != null)
                    parent_window.Close();
                WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                   BratenorBurying.Click, "indexstore", "mine", "save");
            };
            // Cancel writes nothing. Clearing HasChanged drops any pending arrangement, so what
            // was last saved stays on disk.
            edit_btn.Click += (se, e) =>
            {
                HasChanged = false;
                if (parent_window != null)
                    parent_window.Close();
                WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                  BratenorBurying.Click, "indexstore", "mine", "cancel");
            };



            // This subscription must come before any call to ReloadRightAll, which passes the
            // event's current delegate into the card grid.
            setUpHappended += Card_setUpHappended;//订阅一个安装或卸载指标的事件
            // Each tag stores its ManagerIndexType in Tag, and the Checked handler switches on it.
            // tyb1 is checked here, so the all-index view is the starting selection.
            WeldalioTag tyb1 = CreateMenuItem(ManagerIndexType.wholeIndex, new Thickness(16, 16, 16, 10), ("IndexManager.AllIndex"));
            tyb1.IsChecked = true;
            left_panel.Children.Add(tyb1);
            DockPanel.SetDock(tyb1, Dock.Top);

            WeldalioTag tyb2 = CreateMenuItem(ManagerIndexType.myIndex, new Thickness(16, 0, 16, 10), ("IndexManager.MyIndex"));
            left_panel.Children.Add(tyb2);
            DockPanel.SetDock(tyb2, Dock.Top);
            // Docked to the bottom of the left panel, apart from the two tags docked at the top.
            // Its click opens FuncEditor with no item preselected.
            System.Windows.Controls.Button edit_manage_btn = new System.Windows.Controls.Button()
            {
                Margin = new Thickness(16, 0, 16, 10),
                Height = 50,
                BorderBrush = new SolidColorBrush(Color.FromRgb(77, 80, 88)),
                BorderThickness = new Thickness(1),
            };
            var manage_tb = new TextBlock();
            manage_tb.set_ui_text("IndexManager.EditIndex");
            WeldalioIcon manage_img = new WeldalioIcon("DrawingGroup.EditIndex")
            {
                IsEnableHoverChange = false,
                IconHoverFill = new SolidColorBrush(Color.FromRgb(77, 80, 88)),
                Margin = new Thickness(5, 0, 6, 0)
            };
            DockPanel manage_dp = new DockPanel();
            manage_dp.Children.Add(manage_img);
            manage_dp.Children.Add(manage_tb);
            edit_manage_btn.Content = manage_dp;
            left_panel.Children.Add(edit_manage_btn);
            DockPanel.SetDock(edit_manage_btn, Dock.Bottom);

            edit_manage_btn.Click += (sender, e) =>
            {
                ShowFuncEditor(null);
                WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                BratenorBurying.Click, "indexstore", "mine", "edit", "success");
            };
            this.SetResourceReference(BackgroundProperty, BrushKeys.F3);//系统指标panel的背景颜色 X13_LAYOUT_BACKGROUND_B1

            // The expanders exist only after ReloadAll. A resize before that does nothing, and
            // after it all three get a 50-pixel MinHeight.
            this.SizeChanged += (s1, e1) =>
            {
                if (zhutu_expander != null && melvinex_expander != null && UnSelected_expander != null)
                {
                    zhutu_expander.MinHeight = 50;
                    melvinex_expander.MinHeight = 50;
                    UnSelected_expander.MinHeight = 50;
                }
            };
        }
        /// <summary>
        /// Builds the pool expander of packs the user can add. It starts with one fixed entry, then
        /// adds the default main-list and sub-list keys, then formula .py packs not yet listed,
        /// then packs ordered by creation time. Which defaults appear depends on IsLevel2 and on
        /// whether the market is China futures.
        /// </summary>
        public Weldalio.Sdk.Controls.WeldalioWrapExpander ReloadItems(string name_key, WeldalioExpanderType type, ChartGroupWidget parent_widget, Security sec)
        {
            List<string> candleindicator = new List<string>();
            List<string> candleindicator_melvinex = new List<string>();
            // Level-2 access only changes which securities sub-list defaults are offered. The
            // main-list keys are the same eight in both branches.
            bool result_data = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            if (result_data)
            {
                //level2权限的主图指标
                candleindicator = new List<string>()
                {
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleEnePack
                };

                candleindicator_melvinex = new List<string>()
                {
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleFundBarginHuntingPack,
                    indictorskeys.CandleCapitalWarehousePack,
                    indictorskeys.CandleLgtMoneyPack,
                    indictorskeys.CandleLgtPositionPack,
                    indictorskeys.CandleMainPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleDmiPack,
                    indictorskeys.CandleOBV_Pack
                };
                // For futures the whole sub list is replaced by 14 keys plus the 20 from
                // _futuresSystemIndicators, 34 in all. This set is the same with or without level
                // 2.
                if (_currentSecurity.Market.IsChinaFutures())
                {
                    candleindicator_melvinex = new List<string>()
                    {
                        indictorskeys.candle_volume_pack,
                        indictorskeys.candle_amount_pack,
                        indictorskeys.CandleMacdPack,
                        indictorskeys.CandleKdjPack,
                        indictorskeys.CandleRsiPack,
                        indictorskeys.CandleBiasPack,
                        indictorskeys.CandleWrPack,
                        indictorskeys.CandleAsiPack,
                        indictorskeys.CandleVrPack,
                        indictorskeys.CandleCciPack,
                        indictorskeys.CandleDmiPack,
                        indictorskeys.CandleOBV_Pack,
                        indictorskeys.CandleBasisPack,
                        indictorskeys.CandlePositionPack,
                    };
                    candleindicator_melvinex.AddRange(_futuresSystemIndicators);
                }
            }
            else
            {
                candleindicator = new List<string>()
                {
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleEnePack
                };

                candleindicator_melvinex = new List<string>()
                {
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleMainPack,
                    indictorskeys.CandleLgtMoneyPack,
                    indictorskeys.CandleLgtPositionPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleDmiPack,
                    indictorskeys.CandleOBV_Pack
                };
                if (_currentSecurity.Market.IsChinaFutures())
                {
                    candleindicator_melvinex = new List<string>()
                    {
                        indictorskeys.candle_volume_pack,
                        indictorskeys.candle_amount_pack,
                        indictorskeys.CandleMacdPack,
                        indictorskeys.CandleKdjPack,
                        indictorskeys.CandleRsiPack,
                        indictorskeys.CandleBiasPack,
                        indictorskeys.CandleWrPack,
                        indictorskeys.CandleAsiPack,
                        indictorskeys.CandleVrPack,
                        indictorskeys.CandleCciPack,
                        indictorskeys.CandleDmiPack,
                        indictorskeys.CandleOBV_Pack,
                        indictorskeys.CandleBasisPack,
                        indictorskeys.CandlePositionPack,
                    };
                    candleindicator_melvinex.AddRange(_futuresSystemIndicators);
                }
            }
            //预留额外的系统指标
            var Sysindicators = new List<PackInfo>()
            {
                new PackInfo("一目均衡表演示", false, false, true, false),
            };
            // The values of DicOldKeyToNewKey are the keys that already exist as user packs. Keys
            // found there get true as the fourth PackInfo argument.
            List<string> diy_exist_indicators = ChartGroupManager.get_instance().DicOldKeyToNewKey.Values.ToList();
            foreach (string that_indicator in candleindicator)
            {
                if (diy_exist_indicators.Contains(that_indicator))
                {
                    string show_name = that_indicator;
                    // Only keys that begin with "MAIN_" are shortened. Substring(5) drops exactly
                    // that five-character prefix, so "MAIN_ABC" is shown as "ABC".
                    if (that_indicator.IndexOf("MAIN_") == 0)
                    {
                        show_name = that_indicator.Substring(5);
                    }
                    Sysindicators.Add(new PackInfo(show_name, true, false, true, false));
                }
                else
                {
                    Sysindicators.Add(new PackInfo(that_indicator, true, false, false, false));
                }
            }
            // Sub-list keys pass false as the second argument and keep their full name, since no
            // prefix is stripped here.
            foreach (string that_indicator in candleindicator_melvinex)
            {
                if (diy_exist_indicators.Contains(that_indicator))
                {
                    Sysindicators.Add(new PackInfo(that_indicator, false, false, true, false));
                }
                else
                {
                    Sysindicators.Add(new PackInfo(that_indicator, false, false, false, false));
                }
            }

            // A .py pack is skipped when its name equals the fixed first entry, or when it already
            // exists as a user pack under its own name or with "MAIN_" in front. This keeps a pack
            // listed above from being added twice.
            foreach (PackInfo that_pack_name in Helpers.GetFormulaPythonPathFiles(false, ".py"))
            {
                if (that_pack_name.PackName != "一目均衡表演示"
                    && !diy_exist_indicators.Contains(that_pack_name.PackName)
                    && !diy_exist_indicators.Contains("MAIN_" + that_pack_name.PackName))
                {
                    //期货市场暂不显示两融指标
                    if (that_pack_name.PackName == "融资融券" && _currentSecurity.Market.IsChinaFutures())
                    {
                        continue;
                    }
                    //基础技术下有主力净额指标， 为了不冲突，普通市场会显示游资版的“主力净额”
                    if (that_pack_name.PackName == "主力净额" && !result_data)
                    {
                        continue;
                    }
                    else
                    {
                        Sysindicators.Add(that_pack_name);
                    }
                }
            }
            // Packs ordered by creation time are added without filtering.
            foreach (PackInfo pack in Helpers.GetPythonPathFilesByCreatedTime().Values.ToList())
            {

                // IsFromIndexMarket is true when the collection read from UserIndexConfig.xml
                // under BaseDir/users/<current user> contains the pack's name. The path is built
                // and the collection read again for each pack.
                pack.IsFromIndexMarket = IndexFileTools.MarketIndexCollection(System.IO.Path.Combine(IndexFileTools.BaseDir, @"users", Helpers.GetCurUserName(), @"UserIndexConfig.xml")).Contains(pack.PackName);

                Sysindicators.Add(pack);
            }

            // The last constructor argument is false here, while SetItems passes true. ReloadAll
            // passes 项目自定义 as the type.
            WeldalioWrapExpander ex = new WeldalioWrapExpander(name_key, this._page_name, Sysindicators, type, false)
            {
                _parent_widget = parent_widget,
            };

            return ex;
        }

        /// <summary>
        /// Detaches Card_setUpHappended from this control's event. The owning window calls this
        /// when it closes.
        /// </summary>
        public void Parent_window_Closed()
        {
            this.setUpHappended -= Card_setUpHappended;
        }
        /// <summary>
        /// Builds one left-panel tag: a row with a left border stripe, an icon and localized text,
        /// plus the red dot for the my-index tag. Its Checked handler drives the right side. For
        /// my-index it reloads the expanders. For all-index it refreshes the lists and builds the
        /// card grid the first time.
        /// </summary>
        private WeldalioTag CreateMenuItem(ManagerIndexType type, Thickness thic, string textKey)
        {


            WeldalioTag item = new WeldalioTag();
            item.Margin = thic;
            item.Padding = new Thickness(0);
            item.Tag = type;
            item.SetFontSizeKey(FontKeys.Normal);

            Border bor = new Border() { BorderThickness = new Thickness(4, 0, 0, 0) };
            TextBlock text = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Height = 35, Margin = new Thickness(0, 15, 0, 0) };
            text.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            text.set_ui_text(textKey);
            DockPanel dockPanel = new DockPanel() { LastChildFill = false };

            bor.SetResourceReference(Border.BorderBrushProperty, BrushKeys.C4);
            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.MyIndex", BrushKeys.C4, BrushKeys.C4) { Margin = new Thickness(29, 0, 10, 0) };
            dockPanel.Children.Add(icon);
            dockPanel.Children.Add(text);
            bor.Child = dockPanel;
            item.Content = bor;
            if (type == ManagerIndexType.myIndex)
            {
                ellipse.Fill = Theme.Brushes[BrushKeys.DataRise];
                dockPanel.Children.Add(ellipse);
            }
            // Once the tag is laid out, the border takes its ActualWidth, so the 4-pixel left
            // stripe and the content span the whole tag.
            item.Loaded += (sender, e) =>
            {
                WeldalioTag sender_as = sender as WeldalioTag;
                bor.Width = sender_as.ActualWidth;
            };
            item.Checked += (sender, e) =>
            {
                object type1 = (sender as WeldalioTag).Tag;
                if (type1 is ManagerIndexType)
                {
                    switch ((ManagerIndexType)type1)
                    {
                        // Every entry into this view rebuilds all three expanders from
                        // list_zhutu_name and list_melvinex_name through ReloadAll. Any
                        // arrangement not saved before leaving is lost.
                        case ManagerIndexType.myIndex:
                            viewer.Visibility = Visibility.Visible;
                            ellipse.Visibility = Visibility.Collapsed;
                            right_index_manager_panel.Visibility = Visibility.Visible;
                            right_whole_grid_dock.Visibility = Visibility.Collapsed;
                            right_index_edit.Visibility = Visibility.Visible;
                            ReloadAll();
                            WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                            BratenorBurying.Click, "indexstore", "all", "edit");
                            break;
                        // HasChangedHappend runs first, so an unsaved arrangement is offered for
                        // saving before the lists are refreshed from the chart group by ref.
                        case ManagerIndexType.wholeIndex:
                            HasChangedHappend();

                            parent_widget.ReloadListZhutuName(ref list_zhutu_name, ref list_melvinex_name);
                            // right_index_manager_panel keeps its visibility, but it sits inside
                            // viewer, which is collapsed here, so it is not shown.
                            viewer.Visibility = Visibility.Collapsed;
                            right_whole_grid_dock.Visibility = Visibility.Visible;
                            right_index_edit.Visibility = Visibility.Collapsed;
                            // The card grid is built only once per control, because ReloadRightAll
                            // sets right_is_load.
                            if (!right_is_load)
                            {
                                ReloadRightAll();
                            }
                            WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                        BratenorBurying.Click, "indexstore", "all", "enter");
                            break;
                    }
                }
            };

            return item;
        }
        /// <summary>
        /// CheckHasUnSave returns true when nothing changed, when the user saved, or when the user
        /// chose not to save. Then the expanders are rebuilt and HasChanged is cleared. Only a
        /// dismissal through the dialog's close button returns false, and that leaves everything as
        /// it is.
        /// </summary>
        private void HasChangedHappend()
        {
            bool isChangeHappend = CheckHasUnSave();
            if (!isChangeHappend)
            {
                return;
            }
            ReloadAll();
            HasChanged = false;
        }
        /// <summary>
        /// After the user confirms, fills one chart list's expander with the given default keys and
        /// refreshes the pool. For the main list, keys mapped in DicKeyToMainPackName are used as
        /// they are, "MAIN_" keys are stripped, and other keys are dropped. For the sub list, only
        /// keys absent from DicKeyToMainPackName are kept. Nothing is saved here; the caller sets
        /// HasChanged, so saving happens later through Save or CheckHasUnSave.
        /// </summary>
        private void RestoreIndex(List<string> candleindicator, string page_name, bool is_zhutu)
        {
            var notiy_box = this.MakeNotifyBox("确定要恢复默认状态吗？\r\n恢复默认的指标列表后，自定义添加的指标需要重新手动添加。", "Common.DialogOK", "Common.DialogCancel");
            // Only the confirm button leads into the restore. Any other result leaves both
            // expanders unchanged.
            if (notiy_box.ShowDialog().Value)
            {
                List<PackInfo> packnames = new List<PackInfo>();
                if (is_zhutu)
                {
                    List<PackInfo> up_list = new List<PackInfo>();
                    foreach (string that_indicator in candleindicator)
                    {
                        string name = "";
                        if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(that_indicator, out name))
                        {
                            up_list.Add(new PackInfo(that_indicator, true));
                            packnames.Add(new PackInfo(that_indicator, true));
                        }
                        else
                        {
                            if (that_indicator.IndexOf("MAIN_") == 0)
                            {
                                // "MAIN_" keys are shown without the prefix and get three extra
                                // flags, true, false, true, unlike the keys mapped in the
                                // dictionary.
                                name = that_indicator.Substring(5);
                                up_list.Add(new PackInfo(name, true, false, true));
                                packnames.Add(new PackInfo(name, true, false, true));
                            }
                        }
                    }
                    // up_list first fills the main expander. It is then extended with the sub
                    // expander's names, so SetShowIndex on the pool receives every pack now in
                    // either list.
                    zhutu_expander.InitDataItems(up_list, true);
                    foreach (var item in melvinex_expander.DiyItemPanleList)
                    {
                        up_list.Add(new PackInfo(item._pack_name));
                    }
                    UnSelected_expander.SetShowIndex(up_list);
                }
                else
                {
                    List<PackInfo> up_list = new List<PackInfo>();
                    foreach (string that_indicator in candleindicator)
                    {
                        string name = "";
                        // Keys mapped in DicKeyToMainPackName belong to the main list. They are
                        // left out of the sub defaults even when the default list names them.
                        if (!system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(that_indicator, out name))
                        {
                            up_list.Add(new PackInfo(that_indicator));
                            packnames.Add(new PackInfo(that_indicator));
                        }
                    }
                    // The sub branch mirrors the main one. The sub expander is refilled, then the
                    // main expander's names are added before the pool is refreshed.
                    melvinex_expander.InitDataItems(up_list, true);
                    foreach (var item in zhutu_expander.DiyItemPanleList)
                    {
                        up_list.Add(new PackInfo(item._pack_name));
                    }
                    UnSelected_expander.SetShowIndex(up_list);
                }
            }
        }

        public event SetUpHappended setUpHappended;
        /// <summary>
        /// Sets right_is_load before the grid is built and keeps the grid's CardList, so install
        /// events can find cards by IndexId.
        /// </summary>
        private void ReloadRightAll()
        {
            right_is_load = true;
            // The event's current delegate is passed by value, so the grid gets the handlers
            // subscribed at this moment. A later += or -= on setUpHappended does not change the
            // grid's copy.
            right_whole_grid_Children right = new right_whole_grid_Children(parent_window, this.setUpHappended);

            this.cards = right.CardList;
            right_whole_grid_dock.Children.Add(right);
        }
        //对卸载指标的容器处理
        private void Card_setUpHappended(SetStruct intallType, Weldalio.Widgets.Charting.IndexManager.Card card, bool isrecovery = false)
        {
            // A card with the event's IndexID must already exist in cards, which ReloadRightAll
            // fills. value is used below without a null check.
            var value = this.cards.FirstOrDefault((it) =>
            {
                return it.Cardinfo.IndexId == intallType.IndexID;
            }
            );

            // An install shows the red dot on the my-index tag, because the packs that can be
            // listed have changed.
            if (intallType.intallType == IntallType.Install)
            {
                ellipse.Visibility = Visibility.Visible;
                // A recovery install also updates the editor's text when the editor exists, and
                // saves at once, pushing the current expanders to the chart group.
                if (isrecovery)
                {
                    if (_funcEditor != null)
                        _funcEditor.UpdatePyText(card.CurIndexCard.index_name);
                    this.SaveIndicator(true);
                }
                // The card now offers the opposite action, and its name leaves setupIndex.
                value.LabelText = "卸载";
                this.setupIndex.Remove(card.CurIndexCard.index_name);
            }
            else if (intallType.intallType == IntallType.Uninstall)
            {
                if (card != null)
                {
                    // Only cards on the installed-index page are hidden. A card in the all-index
                    // grid stays in place and only gets the new label below.
                    if (card.whereAmI == WhereAmI.HasSetUpIndexPage)
                    {
                        card.Visibility = Visibility.Collapsed;
                    }
                }

                // First throws when the indicator is in neither chart list. The empty catch
                // then skips the reload and save, and the relabel below still runs.
                try
                {
                    // The sub list is searched first. The main list is searched only if no sub
                    // entry has the card's name, so a name present in both lists is removed from
                    // the sub list only.
                    IEnumerable<PackInfo> list = list_melvinex_name.Where((it) =>
                    {
                        return it.PackName == card.CurIndexCard.index_name;
                    });
                    if (list.Any())
                        list_melvinex_name.Remove(list.First());
                    else
                        list_zhutu_name.Remove(list_zhutu_name.First((it) => it.PackName == card.CurIndexCard.index_name));
                    // Rebuilding and saving come after the list change, so the expanders and the
                    // saved key set both lose the uninstalled pack.
                    ReloadAll();
                    this.SaveIndicator(true);
                }
                catch
                {
                }
                // Runs whether or not the list removal above succeeded.
                value.LabelText = "安装";
                this.setupIndex.Add(card.CurIndexCard.index_name);
            }
        }
        /// <summary>
        /// Rebuilds the my-index view from scratch. It clears the old panels, makes new pool, sub
        /// and main expanders, stacks them as main, sub, pool, and attaches handlers. It then marks
        /// the listed packs in the pool and wires the two restore labels to the default lists for
        /// the current market and access level. Last, it appends .txt formula packs to the pool.
        /// </summary>
        private void ReloadAll()
        {
            if (UnSelected_expander != null)
            {
                UnSelected_expander.DataPanel.Children.Clear();
            }
            if (melvinex_expander != null)
            {
                melvinex_expander.DataPanel.Children.Clear();
            }
            if (zhutu_expander != null)
            {
                zhutu_expander.DataPanel.Children.Clear();
            }
            right_index_manager_panel.Children.Clear();
            // New expander instances are made on every call, so references to the old ones no
            // longer match what is shown.
            UnSelected_expander = ReloadItems("IndexManager.PrepareIndex", WeldalioExpanderType.项目自定义, parent_widget, _currentSecurity);
            melvinex_expander = SetItems("IndexManager.SubIndex", list_melvinex_name, parent_widget);
            zhutu_expander = SetItems("IndexManager.MainIndex", list_zhutu_name, parent_widget);
            right_index_manager_panel.Children.Add(zhutu_expander);
            right_index_manager_panel.Children.Add(melvinex_expander);
            right_index_manager_panel.Children.Add(UnSelected_expander);
            AddHandlerToExpander(zhutu_expander);
            AddHandlerToExpander(melvinex_expander);
            AddHandlerToExpander(UnSelected_expander);
            // The pool gets every pack now in either chart list, sub list first, through
            // SetShowIndex.
            List<PackInfo> up_list = new List<PackInfo>();
            up_list.AddRange(list_melvinex_name);
            up_list.AddRange(list_zhutu_name);
            UnSelected_expander.SetShowIndex(up_list);
            zhutu_expander.Width = 780;
            melvinex_expander.Width = 780;
            UnSelected_expander.Width = 780;
            // The restore handlers below capture these default lists. The main lists hold 8 keys
            // for securities and 7 for futures. The futures sub list is 13 keys plus the 20
            // futures extras, 33 in all.
            bool result_data = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            List<string> candleindicator = null;
            List<string> candleindicator_melvinex = null;

            List<string> candleIndicatorFutures_ZhuTu = null;
            List<string> candleIndicatorFutures_MelviNex = null;
            // The two branches differ only in the securities sub list. Level 2 adds three packs
            // (37 entries against 34) and orders some entries differently. The main and futures
            // lists are the same in both.
            if (result_data)
            {
                candleindicator = new List<string>()
                {
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleEnePack
                };
                candleindicator_melvinex = new List<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.CandleCFQSet,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    "主力净额",
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleFundBarginHuntingPack,
                    indictorskeys.CandleCapitalWarehousePack,
                    indictorskeys.CandleLgtMoneyPack,
                    indictorskeys.CandleLgtPositionPack,
                    "融资融券",
                    "ARBR",
                    "BBI",
                    "DPO",
                    "MTM",
                    "TRIX",
                    "新DMA",
                    indictorskeys.CandleMainPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack,
                    indictorskeys.CandleDmiPack,
                    "DMA",
                    "SAR",
                    indictorskeys.CandleOBV_Pack
                };

                candleIndicatorFutures_ZhuTu = new List<string>()
                {
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleEnePack
                };

                candleIndicatorFutures_MelviNex = new List<string>()
                {
                    indictorskeys.CandlePositionPack,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleBasisPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleDmiPack,
                };
                candleIndicatorFutures_MelviNex.AddRange(_futuresSystemIndicators);
            }
            else
            {
                candleindicator = new List<string>()
                {
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleEnePack
                };

                candleindicator_melvinex = new List<string>()
                {
                    indictorskeys.CandlePack,
                    indictorskeys.CandleCFQSet,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleWuXianPu,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleLgtMoneyPack,
                    indictorskeys.CandleLgtPositionPack,
                    indictorskeys.CandleMainPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleEnePack,
                    indictorskeys.CandleDmiPack,
                    "DMA",
                    "SAR",
                    "融资融券",
                    "ARBR",
                    "BBI",
                    "DPO",
                    "MTM",
                    "TRIX",
                    "新DMA",
                    indictorskeys.CandleOBV_Pack
                };
                candleIndicatorFutures_ZhuTu = new List<string>()
                {
                    indictorskeys.CandleMaPack,
                    indictorskeys.CandleBollPack,
                    indictorskeys.Candle9ZhuanPack,
                    indictorskeys.CandleBbiPack,
                    indictorskeys.CandleDkxPack,
                    indictorskeys.CandleExpmaPack,
                    indictorskeys.CandleEnePack
                };

                candleIndicatorFutures_MelviNex = new List<string>()
                {
                    indictorskeys.CandlePositionPack,
                    indictorskeys.candle_volume_pack,
                    indictorskeys.candle_amount_pack,
                    indictorskeys.CandleBasisPack,
                    indictorskeys.CandleMacdPack,
                    indictorskeys.CandleKdjPack,
                    indictorskeys.CandleRsiPack,
                    indictorskeys.CandleBiasPack,
                    indictorskeys.CandleWrPack,
                    indictorskeys.CandleAsiPack,
                    indictorskeys.CandleVrPack,
                    indictorskeys.CandleCciPack,
                    indictorskeys.CandleDmiPack,
                };
                candleIndicatorFutures_MelviNex.AddRange(_futuresSystemIndicators);
            }

            //分别为（“应用默认期货指标-主图”，“应用默认期货指标-副图”，“应用默认证券指标-主图”，“应用默认证券指标-副图”），
            //且如果当前为期货，那么实际上点击的是期货的第1和第2个按钮。如果当前是证券市场，点击第2和第4个按钮。
            if (melvinex_expander.RecoverImgLable != null)
                melvinex_expander.RecoverImgLable.PreviewMouseLeftButtonDown += (s1, e1) =>
                {
                    HasChanged = true;
                    if (_currentSecurity.Market.IsChinaFutures())
                    {
                        RestoreIndex(candleIndicatorFutures_MelviNex, _page_name, false);
                    }
                    else
                    {
                        RestoreIndex(candleindicator_melvinex, _page_name, false);
                    }

                    // Marking the preview event handled stops the press from being routed further
                    // to the expander under the label.
                    e1.Handled = true;
                    WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                    BratenorBurying.Click, "indexstore", "mine", "secdefault");
                };
            // The main-list label follows the same pattern with the main defaults and true for
            // is_zhutu. The restore handlers exist only when the expander has a restore label.
            if (zhutu_expander.RecoverImgLable != null)
                zhutu_expander.RecoverImgLable.PreviewMouseLeftButtonDown += (s1, e1) =>
                {
                    HasChanged = true;
                    if (_currentSecurity.Market.IsChinaFutures())
                    {
                        RestoreIndex(candleIndicatorFutures_ZhuTu, _page_name, true);
                    }
                    else
                    {
                        RestoreIndex(candleindicator, _page_name, true);
                    }

                    e1.Handled = true;
                    WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                    BratenorBurying.Click, "indexstore", "mine", "maindefault");
                };
            if (UnSelected_expander != null)
            {
                // .txt formula packs go only to the pool. Each item gets OnItemDoubleClick for
                // three callbacks and OnItemDelete for one.
                foreach (PackInfo pack_item in Weldalio.Sdk.Helpers.GetFormulaPythonPathFiles(true, ".txt"))
                {
                    WeldalioWrapExpanderItem hp = new WeldalioWrapExpanderItem(pack_item.PackName, pack_item.PackName, false, pack_item.IsMainPack, true, true, pack_item.IsFromIndexMarket, WeldalioExpanderType.条件选股指标菜单, OnItemDoubleClick, OnItemDoubleClick, OnItemDelete, OnItemDoubleClick);
                    // DeleteHandler is read here, after AddHandlerToExpander added OnItemDelete to
                    // it, so the copied delegate includes that handler. Reading it earlier would
                    // copy a delegate without it.
                    hp.ItemDeleteHandler = UnSelected_expander.DeleteHandler;
                    UnSelected_expander.DataPanel.Children.Add(hp);
                }
            }
        }
        /// <summary>
        /// Applies what the editor recorded to the two chart lists. Each removed name loses its
        /// first matching entry in each list. Each rename renames or moves an entry according to
        /// is_old_zhutu and is_new_zhutu, and a pack that changes list goes to the front of its new
        /// list. When the old name is in neither list, the matching pool item is renamed instead.
        /// It needs _funcEditor, and UnSelected_expander for that fallback. The caller clears
        /// list_remove_name.
        /// </summary>
        private void remove_old()
        {
            foreach (var there_name in _funcEditor.list_remove_name)
            {
                // Each loop removes at most one entry and breaks right after the Remove, so the
                // index is never used again on the shortened list.
                for (int i = 0; i < list_zhutu_name.Count; i++)
                {
                    if (list_zhutu_name[i].PackName == there_name)
                    {
                        list_zhutu_name.Remove(list_zhutu_name[i]);
                        break;
                    }
                }
                for (int i = 0; i < list_melvinex_name.Count; i++)
                {
                    if (list_melvinex_name[i].PackName == there_name)
                    {
                        list_melvinex_name.Remove(list_melvinex_name[i]);
                        break;
                    }
                }
            }

            foreach (var that_info in _funcEditor.list_changeinfo)
            {
                bool ischange = false;
                if (that_info.is_old_zhutu)
                {
                    // The old key is always removed. An entry keyed by the new name is added below
                    // only when the pack stays on the main chart.
                    system_variable_instance.instance.DicKeyToMainPackName.Remove(that_info.old_name);
                    // Main to main: the entry is renamed in place, and the new name maps to itself
                    // in DicKeyToMainPackName, so Update and RestoreIndex still treat it as a main
                    // pack.
                    if (that_info.is_new_zhutu)
                    {
                        for (int i = 0; i < list_zhutu_name.Count; i++)
                        {
                            if (list_zhutu_name[i].PackName == that_info.old_name)
                            {
                                list_zhutu_name[i].PackName = that_info.new_name;
                                ischange = true;
                                break;
                            }
                        }

                        system_variable_instance.instance.DicKeyToMainPackName[that_info.new_name] = that_info.new_name;
                    }
                    else
                    {
                        for (int i = 0; i < list_zhutu_name.Count; i++)
                        {
                            if (list_zhutu_name[i].PackName == that_info.old_name)
                            {
                                list_zhutu_name.Remove(list_zhutu_name[i]);
                                ischange = true;
                                break;
                            }
                        }
                        // Main to sub: Union puts the new PackInfo first, then the old sub
                        // entries, keeping the first of any duplicates as PackInfo's equality
                        // decides. For example, old "A" on the main list renamed to "B" on the sub
                        // list turns sub [X, Y] into [B, X, Y].
                        if (ischange)
                        {
                            List<PackInfo> add_list = new List<PackInfo>();
                            add_list.Add(new PackInfo(that_info.new_name, false, true, true));
                            list_melvinex_name = add_list.Union(list_melvinex_name).ToList();
                        }
                    }
                }
                else
                {
                    // Sub to sub keeps the entry's position and only changes its PackName.
                    if (!that_info.is_new_zhutu)
                    {
                        for (int i = 0; i < list_melvinex_name.Count; i++)
                        {
                            if (list_melvinex_name[i].PackName == that_info.old_name)
                            {
                                list_melvinex_name[i].PackName = that_info.new_name;
                                ischange = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < list_melvinex_name.Count; i++)
                        {
                            if (list_melvinex_name[i].PackName == that_info.old_name)
                            {
                                list_melvinex_name.Remove(list_melvinex_name[i]);
                                ischange = true;
                                break;
                            }
                        }
                        // Sub to main mirrors the main-to-sub case. The new pack goes to the front
                        // of the main list, with true as the second argument.
                        if (ischange)
                        {
                            List<PackInfo> add_list = new List<PackInfo>();
                            add_list.Add(new PackInfo(that_info.new_name, true, true, true));
                            list_zhutu_name = add_list.Union(list_zhutu_name).ToList();
                        }
                    }
                }
                // A name found in neither chart list is looked up in the pool. The first pool item
                // with the old name takes the new name and the new main flag.
                if (!ischange)
                {
                    foreach (var item in UnSelected_expander.DataPanel.Children)
                    {
                        if (item is WeldalioWrapExpanderItem)
                        {
                            WeldalioWrapExpanderItem hf = item as WeldalioWrapExpanderItem;
                            if (hf._pack_name == that_info.old_name)
                            {
                                hf._pack_name = that_info.new_name;
                                hf._show_name = that_info.new_name;
                                hf.IsMainPack = that_info.is_new_zhutu;
                                break;
                            }
                        }
                    }
                }
            }
            // The applied changes are cleared, so a later editor session does not apply them
            // again.
            _funcEditor.list_changeinfo.Clear();
            HasChanged = false;
        }
        /// <summary>
        /// Opens the formula editor modally, optionally at a given item. When the editor returns,
        /// it applies the editor's edits, rebuilds the expanders and saves. Any unsaved arrangement
        /// is offered for saving first, and dismissing that prompt cancels the opening.
        /// </summary>
        public void ShowFuncEditor(WeldalioWrapExpanderItem item)
        {
            bool isChangeHappend = CheckHasUnSave();
            if (!isChangeHappend)
            {
                return;
            }
            // The lists are refreshed from the chart group before the editor reloads its items, so
            // the editor sees the current state.
            parent_widget.ReloadListZhutuName(ref list_zhutu_name, ref list_melvinex_name);
            if (_funcEditor != null)
            {
                _funcEditor.Reloaditems();
                // On later openings the editor reloads and is told which names are in setupIndex.
                // On the first opening _funcEditor is still null, so this is skipped.
                _funcEditor.UpdatePanelTag(setupIndex);
            }
            if (module_window != null)
            {

                if (item != null)
                {
                    _funcEditor.open_when_start_up_item = item;
                }
                // The steps below run after ShowDialogWithLayer returns. Exceptions from them are
                // caught and ignored, and whatever ran before an exception stays in effect.
                module_window.ShowDialogWithLayer();
                try
                {
                    this.remove_old();                   
                    // list_remove_name is cleared only after remove_old has used it, so a removed
                    // name is applied once.
                    this._funcEditor.list_remove_name.Clear();
                    ReloadAll();
                    this.SaveIndicator(true);
                }
                catch
                {
                }
                return;
            }
            // First opening: the window and editor are created once, set up as a fixed-size 900 by
            // 720 dialog centred on screen, and owned by the window that contains this control.
            module_window = new WeldalioWindow(true, false);
            module_window.ResizeMode = ResizeMode.NoResize;
            if (_funcEditor == null)
            {
                _funcEditor = new FuncEditor(_page_name, parent_widget);
            }
            if (item != null)
            {
                _funcEditor.open_when_start_up_item = item;
            }
            module_window.HideMaxAndMinBtn();

            module_window.Content = _funcEditor;
            module_window.Width = 900;
            module_window.Height = 720;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.EnableEscapeQuit();
            module_window.Owner = System.Windows.Window.GetWindow(this);

            module_window.Loaded += (sender2, e2) =>
            {
                module_window.SetTitleContentByKey("IndexManager.IndexManager");//函数管理器
                module_window.BorderThickness = new Thickness(1);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };
            // Every close request is cancelled and the window is hidden instead, so the window and
            // editor are kept for reuse. A request while already hidden returns early. If the
            // editor's own CheckHasUnSave returns false, the window stays open.
            module_window.Closing += (sender2, e2) =>
            {
                e2.Cancel = true;
                if (!module_window.IsVisible)
                    return;
                if (!_funcEditor.CheckHasUnSave())
                {
                    return;
                }
                module_window.HideLayer();
                module_window.Hide();
            };
            module_window.ShowDialogWithLayer();
            try
            {
                // Same sequence as on reopening: apply the edits, clear the removed names,
                // rebuild, then save and push.
                this.remove_old();               
                this._funcEditor.list_remove_name.Clear();
                ReloadAll();
                this.SaveIndicator(true);
            }
            catch
            {
            }
        }

        //比较是否发生了重新排序的事件，如果结果为真，则弹窗是否保存，如果选择否，则重新状态归位
        public bool CheckHasUnSave()
        {
            // Returns false only when there are unsaved changes and the user closes the prompt
            // with its close button. Choosing save writes and reloads the chart group. Choosing
            // not to save returns true without undoing anything here. Neither choice clears
            // HasChanged; HasChangedHappend and the later ReloadAll in ShowFuncEditor rebuild the
            // expanders from the lists.
            if (HasChanged)
            {
                var notiy_box = this.MakeNotifyBox("是否要保存对指标顺序的修改？\r\n如果不保存，更改的内容将丢失", "Common.DialogSave", "Common.DialogNotSave");
                if (notiy_box.ShowDialog().Value)
                {
                    //reload
                    SaveIndicator(true);
                }
                else
                {
                    // Whether the close button is under the mouse is what separates a dismissal
                    // from the don't-save choice.
                    if (notiy_box.CloseButton.IsMouseOver)
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Turns the two expanders' current items into the key set that SaveIndicatorToFile writes
        /// and, when reload is true, pushes to the chart group. zhutu_expander and
        /// melvinex_expander must exist. The set always contains CandlePack and CandleCFQSet,
        /// whatever is listed.
        /// </summary>
        private void SaveIndicator(bool reload)
        {
            HashSet<string> packss = new HashSet<string>()
            {
                indictorskeys.CandlePack,
                indictorskeys.CandleCFQSet
            };
            foreach (var item in zhutu_expander.DataPanel.Children)
            {
                if (item is WeldalioWrapExpanderItem)
                {
                    WeldalioWrapExpanderItem diy_pack = item as WeldalioWrapExpanderItem;
                    if (diy_pack != null)
                    {
                        string name = diy_pack._pack_name;
                        // Main-list keys: a system python pack becomes "MAIN_name", another system
                        // pack keeps its name, a diy pack becomes "UMAIN_name", and any other pack
                        // becomes "MAIN_name". For example, a diy pack "K" on the main list is
                        // stored as "UMAIN_K".
                        if (system_variable_instance.instance.list_system_packname_all.Contains(name))
                        {
                            if (diy_pack.IsPythonPack)
                            {
                                packss.Add("MAIN_" + diy_pack._pack_name);
                            }
                            else
                            {
                                packss.Add(diy_pack._pack_name);
                            }
                        }
                        else
                        {
                            if (diy_pack.IsDiyPack)
                            {
                                packss.Add("UMAIN_" + diy_pack._pack_name);
                            }
                            else
                            {
                                packss.Add("MAIN_" + diy_pack._pack_name);
                            }
                        }
                    }
                }

            }
            foreach (var item in melvinex_expander.DataPanel.Children)
            {
                if (item is WeldalioWrapExpanderItem)
                {
                    WeldalioWrapExpanderItem diy_pack = item as WeldalioWrapExpanderItem;
                    if (diy_pack != null)
                    {

                        string name = diy_pack._pack_name;
                        // Sub-list keys: system and non-diy packs keep their names, and diy packs
                        // get "UFUTU_". So "K" moved from main to sub is stored as "UFUTU_K".
                        // Because the set is a HashSet, a key produced twice is stored once.
                        if (system_variable_instance.instance.list_system_packname_all.Contains(name))
                        {
                            packss.Add(diy_pack._pack_name);
                        }
                        else
                        {
                            if (diy_pack.IsDiyPack)
                            {
                                packss.Add("UFUTU_" + diy_pack._pack_name);
                            }
                            else
                            {
                                packss.Add(diy_pack._pack_name);
                            }
                        }
                    }
                }

            }
            // The file write comes before the reload, so the chart group restores from the set
            // that was just saved.
            system_variable_instance.instance.SaveIndicatorToFile(_page_name, packss);
            if (reload)
            {
                ReloadIndex(packss, _page_name);
            }
        }
        /// <summary>
        /// Passes the same set and page to ReStoreDefaultIndicators, with false as its third
        /// argument.
        /// </summary>
        private void ReloadIndex(HashSet<string> list_pack, string page_name)
        {
            parent_widget.ReStoreDefaultIndicators(list_pack, page_name, false);
        }

        /// <summary>
        /// ReloadAll calls this once for each new expander. The expanders are new each time, so no
        /// instance gets the same handler twice.
        /// </summary>
        private void AddHandlerToExpander(WeldalioWrapExpander expand)
        {
            expand.DoubleClickHandler += OnItemDoubleClick;
            expand.UpdateHandler += Update;
            expand.DeleteHandler += OnItemDelete;
        }


        /// <summary>
        /// Deletes a user pack. .txt items open the editor instead. Otherwise the item is flagged
        /// deleted and its file path resolved. Its first matching entry is removed from the main or
        /// sub list, chosen by IsMainPack, and the file is deleted if it exists.
        /// </summary>
        public void OnItemDelete(object sender, RoutedEventArgs e)
        {
            WeldalioWrapExpanderItem clicked_item = sender as WeldalioWrapExpanderItem;
            if (clicked_item != null)
            {
                string pack_name = clicked_item._pack_name;
                string show_name = clicked_item._show_name;
                if (clicked_item.IsTxt)
                {
                    ShowFuncEditor(clicked_item);
                    return;
                }
                // IsDeleted is set before the path check, so an item whose path resolves to empty
                // stays flagged while the lists and the file are untouched.
                clicked_item.IsDeleted = true;
                string file_fullname = Helpers.GetFormulaPythonPath(pack_name, true, false, clicked_item.IsMainPack, clicked_item.IsTxt);
                if (string.IsNullOrEmpty(file_fullname))
                {
                    return;
                }
                // The list entry is removed before the file delete, so it stays removed even if
                // the delete below fails.
                if (clicked_item.IsMainPack)
                {
                    for (int i = 0; i < list_zhutu_name.Count; i++)
                    {
                        if (list_zhutu_name[i].PackName == pack_name)
                        {
                            list_zhutu_name.Remove(list_zhutu_name[i]);
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < list_melvinex_name.Count; i++)
                    {
                        if (list_melvinex_name[i].PackName == pack_name)
                        {
                            list_melvinex_name.Remove(list_melvinex_name[i]);
                            break;
                        }
                    }
                }
                try
                {
                    if (File.Exists(file_fullname))
                    {
                        try
                        {
                            File.Delete(file_fullname);
                            // After a delete, the tag button whose text equals the item's show
                            // name has IsUnSave cleared.
                            TagButton tagbtn = null;
                            foreach (var item in list_tagbutton)
                            {
                                if (item.text == show_name)
                                {
                                    tagbtn = item;
                                    break;
                                }
                            }
                            if (tagbtn != null)
                            {
                                tagbtn.IsUnSave = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed delete is logged with the exception and reported in a tip
                            // dialog over this control's parent window.
                            Logger.Error("Python 指标删除失败！" + ex.ToString(), true);
                            BanTip("删除失败！", WeldalioWindow.GetParentWindow(this));
                            return;
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Shows a one-button message. The empty right key makes MakeNotifyBox collapse the right
        /// button, and the owner is replaced with the given window before the modal show.
        /// </summary>
        public void BanTip(string tips, WeldalioWindow parentWindow)
        {
            var notify_box = this.MakeNotifyBox(tips, "Common.DialogOK", "");
            notify_box.Owner = parentWindow;
            notify_box.ShowDialog();
        }
        /// <summary>
        /// Senders that are not items are ignored. For an item, the action is reported and the
        /// editor opens with that item preselected.
        /// </summary>
        public void OnItemDoubleClick(object sender, RoutedEventArgs e)
        {
            WeldalioWrapExpanderItem clicked_item = sender as WeldalioWrapExpanderItem;
            if (clicked_item == null)
            {
                return;
            }
            WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                                           BratenorBurying.Click, "indexstore", "mine", "edit", "success");
            ShowFuncEditor(clicked_item);
        }
        /// <summary>
        /// Keeps the three expanders in step after an item changes in one of them. HasChanged is
        /// set first, even when the sender is not an item. The expander under the mouse is skipped.
        /// </summary>
        public void Update(object sender, RoutedEventArgs e)
        {
            //名称、可删除，勾选，指标类型
            HasChanged = true;

            WeldalioWrapExpanderItem clicked_item = sender as WeldalioWrapExpanderItem;
            if (clicked_item != null)
            {

                string pack_name = clicked_item._pack_name;
                string show_name = clicked_item._show_name;
                bool needCheck = clicked_item.IsMinsImge;
                // isDeleteAble is passed on as the inverse of IsDiyPack.
                bool isDeleteAble = !clicked_item.IsDiyPack;
                bool IsPythonPack = clicked_item.IsPythonPack;
                bool IsMainPack = clicked_item.IsMainPack;
                bool IsFromIndexMarket = clicked_item.IsFromIndexMarket;
                if (!UnSelected_expander.IsMouseOver)
                    UnSelected_expander.UpdateShowIndex(pack_name, show_name, needCheck, isDeleteAble, IsMainPack, IsPythonPack, clicked_item.IsDeleted, IsFromIndexMarket);
                if (!zhutu_expander.IsMouseOver)
                {
                    string name = "";
                    // The main expander gets the update when the pack is mapped in
                    // DicKeyToMainPackName or is a main pack. The sub expander gets it only when
                    // neither is true, so exactly one of the two is considered.
                    if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(pack_name, out name) || clicked_item.IsMainPack)
                    {
                        zhutu_expander.UpdateShowIndex(pack_name, show_name, needCheck, isDeleteAble, IsMainPack, IsPythonPack, clicked_item.IsDeleted, IsFromIndexMarket);
                    }
                }
                if (!melvinex_expander.IsMouseOver)
                {
                    string name = "";
                    if (!system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(pack_name, out name) && !clicked_item.IsMainPack)
                    {
                        melvinex_expander.UpdateShowIndex(pack_name, show_name, needCheck, isDeleteAble, IsMainPack, IsPythonPack, clicked_item.IsDeleted, IsFromIndexMarket);
                    }
                }

            }
        }

        /// <summary>
        /// Builds a message window without showing it: 310 by 140, centred on the application's
        /// main window, with up to two localized buttons. An empty key hides its button. Callers
        /// show it with ShowDialog and read the result.
        /// </summary>
        private WeldalioWindow MakeNotifyBox(string showText, string left, string right)
        {
            NotifyBox notiy_contentcore = new NotifyBox();
            notiy_contentcore.Mode = NotifyType.WithButton;
            notiy_contentcore.MessageContent.Text = showText;
            notiy_contentcore.MessageContent.TextWrapping = TextWrapping.Wrap;
            notiy_contentcore.MessageTitle.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(left))
            {
                notiy_contentcore.LeftButton.Visibility = Visibility.Collapsed;
            }
            if (string.IsNullOrEmpty(right))
            {
                notiy_contentcore.RightButton.Visibility = Visibility.Collapsed;
            }
            notiy_contentcore.LeftButton.SetContentKey(left);
            notiy_contentcore.RightButton.SetContentKey(right);
            WeldalioIcon hc = new WeldalioIcon("DrawingGroup.About");
            hc.SizePattern = IconSizePattern.Size32;
            notiy_contentcore.ImageLabel.Content = hc;
            notiy_contentcore.ImageLabel.Visibility = Visibility.Visible;
            notiy_contentcore.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            notiy_contentcore.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            WeldalioWindow module_window1 = notiy_contentcore.MakeNotifyWindow(notiy_contentcore, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
            // The caption logo is hidden on Loaded, once the caption bar exists.
            module_window1.Loaded += (sender3, e3) =>
            {
                module_window1.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            };
            module_window1.ShowInTaskbar = false;
            return module_window1;
        }



        /// <summary>
        /// Same steps as the Save handler in the constructor: save and push, clear HasChanged,
        /// close the parent window if set, report.
        /// </summary>
        private void OnSaveButtonClick(object se, RoutedEventArgs e)
        {
            SaveIndicator(true);
            HasChanged = false;
            if (parent_window != null)
                parent_window.Close();
            WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                       BratenorBurying.Click, "indexstore", "mine", "save");
        }
        /// <summary>
        /// Same steps as the Cancel handler in the constructor: nothing is written, HasChanged is
        /// cleared, and the parent window closes.
        /// </summary>
        private void OnCancelButtonClick(object se, RoutedEventArgs e)
        {
            HasChanged = false;
            if (parent_window != null)
                parent_window.Close();
            WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                BratenorBurying.Click, "indexstore", "mine", "cancel");
        }
        /// <summary>
        /// Same steps as the edit button's click handler: open the editor with no item, then
        /// report.
        /// </summary>
        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            ShowFuncEditor(null);
            WeldalioBratenor.Current.SendActionRightNow(25099, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.GUI,
                BratenorBurying.Click, "indexstore", "mine", "edit", "success");
        }
        /// <summary>
        /// Same check as the constructor's SizeChanged handler. It sets MinHeight only once all
        /// three expanders exist.
        /// </summary>
        private void OnPanelSizeChanged(object s1, SizeChangedEventArgs e1)
        {
            if (zhutu_expander != null && melvinex_expander != null && UnSelected_expander != null)
            {
                zhutu_expander.MinHeight = 50;
                melvinex_expander.MinHeight = 50;
                UnSelected_expander.MinHeight = 50;
            }
        }
    }
}
