/*
 * Builds the main window's caption bar. The left side holds page tabs: favourites, stock detail,
 * the visible IClawEntry entries, a single expand tab with its own drop-down, and an optional
 * trade tab. The right side holds icon buttons (settings, warning bell, notification centre,
 * theme, mini app), a user info panel and a search widget. Each tab is linked to a main-widget
 * layout: a click calls GotoPage, and the layout's IsVisibleChanged keeps the tab's checked state
 * and last_tag in step. CustomPageEvent and ExpandPageEvent add, remove, reorder and relabel tabs
 * at run time. The notification centre window is built once and reused, and its size is kept in a
 * per-account config file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;

using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.LayoutManager;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.PPC.PushDataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Debug;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Sdk.Sylelia;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Trade;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using ModuleModel = Weldalio.Sdk.ModuleModel;
using Weldalio.Common;
using Weldalio.CompositeControl;
using Weldalio.UI.Controls.Windows;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using Functions = Weldalio.Sdk.Functions;
using Logger = Weldalio.Core.Protocols.Logger;
using NotifyType = Weldalio.Sdk.NotifyType;
using ThreadOption = Weldalio.EventAggragetor.Abstraction.ThreadOption;

namespace Product.Voyager
{
    /// <summary>
    /// Owns the caption bar content; HandleThemeColorChanged, TitleBarDataReply and
    /// TimerElapedCallBack below serve the three interfaces it implements.
    /// </summary>
    public class TitleBarWidget : Widget, INewThemeColorChangedInterface, ITitleBarDataReplyed, ITimerCallBackSettable
    {
        /// <summary>
        /// 通知中心窗口/消息引导框——配置文件更新
        /// </summary>
        enum NotifyConfigType
        {
            /// <summary>
            /// Selects WindowOffset.xml in the per-account NotifCenter folder, which stores the
            /// notification window's width and height.
            /// </summary>
            NotifyCenter,
            /// <summary>
            /// Selects NotifyGuide.xml in the same folder; this case reuses the folder path that
            /// the NotifyCenter case stored in NotifCenterFilePath.
            /// </summary>
            NotifyGuide
        }
        /// <summary>
        /// 通知中心窗口/消息引导框——创建配置文件
        /// </summary>
        private async Task CreateNotifyConfigAsync(NotifyConfigType configType)
        {
            // The config file is opened on a thread-pool thread; because of ConfigureAwait(false),
            // the field assignment after the await may also run off the UI thread.
            System.Configuration.Configuration tempConfig = await Task.Run(() =>
            {
                string filePath;
                if (configType.Equals(NotifyConfigType.NotifyCenter))
                {
                    //必须账号登录，因为有账号绑定
                    string userInfo = CurrentToken.Info.Account;
                    // The folder is BaseDirectory + "users\" + account + "\NotifCenter", so each
                    // logged-in account gets its own files; the result is kept in
                    // NotifCenterFilePath for the NotifyGuide case.
                    NotifCenterFilePath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + userInfo + "\\NotifCenter";
                    filePath = NotifCenterFilePath + "\\WindowOffset.xml";
                }
                else//===========消息引导框==========
                {
                    filePath = NotifCenterFilePath + "\\NotifyGuide.xml";
                }                
                // Opens the XML file as a mapped exe configuration; its AppSettings section is
                // what ReadNotificationWindowPosition reads and SaveNotificationWindowPosition
                // writes.
                return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = filePath }, ConfigurationUserLevel.None);
            }).ConfigureAwait(false);
            // Stores the opened configuration in the field that matches the requested type; the
            // two files are held in separate fields.
            if (configType.Equals(NotifyConfigType.NotifyCenter))
            {
                NotifCenterConfig = tempConfig;
            }
            else
            {
                NotifyGuide = tempConfig;
            }
        }

        /// <summary>
        /// Compared against both Status and Cursel of each trade account in TitleBarDataReply; the
        /// current account is one where both equal "1".
        /// </summary>
        private const string _cursel = "1";
        /// <summary>
        /// Its keys are the expand sub-page names: they decide which ExpandPageEvent names are
        /// accepted and which items MakeExpandMenu builds, in insertion order.
        /// </summary>
        private Dictionary<string, string> ExpandMenHeadersKeys;
        /// <summary>
        /// Sub-page name chosen in the expand tab; empty until an ExpandPageEvent or a menu click
        /// sets it, and UpdatExpandMenuState checks the menu item whose Tag equals it.
        /// </summary>
        private string CurrentExpand;
        public TitleBarWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Stays empty until CreateNotifyConfigAsync(NotifyCenter) builds the per-account
            // folder path.
            NotifCenterFilePath = string.Empty;
            RootPanel = new DockPanel() { LastChildFill = true };
            ExpandMenHeadersKeys = new Dictionary<string, string>
            {
                {PageNames.NewThreeBoardPage,"TitleTag.NewThreeBoard" },
                {PageNames.FuturesPage,"TitleTag.Futures" },
                {PageNames.OptionPage,"Product.Option" },
                {PageNames.ShangHaiGoldPage,"TitleTag.ShangHaiGold" },
                {PageNames.BondsPage,"TitleTag.Bonds" },
                {PageNames.ForeignExchangePage,"TitleTag.ForeignExchange" },

            };
            // No sub-page is chosen at start, so no expand menu item is checked when the menu is
            // first built.
            CurrentExpand = "";
            // Tags whose layout did not exist when BindTagLayout ran, keyed by layout name;
            // create_page_command looks them up once the layout is created.
            DelayLayoutLinks = new Dictionary<string, PageTag>();
            // Starts as the literal "FavouritesPage", matching the tab checked at start-up, so the
            // first switch to another tab is logged as a change from it.
            _oldPage = "FavouritesPage";
            // Set to the tab count once CreateDefaultLayout has added the default tags.
            _customStartIndex = -1;
            // The right margin of 100 leaves free caption space after the tabs; LastChildFill is
            // false so the last tab is not stretched across the rest of the row.
            tag_dock_panel = new DockPanel() { Margin = new Thickness(0, 0, 100, 0), LastChildFill = false };
            _defaultPage = new List<PageTag>();
            dock_panel = new DockPanel() { LastChildFill = false };
            IconTagsPanel = new DockPanel() { LastChildFill = false };
            // The bell is created here because the field is readonly; MakeStockWarnTag later gives
            // it its size, tooltip and warning hook.
            Bell = new AnimatableBell(ImageType.None) { FromPage = PageNames.GlobalPage, BellType = AlertType.Normal };
            _notifyCenterInfo = new NotifyCenterInfo();

            // Started without awaiting, so the constructor goes on while the file opens in the
            // background; NotifCenterConfig stays null until then, and the read and save methods
            // handle null.
            CreateNotifyConfigAsync(NotifyConfigType.NotifyCenter);
            // Must run after every panel and the bell above exist, since it fills tag_dock_panel,
            // IconTagsPanel and dock_panel and sets up the bell.
            UserControl defaultLayout = CreateDefaultLayout();
            RootPanel.Children.Add(defaultLayout);
            this.Child = RootPanel;
            // HandleLoaded unsubscribes itself, so the NotifyGuide config is opened on the first
            // Loaded only.
            Loaded += HandleLoaded;
            // Page add/remove/sort and expand sub-page changes reach this widget only through
            // these two aggregator events.
            AggregatorInstance.EventAggregator.Subscribe<CustomPageEvent>(OnCustomPageHandler);
            AggregatorInstance.EventAggregator.Subscribe<ExpandPageEvent>(OnExpandPageHandler);
        }
        private void OnExpandPageHandler(ExpandPageEvent args)
        {
            // Names that are not expand sub-pages are ignored, leaving CurrentExpand and the
            // expand tab unchanged.
            if (!ExpandMenHeadersKeys.ContainsKey(args.PageName))
            {
                return;
            }
            CurrentExpand = args.PageName;
            List<EntryNode> entries = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetAllEntries();

            // Label is the Key of the matching sub-entry under the ExpandPage entry; if the entry,
            // its SubEntries or the sub-page is missing, the literal "扩展" is shown.
            ExpandBtn.Text = entries.FirstOrDefault(entry => entry.UniqueId == PageNames.ExpandPage)?.SubEntries?.FirstOrDefault(page => page.UniqueId == args.PageName)?.Key ?? "扩展";
            // If the expand layout already exists it is told the new sub-page through
            // IPageSettable; otherwise only the tab is updated here.
            FrameworkElement layoutExpand = ModuleModel.ModuleHost.Product.MainWidget.FindWidgetLayoutByName(PageNames.ExpandPage);
            if (layoutExpand != null)
            {
                (layoutExpand as IPageSettable).PageName = args.PageName;
            }

            // Once a sub-page is set the expand tab accepts dropped tabs, and its PageName becomes
            // the target page that DroppedOnPageTag passes to AdjustItemPage.
            PageTagDropBehavior.SetIsDropTarget(_expandTag, true);
            _expandTag.PageName = args.PageName;
        }

        /// <summary>
        /// Returns the index of the first PageTag child whose PageName equals uniqueId, skipping
        /// children of other types, or -1; e.g. children [PageTag A, Border, PageTag B] searched
        /// for B gives 2.
        /// </summary>
        int FindIndex(UIElementCollection collection, string uniqueId)
        {
            for (int i = 0; i < collection.Count; ++i)
            {
                if (collection[i] is PageTag tag)
                {
                    if (tag.PageName == uniqueId)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Moves tabs so that entry i of GetAllEntries sits at child index i + 1; in
        /// CreateDefaultLayout the first two tags added are favourites and stock detail, and entry
        /// 0 is not moved.
        /// </summary>
        public void ReorderDockPanel(DockPanel panel)
        {
            List<EntryNode> entries = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetAllEntries();
            string clawEntryPrefix = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
            // The trade tab is taken out first so it does not hold a slot while positions are
            // compared; it is put back at the end.
            if (_transactionTag != null)
            {
                panel.Children.Remove(_transactionTag);
            }

            int count = panel.Children.Count;
            // E.g. entries [fav, A, B] and children [fav, detail, B, A]: i = 1 moves A from 3 to 2
            // giving [fav, detail, A, B]; for i = 2, B is already at 3 and stays.
            for (int i = 1; i < entries.Count; ++i)
            {
                // The expand tab is found by reference, because its PageName holds the chosen
                // sub-page rather than the ExpandPage id that FindIndex would look for.
                if (entries[i].UniqueId == PageNames.ExpandPage)
                {
                    int index = panel.Children.IndexOf(_expandTag);
                    if (index != -1 && i + 1 != index)
                    {
                        panel.Children.RemoveAt(index);
                        panel.Children.Insert(i + 1, _expandTag);
                    }

                }
                else
                {
                    var index = FindIndex(panel.Children, entries[i].UniqueId);
                    if (index != -1 && i + 1 != index)
                    {
                        UIElement elem = panel.Children[index];
                        panel.Children.RemoveAt(index);
                        panel.Children.Insert(i + 1, elem);
                    }
                }
            }

            // With no sub-page chosen the button shows the ExpandPage entry's Key, otherwise the
            // chosen sub-entry's Key; when no match is found the current text is kept.
            if (_expandTag != null)
            {
                if (string.IsNullOrWhiteSpace(_expandTag.PageName))
                {
                    ExpandBtn.Text = entries.FirstOrDefault(entry => entry.UniqueId == PageNames.ExpandPage)?.Key ?? ExpandBtn.Text;
                }
                else
                {
                    ExpandBtn.Text = entries.FirstOrDefault(entry => entry.UniqueId == PageNames.ExpandPage)?.SubEntries?.FirstOrDefault(page => page.UniqueId == _expandTag.PageName)?.Key ?? ExpandBtn.Text;
                }
            }

            // Relabels each PageTag from the top-level entry whose UniqueId equals its PageName;
            // tags with no such entry keep their current content.
            foreach (var item in panel.Children.OfType<PageTag>())
            {
                item.Content = entries.FirstOrDefault(entry => entry.UniqueId == item.PageName)?.Key ?? item.Content;
            }

            if (_transactionTag == null)
            {
                return;
            }
            // Same placement rule as AddTransactionPageTag: index 11 when there are more than 11
            // children, otherwise appended at the end.
            if (panel.Children.Count > 11)
            {
                panel.Children.Insert(11, _transactionTag);
            }
            else
            {
                panel.Children.Add(_transactionTag);
            }
        }


        /// <summary>
        /// Handles three cases: PageSort reorders tabs and refreshes the expand menu, Remove drops
        /// a page and its tab, and otherwise a page tab is added or shown again.
        /// </summary>
        private void OnCustomPageHandler(CustomPageEvent args)
        {
            if (args.PageSort)
            {
                ReorderDockPanel(tag_dock_panel);
                // The do/while(false) lets break skip the menu refresh when ExpandMenu has not
                // been built yet; it is built on the first click of the expand tab.
                do
                {
                    if (ExpandMenu == null)
                    {
                        break;
                    }
                    // Visibility per expand sub-page and the current sub-entry names are read
                    // fresh from IClawEntry on each sort.
                    Dictionary<string, bool> visible = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetExpandEntry();
                    var entries = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetAllEntries()?.FirstOrDefault(item => item.UniqueId == PageNames.ExpandPage)?.SubEntries;
                    foreach (var item in ExpandMenu.Items)
                    {
                        bool visibility = false;
                        // Items whose key is missing from the visibility dictionary, or when that
                        // dictionary is null, keep their current visibility and header.
                        if (item is MenuItem menu && menu.Tag is string key && visible?.TryGetValue(key, out visibility) == true)
                        {
                            menu.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
                            menu.Header = entries?.FirstOrDefault(entry => entry.UniqueId == key)?.Key ?? "";
                        }
                    }
                }
                while (false);
            }
            else
            {
                if (!args.Remove)
                {
                    string clawEntryPrefix = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
                    // Custom pages, recognised by the IClawEntry prefix, get a new tag bound to
                    // PageUnique and are not looked up in _defaultPage.
                    if (args.PageUnique.StartsWith(clawEntryPrefix))
                    {
                        AddBindPageTag(args.Title, args.PageUnique, true);
                        return;
                    }
                    // System tags built earlier are kept in _defaultPage, so a page shown again
                    // reuses its tag instead of building a new one.
                    PageTag item = _defaultPage.FirstOrDefault((pageTag) => pageTag.PageName == args.PageName);

                    // There is a single expand tab: an existing one is put back in the panel if it
                    // is missing, and one is only built when _expandTag is null.
                    if (args.PageUnique == PageNames.ExpandPage)
                    {
                        if (_expandTag != null)
                        {
                            if (!tag_dock_panel.Children.Contains(_expandTag))
                            {
                                tag_dock_panel.Children.Add(_expandTag);
                            }
                        }
                        else
                        {
                            CreateSystemPageTag(args.PageName, args.Title);
                        }
                        return;

                    }
                    // No saved tag means the page was never shown; CreateSystemPageTag builds and
                    // binds one, or does nothing for names it does not know.
                    if (item == null)
                    {
                        CreateSystemPageTag(args.PageName, args.Title);
                    }
                    else
                    {
                        if (!tag_dock_panel.Children.Contains(item))
                        {
                            tag_dock_panel.Children.Add(item);
                        }
                        return;
                    }
                }
                else
                {
                    // The layout and page are removed from the main widget before the tab, and
                    // this happens even when no matching tab is found below.
                    ModuleModel.ModuleHost.Product.MainWidget.RemoveLayout(args.PageUnique);
                    ModuleModel.ModuleHost.Product.MainWidget.RemovePage(args.PageUnique);
                    if (args.PageUnique == PageNames.ExpandPage)
                    {
                        if (_expandTag != null)
                        {
                            tag_dock_panel.Children.Remove(_expandTag);
                        }
                        return;
                    }
                    // Removes only the first tab whose PageName equals PageUnique; if that page
                    // was the current one, the main widget goes to favourites.
                    for (int i = 0; i < tag_dock_panel.Children.Count; i++)
                    {
                        PageTag tag = tag_dock_panel.Children[i] as PageTag;

                        if (tag != null && tag.PageName == args.PageUnique)
                        {
                            tag_dock_panel.Children.RemoveAt(i);
                            if (args.PageUnique == ModuleModel.ModuleHost.CurrentPageName)
                            {
                                ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage);
                                return;
                            }
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Holds the page tabs docked left; ReorderDockPanel, OnCustomPageHandler and the trade tab
        /// placement all work on child indexes of this panel.
        /// </summary>
        private DockPanel tag_dock_panel;
        /// <summary>
        /// Set on demand by HandleStockDetail or show_about_box from Window.GetWindow(this); null
        /// until one of them runs.
        /// </summary>
        private WeldalioWindow ParentWindow;

        /// <summary>
        /// Settings menu, built by init_menu on the first click of the settings button and reused
        /// after that.
        /// </summary>
        private ContextMenu m_personal_context_menu;

        /// <summary>
        /// Caption bar content: the tab panel docked left and icons, user centre and search widget
        /// docked right; it becomes the content of the UserControl that CreateDefaultLayout
        /// returns.
        /// </summary>
        DockPanel dock_panel;
        /// <summary>
        /// Right-side icons, each added with Dock.Right, so the first one added (settings) sits
        /// furthest right and later ones line up to its left.
        /// </summary>
        DockPanel IconTagsPanel;

        /// <summary>
        /// Font, theme and font-family menus are created on their first click and kept for reuse.
        /// </summary>
        ContextMenu FontMenu;
        ContextMenu ThemeMenu;
        ContextMenu FontFamilyMenu;

        readonly AnimatableBell Bell;

        Widget search_widget;
        /// <summary>
        /// Width given to the search widget when the bar is narrow, and the vertical offset used to
        /// place the internal tools window.
        /// </summary>
        const double limit_Icon_width = 24;
        /// <summary>
        /// Bar width at or below which the search widget is shrunk to limit_Icon_width.
        /// </summary>
        const double limit_window_width = 1366;

        async void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes this handler one-shot even if Loaded is raised again
            // later.
            Loaded -= HandleLoaded;
            await CreateNotifyConfigAsync(NotifyConfigType.NotifyGuide);
        }

        /// <summary>
        /// Adds a tab, gives it the layout name as PageName, links it to that layout and lets it
        /// accept dropped tabs; returns the tag so callers can keep it in _defaultPage.
        /// </summary>
        private PageTag AddBindPageTag(string res_key, string layout_name, bool isCustom = false)
        {
            PageTag tag = AddTag(res_key, layout_name, isCustom);
            tag.PageName = layout_name;
            BindTagLayout(tag, layout_name, true);
            PageTagDropBehavior.SetIsDropTarget(tag, true);
            return tag;
        }
        /// <summary>
        /// Custom tags show res_key as literal text and are named after layout_name; non-custom
        /// tags take res_key as a resource key. In both cases Tag holds the layout name that
        /// set_tag_checked matches on.
        /// </summary>
        private PageTag AddTag(string res_key, string layout_name, bool isCustom = false)
        {
            PageTag tag = isCustom ? MakeCustomTag(res_key, layout_name) : MakeTag(res_key);

            tag.Tag = layout_name;

            tag_dock_panel.AddChild(tag, Dock.Left);
            return tag;
        }
        /// <summary>
        /// Always reports true; any value assigned is discarded.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        private WeldalioCustomComboBox ExpandBtn;
        private WeldalioCustomComboBox TradeBtn;
        ContextMenu ExpandMenu;
        ContextMenu TradeMenu;

        /// <summary>
        /// Builds the one expand tab: its content is ExpandBtn, it has no PageName until a sub-page
        /// is chosen, and it is stored in _expandTag.
        /// </summary>
        void AddExpandPageTag(string res_key, string layout_name)
        {
            ExpandBtn = new WeldalioCustomComboBox() { Text = res_key };
            ExpandBtn.TitleBlock.SetResourceReference(Control.FontSizeProperty, FontKeys.Normal);
            var tag = new PageTag
            {
                GroupName = "weldalio_main_page_tag",
                Name = "TitleTag_ExPand",
                Tag = layout_name
            };
            BindTagLayout(tag, layout_name, true);
            tag.Content = ExpandBtn;
            tag_dock_panel.AddChild(tag, Dock.Left);
            // The first press builds the menu and later presses only refresh its checks. The menu
            // opens when no sub-page is chosen yet or the tab is already checked; marking the
            // press handled then stops the tab's Click, so no navigation happens.
            tag.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (ExpandMenu == null)
                {
                    ExpandMenu = MakeExpandMenu(tag);
                }
                else
                {
                    UpdatExpandMenuState();
                }
                if (string.IsNullOrWhiteSpace(tag.PageName) || tag.IsChecked.Value)
                {
                    ExpandMenu.PlacementTarget = ExpandBtn;
                    ExpandMenu.Placement = PlacementMode.Bottom;
                    ExpandMenu.IsOpen = true;
                    e.Handled = true;
                }
            };
            _expandTag = tag;
        }

        private PageTag _expandTag;
        private BubbleWrapper _bubbleWrapper;
        /// <summary>
        /// A new TradeAccountMenu is built on every drop-down click, so it reflects the account
        /// list at that moment; the open-account bubble is closed as well.
        /// </summary>
        void HandleTradeTagClick(object sender, RoutedEventArgs e)
        {

            WeldalioBratenor.Current.SendActionNew(25257, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "交易", "下拉菜单");
            TradeMenu = new TradeAccountMenu(_transactionTag);
            TradeMenu.PlacementTarget = TradeBtn;
            TradeMenu.Placement = PlacementMode.Bottom;
            TradeMenu.IsOpen = true;
            e.Handled = true;
            //关闭开户引导气泡
            _bubbleWrapper?.Close();
            _bubbleWrapper = null;
        }

        /// <summary>
        /// 交易PageTag
        /// </summary>
        private PageTag _transactionTag;
        private Dictionary<string, PageTag> DelayLayoutLinks;
        private string _oldPage;
        /// <summary>
        /// Builds the trade tab with a combo box as content; clicking the title starts the trade
        /// client, clicking the arrow opens the account menu, and the tab itself never stays
        /// selected.
        /// </summary>
        PageTag AddTransactionPageTag(string res_key, string layout_name)
        {
            TradeBtn = new WeldalioCustomComboBox { NameKey = "TitleTag.Transaction" };
            TradeBtn.TitleBlock.SetResourceReference(Control.FontSizeProperty, FontKeys.Normal);
            // This local has the same name as the field; the lambdas below capture the local, and
            // CreateDefaultLayout stores the returned tag in the field.
            var _transactionTag = new PageTag
            {
                Name = res_key.Replace('.', '_'),
                Tag = layout_name,
                PageName = layout_name
            };
            _transactionTag.Content = TradeBtn;
            // The dock is set by hand because the tag is inserted straight into Children instead
            // of going through AddChild.
            DockPanel.SetDock(_transactionTag, Dock.Left);
            // E.g. with 14 tabs the trade tab goes to index 11, the twelfth place; with 5 tabs it
            // is appended as the sixth.
            if (tag_dock_panel.Children.Count > 11)
            {
                tag_dock_panel.Children.Insert(11, _transactionTag);
            }
            else
            {
                tag_dock_panel.Children.Add(_transactionTag);
            }

            // Only the title text starts the trade client, passing "1"; the drop-down arrow is
            // handled by HandleTradeTagClick.
            TradeBtn.TitleBlock.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                WeldalioBratenor.Current.SendActionNew(24578, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "交易");
                TradeClientController.StartTradeClient("1");
            };

            TradeBtn.DropDownButton.Click += HandleTradeTagClick;
            // The trade tab does not switch pages, so its click is handled, the tab is unchecked,
            // and the previously shown tab is checked again.
            _transactionTag.Click += (object sender, RoutedEventArgs e) =>
            {
                e.Handled = true;
                _transactionTag.IsChecked = false;
                if (last_tag != null)
                {
                    last_tag.IsChecked = true;
                }
                //关闭开户引导气泡
                _bubbleWrapper?.Close();
                _bubbleWrapper = null;
            };
            //订阅显示气泡事件
            AggregatorInstance.EventAggregator.GetEvent<ShowBubbleEvent>().Subscribe(new Action(() =>
            {
                bool hide = personal_center.instance.GetValue("function_set/trade_menu/hide_open_account_bubble") == "true";
                if (hide)
                {
                    return;
                }
                personal_center.instance.SetValue("function_set/trade_menu/hide_open_account_bubble", "true", false);
                //设置引导气泡定时
                GlobalTimers.Instance.Registry(this, 180);
            }));

            return _transactionTag;
        }
        //开户引导气泡定时结束
        public void TimerElapedCallBack()
        {
            Logger.Info("[Receive ShowBubbleEvent] 开户气泡定时已到期", true);
            ShowOpenAccountBubble();
            GlobalTimers.Instance.UnRegistry(this);
        }
        void ShowOpenAccountBubble()
        {
            // Bubble anchored to TradeBtn; it closes on its timeout of 10 or when the open-account
            // menu is clicked, and each of the three handlers below sends its own action record.
            _bubbleWrapper = new BubbleWrapper(TradeBtn, null, PositionType.Left, PositionType.Bottom, true)
            {
                TimeoutValue = 10,
                CloseType = BubbleCloseType.Timeout | BubbleCloseType.OpenAccountMenuClicked,
                ShowCloseButton = true,
                CursorStyle = Cursors.Hand
            };
            _bubbleWrapper.MouseDown += OnBubbleMouseDown;
            _bubbleWrapper.CloseButton.Click += OnBubbleCloseBtnClick;
            _bubbleWrapper.EventTimeout += OnBubbleTimeOut;
            _bubbleWrapper.SetTextByKey("Product.OpenAccount.BubbleContent");
            _bubbleWrapper.SetTitleByKey("Product.OpenAccount.BubbleContent.Title");
            _bubbleWrapper.Show();
            Logger.Info("[Receive ShowBubbleEvent] 已显示开户气泡", true);
        }
        /// <summary>
        /// A click on the bubble closes it and opens the open-account window directly.
        /// </summary>
        void OnBubbleMouseDown(object sender, EventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28926, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "交易", "开户气泡", "点击");
            _bubbleWrapper.Close();
            TradeAccountMenu.ShowOpenAccountWindow();
        }
        void OnBubbleCloseBtnClick(object sender, EventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28925, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "交易", "开户气泡", "关闭");
        }
        void OnBubbleTimeOut(object sender, EventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28924, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "交易", "开户气泡", "自动关闭");
        }

        /// <summary>
        /// Most recently shown or clicked page tab; the trade tab's click checks it again.
        /// </summary>
        PageTag last_tag;
        int _customStartIndex;
        /// <summary>
        /// System tabs kept for reuse, including favourites and stock detail; OnCustomPageHandler
        /// finds them here by PageName.
        /// </summary>
        private List<PageTag> _defaultPage;

        /// <summary>
        /// One menu item per expand sub-page key. A click records the sub-page, updates the button
        /// text and the expand layout, then raises Click on the tab so its BindTagLayout handler
        /// navigates, and makes the tab a drop target.
        /// </summary>
        private ContextMenu MakeExpandMenu(PageTag tag)
        {
            ContextMenu menu = new();
            var visible = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetExpandEntry();
            var entries = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetAllEntries()?.FirstOrDefault(item => item.UniqueId == PageNames.ExpandPage)?.SubEntries;
            foreach (var header in ExpandMenHeadersKeys)
            {
                MenuItem item = new MenuItem();
                string filter = header.Key;
                item.Tag = filter;
                // showName is captured when the menu is built; the click handler uses this value,
                // not the item's current Header.
                string showName = entries?.FirstOrDefault(entry => entry.UniqueId == header.Key)?.Key ?? "";
                item.Header = showName;
                menu.Items.Add(item);
                bool visibility = false;
                // Items with no visibility entry keep WPF's default Visible.
                if (visible?.TryGetValue(header.Key, out visibility) == true)
                {
                    item.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
                }
                if (this.CurrentExpand == filter)
                {
                    item.IsChecked = true;
                }
                item.Click += (object sender, RoutedEventArgs e) =>
                {
                    CurrentExpand = filter;
                    ExpandBtn.Text = showName;
                    FrameworkElement layoutExpand = ModuleModel.ModuleHost.Product.MainWidget.FindWidgetLayoutByName(PageNames.ExpandPage);
                    if (layoutExpand != null)
                    {
                        (layoutExpand as IPageSettable).PageName = filter;
                    }
                    // A MouseButtonEventArgs whose RoutedEvent is ButtonBase.ClickEvent; raising
                    // it on the tag runs the tag's Click handlers as if it had been clicked.
                    MouseButtonEventArgs eventArg = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                    {
                        RoutedEvent = ButtonBase.ClickEvent,
                        Source = filter
                    };

                    tag.RaiseEvent(eventArg);
                    PageTagDropBehavior.SetIsDropTarget(tag, true);
                    // PageName is set after the click has run, so ReorderDockPanel and drops see
                    // the new sub-page from here on.
                    tag.PageName = filter;
                };
            }
            return menu;
        }
        /// <summary>
        /// Called only from the expand tab's preview handler, after ExpandMenu exists.
        /// </summary>
        public void UpdatExpandMenuState()
        {
            foreach (object obj in ExpandMenu.Items)
            {
                MenuItem menu = obj as MenuItem;
                //只有当前选择文件IsChecked可以为ture,其他选择设置为false
                menu.IsChecked = (string)menu.Tag == CurrentExpand;
            }
        }

        /// <summary>
        /// The visibility half of BindTagLayout, used once a delayed layout has been created; the
        /// tag's Click handler was already attached when it was bound.
        /// </summary>
        void BindTagLayoutVisibleChanged(PageTag tag, string layout_name)
        {
            FrameworkElement layout = ModuleModel.ModuleHost.Product.MainWidget.FindLayout(layout_name);
            if (layout != null)
            {
                layout.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        tag.IsChecked = true;
                        last_tag = tag;
                    }
                    else
                    {
                        tag.IsChecked = false;
                    }
                };
            }
        }

        /// <summary>
        /// Links a tab to a layout: layout visibility drives the tab's checked state, and a click
        /// navigates. If the layout does not exist yet, the tag is parked in DelayLayoutLinks.
        /// </summary>
        void BindTagLayout(PageTag tag, string layout_name, bool is_page_tag)
        {
            var TabControl = ModuleModel.ModuleHost.Product.MainWidget.LayoutTab;

            FrameworkElement layout = ModuleModel.ModuleHost.Product.MainWidget.FindLayout(layout_name);
            if (layout != null)
            {
                // Keeps the tab in step with the layout even when the page changes by other means,
                // such as a command or a drop; the shown tab also becomes last_tag.
                layout.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        tag.IsChecked = true;
                        last_tag = tag;
                    }
                    else
                    {
                        tag.IsChecked = false;
                    }
                };
            }
            else
            {
                // The indexer overwrites, so if two tags wait for the same layout only the last
                // one is linked later.
                DelayLayoutLinks[layout_name] = tag;
            }
            tag.Click += (object sender, RoutedEventArgs e) =>
            {
                // For the expand tab, a combo box whose NameKey is "TitleTag.ExPand" stops the
                // click here without navigating; otherwise the tab is forced to checked.
                if (tag.Name.Equals("TitleTag_ExPand"))
                {
                    if ((tag.Content as WeldalioCustomComboBox).NameKey.Equals("TitleTag.ExPand"))
                    {
                        return;
                    }
                    tag.IsChecked = true;
                }
                last_tag = tag;
                if (is_page_tag)
                {
                    string content = string.Empty;
                    if (tag.Tag as string == PageNames.ExpandPage)
                    {
                        content = (tag.Content as WeldalioCustomComboBox).TitleBlock.Text;
                    }
                    else
                    {
                        content = tag.Content?.ToString();
                    }

                }
                string layout_name_2 = layout_name;

                // Records the operation, navigates, and logs a user action only when the page
                // differs from _oldPage; clicking the same tab twice logs nothing the second time.
                BratenorData.add_cur_to_module_op("goto_page");
                ModuleModel.ModuleHost.Product.MainWidget.GotoPage(layout_name_2);
                if (!string.IsNullOrEmpty(_oldPage) && !string.Equals(_oldPage, layout_name_2))
                {
                    string logAction = $"顶部 Tab 切换页面：{_oldPage} -> {layout_name_2}";
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(logAction);
                }
                _oldPage = layout_name_2;
            };
        }


        /// <summary>
        /// Tag showing literal text; Name is set to the layout name passed in, and GroupName
        /// matches the other page tabs built here.
        /// </summary>
        private PageTag MakeCustomTag(string content, string name)
        {
            return new PageTag()
            {
                GroupName = "weldalio_main_page_tag",
                Content = content,
                Name = name
            };
        }


        /// <summary>
        /// Tag whose text comes from a resource key; Name is the key with dots replaced, e.g.
        /// "TitleTag.StockDetail" becomes "TitleTag_StockDetail".
        /// </summary>
        private PageTag MakeTag(string res_key)
        {
            PageTag tag = new PageTag()
            {
                GroupName = "weldalio_main_page_tag"
            };
            tag.SetContentKey(res_key);
            tag.Name = res_key.Replace('.', '_');
            return tag;
        }
        /// <summary>
        /// Known system page names get a bound tag that is stored in _defaultPage; ExpandPage
        /// builds the expand tab instead, which is kept in _expandTag, and any other name is
        /// ignored.
        /// </summary>
        void CreateSystemPageTag(string pageName, string title)
        {
            if (pageName == PageNames.ChineseMarketPage)
            {
                _defaultPage.Add(AddBindPageTag(title, PageNames.ChineseMarketPage, true));
            }
            else if (pageName == PageNames.HkPage)
            {
                _defaultPage.Add(AddBindPageTag(title, PageNames.HkPage, true));
            }
            else if (pageName == PageNames.UsaPage)
            {
                _defaultPage.Add(AddBindPageTag(title, PageNames.UsaPage, true));
            }
            else if (pageName == PageNames.UkPage)
            {
                _defaultPage.Add(AddBindPageTag(title, PageNames.UkPage, true));
            }
            else if (pageName == PageNames.GlobalMarketPage)
            {
                _defaultPage.Add(AddBindPageTag(title, PageNames.GlobalMarketPage, true));
            }
            else if (pageName == PageNames.ExpandPage)
            {
                this.AddExpandPageTag(title, PageNames.ExpandPage);
            }
            else if (pageName == PageNames.IwencaiPage)
            {
                _defaultPage.Add(AddBindPageTag(title, PageNames.IwencaiPage, true));
            }
            else if (pageName == PageNames.DiscoveryPage)
            {
                _defaultPage.Add(AddBindPageTag(title, PageNames.DiscoveryPage, true));
            }
            else if (pageName == PageNames.InfoPage)
            {
                _defaultPage.Add(AddBindPageTag(title, PageNames.InfoPage, true));
            }
        }

        /// <summary>
        /// Builds the whole bar in a fixed order: tabs first, then the tab panel into the caption,
        /// then the right-side icons, the command hooks, the user centre and search, and finally
        /// the drag-drop hook.
        /// </summary>
        public System.Windows.Controls.UserControl CreateDefaultLayout()
        {

            List<EntryNode> entries = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetAllEntries();
            // The favourites label is the first entry's Key, or "自选" when there are no entries;
            // this tab starts checked.
            PageTag tag_fav = AddBindPageTag(entries?.FirstOrDefault()?.Key ?? "自选", PageNames.FavouritesPage, true);


            _defaultPage.Add(tag_fav);

            tag_fav.IsChecked = true;

            // The stock-detail tag uses a resource key, is not a drop target, and picks its
            // security in HandleStockDetail before the tab's click navigates.
            var tag_detail = AddBindPageTag(("TitleTag.StockDetail"), PageNames.QuotationPage, false);
            _defaultPage.Add(tag_detail);

            PageTagDropBehavior.SetIsDropTarget(tag_detail, false);
            tag_detail.PreviewMouseDown += HandleStockDetail;
            string clawEntryPrefix = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
            // Only visible entries get a tab; prefixed ids become custom tabs, and others go
            // through CreateSystemPageTag.
            foreach (var entry in entries)
            {
                if (entry.IsVisible)
                {
                    if (entry.UniqueId.StartsWith(clawEntryPrefix))
                    {
                        AddBindPageTag(entry.Key, entry.UniqueId, true);
                    }
                    else
                    {
                        CreateSystemPageTag(entry.UniqueId, entry.Key);
                    }
                }
            }


            // The trade tab exists only when the trade function is enabled in the special config,
            // with true passed as the default.
            if (Helpers.GetSpecialConfig(Functions.Trade, true))
            {
                _transactionTag = AddTransactionPageTag(("TitleTag.Transaction"), PageNames.TradePage);
            }
            // Counts every tab added so far, the trade tab included.
            _customStartIndex = tag_dock_panel.Children.Count;
            this.AddToCaptionBar(tag_dock_panel, Dock.Left);

            // Settings is the first icon docked right, so it sits at the far right of
            // IconTagsPanel.
            this.MakeUserTag();

            SizeChanged += TitleBarSizeChanged;

            this.MakeStockWarnTag();


            NotificationCenterTag = this.MakeNotificationCenterTag();
            this.MakeThemeTag();
            this.MakeMiniAppTag();

            // Double clicks on the caption content are marked handled in the preview phase, so
            // they go no further.
            dock_panel.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (e.ClickCount >= 2)
                {
                    e.Handled = true;
                }
            };

            ConsoleCommands.command_respond.command_binding.Executed += HandleCommandRespond;

            ConsoleCommands.primary_tab_active_command.command_binding.Executed += (object sender, ExecutedRoutedEventArgs e) =>
            {
                set_tag_checked(e.Parameter as FrameworkElement);
            };
            // Docked right in this order: icon panel, then user centre, then search widget, so the
            // search widget ends up leftmost of the right-hand group.
            AddToCaptionBar(IconTagsPanel, Dock.Right);

            var user_center = new UserInfoCenter { MaxWidth = 175 };
            AddToCaptionBar(user_center, Dock.Right);

            search_widget = ModuleModel.ModuleHost.CreateWidget(WidgetKeys.FunctionSearch);
            AddToCaptionBar(search_widget, Dock.Right);

            UserControl user_control = new UserControl();
            user_control.Content = dock_panel;

            // When a layout listed in DelayLayoutLinks is created, its tab gets the visibility
            // link; the entry stays in the dictionary, and any exception is reported to
            // StatisticApmCenter.
            ConsoleCommands.create_page_command.command_binding.Executed += (object sender, ExecutedRoutedEventArgs e) =>
            {
                try
                {
                    string layout_name = e.Parameter as string;
                    if (!String.IsNullOrEmpty(layout_name))
                    {
                        if (DelayLayoutLinks.ContainsKey(layout_name))
                        {
                            BindTagLayoutVisibleChanged(DelayLayoutLinks[layout_name], layout_name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "TitleBarWidget", Business = nameof(CreateDefaultLayout) }, ex);
                }
            };

            // A tab item dropped on a page tag has its data moved from the current page to the
            // tag's page, then that page is opened; drops on tags without a PageName or on the
            // current page are ignored.
            TabDragBehavior.DroppedOnPageTag += (s, r) =>
            {
                if (s is SaveableDragTabItem item && r is PageTag tag)
                {
                    if (string.IsNullOrEmpty(tag.PageName))
                    {
                        return;
                    }
                    string fromPage = ModuleModel.ModuleHost.CurrentPageName;
                    string toPage = tag.PageName;
                    if (string.Equals(fromPage, toPage))
                    {
                        return;
                    }
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().AdjustItemPage(item.DataModel, fromPage, toPage);
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GoToPage(toPage, item.QuoteName);
                }
            };
            return user_control;
        }

        /// <summary>
        /// Dispatches console commands by id: CheckUpdate opens the feedback window, ShowAbout and
        /// TelnoRex open the about box (owned and free-standing), LogQuery opens settings,
        /// TopiclyNews opens a web page, ServerQuery opens the notification centre.
        /// </summary>
        void HandleCommandRespond(object sender, ExecutedRoutedEventArgs e)
        {
            Weldalio.Sdk.command_id cmd = (Weldalio.Sdk.command_id)e.Parameter;

            if (cmd == Weldalio.Sdk.command_id.CheckUpdate)
            {
                Helpers.ShowFeedbackWindow();
            }
            else if (cmd == Weldalio.Sdk.command_id.ShowAbout)
            {
                show_about_box(true);
            }
            else if (cmd == Weldalio.Sdk.command_id.TelnoRex)
            {
                show_about_box(false);
            }
            else if (cmd == Weldalio.Sdk.command_id.LogQuery)
            {

                show_help_window_1(sender, e);
            }
            else if (cmd == Weldalio.Sdk.command_id.TopiclyNews)
            {
                ExplorerHelper.OpenHttp("http://community.example/circle/11889/");
            }
            else if (cmd == Weldalio.Sdk.command_id.ServerQuery)
            {
                CreateNotifyCenter();
            }
        }

        /// <summary>
        /// When the quotation page is already visible the press does nothing, and the tab's click
        /// just navigates. Otherwise the current security is fetched, falls back to sh_index if
        /// null or bad, and is sent after the page is opened.
        /// </summary>
        void HandleStockDetail(object obj, EventArgs e)
        {
            var quote_layout = ModuleModel.ModuleHost.Product.MainWidget.FindLayout(PageNames.QuotationPage);
            if (quote_layout != null && quote_layout.IsVisible)
            {
                return;
            }

            ParentWindow = Window.GetWindow(this) as WeldalioWindow;
            KeyboardElfResultCastArgs security_args = new KeyboardElfResultCastArgs();
            ConsoleCommands.get_security_args_command.command.Execute(security_args, ParentWindow);

            if (security_args.new_security == null || Security.IsNullOrBad(security_args.new_security))
            {
                security_args.new_security = releated_securites.sh_index;
            }
            security_args.from_type = where_from_type.product_adapter;
            BratenorData.add_cur_to_module_op("goto_page");
            ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(security_args, ParentWindow);
        }

        /// <summary>
        /// E.g. a bar width of 1366 limits the search widget to 24, while 1367 removes the limit.
        /// </summary>
        void TitleBarSizeChanged(object obj, SizeChangedEventArgs e)
        {
            if (search_widget != null)
            {
                search_widget.MaxWidth = ActualWidth <= limit_window_width ? limit_Icon_width : double.PositiveInfinity;
            }
        }

        [DllImport("shell32.dll")]
        static extern IntPtr ShellExecute(IntPtr hwnd, string IpOperation, string IpFile, string IpParameters, string IpDirectory, int showcommand);

        /// <summary>
        /// Static pass-through to WinApi.ShellExecute with the same arguments in the same order.
        /// </summary>
        public static void UserShellExecute(IntPtr hwnd, string IpOperation, string IpFile, string IpParameters, string IpDirectory, int showcommand)
        {
            WinApi.ShellExecute(hwnd, IpOperation, IpFile, IpParameters, IpDirectory, showcommand);
        }
        /// <summary>
        /// The element's Name is taken as a layout name; every PageTag in the visual tree whose Tag
        /// equals it is checked and recorded as the first path node; an empty name does nothing.
        /// </summary>
        void set_tag_checked(FrameworkElement obj)
        {
            string layout_name = obj.Name;
            if (!string.IsNullOrEmpty(layout_name))
            {
                foreach (PageTag item in VirtualTreeHelpers.FindVisualChildren<PageTag>(tag_dock_panel))
                {
                    string tag_val = item.Tag as string;
                    if (tag_val != null && tag_val == layout_name)
                    {
                        BratenorData.SetBratenorFirstPathNode(tag_val);
                        item.IsChecked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Besides docking, this marks the element hit-test visible inside WindowChrome, so it
        /// receives mouse input instead of the caption area taking it for dragging.
        /// </summary>
        void AddToCaptionBar(UIElement elem, Dock dock)
        {
            dock_panel.AddChild(elem, dock);
            WindowChrome.SetIsHitTestVisibleInChrome(elem, true);
        }

        /// <summary>
        /// Adds a 30-wide icon that opens the mini-app window of type Ams and records the call.
        /// </summary>
        void MakeMiniAppTag()
        {
            Label label = new Label();
            label.BorderThickness = ThickNessHelper.zero;
            label.Content = new GalvoLinIcon("DrawingGroup.MiniBoard.Mined", "Brush.C2", "Brush.C4");
            label.Focusable = false;
            label.VerticalContentAlignment = VerticalAlignment.Center;
            label.HorizontalContentAlignment = HorizontalAlignment.Center;
            label.Width = 30;
            Label btn_label = label;
            btn_label.set_text_tooltip("TitleBarWidget.MiniAssistant");
            btn_label.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                MiniApp.AppWindowShow(MinAppType.Ams);
                WeldalioBratenor.Current.SendActionAnywhere(25040, PageNames.GlobalPage, BratenorInputDevice.CONSOLE, BratenorUserInput.NONE, BratenorBurying.Normal, "调用", "小窗");
            };
            IconTagsPanel.AddChild(btn_label, Dock.Right);
        }

        /// <summary>
        /// Scans accounts from last to first, so the last current account in the list wins. E.g.
        /// Qsname "X", Username "u", Rzrqtype "2" give "X - u [融]", and each step goes through
        /// GetCurrentLanguageText.
        /// </summary>
        public void TitleBarDataReply()
        {
            List<AccountInfo> list = TradeAccountManger.instance.AccountList;
            string show;
            show = "";
            for (var i = list.Count - 1; i >= 0; --i)
            {
                var item = list[i];
                if (item.Status.Equals(_cursel) && item.Cursel.Equals(_cursel))
                {
                    if (!string.IsNullOrEmpty(item.Qsname))
                    {
                        show = Theme.Languages.GetCurrentLanguageText(item.Qsname ?? "");
                    }
                    if (!string.IsNullOrEmpty(item.Username))
                    {
                        show = Theme.Languages.GetCurrentLanguageText(show + " - " + (item.Username));
                    }
                    if (string.Equals(item.Rzrqtype, "2"))
                    {
                        show = Theme.Languages.GetCurrentLanguageText(show + " [融]");
                    }
                    TradeBtn.Text = show;
                    return;
                }
            }
            // When no account matches, the button goes back to its resource-key label.
            TradeBtn.NameKey = "TitleTag.Transaction";
        }

        /// <summary>
        /// Adds a performance monitor icon; init_menu calls this for company users.
        /// </summary>
        UserControl MakePerformanceTag()
        {
            Weldalio.Common.PerformanceMonitor monitor = new Weldalio.Common.PerformanceMonitor();
            IconTagsPanel.AddChild(monitor, Dock.Right);
            return monitor;
        }

        Label MakeLanguageTag()
        {
            Label lang_label = new Label();
            lang_label.BorderThickness = ThickNessHelper.zero;
            lang_label.Content = new GalvoLinIcon("DrawingGroup.Language", "Brush.C2", "Brush.C4");
            lang_label.Focusable = false;
            lang_label.Width = 30;
            lang_label.VerticalContentAlignment = VerticalAlignment.Center;
            lang_label.HorizontalContentAlignment = HorizontalAlignment.Center;
            lang_label.Margin = new Thickness(7, 0, 0, 0);
            lang_label.SetFontSizeKey(FontKeys.Normal);
            lang_label.PreviewMouseLeftButtonDown += HandleLangTagClick;
            return lang_label;
        }

        /// <summary>
        /// Label that starts the Windows Event Viewer process.
        /// </summary>
        Label MakeEventViewerTag()
        {
            Label label_event_viewer = new Label();
            label_event_viewer.BorderThickness = ThickNessHelper.zero;
            label_event_viewer.Content = "事件查看器";
            label_event_viewer.Focusable = false;
            label_event_viewer.VerticalContentAlignment = VerticalAlignment.Center;
            label_event_viewer.HorizontalContentAlignment = HorizontalAlignment.Center;
            label_event_viewer.Margin = new Thickness(7, 0, 0, 0);
            label_event_viewer.ToolTip = "事件查看器";
            label_event_viewer.SetFontSizeKey(FontKeys.Normal);
            label_event_viewer.PreviewMouseLeftButtonDown += (sender, args) =>
            {
                Process.Start("eventvwr.exe");
            };
            return label_event_viewer;
        }

        /// <summary>
        /// Tag holds the size so HandleFontTagClick can check the item that matches. A click
        /// applies the size, saves it as text and refreshes fonts, but only when it differs from
        /// the current normal size.
        /// </summary>
        MenuItem MakeFontItem(string headerkey, double n)
        {
            MenuItem font_size_item = new MenuItem();
            font_size_item.Tag = n;
            font_size_item.set_header_text(headerkey);
            font_size_item.Click += (sender, e) =>
            {
                if (Theme.Fonts[FontKeys.Normal] != n)
                {
                    Theme.Fonts.SetFontSize(n);
                    LanguageManager.Current.WriteValue(LanguageConfigKeys.BaseFontSize, $"{n}");
                    LayoutCenterFactory.Instance.GetSingletonCenter<IStyleCenter>().UpdateFontsFromKey();
                }
            };
            return font_size_item;
        }

        TransparentButton MakeClassTag()
        {
            TransparentButton btn = new TransparentButton();
            btn.Content = "经";
            btn.Focusable = false;
            btn.Width = 30;
            return btn;
        }

        /// <summary>
        /// Button whose click opens its DebugMenu as a context menu; the menu is also given the
        /// button through TargetButton.
        /// </summary>
        TransparentButton MakeDebugTag()
        {
            DebugMenu menu = new DebugMenu();
            var button = new TransparentButton()
            {
                Content = new GalvoLinIcon("DrawingGroup.Debug", "Brush.C2", "Brush.C4"),
                ContextMenu = menu,
                Focusable = false,
                Width = 30
            };
            button.Click += (s, e) =>
            {
                button.ContextMenu.IsOpen = true;
            };
            menu.TargetButton = button;
            return button;
        }

        /// <summary>
        /// Sizes derive from a base of 14: 10, 12, 14, 16 and 18. The last item toggles bold: its
        /// Tag is true while bold is applied, and its header names the weight the next click
        /// switches to.
        /// </summary>
        ContextMenu MakeFontMenu()
        {
            double n = 14;
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(MakeFontItem("TitleBarWidget.FrontSize.VerySmall", n - 4));
            menu.Items.Add(MakeFontItem("TitleBarWidget.FrontSize.Small", n - 2));
            menu.Items.Add(MakeFontItem("TitleBarWidget.FrontSize.Normal", n));
            menu.Items.Add(MakeFontItem("TitleBarWidget.FrontSize.Big", n + 2));
            menu.Items.Add(MakeFontItem("TitleBarWidget.FrontSize.VeryBig", n + 4));
            MenuItem normalBoldItem = new MenuItem() { Tag = false };
            normalBoldItem.set_header_text("TitleBarWidget.FrontWeigh.Bold");
            normalBoldItem.Click += (sender, e) =>
            {
                // Tag true means bold is on, so the click switches to normal, saves it and
                // relabels the item to offer bold again.
                if ((bool)normalBoldItem.Tag)
                {
                    Theme.Fonts.SetFontWeight(FontWeights.Normal);
                    LanguageManager.Current.WriteValue(LanguageConfigKeys.FontWeight, FontWeights.Normal.ToString());
                    normalBoldItem.Tag = false;
                    normalBoldItem.set_header_text("TitleBarWidget.FrontWeigh.Bold");
                }
                else
                {
                    Theme.Fonts.SetFontWeight(FontWeights.Bold);
                    LanguageManager.Current.WriteValue(LanguageConfigKeys.FontWeight, FontWeights.Bold.ToString());
                    normalBoldItem.Tag = true;
                    normalBoldItem.set_header_text("TitleBarWidget.FrontWeigh.Normal");
                }
            };
            menu.Items.Add(normalBoldItem);
            return menu;
        }

        Label MakeFontTag()
        {
            Label label = new Label();
            label.BorderThickness = ThickNessHelper.zero;
            label.Content = new GalvoLinIcon("DrawingGroup.Font", "Brush.C2", "Brush.C4");
            label.Focusable = false;
            label.Name = "Font";
            label.Width = 30;
            label.VerticalContentAlignment = VerticalAlignment.Center;
            label.HorizontalContentAlignment = HorizontalAlignment.Center;

            label.PreviewMouseLeftButtonDown += HandleFontTagClick;
            return label;
        }
        /// <summary>
        /// Syncs the cached menu with the current font before opening it. Each Tag is formatted as
        /// text: a number marks a size item, checked when it equals the normal size, and
        /// "True"/"False", which fail the double parse, mark the bold item, which is reset from the
        /// actual weight.
        /// </summary>
        void HandleFontTagClick(object sender, MouseButtonEventArgs e)
        {
            if (FontMenu == null)
            {
                FontMenu = MakeFontMenu();
            }
            double font_number = Theme.Fonts[FontKeys.Normal];
            FontWeight weight = Theme.Fonts.FontWeight;
            foreach (object obj in FontMenu.Items)
            {
                MenuItem menu = obj as MenuItem;
                if (double.TryParse(string.Format("{0}", menu.Tag), out double n))
                {
                    menu.IsChecked = n == font_number;
                }
                else if (bool.TryParse(string.Format("{0}", menu.Tag), out bool b))
                {
                    if (weight == FontWeights.Bold)
                    {
                        menu.Tag = true;
                        menu.set_header_text("TitleBarWidget.FrontWeigh.Normal");
                    }
                    else
                    {
                        menu.Tag = false;
                        menu.set_header_text("TitleBarWidget.FrontWeigh.Bold");
                    }
                }
            }
            FontMenu.PlacementTarget = sender as FrameworkElement;
            FontMenu.Placement = PlacementMode.Bottom;
            FontMenu.IsOpen = true;
            e.Handled = true;
        }

        Label MakeThemeTag()
        {
            Label label = new Label();
            label.Name = "主题";
            label.BorderThickness = ThickNessHelper.zero;
            label.Content = new GalvoLinIcon("DrawingGroup.Theme", "Brush.C2", "Brush.C4");
            label.Focusable = false;
            label.Width = 30;
            label.VerticalContentAlignment = VerticalAlignment.Center;
            label.HorizontalContentAlignment = HorizontalAlignment.Center;
            Label theme_label = label;
            theme_label.set_text_tooltip("TitleBarWidget.Theme.ToolTip");
            theme_label.SetFontSizeKey(FontKeys.Normal);
            theme_label.MouseLeftButtonDown += HandleThemeTagClick;
            IconTagsPanel.AddChild(theme_label, Dock.Right);
            return theme_label;
        }
        /// <summary>
        /// One item per colour scheme, with its header bound to the scheme's name resource. A click
        /// on a different scheme clones it, saves the name, applies the stored colour mode,
        /// installs it in the app resources, raises the change and restyles the launcher.
        /// </summary>
        ContextMenu MakeThemeMenu()
        {
            ContextMenu menu = new ContextMenu();
            foreach (ThemeColorScheme color_scheme in Theme.ColorSchemes)
            {
                MenuItem menu2 = new MenuItem();
                menu2.Tag = color_scheme.UniqueName;
                MenuItem menu_item = menu2;
                menu_item.SetResourceReference(MenuItem.HeaderProperty, color_scheme.UniqueName);
                menu_item.Click += (sender, e) =>
                {
                    if (Theme.LastThemeName == color_scheme.UniqueName)
                    {
                        return;
                    }
                    try
                    {
                        var clone = Theme.CloneColorScheme(color_scheme.UniqueName);
                        ThemeManager.Current.SetValue(ThemeConfigKeys.ThemeName, color_scheme.UniqueName);
                        var color_mode = SystemConfig.Instance.BaseSet.RaiseFallMode;//配色方案
                        clone.SetColorMode(color_mode);
                        Theme.ApplyColorScheme(Application.Current.Resources, clone);
                        Theme.RaiseThemeColorChanged(true);
                        LauncherManager.UpdateThemeStyle();
                        LauncherManager.StartLauncher(false, true);
                        WeldalioBratenor.Current.SendActionNew(25057, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "主导航", "皮肤设置", Theme.Strings[Theme.LastThemeName]);
                    }
                    catch (Exception ex)
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "TitleBarWidget", Business = nameof(MakeThemeMenu) }, ex);
                    }
                };

                menu.Items.Add(menu_item);
            }
            return menu;
        }

        Label MakeFontFamilyTag()
        {
            Label label = new Label();
            label.BorderThickness = ThickNessHelper.zero;
            label.Content = new GalvoLinIcon("DrawingGroup.Font", "Brush.C2", "Brush.C4");
            label.Focusable = false;
            label.Name = "Font";
            label.Width = 30;
            label.VerticalContentAlignment = VerticalAlignment.Center;
            label.HorizontalContentAlignment = HorizontalAlignment.Center;
            label.ToolTip = "字体";
            label.PreviewMouseLeftButtonDown += HandleFontFamilyTagClick;
            return label;
        }
        /// <summary>
        /// Checks the item whose Tag equals the current default family formatted as text, then
        /// opens the cached menu under the clicked label.
        /// </summary>
        void HandleFontFamilyTagClick(object sender, MouseButtonEventArgs e)
        {
            if (FontFamilyMenu == null)
            {
                FontFamilyMenu = MakeFontFamilyMenu();
            }
            var familyname = Theme.Fonts.DefaultFontFamily;
            foreach (object obj in FontFamilyMenu.Items)
            {
                MenuItem menu = obj as MenuItem;
                var name = menu.Tag as string;
                menu.IsChecked = name == $"{familyname}";
            }
            FontFamilyMenu.PlacementTarget = sender as FrameworkElement;
            FontFamilyMenu.Placement = PlacementMode.Bottom;
            FontFamilyMenu.IsOpen = true;
            e.Handled = true;
        }
        ContextMenu MakeFontFamilyMenu()
        {
            ContextMenu menu = new ContextMenu();
            // Its family string is a comma-separated list, which WPF FontFamily treats as
            // fallbacks, so its Tag is only checked when the default family text is exactly that
            // list.
            menu.Items.Add(MakeFontFamilyItem("微软雅黑", "Microsoft Yahei, simsun, Eurostile"));
            menu.Items.Add(MakeFontFamilyItem("宋体", "宋体"));
            menu.Items.Add(MakeFontFamilyItem("华文行楷", "华文行楷"));
            menu.Items.Add(MakeFontFamilyItem("隶书", "隶书"));
            menu.Items.Add(MakeFontFamilyItem("黑体", "黑体"));
            return menu;
        }
        MenuItem MakeFontFamilyItem(string headerkey, string familyname)
        {
            MenuItem font_size_item = new MenuItem();
            font_size_item.Tag = familyname;
            font_size_item.Header = headerkey;
            font_size_item.Click += (sender, e) =>
            {
                var family = new FontFamily(familyname);
                Theme.Fonts.SetFontFamily(family);
            };
            return font_size_item;
        }

        /// <summary>
        /// The warning controller's WarnTriggered event drives the bell image through
        /// SetTitleBarBellStatus.
        /// </summary>
        void MakeStockWarnTag()
        {
            WarnController.Instance.WarnTriggered += SetTitleBarBellStatus;
            Bell.Name = "预警";
            Bell.Padding = new Thickness(2);
            Bell.Focusable = false;
            Bell.Width = 30;
            Bell.set_text_tooltip("TitleBarWidget.Warn.ToolTip");
            IconTagsPanel.AddChild(Bell, Dock.Right);
        }
        WeldalioWindow NotificationWindow
        {
            get; set;
        }
        Widget NotificatioWidget;
        TransparentButton NotificationCenterTag;
        NotifyCenterInfo _notifyCenterInfo;
        /// <summary>
        /// Builds the notification icon and wires its status. A background task starts the client
        /// and handles incoming messages, aggregator events switch between the normal and unread
        /// icons, and _notifyCenterInfo tracks which tab is unread and selected.
        /// </summary>
        TransparentButton MakeNotificationCenterTag()
        {
            TransparentButton tag = new TransparentButton() { Name = "消息中心", Content = new GalvoLinIcon("DrawingGroup.NotificationCenterWithNormal", "Brush.C2", "Brush.C4"), Focusable = false, Width = 30, Padding = new Thickness(2), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            tag.set_text_tooltip("TitleBarWidget.InfoCenter.ToolTip");
            IconTagsPanel.AddChild(tag, Dock.Right);
            Task.Factory.StartNew(() =>
            {
                var res = NotificationManager.Current.HasMessage();
                _ = res ? NotificationSetManger.Current.GetValue(NotificationTypes.IsRead, "popuWindow") : true;
                NotificationClient.Current.Start(null, tag);
                NotificationManager.NotifyIncomeFirst += (sender, e) =>
                {
                    var type = e.data.GropuType;
                    Logger.Info(string.Format("NotifyIncomeFirst type :{0}", type));
                    // Only subscribed types are handled; a HuaCode message already stored is
                    // dropped so repeats do not mark the centre unread again.
                    if (NotificationSetManger.Current.GetValue(type, "Subscrip"))
                    {
                        if (type.Equals(NotificationTypes.HuaCode) && NotificationManager.Current.IsExist(e.data.Message, type))
                        {
                            return;
                        }


                        // An accepted message is saved, marks the message tab unread and selected,
                        // switches to the unread icon, stores the unread flag and is passed on to
                        // NotifyIncomeSecond.
                        NotificationManager.Current.SaveItemData(e.data);
                        _notifyCenterInfo.IsReadMessage = false;
                        _notifyCenterInfo.SelectedTab = 1;
                        tag.Content = new WeldalioIconConst("DrawingGroup.NotificationCenterWithNotRead");
                        NotificationSetManger.Current.SetValue(NotificationTypes.IsRead, "popuWindow", false);
                        NotificationManager.NotifyIncomeSecond?.Invoke(sender, e);
                        // Only these types can pop up, and only when the event asks for it.
                        if (type.Equals(NotificationTypes.WeldalioPush) || type.Equals(NotificationTypes.RealtimeAnalysis) ||
                                type.Equals(NotificationTypes.TradeChance) || type.Equals(NotificationTypes.SelfStockInfo) || type.Equals(NotificationTypes.MustRead) || type.Equals(NotificationTypes.CeLueGC))
                        {
                            if (e.IsPopu)
                            {
                                new NotificationPopu().StartPopu(e.data, true);
                            }
                        }
                    }
                };
            });
            tag.Click += ClickCreateNotifyCenter;
            // The reading status arrives on the UI thread, where the icon is switched between
            // normal and unread.
            AggregatorInstance.EventAggregator.GetEvent<ReadingStatusEvent<bool>>().Subscribe(IsAllread =>
            {
                if (IsAllread)
                {
                    tag.Content = new GalvoLinIcon("DrawingGroup.NotificationCenterWithNormal", "Brush.C2", "Brush.C4");
                }
                else
                {
                    tag.Content = new WeldalioIconConst("DrawingGroup.NotificationCenterWithNotRead");
                }
            }, ThreadOption.UIThread);

            // Select 0 marks recommendations read, 1 marks messages read, and any value becomes
            // the selected tab.
            AggregatorInstance.EventAggregator.GetEvent<DefaultSelectedTab<int>>().Subscribe(select =>
            {
                if (select == 0)
                {
                    _notifyCenterInfo.IsReadRecommend = true;
                }
                else if (select == 1)
                {
                    _notifyCenterInfo.IsReadMessage = true;
                }
                _notifyCenterInfo.SelectedTab = select;
            });
            // Live pushes are marshalled to the UI dispatcher, where they make the recommendation
            // tab unread and selected.
            Weldalio.PPC.PersonalizedPushChannel.Instance.PPCAggragetorEvent.Subscribe<LivePush>(m =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _notifyCenterInfo.SelectedTab = 0;
                    _notifyCenterInfo.IsReadRecommend = false;
                    tag.Content = new WeldalioIconConst("DrawingGroup.NotificationCenterWithNotRead");
                }));
            });
            return tag;
        }

        void ClickCreateNotifyCenter(object sender, RoutedEventArgs e)
        {
            CreateNotifyCenter();
            e.Handled = true;
            WeldalioBratenor.Current.SendActionNew(24909, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "全局", "消息中心", "信封", "打开");
        }

        void BubbleCreateNotifyCenter(object sender, EventArgs e)
        {
            CreateNotifyCenter();
            WeldalioBratenor.Current.SendActionNew(24909, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "全局", "消息中心", "推荐气泡", "打开");
        }

        /// <summary>
        /// The window is built on first use and then reused. Later calls publish read status and,
        /// if the window was hidden, reload the recommendation page and restore it from minimised.
        /// Every call then sets position and size, shows it and marks the popup as read.
        /// </summary>
        private void CreateNotifyCenter()
        {
            if (NotificationWindow == null)
            {
                NotificationWindow = new WeldalioWindow(false, false);
                NotificationWindow.HideMaxBtn();
                NotificationWindow.SetTitleContentByKey("NotificationCenterWidget.Title");
                NotificationWindow.ShowInTaskbar = true;
                NotificatioWidget = ModuleModel.ModuleHost.CreateWidget(WidgetKeys.NotificationCenter);
                NotificationWindow.Content = NotificatioWidget;
                // The logo and button handlers are attached once the window has loaded and its
                // CaptionBar and buttons exist.
                NotificationWindow.Loaded += (sender, e) =>
                {
                    NotificationWindow.CaptionBar.logo_image.Source = Theme.Drawings["DrawingGroup.logo"] as System.Windows.Media.ImageSource;
                    PublishReadStatus();
                    NotificationWindow.MinimizeButton.Click += (a, d) =>
                    {
                        WeldalioBratenor.Current.SendActionNew(24912, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "全局", "消息中心", "最小化");
                    };
                    NotificationWindow.CloseButton.Click += (f, g) =>
                    {
                        WeldalioBratenor.Current.SendActionNew(24898, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "全局", "消息中心", "关闭");
                    };
                };
                //记忆消息中心窗口位置
                NotificationWindow.SizeChanged += (sender1, e1) =>
                {
                    // Every size change is written to the config file, including the change caused
                    // by setting Width and Height further down.
                    SaveNotificationWindowPosition();
                };
                NotificationWindow.ResizeMode = ResizeMode.CanResize;
                NotificationWindow.UnEnableClosing();
                NotificationWindow.Owner = Application.Current.MainWindow as InstanceWindow;
                NotificationWindow.MinHeight = 650;
                NotificationWindow.MinWidth = 220;
                NotificationWindow.MaxWidth = 650;
                NotificationWindow.Title = "消息中心";
                NotificationWindow.EnableEscapeQuit();
                // On Windows 7 with desktop composition on, the widget border is removed; errors
                // from the composition check are ignored.
                if (SystemInfosHelper.GetWindowsVersion() == Weldalio.Sdk.WinVersion.Windows7)
                {
                    try
                    {
                        if (WinApi.DwmIsCompositionEnabled())
                        {
                            NotificatioWidget.BorderThickness = ThickNessHelper.zero;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                PublishReadStatus();
                if (NotificationWindow.Visibility == Visibility.Hidden)
                {
                    ((NotificatioWidget as Weldalio.Sdk.PageIndex)).RecommendCefWinform?.Reload();
                    Weldalio.Core.Protocols.Logger.Info("推荐页刷新!");
                    if (NotificationWindow.WindowState == WindowState.Minimized)
                    {
                        SystemCommands.RestoreWindow(NotificationWindow);
                    }
                }
            }
            // Position is recomputed on every open, so the window follows the main window even if
            // that has moved since last time.
            Rect pos = ReadNotificationWindowPosition();
            NotificationWindow.Left = pos.X;
            NotificationWindow.Top = pos.Y;
            NotificationWindow.Width = pos.Width;
            NotificationWindow.Height = pos.Height;
            NotificationWindow.Show();
            WeldalioBratenor.Current.SendShow(24897,  "全局", "消息中心", "消息中心");
            NotificationSetManger.Current.SetValue(NotificationTypes.IsRead, "popuWindow", true);
            WeldalioBratenor.Current.SendActionAnywhere(25044, PageNames.GlobalPage, BratenorInputDevice.CONSOLE, BratenorUserInput.NONE, BratenorBurying.Normal, "消息中心");
        }
        /// <summary>
        /// When exactly one tab is unread it becomes the selected one; then the selected tab is
        /// marked read and the state is published. E.g. recommendations unread and messages read
        /// selects tab 0 and marks it read; with both unread, only the already-selected tab is
        /// marked.
        /// </summary>
        public void PublishReadStatus()
        {
            if (_notifyCenterInfo.IsReadRecommend == !_notifyCenterInfo.IsReadMessage)
            {
                if (!_notifyCenterInfo.IsReadRecommend)
                {
                    _notifyCenterInfo.SelectedTab = 0;
                }
                if (!_notifyCenterInfo.IsReadMessage)
                {
                    _notifyCenterInfo.SelectedTab = 1;
                }
            }
            if (!_notifyCenterInfo.IsReadRecommend)
            {
                _notifyCenterInfo.IsReadRecommend = _notifyCenterInfo.SelectedTab == 0;
            }
            if (!_notifyCenterInfo.IsReadMessage)
            {
                _notifyCenterInfo.IsReadMessage = _notifyCenterInfo.SelectedTab == 1;
            }
            AggregatorInstance.EventAggregator.GetEvent<DefaultSelectedTab<NotifyCenterInfo>>().Publish(_notifyCenterInfo);
        }
        /// <summary>
        /// 消息中心窗口/消息引导框——配置文件位置
        /// </summary>
        private string NotifCenterFilePath;
        /// <summary>
        /// 消息中心窗口——配置文件存储宽高
        /// </summary>
        private Configuration NotifCenterConfig;
        /// <summary>
        /// 消息引导框——配置文件是否存储
        /// </summary>
        private Configuration NotifyGuide;

        /// <summary>
        /// Root of this widget's content; it holds the UserControl from CreateDefaultLayout.
        /// </summary>
        DockPanel RootPanel;
        /// <summary>
        /// Size comes from the per-account config (a missing key leaves 0), or 300 x 750 when the
        /// config is null or empty. The main window's origin is turned into screen pixels and
        /// divided by the DPI scale, placing the window under the bar and right-aligned 2 units
        /// inside the main window.
        /// </summary>
        public Rect ReadNotificationWindowPosition()
        {
            var window = new Rect();
            if (NotifCenterConfig != null && NotifCenterConfig.AppSettings.Settings.Count != 0)
            {
                if (NotifCenterConfig.AppSettings.Settings.AllKeys.Contains("Width"))
                {
                    window.Width = Double.Parse(NotifCenterConfig.AppSettings.Settings["Width"].Value);
                }
                if (NotifCenterConfig.AppSettings.Settings.AllKeys.Contains("Height"))
                {
                    window.Height = Double.Parse(NotifCenterConfig.AppSettings.Settings["Height"].Value);
                }
            }
            else
            {
                window.Width = 300;
                window.Height = 750;
            }
            var _parent = Application.Current.MainWindow;

            var _parentPoint = _parent.TranslatePoint(new Point(0, 0), this);
            _parentPoint = PointToScreen(_parentPoint);
            // E.g. main window at screen X 0, scale 1, width 1920, margin 0 and window width 300:
            // X = 0 + 1620 - 2 = 1618.
            window.X = _parentPoint.X / OS.dpi_scale + (_parent.ActualWidth - window.Width) - 2 - _parent.Margin.Left;
            window.Y = (_parentPoint.Y / OS.dpi_scale) + this.ActualHeight + _parent.Margin.Top;
            return window;
        }
        /// <summary>
        /// 消息中心，窗口宽、高：NotifCenterConfig
        /// </summary>
        public void SaveNotificationWindowPosition()
        {
            // The config is null until the background open started in the constructor finishes,
            // and sizes are not saved until then.
            if (NotifCenterConfig == null)
            {
                return;
            }
            // Each key is updated if present and added otherwise, so the first save creates both
            // Width and Height.
            if (NotifCenterConfig.AppSettings.Settings.AllKeys.Contains("Width"))
            {
                NotifCenterConfig.AppSettings.Settings["Width"].Value = NotificationWindow.Width.ToString();
            }
            else
            {
                NotifCenterConfig.AppSettings.Settings.Add("Width", NotificationWindow.Width.ToString());
            }
            if (NotifCenterConfig.AppSettings.Settings.AllKeys.Contains("Height"))
            {
                NotifCenterConfig.AppSettings.Settings["Height"].Value = NotificationWindow.Height.ToString();
            }
            else
            {
                NotifCenterConfig.AppSettings.Settings.Add("Height", NotificationWindow.Height.ToString());
            }
            // Writes the settings back to the WindowOffset.xml file mapped in
            // CreateNotifyConfigAsync.
            NotifCenterConfig.Save();
        }
        public void HandleThemeColorChanged()
        {
            // Assigns the bell's current image type to itself; this is all the title bar does on a
            // theme colour change.
            Bell.BellImageType = Bell.BellImageType;
        }

        /// <summary>
        /// A valid security with a bell type other than None sets that type. Otherwise the event's
        /// type is used, and an event type of None leaves the bell unchanged.
        /// </summary>
        void SetTitleBarBellStatus(AlertEventArgs e)
        {
            ImageType type = WarnController.Instance.GetBellType(e.Security);
            if (e.Security != Security.BadSecurity && type != ImageType.None)
            {
                Bell.BellImageType = type;
            }
            else
            {
                if (e.Type == ImageType.AlertGet)
                {
                    Bell.BellImageType = ImageType.AlertGet;
                }
                else if (e.Type == ImageType.None)
                {
                }
                else
                {
                    Bell.BellImageType = e.Type;
                }
            }
        }

        /// <summary>
        /// Settings icon: double clicks are swallowed, and the first click builds the menu through
        /// init_menu and fixes its placement target before opening it.
        /// </summary>
        void MakeUserTag()
        {
            GalvoLinIcon person_icon = new GalvoLinIcon("System.Setting", "Brush.C2", "Brush.C4");
            string userInfo = CurrentToken.Info.Account;
            TransparentButton button_name = new TransparentButton()
            {
                Name = "User",
                Content = person_icon,
                Width = 30,
                Padding = new Thickness(4, 0, 4, 0),
                Focusable = false,
                Background = Brushes.Transparent,
            };
            button_name.SetResourceReference(ToolTipProperty, "Setting.Setting");
            button_name.SetFontSizeKey(FontKeys.Normal);
            IconTagsPanel.AddChild(button_name, Dock.Right);

            button_name.PreviewMouseDoubleClick += (sender, e) =>
            {
                e.Handled = true;
            };

            button_name.Click += (object sender, RoutedEventArgs e) =>
            {
                if (m_personal_context_menu == null)
                {
                    m_personal_context_menu = new ContextMenu();
                    init_menu();
                    m_personal_context_menu.PlacementTarget = button_name;
                }
                m_personal_context_menu.IsOpen = true;
            };
        }
        /// <summary>
        /// A new menu is built on each language-icon click, with the current language checked.
        /// Choosing another id sets the language, saves the id and moves the check mark to the
        /// clicked item.
        /// </summary>
        ContextMenu make_lang_menu()
        {
            Dictionary<string, string> langs = new Dictionary<string, string>();
            langs.Add("Setting.\u0080SimplifiedChinese", "zh_cn");
            langs.Add("Setting.TraditionalChinese", "zh_tw");

            ContextMenu menu = new ContextMenu();

            foreach (var lang in langs)
            {
                MenuItem lang_menu = new MenuItem();
                lang_menu.Tag = lang.Value;
                MenuItem item = lang_menu;
                item.set_header_text(lang.Key);

                if (lang.Value == Theme.Languages.CurrentLanguageID)
                {
                    item.IsChecked = true;
                }

                item.Click += (sender, e) =>
                {
                    MenuItem menu_item = sender as MenuItem;
                    string language_id = menu_item.Tag as string;
                    if (language_id == Theme.Languages.CurrentLanguageID)
                    {
                        return;
                    }
                    // Ids are matched to LanguageType names ignoring case.
                    Theme.Languages.SetLanguage((LanguageType)Enum.Parse(typeof(LanguageType), language_id.ToUpper(), true));
                    if (language_id == "zh_cn" || language_id == "zh_tw")
                    {
                        LanguageManager.Current.WriteValue(LanguageConfigKeys.LanguageId, language_id);
                    }
                    foreach (object obj in menu.Items)
                    {
                        MenuItem menu2 = obj as MenuItem;
                        menu2.IsChecked = false;
                    }
                    menu_item.IsChecked = true;
                };
                menu.Items.Add(item);
            }
            return menu;
        }

        void HandleLangTagClick(object sender, RoutedEventArgs e)
        {
            ContextMenu context_menu = make_lang_menu();
            context_menu.PlacementTarget = sender as FrameworkElement;
            context_menu.Placement = PlacementMode.Bottom;
            context_menu.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// The cached theme menu is re-checked against LastThemeName before it opens, so the mark
        /// follows changes made elsewhere.
        /// </summary>
        void HandleThemeTagClick(object sender, RoutedEventArgs e)
        {
            if (ThemeMenu == null)
            {
                ThemeMenu = MakeThemeMenu();
            }
            string last_theme = Theme.LastThemeName;
            foreach (object obj in ThemeMenu.Items)
            {
                MenuItem menu = obj as MenuItem;
                var name = menu.Tag as string;
                menu.IsChecked = name == last_theme;
            }
            WeldalioBratenor.Current.SendActionNew(25057, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "主导航", "皮肤设置");
            ThemeMenu.PlacementTarget = sender as FrameworkElement;
            ThemeMenu.Placement = PlacementMode.Bottom;
            ThemeMenu.IsOpen = true;
            e.Handled = true;
        }

        Window pop_about_window;
        /// <summary>
        /// The about window is hidden rather than closed, so show_about_box can show it again
        /// without rebuilding it.
        /// </summary>
        void close_about_window(object o, EventArgs e)
        {
            if (pop_about_window != null && pop_about_window.IsVisible)
            {
                pop_about_window.Hide();
            }
        }

        void BuildPackage()
        {
            DebugHelper.ShowDiagnoseInfomation();
        }

        /// <summary>
        /// Warning box with the image, left button and title hidden, only the right button
        /// labelled, and a 310 x 140 window centred on the main window.
        /// </summary>
        WeldalioWindow MakeNotifyBox(string showText, string right)
        {
            var Message = new NotifyBox()
            {
                Mode = NotifyType.Warning,
                ImageLabel =
                {
                    Visibility = Visibility.Hidden
                },
                LeftButton =
                {
                    Visibility = Visibility.Hidden
                },
                MessageContent =
                {
                    Text = showText,
                    TextWrapping = TextWrapping.Wrap
                },
                MessageTitle =
                {
                    Visibility = Visibility.Collapsed
                },
                RightButton =
                {
                    Content = right
                }
            };
            var boxWindow = Message.MakeNotifyWindow(Message, 310, 140, WindowStartupLocation.CenterOwner, System.Windows.Application.Current.MainWindow, "提示");
            boxWindow.ShowInTaskbar = false;
            return boxWindow;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It builds the diagnostic package, attaches the zip, sends
        /// it by SMTP and reports success or failure in a box marshalled to the UI dispatcher;
        /// failures are also sent to StatisticApmCenter.
        /// </summary>
        void SendMail()
        {
            Task.Run(() =>
            {
                MailAddress from = new MailAddress("bugreport@reports.example", "bugreport");
                MailAddress to = new MailAddress("bugreport@reports.example");
                MailMessage message = new MailMessage(from, to);

                try
                {
                    BuildPackage();
                    // The zip is expected under the temp folder, in a subfolder named after the
                    // exe version, with a file name built from the current user name.
                    string userName = Helpers.GetCurUserName(); string pakPath = Path.GetTempPath(); string zipToOpen = pakPath + "\\Weldalio\\WeldalioB2C\\" + AppHelpers.GetExeVersion() + "\\" + userName + "(日志信息).zip";
                    message.Priority = MailPriority.Normal;
                    message.Subject = userName + "(日志信息).zip";
                    message.BodyEncoding = System.Text.Encoding.UTF8;
                    message.Attachments.Add(new Attachment(zipToOpen));
                    // SMTP over SSL with explicit network credentials and a Timeout of 500, which
                    // SmtpClient reads as milliseconds.
                    SmtpClient client = new SmtpClient
                    {
                        Host = "smtp.reports.example",
                        Timeout = 500,
                        Credentials = new System.Net.NetworkCredential("bugreport@reports.example", "<SMTP_PASSWORD>"),
                        EnableSsl = true,
                        Port = 25,
                        UseDefaultCredentials = false,
                        DeliveryMethod = SmtpDeliveryMethod.Network,
                    };
                    client.Send(message);

                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { MakeNotifyBox("邮件发送成功", "确定").ShowDialogWithLayer(); }));
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { MakeNotifyBox("邮件发送失败", "确定").ShowDialogWithLayer(); }));
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "TitleBarWidget", Business = nameof(SendMail) }, ex);
                }
                finally
                {
                    // Attachments are disposed whether or not the send succeeded, so the zip file
                    // is not left open.
                    foreach (Attachment item in message.Attachments)
                    {
                        item.Dispose();
                    }
                }
            });
        }

        void show_about_box(bool is_function_command)
        {
            // IsLoaded stays true after Hide, so a hidden about window is shown again instead of
            // being rebuilt.
            if (pop_about_window != null && pop_about_window.IsLoaded)
            {
                pop_about_window.Show();
                return;
            }
            pop_about_window = new Window();
            pop_about_window.SetResourceReference(Window.TitleProperty, "TitleBarWidget.About");
            AboutBox box = new AboutBox(AppHelpers.GetExeVersion(), ProductInfo.Current.ProductName);
            pop_about_window.Content = box;
            pop_about_window.Height = 260;
            pop_about_window.Width = 380;
            pop_about_window.WindowStyle = WindowStyle.None;
            pop_about_window.AllowsTransparency = true;
            pop_about_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            pop_about_window.Show();
            // When opened by command, the window is owned by ParentWindow and hides when the owner
            // deactivates or is clicked. ParentWindow is looked up here if HandleStockDetail has
            // not set it yet.
            if (is_function_command)
            {
                ParentWindow ??= Window.GetWindow(this) as WeldalioWindow;
                pop_about_window.Owner = ParentWindow;
                if (ParentWindow != null)
                {
                    ParentWindow.Deactivated += close_about_window;
                    ParentWindow.MouseDown += close_about_window;
                }
                pop_about_window.MouseDown += close_about_window;
            }
            else
            {
                // Without an owner, the window hides itself when it loses activation or is
                // clicked.
                pop_about_window.Deactivated += (sender2, e2) =>
                {
                    if (pop_about_window.IsVisible)
                    {
                        pop_about_window.Hide();
                    }
                };
                pop_about_window.MouseDown += (sender1, e1) =>
                {
                    if (pop_about_window.IsVisible)
                    {
                        pop_about_window.Hide();
                    }
                };
            }
        }


        /// <summary>
        /// Builds the settings menu once. Variable names do not follow the headers: help_menu shows
        /// Setting.Setting and opens settings, layout_more_ms shows help, menu3 level-2, menu4
        /// version check, menu6 about, menu7 module toolbox, layout_more_mb feedback.
        /// </summary>
        void init_menu()
        {
            MenuItem help_menu = new MenuItem()
            {
                Focusable = false,
                Height = 30
            };
            MenuItem layout_more_ms = new MenuItem()
            {
                Focusable = false,
                Height = 30,
            };
            MenuItem menu3 = new MenuItem()
            {
                Focusable = false,
                Height = 30,
            };
            MenuItem menu4 = new MenuItem()
            {
                Focusable = false,
                Height = 30,
            };
            MenuItem menu6 = new MenuItem()
            {
                Focusable = false,
                Height = 30,
            };
            MenuItem menu7 = new MenuItem()
            {
                Focusable = false,
                Height = 30,
            };
            MenuItem layout_more_mb = new MenuItem()
            {
                Focusable = false,
                Height = 30
            };
            MenuItem exception_send = new MenuItem()
            {
                Focusable = false,
                Height = 30
            };
            MenuItem rollBack = new MenuItem()
            {
                Focusable = false,
                Height = 30
            };
            DockPanel t1 = MakeUserMenuItem("Setting.Setting", "DrawingGroup.Settings");
            DockPanel item_1 = MakeUserMenuItem("Setting.SystemHelp", "DrawingGroup.Help.New");
            DockPanel item_2 = MakeUserMenuItem("Setting.level2Server", "DrawingGroup.L2Icon");
            DockPanel item_3 = MakeUserMenuItem("Setting.CheckVersion", "DrawingGroup.CheckVersion.New");
            DockPanel item_5 = MakeUserMenuItem("Setting.Feedback", "DrawingGroup.FeedBack.New");
            DockPanel item_4 = MakeUserMenuItem("Setting.About", "DrawingGroup.About");
            DockPanel item_6 = MakeUserMenuItem("Setting.DiagnosticInformation", "DrawingGroup.NotificationCenterWithNormal");
            DockPanel item_7 = NewMakeUserMenuItem("Setting.ModuleToolBox", "DrawingGroup.ModuleToolBox");
            DockPanel item_8 = NewMakeUserMenuItem("Setting.RollBack", "DrawingGroup.Recover");
            help_menu.Header = t1;
            layout_more_ms.Header = item_1;
            menu3.Header = item_2;
            menu7.Header = item_7;
            menu4.Header = item_3;
            menu6.Header = item_4;
            layout_more_mb.Header = item_5;
            exception_send.Header = item_6;
            rollBack.Header = item_8;

            help_menu.Click += (object sender, RoutedEventArgs e) =>
            {
                WeldalioBratenor.Current.SendActionAnywhere(25064, PageNames.GlobalPage, BratenorInputDevice.CONSOLE, BratenorUserInput.NONE, BratenorBurying.Normal, "系统设置");
                show_help_window_1(sender, e);
            };
            layout_more_ms.Click += (object sender, RoutedEventArgs e) =>
            {
                // The help window is set up through the dispatcher at Send priority; its browser
                // is disposed and the owner reactivated when it closes.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                {
                    WeldalioWindow webWindow = null;
                    CefWinformBrowser winformBrowser = null;
                    webWindow = (System.Windows.Application.Current.MainWindow as InstanceWindow)?.GetEnableBackWindow("帮助中心", out winformBrowser);
                    if (webWindow != null && winformBrowser != null)
                    {
                        winformBrowser.Url = "https://help.example/index.html?token=<HELP_PAGE_TOKEN>";
                        webWindow.SetTitleContent("帮助中心");
                        webWindow.Title = "帮助中心";
                        webWindow.Width = 1082;
                        webWindow.Height = 694;
                        webWindow.HideMaxBtn();
                        webWindow.Closed += (closedSender, closedArgs) =>
                        {
                            webWindow.Owner?.Activate();
                            winformBrowser?.CefDisposed();
                            winformBrowser = null;
                            webWindow = null;
                        };
                        webWindow.Show();
                        webWindow.WindowState = WindowState.Normal;
                        webWindow.CenterScreen();
                        webWindow.Activate();
                    }
                }));
                WeldalioBratenor.Current.SendActionAnywhere(25075, PageNames.GlobalPage, BratenorInputDevice.CONSOLE, BratenorUserInput.NONE, BratenorBurying.Normal, "使用帮助");
            };
            menu3.Click += (object sender, RoutedEventArgs e) =>
            {
                ShowLevel2ServieceDialog();
            };
            // Toggles the custom widget setting box: hides it when visible, otherwise shows it and
            // records the opening.
            menu7.Click += (object sender, RoutedEventArgs e) =>
            {
                if (CustomPageManager.Instance.CustomWidgetSettingBox.IsVisible)
                {
                    CustomPageManager.Instance.CustomWidgetSettingBox.HideBox();
                }
                else
                {
                    CustomPageManager.Instance.CustomWidgetSettingBox.Show();
                    WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "系统菜单", "组件库");
                }
            };
            layout_more_mb.Click += (object sender, RoutedEventArgs e) =>
            {
                Helpers.ShowFeedbackWindow();
                WeldalioBratenor.Current.SendActionAnywhere(25038, PageNames.GlobalPage, BratenorInputDevice.CONSOLE, BratenorUserInput.NONE, BratenorBurying.Normal, "反馈");
            };
            menu4.Click += (object sender, RoutedEventArgs e) =>
            {
                AutoCheckVersion.Current.StartHandCheckAsync();
            };
            rollBack.Click += (sender, e) =>
            {
                LauncherManager.StartRollBack();
            };
            menu6.Click += (object sender, RoutedEventArgs e) =>
            {
                show_about_box(false);
            };
            exception_send.Click += (object sender, RoutedEventArgs e) =>
            {
                BuildPackage();
            };
            // Menu order: settings, version check, rollback, help, level-2, module toolbox,
            // feedback, then for company users diagnostics and internal functions, and about last.
            m_personal_context_menu.Items.Add(help_menu);
            m_personal_context_menu.Items.Add(menu4);
            m_personal_context_menu.Items.Add(rollBack);
            m_personal_context_menu.Items.Add(layout_more_ms);
            m_personal_context_menu.Items.Add(menu3);
            m_personal_context_menu.Items.Add(menu7);
            m_personal_context_menu.Items.Add(layout_more_mb);
            // Company users also get the performance icon; since init_menu runs once per widget,
            // the icon is added once.
            if (RuntimeMonitor.Current.IsCompanyUsers())
            {
                m_personal_context_menu.Items.Add(exception_send);
                MakePerformanceTag();
                MenuItem lbl_internal = new MenuItem()
                {
                    Focusable = false,
                    Height = 30
                };
                lbl_internal.set_header_text("Setting.InternalFunction");
                m_personal_context_menu.Items.Add(lbl_internal);
                lbl_internal.Click += (sender, e) => ShowTestWindow();
            }
            m_personal_context_menu.Items.Add(menu6);

            this.m_personal_context_menu.Placement = PlacementMode.Bottom;
        }

        /// <summary>
        /// Opens a topmost tools window at IconTagsPanel's position relative to the main window,
        /// with negative main-window Left/Top treated as 0 and the window dropped by
        /// limit_Icon_width.
        /// </summary>
        void ShowTestWindow()
        {

            Point point = IconTagsPanel.TranslatePoint(new Point(0, 0), System.Windows.Application.Current.MainWindow);
            double left = System.Windows.Application.Current.MainWindow.Left >= 0 ? System.Windows.Application.Current.MainWindow.Left : 0;
            left += point.X;
            double top = System.Windows.Application.Current.MainWindow.Top >= 0 ? System.Windows.Application.Current.MainWindow.Top : 0;
            top += point.Y + limit_Icon_width;
            WeldalioWindow window = new WeldalioWindow(false, false)
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.Manual,
                ShowInTaskbar = false,
                Topmost = true,
                Left = left,
                Top = top
            };
            window.EnableEscapeQuit();
            DockPanel panel = new DockPanel();
            panel.Children.Add(MakeClassTag());
            panel.Children.Add(MakeDebugTag());
            panel.Children.Add(MakeFontTag());
            panel.Children.Add(MakeLanguageTag());
            panel.Children.Add(MakeFontFamilyTag());
            panel.Children.Add(MakeEventViewerTag());
            window.Content = panel;
            window.Show();
        }

        /// <summary>
        /// Guests only get a prompt to register and the method returns. Others get a modal 485 x
        /// 398 level-2 dialog, and autoUpdate runs the permission update before it is shown.
        /// </summary>
        public static void ShowLevel2ServieceDialog(bool autoUpdate = false)
        {

            if (CurrentToken.IsGuest)
            {
                GuestUserPushBox.MessageInfo info = new GuestUserPushBox.MessageInfo
                {
                    Message = Theme.Languages.GetCurrentLanguageText("L2云端版在您注册登录后方可购买使用哦~"),
                    HighLightTexts = new List<string>
                    {
                        Theme.Languages.GetCurrentLanguageText("L2云端版")
                    },
                    HighLightForeground = System.Windows.Application.Current.TryFindResource(BrushKeys.DataRise) as Brush
                };
                Helpers.ShowGuestUserMessageBox(518, 516, info);
                return;
            }
            var level2SettingBox = new Level2SettingBox();

            WeldalioWindow level2_settings_window = new WeldalioWindow(false, false)
            {
                Content = level2SettingBox,
                Owner = System.Windows.Application.Current.MainWindow,
                Width = 485,
                Height = 398,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false
            };
            if (autoUpdate)
            {
                level2SettingBox.HandleUpdateLevelPermision();
            }
            level2_settings_window.Focus();
            level2_settings_window.Loaded += (sender2, e2) =>
            {
                level2_settings_window.SetTitleContent(Theme.Languages.GetCurrentLanguageText("Level2 云端版"));
                level2_settings_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                level2_settings_window.MaximizeButton.Visibility = Visibility.Collapsed;
                level2_settings_window.MinimizeButton.Visibility = Visibility.Collapsed;
                level2_settings_window.ResizeMode = ResizeMode.NoResize;
            };
            WeldalioBratenor.Current.SendActionAnywhere(25078, PageNames.GlobalPage, BratenorInputDevice.CONSOLE, BratenorUserInput.NONE, BratenorBurying.Normal, "level-2服务");
            level2_settings_window.ShowDialog();
        }
        void Item_qiehuan_Click(object sender, RoutedEventArgs e)
        {
            qiehuan();
        }

        /// <summary>
        /// Asks for confirmation; on OK it records the action, calls Restart and Shutdown, and then
        /// clears the auto value on LoginManager.
        /// </summary>
        public void qiehuan()
        {
            NotifyBox message = new NotifyBox()
            {
                Mode = NotifyType.Warning,
                MessageContent =
                {
                    Text = "您确定要退出，更换其他账号登录吗?"
                },
                MessageTitle =
                {
                    Visibility = Visibility.Collapsed
                }
            };
            message.RightButton.SetContentKey("Common.DialogCancel");
            System.Windows.Controls.Image s = GetResImage("res/warning_normal.png");
            message.ImageLabel.Content = s;
            Window boxWindow = message.MakeNotifyWindow(message, 310, 140, WindowStartupLocation.CenterOwner, System.Windows.Application.Current.MainWindow, "提示");
            boxWindow.ShowInTaskbar = false;
            if (boxWindow.ShowDialog() == true)
            {
                WeldalioBratenor.Current.SendActionAnywhere(25071, PageNames.GlobalPage, BratenorInputDevice.CONSOLE, BratenorUserInput.NONE, BratenorBurying.Normal, "切换账号");
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current.Shutdown();
                LoginManager.instance.SetAutoValue(false);
            }
        }
        /// <summary>
        /// The path is relative to the app base directory, e.g. "res/warning_normal.png" under
        /// BaseDirectory.
        /// </summary>
        public System.Windows.Controls.Image GetResImage(string path)
        {
            BitmapImage bitImage = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
            return new System.Windows.Controls.Image
            {
                Source = bitImage,
            };
        }

        /// <summary>
        /// No-op overrides of Widget; this widget starts no data feed.
        /// </summary>
        public override void StartDataFeed()
        {
        }
        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// Modal settings window sharing this widget's resources. The close button and Escape apply
        /// settings, Closing lets the control report entry changes, and Closed saves the config.
        /// </summary>
        void show_help_window_1(object sender, RoutedEventArgs e)
        {
            WeldalioWindow help_window = new WeldalioWindow(false, false)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false
            };
            help_window.WindowStyle = WindowStyle.None;
            help_window.HideMaxAndMinBtn();
            help_window.SetTitleContentByKey("Setting.Setting");
            help_window.EnableEscapeQuit();
            help_window.Resources.MergedDictionaries.Add(Resources);
            help_window.Closed += (a, d) =>
            {
                ConfigManager.ConfigSave();
            };
            help_window.Loaded += (sender1, e1) =>
            {
                help_window.CloseButton.Click += (sender2, e2) =>
                {
                    ModuleHost.apply_settings();
                };
            };
            var sytemtSettingControl = new SystemSetTabControl();
            help_window.Content = sytemtSettingControl;
            help_window.EscCloseWindowEvent += (objecte, e1) =>
            {
                ModuleHost.apply_settings();
                help_window.Close();
            };
            help_window.Closing += (s, arg) =>
            {
                sytemtSettingControl.NotifyEntryChanged(help_window);
            };
            help_window.ShowDialog();
        }


        /// <summary>
        /// Menu header with a 16 x 16 icon box beside a text label; flag 2 adds padding, the L1
        /// background and tighter margins, flag 3 only tighter margins, and any other flag keeps
        /// the default margins.
        /// </summary>
        DockPanel MakeUserMenuItem(string headerkey, FrameworkElement icon, int flag = 0)
        {
            DockPanel dock_panel = new DockPanel();
            dock_panel.VerticalAlignment = VerticalAlignment.Center;
            dock_panel.LastChildFill = true;
            StackPanel stackPanel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };
            Border border = new Border()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Height = 16,
                Width = 16,
                Margin = new Thickness(5, 0, 15, 0),
                CornerRadius = new CornerRadius(5),
            };
            if (flag == 2)
            {
                border.Padding = new Thickness(1.5, 1.2, 1.5, 1.5);
                border.SetBackgroundKey(BrushKeys.L1);
                border.Margin = new Thickness(4, 2, 5, 2);
            }
            else if (flag == 3)
            {
                border.Margin = new Thickness(4, 0, 5, 0);
            }
            border.Child = icon;
            TextBlock textBlock = new TextBlock();
            textBlock.set_ui_text(headerkey);
            Label label = new Label()
            {
                Content = textBlock,
                Padding = ThickNessHelper.zero,
                VerticalContentAlignment = VerticalAlignment.Center
            };

            stackPanel.Children.Add(border);
            stackPanel.Children.Add(label);
            dock_panel.Children.Add(stackPanel);
            return dock_panel;
        }

        /// <summary>
        /// Wraps the icon key in a WeldalioIcon with hover change turned off.
        /// </summary>
        DockPanel MakeUserMenuItem(string headerkey, string WeldalioIconKey, int flag = 0)
        {
            Weldalio.UI.Controls.WeldalioIcon icon = new Weldalio.UI.Controls.WeldalioIcon(WeldalioIconKey)
            {
                IsEnableHoverChange = false
            };
            return MakeUserMenuItem(headerkey, icon, flag);
        }

        /// <summary>
        /// Same as MakeUserMenuItem, but with Stretch.None so the icon keeps its natural size
        /// inside the 16 x 16 box.
        /// </summary>
        DockPanel NewMakeUserMenuItem(string headerkey, string WeldalioIconKey, int flag = 0)
        {
            Weldalio.UI.Controls.WeldalioIcon icon = new Weldalio.UI.Controls.WeldalioIcon(WeldalioIconKey)
            {
                IsEnableHoverChange = false,
                IconStretch = Stretch.None
            };
            return MakeUserMenuItem(headerkey, icon, flag);
        }

        /// <summary>
        /// No-op override; the title bar does nothing when the market changes.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

    }
}
