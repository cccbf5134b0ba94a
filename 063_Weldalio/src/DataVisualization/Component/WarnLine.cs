/*
 * Draws a dashed horizontal warning line across the chart's plot area. Above the line sits a
 * message strip made of a lock toggle, a flag box, and a condition box holding the direction text
 * and the price. The owning manager places the line by Y through UpdateLineMessage, UpdateWarnLine
 * or MoveLine. MoveLine writes the dragged value into warnData and works out the direction again
 * against the manager's latest price. OperateData sends an add, edit or delete to the warning
 * service, using ResourceWarnData as the stored record. The lock icon flips a shared
 * LockWarningLine flag and raises a change event.
 */
using Weldalio.BusinessModule;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Warn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using FuturePosition = Weldalio.Interface.Rpc.FuturePosition;

namespace Weldalio.DataVisualization.Component
{
    public class WarnLine : BusBaseLine
    {
        /// <summary>
        /// ResourceWarnData is the stored warning that edits and deletes are sent from; warnData
        /// holds the values shown and changed by dragging.
        /// </summary>
        public Weldalio.Sdk.Warn.WarnDataModel ResourceWarnData { get; set; }
        public Weldalio.Sdk.Warn.WarnDataModel warnData { get; set; }
        public override BusLineType lineType => BusLineType.WarnLine;
        
        /// <summary>
        /// Starts as null, so the first UpdateLineMessage call never matches it and always lays the
        /// line out.
        /// </summary>
        private bool? _isSimple =null;
        private WeldalioIcon lockImage;
        private WeldalioIcon unlockImage;
        private Border borLock;
        private Border borFlag;
        private Border borConditio;
        /// <summary>
        /// Holds labTag and then labPrice, and becomes the child of borConditio.
        /// </summary>
        private DockPanel pnlCondition = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            LastChildFill=false,
        };
        private Label labTag = new Label()
        {
            FontSize = 12,
            Padding = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
        };
        private Label labPrice = new Label()
        {
            FontSize = 12,
            Padding = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
        };
        public WarnLine(Component.BusLineBaseManager linkManager) : base(linkManager)
        {
            // Both icons are created before MakeLockBox, because it picks one of them as the lock
            // box's child.
            this.line = MakeLine();
            this.SetLineStyle(false);

            this.lockImage = CreateImgae("GeometryGroup.Lock");
            this.unlockImage = CreateImgae("GeometryGroup.UnLock");
            this.borLock = MakeLockBox();
            this.borFlag = MakeMessageBox();
            this.borConditio = MakeMessageBox();
            this.borConditio.Margin = new Thickness(4, 0, 0, 0);

            this.pnlMessage.Children.Add(this.borLock);
            this.pnlMessage.Children.Add(this.borFlag);
            this.pnlMessage.Children.Add(this.borConditio);
            this.borConditio.Child = this.pnlCondition;

            this.labTag.SetBackgroundKey(BrushKeys.Transparent);
            this.labTag.SetForegroundKey(BrushKeys.C2);
            this.labTag.FontSize = 10;
            this.pnlCondition.Children.Add(this.labTag);

            this.labPrice.SetBackgroundKey(BrushKeys.Transparent);
            this.labPrice.SetForegroundKey(BrushKeys.C1);
            this.labPrice.FontSize = 10;
            this.pnlCondition.Children.Add(this.labPrice);

            // Both icons share one handler, which reads the current state from the parent box's
            // Tag rather than from the icon.
            this.lockImage.MouseLeftButtonDown += this.BtnLock_MouseLeftButtonDown;
            this.unlockImage.MouseLeftButtonDown += this.BtnLock_MouseLeftButtonDown;
        }
        private Border MakeLockBox()
        {
            var isLock = BusinessDrawLineTools.GetInstance().LockWarningLine;
            var box = new Border();
            var icon = isLock ? this.lockImage : this.unlockImage;
            // Tag keeps the lock state as a bool; BtnLock_MouseLeftButtonDown casts it back, so it
            // must always hold a bool.
            box.Tag = isLock;
            Weldalio.UI.Controls.BorderExtension.SetBorderBrushKey(box, BrushKeys.L2);
            box.Child = icon;
            return box;
        }
        public void LoadData(Weldalio.Sdk.Warn.WarnDataModel warnData)
        {
            this.warnData = warnData;
        }
        public override void AddToCanvas(Canvas canvas)
        {
            canvas.Children.Add(this.line);
            canvas.Children.Add(this.pnlMessage);
        }
        public override void RemoveFromCanvas(Canvas canvas)
        {
            canvas.Children.Remove(this.line);
            canvas.Children.Remove(this.pnlMessage);
        }
        public override void MoveLine(Rect plotArea, double value, double mouseY)
        {
            // The dragged price is stored as text, and the direction is recomputed from it before
            // the line is redrawn.
            this.warnData.value = value.ToString();
            this.warnData.warn_type = this.GetWarnType();
            this.UpdateWarnLine(plotArea, mouseY);
        }
        public override void SetLineVisibility(Visibility visibility)
        {
            this.line.Visibility = visibility;
            this.pnlMessage.Visibility = visibility;
        }
        public override void SetLineStyle(bool addWidth)
        {
            this.line.Stroke = Theme.Brushes[BrushKeys.Blue6];
            this.line.StrokeThickness = 1 + (addWidth ? 1 : 0);
            // A dash array of { 3 } gives equal dashes and gaps of three stroke widths; addWidth
            // raises the thickness from 1 to 2.
            this.line.StrokeDashArray = new DoubleCollection() { 3 };//虚线类型
        }
        public override void UpdateLineMessage(bool isSimple, Rect plotArea, double mouseY)
        {
            // A repeat call with the same isSimple returns before anything moves, so later
            // position changes must go through UpdateWarnLine or MoveLine.
            if (this._isSimple == isSimple)
                return;
            this._isSimple = isSimple;
            if (isSimple)
                this.labTag.Visibility = Visibility.Collapsed;
            else
                this.labTag.Visibility = Visibility.Visible;
            this.UpdateWarnLine(plotArea, mouseY);
        }
        public void UpdateWarnLine(Rect plotArea, double mouseY)
        {
            this.line.X1 = plotArea.Left;
            this.line.Y1 = mouseY;
            this.line.X2 = plotArea.Right;
            this.line.Y2 = mouseY;

            var condText = string.Empty;
            // Direction text appears only for Normal warnings in full mode; in every other case
            // labTag is empty.
            if (warnData.warn_type == WarnCondType.Fall && warnData.WarnStatus == WarnStatus.Normal && this._isSimple == false)
                condText = $"  价格下跌到";
            else if (warnData.warn_type == WarnCondType.Rise && warnData.WarnStatus == WarnStatus.Normal && this._isSimple == false)
                condText = $"  价格上涨到";
            this.labTag.Content = condText;
            this.labPrice.Content = $" {warnData.value}  ";

            UpdateTextAndPoint(this.borLock, "");
            // The strip width adds each box's width and side margins. Example: lock 16 and flag 40
            // give 56, text widths 50 and 30 give a condition box of 90, and with its left margin
            // of 4 the strip is 150.
            double width = this.borLock.Width + this.borLock.Margin.Left + this.borLock.Margin.Right;
            bool isLock = BusinessDrawLineTools.GetInstance().LockWarningLine;
            this.borLock.Child = isLock ? this.lockImage : this.unlockImage;
            this.borLock.Tag = isLock;

            UpdateTextAndPoint(this.borFlag, "预警线");
            width = width + this.borFlag.Width + this.borFlag.Margin.Left + this.borFlag.Margin.Right;

            var widLabel1 = 0.0;
            // The condition text counts toward the width only while labTag is visible, so simple
            // mode gives a narrower box.
            if (this.labTag.Visibility == Visibility.Visible)
            {
                var ft = Helpers.MakeFormattedText(condText, this.labTag.Foreground, this.labTag.FontSize);
                widLabel1 += ft.Width;
            }
            var ft1 = Helpers.MakeFormattedText(this.labPrice.Content.ToString(), this.labPrice.Foreground, this.labPrice.FontSize);
            this.borConditio.Width = widLabel1 + ft1.Width + 10;
            this.pnlMessage.Width = width + this.borConditio.Width + this.borConditio.Margin.Left;
            this.pnlMessage.Height = this.borFlag.Height;

            var isBusy = false;
            // Only for trend charts is isBusy true, and only outside the 11:30 to 15:15 window;
            // Convert.ToDateTime on a time-only string uses today's date.
            if (this.LinkManager.Controler.IsTrend)
            {
                var cTime1 = Convert.ToDateTime("11:30");
                var cTime2 = Convert.ToDateTime("15:15");
                isBusy = !(DateTime.Now > cTime1 && DateTime.Now < cTime2);
            }
            // When busy, the lock box moves to the end and the strip is right-aligned 4 units
            // inside the plot. Otherwise the lock box goes first, the strip widens by 5 and starts
            // at the plot's left edge. Removing before adding keeps a single copy, and the strip
            // sits flag height plus 1 above the line.
            if (isBusy)
            {
                this.pnlMessage.Children.Remove(this.borLock);
                this.pnlMessage.Children.Add(this.borLock);
            }
            else
            {
                this.pnlMessage.Children.Remove(this.borLock);
                this.pnlMessage.Children.Insert(0, this.borLock);
                this.pnlMessage.Width = this.pnlMessage.Width + 5;
            }
            
            this.pnlMessage.Margin = isBusy ?
                new Thickness(plotArea.Right - this.pnlMessage.Width - 4, mouseY - this.borFlag.Height - 1, 0, 0) :
                new Thickness(plotArea.Left, mouseY - this.borFlag.Height - 1, 0, 0);
        }
        public WarnCondType GetWarnType()
        {
            // Outside a drag or draw, the stored type is returned as is. During one, the manager
            // must be a WarnLineManager: with lastest 100, a value of 105 gives Rise, and 100 or
            // 95 gives Fall.
            if (this.IsMoving == false && this.IsDrawing == false)
                return this.warnData.warn_type;

            var linkManager = this.LinkManager as WarnLineManager;
            var value = Convert.ToDouble(this.warnData.value);
            if (linkManager.lastest < value)
                return WarnCondType.Rise;
            else
                return WarnCondType.Fall;
        }
        //预警
        public override async void OperateData(Weldalio.Interface.Rpc.DataOperateTypes operateType)
        {
            try
            {
                if (operateType == Weldalio.Interface.Rpc.DataOperateTypes.EDIT)
                {
                    // An edit whose value and type equal the stored warning sends nothing; a null
                    // ResourceWarnData falls through to the logged early return below.
                    if (warnData.value == ResourceWarnData?.value && warnData.warn_type == ResourceWarnData?.warn_type)
                        return;
                }
                var resInfo = new Flight.Base.ResultInfo();
                if (operateType == Weldalio.Interface.Rpc.DataOperateTypes.ADD)
                {
                    // A new warning takes its templates from WarnTypeJsonMap by warn_type and its
                    // comment from GetComment before it is sent.
                    warnData.templates = Weldalio.Sdk.Warn.WarnHelper.WarnTypeJsonMap[warnData.warn_type];
                    this.warnData.comment = warnData.GetComment();
                    resInfo = await AppService.GetService<Weldalio.Interface.Rpc.IWarnManagerService>().AddNewWarn(warnData.ToDto(), default(ImageType));
                }
                else if (operateType == Weldalio.Interface.Rpc.DataOperateTypes.EDIT)
                {
                    if (ResourceWarnData == null)
                    {
                        LogHelper.Quote.LogError($"WarnLine Operate ResourceWarnData is null,warnData.code:{warnData?.security.Code} warnData.value:{warnData?.value}");
                        return;
                    }
                    // The stored warning is reset to Normal and takes warnData's values, then the
                    // whole record is sent as the update.
                    ResourceWarnData.WarnStatus = WarnStatus.Normal;
                    ResourceWarnData.UpdateWarnData(warnData);
                    resInfo = await AppService.GetService<Weldalio.Interface.Rpc.IWarnManagerService>().UpdateWarnData(ResourceWarnData.ToDto());
                }
                else if (operateType == Weldalio.Interface.Rpc.DataOperateTypes.Delete)
                {
                    resInfo = await AppService.GetService<Weldalio.Interface.Rpc.IWarnManagerService>().DeleteWarnData(ResourceWarnData.ToDto(), true);
                }
                // A service error shows a failure tip naming the operation; exceptions from any
                // branch are logged here instead of leaving this async void method.
                if (resInfo.IsError)
                    MessageTipWindowShow.GlobalTipShow("预警" + Flight.Base.Extension.GetEnumDescription(operateType) + "失败，请稍后再试", TipIconKeys.Fail, null, 3);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnLine.OperateData", "");
            }
        }
        private void BtnLock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var icon = sender as WeldalioIcon;
            var box = icon.Parent as Border;
            var isLock = (bool)box.Tag;
            // Flips the shared LockWarningLine flag and announces it through
            // InvokeWarningLineChanged; Handled keeps the click from routing on to parent
            // elements.
            isLock = !isLock;
            box.Child = isLock ? this.lockImage : this.unlockImage;
            box.Tag = isLock;
            BusinessDrawLineTools.GetInstance().LockWarningLine = isLock;
            AppService.ConsoleEvent.InvokeWarningLineChanged();
            e.Handled = true;
        }
    }
}
