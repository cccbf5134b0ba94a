/*
 * Shows smart stock-picking results in a quotation table, with a message overlay and a loading
 * overlay stacked in the same grid cell. Outside code wires ReloadedType, LoadingStart and
 * SetSecurities as event handlers, and each reads its payload from the sender argument rather than
 * from the EventArgs. LoadingStart and SetSecurities switch the overlays and the table's
 * visibility on the UI thread. Both ReloadedType and SetSecurities read the shared
 * SmartStockPickVM.CurIntance. Focus changes raised by the table's view model are passed on
 * through FocusSecurityChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class SmartStockResultGrid : UserControl
    {
        #region csType

        /// <summary>
        /// Built in CreateSelectedGrid during construction, and used by every public handler
        /// afterwards.
        /// </summary>
        private QuotationTableControl _resultGrid;
        private readonly bool _isSupportHeadsetting;
        private bool _isSupportSortSetting;
        /// <summary>
        /// Given to the view model as its header scheme, and passed again on every ReloadedType
        /// call.
        /// </summary>
        private TableGridIdentity _headersSchemeIdentity;

        #endregion

        #region public field

        public IWeldalioContext context => WeldalioContextHelper.WeldalioContext;
        /// <summary>
        /// Resolved again on each access, and null whenever context is null.
        /// </summary>
        public IApmCenter apmCenter => context?.GetInterface<IApmCenter>();

        /// <summary>
        /// 智能选股
        /// </summary>
        public Block _block = new Block(-9, "智能选股");

        /// <summary>
        /// Passed as the last argument of every ReloadedType call to the table.
        /// </summary>
        private readonly string _strategyStr = "strategy";

        /// <summary>
        /// Message overlay, hidden until loading is reported without a bool sender, the table is
        /// hidden, or a result set comes back empty.
        /// </summary>
        private readonly tipmodule _tip = new tipmodule() { Visibility = Visibility.Hidden };

        private readonly LoadingTip loading_tip = new LoadingTip { Visibility = Visibility.Hidden, Width = 200, Height = 100 };



        #endregion

        #region ctor

        /// <summary>
        /// The flags must be assigned before CreateSelectedGrid runs, because it reads them to
        /// configure sorting and the header menu.
        /// </summary>
        public SmartStockResultGrid(TableGridIdentity identity,bool isSupportHeadsetting = false,bool isSupportSortSetting = false)
        {
            _headersSchemeIdentity = identity;
            _isSupportHeadsetting = isSupportHeadsetting;
            _isSupportSortSetting = isSupportSortSetting;
            Content = CreateSelectedGrid(_block);
            DataContext = SmartStockPickVM.CurIntance;
        }

        #endregion

        #region public method

        // ReSharper disable once EventNeverSubscribedTo.Global
        public event Action<object, Security> FocusSecurityChanged;
        #endregion
        #region private method
        /// <summary>
        /// Builds a one-row, one-column grid whose star-height row lets all three children fill the
        /// same cell, and wraps it in a border with only a top line. The block argument becomes the
        /// table's initial block.
        /// </summary>
        private Border CreateSelectedGrid(Block id)
        {
            var grid = new Grid();
            grid.set_grid_column_row(1, 1);
            grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);

            var border = new Border()
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
            };
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L2);
            border.Child = grid;

            _resultGrid = WeldalioTableControlFactory.CreateQuotationTableControl();

            _resultGrid.Margin = new Thickness(0);
            _resultGrid.Name = "智能诊股";
            var viewModel = new QuotationTableViewModel();

            // The scrolling and trend-window options are copied from the global configuration
            // once, at construction.
            viewModel.InteractionProperties.ScrollWholePage = SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.Page;
            viewModel.InteractionProperties.ScrollLoop = SystemConfig.Instance.BaseSet.LoopPage;
            viewModel.InteractionProperties.IsShowTrendWindow = SystemConfig.Instance.BaseSet.IsShowTrendWindow;
            viewModel.InteractionProperties.IsDefaultGetFocus = false;
            viewModel.ConfigurationProperties.HeaderSchemeIdentity = _headersSchemeIdentity;
            // Initial sort is descending by rise percentage.
            viewModel.ConfigurationProperties.SortField = QuoteFields.rise_percentage;
            viewModel.ConfigurationProperties.SortOrder = Weldalio.Core.SortOrder.Descending;
            viewModel.ConfigurationProperties.EnableHeaderMenu = true;
            viewModel.ConfigurationProperties.Block = id;
            if (_isSupportSortSetting) { viewModel.StyleProperties.SortHeaderStyle = SortHeaderStyle.Click; }
            viewModel.ConfigurationProperties.EnableHeaderSwitch = true;
            viewModel.ConfigurationProperties.EnableHeaderMenu = _isSupportHeadsetting;
            viewModel.FocusSecurityChanged += HandleFocusSecurityChanged;
            _resultGrid.DataContext = viewModel;
            // Children added later are drawn on top, so the loading overlay covers the table, and
            // the table covers the message overlay.
            grid.Children.Add(_tip);
            grid.Children.Add(_resultGrid);
            grid.Children.Add(loading_tip);
            Grid.SetRow(_tip, 0);
            Grid.SetRow(_resultGrid, 0);
            Grid.SetRow(loading_tip, 0);

            return border;
        }


        #endregion

        #region event handle


        /// <summary>
        /// The null-conditional call lets the event fire safely with no subscribers.
        /// </summary>
        private void HandleFocusSecurityChanged(object sender, Security focusSecurity)
        {
            FocusSecurityChanged?.Invoke(sender, focusSecurity);
        }

        #endregion

        #region public

        /// <summary>
        /// Only an IDDtos array sent as sender triggers a reload; anything else is ignored. The
        /// stored block comes from the first checked strategy, or is null when none is checked.
        /// </summary>
        public void ReloadedType(object sender, EventArgs e)
        {
            var stockGroups = sender as IDDtos[];
            if (stockGroups != null)
            {
                var stockGroup = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
                _resultGrid.SotreBlock = stockGroup != null ? new Block(stockGroup.BlockId, stockGroup.BlockName) : null; ;
                _resultGrid.ReloadedType(_headersSchemeIdentity, stockGroups,  _strategyStr);

            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the switch synchronously on the UI thread. Any bool sender, true
        /// or false, counts as a loading signal: the spinner shows only while the table is visible,
        /// otherwise the message overlay shows.
        /// </summary>
        public void LoadingStart(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                if (sender is bool b)
                {
                    if (_resultGrid.Visibility == Visibility.Visible)
                    {
                        _tip.Visibility = Visibility.Hidden;
                        loading_tip.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _tip.Visibility = Visibility.Visible;
                        loading_tip.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    _tip.Visibility = Visibility.Visible;
                    loading_tip.Visibility = Visibility.Hidden;
                }
            });
        }

        /// <summary>
        /// Senders that are not a List of Security are ignored. An empty list hides the table and
        /// picks a message. If the search box is visible or the search text is empty, the
        /// my-strategy page gets the ask message and other pages get the indicator message. A
        /// non-empty search with the box hidden always gets the indicator message.
        /// </summary>
        public void SetSecurities(object sender, EventArgs e)
        {
            if (sender is List<Security> securities)
            {
                try
                {
                    Dispatcher.Invoke(() =>
                    {
                        loading_tip.Visibility = Visibility.Hidden;
                        if (securities.Count <= 0)
                        {
                            _resultGrid.Visibility = Visibility.Hidden;
                            if (SmartStockPickVM.CurIntance.SearchTxbVisibility || string.IsNullOrEmpty(SmartStockPickVM.CurIntance.SearchContent))
                            {
                                if (SmartStockPickVM.CurIntance.CurPageIsMyStrategy)
                                {
                                    //暂无数据
                                    _tip.show_ask_result();
                                }
                                else
                                {
                                    //暂无结果
                                    _tip.show_indicator_result();
                                }
                            }
                            else
                            {
                                //暂无结果
                                _tip.show_indicator_result();
                            }
                        }
                        else
                        {
                            _resultGrid.Visibility = Visibility.Visible;
                            _tip.Visibility = Visibility.Hidden;
                        }
                        // Assigned even for an empty list, which clears the table. The new list is
                        // a copy, so later changes to the caller's list do not reach the table.
                        _resultGrid.LocalSecurities = new List<Security>(securities.ToArray());
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions thrown inside the dispatched block come back through
                    // Dispatcher.Invoke and are reported here instead of reaching the event
                    // source.
                    apmCenter.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", nameof(SetSecurities), "策略报价表设置股票", ex);
                }
            }
        }
        #endregion
    }
}
