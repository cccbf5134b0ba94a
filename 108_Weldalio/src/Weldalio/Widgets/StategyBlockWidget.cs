/*
 * Builds a two-column smart stock-picking panel: a 272-pixel strategy bar on the left, and on the
 * right either a block-strategy view (input row, result info row, result grid) or a local-strategy
 * widget created on first use. Most state lives in the shared SmartStockPickVM.CurIntance
 * singleton, which the constructor points at this widget's table identity and whose events
 * InitGrid wires to the three views. StartDataFeed chooses which strategy to check and refresh,
 * and StopDataFeed records the checked block id so the next start can restore it. On becoming
 * visible, auto-refresh is resynced with the block's lock state, and focus-security changes from
 * the result grid are raised again from this widget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Core.Interfaces;
using Weldalio.Table;
using Weldalio.UI.Controls;
using Weldalio.Api.Quotes;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Biz.MainMarket;
using System.Windows.Media.Effects;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 智能选股块策略
    /// </summary>
    public class StategyBlockWidget : Widget, IWeekEventLanguage, INewStrategySettable, IClawContext
    {
        /// <summary>
        /// 请求数据
        /// </summary>
        private Weldalio.Table.TableGridIdentity _identity;
        #region 选股结果容器
        public enum StratrgyType
        {
            Block, 
            Local,
        }

        /// <summary>
        /// The three views of MiddleGrid, created and subscribed to the view model in InitGrid.
        /// </summary>
        private SmartStockInputDataView _myStrategyInputData;
        private WencaiResultInfoView _myStrategyWencaiResultInfo;
        private SmartStockResultGrid _myStrategyResult;

        /// <summary>
        /// Block id recorded by StopDataFeed; 0 means nothing was recorded, so StartDataFeed falls
        /// back to the first strategy.
        /// </summary>
        private int _curBlockId;
        #endregion 选股结果容器
        #region 属性

        private SmartStockMyStrategy _smartStockPick { get; set; }
        private System.Windows.UIElement LocalStrategyWidget { get; set; }
        /// <summary>
        /// Reports true on read; the setter keeps no value.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }

            set
            {
            }
        }
        /// <summary>
        /// Pending strategy text set through SetNewStrategyBtnMsg; it is used once, either in
        /// StartDataFeed or when the strategy pane loads, then cleared so the new strategy is not
        /// built twice.
        /// </summary>
        private string _addNewStrategy;
        public string SetNewStrategyBtnMsg
        {
            set
            {
                _addNewStrategy = value;
            }
        }
        #endregion
        #region widget
        /// <summary>
        /// Marks this page active, checks one strategy, starts the view model feed, then handles
        /// any pending new-strategy text.
        /// </summary>
        public override void StartDataFeed()
        {
            ischeck = true;
            SmartStockPickVM.CurIntance.CurPageIsMyStrategy = true;

            //默认加载第一个策略
            if (SmartStockPickVM.CurIntance.SmartStockStrategyList?.Count > 0)
            {
                SmartStockStrategyItemModel item;
                // Example: if the last stop recorded block 12 and the list still holds it, that
                // item is checked and refreshed only when its IsAutoRefresh is set; if block 12 is
                // gone, the first item is used under the same rule.
                if (_curBlockId != 0)
                {
                    item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.BlockId == _curBlockId);
                    if (item != null)
                    {
                        item.IsChecked = true;
                        if (item.IsAutoRefresh)
                        {
                            SmartStockPickVM.CurIntance.StrategyChanged(item);
                        }

                    }
                    else
                    {
                        item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault();
                        item.IsChecked = true;
                        if (item.IsAutoRefresh)
                        {
                            SmartStockPickVM.CurIntance.StrategyChanged(item);
                        }
                    }
                }
                else
                {
                    // With no recorded id the first strategy is refreshed whether or not
                    // IsAutoRefresh is set.
                    item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault();
                    item.IsChecked = true;
                    SmartStockPickVM.CurIntance.StrategyChanged(item);
                }
              
            }
            else
            {
                // An empty or null strategy list still notifies the view model, with an empty
                // strategy.
                SmartStockPickVM.CurIntance.StrategyChanged(string.Empty);
            }
            SmartStockPickVM.CurIntance.StartDataFeed();
            if (!string.IsNullOrEmpty(_addNewStrategy))
            {
                // If the strategy pane does not exist yet, the text stays pending for the Loaded
                // handler in CreateWidgetContent.
                if (_smartStockPick != null)
                {
                    SmartStockPickVM.CurIntance.NewBuildStrategy(_addNewStrategy);
                    _smartStockPick.Newbtn_Click(null, null);
                    _addNewStrategy = string.Empty;
                }
            }
        }

        /// <summary>
        /// Stops the view model feed and, once per start, records which strategy was checked.
        /// </summary>
        public override void StopDataFeed()
        {
            SmartStockPickVM.CurIntance.StopDataFeed();
            // ischeck makes a second stop without a start skip the recording step.
            if (ischeck)
            {
                ischeck = false;
                var item = SmartStockPickVM.CurIntance.SmartStockStrategyList?.FirstOrDefault(p => p.IsChecked == true);
                if (item != null)
                {
                    // A newly built strategy is unchecked here, though its BlockId is still
                    // recorded below.
                    if (item.IsNewBuild)
                    {
                        item.IsChecked = false;
                    }
                    _curBlockId = item.BlockId;
                }
            }
        }

        #endregion widget
        /// <summary>
        /// 语言切换
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            SmartStockPickVM.CurIntance.LanguageChangedEvent(managerType, sender, e);
            return true;
        }

        /// <summary>
        /// Only Shanghai/Shenzhen markets restart the feed; any other market leaves it running as
        /// it is.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (MainMarketDomain.IsShanghaiShenZhen(market))
            {
                RestartDataFeed();
            }
        }
        public IWeldalioContext WeldalioContext { get; set; } = WeldalioContextHelper.WeldalioContext;

        /// <summary>
        /// The identity is stored before CreateDefaultLayout because InitGrid passes it to the
        /// result grid.
        /// </summary>
        public StategyBlockWidget(Weldalio.Table.TableGridIdentity identity)
        {
            this._identity = identity;
            SmartStockPickVM.CurIntance.Identity = _identity;
            SmartStockPickVM.CurIntance.CurPageIsMyStrategy = true;
            this.Child = CreateDefaultLayout();
            this.IsVisibleChanged += StategyBlockWidget_IsVisibleChanged;
        }

        /// <summary>
        /// On becoming visible, the checked strategy's block is looked up and the auto-refresh
        /// flags on both the view model and the item are made to match it; hiding does nothing.
        /// </summary>
        private void StategyBlockWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && SmartStockPickVM.CurIntance.SmartStockStrategyList != null)
            {
                //获取此时展示的策略
                var item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.IsChecked == true);
                if (item != null)
                {
                    var block = WeldalioContext.UserBusiness.StrategyBlockManager.GetStrategyBlock(new Core.Block(item.BlockId));
                    if (block == null) return;
                    // An unlocked block means auto-refresh on. Example: a block with IsLocked true
                    // sets AutoRefresh and item.IsAutoRefresh to false, and each is written only
                    // if it differs.
                    if (!block.IsLocked != SmartStockPickVM.CurIntance.AutoRefresh)
                    {
                        SmartStockPickVM.CurIntance.AutoRefresh = !block.IsLocked;
                    }
                    if (!block.IsLocked != item.IsAutoRefresh)
                    {
                        item.IsAutoRefresh = !block.IsLocked;
                    }
                }
            }
        }
        #region 添加模块
        public UserControl CreateDefaultLayout()
        {
            UserControl page = new UserControl();
            page.SetResourceReference(Control.FontWeightProperty, FontKeys.FontWeight);
            page.SetFontSizeKey(FontKeys.Normal);
            page.SetForegroundKey(BrushKeys.C2);
            CreateWidgetContent(page);
            return page;
        }

        /// <summary>
        /// Binds the label content to a dynamic resource key; for a null or empty key the label is
        /// left untouched and false is returned.
        /// </summary>
        public static bool set_ui_text(Label tb , string key)
        {
            if(String.IsNullOrEmpty(key) == false)
            {
                tb.SetResourceReference(ContentControl.ContentProperty , key);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True between a StartDataFeed and the next StopDataFeed.
        /// </summary>
        private bool ischeck = false;
        /// <summary>
        /// Outer grid: column 0 holds the strategy bar, column 1 is shared by MiddleGrid and the
        /// local-strategy widget, which are shown one at a time.
        /// </summary>
        private Grid grid = new Grid();

        /// <summary>
        /// Lays out the strategy bar in the outer grid and then builds the right-hand column
        /// through InitGrid.
        /// </summary>
        private void CreateWidgetContent(UserControl page)
        {
            DockPanel panel = new DockPanel();
            var tbk = new Label()
            {
                Padding = new Thickness(6, 0, 0, 0),
                Height = 25,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center
            };

            set_ui_text(tbk, "Iwencai_selected_securites_Widget.IntelligentChoseStock");
            tbk.SetBackgroundKey(BrushKeys.F3);
            DockPanel.SetDock(tbk, Dock.Top);
            DockPanel.SetDock(grid, Dock.Top);
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(272, GridUnitType.Pixel) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            _smartStockPick = new SmartStockMyStrategy();
            Border border = new Border();
            border.SetBorderBrushKey("Brush.L1");
            border.BorderThickness = new Thickness(0, 0, 1, 0);
            BlockStrategyBarContainer blockStrategyContainer = new BlockStrategyBarContainer(_smartStockPick);
            blockStrategyContainer.StrategyTypeChanged = BarContainer_StrategyTypeChanged;
            border.Child = blockStrategyContainer;
            grid.Children.Add(border);
            panel.Children.Add(grid);
            // Covers text set before the pane has loaded, when StartDataFeed could not yet use it.
            _smartStockPick.Loaded += (s, e) =>
            {
                if (!string.IsNullOrEmpty(_addNewStrategy))
                {
                    if (_smartStockPick != null)
                    {
                        SmartStockPickVM.CurIntance.NewBuildStrategy(_addNewStrategy);
                        _smartStockPick.Newbtn_Click(null, null);
                        _addNewStrategy = string.Empty;
                    }
                }
            };
            _smartStockPick.TipTbk.Visibility = Visibility.Collapsed;

            // Runs after the outer grid has its columns so MiddleGrid can be placed in column 1.
            InitGrid();
            page.Content = panel;

        }

        /// <summary>
        /// The Block type shows MiddleGrid; any other type hides it and shows the local-strategy
        /// widget.
        /// </summary>
        private void BarContainer_StrategyTypeChanged(object sender, Weldalio.Sdk.StratrgyType type)
        {
            if (type == Weldalio.Sdk.StratrgyType.Block)
            {
                MiddleGrid.Visibility = Visibility.Visible;
                if (LocalStrategyWidget != null)
                {
                    LocalStrategyWidget.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (LocalStrategyWidget == null)
                {
                    // Created on the first switch away from Block and kept in column 1; later
                    // switches only toggle visibility.
                    LocalStrategyWidget = ModuleHost.CreateWidget(WidgetKeys.LocalStrategyGrid);
                    grid.Children.Add(LocalStrategyWidget);
                    Grid.SetColumn(LocalStrategyWidget, 1);
                }
                MiddleGrid.Visibility = Visibility.Collapsed;
                LocalStrategyWidget.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 内层数据框架
        /// </summary>
        private Grid MiddleGrid { get; } = new Grid();
        private void InitGrid()
        {
            // Two fixed 50-pixel rows for the input and info views; the star row gives the result
            // grid all remaining height.
            MiddleGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Pixel) });
            MiddleGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Pixel) });
            MiddleGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(700, GridUnitType.Star) });

            grid.Children.Add(MiddleGrid);
            Grid.SetColumn(MiddleGrid, 1);

            _myStrategyInputData = new SmartStockInputDataView() { AdornerElement = MiddleGrid };
            _myStrategyWencaiResultInfo = new WencaiResultInfoView();
            _myStrategyResult = new SmartStockResultGrid(_identity, true);
            // Lets the result grid's focus changes reach this widget's FocusSecurityChanged event.
            _myStrategyResult.FocusSecurityChanged += this.HandleFocusSecurityChanged;

            // From here on the view model drives the views through these events rather than
            // through direct calls.
            SmartStockPickVM.CurIntance.UpdateMyStrategySelectedEvent += _myStrategyInputData.UpdateSelected;
            SmartStockPickVM.CurIntance.HotRecommendShow += _myStrategyWencaiResultInfo.HotRecommendShowHandle;



            SmartStockPickVM.CurIntance.UpdateMyStrategySecuritiesEvent += _myStrategyResult.SetSecurities;
            SmartStockPickVM.CurIntance.MyStrategyResetSearchContentEvent += _myStrategyInputData.ResetSearchContent;

            SmartStockPickVM.CurIntance.MyStrategyClearSearchEvent += _myStrategyInputData.ClearSearch;

            SmartStockPickVM.CurIntance.MyStrategyNewBuildEvent += _myStrategyInputData.EditBtn_Click;
            SmartStockPickVM.CurIntance.UpdateMyStrategyRelatedQuotationEvent += _myStrategyResult.ReloadedType;
            SmartStockPickVM.CurIntance.MystrategyLoadingStartEvent += _myStrategyResult.LoadingStart;


            SmartStockPickVM.CurIntance.MyStrategySaveEvent += _myStrategyInputData.StrategySaveBtn_Click;

            SmartStockPickVM.CurIntance.MystrategySearchNullEvent += _myStrategyWencaiResultInfo.ResultIsNull;
            SmartStockPickVM.CurIntance.MystrategyCountUpdateEvent += _myStrategyWencaiResultInfo.MystrategyCountUpdate;
            // Count updates go to both the info view and the input view.
            SmartStockPickVM.CurIntance.MystrategyCountUpdateEvent += _myStrategyInputData.MystrategyCountUpdate;

            MiddleGrid.Children.Add(_myStrategyInputData);

            MiddleGrid.Children.Add(_myStrategyWencaiResultInfo);
            MiddleGrid.Children.Add(_myStrategyResult);
            Grid.SetRow(_myStrategyInputData, 0);
            Grid.SetRow(_myStrategyWencaiResultInfo, 1);
            Grid.SetRow(_myStrategyResult, 2);

        }
        #endregion 添加模块



        public void HandleFocusSecurityChanged(object sender, Security focusSecurity)
        {
            this.FocusSecurityChanged?.Invoke(sender, focusSecurity);
        }



        public event Action<object, Security> FocusSecurityChanged;
        /// <summary>
        /// Completes at once with a fixed context naming the component.
        /// </summary>
        public async Task<Dictionary<string,object>> GetPluginContext()
        {
            return new Dictionary<string,object>{{ "ComponentName","策略回测"}};
        }     
    }
}
