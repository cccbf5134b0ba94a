/*
 * Shows a conditional futures order as a horizontal line across the plot area, with a panel of
 * small boxes above it, and sends order operations through the future helper command. Init must
 * run before AddToCanvas or any update, because Init builds the line and the six boxes; the
 * constructor only prepares the lock and unlock images. ShowLine switches between a simple view
 * (flag plus price) and a full view (condition, order text, lock toggle and stop type).
 * UpdateConditionLine then sizes each visible box and places the panel at the line. Dragging
 * rewrites the order's condition price and comparison, and the lock toggle state lives on the
 * shared DrawLineTools_instance.
 */
using Weldalio.DrawLineLib;
using Weldalio.Resource.Cursors;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Common;

namespace Weldalio.DataVisualization.Component
{
    public class ConditionLine : BusBaseLine
    {
        /// <summary>
        /// Resource names for the two lock images, loaded through CreateImgae in the constructor.
        /// </summary>
        private string img_lock_path = "Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool.DrawLineResources.lock.png";
        private string img_unlock_path = "Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool.DrawLineResources.unlock.png";

        /// <summary>
        /// Labels keyed by PricType for GetOrderString; code 0 is never looked up there, because
        /// that case prints LimitPrice instead.
        /// </summary>
        private Dictionary<int, string> _priceTypeNameDic = new Dictionary<int, string>() {
            {0,"指定价" },
            {1,"市价" },
            {2,"对手价" },
            {3,"排队价" },
            {4,"超价" },
            {5,"中间价" },
            {6,"最新价" }
        };

        /// <summary>
        /// Keyed by StopType. A StopType missing here drops StopBorder from the panel in
        /// AddToCanvas and skips its label; "12" and "21" share one label.
        /// </summary>
        private Dictionary<string, string> _stopTypeNameDic = new Dictionary<string, string>()
        {
            {"1","止盈" },
            {"2","止损" },
            {"12","损盈" },
            {"21","损盈" },
        };

        private Image lockImage;
        private Image unlockImage;
        private DockPanel _pnlMessage = new DockPanel() { LastChildFill = false };
        /// <summary>
        /// Null until the first ShowLine call, so that call always applies a view, since null
        /// equals neither true nor false.
        /// </summary>
        private bool? isSimple = null;

        public FuturesConditionOrder ConditionOrder { get; set; }

        public Border FlagBorder { get; set; }
        public Border SimpleInfoBorder { get; set; }
        public Border ConditionBorder { get; set; }
        public Border OrderBorder { get; set; }
        public Border LockBorder { get; set; }
        public Border StopBorder { get; set; }
        /// <summary>
        /// Both images share the same handlers, so whichever one is LockBorder's current child
        /// toggles the state.
        /// </summary>
        public ConditionLine(BusLineBaseManager linkManager) : base(linkManager)
        {
            this.lockImage = this.CreateImgae(img_lock_path);
            this.unlockImage = this.CreateImgae(img_unlock_path);
            this.lockImage.MouseDown += this.LockImage_MouseDown;
            this.unlockImage.MouseDown += this.LockImage_MouseDown;
            this.lockImage.MouseMove += this.LockImage_MouseMove;
            this.unlockImage.MouseMove += this.LockImage_MouseMove;
        }
        /// <summary>
        /// The boxes are all docked left in the order they are added, which is their left-to-right
        /// order on screen; LastChildFill is false, so the last box keeps its own width.
        /// </summary>
        public void Init(FuturesConditionOrder order)
        {
            this.ConditionOrder = order;
            this.line = this.MakeLine();
            this.FlagBorder = this.MakeMessageBox();
            this.SimpleInfoBorder = this.MakeMessageBox();
            this.ConditionBorder = this.MakeMessageBox();
            this.OrderBorder = this.MakeMessageBox();
            this.LockBorder = this.MakeLockBox();
            this.StopBorder = this.MakeMessageBox();
            this._pnlMessage.Children.Add(this.FlagBorder);
            this._pnlMessage.Children.Add(this.SimpleInfoBorder);
            this._pnlMessage.Children.Add(this.ConditionBorder);
            this._pnlMessage.Children.Add(this.OrderBorder);
            this._pnlMessage.Children.Add(this.LockBorder);
            this._pnlMessage.Children.Add(this.StopBorder);
            DockPanel.SetDock(this.FlagBorder, Dock.Left);
            DockPanel.SetDock(this.SimpleInfoBorder, Dock.Left);
            DockPanel.SetDock(this.ConditionBorder, Dock.Left);
            DockPanel.SetDock(this.OrderBorder, Dock.Left);
            DockPanel.SetDock(this.LockBorder, Dock.Left);
            DockPanel.SetDock(this.StopBorder, Dock.Left);
            DockPanelExtension.SetBackgroundKey(this._pnlMessage, BrushKeys.Transparent);
        }

        /// <summary>
        /// Tag must hold the lock state as a bool, because LockImage_MouseDown casts it and flips
        /// it.
        /// </summary>
        public Border MakeLockBox()
        {
            bool lockLine = DrawLineTools_instance.instance.LockContitionLine;
            Border border = new Border();
            Image image = lockLine ? this.lockImage : this.unlockImage;
            border.Tag = lockLine;
            border.BorderThickness = new Thickness(1.0);
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L2);
            border.Child = image;
            return border;
        }

        public override BusLineType lineType => BusLineType.ConditionLine;

        /// <summary>
        /// StopBorder is removed from the panel rather than hidden, so a later ShowLine that sets
        /// it Visible does not bring it back, and the width sum leaves it out.
        /// </summary>
        public override void AddToCanvas(Canvas canvas)
        {
            canvas.Children.Add(this.line);
            canvas.Children.Add(this._pnlMessage);
            if (!_stopTypeNameDic.ContainsKey(this.ConditionOrder.StopType))
            {
                this._pnlMessage.Children.Remove(this.StopBorder);
            }
        }

        public override void RemoveFromCanvas(Canvas canvas)
        {
            canvas.Children.Remove(this.line);
            canvas.Children.Remove(this._pnlMessage);
        }

        /// <summary>
        /// The new price is stored before GetPricetype runs, because GetPricetype compares that
        /// price with the manager's latest price.
        /// </summary>
        public override void MoveLine(Rect plotArea, double value, double mouseY)
        {
            this.ConditionOrder.ConditionPrice = value.ToString();
            this.ConditionOrder.ConditionType = this.GetPricetype();
            this.UpdateConditionLine(plotArea, mouseY);
        }

        /// <summary>
        /// Spans the line across the plot area at mouseY and refreshes box text for the current
        /// view; while isSimple is null or false, the full-view boxes are filled. It then sizes the
        /// panel and positions it.
        /// </summary>
        public void UpdateConditionLine(Rect plotArea, double mouseY)
        {
            this.line.X1 = plotArea.Left;
            this.line.Y1 = mouseY;
            this.line.X2 = plotArea.Right;
            this.line.Y2 = mouseY;
            this.UpdateTextAndPoint(this.FlagBorder, "条件单");
            if (this.isSimple == true)
            {
                UpdateTextAndPoint(SimpleInfoBorder, ConditionOrder.ConditionPrice);
            }
            else
            {
                string conditionStr = (GetPricetype().Equals(">=") ? "价格上涨到" : "价格下跌到") + "  " + ConditionOrder.ConditionPrice;
                this.UpdateTextAndPoint(ConditionBorder, conditionStr);
                this.UpdateTextAndPoint(this.OrderBorder, this.GetOrderString(this.ConditionOrder));
                if (_stopTypeNameDic.ContainsKey(this.ConditionOrder.StopType))
                {
                    string stopType = _stopTypeNameDic[this.ConditionOrder.StopType];
                    this.UpdateTextAndPoint(this.StopBorder, stopType);
                }
                this.UpdateTextAndPoint(this.LockBorder, "锁定");
            }
            // Width is the sum of visible borders plus 4 each to match the 4-pixel left margin,
            // e.g. 40 and 16 wide give 64. Borders of the other view are collapsed, so they take no
            // layout space and are left out of this sum.
            double width = 0;
            foreach (var child in _pnlMessage.Children)
            {
                if ((child as FrameworkElement).Visibility == Visibility.Visible)
                {
                    width += (child as Border).Width + 4;
                }
            }
            _pnlMessage.Width = width;
            _pnlMessage.Height = this.FlagBorder.Height;

            // The panel is right-aligned at plotArea.Right and raised 1 pixel only when the
            // controller reports IsTrend and the current time is at or before 11:30 or at or after
            // 15:15 today. Otherwise it starts at plotArea.Left. For mouseY 200 and a flag height
            // of 17, the top margin is 183, or 182 when right-aligned.
            bool isTrend = false;
            if (LinkManager.Controler.IsTrend)
            {
                DateTime day212 = Convert.ToDateTime("11:30");
                DateTime day213 = Convert.ToDateTime("15:15");
                isTrend = !(DateTime.Now > day212) || !(DateTime.Now < day213);
            }
            this._pnlMessage.Margin = isTrend ? new Thickness(plotArea.Right - width, mouseY - this.FlagBorder.Height - 1.0, 0.0, 0.0) : new Thickness(plotArea.Left, mouseY - this.FlagBorder.Height, 0.0, 0.0);
        }

        /// <summary>
        /// A TextBlock box is sized from the text measured at size 10, with 5 added to the height
        /// and 6 to the width; for example, text 30 wide and 12 high gives a box of 36 by 17. Any
        /// other child, such as the lock image, gets a fixed 16 by 16, and the text is ignored. The
        /// 4-pixel left margin is matched by the +4 per box in UpdateConditionLine.
        /// </summary>
        public void UpdateTextAndPoint(Border border, string text)
        {
            if (border == null)
            {
                return;
            }
            FormattedText formattedText = Weldalio.UI.Theme.Fonts.MakeFormattedText(text, (Brush)System.Windows.Media.Brushes.White, 10.0);
            if (border.Child is TextBlock)
            {
                (border.Child as TextBlock).Text = text;
                border.Height = formattedText.Height + 5.0;
                border.Width = formattedText.Width + 6.0;
            }
            else
            {
                border.Height = 16.0;
                border.Width = 16.0;
            }
            border.Margin = new Thickness(4.0, 0.0, 0.0, 0.0);
        }

        /// <summary>
        /// PricType 0 prints LimitPrice, while other codes use the dictionary label; an unknown
        /// code leaves price null, which concatenates as empty. OffsetFlag 1 picks an opening word
        /// by direction, and any other flag picks a closing word. For example, PricType 0,
        /// LimitPrice 3500, OffsetFlag 1, direction 1 and Volumn 2 give the prefix, "3500", the
        /// direction-1 word, "2" and the suffix.
        /// </summary>
        private string GetOrderString(FuturesConditionOrder conditionOrder)
        {
            string price = string.Empty;
            if (conditionOrder.PricType == 0)
            {
                price = conditionOrder.LimitPrice.ToString();
            }
            else
            {
                _priceTypeNameDic.TryGetValue(conditionOrder.PricType, out price);
            }
            string offsetFlag = conditionOrder.OffsetFlag == 1 ? (conditionOrder.direction == 1 ? "买" : "卖") : (conditionOrder.direction == 1 ? "平空" : "平多");
            return "以" + price + offsetFlag + conditionOrder.Volumn.ToString() + "手";
        }

        public override void SetLineVisibility(Visibility visibility)
        {
            this.line.Visibility = visibility;
            this._pnlMessage.Visibility = visibility;
        }

        /// <summary>
        /// Returns without redrawing when the view is unchanged, so repositioning after a move
        /// relies on UpdateConditionLine. Entering the full view re-reads the shared lock state, so
        /// a toggle made on another line is shown here.
        /// </summary>
        public override void ShowLine(bool isSimple, Rect plotArea, double mouseY)
        {
            if (this.isSimple == isSimple)
            {
                return;
            }
            this.isSimple = isSimple;
            if (isSimple)
            {
                ConditionBorder.Visibility = Visibility.Collapsed;
                SimpleInfoBorder.Visibility = Visibility.Visible;
                OrderBorder.Visibility = Visibility.Collapsed;
                LockBorder.Visibility = Visibility.Collapsed;
                StopBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                ConditionBorder.Visibility = Visibility.Visible;
                SimpleInfoBorder.Visibility = Visibility.Collapsed;
                OrderBorder.Visibility = Visibility.Visible;
                LockBorder.Visibility = Visibility.Visible;
                StopBorder.Visibility = Visibility.Visible;
                bool lockLine = DrawLineTools_instance.instance.LockContitionLine;
                LockBorder.Child = lockLine ? this.lockImage : this.unlockImage;
                LockBorder.Tag = lockLine;
            }
            this.UpdateConditionLine(plotArea, mouseY);
        }

        /// <summary>
        /// The line is hit within 3 pixels above or below Y1 at any X; the panel and the stop box
        /// are tested with WPF's IsMouseOver.
        /// </summary>
        public override bool GetIsMouseOver(Point point, out bool isMouseOnMsgBorder)
        {
            bool isMouseOnLine = point.Y > this.line.Y1 - 3.0 && point.Y < this.line.Y1 + 3.0;
            isMouseOnMsgBorder = this._pnlMessage.IsMouseOver;
            return isMouseOnLine || isMouseOnMsgBorder || this.StopBorder.IsMouseOver;
        }

        public override void OperateData(DataOperateTypes operateType)
        {
            // A modify is skipped when the price equals SourceConditionPrice; this is a
            // string comparison, so "10" and "10.0" count as different.
            if (operateType == DataOperateTypes.DataOperateType_Modify)
            {
                if (ConditionOrder.ConditionPrice == ConditionOrder.SourceConditionPrice)
                    return;
            }
            // The order carries the operation type and is serialized with ToFlightString into the
            // command argument, which is executed against the main window.
            var commandArg = new FutureHelperCommandArg();
            commandArg.CommandType = FutureCommandType.OperateConditionOrder;
            commandArg.MessageType = CommandMessageType.Future;
            this.ConditionOrder.operateType = operateType;
            commandArg.MessageArg = new object[] { this.ConditionOrder.ToFlightString() };
            ConsoleCommands.future_helper_command.command.Execute(commandArg, Application.Current.MainWindow);
        }

        /// <summary>
        /// Outside a move or draw, the stored ConditionType is returned unchanged. Otherwise it is
        /// chosen against the manager's latest price: with condition 3550, a latest of 3600 gives
        /// "&lt;=" and a latest of 3500 gives "&gt;=". At an equal price, an existing ConditionType
        /// is kept, and an empty one becomes "&lt;=" for direction 1 and "&gt;=" for any other
        /// direction.
        /// </summary>
        public string GetPricetype()
        {
            if (!IsMoving && !IsDrawing)
            {
                return ConditionOrder.ConditionType;
            }
            var lineManager = this.LinkManager as ConditionLineManager;
            double value = Convert.ToDouble(this.ConditionOrder.ConditionPrice);
            if (lineManager.lastest > value)
            {
                return "<=";
            }
            else if (lineManager.lastest < value)
            {
                return ">=";
            }
            else
            {
                if (string.IsNullOrEmpty(this.ConditionOrder.ConditionType))
                {
                    if(this.ConditionOrder.direction != 1)
                    {
                        return ">=";
                            
                    }
                    return "<=";
                }
                return this.ConditionOrder.ConditionType;
            }
        }

        /// <summary>
        /// Flips the bool in the parent border's Tag, swaps in the matching image and writes the
        /// new state to the shared LockContitionLine. Handled keeps the click from bubbling to
        /// parent elements.
        /// </summary>
        private void LockImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Border parent = (sender as Image).Parent as Border;
            bool tag = !(bool)parent.Tag;
            parent.Child = tag ? this.lockImage : this.unlockImage;
            parent.Tag = tag;
            DrawLineTools_instance.instance.LockContitionLine = tag;
            e.Handled = true;
        }

        /// <summary>
        /// Forces the default cursor over the lock image and marks the move handled so it does not
        /// bubble further.
        /// </summary>
        private void LockImage_MouseMove(object sender, MouseEventArgs e)
        {
            this.LinkManager.Controler.SetCursor(HelperFunctions.DefaultCursor);
            e.Handled = true;
        }
    }
}
