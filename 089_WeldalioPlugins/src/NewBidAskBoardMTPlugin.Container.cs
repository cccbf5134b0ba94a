/*
 * Builds the bid/ask board's container for the default layout and the analysis rows shown under
 * it. CreateDefaultLayout wraps the shared main_panel in a UserControl. It can also route price
 * clicks to a buy/sell selection event, and it attaches a drag behavior that sets drag flags on
 * both full-speed panes while a drag runs. OnItemSizeChanged hides trailing grid columns as the
 * plugin narrows. Three lazily built dictionaries hold the limit-up, limit-down and suspension
 * rows. StopBrand fills the suspension rows asynchronously and swaps the main stack panel between
 * suspension and limit-up rows when the state flips.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.LayoutManager.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.UI;
using Weldalio.Widgets;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.DataVisualization;
using Weldalio.UI.Controls;
using Button = System.Windows.Controls.Button;

using IQuickTipInterface = Weldalio.Widgets.BidAskBoard.IQuickTipInterface;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
namespace Weldalio.Plugins
{
    /// <summary>
    /// 新五档信息插件
    /// 
    /// 需求：个人资本要求 走势 开盘 盘口 的公用模块 因为涉及到订阅在不在的问题 所以臣工新的五档替换老的五档
    /// 修改原因： 新的五档需要处理 个人资本的模式 同时需要处理一般行情 与组合行情 和三个版本公用 所以进行插件的替换
    /// </summary>
    public partial class NewBidAskBoardMTPlugin : MTPluginBase<NewBidAskBoardMTOptions, NewBidAskBoardMTGeneralSettings, NewBidAskBoardMTSecureSettings>, ISecuritySettable, ITradeInterface,
        IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable, IFixedWidget, IMultiStockController,
        IDisposable, IMcpComponentInstance, IMcpGetDataInterface, IClawContext, IMcpCapabilityProvider
    {
        #region Selection

        #region 比较模式

        /// <summary>
        /// The sender is expected to be a Grid with at least six column definitions. The branch is
        /// chosen by the plugin's ActualWidth, not the grid's. Above 350 all six columns are
        /// star-sized, for 296 stars in all, so column 1 gets 64/296 of the width. Below 240,
        /// columns 4 and 5 are collapsed to zero pixels. From 240 to 350 inclusive only column 5 is
        /// collapsed, so at width 300 columns 0 to 4 share 232 stars.
        /// </summary>
        private void OnItemSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var tempGrid = sender as Grid;
            // A width of exactly 350 or exactly 240 falls through to the middle branch.
            if (ActualWidth > 350)
            {
                tempGrid!.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
                tempGrid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
                tempGrid.ColumnDefinitions[2].Width = new GridLength(68, GridUnitType.Star);
                tempGrid.ColumnDefinitions[3].Width = new GridLength(12, GridUnitType.Star);
                tempGrid.ColumnDefinitions[4].Width = new GridLength(64, GridUnitType.Star);
                tempGrid.ColumnDefinitions[5].Width = new GridLength(64, GridUnitType.Star);
            }
            else if (ActualWidth < 240)
            {
                tempGrid.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
                tempGrid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
                tempGrid.ColumnDefinitions[2].Width = new GridLength(68, GridUnitType.Star);
                tempGrid.ColumnDefinitions[3].Width = new GridLength(12, GridUnitType.Star);
                tempGrid.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Pixel);
                tempGrid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Pixel);
            }
            else
            {
                tempGrid.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
                tempGrid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
                tempGrid.ColumnDefinitions[2].Width = new GridLength(68, GridUnitType.Star);
                tempGrid.ColumnDefinitions[3].Width = new GridLength(12, GridUnitType.Star);
                tempGrid.ColumnDefinitions[4].Width = new GridLength(64, GridUnitType.Star);
                tempGrid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Pixel);
            }
        }
        #endregion
        #region 盘口标签内部环境

        /// <summary>
        /// A NaN width leaves the label's own width in place. Tag keeps the config on the label so
        /// later code can read it back. A tooltip is set only when is_show_tip is true and a
        /// tooltip exists; otherwise any earlier tooltip on the label is left as it was.
        /// </summary>
        private static void update_label_layout(Label new_label, LabelConfig label_config)
        {
            if (!double.IsNaN((double)label_config.Width))
            {
                new_label.Width = (double)label_config.Width;
            }
            new_label.SetFontSizeKey(label_config.FontSizeKey);
            new_label.Tag = label_config;
            if (label_config.is_show_tip)
            {
                if (label_config.tooltip != null)
                {
                    new_label.ToolTip = label_config.tooltip;
                }
            }
        }
        #endregion
        #region 创建盘口容器

        // 默认布局 基础版/高级版 通用布局
        private UserControl CreateDefaultLayout()
        {
            var panel = new UserControl
            {
                Content = main_panel
            };
            panel.SetDefaultFontConfig();
            // The price-click handler is attached only when this special config flag is on, and
            // the flag defaults to false.
            if (Helpers.GetSpecialConfig(Functions.MT50RelationBuyAndSale, false))
                panel.PreviewMouseDown += HandlePriceClicked;
            CreateBillboardSignBehavior(panel);
            return panel;
        }

        /// <summary>
        /// Hit-tests the press position, walks up to the nearest ListBoxItem and requires its Tag
        /// to be a QuoteField. That field is then raised as a buy/sell price selection, with this
        /// plugin as the sender. A failure at any step returns quietly, and the event is never
        /// marked handled, so normal click processing still runs.
        /// </summary>
        private void HandlePriceClicked(object sender, MouseButtonEventArgs e)
        {
            var page = sender as UserControl;
            if (page == null)
            {
                return;
            }

            var hitPoint = e.GetPosition(page);
            var clickedElement = page.InputHitTest(hitPoint) as DependencyObject;
            if (clickedElement == null)
            {
                return;
            }

            var item = Helpers.get_nearest_parent_with_type<System.Windows.Controls.ListBoxItem>(clickedElement);
            if (item == null)
            {
                return;
            }

            if (item.Tag is not QuoteField quoteField)
            {
                return;
            }

            VeldaFenManager.OnBuySalePriceSelected(this, new BuySaleParceSelectedEventArgs(quoteField));
        }

        private void CreateBillboardSignBehavior(UserControl page)
        {
            // The behavior is typed to ListBox containers and ListBoxItem entries, so only items
            // of those lists take part in drag-sorting.
            var dragbehavior = new Weldalio.CompositeControl.DragSignBehavior<System.Windows.Controls.ListBox, System.Windows.Controls.ListBoxItem>();

            dragbehavior.Attach(page);

            // The action record is sent only when the dragged item is a BidAskSignPanel. The
            // flags, popup closing and tip hiding happen for every drag, so no popup or tip stays
            // over content that is moving.
            dragbehavior.StartDragMoveAble += (item) =>
            {
                if (item is BidAskSignPanel)
                {
                    WeldalioBratenor.Current.SendActionInPage(
                        id: (int)BratenorActionPageIdEntry.BIDASK_PAGE,
                        op_type: BratenorInputDevice.Mouse,
                        input_type: BratenorUserInput.Normal,
                        burying_type: BratenorBurying.Default,
                        action_name: new string[] { "买卖盘口档位", "买卖拖动" });
                }
                _isDraging = true;
                this.fullSpeedAsk.IsDraging = true;
                this.fullSpeedBid.IsDraging = true;
                if (fullSpeedBid.BidAskPopup != null)//处理无码表的情况
                    fullSpeedBid.BidAskPopup.IsOpen = false;
                if (fullSpeedAsk.BidAskPopup != null)//处理无码表的情况
                    fullSpeedAsk.BidAskPopup.IsOpen = false;
                QuickTip.HideTip();
            };
            // Only the drag flags are reset here; popups closed at drag start are not reopened.
            dragbehavior.EndDragMoveAble += (item, _) =>
            {
                _isDraging = false;
                this.fullSpeedAsk.IsDraging = false;
                this.fullSpeedBid.IsDraging = false;
            };
        }

        #endregion
        #endregion

        /// <summary>
        /// Built once on first read and cached in _limitUpAnalysis. The three ControlAnalysis
        /// entries receive whatever _delegateInfo, _queue and _tip hold at that first read, and
        /// later reassignment of those fields is not seen by the cached entries. StopBrand adds the
        /// Values of this dictionary to the stack panel in its enumeration order.
        /// </summary>
        Dictionary<LimitAnalysisType, TradingAnalysis> LimitUpAnalysis
        {
            get
            {
                if (_limitUpAnalysis == null)
                {
                    _limitUpAnalysis = new Dictionary<LimitAnalysisType, TradingAnalysis>()
                    {
                         { LimitAnalysisType.LimitState, new TradingLimitAnalysis("", "")},
                         { LimitAnalysisType.LimitAnalysis, new TradingLimitAnalysis("·", "涨停分析：") { IconFlag = LimitStateType.LimitUpDown} },
                          { LimitAnalysisType.LimitBlockAmount, new TradingAnalysis("·", "当前封单金额：") { IconFlag = LimitStateType.LimitUpDown} },
                         { LimitAnalysisType.LimitTradingVolume, new TradingAnalysis("·", "封单占成交量：") },
                         { LimitAnalysisType.LimitTradingRatio, new TradingAnalysis("·", "封单占流通盘：") },
                         { LimitAnalysisType.LimitTradingAmount, new TradingAnalysis("·", "涨停板成交金额：") },
                         { LimitAnalysisType.LimitDelegateInfo, new ControlAnalysis(_delegateInfo) },
                        { LimitAnalysisType.LimitDelegateQueue, new ControlAnalysis(_queue) },
                        { LimitAnalysisType.LimitDelegateQueueTip, new ControlAnalysis(_tip) },
                    };
                }

                return _limitUpAnalysis;
            }
        }

        /// <summary>
        /// Holds five entries and, unlike the limit-up set, has no state row and no delegate
        /// controls.
        /// </summary>
        Dictionary<LimitAnalysisType, TradingAnalysis> LimitDownAnalysis
        {
            get
            {
                if (_limitDownAnalysis == null)
                {
                    _limitDownAnalysis = new Dictionary<LimitAnalysisType, TradingAnalysis>()
                    {
                         { LimitAnalysisType.LimitAnalysis, new TradingLimitAnalysis("·", "跌停分析：") { IconFlag = LimitStateType.LimitUpDown} },
                         { LimitAnalysisType.LimitBlockAmount, new TradingAnalysis("·", "当前封单金额：") { IconFlag = LimitStateType.LimitUpDown} },
                         { LimitAnalysisType.LimitTradingVolume, new TradingAnalysis("·", "封单占成交量：") },
                         { LimitAnalysisType.LimitTradingRatio, new TradingAnalysis("·", "封单占流通盘：") },
                         { LimitAnalysisType.LimitTradingAmount, new TradingAnalysis("·", "跌停板成交金额：") }
                    };
                }

                return _limitDownAnalysis;
            }
        }

        /// <summary>
        /// StopBrand writes the Content of both of these entries by key.
        /// </summary>
        Dictionary<LimitSuspenAnalysisType, TradingAnalysis> LimitSuspenAnalysis
        {
            get
            {
                if (_limitSuspenAnalysis == null)
                {
                    _limitSuspenAnalysis = new Dictionary<LimitSuspenAnalysisType, TradingAnalysis>()
                    {
                         { LimitSuspenAnalysisType.SuspenAnalysis, new TradingSuspenAnalysis("", "停牌分析：") { IconFlag = LimitStateType.LimitSuspension} },
                        { LimitSuspenAnalysisType.SuspenRestoreTime, new TradingSuspenAnalysis("", "预计复牌时间：")}
                    };
                }

                return _limitSuspenAnalysis;
            }
        }

        /// <summary>
        /// With isStop true, it requests the suspension reply for the current security and fills
        /// the two suspension rows. In every case, the visible row set is rebuilt only when the
        /// suspension state actually changes. Calling with isStop false skips the request and
        /// switches back to the limit-up rows.
        /// </summary>
        private async System.Threading.Tasks.Task StopBrand(bool isStop = true, bool requestAgain = true)
        {
            if (isStop)
            {
                // Snapshot used to detect a security switch during the await. For example, if the
                // user moves from stock A to stock B while A's reply is pending, Security no
                // longer equals A, and the method returns before writing A's data. That return
                // also skips the panel switch below.
                var curSecurity = Security;
                bool result = await RequestSuspensionReply(Security, requestAgain);
                if (!Security.Equals(curSecurity))
                {
                    return;
                }

                // Not awaited: the content update is queued on the UI thread while the method goes
                // on to the state check.
                this.Dispatcher.BeginInvoke(() =>
                {
                    if (result)
                    {
                        // A missing reason or restore time is shown as "--", as is a failed
                        // request.
                        LimitSuspenAnalysis[LimitSuspenAnalysisType.SuspenAnalysis].Content = _suspensionReplyData.Reason ?? "--";
                        LimitSuspenAnalysis[LimitSuspenAnalysisType.SuspenRestoreTime].Content = _suspensionReplyData.ReplayTime ?? "--";
                    }
                    else
                    {
                        LimitSuspenAnalysis[LimitSuspenAnalysisType.SuspenAnalysis].Content = "--";
                        LimitSuspenAnalysis[LimitSuspenAnalysisType.SuspenRestoreTime].Content = "--";
                    }
                });

            }

            // Repeated calls with the same isStop still run the request above but do not rebuild
            // the panel.
            if (_stopBrand != isStop)
            {
                _stopBrand = isStop;
                await Dispatcher.BeginInvoke(() =>
                {
                    if (_mainStackPanel == null)
                        return;

                    // BeginInit and EndInit bracket the clear-and-refill so the panel's children
                    // are changed as one batch.
                    _mainStackPanel.BeginInit();
                    if (_stopBrand)
                    {
                        _mainStackPanel.Children.Clear();
                        foreach (var item in LimitSuspenAnalysis.Values)
                            _mainStackPanel.Children.Add(item.Panel);
                    }
                    else
                    {
                        _mainStackPanel.Children.Clear();
                        foreach (var item in LimitUpAnalysis.Values)
                            _mainStackPanel.Children.Add(item.Panel);
                    }
                    _mainStackPanel.EndInit();

                    // The two shrink labels are collected once, on the first switch, and reused
                    // afterwards.
                    if (_shrinkLabels.Count == 0)
                    {
                        _shrinkLabels.Add(Shrink_LeftImage);
                        _shrinkLabels.Add(ask_LeftImage);
                    }

                    // Resource key for the tooltip, chosen by the new state and applied to both
                    // shrink labels.
                    var text = _stopBrand ? "Product.stopBrandAnalysis" : "Product.limitUpAnalyse";
                    foreach (var label in _shrinkLabels)
                    {
#pragma warning disable VSTHRD110 // 观察异步方法调用的结果
                        label.set_text_tooltip(text);
#pragma warning restore VSTHRD110 // 观察异步方法调用的结果
                    }
                });

            }
        }
    }

}
