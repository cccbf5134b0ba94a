/*
 * Highlights the bid or ask cell under the mouse in an option quote grid and, when a row is
 * clicked, turns the clicked cell into a buy or sell selection for a shared strategy controller.
 * Each instance registers itself, its grid, its data provider and its container with one
 * OptionTradeSecurityCtlManager, so the manager can act across every grid. The host sends the
 * events listed in NeededEvents to OnNotifyCustomizedEvent, which dispatches to hover decoration,
 * enable-state resets or click handling. The last highlighted cell is kept so it can be cleared on
 * the next move or on a security update. After a click on certain strategies, the other visible
 * grids are asked to replay their mouse move so they redraw against the new selection.
 */
namespace Weldalio.DataVisualization.Component
{
    using Weldalio.Bratenor;
    using Weldalio.CompositeControl.OptionControl;
    using Weldalio.Core;
    using Weldalio.Interface;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Util;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Jalsavan.Sdk;
    using Weldalio.DataModel.Business;
    using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
    using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

    public class BidAskColumnClickStrategyFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister, IGridFunctionFieldSupportable
    {
        public bool IsNeedReverseNotify { get; set; } = true;

        private ISecurityGrid _securityGrid;

        /// <summary>
        /// Starts as the manager's none strategy; only its name is read here, in the action report
        /// sent after a click.
        /// </summary>
        private OptionStrategy _optionStrategy = OptionStrategyManage.Instance.NoneStrategy;

        private IPaintGridOuterDataProvider _dataProvider;

        private IPaintGridContainer _containers;

        private OptionTradeSecurityCtlManager _ctlManager;

        /// <summary>
        /// The cell that was last made bold and underlined; cleared before each new hover decision
        /// and on every security update.
        /// </summary>
        private IPaintGridCellModel _previouseCellModel;

        public PaintGridComponentType ComponentType
        {
            get
            {
                return PaintGridComponentType.Function;
            }
        }

        public IPaintGridOuterDataProvider DataProvider
        {
            get
            {
                return _dataProvider;
            }
            set
            {
                _dataProvider = value;
                // Registers the provider with the shared manager; a repeat assignment appends
                // again and never removes the earlier entry.
                _ctlManager.DataProviderList.Add(value);
            }
        }

        public ISecurityGrid SecurityGrid
        {
            get
            {
                return _securityGrid;
            }
            set
            {
                _securityGrid = value;
                // The grid is likewise appended to the manager's list on every assignment.
                _ctlManager.SecurityGridList.Add(value);
            }
        }

        public IPaintGridContainer Containers
        {
            get
            {
                return _containers;
            }
            set
            {
                _containers = value;
                // The container is likewise appended to the manager's list on every assignment.
                _ctlManager.ContainersList.Add(value);
            }
        }

        /// <summary>
        /// The event types this function asks for, filled by the constructor.
        /// </summary>
        public List<PaintGridEventType> NeededEvents { get; set; }

        /// <summary>
        /// The columns treated as clickable quote cells; it must be set before any mouse event,
        /// because the hover and click code enumerate it without a null check.
        /// </summary>
        public HashSet<Field> SupportFieldList { get; set; }

        public event GridNotifyHostEventHandler NotifyHostEvent;

        public BidAskColumnClickStrategyFunction(OptionTradeSecurityCtlManager ctlManager)
        {
            // Assigned first because the property setters write into the manager's lists.
            _ctlManager = ctlManager;
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.MouseMove);
            NeededEvents.Add(PaintGridEventType.RowMouseMoved);
            NeededEvents.Add(PaintGridEventType.GridCellRangeUpdate);
            NeededEvents.Add(PaintGridEventType.RowDeleted);
            NeededEvents.Add(PaintGridEventType.SecurityUpdate);
            // Joining AllGridFunList lets other instances ask this one to replay its mouse move
            // after a strategy click.
            ctlManager.AllGridFunList.Add(this);
            ctlManager.DeleteOrChangeSelectedModel += OnDeleteOrChangeSelectedModel;
        }

        /// <summary>
        /// Being async void, it catches and logs every exception itself, so nothing escapes to the
        /// host's event loop.
        /// </summary>
        public async void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            try
            {
                switch (type)
                {
                    case PaintGridEventType.SecurityUpdate:
                        // The data under the cursor changed, so the old highlight is dropped
                        // without choosing a new one.
                        if (_previouseCellModel != null)
                        {
                            _previouseCellModel.IsBold = false;
                            _previouseCellModel.IsUnderLine = false;
                        }
                        break;
                    case PaintGridEventType.RowDeleted:
                        // Reuses the hover logic, which acts only when the arguments are
                        // MouseMoveArgs.
                        DecorateLine(e);
                        break;
                    case PaintGridEventType.GridCellRangeUpdate:
                        // Passing null arguments resets the enabled state without a selection.
                        await _ctlManager.OnResetCellModelIsEnableAsync(_securityGrid, Containers, _dataProvider, false, null);
                        break;
                    case PaintGridEventType.MouseMove:
                        DecorateLine(e);
                        break;
                    case PaintGridEventType.RowMouseMoved:
                        // A click on a row: the clicked bid or ask cell picks the contract.
                        await HandleOptionStrategyAsync(e);
                        break;
                }
            }
            catch (Exception exp)
            {
                APMLogger.AddQuoteExceptionAndLocal(exp, "TradeSecurityManagerFunction.OnNotifyCustomizedEvent", "");
            }
        }

        private void DecorateLine(DataGridBaseEventArgs e)
        {
            if (e is MouseMoveArgs mouseMoveArgs)
            {
                Point mousePoint = mouseMoveArgs.MousePoint;
                uint hoverCellKey = 0;
                IPaintGridCellModel cellModel = null;
                // Hit test: the first supported field that is in HeaderOrderedColumns and whose
                // cell strictly contains the mouse X wins. For example, a cell at X = 100 with
                // width 60 is hit at 130 but not at 100 or 160. Y is not checked because the
                // dictionary already holds only the current row's cells.
                foreach (Field field in SupportFieldList)
                {
                    if (DataProvider.HeaderOrderedColumns.Contains(field))
                    {
                        if (mouseMoveArgs.CurrentSecCellModelDic != null && mouseMoveArgs.CurrentSecCellModelDic.TryGetValue(field.FieldID, out cellModel))
                        {
                            if (mousePoint.X > cellModel.CurrentCellRect.X && mousePoint.X < (cellModel.CurrentCellRect.X + cellModel.CurrentCellRect.Width))
                            {
                                hoverCellKey = field.FieldID;
                                break;
                            }
                        }
                    }
                }
                //悬浮在报价块外面
                if (_previouseCellModel != null)
                {
                    _previouseCellModel.IsBold = false;
                    _previouseCellModel.IsUnderLine = false;
                }

                // Zero means nothing was hit, so a field whose FieldID is 0 could never be
                // highlighted.
                if (hoverCellKey == 0)
                {
                    // cellModel holds the last value TryGetValue produced, which is null when that
                    // lookup failed, so only the last checked cell is cleared here.
                    if (cellModel != null)
                    {
                        cellModel.IsBold = false;
                        cellModel.IsUnderLine = false;
                    }
                    NotifyHostEvent?.Invoke(PaintGridEventType.SetCursor, this, new GridCursorArgs(Cursors.Arrow));
                    return;
                }

                // Fetched again by key, because cellModel may hold a later cell that failed the X
                // test.
                cellModel = mouseMoveArgs.CurrentSecCellModelDic[hoverCellKey];
                if (cellModel.IsTextDisabled)//对于文本不可用的情况下，清除掉已设置的样式
                {
                    cellModel.IsBold = false;
                    cellModel.IsUnderLine = false;
                    NotifyHostEvent?.Invoke(PaintGridEventType.SetCursor, this, new GridCursorArgs(Cursors.No));
                    return;
                }

                // Stored before styling so the next move or security update can clear it.
                _previouseCellModel = cellModel;
                cellModel.IsBold = true;
                cellModel.IsUnderLine = true;

                NotifyHostEvent?.Invoke(PaintGridEventType.SetCursor, this, new GridCursorArgs(Cursors.Hand));
            }
        }

        private async Task HandleOptionStrategyAsync(DataGridBaseEventArgs e)
        {
            if (e is MouseMoveArgs mouseMoveArgs)
            {
                var sec = mouseMoveArgs.SelectedSecurity;
                var mausePoint = mouseMoveArgs.MousePoint;
                uint hoverCellKey = 0;
                // Same hit test as the hover code; a click outside every supported cell does
                // nothing.
                foreach (var field in SupportFieldList)
                {
                    if (DataProvider.HeaderOrderedColumns.Contains(field))
                    {
                        if (mouseMoveArgs.CurrentSecCellModelDic.TryGetValue(field.FieldID, out var cellModel))
                        {
                            if (mausePoint.X > cellModel.CurrentCellRect.X && mausePoint.X < (cellModel.CurrentCellRect.X + cellModel.CurrentCellRect.Width))
                            {
                                hoverCellKey = field.FieldID;
                                break;
                            }
                        }
                    }
                }
                if (hoverCellKey == 0)
                {
                    return;
                }
                var tempCellModel = mouseMoveArgs.CurrentSecCellModelDic[hoverCellKey];
                // so is true when the grid's board type is the option board.
                var securityGrid = SecurityGrid as IBoardTypeSettable;
                var so = securityGrid.GetBordType() == board_type.boardtype_option;
                // Every supported column except bid_price_1 counts as a buy. For example, clicking
                // the ask column gives isBuy = true and clicking bid_price_1 gives false.
                var isBuy = hoverCellKey != QuoteFields.bid_price_1.FieldID;
                var args = new TradeSecuritySelectedArgs(sec, isBuy, so, tempCellModel);
                // For strategy securities, the direction comes from the strategy instead of the
                // clicked column.
                if (mouseMoveArgs.SelectedSecurity.Market == Markets.OptionStrategy)
                {
                    args.IsBuy = _ctlManager.curOptionStrategy.GroupSecurityIsBuy;
                }
                var containers = Containers;
                // Hands the selection to the manager together with this grid's own grid, container
                // and provider.
                await _ctlManager.OnResetCellModelIsEnableAsync(_securityGrid, containers, _dataProvider, false, args);

                // The condition holds for covered call, protective put or covered put only in
                // combination mode, and for synthesis future or box spread in any mode; && binds
                // tighter than ||.
                if ((_ctlManager.curOptionStrategy.StrategyType == OptionStrategyType.BuyCoveredCall
                    || _ctlManager.curOptionStrategy.StrategyType == OptionStrategyType.ProtectivePut
                    || _ctlManager.curOptionStrategy.StrategyType == OptionStrategyType.BuyCoveredPut)
                    && _ctlManager.OptionStrategyTradeMode == OptionStrategyTradeMode.CombStrategyMode
                    ||
                    (_ctlManager.curOptionStrategy.StrategyType == OptionStrategyType.SynthesisFuture
                    || _ctlManager.curOptionStrategy.StrategyType == OptionStrategyType.BoxSpreadStrategy)
                    )
                {
                    foreach (var grid in _ctlManager.AllGridFunList)
                    {
                        // Skips hidden grids and this function's own grid; each remaining one asks
                        // its host to replay the mouse move so its hover and enabled state
                        // refresh.
                        if (((grid as IPaintGridFunction).SecurityGrid as Widget).IsVisible && (grid as IPaintGridFunction).SecurityGrid != _securityGrid)
                        {
                            (grid as BidAskColumnClickStrategyFunction).NotifyHostEvent(PaintGridEventType.ResendMouseMove, null, null);
                        }
                    }
                }
                // Reports the click with the strategy name and a buy or sell label taken from
                // args.IsBuy, which a strategy security may have overridden.
                BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[]
                                {
                                    this._optionStrategy.StrategyName,
                                    args.IsBuy ? "点击买入" : "点击卖出"
                                });
            }
        }

        #region Resourc Operation

        /// <summary>
        /// Runs when the manager raises DeleteOrChangeSelectedModel; the event is raised directly,
        /// so a visible grid needs a handler attached.
        /// </summary>
        private void OnDeleteOrChangeSelectedModel()
        {
            if ((SecurityGrid as Widget)?.IsVisible == true)
            {
                NotifyHostEvent(PaintGridEventType.ResendMouseMove, null, null);
            }
        }
        #endregion

        #region Interface
        /// <summary>
        /// Empty because registration happens in the constructor and the property setters.
        /// </summary>
        public void RegistComponent()
        {
        }

        /// <summary>
        /// Empty; nothing is removed from the manager's lists here.
        /// </summary>
        public void RemoveComponent()
        {
        }

        #endregion
    }
}
