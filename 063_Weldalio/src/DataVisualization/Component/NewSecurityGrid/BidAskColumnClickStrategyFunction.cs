/*
 * Links one option-strategy bid/ask grid to a shared OptionTradeSecurityCtlManager so that several
 * such grids can act together. The constructor adds the instance to the manager's AllGridFunList
 * and subscribes to its DeleteOrChangeSelectedModel event. The DataProvider, SecurityGrid and
 * Containers setters also append their values to the manager's lists. When the host raises a
 * strategy or trade selection change, OnNotifyCustomizedEvent asks the manager to reset which
 * cells are enabled. For a selection change in linked strategies, it also tells each other visible
 * registered grid to refresh through that grid's NotifyHostEvent.
 */
using System;
using System.Collections.Generic;
using Flight.Sdk.DataModels;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Bratenor;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    public class BidAskColumnClickStrategyFunction : IPaintGridFunction, IGridFunctionFieldSupportable
    {
        private ISecurityGrid _securityGrid;
        private IPaintGridOuterDataProvider _dataProvider;
        private IPaintGridContainer _containers;
        /// <summary>
        /// Must be set before any of the three property setters run, because they write into its
        /// lists; the constructor assigns it first.
        /// </summary>
        public OptionTradeSecurityCtlManager CtlManager;
        /// <summary>
        /// Starts as OptionStrategyManage's NoneStrategy and is not reassigned in this class; its
        /// StrategyName is the label sent with the click action.
        /// </summary>
        private OptionStrategy _optionStrategy = OptionStrategyManage.Instance.NoneStrategy;

        public PaintGridComponentType ComponentType => PaintGridComponentType.ListenerAndFunctionAndFieldSupport;

        public IPaintGridOuterDataProvider DataProvider
        {
            get { return this._dataProvider; }

            set
            {
                // Each assignment appends to the manager's list, as in the two setters below; a
                // later assignment does not remove the earlier value from that list.
                this._dataProvider = value;
                this.CtlManager.DataProviderList.Add(value);
            }
        }

        public ISecurityGrid SecurityGrid
        {
            get { return this._securityGrid; }
            set
            {
                this._securityGrid = value;
                this.CtlManager.SecurityGridList.Add(value);
            }
        }

        public IPaintGridContainer Containers
        {
            get { return this._containers; }
            set
            {
                this._containers = value;
                this.CtlManager.ContainersList.Add(value);
            }
        }

        public List<PaintGridEventType> NeededEvents { get; set; }

        public List<Field> SupportFieldList { get; set; }

        public event  GridNotifyHostEventHandler NotifyHostEvent;
        public BidAskColumnClickStrategyFunction(OptionTradeSecurityCtlManager ctlManager)
        {
            CtlManager = ctlManager;
            // Only these two event types are requested, and they are the only cases that
            // OnNotifyCustomizedEvent handles.
            NeededEvents = new List<PaintGridEventType>();

            NeededEvents.Add(PaintGridEventType.OptionStrategySelectedChanged);
            NeededEvents.Add(PaintGridEventType.OptionStrategyTradeSelectedChanged);
            // Registering here lets other instances find this one in AllGridFunList and fire its
            // NotifyHostEvent.
            ctlManager.AllGridFunList.Add(this);
            ctlManager.DeleteOrChangeSelectedModel += OnDeleteOrChangeSelectedModel;
        }

        /// <summary>
        /// Declared async void, so any exception is caught and logged here rather than reaching the
        /// caller.
        /// </summary>
        public async void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            try
            {
                switch (type)
                {
                    case PaintGridEventType.OptionStrategyTradeSelectedChanged:
                        await CtlManager.OnResetCellModelIsEnableAsync(this._securityGrid,this.Containers, DataProvider);
                        break;
                    case PaintGridEventType.OptionStrategySelectedChanged:
                        if (e is TradeSecuritySelectedArgs selectedArgs)
                        {
                            // For a combined strategy security, the buy/sell side comes from the
                            // current strategy. It overrides the flag on the event args before the
                            // cells are reset and before the action label below is chosen.
                            if (selectedArgs.Security.Market == Markets.OptionStrategy)
                                selectedArgs.IsBuy = CtlManager.curOptionStrategy.GroupSecurityIsBuy;
                            await CtlManager.OnResetCellModelIsEnableAsync(this._securityGrid, this.Containers, DataProvider, false, selectedArgs);
                            //如果是联动模式下，切换数据行，让其他可视的买卖表也切换
                            if ((CtlManager.curOptionStrategy.StrategyType == OptionStrategyType.BasicCoveredCall
                                || CtlManager.curOptionStrategy.StrategyType == OptionStrategyType.BasicDogfall
                                || CtlManager.curOptionStrategy.StrategyType == OptionStrategyType.BasicSyntheticFuture)
                                && CtlManager.OptionStrategyTradeMode == OptionStrategyTradeMode.TradeSync
                                ||CtlManager.curOptionStrategy.StrategyType == OptionStrategyType.ConditionBullVertical
                                ||CtlManager.curOptionStrategy.StrategyType == OptionStrategyType.ConditionBearVertical)
                            {
                                // Reached when the strategy is covered call, dogfall or synthetic
                                // future in TradeSync mode, or a conditional bull or bear vertical
                                // in any mode, because && binds tighter than || in the condition
                                // above.
                                foreach (var fun in CtlManager.AllGridFunList)
                                {
                                    // Skips the grid that raised the event and any grid that is
                                    // not a visible Widget; each remaining grid receives
                                    // OptionStrategyTradeRefresh through its own NotifyHostEvent.
                                    if ((fun as IPaintGridDataProvider).SecurityGrid is Widget widget && widget.IsVisible && (fun as IPaintGridDataProvider).SecurityGrid != this._securityGrid)
                                    {
                                        (fun as BidAskColumnClickStrategyFunction).NotifyHostEvent
                                            .Invoke(PaintGridEventType.OptionStrategyTradeRefresh, null, null);
                                    }
                                }
                            }
                            // The label sent depends on IsBuy, as possibly overridden above for
                            // combined strategy securities.
                            BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, _optionStrategy.StrategyName, selectedArgs.IsBuy ? "点击买入" : "点击卖出");
                        }

                        break;
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "TradeSecurityManagerFunction.OnNotifyCustomizedEvent","");
            }
        }

        /// <summary>
        /// Runs on the manager's DeleteOrChangeSelectedModel event and asks for a refresh only when
        /// this grid is a visible Widget.
        /// </summary>
        private void OnDeleteOrChangeSelectedModel()
        {
            if (this.SecurityGrid is Widget widget && widget.IsVisible)
            {
                NotifyHostEvent.Invoke(PaintGridEventType.OptionStrategyTradeRefresh, null, null);
            }
        }

        /// <summary>
        /// Does no registration work; wiring with the manager happens in the constructor and the
        /// property setters.
        /// </summary>
        public void RegistComponent()
        {
        }

        public void RemoveComponent()
        {
        }
    }
}
