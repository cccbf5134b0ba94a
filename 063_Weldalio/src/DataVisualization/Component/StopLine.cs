/*
 * Draws one stop order as a horizontal line on a chart canvas, with a row of message boxes above
 * it: a lock toggle, the order kind, and either the trigger price alone or the full condition,
 * order and dynamic-tracking text. While the line is being drawn or moved, it also shows a bracket
 * from a reference price to the line, a box with the price gap and the money gained or lost, and
 * price tags at both chart edges. MoveLine turns a drag into a new trigger price and stop type and
 * then redraws through UpdateStopLine. UpdateStopLine is async, and a version counter drops stale
 * runs. The lock state is kept in the shared BusinessDrawLineTools instance and read back on every
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.BusinessModule;
using Weldalio.BusinessModule.Helpers;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.Service;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows.Input;
using static Jalsavan.Sdk.AppService;
using Jalsavan.Sdk;
using Weldalio.Bratenor;
using System.Threading.Tasks;
using Flight.Base;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Chart line for one FutureStopOrder. It is driven by its BusLineBaseManager, which is
    /// expected to be a StopLineManager when the line is dragged.
    /// </summary>
    public class StopLine : BusBaseLine
    {
        /// <summary>
        /// Difference-bracket visual and its three labelled boxes. They exist only after
        /// InitDifControl runs, which happens the first time IsDrawing or IsMoving turns true.
        /// </summary>
        StraightLineVisual visualDifLineVisual;
        Border brdDif;
        Label txtDif;
        Border brdLeftPrice;
        Label txtLeftPrice;
        Border brdRightPrice;
        Label txtRightPrice;

        public Border SimpleInfoBorder { get; set; }
        Border FlagBorder;
        Border ConditionBorder;
        Border OrderBorder;
        Border DynamicBorder;
        Border LockBorder;
        WeldalioIcon lockImage;
        WeldalioIcon unlockImage;

        /// <summary>
        /// The order this line shows and edits. MoveLine and OperateData change it in place.
        /// </summary>
        public FutureStopOrder StopOrder { get; private set; }

        /// <summary>
        /// Existing order whose trigger price is the bracket's start point while moving. It is
        /// cleared when IsMoving is set to false.
        /// </summary>
        public FutureStopOrder LinkStopOrder { get; set; }

        /// <summary>
        /// Position whose cost is the bracket's start point while drawing, and the basis of the
        /// profit and loss figures. It is cleared when IsDrawing is set to false.
        /// </summary>
        public FuturePosition LinkPositionData { get; set; }

        /// <summary>
        /// Last message mode applied by UpdateLineMessage. It starts as null, so the first call
        /// always applies a mode.
        /// </summary>
        private bool? _isSimple = null;


        /// <summary>
        /// Line set added once to the bracket visual and refilled on each redraw, so repeated
        /// redraws do not add more sets.
        /// </summary>
        LineParameter _difLineParam;

        /// <summary>
        /// Counts UpdateStopLine calls. A run that resumes after its await and finds a newer count
        /// stops, so only the latest call writes the labels.
        /// </summary>
        int _updateVersion;

        /// <summary>
        /// Builds the line and the six message boxes. All six dock to the left in the order they
        /// are added, so that order is their left-to-right order in pnlMessage.
        /// </summary>
        public StopLine(BusLineBaseManager linkManager)
            : base(linkManager)
        {
            line = MakeLine();

            FlagBorder = MakeMessageBox();
            SimpleInfoBorder = MakeMessageBox();
            ConditionBorder = MakeMessageBox();
            OrderBorder = MakeMessageBox();
            // The lock icons are created further down, so the box starts without an icon.
            // UpdateStopLine sets its child on every redraw.
            LockBorder = MakeLockBox();
            DynamicBorder = MakeMessageBox();

            pnlMessage.Children.Add(LockBorder);
            pnlMessage.Children.Add(FlagBorder);
            pnlMessage.Children.Add(SimpleInfoBorder);
            pnlMessage.Children.Add(ConditionBorder);
            pnlMessage.Children.Add(OrderBorder);
            pnlMessage.Children.Add(DynamicBorder);

            DockPanel.SetDock(LockBorder, Dock.Left);
            DockPanel.SetDock(FlagBorder, Dock.Left);
            DockPanel.SetDock(SimpleInfoBorder, Dock.Left);
            DockPanel.SetDock(ConditionBorder, Dock.Left);
            DockPanel.SetDock(OrderBorder, Dock.Left);
            DockPanel.SetDock(DynamicBorder, Dock.Left);

            pnlMessage.SetBackgroundKey(BrushKeys.Transparent);

            lockImage = CreateImgae("GeometryGroup.Lock");
            unlockImage = CreateImgae("GeometryGroup.UnLock");

            lockImage.MouseDown += LockImage_MouseDown;
            unlockImage.MouseDown += LockImage_MouseDown;

            lockImage.MouseMove += LockImage_MouseMove;
            unlockImage.MouseMove += LockImage_MouseMove;
        }

        /// <summary>
        /// Flips the lock when either icon is clicked. The new state goes into the border's Tag,
        /// its icon and tooltip, and the shared LockStopLine flag. Then the console event is raised
        /// and a tracking action is sent, with one extra trailing argument when the order is
        /// IsMoNi. Handled stops the click from reaching the chart below.
        /// </summary>
        private void LockImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            Border border = (sender as WeldalioIcon).Parent as Border;
            // Tag holds the current lock state as a bool, set by MakeLockBox and UpdateStopLine.
            // The cast fails if it was never set.
            bool lockTag = !(bool)border.Tag;
            border.Child = lockTag ? lockImage : unlockImage;
            border.Tag = lockTag;
            border.ToolTip = lockTag ? "点击解锁云损盈单" : "点击锁定云损盈单";
            BusinessDrawLineTools.GetInstance().LockStopLine = lockTag;
            ConsoleEvent.InvokeSetStopLossLock();
            // The product label depends only on whether the order's market parses as an option
            // market.
            string productType = Weldalio.Core.Market.Parse(StopOrder.Market).IsOption() ? "期权" : "期货";
            if (StopOrder.IsMoNi)
            {
                BratenorControl.SendActionAnywhere(24964, "Product.FutureTrade", BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, productType, "条件单", "画线止盈止损", lockTag ? "锁定" : "解锁", "模拟");
            }
            else
            {
                BratenorControl.SendActionAnywhere(24964, "Product.FutureTrade", BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, productType, "条件单", "画线止盈止损", lockTag ? "锁定" : "解锁");
            }
            e.Handled = true;
        }
        /// <summary>
        /// Keeps an arrow cursor over the lock icons, whatever cursor the chart would otherwise
        /// set.
        /// </summary>
        private void LockImage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.LinkManager.Controler.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }


        public bool _isDrawing = false;
        /// <summary>
        /// Setting true creates the bracket controls if needed and dims the line to half opacity.
        /// Setting false drops the linked position, removes the bracket and restores full opacity.
        /// </summary>
        public override bool IsDrawing
        {
            get
            {
                return _isDrawing;
            }
            set
            {
                _isDrawing = value;
                if (value)
                {
                    if (visualDifLineVisual == null)
                    {
                        InitDifControl();
                    }
                    line.Opacity = 0.5;
                }
                else
                {
                    LinkPositionData = null;
                    RemoveDifControl();
                    line.Opacity = 1;
                }
            }
        }


        bool _IsMoving = false;
        /// <summary>
        /// Reads true only when the manager also allows moving, so a move flag set while moving is
        /// not allowed still reads false here.
        /// </summary>
        public override bool IsMoving
        {
            get
            {
                return (this.LinkManager.IsAllowMove && _IsMoving);
            }
            set
            {
                _IsMoving = value;
                if (value)
                {
                    if (visualDifLineVisual == null)
                    {
                        InitDifControl();
                    }
                }
                else
                {
                    LinkStopOrder = null;
                    RemoveDifControl();
                }
            }
        }


        public override BusLineType lineType
        {
            get { return BusLineType.StopLine; }
        }

        /// <summary>
        /// The bracket visual and its three boxes are attached only while drawing or moving. The
        /// visual is deleted and then added again on the master chart each time this runs.
        /// </summary>
        public override void AddToCanvas(Canvas canvas)
        {
            canvas.Children.Add(line);
            canvas.Children.Add(pnlMessage);
            if (IsDrawing || IsMoving)
            {
                LinkManager.Controler.Containers.MasterChart.AdjustVisuals(visualDifLineVisual, VisualType.Outside, VisualLevelType.Default, CurdType.Delete);
                LinkManager.Controler.Containers.MasterChart.AdjustVisuals(visualDifLineVisual, VisualType.Outside, VisualLevelType.Default, CurdType.Add);
                canvas.Children.Add(brdDif);
                canvas.Children.Add(brdLeftPrice);
                canvas.Children.Add(brdRightPrice);
            }

        }

        /// <summary>
        /// Applies a drag: it snaps the trigger price, picks the stop type from where the price
        /// sits against the manager's latest price, reloads the price type for unsent orders,
        /// redraws, and turns on the matching show settings. The redraw is started but not awaited.
        /// </summary>
        public override void MoveLine(Rect plotArea, double value, double mouseY)
        {
            StopLineManager manager = LinkManager as StopLineManager;
            double old = manager.lastest;

            if (manager.ContractInfo != null)
            {
                // With contract info, the raw value is snapped through the manager's
                // GetNearestPrice using the contract's price step. Without it, the unsnapped value
                // is used.
                decimal near = manager.GetNearestPrice(value, manager.ContractInfo.PriceStep, StopOrder.OrderSide == "2");
                StopOrder.TriggerPx = Convert.ToDouble(near);
            }
            else
            {
                StopOrder.TriggerPx = value;
            }

            // The stop type flips on the side of the latest price. Example: latest 100 and
            // OrderSide "1": a drag to 95 gives "1" and a drag to 105 gives "2". Other sides get
            // the reverse, and a drag exactly onto 100 keeps the old type.
            string oldStopType = StopOrder.StopType;
            if (StopOrder.OrderSide == "1")
            {
                if (value < old)
                {
                    StopOrder.StopType = "1";
                }
                else if (value > old)
                {
                    StopOrder.StopType = "2";
                }
            }
            else
            {
                if (value < old)
                {
                    StopOrder.StopType = "2";
                }
                else if (value > old)
                {
                    StopOrder.StopType = "1";
                }
            }

            // Only an order with no StopID gets its OrderType reset, and only when the type just
            // changed. It takes the stop-order price type, replaced by the profit price type when
            // the type is "1". The product class is Option for option markets and Future
            // otherwise.
            if (string.IsNullOrEmpty(StopOrder.StopID) && oldStopType != StopOrder.StopType)
            {
                var market = Weldalio.Core.Market.Parse(StopOrder.Market);
                var type = ProductClass.Future;
                if (market.IsOption())
                {
                    type = ProductClass.Option;
                }
                StopOrder.OrderType = ConfigAccessor.GetTradeSettingProperty(s => s.StopOrderPriceType, type);
                if (StopOrder.StopType == "1")
                {
                    StopOrder.OrderType = ConfigAccessor.GetTradeSettingProperty(s => s.StopProfitPriceType, type);
                }
            }

            UpdateStopLine(plotArea, mouseY);

            // With no StopID, both show settings are forced on if either is off. With a StopID and
            // a changed type, only the setting for the new type is turned on.
            if (string.IsNullOrEmpty(StopOrder.StopID))
            {
                if (!ConfigAccessor.Get<ChartShowConfig>().StopProfit.StopProfitStatus || !ConfigAccessor.Get<ChartShowConfig>().StopLoss.StopLossStatus)
                {
                    ConfigAccessor.SetProperty<ChartShowConfig>(s => s.StopProfit.StopProfitStatus, true);
                    ConfigAccessor.SetProperty<ChartShowConfig>(s => s.StopLoss.StopLossStatus, true);
                }
            }
            else if (oldStopType != StopOrder.StopType)
            {
                if (!ConfigAccessor.Get<ChartShowConfig>().StopProfit.StopProfitStatus)
                {
                    if (StopOrder.StopType == "1")
                    {
                        ConfigAccessor.SetProperty<ChartShowConfig>(s => s.StopProfit.StopProfitStatus, true);
                    }
                }
                if (!ConfigAccessor.Get<ChartShowConfig>().StopLoss.StopLossStatus)
                {
                    if (StopOrder.StopType == "2")
                    {
                        ConfigAccessor.SetProperty<ChartShowConfig>(s => s.StopLoss.StopLossStatus, true);
                    }
                }
            }
        }

        /// <summary>
        /// The bracket parts are removed only if they were ever created, because
        /// visualDifLineVisual stays null until the first InitDifControl.
        /// </summary>
        public override void RemoveFromCanvas(Canvas canvas)
        {
            canvas.Children.Remove(line);
            canvas.Children.Remove(pnlMessage);
            if (visualDifLineVisual != null)
            {
                LinkManager.Controler.Containers.MasterChart.AdjustVisuals(visualDifLineVisual, VisualType.Outside, VisualLevelType.Default, CurdType.Delete);
                canvas.Children.Remove(brdDif);
                canvas.Children.Remove(brdLeftPrice);
                canvas.Children.Remove(brdRightPrice);
            }
        }

        public override void SetLineVisibility(Visibility visibility)
        {
        }

        /// <summary>
        /// Type "1" takes its brush, opacity, thickness and dash from the StopProfit show settings,
        /// and every other type from StopLoss. addWidth adds one pixel to the configured thickness.
        /// </summary>
        public override void SetLineStyle(bool addWidth)
        {
            if (StopOrder.StopType == "1")
            {
                line.Stroke = SolidColorBrushes.MakeOpacityBrush(ConfigAccessor.Get<ChartShowConfig>().StopProfit.BrushKey, ConfigAccessor.Get<ChartShowConfig>().StopProfit.Opacity);
                line.StrokeThickness = ConfigAccessor.Get<ChartShowConfig>().StopProfit.LineThickness + (addWidth ? 1 : 0);
                SetStrokeDash(line, ConfigAccessor.Get<ChartShowConfig>().StopProfit.LineType);
            }
            else
            {
                line.Stroke = SolidColorBrushes.MakeOpacityBrush(ConfigAccessor.Get<ChartShowConfig>().StopLoss.BrushKey, ConfigAccessor.Get<ChartShowConfig>().StopLoss.Opacity);
                line.StrokeThickness = ConfigAccessor.Get<ChartShowConfig>().StopLoss.LineThickness + (addWidth ? 1 : 0);
                SetStrokeDash(line, ConfigAccessor.Get<ChartShowConfig>().StopLoss.LineType);
            }
        }

        /// <summary>
        /// Switches between the simple layout (trigger price only) and the full layout (condition,
        /// order, dynamic). It returns early when the mode is unchanged, so calling it again with
        /// the same mode does not redraw.
        /// </summary>
        public override void UpdateLineMessage(bool isSimple, Rect plotArea, double mouseY)
        {
            if (this._isSimple == isSimple)
            {
                return;
            }
            this._isSimple = isSimple;
            if (isSimple)
            {
                this.SimpleInfoBorder.Visibility = System.Windows.Visibility.Visible;
                this.ConditionBorder.Visibility = System.Windows.Visibility.Collapsed;
                this.OrderBorder.Visibility = System.Windows.Visibility.Collapsed;
                this.DynamicBorder.Visibility = System.Windows.Visibility.Collapsed;

            }
            else
            {
                this.SimpleInfoBorder.Visibility = System.Windows.Visibility.Collapsed;
                this.ConditionBorder.Visibility = System.Windows.Visibility.Visible;
                this.OrderBorder.Visibility = System.Windows.Visibility.Visible;
                this.DynamicBorder.Visibility = System.Windows.Visibility.Visible;
            }
            UpdateStopLine(plotArea, mouseY);
        }

        /// <summary>
        /// Records the operation on the order and replaces its Code with the awaited order code for
        /// its market and code. It then passes the order's serialized string to the
        /// stop-interaction service. The method is async void, so callers cannot await the result.
        /// </summary>
        public async override void OperateData(DataOperateTypes operateType)
        {
            this.StopOrder.operateType = operateType;
            this.StopOrder.Code = await FutureHelper.GetQuamevikOrderCode(new Security(this.StopOrder.Market, this.StopOrder.Code));

            AppService.GetService<IStopInteractHelpersService>().OperateStopOrder(this.StopOrder.ToFlightString());
        }

        /// <summary>
        /// Only stores the order. Drawing waits for a later UpdateStopLine.
        /// </summary>
        public void LoadData(FutureStopOrder stopOrder)
        {
            this.StopOrder = stopOrder;
        }



        /// <summary>
        /// Lays the line across the plot area at mouseY, rebuilds the message row and sums its
        /// width, and places the row. While drawing or moving, it also redraws the bracket and
        /// computes the profit or loss shown beside it. The version is captured first so the check
        /// after the await can tell whether a newer call has started.
        /// </summary>
        public async Task UpdateStopLine(Rect plotArea, double mouseY)
        {
            int version = ++_updateVersion;
            line.X1 = plotArea.Left;
            line.Y1 = mouseY;
            line.X2 = plotArea.Right;
            line.Y2 = mouseY;

            SetLineStyle(false);

            UpdateTextAndPoint(LockBorder, "");
            // totleWidth adds each visible box's width plus its left and right margins, and the
            // panel width below is based on it.
            double totleWidth = LockBorder.Width + LockBorder.Margin.Left + LockBorder.Margin.Right;

            bool Lock = BusinessDrawLineTools.GetInstance().LockStopLine;
            LockBorder.Child = Lock ? lockImage : unlockImage;
            LockBorder.Tag = Lock;
            LockBorder.ToolTip = Lock ? "点击解锁云损盈单" : "点击锁定云损盈单";

            // StopType must be numeric text, since Convert.ToInt32 throws otherwise. A value of 1
            // gives the profit label and any other value gives the loss label.
            int type = Convert.ToInt32(StopOrder.StopType);
            string stop = type == 1 ? "止盈单" : "止损单";
            UpdateTextAndPoint(FlagBorder, stop);
            totleWidth += FlagBorder.Width + FlagBorder.Margin.Left + FlagBorder.Margin.Right;
            // Only an explicit true selects the simple layout. Null, meaning UpdateLineMessage has
            // not run yet, builds the full layout.
            if (this._isSimple == true)
            {
                UpdateTextAndPoint(SimpleInfoBorder, StopOrder.TriggerPx.ToString());
                totleWidth += SimpleInfoBorder.Width + SimpleInfoBorder.Margin.Left + SimpleInfoBorder.Margin.Right;
            }
            else
            {
                string condition;
                // The price direction word depends on both the type and the side. For type 1 with
                // side "1" it says falling, and the other three combinations follow from the two
                // conditionals.
                if (type == 1)
                {
                    condition = StopOrder.OrderSide == "1" ? "价格下跌到" : "价格上涨到";
                }
                else
                {
                    condition = StopOrder.OrderSide == "1" ? "价格上涨到" : "价格下跌到";
                }
                condition += StopOrder.TriggerPx.ToString();
                UpdateTextAndPoint(ConditionBorder, condition);
                totleWidth += ConditionBorder.Width + ConditionBorder.Margin.Left + ConditionBorder.Margin.Right;
                string order = "以" + StopOrder.OrderType;
                order += StopOrder.OrderSide == "1" ? "买平" : "卖平";
                order += StopOrder.Volumn + "手";
                UpdateTextAndPoint(OrderBorder, order);
                totleWidth += OrderBorder.Width + OrderBorder.Margin.Left + OrderBorder.Margin.Right;

                // The dynamic-tracking box shows only when DynamicTrackUnit parses above zero and
                // the line is not being moved. Its width counts only in that case.
                if (Convert.ToDouble(StopOrder.DynamicTrackUnit) > 0 && !IsMoving)
                {
                    DynamicBorder.Visibility = System.Windows.Visibility.Visible;
                    string text = "动态追踪：价格回撤" + StopOrder.DynamicTrackUnit + "元";
                    UpdateTextAndPoint(DynamicBorder, text);
                    totleWidth += DynamicBorder.Width + DynamicBorder.Margin.Left + DynamicBorder.Margin.Right;
                }
                else
                {
                    DynamicBorder.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            // isLeft is set only on trend charts, when the current time is outside 11:30–15:15
            // today, since Convert.ToDateTime with a time-only string uses today's date. It then
            // moves the lock box to the end of the row and anchors the row to the plot area's
            // right edge. Otherwise the lock box goes first and the row starts at the left edge.
            bool isLeft = false;
            if (this.LinkManager.Controler.IsTrend)
            {
                DateTime date = Convert.ToDateTime("11:30");
                DateTime date1 = Convert.ToDateTime("15:15");
                isLeft = !(System.DateTime.Now > date && System.DateTime.Now < date1);
            }

            if (isLeft)
            {
                this.pnlMessage.Children.Remove(LockBorder);
                this.pnlMessage.Children.Add(LockBorder);
            }
            else
            {
                this.pnlMessage.Children.Remove(LockBorder);
                this.pnlMessage.Children.Insert(0, LockBorder);
            }


            pnlMessage.Width = totleWidth + 2;
            pnlMessage.Height = FlagBorder.Height;
            // The row sits one pixel above the line, its bottom at mouseY - 1. Right-anchored, its
            // left edge is totleWidth + 4 inside the right edge.
            pnlMessage.Margin = isLeft
                ? new Thickness(plotArea.Right - totleWidth - 4, mouseY - FlagBorder.Height - 1, 0, 0)
                : new Thickness(plotArea.Left, mouseY - FlagBorder.Height - 1, 0, 0);
            // Draws the bracket in the center column: short six-pixel ticks at the start and end
            // prices and a vertical joiner. The start is the position cost while drawing, or the
            // linked order's trigger while moving, and 0.0 when neither is set.
            if (IsDrawing || IsMoving)
            {
                if (_difLineParam == null)
                {
                    _difLineParam = new LineParameter();
                    visualDifLineVisual.ListLineParameter.Add(_difLineParam);
                }
                _difLineParam.Lines.Clear();
                string brush = BrushKeys.Blue6;
                var bsj = StopOrder.StopType;
                if (bsj == "1")
                {
                    brush = ConfigAccessor.Get<ChartShowConfig>().StopProfit.BrushKey;
                }
                else
                {
                    brush = ConfigAccessor.Get<ChartShowConfig>().StopLoss.BrushKey;
                }
                _difLineParam.LinePen = Pens.MakePen(brush);
                double middleX = plotArea.Right - plotArea.Width / 2;
                double startValue = 0.0;
                if (IsDrawing && LinkPositionData != null)
                {
                    startValue = LinkPositionData.Cost;
                }
                else if (IsMoving && LinkStopOrder != null)
                {
                    startValue = LinkStopOrder.TriggerPx;
                }
                double startY = LinkManager.Controler.GetCurMouseYbyValue(startValue);
                double endY = mouseY;
                _difLineParam.Lines.Add(new LinePoint(new Point(middleX - 3, startY), new Point(middleX + 3, startY)));
                _difLineParam.Lines.Add(new LinePoint(new Point(middleX - 3, endY), new Point(middleX + 3, endY)));
                _difLineParam.Lines.Add(new LinePoint(new Point(middleX, startY), new Point(middleX, endY)));
                visualDifLineVisual.DoPlot();

                txtDif.SetBackgroundKey(brush);
                brdDif.SetBorderBrushKey(brush);
                brdDif.SetBackgroundKey(brush);

                // dif is the signed gap from the start price to the trigger. Example: start 3500,
                // trigger 3520 gives 20.
                double dif = StopOrder.TriggerPx - startValue;

                var security = new Security(this.StopOrder.Market, this.StopOrder.Code);
                var code = await FutureHelper.GetQuamevikOrderCode(security);
                // A newer UpdateStopLine began during the await, so this run stops and leaves the
                // labels to it.
                if (version != _updateVersion)
                {
                    return;
                }


                double zhiyingzhisun = 0;
                string zhiyingzhisunRate = string.Empty;
                var code_f = new Code_F(code);
                // Without a linked position or a known variety for the code, the method returns
                // here, before the gap box and price tags are updated.
                if (LinkPositionData == null || !VarietyManager.VarietyInfos.TryGetValue(code_f.GetVarietyCode(), out VarietyInfo info))
                {
                    return;
                }
                // A long position ("L") earns trigger minus cost and any other side earns cost
                // minus trigger. The gap is multiplied by the variety's trade coefficient and by
                // the volume, which is the linked order's volume when there is one and the
                // position's otherwise. Example: long, cost 3500, trigger 3520, coefficient 10,
                // volume 2 gives 400. The rate is set only for China futures markets: amount
                // divided by margin times 100, so a margin of 8000 gives 5.
                if (LinkPositionData.PosSide.Equals("L"))
                {
                    if (LinkStopOrder != null)
                    {
                        zhiyingzhisun = Math.Round((StopOrder.TriggerPx - LinkPositionData.Cost) * VarietyManager.GetTradeCoefficient(code_f) * Convert.ToInt32(LinkStopOrder.Volumn), 2);
                        if (security.Market.IsChinaFutures())
                        {
                            zhiyingzhisunRate = Math.Round(zhiyingzhisun / LinkPositionData.Margin * 100 * (Convert.ToInt32(LinkStopOrder.Volumn) / LinkPositionData.Volumn), 2).ToString();
                        }
                    }
                    else
                    {
                        zhiyingzhisun = Math.Round((StopOrder.TriggerPx - LinkPositionData.Cost) * VarietyManager.GetTradeCoefficient(code_f) * Convert.ToInt32(LinkPositionData.Volumn), 2);
                        if (security.Market.IsChinaFutures())
                        {
                            zhiyingzhisunRate = Math.Round(zhiyingzhisun / LinkPositionData.Margin * 100, 2).ToString();
                        }
                    }
                }
                else
                {
                    if (LinkStopOrder != null)
                    {
                        zhiyingzhisun = Math.Round((LinkPositionData.Cost - StopOrder.TriggerPx) * VarietyManager.GetTradeCoefficient(code_f) * Convert.ToInt32(LinkStopOrder.Volumn), 2);
                        if (security.Market.IsChinaFutures())
                        {
                            zhiyingzhisunRate = Math.Round(zhiyingzhisun / LinkPositionData.Margin * 100 * (Convert.ToInt32(LinkStopOrder.Volumn) / LinkPositionData.Volumn), 2).ToString();
                        }
                    }
                    else
                    {
                        zhiyingzhisun = Math.Round((LinkPositionData.Cost - StopOrder.TriggerPx) * VarietyManager.GetTradeCoefficient(code_f) * Convert.ToInt32(LinkPositionData.Volumn), 2);
                        if (security.Market.IsChinaFutures())
                        {
                            zhiyingzhisunRate = Math.Round(zhiyingzhisun / LinkPositionData.Margin * 100, 2).ToString();
                        }
                    }
                }


                // The gap is rounded to the decimal count for the manager's security. The label
                // says "价差" while drawing and "改价价差" while moving.
                uint tradeFuturesDecimal = CodeDecimalHelper.GetCodeDecimal(this.LinkManager.security);
                string text = string.Empty;
                if (IsDrawing)
                {
                    text = "价差";
                }
                else
                {
                    text = "改价价差";
                }
                string text1 = string.Empty;
                // An amount of exactly zero takes the loss wording, because only a strictly
                // positive amount uses the profit wording.
                if (zhiyingzhisun > 0)
                {
                    text1 = $"{text}:{Math.Round(dif, (int)tradeFuturesDecimal).ToString()}  盈利金额:{zhiyingzhisun}";
                    if (security.Market.IsChinaFutures())
                    {
                        text1 = text1 + "  盈利比例:" + zhiyingzhisunRate + "%";
                    }
                }
                else
                {
                    text1 = $"{text}:{Math.Round(dif, (int)tradeFuturesDecimal).ToString()}  亏损金额:{zhiyingzhisun}";
                    if (security.Market.IsChinaFutures())
                    {
                        text1 = text1 + "  亏损比例:" + zhiyingzhisunRate + "%";
                    }
                }

                txtDif.Content = text1;
                // The box width follows the text measured at size 14 plus ten pixels. The box sits
                // just left of the bracket and is centered between its two ends.
                var formattedText = Helpers.MakeFormattedText(txtDif.Content.ToString(), Brushes.White, 14);
                txtDif.Width = formattedText.Width + 10;
                brdDif.Width = txtDif.Width;
                brdDif.Height = txtDif.Height + 2;
                brdDif.Margin = new Thickness(middleX - txtDif.Width - 3, (endY + startY) / 2 - txtDif.ActualHeight / 2, 0, 0);

                txtLeftPrice.SetBackgroundKey(brush);
                brdLeftPrice.SetBorderBrushKey(brush);
                brdLeftPrice.SetBackgroundKey(brush);
                txtLeftPrice.Content = StopOrder.TriggerPx.ToString();
                brdLeftPrice.Height = txtLeftPrice.Height + 2;
                // Both price tags are centered on the line's Y. The left tag sits at the canvas's
                // left edge and the right tag at the right edge of the chart's right tag area.
                brdLeftPrice.Margin = new Thickness(0, endY - brdLeftPrice.Height / 2, 0, 0);

                txtRightPrice.SetBackgroundKey(brush);
                brdRightPrice.SetBorderBrushKey(brush);
                brdRightPrice.SetBackgroundKey(brush);
                txtRightPrice.Content = StopOrder.TriggerPx.ToString();
                var rect = LinkManager.Controler.Containers.MasterChart.GetPlotAreaData().GetRightTagArea();
                brdRightPrice.Height = txtRightPrice.Height + 2;
                brdRightPrice.Margin = new Thickness(rect.Right, endY - brdRightPrice.Height / 2, 0, 0);
            }
        }

        /// <summary>
        /// Builds the lock box from the shared lock flag and stores that flag in Tag for the click
        /// handler.
        /// </summary>
        private Border MakeLockBox()
        {
            bool Lock = BusinessDrawLineTools.GetInstance().LockStopLine;
            Border border = new Border();
            var childer = Lock ? lockImage : unlockImage;
            border.Tag = Lock;
            border.SetBorderBrushKey(BrushKeys.L2);
            border.Child = childer;
            return border;
        }

        /// <summary>
        /// Creates the bracket visual and its three bordered labels. It is called the first time
        /// drawing or moving starts; later calls reuse these objects.
        /// </summary>
        private void InitDifControl()
        {
            visualDifLineVisual = new StraightLineVisual();
            brdDif = MakeBoeder();
            brdLeftPrice = MakeBoeder();
            brdRightPrice = MakeBoeder();
            txtDif = MakeTextBlock(HorizontalAlignment.Center, FontKeys.Normal);
            txtLeftPrice = MakeTextBlock(HorizontalAlignment.Right, FontKeys.Small);
            txtRightPrice = MakeTextBlock(HorizontalAlignment.Left, FontKeys.Small);
            brdDif.Child = txtDif;
            brdLeftPrice.Child = txtLeftPrice;
            brdRightPrice.Child = txtRightPrice;

            brdDif.Width = txtDif.Width;
            brdLeftPrice.Width = txtLeftPrice.Width;
            brdRightPrice.Width = txtRightPrice.Width;

            txtDif.SetForegroundKey(BrushKeys.Gray10);
            txtLeftPrice.SetForegroundKey(BrushKeys.Gray10);
            txtRightPrice.SetForegroundKey(BrushKeys.Gray10);
        }
        private Border MakeBoeder()
        {
            var border = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(1) };
            border.SetBorderBrushKey(BrushKeys.Transparent);
            return border;
        }

        /// <summary>
        /// A null fontSize falls back to the smallest font key. Every label starts as wide as the
        /// left axis and as tall as the slider, and the gap label is widened later.
        /// </summary>
        private Label MakeTextBlock(HorizontalAlignment horizontal, string fontSize = null)
        {
            if (fontSize == null)
            {
                fontSize = FontKeys.Smallest;
            }
            var textBlock = new Label();
            textBlock.FontSize = Theme.Fonts[fontSize];
            textBlock.Width = ChartHelpers.LeftAxisWidth;
            textBlock.Height = ChartHelpers.SliderHeight;
            textBlock.VerticalAlignment = VerticalAlignment.Top;
            textBlock.HorizontalContentAlignment = horizontal;
            textBlock.VerticalContentAlignment = VerticalAlignment.Center;
            textBlock.Padding = new Thickness(0, 0, 4, 0);
            textBlock.SetForegroundKey(BrushKeys.Gray10);
            return textBlock;
        }

        /// <summary>
        /// Detaches the bracket visual from the master chart and the three boxes from the manager's
        /// canvas. It is called whenever drawing or moving is switched off.
        /// </summary>
        private void RemoveDifControl()
        {
            LinkManager.Controler.Containers.MasterChart.AdjustVisuals(visualDifLineVisual, VisualType.Outside, VisualLevelType.Default, CurdType.Delete);
            LinkManager.Controler.canvas.Children.Remove(brdDif);
            LinkManager.Controler.canvas.Children.Remove(brdLeftPrice);
            LinkManager.Controler.canvas.Children.Remove(brdRightPrice);
        }

        /// <summary>
        /// Decides whether a mouse-down starts a new line. It refuses while the stop line is
        /// locked, and also when the click is within three pixels of the current trigger price.
        /// Otherwise it dims the line, sends a select-stop-line message carrying this order, and
        /// hides the message row.
        /// </summary>
        public override bool CreateLineWhenMouseDown()
        {
            Canvas canvas = LinkManager.Controler.canvas;
            Point pos = Mouse.GetPosition(canvas);

            if (BusinessDrawLineTools.GetInstance().LockStopLine)
            {
                // The locked tip is shown at mid-height. If the click is within 30 pixels of that
                // height, the tip moves to 10 pixels above the click instead.
                var h = canvas.ActualHeight / 2;
                if (Math.Abs(pos.Y - h) < 30)
                {
                    h = pos.Y - 10;
                }
                TippBox.Show("", "请先解锁云损盈单", canvas, System.Windows.Controls.Primitives.PlacementMode.Top, h, canvas.ActualWidth / 2 - 40, 2);
                this.IsPreCreateLine = false;
                return false;
            }
            var lineMouseY = LinkManager.Controler.GetCurMouseYbyValue(this.StopOrder.TriggerPx);
            if (Math.Abs(pos.Y - lineMouseY) <= 3)
            {
                return false;
            }

            line.Opacity = 0.5;

            this.LinkManager.Controler.SendFuncMessage(BusLineType.StopLine, BusLineFuctionType.SelectStopLine, StopOrder);
            pnlMessage.Visibility = System.Windows.Visibility.Collapsed;
            this.IsPreCreateLine = false;
            return true;
        }
    }
}
