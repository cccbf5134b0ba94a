/*
 * Manages the filters behind a securities grid's column headers: per-column range conditions,
 * combined into one text query for the WenCai service, and a market filter on the code column.
 * GetSecuritys stores the full list and returns it filtered by the selected markets and by the set
 * of securities the last query returned. Popups edit the filters; OK, Reset and adding or removing
 * a condition change the state and then call UpdateSecurityList so the grid asks for its list
 * again and passes back through GetSecuritys. Header toggle buttons are shown and tracked in
 * _listFilterBtn only while their column has an active filter.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets.LineUp
{
    class HeaderFilterManager : IGridHeaderFilterManager
    {
        private GridHeaderFilterWindow _gridWeldalioWindow = null;
        private WeldalioPopUp _gridMarketFilterWindow = null;
        private GridCodeFilterView _gridCodeFilterView = null;
        /// <summary>
        /// Passed with each query to the WenCai service.
        /// </summary>
        private const int MAXSECURITYNUM = 6000;
        /// <summary>
        /// Selection state and per-market counts shared with the market popup, the histogram and
        /// FilterSecurities; IsSelected true for all markets means no market filtering.
        /// </summary>
        private Dictionary<FilterMarketType, BarChartBase> _marketData = new Dictionary<FilterMarketType, BarChartBase>()
        {
            { FilterMarketType.MarketSH, new BarChartMarketSH(){Amount = 0,IsSelected =true} },
            { FilterMarketType.MarketSZ, new BarChartMarketSZ() { Amount =0,IsSelected =true} },
            { FilterMarketType.MarketCYB, new BarChartMarketCYB() { Amount = 0 ,IsSelected=true} },
            { FilterMarketType.MarketKCB, new BarChartMarketKCB() { Amount = 0 ,IsSelected = true} },
            { FilterMarketType.MarketBJ, new BarChartMarketBJ() { Amount = 0 ,IsSelected = true} },
        };
        private MutilMarketFilter _marketFilteViewModel;
        private List<ToggleButton> _listFilterBtn = new List<ToggleButton>();

        private ToggleButton _currentFilterBtn { get; set; }
        /// <summary>
        /// True when at least one market is deselected.
        /// </summary>
        private bool _isEnableMarketFilter => _marketData.All(iter => iter.Value.IsSelected) == false;

        public Field CurrentField
        {
            get
            {
                return _currentField;
            }
            set
            {
                _currentField = value;

                // Each new field refreshes the condition view model; the numbers are passed as
                // they stand.
                _mutilFilterViewModel?.UpdataFilterCondition(_currentField, 210, 30, false);
            }
        }

        /// <summary>
        /// A filter is active when at least one column has a non-null range condition.
        /// </summary>
        private bool _isEnableFilter => GetCondition().Count != 0;

        private IGridManagerFunc _gridHeaderManager { get; set; }
        private IGridSummaryRowData _gridSummaryRowData { get; set; }

        /// <summary>
        /// Securities returned by the last query; FilterSecurities keeps only those in it while a
        /// condition is active.
        /// </summary>
        private ConcurrentBag <Security> _wcSecurityList = new ConcurrentBag<Security>();
        private ISecuritiesGridToHeader _securitiesGridToHeader;
        private MutilConditionFilter _mutilFilterViewModel;
        private Field _currentField;
        private List<Security> _sourceSecurities;
        /// <summary>
        /// Bumped by each query so a reply that arrives after a newer request started is dropped.
        /// </summary>
        private int _requestVersion;
        public HeaderFilterManager(IGridSummaryRowData gridSummaryRowData, ISecuritiesGridToHeader securitiesGridToHeader, IGridManagerFunc gridManagerFunc)
        {
            _securitiesGridToHeader = securitiesGridToHeader;
            _gridHeaderManager = gridManagerFunc;
            _gridSummaryRowData = gridSummaryRowData;
            _mutilFilterViewModel = new MutilConditionFilter(gridSummaryRowData);
            _marketFilteViewModel = new MutilMarketFilter();
        }

        /// <summary>
        /// With conditions left the query is resent; with none the grid simply reloads.
        /// </summary>
        public void CancelFilter()
        {
            if (_isEnableFilter)
            {
                FilterRequestAsync();
            }
            else
            {
                UpdateSecurityList();
            }
        }

        /// <summary>
        /// async void: callers cannot await the query and its exceptions are not returned to them.
        /// </summary>
        public async void FilterRequestAsync()
        {
            await RequestSecuritesAsync(GetMutilCondition());
        }

        public void AddFilterCondition(Field field,GridRangeDataModel gridFilterData)
        {
            if (field == null)
            {
                return;
            }
            _mutilFilterViewModel.AddFilterCondition(field, gridFilterData);
            FilterRequestAsync();
        }

        public void RemoveFilterCondition(Field field)
        {
            //问财条件清空股票集合
            _wcSecurityList.Clear();
            _mutilFilterViewModel.RemoveFilterCondition(field);
            CancelFilter();
        }

        public MutilConditionFilter GetFilterWndData()
        {
            return _mutilFilterViewModel;
        }

        public Dictionary<Field, string> GetCondition()
        {
            var filterConditions = _mutilFilterViewModel.GetAllFilterCondition();
            var finalConditions = new Dictionary<Field, string>();
            foreach (var item in filterConditions)
            {
                if (item.Value != null)
                {
                    // Conditions whose range value is null are skipped, so they neither count as
                    // active nor reach the query.
                    finalConditions[item.Key] = GetWenCaiStatement(item.Value);
                }
            }

            return finalConditions;

        }

        /// <summary>
        /// Builds "{title}大于等于{start}{unit}小于等于{end}{unit}", a between-inclusive phrase; e.g. title
        /// X, 1 to 5 and unit % give "X大于等于1%小于等于5%".
        /// </summary>
        public string GetWenCaiStatement(GridRangeDataModel gridFilterDataModel)
        {
            return gridFilterDataModel.TitleText + $@"大于等于{gridFilterDataModel.StartValue}{gridFilterDataModel.Unit}小于等于{gridFilterDataModel.EndValue}{gridFilterDataModel.Unit}";
        }

        public List<Security> GetSecuritys(List<Security> securities)
        {
            if (securities == null)
            {
                return null;
            }
            // Kept unfiltered so market counts and GetSourceSecuritys see the whole list.
            _sourceSecurities = securities;
            return FilterSecurities(securities);
        }

        public List<Security> GetSourceSecuritys()
        {
            return _sourceSecurities;
        }

        /// <summary>
        /// btn.Tag must be a Field: the code column opens the market popup, any other column the
        /// range popup.
        /// </summary>
        public void CreateFilterWindow(FrameworkElement btn)
        {
            _currentFilterBtn = btn as ToggleButton;
            _currentFilterBtn.IsChecked = true;
            _currentFilterBtn.Visibility = Visibility.Visible;
            if ((btn.Tag as Field).Equals(QuoteFields.full_code))
            {
                CreateMarketFilterWindow(btn);
            }
            else
            {
                CreateConditionFilterWindow(btn);
            }
        }


        private async void CreateConditionFilterWindow(FrameworkElement btn)
        {
            List<uint> fieldIds = new List<uint>();
            fieldIds.Add((btn.Tag as Field).FieldID);
            // Column peak values are requested before the window is created or opened.
            await _gridSummaryRowData.RequestColumnPeakValueAsync(fieldIds);
            if (_gridWeldalioWindow == null)
            {
                _gridWeldalioWindow = new GridHeaderFilterWindow(this);
                _gridWeldalioWindow.Closed += GridWeldalioWindow_Closed;  
            }
            CurrentField = btn.Tag as Field;
            _gridWeldalioWindow.PlacementTarget = btn;
            _gridWeldalioWindow.IsOpen = true;

        }

        private void GridWeldalioWindow_Closed(object sender, EventArgs e)
        {

            // The header button is tracked and kept visible only while its field still has a
            // condition.
            if (IsFilterByField(CurrentField))
            {
                AddFilterBtn(_currentFilterBtn);
            }
            else
            {
                RemoveFilterBtn(_currentFilterBtn);
            }
            _currentFilterBtn.Visibility = IsFilterByField(CurrentField) ? Visibility.Visible : Visibility.Hidden;
        }

        private void AddFilterBtn(ToggleButton btn)
        {
            _listFilterBtn.TryAddWithoutDuplicates(btn);
        }

        private void RemoveFilterBtn(ToggleButton btn)
        {
            _listFilterBtn.Remove(btn);
        }

        private void CreateMarketFilterWindow(FrameworkElement btn)
        {
            if (_gridMarketFilterWindow == null)
            {
                // Built once and reused; StaysOpen false lets a click outside close it, which
                // raises Closed.
                _gridMarketFilterWindow = new WeldalioPopUp()
                {
                    StaysOpen = false,
                    AllowsTransparency = true,
                };

                _gridCodeFilterView = new GridCodeFilterView(_marketFilteViewModel);
                _gridCodeFilterView.OK.Click += OK_Click;
                _gridCodeFilterView.Cancel.Click += Cancel_Click;
                _gridCodeFilterView.Reset.Click += (sender, e) =>
                {
                    _currentFilterBtn.Visibility = Visibility.Hidden;
                    UpdataMarketData(true);
                    UpdateSecurityList();
                    _gridMarketFilterWindow.IsOpen = false;
                };
                Border border = new Border();
                border.SetBackgroundKey(BrushKeys.Blue4);
                border.BorderThickness = new Thickness(1);
                border.SetBorderBrushKey(BrushKeys.Blue4);
                border.Child = _gridCodeFilterView;
                _gridMarketFilterWindow.Child = border;
                _gridMarketFilterWindow.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                _gridMarketFilterWindow.Name = "GridMarketFilter";
                _gridMarketFilterWindow.Width = 180;
                _gridMarketFilterWindow.Height = 204;
                _gridMarketFilterWindow.Closed += _gridMarketFilterWindow_Closed;
            }
            // Counts are recomputed from the unfiltered list each time the popup opens; they are
            // zero if no list has been loaded yet.
            _gridCodeFilterView.Init(GetMarketsAmount(_sourceSecurities), _sourceSecurities?.Count ?? 0);
            _gridMarketFilterWindow.PlacementTarget =btn;
            _gridMarketFilterWindow.IsOpen = true;
        }

        /// <summary>
        /// Closes without copying the checkboxes into _marketData, so the button follows the
        /// previously applied selection.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _gridMarketFilterWindow.IsOpen = false;
            if (_isEnableMarketFilter)
            {
                AddFilterBtn(_currentFilterBtn);
            }
            else
            {
                RemoveFilterBtn(_currentFilterBtn);
            }
            _currentFilterBtn.IsChecked = _isEnableMarketFilter;
            _currentFilterBtn.Visibility = _isEnableMarketFilter ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Runs on any close, including a click outside; the button's checked and visible state
        /// follow the applied market selection.
        /// </summary>
        private void _gridMarketFilterWindow_Closed(object sender, EventArgs e)
        {
            var btn = _gridMarketFilterWindow.PlacementTarget as ToggleButton;
            btn.IsChecked = _isEnableMarketFilter;
            btn.Visibility = btn.IsChecked ?? false ? Visibility.Visible : Visibility.Hidden;
            if (btn.IsChecked == true)
            {
                AddFilterBtn(_currentFilterBtn);
            }
        }

        /// <summary>
        /// Applies the checked markets to _marketData, updates the histogram and reloads the grid.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            _currentFilterBtn.Visibility = Visibility.Visible;
            UpdataMarketData(true);
            UpdateSecurityList();
            _gridMarketFilterWindow.IsOpen = false;
        }
        /// <summary>
        /// An empty query returns at once. Example: requests A then B start; when A's reply arrives
        /// _requestVersion is 2 and A's is 1, so A is discarded and only B clears and refills the
        /// grid.
        /// </summary>
        public async Task RequestSecuritesAsync(string iwencaiQuery)
        {
            if (string.IsNullOrEmpty(iwencaiQuery))
            {
                return;
            }

            var version = ++_requestVersion;
            var result = await Singleton<WenCaiHttpQuery>.GetInstance().GetQueryReplyAsync(iwencaiQuery, MAXSECURITYNUM, true);
            if (version != _requestVersion)
            {
                return;
            }
            _securitiesGridToHeader.ClearSecuritesGrid();
            HandleSecuritiesFromWencai(result);
            UpdateSecurityList();
        }
        public void HandleSecuritiesFromWencai(string data)
        {
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    return;
                }
                WencaiResultDataModel resultModel = JsonSerializer.Deserialize<WencaiResultDataModel>(data);
                // Only a reply with Code 0 replaces the stored set; other codes keep the previous
                // securities.
                if (resultModel?.Code == 0)
                {
                    //股票
                    if (resultModel?.Data?.Datas != null)
                    {
                        _wcSecurityList.Clear();
                        // Lists over 1000 entries are converted in parallel; smaller ones
                        // sequentially. Both skip bad securities and ones already in the bag.
                        if (resultModel.Data.Datas.Count > 1000)
                        {
                            ProcessedWCList(resultModel.Data.Datas);
                        }
                        else
                        {
                            resultModel.Data.Datas.ForEach(iter =>
                            {
                                var security = new Security(iter.Market, iter.Code);
                                if (Security.IsNullOrBad(security) == false && _wcSecurityList.Contains(security) == false)
                                {
                                    _wcSecurityList.Add(security);
                                }
                            });

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "Iwencai_selected_securites_Widget",
                    Business = "HandleSecuritiesFromWencai",
                    Message = "处理问财返回股票列表"
                }, ex);
                Logger.Error($@"问财接口返回股票处理存在问题！", true);
            }
        }

        private void ProcessedWCList(List<WenCaiSecurity> wcSecurities)
        {
            var rangePartitioner = Partitioner.Create(wcSecurities);
            Parallel.ForEach(rangePartitioner, (iter) =>
            {
                var security = new Security(iter.Market, iter.Code);
                if (Security.IsNullOrBad(security) == false && _wcSecurityList.Contains(security) == false)
                {
                    _wcSecurityList.Add(security);
                }
            });
        }

        /// <summary>
        /// Resets every Amount to 0, then hands each security to every market's AmountSelfAdd. The
        /// shared dictionary itself is returned, not a copy.
        /// </summary>
        private Dictionary<FilterMarketType, BarChartBase> GetMarketsAmount(List<Security> securities)
        {
            foreach (KeyValuePair<FilterMarketType, BarChartBase> item in _marketData)
            {
                item.Value.Amount = 0;
            }

            if (securities == null)
            {
                return _marketData;
            }
            securities.ForEach(iter =>
            {
                foreach (KeyValuePair<FilterMarketType, BarChartBase> item in _marketData)
                {
                    item.Value.AmountSelfAdd(iter);
                }
            });
            return _marketData;
        }

        /// <summary>
        /// Four cases: all markets and no condition return the input list itself; all markets with
        /// a condition intersect it with the query results; otherwise markets are filtered, and
        /// also intersected when a condition is active.
        /// </summary>
        private List<Security> FilterSecurities(List<Security> Securities)
        {
            if (_marketData.All(iter => iter.Value.IsSelected))//全部市场选中时，不去根据市场筛选
            {
                if (_isEnableFilter == false)//没有开启条件筛选时返回股票
                {
                    return Securities;
                }
                else//通过问财条件筛选
                {
                    return (Securities.Intersect(_wcSecurityList)).ToList();
                }
            }
            else
            {
                if (_isEnableFilter)
                {
                    return Securities.FindAll(iter => IsMarketFilter(iter) && _wcSecurityList.Contains(iter));
                }
                else
                {
                    return Securities.FindAll(iter => IsMarketFilter(iter));
                }
            }
        }

        /// <summary>
        /// A security passes if it is outside the Shanghai/Shenzhen/Beijing A-share markets or
        /// belongs to a selected market.
        /// </summary>
        private bool IsMarketFilter(Security security)
        {
            //前端市场筛选不包括A股之外的市场
            return IsNotAShareMarket(security) || _marketData.Any(iter => iter.Value.IsSelected == true && iter.Value.IsBelong(security) == true);
        }

        private bool IsNotAShareMarket(Security security)
        {
            return security.Market.IsOneOfShanghaiShenzhenStockA() == false && SecurityToBlock.instance.IsBeiJingA(security) == false;
        }
        /// <summary>
        /// Joins the condition texts with commas, none after the last; e.g. A and B give "A,B", and
        /// no conditions give "", which RequestSecuritesAsync ignores.
        /// </summary>
        public string GetMutilCondition()
        {
            var filterDictionary = GetCondition();
            string mutilCondition = "";
            foreach (KeyValuePair<Field, string> item in filterDictionary)
            {
                mutilCondition += item.Value;
                if (item.Key.Equals(filterDictionary.Last().Key) == false)
                {
                    mutilCondition += ",";
                }
            }
            return mutilCondition;
        }

        public void UpdateSecurityList()
        {
            _securitiesGridToHeader.RequestSecurites();
        }

        /// <summary>
        /// Reselects a market from outside the popup; the code-column filter button is hidden once
        /// every market is selected again. The grid reloads only when isUpdate is true.
        /// </summary>
        public void AddMarketFilter(FilterMarketType marketType,bool isUpdate)
        {
            if (_marketData.TryGetValue(marketType, out BarChartBase value))
            {
                value.IsSelected = true;
            }
            //动态显示问题
            var customGridHeader = _gridHeaderManager.GetCustomGridHeader(QuoteFields.full_code);
            if (customGridHeader != null && customGridHeader.FilterSvgButton != null)
            {
                customGridHeader.FilterSvgButton.Visibility = _marketData.All(iter => iter.Value.IsSelected) ? Visibility.Hidden : Visibility.Visible;
            }
            UpdataMarketSelected(marketType, true);
            if (isUpdate)
            {
                UpdateSecurityList();
            }
        }

        /// <summary>
        /// Deselecting a market always leaves a filter active, so the button is shown checked and
        /// the grid always reloads.
        /// </summary>
        public void RemoveMarketFilter(FilterMarketType marketType)
        {
            if (_marketData.TryGetValue(marketType, out BarChartBase value))
            {
                value.IsSelected = false;
            }
            //动态显示问题
            var customGridHeader = _gridHeaderManager.GetCustomGridHeader(QuoteFields.full_code);
            if (customGridHeader != null && customGridHeader.FilterSvgButton != null)
                {
                    customGridHeader.FilterSvgButton.Visibility = Visibility.Visible;
                customGridHeader.FilterSvgButton.IsChecked = true;
                }
            UpdataMarketSelected(marketType, false);
            UpdateSecurityList();
        }

        /// <summary>
        /// Changes only the first popup item for the market, keeping the checkboxes in step with
        /// _marketData.
        /// </summary>
        public void UpdataMarketSelected(FilterMarketType marketType, bool isChecked)
        {
            foreach (var item in _marketFilteViewModel?.MarketFilterCollection)
            {
                if (item.Market == marketType)
                {
                    item.IsChecked = isChecked;
                    return;
                }
            }
        }

        /// <summary>
        /// Only the first entry in FilterCollection is reset, to its own min and max.
        /// </summary>
        public void ResetFilterWnd()
        {
            if (_mutilFilterViewModel.FilterCollection.Count > 0 && _mutilFilterViewModel.FilterCollection[0] != null)
            {
                _mutilFilterViewModel.FilterCollection[0].StartValue = _mutilFilterViewModel.FilterCollection[0].MinValue;
                _mutilFilterViewModel.FilterCollection[0].EndValue = _mutilFilterViewModel.FilterCollection[0].MaxValue;
            }
        }

        public bool IsFilterByField(Field field)
        {
            return _mutilFilterViewModel.IsFilterByField(field);
        }

        public Dictionary<FilterMarketType, BarChartBase> GetMarketFilter()
        {
            return _marketData;
        }

        public void UpdataMarketData(bool UpdateHistogram)
        {
            // Reads the popup's checkboxes; a market is selected only if its checkbox is checked.
            var marketChecked = _gridCodeFilterView?.GetFilterMarketChecked();
            foreach (KeyValuePair<FilterMarketType, BarChartBase> item in _marketData)
            {
                item.Value.IsSelected = marketChecked.Contains(item.Key);
            }
            if (UpdateHistogram)
            {
                _gridHeaderManager.UpdateHistogramCharData(_marketData);
            }
        }

        /// <summary>
        /// Selects every market, hides and forgets all header buttons, drops query results and
        /// conditions, then refreshes the popup's counts.
        /// </summary>
        public void ClearAllFilter()
        {
            foreach (KeyValuePair<FilterMarketType, BarChartBase> item in _marketData)
            {
                item.Value.IsSelected = true;
            }
            _gridHeaderManager.UpdateHistogramCharData(_marketData);

            foreach (ToggleButton item in _listFilterBtn)
            {
                item.IsChecked = false;
                item.Visibility = Visibility.Hidden;
            }
            _listFilterBtn.Clear();
            _wcSecurityList.Clear();
            _mutilFilterViewModel.ClearFilterCondition();
            _mutilFilterViewModel.FilterCollection.Clear();
            _gridCodeFilterView?.Init(GetMarketsAmount(_sourceSecurities), _sourceSecurities.Count);
        }
    }
}
