/*
 * Hosts a courier box control on the chart's element mask canvas and keeps it centred horizontally
 * at the top of the plot area. Host events drive it. SecurityChanged stores the security,
 * DataCollectionUpdated creates the control once on the dispatcher, and IntervalChanged and
 * LayoutChanged refresh its security, visibility and position. AdjustLocation is the shared
 * positioning routine, reached from those events, from the control's size and visibility changes,
 * and from a static command. When the last float-window rise_and_fall is negative, it also moves a
 * found F10BoxControl below the box. The constructor subscribes to the static command, so
 * RemoveComponent must be called to detach it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using static Weldalio.UI.Theme;
using BoxState = Weldalio.Widgets.F10BoxState;

namespace Weldalio.DataVisualization.Component
{
    public class CourierBox : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType { get; } = ComponentType.GarvitiaCourierBox;
        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// OnNotifyCustomizedEvent branches on these five types; any other type matches no branch
        /// and does nothing.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.IntervalChanged,
            EventType.SecurityChanged,
            EventType.DataCollectionUpdated,
            EventType.LayoutChanged,
            EventType.CourierEvent,
        };

        /// <summary>
        /// Null until the deferred creation callback runs, so the handlers check for null before
        /// using it.
        /// </summary>
        private CourierBoxControl box;

        /// <summary>
        /// Starts as BadSecurity until a SecurityChanged event arrives; it is copied to the box
        /// whenever the box is created or refreshed.
        /// </summary>
        private Security security = Security.BadSecurity;

        /// <summary>
        /// Cached on the first AdjustLocation pass that sees a negative value; that pass only
        /// searches and does not reposition it.
        /// </summary>
        private F10BoxControl _f10BoxControl;
        /// <summary>
        /// Requested box size; AdjustLocation hides the box when the plot area is smaller than
        /// either dimension.
        /// </summary>
        private const double BOX_HEIGHT = 48;
        private const double BOX_WIDTH = 480;

        public CourierBox()
        {
            // This handler is attached to a static command binding and is detached again in
            // RemoveComponent.
            ConsoleCommands.ShowGarviTiaCourierCommand.command_binding.Executed += Command_binding_Executed;
        }

        /// <summary>
        /// e.Parameter must be a bool or the cast throws. IsShow and Security are set before
        /// AdjustLocation so the position uses the new visibility.
        /// </summary>
        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (box == null) return;
            box.IsShow = (bool)e.Parameter;
            box.Security = security;
            AdjustLocation();
            box.SetState(BoxState.Normal);
            box.Stewing();
        }

        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.IntervalChanged)
            {
                if (box != null)
                    box.Security = security;

                AdjustLocation();
            }
            else if (type == EventType.SecurityChanged)
            {
                // Expects e to be SecurityChangedArgs; the stored value is pushed to the box on
                // later events, not here.
                security = (e as SecurityChangedArgs).NewSecurity;
            }
            else if (type == EventType.DataCollectionUpdated)
            {
                var canvas = Containers.GetElementMask().AsCanvas();
                if (!canvas.Children.Contains(box))
                {
                    // Creation is queued at Background priority. Several updates can queue
                    // callbacks before the first one runs, so the check inside the callback keeps
                    // a second box from being created.
                    canvas.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (box != null && canvas.Children.Contains(box)) return;
                        box = new CourierBoxControl(Containers)
                        {
                            Height = BOX_HEIGHT,
                            Width = BOX_WIDTH,
                            Margin = new Thickness(0, 8, 0, 0),
                            IsShow = personal_center.instance.GetValue("function_set/information/show_garvitia_courier") == "true",
                        };
                        // Starts collapsed even when IsShow is true; the IsVisibleChanged handler
                        // repositions the box once it becomes visible.
                        box.Visibility = Visibility.Collapsed;
                        box.SizeChanged += Box_SizeChanged;
                        box.IsVisibleChanged += Box_IsVisibleChanged;
                        box.CourierWindowVisibleChanged += Box_CourierWindowVisibleChanged;
                        canvas.Children.Add(box);
                        // Z-index 1 places the box above canvas children left at the default 0.
                        Panel.SetZIndex(box, 1);
                        box.Security = security;
                    }), DispatcherPriority.Background);

                }
                else
                {
                    // Reached only when the box is already on the canvas.
                    box.Security = security;
                    AdjustLocation();
                }
            }
            else if (type == EventType.LayoutChanged)
            {
                SizeChangedEventArgs sizeChangedEventArgs = e as SizeChangedEventArgs;
                if (sizeChangedEventArgs != null && box != null)
                {
                    // At or below the mini-width threshold, the box is hidden and the return skips
                    // AdjustLocation. A wider layout restores the user setting.
                    if (sizeChangedEventArgs.NewSize.Width <= ChartHelpers.MiniWidthJudge)
                    {
                        box.IsShow = false;
                        return;
                    }
                    else
                    {
                        box.IsShow = personal_center.instance.GetValue("function_set/information/show_garvitia_courier") == "true";
                        box?.SetState(BoxState.Normal);
                    }
                }
                // Also reached when the args are not SizeChangedEventArgs or the box does not
                // exist yet.
                AdjustLocation();
            }
            else if (type == EventType.CourierEvent)
            {
                var args_event = e as CourierEventArgs;
                if (args_event != null)
                {
                    switch (args_event.EventType)
                    {
                        case CourierEventType.CloseCourierWindow:
                            box?.ResetCourierWindow(false);
                            break;
                        case CourierEventType.CloseCourierWindowNotify:
                            // Shows a localized hint in a callout to the left of the element that
                            // raised the event, passing 5 to Show.
                            CalloutPopup calloutPopup = new CalloutPopup()
                            {
                                FinalPoint = new Point(0.9, -0.25),
                                VerticalOffset = 16,
                                HorizontalOffset = 20
                            };
                            calloutPopup.AttachControl(args_event.Element);
                            calloutPopup.Placement = PlacementMode.Left;
                            calloutPopup.PlacementTarget = args_event.Element;
                            calloutPopup.Show(Languages.GetCurrentLanguageText("点击此处可再次打开", false, false), 5);
                            break;
                    }
                }
            }
        }

        private void Box_CourierWindowVisibleChanged(object sender, ShowCourierWindowEventArgs e)
        {
            // Forwards to the host with new args that carry only IsVisible.
            NotifyHostEvent?.Invoke(EventType.CourierEvent, sender, new ShowCourierWindowEventArgs(e.IsVisible));
        }

        private void Box_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            AdjustLocation();
        }

        private void AdjustLocation()
        {
            if (box == null) return;
            // Example: a plot area 400 wide is narrower than 480, so the box is hidden and keeps
            // its old position.
            if (Containers.GetPlotAreaData().PlotAreaWidth < BOX_WIDTH || Containers.GetPlotAreaData().PlotAreaHeight < BOX_HEIGHT)
            {
                box.Hide();
                return;
            }

            double num;
            // num is the rise_and_fall of the last float-window entry, or 0 when there are none;
            // only a negative value affects the F10 control.
            if (!DataProvider.trendDataCollection.GetFloatWindowDic().Any())
            {
                num = 0;
            }
            else
            {
                num = DataProvider.trendDataCollection.GetFloatWindowDic().LastOrDefault().Value.rise_and_fall;
            }

            // The box's top edge sits just below the title bar plus the top interval.
            var top = Containers.GetPlotAreaData().TitleBarHeight +
                      Containers.GetPlotAreaData().TopInterval;

            if (num < 0)
            {
                if (_f10BoxControl == null)
                {
                    // When several F10BoxControl children exist, the last one in Children is kept.
                    foreach (object child in Containers.GetElementMask().AsCanvas().Children)
                    {
                        F10BoxControl f10BoxControl = child as F10BoxControl;
                        if (f10BoxControl != null)
                        {
                            this._f10BoxControl = f10BoxControl;
                        }
                    }
                }
                else if (_f10BoxControl.is_show)
                {
                    if (box.IsShow && box.Visibility == Visibility.Visible)
                    {
                        // Example: top 30, ActualHeight 48, margins 8 and 0 give 86, which puts
                        // the F10 control right under the box.
                        Canvas.SetTop(_f10BoxControl, top + box.ActualHeight + box.Margin.Top + box.Margin.Bottom);
                    }
                    else
                    {
                        Canvas.SetTop(_f10BoxControl, top);
                    }
                }
            }
            Canvas.SetTop(box, top);
            // Centres the box over the plot area. Example: width 800, left axis 60 and ActualWidth
            // 480 give 400 + 60 − 240 = 220.
            Canvas.SetLeft(box, Containers.GetPlotAreaData().PlotAreaWidth / 2
            + Containers.GetPlotAreaData().LeftAxisWidth
            - box.ActualWidth / 2);
        }
        private void Box_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Repositions only when the height changes; width-only changes are ignored here.
            if (height != e.NewSize.Height)
            {
                height = e.NewSize.Height;
                AdjustLocation();
            }
        }
        /// <summary>
        /// Last box height seen by Box_SizeChanged; starts at 0, so the first nonzero height
        /// triggers AdjustLocation.
        /// </summary>
        private double height;
        /// <summary>
        /// Detaches the static command handler; while it stays attached, the binding keeps calling
        /// this instance.
        /// </summary>
        public void RemoveComponent()
        {
            ConsoleCommands.ShowGarviTiaCourierCommand.command_binding.Executed -= Command_binding_Executed;
        }

        /// <summary>
        /// Requests no quote fields, whatever the flag.
        /// </summary>
        public List<Core.QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<Core.QuoteField>();
        }

        public void RegistComponent()
        {
            
        }
    }
}
