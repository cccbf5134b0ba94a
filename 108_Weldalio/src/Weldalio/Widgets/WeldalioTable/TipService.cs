/*
 * Static helpers shared by table hover popups: the nearest global tooltip, a floating mini chart
 * and sticky-note bubbles. ShowTip and HideTip find the GlobalTip of the nearest ancestor
 * implementing IGloabalTipInterface, place it under the target, and hand delayed showing and
 * hiding to SourcePopupHelper. The chart popup wraps one chart widget created once and opens
 * through a 100 ms one-shot timer, so a close request within that time cancels the open.
 * NoteBubble and IsBubbleShow hold the current bubble from ShowBubble until HideBubble.
 */
using Weldalio.CompositeControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Application = System.Windows.Application;
using Timer = System.Timers.Timer;

namespace Weldalio.Widgets.WeldalioTable
{
    public static class TipService
    {
        private static WeldalioPopUp _chartTipPopup;
        /// <summary>
        /// 显示tip
        /// </summary>
        public static GlobalToolTip ShowTip(FrameworkElement DepencyObject, FrameworkElement uiContent, double horizontalOffset, double verticalOffset, bool delayShow = false)
        {
            // When no ancestor provides a GlobalTip, nothing is shown and null is returned.
            var GlobalTip = DepencyObject.get_nearest_parent_with_type<IGloabalTipInterface>()?.GlobalTip;
            if (GlobalTip is not null)
            {
                GlobalTip.Placement = PlacementMode.Bottom;
                GlobalTip.Content = uiContent;
                GlobalTip.HorizontalOffset = horizontalOffset;
                // Flips the tip above the point when it would run past the target's bottom. Offset
                // 30, content height 50 and target height 60 give 80 > 60, so 30 - 50 +
                // CustomCellOffset is used.
                var verticalOffset2 = verticalOffset + uiContent.Height > DepencyObject.ActualHeight
                    ? verticalOffset - uiContent.Height + SourcePopupHelper.CustomCellOffset
                    : verticalOffset;
                // A negative or NaN result falls back to the unflipped offset; NaN arises when the
                // content has no explicit Height.
                if (verticalOffset2 < 0 || double.IsNaN(verticalOffset2))
                {
                    verticalOffset2 = verticalOffset;
                }

                // The unflipped offset and the target height are stored for SourcePopupHelper's
                // own placement of delayed popups.
                SourcePopupHelper.CustomShowPopInfo.VerticalOffset = verticalOffset;
                SourcePopupHelper.CustomShowPopInfo.DepencyObjectActualHeight = DepencyObject.ActualHeight;
                GlobalTip.VerticalOffset = verticalOffset2;
                GlobalTip.PlacementTarget = DepencyObject;
                // A tip that is already open, or a visible helper popup, has just been refilled
                // and repositioned and is not reopened.
                if (GlobalTip.IsOpen || SourcePopupHelper.PopupIsVisible())
                {
                    return GlobalTip;
                }
                if (!GlobalTip.IsOpen)
                {
                    // Opening runs on the application's dispatcher. With delayShow the helper
                    // decides when its popup appears, and GlobalTip is not opened directly.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (delayShow)
                        {
                            //用于悬浮筛选名称/颜色块等表头小块的提示时限制只有悬浮时间达到设置的弹出阈值才展示
                            SourcePopupHelper.PopupShow(true);
                        }
                        else
                        {
                            GlobalTip.IsOpen = true;
                        }
                    });
                }
                return GlobalTip;
            }
            return null;
        }
        /// <summary>
        /// 隐藏Tip
        /// </summary>
        public static void HideTip(FrameworkElement DepencyObject, bool delayShow = false)
        {
            if (DepencyObject == null) return;
            // With delayShow only the helper's popup is hidden and GlobalTip is left as it is;
            // otherwise the nearest GlobalTip is closed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (delayShow)
                {
                    //用于客户端筛选的悬浮提示时限制只有悬浮时间达到设置的弹出阈值才收缩
                    SourcePopupHelper.PopupHide();
                    return;
                }
                var GlobalTip = DepencyObject.get_nearest_parent_with_type<IGloabalTipInterface>()?.GlobalTip;
                if (GlobalTip is not null)
                {
                    GlobalTip.IsOpen = false;
                }
            });
        }

        /// <summary>
        /// Built once when TipService is first used and shared by every chart popup, so changing it
        /// affects all of them.
        /// </summary>
        public static readonly Widget ChartWidget = TipChart();
        private static Widget TipChart()
        {
            var chartgrid = Helpers.MakeChartNumber01(ChartGroupBarTypes.NumberGrid5);
            chartgrid.SetBackgroundKey(BrushKeys.Transparent);
            chartgrid.CastGroup = WidgetGroups.NoGroup;
            chartgrid.Opacity = 0.8;
            return chartgrid;
        }
        public static Rect MouseRect { get; set; }
        public static WeldalioPopUp ChartTipPopup
        {
            get
            {
                // Created on first access, so this getter does not return null.
                _chartTipPopup ??= MakeChartTipPopup(ChartWidget);
                return _chartTipPopup;
            }
        }
        public static Timer MouseOverTimer { get; set; }
        public static void SetChartPopupOpen(bool isOpen)
        {
            if (isOpen)
            {
                if (MouseOverTimer == null)
                {
                    // A single timer is created and then reused; AutoReset false makes each Start
                    // fire at most once, 100 ms later.
                    MouseOverTimer = new Timer(100)
                    {
                        AutoReset = false
                    };
                    MouseOverTimer.Elapsed += ChartPopupOpenEventHandler;
                }
                MouseOverTimer.Start();
            }
            else
            {
                // Stopping the timer cancels an open that is still pending.
                MouseOverTimer?.Stop();
                if (ChartTipPopup != null)
                    ChartTipPopup.IsOpen = false;
            }
        }
        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread, so IsOpen is set through the
        /// application dispatcher.
        /// </summary>
        public static void ChartPopupOpenEventHandler(object source, System.Timers.ElapsedEventArgs e)
        {
            MouseOverTimer.Stop();
            if (ChartTipPopup != null)
                Application.Current.Dispatcher.Invoke(() => {ChartTipPopup.IsOpen = true; });
        }
        private static WeldalioPopUp MakeChartTipPopup(Widget chartgrid)
        {
            var border = new Border()
            {
                BorderThickness = new Thickness(1),
                Child = new DockPanel() { Children = { chartgrid } }
            };
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
            // A 400 by 220 popup placed to the left of its target; StaysOpen keeps it up when
            // focus leaves, and SetChartPopupOpen(false) closes it.
            return new WeldalioPopUp()
            {
                StaysOpen = true,
                IsOpen = false,
                Height = 220,
                Width = 400,
                AllowsTransparency = true,
                Child = border,
                Focusable = true,
                Placement = PlacementMode.Left
            };
        }
        public static BubbleWrapper NoteBubble { get; set; }
        public static bool IsBubbleShow { get; set; }
        public static Rect BubbleRect { get; set; }
        public static void ShowBubble(FrameworkElement TargetUIElement, SecurityStickyNote Lbl_StickyNote, double horizontalOffset, double verticalOffset, string securityName)
        {
            // Each call builds a new bubble below and to the right of the target, with the given
            // offsets, and replaces the NoteBubble reference.
            NoteBubble = new BubbleWrapper(TargetUIElement, null, PositionType.Bottom, PositionType.Right, false)
            {
                CloseType = BubbleCloseType.InvisibleCloseParentMouseLeaveAndMoveCursorOut
            };
            NoteBubble.XOffset = horizontalOffset;
            NoteBubble.YOffset = verticalOffset;
            NoteBubble.ShowNote(Lbl_StickyNote, securityName);
            IsBubbleShow = true;
        }
        public static void HideBubble()
        {
            // Does nothing when no bubble is held; otherwise closes it and clears both NoteBubble
            // and IsBubbleShow.
            if (NoteBubble != null)
            {
                NoteBubble.Close();
                NoteBubble = null;
                IsBubbleShow = false;
            }
        }
    }
}
