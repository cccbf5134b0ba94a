/*
 * Manages the floating trade-leg controls (OptionTradeSecurityCtl) that sit over option quote
 * grids when an ask or bid cell is clicked, and keeps the selected strategy legs in step with
 * them. A click enters through OnResetCellModelIsEnableAsync, which places or reuses a control
 * through CreateTradeCtlAndSelectedAsync, rebuilds the selected-model dictionary in
 * GetCurrentSelectModelListAsync and raises OnSelectTradeSecurity. It then walks every visible
 * ask/bid cell to disable cells that cannot form a valid leg and to record which control a later
 * click on each cell would replace. Cancel and direction-change events from the controls feed back
 * into the same path. SecurityGridList, DataProviderList and ContainersList are paired by index,
 * so they must be filled in the same order.
 */
using CefSharp.Wpf.HwndHost;
using Flight.Sdk;
using Weldalio.Api.Quotes;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using Weldalio.UI;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using static Weldalio.UI.Theme;
using Weldalio.Core.DataModel;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// Each instance owns its own pool of trade controls: _allSecurityCtlList holds every control
    /// ever placed, and _selectSecurityCtlList holds those currently chosen. Hidden controls stay
    /// in the pool for reuse.
    /// </summary>
    public class OptionTradeSecurityCtlManager
    {
        /// <summary>
        /// 行高
        /// </summary>
        public double RowHeight;

        /// <summary>
        /// Raised with the current strategy and the selected models whenever the selection changes.
        /// After a clear, the list is empty.
        /// </summary>
        public Action<OptionStrategy, List<OptionStrategySelectModel>> OnSelectTradeSecurity;
        /// <summary>
        /// Raised after a cancel or a direction change has finished recomputing the cell states.
        /// </summary>
        public Action DeleteOrChangeSelectedModel;

        /// <summary>
        /// 所有的OptionTradeSecurityCtl对象列表
        /// </summary>
        private List<OptionTradeSecurityCtl> _allSecurityCtlList = new List<OptionTradeSecurityCtl>();

        /// <summary>
        /// 被选中的OptionTradeSecurityCtl对象列表
        /// </summary>
        private List<OptionTradeSecurityCtl> _selectSecurityCtlList = new  List<OptionTradeSecurityCtl>();

        /// <summary>
        /// Backing field; the property setter also wipes the selection.
        /// </summary>
        private OptionStrategyTradeMode _optionStrategyTradeMode;
        public OptionStrategyTradeMode OptionStrategyTradeMode
        {
            get => _optionStrategyTradeMode; set
            {
                _optionStrategyTradeMode = value;
                // Assigning the mode, even the same value again, hides every control and raises
                // OnSelectTradeSecurity with an empty list.
                ClearTradeSecuritySelected();
            }
        }

        /// <summary>
        /// 被选中的OptionStrategySelectModel对象列表
        /// </summary>
        private Dictionary<OptionStrategySelectModel,OptionTradeSecurityCtl> _selectedModelDic=new Dictionary<OptionStrategySelectModel,OptionTradeSecurityCtl>();


        /// <summary>
        /// 可替换的格，键是格对象，值是对应的交易合约控件
        /// </summary>
        private Dictionary<IPaintGridCellModel, OptionTradeSecurityCtl> _replaceCellModelDic=new Dictionary<IPaintGridCellModel, OptionTradeSecurityCtl>();

        /// <summary>
        /// First() throws when ListBasicStrategies is empty, so the strategy list must be loaded
        /// before this manager is constructed.
        /// </summary>
        public OptionStrategy curOptionStrategy = OptionStrategyManage.Instance.ListBasicStrategies.First();

        public Dictionary<OptionTradeSecurityCtl,bool> SecurityIsCallDic=new Dictionary<OptionTradeSecurityCtl,bool>();
        public Dictionary<OptionTradeSecurityCtl,bool> SecurityIsBuyDic=new Dictionary<OptionTradeSecurityCtl,bool>();
        /// <summary>
        /// 合约表格控件
        /// </summary>
        public List<ISecurityGrid> SecurityGridList = new List<ISecurityGrid>();
        /// <summary>
        /// 数据提供器
        /// </summary>
        public List<IPaintGridOuterDataProvider> DataProviderList = new List<IPaintGridOuterDataProvider>();
        /// <summary>
        /// 格容器
        /// </summary>
        public List<IPaintGridContainer> ContainersList = new List<IPaintGridContainer>();

        public List<IPaintGridFunction> AllGridFunList=new  List<IPaintGridFunction>();

        /// <summary>
        /// 根据模型返回对应的控件OptionTradeSecurityCtl
        /// </summary>
        /// <param name="model">需要寻找的控件的模型</param>
        /// <returns>没找到返回null</returns>
        public OptionTradeSecurityCtl FindOptionSelectCtl(OptionStrategySelectModel model)
        {
            // Returns the control that produced a selected model. Several models can map to one
            // control when a single click expands into a whole strategy. Used to resolve a
            // ReplaceModel into the control it should replace.
            if (_selectedModelDic.ContainsKey(model))
            {
                return _selectedModelDic[model];
            }
            return null;
        }

        /// <summary>
        /// 清除所有合约选中状态
        /// </summary>
        public void ClearTradeSecuritySelected()
        {
            // Controls are only collapsed, not removed, so GetOptionTradeSecurityCtl can reuse
            // them.
            foreach (var ctl in _allSecurityCtlList)
            {
                ctl.SetCollapsed();
            }
            _selectedModelDic.Clear();
            _selectSecurityCtlList.Clear();
            // The empty list tells listeners that no legs remain.
            OnSelectTradeSecurity?.Invoke(curOptionStrategy,new List<OptionStrategySelectModel>());
        }
        /// <summary>
        /// 清除合约表格数据
        /// </summary>
        public void ClearSecurityGrid()
        {
            // All three parallel lists are cleared together so the index pairing used by
            // GetPaintGridCellModels stays aligned.
            SecurityGridList.Clear();
            DataProviderList.Clear();
            ContainersList.Clear();
            _replaceCellModelDic.Clear();
            foreach (var item in _allSecurityCtlList)
            {
                // The direction handler is detached before the pool is dropped so discarded
                // controls no longer call back into this manager.
                item.OnTradeDirectionChangedEvent -= Ctl_OnTradeDirectionChangedEvent;
            }

            _allSecurityCtlList.Clear();
            _selectSecurityCtlList.Clear();
        }
        /// <summary>
        /// 改变期权策略
        /// </summary>
        /// <param name="optionStrategy">新的策略</param>
        public void ChangeOptionStrategy(OptionStrategy optionStrategy)
        {
            // Reference comparison: passing the current strategy again keeps the existing
            // selection.
            if (curOptionStrategy!=optionStrategy)
            {
                curOptionStrategy = optionStrategy;
                ClearTradeSecuritySelected();
            }
        }

        /// <summary>
        /// 根据设置状态来创建OptionTradeSecurityCtl
        /// </summary>
        /// <returns>设置可用状态的OptionTradeSecurityCtl，没有找到可用的会从头开始进行设置</returns>
        private OptionTradeSecurityCtl GetOptionTradeSecurityCtl(IPaintGridOuterDataProvider DataProvider)
        {
            OptionTradeSecurityCtl optionTradeSecurity=null;
            // A new control is created while the pool is smaller than the strategy's leg count,
            // or, in group mode, only when the pool is empty. Example: with LegCount 2 outside
            // group mode, the first two clicks create controls and later clicks reuse pooled ones.
            if ((OptionStrategyTradeMode != OptionStrategyTradeMode.IsGroup && _allSecurityCtlList.Count < curOptionStrategy.LegCount) || (OptionStrategyTradeMode == OptionStrategyTradeMode.IsGroup && _allSecurityCtlList.Count == 0))
            {
                optionTradeSecurity = new OptionTradeSecurityCtl();
                // The control height comes from the provider's row height so it covers exactly one
                // grid row.
                optionTradeSecurity.Height = DataProvider.RowHeight;
                optionTradeSecurity.OnTradeDirectionChangedEvent+=Ctl_OnTradeDirectionChangedEvent;
                optionTradeSecurity.OnCancelTradeControl += Ctl_OnCancelTradeControl;
            }
            else if (OptionStrategyTradeMode==OptionStrategyTradeMode.IsMulti&&curOptionStrategy.LegCount==1)
            {
                // In multi mode with a one-leg strategy, the visible control is preferred, so a
                // new click moves the existing leg instead of adding a second one.
                optionTradeSecurity = _allSecurityCtlList.FirstOrDefault(control => { return control.Visibility == Visibility.Visible; });
                if (optionTradeSecurity==null)
                {
                    optionTradeSecurity = _allSecurityCtlList.FirstOrDefault();
                }
            }
            else
            {
                // Otherwise a hidden control is preferred. When all are visible, the first one is
                // taken and its leg is overwritten.
                optionTradeSecurity = _allSecurityCtlList.FirstOrDefault(control => { return control.Visibility == Visibility.Collapsed; });
                if (optionTradeSecurity == null)
                {
                    optionTradeSecurity = _allSecurityCtlList.FirstOrDefault();
                }
            }
            // Null when the pool is empty and no new control may be created, for example a
            // LegCount of zero outside group mode.
            return optionTradeSecurity;
        }

        /// <summary>
        /// 把一个OptionTradeSecurityCtl从列表中移除
        /// </summary>
        /// <param name="ctl">OptionTradeSecurityCtl对象</param>
        private void RemoveSelectSecurityCtl(OptionTradeSecurityCtl ctl)
        {
            // The control is hidden but kept in _allSecurityCtlList for reuse.
            ctl.SetCollapsed();
            // Keys are gathered first because removing entries from a Dictionary while enumerating
            // it throws.
            List<OptionStrategySelectModel> rmKeys = new List<OptionStrategySelectModel>();
            foreach (var item in _selectedModelDic)
            {
                if (item.Value == ctl)
                {
                    rmKeys.Add(item.Key);
                }
            }
            if (rmKeys.Count>0)
            {
                foreach (var item in rmKeys)
                {
                    _selectedModelDic.Remove(item);
                }
            }
            _selectSecurityCtlList.Remove(ctl);
        }
        /// <summary>
        /// 取消选中合约
        /// </summary>
        /// <param name="ctl">OptionTradeSecurityCtl对象</param>
        private async Task Ctl_OnCancelTradeControl(OptionTradeSecurityCtl ctl)
        {
            // Removes the cancelled control's models and takes it out of the selection.
            RemoveSelectSecurityCtl(ctl);
            // Straddle legs are kept as a pair, so cancelling one also drops the first other
            // selected control that is still visible.
            if (curOptionStrategy.StrategyType==OptionStrategyType.OptionStraddle|| curOptionStrategy.StrategyType==OptionStrategyType.VirtualOptionStraddle)
            {
                OptionTradeSecurityCtl straddleCtl = _selectSecurityCtlList.Find(item => { return item.IsVisible; });
                if (straddleCtl!=null)
                {
                    RemoveSelectSecurityCtl(straddleCtl);
                }
            }
            if (OnSelectTradeSecurity!=null)
            {
                // Reports the legs that remain after the removal.
                OnSelectTradeSecurity.Invoke(curOptionStrategy,_selectedModelDic.Keys.ToList());
            }
            // isDelete true with no selection args only recomputes which cells are clickable; it
            // places no control.
            await OnResetCellModelIsEnableAsync(ctl.SecurityGrid, ctl.Container,ctl.DataProvider,true);
            if (DeleteOrChangeSelectedModel != null)
            {
                DeleteOrChangeSelectedModel();
            }
        }
        /// <summary>
        /// 买卖方向改变
        /// </summary>
        /// <param name="ctl">OptionTradeSecurityCtl对象</param>
        private async Task Ctl_OnTradeDirectionChangedEvent(OptionTradeSecurityCtl ctl)
        {
            //替换选中格
            if (ctl.ReverseTradeCellModel!=null)
            {
                // The toggle is replayed as a click on the recorded opposite cell with the
                // direction inverted. Because that cell maps to this control in
                // _replaceCellModelDic, the same control is reused.
                TradeSecuritySelectedArgs args = new TradeSecuritySelectedArgs(ctl.Security, !ctl.IsBuy, ctl.IsCall, ctl.ReverseTradeCellModel);
                await OnResetCellModelIsEnableAsync(ctl.SecurityGrid,ctl.Container,ctl.DataProvider,false,args);
                if (DeleteOrChangeSelectedModel != null)
                {
                    DeleteOrChangeSelectedModel();
                }
            }
        }
        /// <summary>
        /// 根据期权策略，用户选择的合约数量，方向生成所有的OptionStrategySelectModel模型
        /// </summary>
        public async Task GetCurrentSelectModelListAsync()
        {
            // Rebuilt from scratch on every call. Any other combination of mode and selection
            // count leaves it empty.
            _selectedModelDic.Clear();
            // In replace mode and for straddles, each selected control yields exactly one model
            // built from its own security, strike, call/put and direction.
            if (_optionStrategyTradeMode==OptionStrategyTradeMode.IsReplaceSecurity || curOptionStrategy.StrategyType==OptionStrategyType.OptionStraddle || curOptionStrategy.StrategyType == OptionStrategyType.VirtualOptionStraddle)
            {
                foreach (var item in _selectSecurityCtlList)
                {
                    OptionTradeSecurityCtl ctrl = item;
                    // A control is skipped silently when either GetTargetSecurityAsync or the
                    // strike lookup returns null.
                    Core.Security? security = await OptionCommon.GetTargetSecurityAsync(ctrl.Security);
                    if (security != null)
                    {
                        double? strikePrice = await OptionCommon.GetSecurityExecutePrice(ctrl.Security);
                        if (strikePrice.HasValue)
                        {
                            bool isAppendA = false;
                            // IsAppendA is set when the strike text stored for this security ends
                            // with "A".
                            if (OptionCommon.OptionExePriceDicAppendADic.ContainsKey(ctrl.Security) && OptionCommon.OptionExePriceDicAppendADic[ctrl.Security].EndsWith("A"))
                            {
                                isAppendA = true;
                            }
                            OptionStrategySelectModel model = new OptionStrategySelectModel(ctrl.Security, security, strikePrice.Value, ctrl.IsCall, ctrl.IsBuy);
                            model.IsAppendA = isAppendA;
                            _selectedModelDic[model] = ctrl;
                            // Rebuilt from the entries sorted by strike ascending, then calls
                            // before puts at equal strike (true sorts first under descending).
                            // Example: put 3.0, call 3.0, call 2.5 becomes call 2.5, call 3.0, put
                            // 3.0.
                            _selectedModelDic = _selectedModelDic.OrderBy(keyValue => keyValue.Key.ExecutePrice).ThenByDescending(kvp => kvp.Key.IsCall).ToDictionary(pair => pair.Key, pair => pair.Value);
                        }
                    }
                }
            }
            else if (_selectSecurityCtlList.Count==1)
            {
                OptionTradeSecurityCtl ctrl = _selectSecurityCtlList[0];
                Core.Security cs = ctrl.Security;
                List<OptionStrategySelectModel> lists = new List<OptionStrategySelectModel>();
                // A null result returns early, leaving the dictionary empty.
                lists = await OptionCommon.GetOptionStrategyModelsAsync(cs, curOptionStrategy);
                if (lists == null)
                {
                    return;
                }
                // A one-leg result takes the clicked direction; multi-leg results keep the
                // directions OptionCommon assigned.
                if (lists.Count==1)
                {
                    lists[0].IsBuy = ctrl.IsBuy;
                }
                foreach (var item in lists)
                {
                    // Every expanded leg maps to the same control, so cancelling that control
                    // removes all of them in RemoveSelectSecurityCtl.
                    _selectedModelDic[item] = ctrl;
                }
            }


        }

        /// <summary>
        /// 把控件重置放到表格里，并进行选择
        /// </summary>
        private async Task ResetTradeCtlDicAsync(OptionTradeSecurityCtl ctl)
        {
            // Both lists ignore duplicates, so re-placing a pooled control does not add it twice.
            if (!_allSecurityCtlList.Contains(ctl))
            {
                _allSecurityCtlList.Add(ctl);
            }
            if (!_selectSecurityCtlList.Contains(ctl))
            {
                _selectSecurityCtlList.Add(ctl);
            }
            // The models are recomputed before the control is shown and before
            // OnSelectTradeSecurity fires.
            await GetCurrentSelectModelListAsync();
        }


        /// <summary>
        /// 获取所有的可见格对象
        /// </summary>
        private Dictionary<IPaintGridCellModel, CellModelInfo> GetPaintGridCellModels()
        {
            // Keyed by cell. Every call also recolours the ask and bid cells as a side effect.
            Dictionary<IPaintGridCellModel, CellModelInfo> cellModelInfoDic = new Dictionary<IPaintGridCellModel, CellModelInfo>();
            foreach (var preCellModel in SecurityGridList)
            {
                Weldalio.Sdk.ModuleModel.Widget widget = preCellModel as Weldalio.Sdk.ModuleModel.Widget;
                // Grids that are hidden, or that are not a Widget (the cast yields null), are
                // skipped.
                if (widget != null && widget.IsVisible == true)
                {
                    // IndexOf finds the first occurrence. Grids with no provider or container at
                    // that index are skipped.
                    int warchIndex = SecurityGridList.IndexOf(preCellModel);
                    if (warchIndex < DataProviderList.Count && warchIndex < ContainersList.Count)
                    {
                        // Only best ask and best bid cells are collected. Providers that do not
                        // implement IPaintGridDataGettable give null and are skipped.
                        Dictionary<IPaintGridCellModel, Core.Security> displayDic = (DataProviderList[warchIndex] as IPaintGridDataGettable)?.GetCellModels(new List<Weldalio.Core.Field>() { Weldalio.Core.QuoteFields.ask_price_1, Weldalio.Core.QuoteFields.bid_price_1 });
                        if (displayDic != null)
                        {
                            foreach (var item in displayDic)
                            {
                                CellModelInfo info = new CellModelInfo(item.Value, preCellModel, DataProviderList[warchIndex], ContainersList[warchIndex]);
                                cellModelInfoDic[item.Key] = info;
                                // Ask cells receive a red tint and bid cells a green tint, both at
                                // Opacity2.
                                item.Key.BackgroundBrushKey = QuoteFields.ask_price_1.FieldID == item.Key.Field.FieldID ? SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, OpacityKeys.Opacity2) : SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, OpacityKeys.Opacity2);
                            }
                        }
                    }
                }

            }
            return cellModelInfoDic;
        }
        /// <summary>
        /// 设置单元格设置为不可操作
        /// </summary>
        public async Task OnResetCellModelIsEnableAsync(ISecurityGrid securityGrid,IPaintGridContainer containers,IPaintGridOuterDataProvider dataProvider, bool isDelete, TradeSecuritySelectedArgs selectedArgs=null)
        {
            try
            {
                OptionTradeSecurityCtl ctl = null;
                // With no selection args (the cancel path), no control is placed and only the cell
                // states are rebuilt.
                if (selectedArgs!=null && securityGrid!=null && dataProvider!=null && containers!=null)
                {
                    if (curOptionStrategy.StrategyType == OptionStrategyType.OptionStraddle || curOptionStrategy.StrategyType == OptionStrategyType.VirtualOptionStraddle)
                    {
                        // Straddles are handled entirely in SelectByStraddleStrategy and return
                        // early, so _replaceCellModelDic is not rebuilt on this path.
                        await SelectByStraddleStrategy(securityGrid, containers, dataProvider, selectedArgs);
                        return;
                    }
                    // A cell marked in the previous pass as a replacement target reuses that
                    // control, so the new leg takes the old leg's place.
                    if (_replaceCellModelDic.ContainsKey(selectedArgs.CellModel))
                    {
                        ctl = await CreateTradeCtlAndSelectedAsync(securityGrid, containers, dataProvider, selectedArgs, _replaceCellModelDic[selectedArgs.CellModel]);
                    }
                    else
                    {
                        ctl = await CreateTradeCtlAndSelectedAsync(securityGrid, containers, dataProvider, selectedArgs);
                    }
                }
                // Cleared before the rebuild so replacement targets from an earlier pass cannot
                // linger.
                _replaceCellModelDic.Clear();
                Dictionary<IPaintGridCellModel, CellModelInfo> cellModelInfoDic = GetPaintGridCellModels();
                if (ctl!=null)
                {
                    // Direction toggling is on by default; group mode turns it off again further
                    // down.
                    ctl.IsEnableChangeDirection = true;
                }
                if (_optionStrategyTradeMode==OptionStrategyTradeMode.IsGroup)
                {
                    // isCallField is true for bid_price_1 cells. When GroupSecurityIsBuy is true,
                    // bid cells are disabled and ask cells stay clickable, and the reverse holds
                    // when it is false. Every cell of the clicked security is disabled.
                    bool boolDirection = curOptionStrategy.GroupSecurityIsBuy;
                    foreach (var item in cellModelInfoDic)
                    {
                        bool isCallField = item.Key.Field.FieldID == QuoteFields.bid_price_1.FieldID;
                        if (selectedArgs!=null && item.Key.Security==selectedArgs.Security)
                        {
                            item.Key.IsTextDisabled = true;
                        }
                        else
                        {
                            item.Key.IsTextDisabled = boolDirection == isCallField ? true : false;
                        } 
                        // Each cell on the clickable side maps to the single group control (null
                        // when nothing was placed), so the next click moves that control.
                        if (boolDirection!=isCallField)
                        {
                            _replaceCellModelDic[item.Key] = ctl;
                        }
                    }
                    if (ctl!=null)
                    {
                        ctl.IsEnableChangeDirection = false;
                    }
                }
                else
                {
                    // Either mode may enable this branch. Each cell is checked against the
                    // strategy's leg-form rules.
                    if (_optionStrategyTradeMode == OptionStrategyTradeMode.IsReplaceSecurity || curOptionStrategy.OptionLegsFormDic.Any())
                    {
                        Dictionary<OptionLegsFormType, List<object>> dic = curOptionStrategy.OptionLegsFormDic;
                        OptionStrategySelectModel tempModel=new OptionStrategySelectModel();
                        foreach (var keyValue in cellModelInfoDic)
                        {
                            CellModelInfo modelInfo = keyValue.Value;
                            // Both lookups are awaited once for every visible cell.
                            bool? isCall = await OptionCommon.GetSecurityCallPutFlag(modelInfo.Security);
                            double? strikePrice = await OptionCommon.GetSecurityExecutePrice(modelInfo.Security);
                            if (isCall.HasValue && strikePrice.HasValue)
                            {
                                // Clicking an ask cell means buy and clicking a bid cell means
                                // sell. tempModel is shared across cells, so a cell whose flag or
                                // strike cannot be read is skipped.
                                tempModel.IsBuy = keyValue.Key.Field.FieldID != QuoteFields.bid_price_1.FieldID ? true : false;
                                tempModel.IsCall = isCall.Value;
                                tempModel.ExecutePrice = strikePrice.Value;
                            }
                            else
                            {
                                continue;
                            }
                            //检查是否满足条件
                            bool isDeleteAndSure = false;
                            // When exactly one leg remains after a delete, the cell on that leg's
                            // security and side is disabled so the same leg cannot be picked
                            // twice.
                            if (isDelete && _selectedModelDic.Keys.Count==1)
                            {
                                if (_selectedModelDic.First().Value.Security ==keyValue.Key.Security)
                                {
                                    if (_selectedModelDic.First().Value.IsBuy==tempModel.IsBuy)
                                    {
                                        keyValue.Key.IsTextDisabled = true;
                                        isDeleteAndSure = true;
                                    }
                                }
                            }
                            if (!isDeleteAndSure)
                            {
                                // The cell that was just clicked is disabled.
                                if (selectedArgs != null && selectedArgs.Security == keyValue.Key.Security && selectedArgs.IsBuy == tempModel.IsBuy)
                                {
                                    keyValue.Key.IsTextDisabled = true;
                                }
                                else
                                {
                                    // CanMeetOptionStrategyLeg decides whether a leg with this
                                    // side, call/put and strike fits the strategy alongside the
                                    // legs already selected; a failure disables the cell.
                                    BuildLegResult result = OptionStrategySelectModelExe.CanMeetOptionStrategyLeg(tempModel, dic, _selectedModelDic.Keys.ToList(), curOptionStrategy);
                                    keyValue.Key.IsTextDisabled = !result.IsSuccess;

                                    //替换已选中的格
                                    if (result.IsSuccess && result.ReplaceModel != null)
                                    {
                                        // A successful result with a ReplaceModel means this cell
                                        // swaps out an existing leg. FindOptionSelectCtl may give
                                        // null when that model has no control.
                                        _replaceCellModelDic[keyValue.Key] = FindOptionSelectCtl(result.ReplaceModel);
                                    }

                                    //查找新加的当前格
                                    foreach (var item in _allSecurityCtlList)
                                    {
                                        if (item.IsVisible || item==ctl)
                                        {
                                            if (item != null && item.Security==keyValue.Key.Security && tempModel.IsBuy!=item.IsBuy)
                                            {
                                                if (result.IsSuccess)
                                                {
                                                    item.IsEnableChangeDirection = true;
                                                    item.ReverseTradeCellModel = keyValue.Key;
                                                    _replaceCellModelDic[keyValue.Key] = item;
                                                }
                                                else
                                                {
                                                    item.IsEnableChangeDirection = false;
                                                    item.ReverseTradeCellModel = null;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        // With no leg-form rules outside replace mode, a delete simply re-enables
                        // every cell.
                        if (isDelete)
                        {
                            foreach (var item in cellModelInfoDic)
                            {
                                item.Key.IsTextDisabled = false;
                            }
                        }
                        else if (ctl != null)
                        {
                            ctl.IsEnableChangeDirection = true;
                            foreach (var item in cellModelInfoDic)
                            {
                                // Trace with ctl.IsBuy true (an ask was clicked): the same
                                // security's ask cell has isCallField false, which differs from
                                // IsBuy, so it is disabled. Its bid cell stays enabled and becomes
                                // ctl's reverse target.
                                bool isCallField = item.Key.Field.FieldID == QuoteFields.bid_price_1.FieldID;
                                if (selectedArgs != null && item.Key.Security == selectedArgs.Security && isCallField != ctl.IsBuy)
                                {
                                    item.Key.IsTextDisabled = true;
                                }
                                else
                                {
                                    item.Key.IsTextDisabled = false;
                                    // Every enabled cell maps to ctl, so the next click moves this
                                    // single control.
                                    _replaceCellModelDic[item.Key] = ctl;
                                }
                                if (selectedArgs != null && item.Key.Security == selectedArgs.Security && isCallField == ctl.IsBuy)
                                {
                                    ctl.ReverseTradeCellModel = item.Key;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown. Cells processed before the failure keep
                // their new state.
                APMLogger.AddQuoteExceptionAndLocal(e, nameof(OptionTradeSecurityCtlManager), nameof(OnResetCellModelIsEnableAsync));
            }
        }

        /// <summary>
        /// Places the clicked leg on the first pooled control. It then finds the cell with the
        /// opposite call/put flag, the same strike and the same side, and places the second leg
        /// there.
        /// </summary>
        public async Task SelectByStraddleStrategy(ISecurityGrid securityGrid, IPaintGridContainer containers, IPaintGridOuterDataProvider dataProvider, TradeSecuritySelectedArgs args)
        {
            // The cell snapshot is taken before any control is placed.
            Dictionary<IPaintGridCellModel, CellModelInfo> displayDataDic = GetPaintGridCellModels();
            // Null when the pool is empty, in which case CreateTradeCtlAndSelectedAsync takes a
            // control from GetOptionTradeSecurityCtl.
            OptionTradeSecurityCtl firstCtl = _allSecurityCtlList.Any() ? _allSecurityCtlList.FirstOrDefault() : null;
            await CreateTradeCtlAndSelectedAsync(securityGrid, containers, dataProvider, args, firstCtl);

            //排除冲突方向价格
            if (firstCtl!=null)
            {
                // Both straddle legs take args.IsBuy, and direction toggling is turned off on
                // them.
                firstCtl.IsEnableChangeDirection = false;
            }

            // The clicked option's strike is compared with the strike of each cell.
            double? exePrice = await OptionCommon.GetSecurityExecutePrice(args.Security);
            foreach (var kvp in displayDataDic)
            {
                bool? isCall = await OptionCommon.GetSecurityCallPutFlag(kvp.Value.Security);
                double? price = await OptionCommon.GetSecurityExecutePrice(kvp.Value.Security);
                bool isBuy = !(kvp.Key.Field.FieldID == QuoteFields.bid_price_1.FieldID);
                // Example: clicking the ask of a call at strike 3.0 picks the put's ask cell at
                // strike 3.0 as the second leg. A null call/put flag never matches.
                if (isCall == !args.IsCall && price == exePrice && isBuy == args.IsBuy)
                {
                    // The second pooled control is reused if it exists; otherwise one is drawn
                    // through GetOptionTradeSecurityCtl.
                    OptionTradeSecurityCtl secondCtl = _allSecurityCtlList.Count>=2 ? _allSecurityCtlList[1] : null;
                    await CreateTradeCtlAndSelectedAsync(kvp.Value.SecurityGrid, kvp.Value.Container, kvp.Value.DataProvider, new TradeSecuritySelectedArgs()
                    {
                        Security = kvp.Value.Security,
                        IsBuy = args.IsBuy,
                        IsCall = !args.IsCall,
                        CellModel = kvp.Key
                    },secondCtl);
                    if (secondCtl != null)
                    {
                        secondCtl.IsEnableChangeDirection = false;
                    }
                }
                // Cells at the chosen strike or on the other side are disabled, so any further
                // click must be on the same side at a different strike.
                if (price == exePrice || isBuy != args.IsBuy)
                {
                    kvp.Key.IsTextDisabled = true;
                }
                else
                {
                    kvp.Key.IsTextDisabled = false;
                }
            }
        }

        /// <summary>
        /// 根据期权策略和选择的合约添加交易合约控件
        /// </summary>
        public async Task<OptionTradeSecurityCtl> CreateTradeCtlAndSelectedAsync(ISecurityGrid SecurityGrid, IPaintGridContainer Container, IPaintGridOuterDataProvider DataProvider, TradeSecuritySelectedArgs selectedArgs, OptionTradeSecurityCtl ctl = null)
        {
            // With no control given, the pool rules in GetOptionTradeSecurityCtl pick one, and
            // that may give null.
            if (ctl == null)
            {
                ctl = GetOptionTradeSecurityCtl(DataProvider);
            }

            if (ctl != null)
            {
                // The control is aligned vertically with the clicked cell.
                ctl.Top = selectedArgs.CellModel.CurrentCellRect.Top;
                ctl.IsCall = selectedArgs.IsCall;
                ctl.IsBuy = selectedArgs.IsBuy;
                ctl.Security = selectedArgs.Security;
                // The control is registered and the models are recomputed before it is shown and
                // before listeners are told.
                await ResetTradeCtlDicAsync(ctl);
                ctl.SetVisible();
                // When the control moves to another grid, as in a split window, it is detached
                // from its old parent Grid and added under the new container's grid.
                if (ctl.SecurityGrid != SecurityGrid)
                {
                    if (ctl.SecurityGrid != null)
                    {
                        (ctl.Parent as System.Windows.Controls.Grid)?.Children.Remove(ctl);
                    }
                    //若是拆分窗口，需要重新设置选中那边格附属控件
                    ctl.SecurityGrid = SecurityGrid;
                    ctl.Container = Container;
                    ctl.DataProvider = DataProvider;
                    Container.GetParentGrid().Children.Add(ctl);
                }
                // Listeners receive the models rebuilt above.
                if (OnSelectTradeSecurity != null)
                {
                    OnSelectTradeSecurity.Invoke(curOptionStrategy, _selectedModelDic.Keys.ToList());
                }
            }
            // Null when no control could be obtained; callers check for this.
            return ctl;
        }

    }
}
