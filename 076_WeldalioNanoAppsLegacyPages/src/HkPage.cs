/*
 * Builds the Hong Kong market page as a tab strip whose contents are made lazily. The first time a
 * tab with no content is selected, Main_tab_SelectionChanged calls CreateTabItemContentByKey,
 * which dispatches on the tab's key to one of the Make… methods. Most of those put a left-hand
 * grid or plugin beside two stacked charts through make_layouter, store the result as the tab's
 * content and add it to _moduleGroupsManager, where CreateTabItemContent finds it again by its
 * Tag. Tabs with a third-level block bar send its radio changes through ThirdBarRadioChanged to
 * the tab's quotation table. Selection and visibility changes also report navigation, push a
 * user-action log and time a tab's first load.
 */
using Weldalio.CompositeControl;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TabItem = System.Windows.Controls.TabItem;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages;

public partial class HkPage : UserControl, IClawBasePage
{
    /// <summary>
    /// The last tab logged by the selection handler. It only moves while the page is visible, so a
    /// switch made while hidden is logged later from this older tab.
    /// </summary>
    private DragTabItem _selectedDragTab;
    public string ClawPageName { get; set; }
    public SetableDragControl MainTab { get; set; }
    public string ClawEntryPrefix { get; set; }

    /// <summary>
    /// Every tab content built so far. CreateTabItemContent reuses an entry whose Tag equals the
    /// key it is asked for, and it sets that Tag only at the end of the method.
    /// </summary>
    private readonly List<FrameworkElement> _moduleGroupsManager = new();

    /// <summary>
    /// Width of the right chart column, shared by every layout make_layouter builds. A splitter
    /// drag in any layout updates it, so layouts built afterwards start at the dragged width while
    /// existing ones keep theirs.
    /// </summary>
    private GridLength right_column_length = new(400);

    /// <summary>
    /// Turns off reset on every saveable tab except the home tab, whose ResetEnable is left as it
    /// is so the reset handler attached in CreateTabItemContent can still run.
    /// </summary>
    private void OnSaveSettingHandle()
    {
        foreach (var dragTab in MainTab.SaveableDragTabItems)
        {
            if (dragTab.QuoteName != TabNames.HkPage.HkHome)
                dragTab.ResetEnable = false;
        }
    }

    /// <summary>
    /// Runs only when the page becomes visible. It re-sends navigation for the tab already
    /// selected, since the selection handler skips that step while the page is hidden.
    /// </summary>
    private void HkPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is bool v && v)
        {
            this.IniBratenorInfo();
            Weldalio.Sdk.WeldalioBratenor.Current.BRATENORSendNavigation(this.MainTab.SelectedItem, true);
        }
    }

    /// <summary>
    /// Builds content only for a tab that has none, so this path fills each tab item at most once.
    /// The assignment stores the same element the maker already set, the cached element, or the
    /// empty fallback.
    /// </summary>
    private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
    {
        if (dragTabItem.Content != null)
        {
            return;
        }

        var dockingName = dragTabItem.QuoteName;
        var content = this.CreateTabItemContent(dockingName, dragTabItem);
        dragTabItem.Content = content;
    }

    /// <summary>
    /// Puts the connect widget from the overridable MakeChinaHKConnect beside the two small charts.
    /// </summary>
    private ModuleGroupContentControl MakeSsHkTabContent(TabItem tabItem)
    {
        var content = new ModuleGroupContentControl(
            this.make_layouter(this.MakeChinaHKConnect(), Helpers.MakeChartNumber01(ChartGroupBarTypes.Small),
                Helpers.MakeChartNumber02(ChartGroupBarTypes.Small)));
        tabItem.Content = content;
        this._moduleGroupsManager.Add(content);
        return content;
    }

    private ModuleGroupContentControl MakeChinaHkComparisionTabContent(TabItem tabItem)
    {
        #region SS与HK对比

        // Only the lower chart is switched to Hong Kong as its related security type, and only
        // when it implements IRelativeSecurityType. The upper chart keeps its default.
        var chart2 = Helpers.MakeChartNumber01(ChartGroupBarTypes.Small);
        if (chart2 is IRelativeSecurityType chart2Ss)
        {
            chart2Ss.releted_type = security_releted_type.hongkong;
        }

        // The compare header sits above the compare grid in one DockPanel, which fills the left
        // side of the layout.
        var title = this.create_compare_title();
        var up = this.add_title(title, create_security_grid_by_collection_id(Blocks.china_hongkong_compare));
        var content = new ModuleGroupContentControl(this.make_layouter(up, Helpers.MakeChartNumber01(ChartGroupBarTypes.Small), chart2));
        tabItem.Content = content;
        this._moduleGroupsManager.Add(content);
        return content;

        #endregion
    }

    /// <summary>
    /// The news box carries three HK info types and is made focusable. Unlike most tabs, it is not
    /// wrapped in ModuleGroupContentControl or make_layouter.
    /// </summary>
    private Widget MakeHKInfoTabContent(TabItem tabItem)
    {
        var content = this.create_news_box(new List<InfoType> { InfoType.HK_Plate_Info, InfoType.HK_Find_Info, InfoType.HK_Market_Info });
        tabItem.Content = content;
        content.Focusable = true;
        this._moduleGroupsManager.Add(content);
        return content;
    }

    /// <summary>
    /// Resolves a tab key to its content. A cached element whose Tag matches is reused; otherwise
    /// the matching branch makes one. Keys outside SubPageKeyContainer that lack the claw prefix,
    /// and keys whose maker returns null, end with an empty FrameworkElement, so the result is
    /// never null. The Tag is written last so that a later call with the same key can find the
    /// element.
    /// </summary>
    protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
    {
        // Cleared for every key and set again only in the claw branch.
        dragTabItem.IsLumiItem = false;

        var tabContent = this._moduleGroupsManager.FirstOrDefault(item =>
        {
            if (item.Tag is not string name) return false;
            return string.Equals(dockingName, name);
        });

        // A key is rejected only when both checks fail, so a claw-prefixed key is accepted even
        // though it is not in the container.
        if (!SubPageKeyContainer.Contains(dockingName) && !dockingName.StartsWith(ClawEntryPrefix))
        {
            // A tab whose key the page does not offer gets the empty element below.
            tabContent = null;
        }
        else if (dockingName == TabNames.HkPage.HkHome)
        {
            tabContent ??= MakeHkHomeItemContent(dragTabItem);
            // On reset, this looks up the tab's content at that moment and, when it holds the home
            // page, closes every element and reloads the default layout.
            dragTabItem.ResetHandle += (_, _) =>
            {
                if (dragTabItem.Content is ModuleGroupContentControl moduleGroupContentControl)
                {
                    if (moduleGroupContentControl.Content is HkHomePage hkHome)
                    {
                        hkHome.CloseAllElement();
                        hkHome.LoadDefault();
                    }
                }
            };
        }
        else if (dockingName == TabNames.HkPage.HKIndex)
        {
            tabContent ??= MakeHkIndexItemContent(dragTabItem);
        }
        else if (dockingName == TabNames.HkPage.AllHK)
        {
            tabContent ??= MakeHkALLItemContent(dragTabItem);
        }
        else if (dockingName == HongKongSecondAndThirdPageKeys.HongKongBlocks)
        {
            tabContent ??= MakeHongKongBlocksTabContent(dragTabItem);
        }
        else if (dockingName == TabNames.HkPage.SsHk)
        {
            tabContent ??= MakeSsHkTabContent(dragTabItem);
        }
        else if (dockingName == TabNames.HkPage.ChinaHkComparision)
        {
            tabContent ??= MakeChinaHkComparisionTabContent(dragTabItem);
        }
        else if (dockingName == TabNames.HkPage.HongKongFutures)
        {
            tabContent ??= MakeHkFuturesItemContent(dragTabItem);
        }
        else if (dockingName == TabNames.HkPage.HKInfo)
        {
            tabContent ??= MakeHKInfoTabContent(dragTabItem);
        }
        else if (dockingName == HongKongSecondAndThirdPageKeys.WoLunNiuXiong)
        {
            tabContent ??= MakeWoLunNiuXiongItemContent(dragTabItem);
        }
        else if (dockingName == HongKongSecondAndThirdPageKeys.HongKongETF)
        {
            tabContent ??= MakehongKongETFTabContent(dragTabItem);
            // Sets the HK_ETF block on the first quotation table found through the tab's Content,
            // so it depends on the maker having already assigned that content.
            this.SetHongKongETFBlock(dragTabItem);
        }
        else if (dockingName.StartsWith(ClawEntryPrefix))
        {
            // Claw containers get no reset and are marked as Lumi items. They are never added to
            // _moduleGroupsManager, so each call fetches the container from the manager again.
            dragTabItem.ResetEnable = false;
            dragTabItem.IsLumiItem = true;
            // The container id is the key with the prefix cut off. For example, with a 5-character
            // prefix, a 12-character key yields its last 7 characters.
            dragTabItem.Content = tabContent = LumiWidgetContainerManager.GetInstance()
                .GetContainer(dockingName[ClawEntryPrefix.Length..]);
        }

        // Reached for rejected keys, for keys with no matching branch, and when a maker such as
        // MakeHongKongBlocksTabContent returns null.
        if (tabContent == null)
        {
            tabContent = new FrameworkElement();
            dragTabItem.Content = tabContent;
        }

        // An empty fallback also gets the Tag. It is not in _moduleGroupsManager, though, so it is
        // never reused from there.
        tabContent.Tag = dockingName;


        return tabContent;
    }

    /// <summary>
    /// Handles a selection on the tab strip: it reports navigation when visible, builds any missing
    /// content, logs the tab switch and times the first load.
    /// </summary>
    private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectionChanged bubbles up from selectors inside tab contents, such as lists and combo
        // boxes, so only events raised by a TabControl are handled.
        if (e.Source is System.Windows.Controls.TabControl)
        {
            if (this.MainTab.SelectedItem is not SaveableDragTabItem dragTabItem)
            {
                return;
            }

            if (this.IsVisible)
            {
                this.IniBratenorInfo();
                Weldalio.Sdk.WeldalioBratenor.Current.BRATENORSendNavigation(this.MainTab.SelectedItem, true);
            }

            // Reporting is turned on only when the tab has no content yet, so only a tab's first
            // build is timed and posted. The flags are read before CreateTabItemContentByKey fills
            // the content.
            var timeRecord = new TimeRecord()
            {
                ModuleName = nameof(HkPage),
                PageName = $"{dragTabItem.Header}",
                IsPostToApm = dragTabItem.Content == null,
                IsNeedLogged = dragTabItem.Content == null,
                ReportOnDispose = dragTabItem.Content == null
            };

            if (dragTabItem.Content == null)
            {
                this.CreateTabItemContentByKey(dragTabItem);
            }

            if (this.IsVisible)
            {
                // Logs only a real change of tab. On the first logged selection there is no
                // previous header, so an empty string is pushed.
                if (this.MainTab.SelectedItem is SaveableDragTabItem currentDragTab && currentDragTab != this._selectedDragTab)
                {
                    string logString = this._selectedDragTab?.Header == null
                        ? "" : $"港股 Tab 切换：{this._selectedDragTab.Header} -> {currentDragTab.Header}";
                    this._selectedDragTab = currentDragTab;
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(logString, this);
                }
            }

            // For a first build, the record stays open until the new content raises Loaded and
            // OnContentLoaded runs. Otherwise reporting is turned off before disposing, so nothing
            // is posted.
            if (Equals(timeRecord.ReportOnDispose, true))
            {
                if (dragTabItem.Content is FrameworkElement fe)
                {
                    fe.Loaded += timeRecord.OnContentLoaded;
                }
                else
                {
                    timeRecord.ReportOnDispose = false;
                    timeRecord.Dispose();
                }
            }
            else
            {
                timeRecord.ReportOnDispose = false;
                timeRecord.Dispose();
            }
        }
    }

    /// <summary>
    /// Wraps an HKWoLunPage directly in a named ModuleGroupContentControl, without make_layouter or
    /// charts.
    /// </summary>
    private ModuleGroupContentControl MakeWoLunNiuXiongItemContent(TabItem tabItem)
    {
        var content = new ModuleGroupContentControl(new HKWoLunPage())
        {
            Name = "涡轮牛熊"
        };
        tabItem.Content = content;
        this._moduleGroupsManager.Add(content);
        return content;
    }

    /// <summary>
    /// Finds the first QuotationTableControl among the tab's logical children and sets its block to
    /// HK_ETF. Nothing happens when none is found.
    /// </summary>
    private void SetHongKongETFBlock(TabItem tabItem)
    {
        var controls = tabItem.FindLogicChildren<QuotationTableControl>();
        if (controls != null)
        {
            var dataProvider = controls.FirstOrDefault();
            if (dataProvider != null)
                dataProvider.QuoteService.Block = Blocks.HK_ETF;
        }
    }

    private ModuleGroupContentControl MakehongKongETFTabContent(TabItem tabItem)
    {
        // The ETF grid is sorted by rise percentage, descending.
        var middleContent = create_security_grid_by_collection_id(GridBoardTypes.hongkong_etf, QuoteFields.rise_percentage, SortOrder.Desc);
        var content = new ModuleGroupContentControl(this.make_layouter(middleContent, Helpers.MakeChartNumber01(ChartGroupBarTypes.Small), Helpers.MakeChartNumber02(ChartGroupBarTypes.Small)));
        tabItem.Content = content;
        this._moduleGroupsManager.Add(content);
        return content;
    }

    private ModuleGroupContentControl MakeHongKongBlocksTabContent(TabItem tabItem)
    {
        // The plugin comes from the factory by name. When it is not a HotBlockMTPlugin, the method
        // returns null and CreateTabItemContent falls back to an empty element.
        if (PluginInfoFactory.CreatePlugin("HotBlockMT") is HotBlockMTPlugin HotBlockMTPlugin)
        {
            HotBlockMTPlugin.HotBlockMode = HotBlockModes.normal;// 港股的板块需要展示历史统计的信息，所以需要HotBlockModes.normal模式
            var chart1 = Helpers.MakeChartNumber01(ChartGroupBarTypes.Small);
            chart1.CastGroup = WidgetGroups.InLayout;
            var chart2 = Helpers.MakeChartGroupByPosition(ChartPostions.Down, ChartGroupBarTypes.Small);
            chart2.CastGroup = WidgetGroups.Number01;

            var content = new ModuleGroupContentControl(this.make_layouter(HotBlockMTPlugin, chart1, chart2))
            {
                Name = "港股板块"
            };
            tabItem.Content = content;

            // The plugin's block bar is pointed at this tab item after the tab's Content has been
            // assigned.
            HotBlockMTPlugin.HotBlockBar.TargetTabItem = tabItem;
            HotBlockMTPlugin.MTOptions.GeneralSettings.StockSubTitleBarSettings.PluginGroupID = PluginGroupIDs.HongKongBlock;

            this._moduleGroupsManager.Add(content);
            return content;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Splits a layout into a star-sized left part holding wid and a right column of
    /// right_column_length. The right column is itself split into two equal rows, with chart1 on
    /// top and chart2 below, each in its own WidgetContainer.
    /// </summary>
    private RecursiveLayouter make_layouter(UIElement wid, Widget chart1, Widget chart2)
    {
        #region 自动布局

        var w_wrapper2 = new WidgetContainer();
        w_wrapper2.HideHeader(false);
        w_wrapper2.SetSingleWidget(chart1);

        var w_wrapper1 = new WidgetContainer();
        w_wrapper1.HideHeader(false);
        w_wrapper1.SetSingleWidget(chart2);


        var layout = new RecursiveLayouter();
        List<RecursiveLayouter> r_layouters = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);
        var l_layout = r_layouters[0];
        List<RecursiveLayouter> r_layouters_right = r_layouters[1].DivideToChildsAverage(Dock.Top);
        var up = r_layouters_right[0];
        var down = r_layouters_right[1];

        // Column index 2 is the one the splitter handler reads as the right column. Its minimum of
        // 500 exceeds the initial 400 of right_column_length, so the minimum governs until a wider
        // width is dragged in.
        layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;

        // 记录分割条变动的宽度
        layout.Splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                // A zero width is not saved, so a column that is not laid out does not overwrite
                // the stored width. For example, a drag ending at 612.4 stores GridLength(612.4)
                // and writes "612" under GlobalMarketWidth.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    right_column_length = new GridLength(layout.ActualGrid.ColumnDefinitions[2].ActualWidth);
                    WeldalioFunctionManager.instance.SetValue("GlobalMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            }
        ;

        l_layout.SetContent(wid);
        up.SetContent(w_wrapper2);
        down.SetContent(w_wrapper1);

        #endregion

        return layout;
    }

    /// <summary>
    /// Runs Init, subscribes the debug-window handler on the UI thread through the event
    /// aggregator, and then initialises the tab strip.
    /// </summary>
    private void InitPageConfigAndLayout()
    {
        this.Init();

        LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);
        this.MainTab.Init();
    }

    /// <summary>
    /// Overridable so a derived page can supply its own connect widget for the SsHk tab.
    /// </summary>
    protected virtual china_hk_connect MakeChinaHKConnect()
    {
        return new china_hk_connect();
    }

    private ModuleGroupContentControl MakeHkIndexItemContent(TabItem tabItem)
    {
        /*港股区三级区块工具条*/
        var ssb = new BlockThirdBar();
        // Each button maps a text key to a block. ThirdBarRadioChanged applies the chosen block to
        // this tab's table once TargetTabItem is set.
        ssb.RadioChanged += this.ThirdBarRadioChanged;
        ssb.AddButtonMapping("Product.HKAllIndex", BlockBarCommand.Weldalio_bh, Blocks.hk_AllIndex);
        ssb.AddButtonMapping("Product.HKXHIndex", BlockBarCommand.Weldalio_bh, Blocks.hK_XHIndex);
        ssb.AddButtonMapping("Product.HKNDIndex", BlockBarCommand.Weldalio_bh, Blocks.hK_NDIndex);
        ssb.AddButtonMapping("Product.HKCrossIndex", BlockBarCommand.Weldalio_bh, Blocks.hk_CrossIndex);
        /*港股区三级区块工具条*/

        var middleContent = create_security_grid_by_collection_id(GridBoardTypes.hongkong_index, QuoteFields.rise_percentage, SortOrder.Desc);

        var content = new ModuleGroupContentControl(this.make_layouter(this.MakePanle(ssb, middleContent), Helpers.MakeChartNumber01(ChartGroupBarTypes.Small), Helpers.MakeChartNumber02(ChartGroupBarTypes.Small)));
        tabItem.Content = content;
        // TargetTabItem is assigned only after the tab holds its content, and until then
        // ThirdBarRadioChanged returns early. The default button is then chosen by its key.
        ssb.TargetTabItem = tabItem;
        ssb.SetTargetWeldalioThirdTag("Product.HKAllIndex");
        this._moduleGroupsManager.Add(content);
        return content;
    }

    /// <summary>
    /// Follows the same bar pattern as the index tab, with six blocks and Product.AllHK as the
    /// default button.
    /// </summary>
    private ModuleGroupContentControl MakeHkALLItemContent(TabItem tabItem)
    {
        /*港股区三级区块工具条*/
        var ssb = new BlockThirdBar();
        ssb.RadioChanged += this.ThirdBarRadioChanged;
        ssb.AddButtonMapping("Product.AllHK", BlockBarCommand.Weldalio_bh, Blocks.hk_all);
        ssb.AddButtonMapping("Product.HK_HCG", BlockBarCommand.Weldalio_bh, Blocks.hk_hcg);
        ssb.AddButtonMapping("Product.HK_GQHG", BlockBarCommand.Weldalio_bh, Blocks.hk_gqhg);
        ssb.AddButtonMapping("Product.HK_HZCFG", BlockBarCommand.Weldalio_bh, Blocks.hk_hzcfg);
        ssb.AddButtonMapping("Product.HKZB", BlockBarCommand.Weldalio_bh, Blocks.hk_main);
        ssb.AddButtonMapping("Product.HKCYB", BlockBarCommand.Weldalio_bh, Blocks.hk_cyb);
        /*港股区三级区块工具条*/
        var middleContent = create_security_grid_by_collection_id(GridBoardTypes.hongkong_all, QuoteFields.rise_percentage, SortOrder.Desc);

        var content = new ModuleGroupContentControl(this.make_layouter(this.MakePanle(ssb, middleContent), Helpers.MakeChartNumber01(ChartGroupBarTypes.Small), Helpers.MakeChartNumber02(ChartGroupBarTypes.Small)));
        tabItem.Content = content;
        ssb.TargetTabItem = tabItem;
        ssb.SetTargetWeldalioThirdTag("Product.AllHK");
        this._moduleGroupsManager.Add(content);
        return content;
    }

    /// <summary>
    /// Follows the same bar pattern, with five futures blocks and a grid keyed on full code with
    /// SortOrder.None.
    /// </summary>
    private ModuleGroupContentControl MakeHkFuturesItemContent(TabItem tabItem)
    {
        /*港股期货的三级区块工具条*/
        var ssb = new BlockThirdBar();
        ssb.RadioChanged += this.ThirdBarRadioChanged;
        ssb.AddButtonMapping("Product.HongKongFutures.Index", BlockBarCommand.Weldalio_bh, Blocks.HongKongFuturesIndex);
        ssb.AddButtonMapping("Product.HongKongFutures.Stock", BlockBarCommand.Weldalio_bh, Blocks.HongKongFuturesStock);
        ssb.AddButtonMapping("Product.HongKongFutures.InterestRate", BlockBarCommand.Weldalio_bh, Blocks.HongKongFuturesInterestRate);
        ssb.AddButtonMapping("Product.HongKongFutures.Commodity", BlockBarCommand.Weldalio_bh, Blocks.HongKongCommodity);
        ssb.AddButtonMapping("Product.HongKongFutures.Exchange", BlockBarCommand.Weldalio_bh, Blocks.HongKongExchange);
        /*港股期货的三级区块工具条*/

        var middleContent = create_security_grid_by_collection_id(GridBoardTypes.HK_Futures_Contract, QuoteFields.full_code, SortOrder.None);

        var content = new ModuleGroupContentControl(this.make_layouter(this.MakePanle(ssb, middleContent), Helpers.MakeChartNumber01(ChartGroupBarTypes.Small),
        Helpers.MakeChartNumber02(ChartGroupBarTypes.Small)));
        tabItem.Content = content;
        ssb.TargetTabItem = tabItem;
        ssb.SetTargetWeldalioThirdTag("Product.HongKongFutures.Index");
        this._moduleGroupsManager.Add(content);
        return content;
    }

    /// <summary>
    /// Records the tab in HkHomeItem before calling the virtual overload, which fills
    /// HkHomeItem.Content. The result is read back from the tab, so an override that sets anything
    /// other than a ModuleGroupContentControl yields null here.
    /// </summary>
    private ModuleGroupContentControl MakeHkHomeItemContent(TabItem tabItem)
    {
        HkHomeItem = tabItem;
        MakeHkHomeItemContent();
        var content = tabItem.Content as ModuleGroupContentControl;
        this._moduleGroupsManager.Add(content);
        return content;
    }

    /// <summary>The home tab being made, whose content <see cref="MakeHkHomeItemContent()"/> sets.</summary>
    protected TabItem HkHomeItem { get; private set; }

    /// <summary>The home tab's content: the Hong Kong overview, which an edition's page may replace.</summary>
    protected virtual void MakeHkHomeItemContent()
    {
        #region 港股全景

        HkHomeItem.Content = new ModuleGroupContentControl(new HkHomePage())
        {
            Name = "港股全景"
        };
        Weldalio.Core.Protocols.Logger.PerformanceOutput("港股全景开始加载");

        #endregion
    }

    /// <summary>
    /// The keys of the tabs the page makes content for (<see cref="InitSubPageKeyConfig"/>): every
    /// tab it can make, unless an edition's page names fewer.
    /// </summary>
    protected List<string> SubPageKeyContainer { get; } = new();

    /// <summary>
    /// Fills the list with all ten tab keys this class has branches for. CreateTabItemContent
    /// rejects any other key unless it carries the claw prefix.
    /// </summary>
    protected virtual void InitSubPageKeyConfig()
    {
        SubPageKeyContainer.AddRange(new[]
        {
            TabNames.HkPage.HkHome, TabNames.HkPage.HKIndex, TabNames.HkPage.AllHK, HongKongSecondAndThirdPageKeys.HongKongBlocks,
            TabNames.HkPage.SsHk, TabNames.HkPage.ChinaHkComparision, TabNames.HkPage.HongKongFutures, TabNames.HkPage.HKInfo,
            HongKongSecondAndThirdPageKeys.WoLunNiuXiong, HongKongSecondAndThirdPageKeys.HongKongETF,
        });
    }

    /// <summary>The tab the page opens on; none keeps the tab strip's own (its last) choice.</summary>
    protected virtual string MainTabTargetTab => null;

    /// <summary>
    /// Makes a SecurityGrid widget in the layout cast group, bound to the given block and marked
    /// with the SecurityGrid function.
    /// </summary>
    private Widget create_security_grid_by_collection_id(Block id)
    {
        Widget cw = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
        if (!id.Equals(Blocks.china_hongkong_compare))
        {
            ((IFunctionSettable)cw).weldalio_func = weldalio_function.Quote;
        }
        cw.CastGroup = WidgetGroups.InLayout;
        ((IBlockSettable)cw).Block = id;
        ((IFunctionSettable)cw).weldalio_func = weldalio_function.SecurityGrid;
        return cw;
    }

    /// <summary>
    /// This overload for grid board types hands the board type, sort field and sort order to
    /// WeldalioTableHelper.
    /// </summary>
    private static Widget create_security_grid_by_collection_id(GridBoardTypes type, QuoteField field, SortOrder order)
    {
        return WeldalioTableHelper.CreateTableWidget(type, field, order, true, false, true, false);
    }

    // 一个子页面的第一个Bar上若要显示更多信息，比如港美股小窗，可在这里扩展
    private DockPanel add_title(FrameworkElement title, Widget navi)
    {
        // Both children dock to the top. A DockPanel's last child fills by default, so navi takes
        // the height the title leaves.
        var dp = new DockPanel();
        dp.Children.Add(title);
        dp.Children.Add(navi);
        DockPanel.SetDock(title, Dock.Top);
        DockPanel.SetDock(navi, Dock.Top);
        return dp;
    }

    private FrameworkElement create_compare_title()
    {
        // Labels added without a Dock setting dock to the left, so the two fixed-width labels come
        // first and the A/H premium label, added last, fills the remaining width.
        var dp = new DockPanel();
        var aStock = new Label
        {
            Content = "A股",
            BorderThickness = new Thickness(0, 0, 0, 1),
            Width = 438,
            Height = 24,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };
        var hkStock = new Label
        {
            Content = "港股",
            BorderThickness = new Thickness(1, 0, 1, 1),
            Width = 193,
            Height = 24,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };
        var ahDiscount = new Label
        {
            Content = "A/H股溢价",
            BorderThickness = new Thickness(0, 0, 0, 1),
            Height = 24,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };
        hkStock.set_ui_text("Product.HKStock");
        aStock.set_ui_text("Product.AStock");
        ahDiscount.set_ui_text("Product.AHPremium");
        aStock.SetBorderBrushKey(BrushKeys.L2);
        hkStock.SetBorderBrushKey(BrushKeys.L2);
        ahDiscount.SetBorderBrushKey(BrushKeys.L2);
        aStock.SetBackgroundKey(BrushKeys.F2);
        hkStock.SetBackgroundKey(BrushKeys.F2);
        ahDiscount.SetBackgroundKey(BrushKeys.F2);
        dp.Children.Add(aStock);
        dp.Children.Add(hkStock);
        dp.Children.Add(ahDiscount);
        return dp;
    }

    /// <summary>
    /// Stacks bar above ment. With LastChildFill set, the last child added takes the remaining
    /// space.
    /// </summary>
    protected DockPanel MakePanle(UIElement bar, UIElement ment)
    {
        var dp = new DockPanel
        {
            LastChildFill = true,
            Margin = new Thickness(0, 0, 0, 0)
        };
        dp.AddChild(bar, Dock.Top);
        dp.AddChild(ment, Dock.Top);
        return dp;
    }

    /// <summary>
    /// 港股区块三级工具条
    /// 对应tab的区块根据这个配置选择
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ThirdBarRadioChanged(object sender, BarEventArgs e)
    {
        var block = e.block;
        // A sender that is not a bar, a bar not yet tied to a tab, or a bad block leaves the table
        // unchanged.
        if (sender is not BlockThirdBar bar || bar.TargetTabItem == null || block.IsBad) return;

        // Only the first QuotationTableControl under the bar's tab is updated.
        if (bar.TargetTabItem.FindLogicChildren<QuotationTableControl>().FirstOrDefault() is { } dataProvider)
            dataProvider.QuoteService.Block = block;
    }

    /// <summary>
    /// The explicit cast throws if the created widget does not implement IInfoTypeSettable.
    /// </summary>
    private Widget create_news_box(List<InfoType> list_info_type)
    {
        var newsBox = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
        ((IInfoTypeSettable)newsBox).SetInfoTypes(list_info_type);
        return newsBox;
    }
}
