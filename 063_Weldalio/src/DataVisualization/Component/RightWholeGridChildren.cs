/*
 * Builds a tabbed indicator picker. It loads indicator cards from the system index folder and from
 * the script manager, sorts them into indicator, strategy and pattern tabs, and shows each card as
 * an IndicatorListItem row. Clicking a row installs or uninstalls that indicator through
 * UpdateIndexShowIni. The row then clears the candle cache and raises SetUpHappended so other
 * views can refresh. IndexCard.isSetup reads the installed set live from IndicatorConfigManager
 * for QuotationLayoutKeys.SHSZ, and each row's star shows that state. RefreshAllStars recolors the
 * stars when scripts change or the control becomes visible, and a language change rebuilds every
 * tab and row.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using Weldalio.ContextImpl;
using Weldalio.Sdk.Common;
using Weldalio.Widgets;

namespace Weldalio.DataVisualization.Component;

/// <summary>
/// Payload passed to SetUpHappended by the rows. It tells listeners which indicator changed, by id
/// and name, and whether it was installed or uninstalled.
/// </summary>
public class SetStruct
{
    public IntallType intallType { get; set; }
    public string IndexID { get; set; }
    public string IndexName { get; set; }
}

public class RightWholeGridChildren : UserControl
{
    /// <summary>
    /// CreateDefaultLayout replaces WatchAssist on every rebuild. A reference read from this
    /// property before a language change can therefore point to a tab control that is no longer
    /// shown.
    /// </summary>
    public WeldalioTabControl TabControl => WatchAssist;
    private WeldalioTabControl WatchAssist;

    private DockPanel main_dock = new DockPanel();

    /// <summary>
    /// Holds the cards from the system folder plus the script-manager entries owned by "system".
    /// LoadData replaces the whole list each time the layout is built.
    /// </summary>
    private List<IndexCard> cards = new List<IndexCard>();

    private List<IndexCard> UsersCards = new List<IndexCard>();
    WeldalioWindow parent;

    /// <summary>
    /// Registry of every row built by CreateIndicatorList, across all three tabs. RefreshAllStars
    /// walks it to recolor the stars.
    /// </summary>
    private List<IndicatorListItem> _listItems = new List<IndicatorListItem>();

    /// <summary>
    /// setUpHappended must be stored before CreateDefaultLayout runs, because each row copies the
    /// delegate when it is built. Assigning it afterwards would leave the rows with null, and they
    /// would raise nothing. The parent window becomes each row's anchor for tip popups.
    /// </summary>
    public RightWholeGridChildren(WeldalioWindow parent, SetUpHappended setUpHappended)
    {
        this.parent = parent;
        this.setUpHappended = setUpHappended;

        // The script manager is a process-wide singleton. Its event is handled by dispatching to
        // the UI thread, because the rows are WPF elements.
        Singleton<PineScriptManagerImpl>.GetInstance().ScriptChanged += OnScriptChanged;
        IsVisibleChanged += OnIsVisibleChanged;
        Weldalio.UI.Theme.Languages.LanguageChanged += OnLanguageChanged;

        CreateDefaultLayout();
    }

    /// <summary>
    /// The cache is cleared inside the dispatched action, before the stars are refreshed. Without
    /// this, isSetup could answer from stale indicator configuration.
    /// </summary>
    private void OnScriptChanged(object sender, EventArgs e)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            // 清除指标配置缓存，确保重新生成买卖点时使用最新的指标配置
            IndicatorConfigManager.Instance.ClearCandleCache();
            RefreshAllStars();
        });
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Acts only when the control becomes visible, not when it is hidden. Installs made
        // elsewhere while it was hidden then show up in the stars.
        if ((bool)e.NewValue)
        {
            IndicatorConfigManager.Instance.ClearCandleCache();
            RefreshAllStars();
        }
    }

    /// <summary>
    /// Rebuilds every tab so headers and texts pick up the new language. The old rows are
    /// dropped from _listItems first.
    /// </summary>
    private void OnLanguageChanged(string lang_id)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            // Both the tab control and the dock are cleared, because CreateDefaultLayout creates a
            // new tab control and adds it to the same main_dock. Skipping the dock clear would
            // stack the old tab control above the new one.
            if (WatchAssist != null)
            {
                WatchAssist.Items.Clear();
                main_dock.Children.Clear();
            }

            _listItems.Clear();
            CreateDefaultLayout();
        });
    }
    /// <summary>
    /// Each row re-reads its card's isSetup, and each read queries IndicatorConfigManager. A list
    /// of n rows therefore makes n lookups.
    /// </summary>
    public void RefreshAllStars()
    {
        foreach (var item in _listItems)
        {
            item.UpdateStar();
        }
    }

    public event ReturnButtonClick returnButtonClick;
    public event SetUpHappended setUpHappended;

    /// <summary>
    /// Adds the card to the indicator list for the SHSZ layout, then sends an action through
    /// WeldalioBratenor whose key ends in "enter". The returned UpdateResult is not checked here.
    /// </summary>
    private void Card_Checked(IndexCard card)
    {
        UpdateIndexShowIni(card, true);


        //bratenor
        var key = new string[] {
            "indexstore",
            "all",
            DisplayUtils.ProcessIndexNameForDisplay(card.index_name),
            "enter"        
        };

        // The key array carries the section, the scope, the display form of the indicator name and
        // the action word, in that order.
        WeldalioBratenor.Current.SendActionRightNow(
            25073,
            PageNames.QuotationPage,
            BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Manual, key);

    }

    private void CreateDefaultLayout()
    {
        // A new tab control is created on every call, so the tabs and rows of an earlier call are
        // never reused.
        WatchAssist = new WeldalioTabControl()
        {
            Name = "WatchAssist",
            WeldalioTabItemStyle = WeldalioTabItemStyles.LineTop,
            Margin = new Thickness(24, 16, 24, 16)
        };
        LoadData();

        // Cards are sorted by substring tests on IndexId and by Tags. For example, a non-script
        // card with id "MACD" goes to indicators, and one with id "MyStrategy" goes to strategies.
        // An id containing both "Strategy" and "Pattern" appears in both tabs. A script card whose
        // Tags are empty, because its Type matched no case in GetTags, ends up in none of the
        // lists.
        var indicators = cards.Where(c => !c.IsPineScript && !c.IndexId.Contains("Strategy") && !c.IndexId.Contains("Pattern") && !c.IndexId.Contains("PineScript")).ToList();
        var Pineindicators = cards.Where(c => c.IndexId.Contains("PineScript") || (c.IsPineScript && c.Tags != null && c.Tags.Contains("PineScript"))).ToList();

        var strategies = cards.Where(c => c.IndexId.Contains("Strategy") || (c.IsPineScript && c.Tags != null && c.Tags.Contains("Strategy"))).ToList();
        var patterns = cards.Where(c => c.IndexId.Contains("Pattern") || (c.IsPineScript && c.Tags != null && c.Tags.Contains("Pattern"))).ToList();

        // Script-based indicators come first, then the ordinary ones. Within each group the order
        // follows cards, so folder order comes before script entries.
        var All_Indicators = Pineindicators.Concat(indicators).ToList();

        // The tabs are added in a fixed order: technical indicators, strategies, patterns. Each
        // tab content is a scrollable list built by CreateIndicatorList, which also fills
        // _listItems.
        WatchAssist.Items.Add(new LineTopTabItem
        {
            Header = UI.Theme.Languages.GetCurrentLanguageText("技术指标"),
            Content = CreateIndicatorList(All_Indicators),
            Background = UI.Theme.Brushes[BrushKeys.F1]
        });

        var StrategyTabItem = new LineTopTabItem
        {
            Header = UI.Theme.Languages.GetCurrentLanguageText("策略指标"),
            Content = CreateIndicatorList(strategies),
            Background = UI.Theme.Brushes[BrushKeys.F1]
        };
        WatchAssist.Items.Add(StrategyTabItem);

        WatchAssist.Items.Add(new LineTopTabItem
        {
            Header = UI.Theme.Languages.GetCurrentLanguageText("形态指标"),
            Content = CreateIndicatorList(patterns),
            Background = UI.Theme.Brushes[BrushKeys.F1]
        });

        // The strategy tab is selected on open even though it is the second tab. Every rebuild,
        // including one after a language change, returns the selection to it.
        WatchAssist.SelectedItem = StrategyTabItem;

        WatchAssist.SetBackgroundKey(BrushKeys.F1);
        // main_dock persists for the life of the control. Content is set to the same dock each
        // time, so only its children change between rebuilds.
        main_dock.AddChild(WatchAssist, Dock.Top);
        Content = main_dock;

    }

    /// <summary>
    /// Matching is exact and case-sensitive, so a script Type of "strategy" in lowercase gets an
    /// empty tag array.
    /// </summary>
    private static string[] GetTags(string scriptType)
    {
        switch (scriptType)
        {
            case "Pattern":
                return new string[] { "Pattern" };
            case "Strategy":
                return new string[] { "Strategy" };
            case "PineScript":
                return new string[] { "PineScript" };
            default:
                return System.Array.Empty<string>();
        }
    }

    /// <summary>
    /// Rebuilds cards from the system folder. UsersCards is rebuilt too, and it is never shown in a tab
    /// here.
    /// </summary>
    private void LoadData()
    {
        UsersCards.Clear();
        // The result replaces cards entirely. Script entries added by an earlier call are dropped
        // and added again by the loop below.
        cards = IndicatorFileManager.DirectoryWalk(
                Path.Combine("modules", "System_Index"),
                Path.Combine("modules", "System_Index", "System_index_config.xml"));

        var pineScripts = Singleton<PineScriptManagerImpl>.GetInstance();
        if (pineScripts != null)
        {
            // 将尚未在指标列表中的pinescript指标加入列表
            foreach (var script in pineScripts.GetAllScripts())
            {
                // Duplicate check by exact IndexId. A script that already has a folder card of the
                // same id is skipped, so the folder card wins. Scripts owned by "system" join
                // cards; all others go to UsersCards.
                if (!cards.Any(c => c.IndexId == script.ID))
                {
                    if (script.Owner != "system")
                    {
                        UsersCards.Add(new IndexCard()
                        {
                            IndexId = script.ID,
                            index_name = script.Name,
                            indexDesc = script.Description,
                            IsPineScript = true,
                            Model = script.Model,
                            Tags = GetTags(script.Type)
                        });
                    }
                    else
                    {
                        cards.Add(new IndexCard()
                        {
                            IndexId = script.ID,
                            index_name = script.Name,
                            indexDesc = script.Description,
                            IsPineScript = true,
                            Model = script.Model,
                            Tags = GetTags(script.Type)
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a header row followed by one IndicatorListItem per card, inside a vertical scroller.
    /// An empty list yields the header alone.
    /// </summary>
    private UIElement CreateIndicatorList(List<IndexCard> items)
    {
        var scroll = new ScrollViewer()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Margin = new Thickness(0, 8, 0, 0)
        };
        var dataList = new StackPanel();

        var grid = new Grid()
        {
            Height = 32,
            Margin = new Thickness(0, 2, 0, 2)
        };
        // These column widths must match the ones in IndicatorListItem so the header text lines up
        // with the rows. After the fixed 40 px, the rest is split 6:3:1. For example, a width of
        // 440 gives columns of 40, 240, 120 and 40 px.
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40) });
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(6, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

        var nameText = new TextBlock()
        {
            Text = UI.Theme.Languages.GetCurrentLanguageText("指标名称"),
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = UI.Theme.Fonts.Small
        };
        nameText.SetForegroundKey(BrushKeys.C3);
        grid.Children.Add(nameText);
        // Column 0 is left empty in the header because it sits above each row's star, and column 3
        // sits above the edit icon.
        Grid.SetColumn(nameText, 1);
        var authorText = new TextBlock()
        {
            Text = UI.Theme.Languages.GetCurrentLanguageText("作者"),
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = UI.Theme.Fonts.Small
        };
        authorText.SetForegroundKey(BrushKeys.C3);
        grid.Children.Add(authorText);
        Grid.SetColumn(authorText, 2);

        dataList.Children.Add(grid);

        foreach (var item in items)
        {
            // A delegate is immutable, so each row keeps the invocation list setUpHappended had at
            // this moment. Later subscriptions to the event reach only rows built after them.
            var listItem = new IndicatorListItem(item, Card_Checked, parent, setUpHappended);
            _listItems.Add(listItem);
            dataList.Children.Add(listItem);
        }

        scroll.Content = dataList;
        return scroll;
    }
    /// <summary>
    /// 更新指标列表ini
    /// </summary>
    /// <param name="isAdd">卡片状态为是否安装</param>
    public static IndicatorUpdateHelper.UpdateResult UpdateIndexShowIni(IndexCard card, bool isAdd)
    {
        // For script cards the script object is looked up by id and handed to the helper. For
        // folder cards, or when the manager or script is missing, scriptItem stays null. The
        // layout key is always SHSZ, the same key isSetup reads from.
        IPineScript scriptItem = null;
        if (card.IsPineScript)
        {
            scriptItem = Singleton<PineScriptManagerImpl>.GetInstance()?.GetScriptByID(card.IndexId);
        }
        var result = IndicatorUpdateHelper.UpdateIndicatorList(card.IndexId, card.index_name, scriptItem, isAdd, QuotationLayoutKeys.SHSZ);

        return result;
    }
}

/// <summary>
/// One row of the list: install star, name with a main or sub chart badge, author, and, for script
/// cards only, an edit icon. A left click anywhere on the row except the edit icon toggles the
/// install state.
/// </summary>
public class IndicatorListItem : Grid
{
    private WeldalioIconButton _starIconButton;
    private IndexCard _card;
    /// <summary>
    /// Element used as the placement target for the TippBox messages this row shows.
    /// </summary>
    private UIElement _root;
    private SetUpHappended _setUpHappended;

    public IndicatorListItem(IndexCard card, Action<IndexCard> onSelected, UIElement root, SetUpHappended setUpHappended)
    {

        _card = card;
        _root = root;
        _setUpHappended = setUpHappended;

        Height = 32;
        Margin = new Thickness(0, 2, 0, 2);
        this.SetBackgroundKey(BrushKeys.F2);

        ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40) });
        ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(6, GridUnitType.Star) });
        ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
        ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

        //star ICON
        _starIconButton = new WeldalioIconButton()
        {
            GeometryKey = "DrawingGroup.Index.Starts",
            Width = 16,
            Height = 16,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // Sets the initial star color right after the button is created. The button is placed into
        // the grid further down.
        UpdateStar();

        //name
        var nameBloc = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center
        };

        var name = new TextBlock
        {
            Text = DisplayUtils.ProcessIndexNameForDisplay(_card.index_name),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 0, 0),
            FontSize = UI.Theme.Fonts.Bigger,
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxWidth = 200,
            ToolTip = DisplayUtils.ProcessIndexNameForDisplay(_card.index_name)

        };
        name.SetForegroundKey(BrushKeys.Gray8);
        name.SetFontSizeKey(FontKeys.Bigger);

        //根据指标的model显示啥
        string text = _card.Model == "overlay" ? "主图" : "副图";
        // Only the exact value "overlay" gets the main-chart label with a red border. Any other
        // Model, including null, gets the sub-chart label with a blue border.
        Brush color = _card.Model == "overlay" ? UI.Theme.Brushes[BrushKeys.Red4] : UI.Theme.Brushes[BrushKeys.Blue4];
        nameBloc.Children.Add(name);
        var border = new Border()
        {
            BorderBrush = color,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(2),
            Padding = new Thickness(8, 00, 8, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Height = 17,
            Margin = new Thickness(8, 0, 0, 0)
        };
        var textBlock = new TextBlock
        {
            Text = text,
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = UI.Theme.Fonts.Smaller,
            Height = 17
        };
        textBlock.SetForegroundKey(BrushKeys.Gray8);
        border.Child = textBlock;
        nameBloc.Children.Add(border);
        //author
        var author_text = string.IsNullOrWhiteSpace(_card.Author) ? (UI.Theme.Languages.GetCurrentLanguageText("同花顺")) : _card.Author;
        TextBlock author = new TextBlock
        {
            Text = author_text,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
            FontSize = UI.Theme.Fonts.Small
        };
        author.SetForegroundKey(BrushKeys.Gray8);

        Children.Add(_starIconButton);
        Grid.SetColumn(_starIconButton, 0);

        Children.Add(nameBloc);
        Grid.SetColumn(nameBloc, 1);

        Children.Add(author);
        Grid.SetColumn(author, 2);

        //编辑
        var icon = new WeldalioIconButton
        {
            GeometryKey = "DrawingGroup.Tool.Edit"
        };
        // The icon is created for every card but added to the grid only for script cards. For
        // folder cards it is never in the visual tree, so the IsMouseOver check in the click
        // handler is always false for them.
        if (_card.IsPineScript)
        {
            Children.Add(icon);
            //编辑
            icon.Click += (s, e) =>
            {
                OpenQuotePageRightEventArgs args = new OpenQuotePageRightEventArgs();
                // The script is looked up again at click time rather than taken from the card, so
                // the edit page gets the manager's current id and name.
                var script_item = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(_card.IndexId);

                // GetScriptByID may return nothing if the script was removed after this row was
                // built; the click is then ignored.
                if (script_item == null)
                {
                    e.Handled = true;
                    return;
                }
                args.UniqueId = script_item.ID;
                args.IndicatorName = script_item.Name;
                args.Operation = OpenQuotePageRightEventArgs.Action.Edit;
                // Opens the right-side page in edit mode for this script. The main window is the
                // command target.
                ConsoleCommands.OpenQuotePageRightPageCommand.command.Execute(args, Application.Current.MainWindow);
                e.Handled = true;
            };
        }

        Grid.SetColumn(icon, 3);
        // A tunneling Preview handler sees the click before any child does. The icon check lets
        // edit clicks reach the icon alone; without it, editing would also install or uninstall.
        // isSetup is read once here to choose the branch.
        PreviewMouseLeftButtonDown += (s, e) =>
        {
            if (icon.IsMouseOver)
            {
                return;
            }

            if (_card.isSetup)
            {
                //指标如果是pinescript：调用接口卸载指标，更新指标列表ini；否则直接卸载指标      
                if (_card.IsPineScript)
                {

                    // Script indicators are only removed from the list. The result is not checked,
                    // and the success tip and events below follow in every case.
                    RightWholeGridChildren.UpdateIndexShowIni(_card, false);
                }
                else
                {
                    //移除该指标
                    bool deleteResult = IndicatorFileManager.DeleteIndex(Path.Combine(IndicatorFileManager.BaseDir, "users", Helpers.GetCurUserName(), "function", "candle", _card.index_name));
                    // The list entry is removed only when the folder was deleted. If deletion
                    // fails, the list keeps the entry and nothing more is done.
                    if (deleteResult)
                    {
                        RightWholeGridChildren.UpdateIndexShowIni(_card, false);
                    }
                    else
                    {
                        UpdateStar();
                        e.Handled = true;
                        return;
                    }
                }

                // The cache is cleared before the events and the final UpdateStar, so listeners
                // and the star read the new state.
                IndicatorConfigManager.Instance.ClearCandleCache();

                TippBox.Show("Common.TipBox.UnInstallSuccessful", _root, PlacementMode.Center, 2);

                // 触发事件更新买卖点菜单列表
                _setUpHappended?.Invoke(new SetStruct { IndexID = _card.IndexId, IndexName = _card.index_name, intallType = IntallType.Uninstall }, null, false);

                //bratenor
                WeldalioBratenor.Current.SendActionRightNow(
                    25073,
                    PageNames.QuotationPage,
                    BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Manual,
                    new string[] {
                        "indexstore",
                        "all",
                        DisplayUtils.ProcessIndexNameForDisplay(_card.index_name),
                        "uninstall"
                    });

            }
            else
            {
                //指标如果是pinescript：更新指标列表ini；否则写入指标文件夹后更新指标列表ini
                if (_card.IsPineScript)
                {
                    var uploadResult = RightWholeGridChildren.UpdateIndexShowIni(_card, true);
                    // When the main chart is full, a limit tip is shown and the star is restored.
                    // The event is still raised with Install, and the cache is not cleared.
                    if (uploadResult == IndicatorUpdateHelper.UpdateResult.MainIndicatorLimitExceeded)
                    {
                        //主图超额
                        TippBox.Show("Common.TipBox.MainReachMaxIndexNum", _root, PlacementMode.Center, 2);
                        _setUpHappended?.Invoke(new SetStruct { IndexID = _card.IndexId, IndexName = _card.index_name, intallType = IntallType.Install }, null, false);
                        UpdateStar();
                        e.Handled = true;
                        return;
                    }
                    else if (uploadResult != IndicatorUpdateHelper.UpdateResult.Success)
                    {

                        TippBox.Show("", "安装" + DisplayUtils.ProcessIndexNameForDisplay(_card.index_name) + "指标失败", _root, PlacementMode.Center, 2);
                        UpdateStar();
                        e.Handled = true;
                        return;
                    }

                }
                else
                {
                    // The source folder is named by IndexId, under the system index directory. It
                    // is copied into the current user's candle directory before the list entry is
                    // added.
                    string copyFrom = Path.Combine(IndicatorFileManager.BaseDir, "modules", "System_Index", _card.IndexId);//指标源文件夹
                    string copyTo = Path.Combine(IndicatorFileManager.BaseDir, "users", Helpers.GetCurUserName(), "function", "candle");//指标目标文件夹
                    //写入指标文件夹
                    IndicatorFileManager.Copy(copyFrom, copyTo, false);

                    //更新指标Ini
                    var uploadResult = RightWholeGridChildren.UpdateIndexShowIni(_card, true);
                    if (uploadResult == IndicatorUpdateHelper.UpdateResult.MainIndicatorLimitExceeded)
                    {
                        //主图超额
                        TippBox.Show("Common.TipBox.MainReachMaxIndexNum", _root, PlacementMode.Center, 2);
                        _setUpHappended?.Invoke(new SetStruct { IndexID = _card.IndexId, IndexName = _card.index_name, intallType = IntallType.Install }, null, false);
                        UpdateStar();
                        e.Handled = true;
                        return;
                    }
                    else if (uploadResult != IndicatorUpdateHelper.UpdateResult.Success)
                    {

                        TippBox.Show("", "安装" + DisplayUtils.ProcessIndexNameForDisplay(_card.index_name) + "指标失败", _root, PlacementMode.Center, 2);
                        UpdateStar();
                        e.Handled = true;
                        return;
                    }

                }
                // Reached only after a Success result from either install path.
                IndicatorConfigManager.Instance.ClearCandleCache();

                // 触发事件更新买卖点菜单列表
                _setUpHappended?.Invoke(new SetStruct { IndexID = _card.IndexId, IndexName = _card.index_name, intallType = IntallType.Install }, null, false);

                TippBox.Show("", "安装" + DisplayUtils.ProcessIndexNameForDisplay(_card.index_name) + "指标成功", _root, PlacementMode.Center, 2);


                //bratenor
                WeldalioBratenor.Current.SendActionRightNow(
                    25073,
                    PageNames.QuotationPage,
                    BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Manual,
                    new string[] {
                        "indexstore",
                        "all",
                        DisplayUtils.ProcessIndexNameForDisplay(_card.index_name),
                        "install"
                    });
            }
            // Runs after the uninstall path and the successful install path. Marking the event
            // handled keeps the click from reaching the row's children.
            UpdateStar();
            e.Handled = true;
        };

        // While hovering, an uninstalled row shows a faint C3 star as a hint, and an installed row
        // keeps T4.
        MouseEnter += (s, e) =>
        {
            this.SetBackgroundKey(BrushKeys.T1);
            _starIconButton.SetForegroundKey(_card.isSetup ? BrushKeys.T4 : BrushKeys.C3);
        };

        MouseLeave += (s, e) =>
        {
            this.SetBackgroundKey(BrushKeys.F2);
            // Restores the real state: the star goes back to transparent when the indicator is not
            // installed.
            UpdateStar();
        };

    }

    /// <summary>
    /// Re-reads isSetup on every call, so the color tracks the configuration rather than any state
    /// kept in the row.
    /// </summary>
    public void UpdateStar()
    {
        if (_card.isSetup)
        {
            _starIconButton.SetForegroundKey(BrushKeys.T4);
        }
        else
        {
            _starIconButton.SetForegroundKey(BrushKeys.Transparent);
        }
    }
}
/// <summary>
/// Data for one indicator card. Only isSetup is computed; every other member is a plain value set
/// by the loaders.
/// </summary>
public class IndexCard
{
    // 指标iD
    public string IndexId { get; set; }
    // 卡片预览图
    public string CoverImg { get; set; }
    // 卡片详情预览图
    public string[] DetailsImages { get; set; }
    // 指标名
    public string index_name { get; set; }
    // 评分
    public double score { get; set; }
    // 标签
    public string[] Tags { get; set; }
    // 作者
    public string Author { get; set; }
    // 下载量
    public int DownLoadCount { get; set; }

    // 指标简介
    public string indexDesc { get; set; }
    // 上线时间
    public string CreateTime { get; set; }
    // 源码文件
    public string PyOringinCode { get; set; }

    /// <summary>
    ///收藏状态 
    /// </summary>
    public bool IsFavorite { get; set; }
    // 是否为pinescript类型
    public bool IsPineScript { get; set; }
    // 副图/主图
    public string Model { get; set; }

    // 判断指标是否为已安装状态
    public bool isSetup
    {
        get
        {
            // Every read queries IndicatorConfigManager. Any exception, such as one from the
            // config lookup, is logged and counted as not installed.
            try
            {
                var candleIndicators = IndicatorConfigManager.Instance.GetCandleIndicators(QuotationLayoutKeys.SHSZ);

                // 如果在缓存里检测到 Index ID则认为已安装
                if (CheckIndicatorIdInList(candleIndicators, IndexId))
                {
                    return true;
                }

                // The name fallback applies only to non-script cards, because a script card is
                // matched by its id alone.
                if (!IsPineScript && !string.IsNullOrEmpty(index_name))
                {
                    if (CheckIndicatorIdInList(candleIndicators, index_name))
                    {
                        return true;
                    }
                }
                return false;

            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("检查指标安装状态时发生异常 [指标ID:" + IndexId + "]: " + ex.Message, true);
                return false;
            }
        }
    }

    /// <summary>
    /// An entry matches when it equals id, or when its text after the first underscore equals id.
    /// For example, entry "user_MACD" matches "MACD", but entry "a_b_c" compares "b_c", so id "c"
    /// does not match. A null or empty id returns false, and empty entries are skipped.
    /// </summary>
    private static bool CheckIndicatorIdInList(HashSet<string> names, string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return false;
        }

        foreach (var name in names)
        {
            if (string.IsNullOrEmpty(name))
            {
                continue;
            }

            int index = name.IndexOf('_');
            if (index >= 0)
            {
                if (name.Substring(index + 1) == id)
                {
                    return true;
                }
            }
            if (name == id)
            {
                return true;
            }
        }

        return false;
    }
}
