/*
 * Handles hover over a grid name cell. Show finds the mouse position inside the cell. If the mouse
 * is over the marker and the cell has a timestamped sticky note, it shows the note bubble and
 * closes the chart. Elsewhere, when enabled, it points a lazily built chart widget at the cell's
 * security and arms a 100 ms one-shot timer; the timer's handler opens the popup on the UI thread.
 * Hide closes both. All state lives in the implementer's properties, which the extensions fill on
 * first use.
 */
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Context;
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Hover behaviour for a grid name cell: over the marker it shows the sticky note, elsewhere it
    /// shows a delayed live trend chart. The state is the implementer's; the behaviour is in
    /// CellMouseOverShowExtensions (net48 runs no default interface methods).
    /// </summary>
    public interface ICellMouseOverShow
    {
        bool ShowCurrentTrend { get; set; }

        BubbleWrapper NoteBubble { get; set; }

        System.Timers.Timer MouseOverTimer { get; set; }

        WeldalioPopUp chartTipPopup { get; set; }

        Widget chartWidget { get; set; }

        /// <summary>The mouse moves over a cell (CellMouseOverShowExtensions.Show unless the implementer draws its own).</summary>
        void Show(FrameworkElement TargetUIElement, MouseEventArgs e);

        /// <summary>The mouse leaves a cell.</summary>
        void Hide(UIElement TargetUIElement, MouseEventArgs e);
    }

    /// <summary>
    /// The hover behaviour of an ICellMouseOverShow, on its own state.
    /// </summary>
    public static class CellMouseOverShowExtensions
    {
        public static void Show(this ICellMouseOverShow provider, FrameworkElement TargetUIElement, MouseEventArgs e)
        {
            Point mouse = e.GetPosition(TargetUIElement);

            // Any exception in Show is reported to the APM centre with the widget name and "Show",
            // then swallowed.
            try
            {
                // Targets other than WeldalioGridNameCell get no hover behaviour.
                if (TargetUIElement is WeldalioGridNameCell cell)
                {
                    var markerRect = (cell._series as SecurityNameSeries).MarkerRect;
                    // The marker hit area grows by one pixel on each side. For example, a marker
                    // at (10,5) sized 8×8 is tested as (9,4) sized 10×10.
                    var expanded = new Rect(markerRect.X - 1, markerRect.Y - 1, markerRect.Width + 2, markerRect.Height + 2);
                    // Every Show call creates a new bubble and replaces the previous reference.
                    provider.NoteBubble = new BubbleWrapper(TargetUIElement, null, PositionType.Top, PositionType.Right, false) { CloseType = BubbleCloseType.OutOver };
                    //调整位置
                    provider.NoteBubble.XOffset = markerRect.X - 21 + markerRect.Width / 2;
                    // YOffset is reduced by the marker's Y, and XOffset above is marker X − 21 +
                    // half its width. For example, X 100 and width 8 give 83.
                    provider.NoteBubble.YOffset -= markerRect.Y;

                    // A cell with no marker has zero width, so the mouse is never treated as over
                    // the marker.
                    if ((cell._series as SecurityNameSeries).MarkerRect.Width > 0 && expanded.Contains(mouse))
                    {
                        var presisteStickyNote = cell.StickyNote;
                        // The null-conditional chain is false when there is no note, the list is
                        // empty or the last entry has no timestamp; in those cases nothing is
                        // shown.
                        if (presisteStickyNote?.StickyNotes.LastOrDefault()?.TimeStamp != null)
                        {
                            provider.NoteBubble.ShowNote(presisteStickyNote, cell.CellNameDataText.value);
                            if (provider.chartTipPopup != null)
                            {
                                // Closes the trend popup so that it and the note do not show
                                // together.
                                provider.SetChartPopupOpen(false);
                            }
                        }
                    }
                    else
                    {
                        if (provider.ShowCurrentTrend)
                        {
                            //如果是title区域，要先关掉备注弹出窗口
                            provider.NoteBubble.Close();
                            // With the trend window turned off in settings, any pending or open
                            // popup is closed before returning.
                            if (!SystemConfig.Instance.BaseSet.IsShowTrendWindow)
                            {//用户选择不显示即时走势图的话，直接不继续
                                provider.SetChartPopupOpen(false);
                                return;
                            }

                            // The popup is built once per provider, around the cached widget.
                            // Later calls only retarget the widget's security.
                            if (provider.chartTipPopup == null)
                            {
                                (provider.ChartWidget() as ISecuritySettable).Security = cell.CellNameDataText.security;
                                provider.chartTipPopup = MakeChartTipPopup(provider.ChartWidget());
                            }
                            else
                            {
                                (provider.ChartWidget() as ISecuritySettable).Security = cell.CellNameDataText.security;
                            }
                            provider.chartTipPopup.PlacementTarget = TargetUIElement as UIElement;
                            // Together with Placement Left from MakeChartTipPopup, this positions
                            // the popup beside the cell, shifted down by the cell height minus 4.
                            provider.chartTipPopup.VerticalOffset = cell.ActualHeight - 4;
                            // This only arms the timer; the popup opens when it elapses.
                            provider.SetChartPopupOpen(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "WeldalioGridNameCell", Business = "Show" }, ex);
            }
        }


        public static void Hide(this ICellMouseOverShow provider, UIElement TargetUIElement, MouseEventArgs e)
        {
            // Null checks cover a provider on which Show has never created the bubble or popup.
            if (provider.NoteBubble != null)
            {
                provider.NoteBubble.Close();
            }

            if (provider.chartTipPopup != null)
            {
                provider.SetChartPopupOpen(false);
            }
        }
        /// <summary>
        /// 设置图表弹窗是否可见
        /// </summary>
        /// <param name="isOpen">是否显示图表弹窗</param>
        public static void SetChartPopupOpen(this ICellMouseOverShow provider, bool isOpen)
        {
            if (isOpen)
            {
                if (provider.MouseOverTimer == null)
                {
                    // The timer is created once and reused. With AutoReset false it fires a single
                    // time per Start.
                    provider.MouseOverTimer = new System.Timers.Timer { Interval = 100 };
                    provider.MouseOverTimer.Elapsed += (source, e) => provider.ChartPopupOpenEventHandler(source, e);
                    provider.MouseOverTimer.AutoReset = false;
                }
                //新打开一个图表弹窗，打开之前先重新触发计时
                provider.MouseOverTimer.Start();
            }

            else
            {//关闭弹窗，重置弹窗定时器，打开弹窗定时器也随之终止内存中，不再继续走到时更新弹窗状态
                // Stopping the timer cancels a pending open, so an earlier hover cannot reopen the
                // popup after it closes.
                if (provider.MouseOverTimer != null)
                    provider.MouseOverTimer.Stop();
                if (provider.chartTipPopup != null)
                {
                    provider.chartTipPopup.IsOpen = false;
                }
            }
        }

        public static WeldalioPopUp MakeChartTipPopup(Widget chartgrid)
        {
            var popup = new WeldalioPopUp
            {
                StaysOpen = true,
                IsOpen = false,
                Height = 220,
                Width = 400,
                AllowsTransparency = true,
            };
            DockPanel dockPanel = new DockPanel();
            Border border = new Border { BorderThickness = new Thickness(1) };
            border.SetBorderBrushKey(BrushKeys.L4);
            // A WPF element can have only one parent. Show therefore builds the popup only while
            // chartTipPopup is null, reusing the single chart widget.
            dockPanel.Children.Add(chartgrid);
            border.Child = dockPanel;
            popup.Focusable = true;
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            popup.Child = border;
            return popup;
        }

        public static Widget TipChart()
        {
            Widget gridchart = Helpers.MakeChartNumber01(ChartGroupBarTypes.Default);
            gridchart.SetBackgroundKey(BrushKeys.Transparent);
            gridchart.CastGroup = WidgetGroups.NoGroup;

            gridchart.Opacity = 0.8;
            return gridchart;
        }

        public static void ChartPopupOpenEventHandler(this ICellMouseOverShow provider, object source, System.Timers.ElapsedEventArgs e)
        {
            provider.MouseOverTimer.Stop();
            if (provider.chartTipPopup != null)
            {
                // Elapsed runs on a thread-pool thread, so the IsOpen change is marshalled to the
                // UI thread with Dispatcher.Invoke, which waits until it completes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    provider.chartTipPopup.IsOpen = true;
                });
            }
        }

        public static Widget ChartWidget(this ICellMouseOverShow provider)
        {
            // The widget is built on the first call and cached on the provider, so every popup and
            // security change uses the same instance.
            if (provider.chartWidget == null)
            {
                provider.chartWidget = TipChart();
            }
            return provider.chartWidget;
        }
    }
}
