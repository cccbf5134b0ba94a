/*
 * Shows an F10 box centered over a chart's plot area, on the element mask canvas. The host drives
 * it through events: MakeRadyToLink adds the box to the canvas once, and SecurityChanged stores
 * the security. SizeChanged hands that security to the box and repositions it, and SizeChangedEnd
 * hides or reshows the box as the width crosses the mini threshold. The show-F10 command reshows
 * the box with the stored security; it stays subscribed from the constructor until
 * RemoveComponent. All repositioning goes through AdjustLocation, which queues one background
 * dispatcher job and drops any job still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using F10BoxState = Weldalio.Widgets.F10BoxState;

namespace Weldalio.DataVisualization.Component
{
    public class F10Box : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Starts collapsed and outside any visual tree until MakeRadyToLink adds it to the mask
        /// canvas.
        /// </summary>
        private F10BoxControl box = new F10BoxControl () { Visibility = System.Windows.Visibility.Collapsed };
        /// <summary>
        /// AdjustLocation fills this lazily by scanning the mask canvas children. Once set it is
        /// kept, and if several children match, the last one wins.
        /// </summary>
        private CourierBoxControl _courierBoxControl = null;
        public F10Box ()
        {
            // The command binding holds this handler, and so this instance, until RemoveComponent
            // detaches it.
            ConsoleCommands.ShowF10Command.command_binding.Executed += Command_binding_Executed;
        }

        private void Command_binding_Executed (object sender, ExecutedRoutedEventArgs e)
        {
            if ( box == null )
            {
                return;
            }

            // The box is shown only when the personal setting is exactly "true" and the chart
            // isn't in mini mode.
            box.is_show = personal_center.instance.GetValue("function_set/information/simple_F10") == "true" && !_isMiniMode;

            box.Security = security;
            AdjustLocation ();
            box.SetState (F10BoxState.Normol);
            box.Stewing ();
        }

        #region ILinerChartFunction成员

        public ComponentType componentType { get; } = ComponentType.FullDelegateF10;
        public List<EventType> NeededEvents { get; set; } = new List<EventType> () {
            EventType.SizeChanged,
            EventType.SecurityChanged,
            EventType.MakeRadyToLink,
            EventType.SizeChangedEnd
        };
        private Security security = Security.BadSecurity;
        bool _isMiniMode {
            get {
                // Plot width plus both axis widths is compared inclusively with
                // ChartHelpers.MiniWidthJudge. Mini mode needs both this and the container's
                // IsMini.
                var isMini = Containers.GetPlotAreaData ().GetPlotArea ().Width + Containers.GetPlotAreaData ().LeftAxisWidth + Containers.GetPlotAreaData ().RightAxisWidth <= ChartHelpers.MiniWidthJudge;
                return Containers.IsMini && isMini;
            }
        }
        #endregion

        #region IChartFunction成员

        public bool IsNeedReverseNotify { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public void OnNotifyCustomizedEvent ( EventType type , EventArgs e )
        {
            if ( type == EventType.SizeChanged )
            {
                box.Security = security;

                AdjustLocation ();
            }
            else if ( type == EventType.SecurityChanged )
            {
                // The security is only stored here; the box receives it on the next SizeChanged or
                // command. Arguments of any other type make the as-cast null and the member access
                // throw.
                security = ( e as SecurityChangedArgs ).NewSecurity;
            }
            else if ( type == EventType.MakeRadyToLink )
            {
                // The Contains check makes a repeated MakeRadyToLink harmless: the box is added
                // and its SizeChanged handler attached only once.
                if (!Containers.GetElementMask().AsCanvas().Children.Contains(box))
                {
                    var canvas = Containers.GetElementMask().AsCanvas();
                    box.Container = canvas ;
                    box.is_show = personal_center.instance.GetValue("function_set/information/simple_F10") == "true" && !_isMiniMode;
                    box.SizeChanged += Box_SizeChanged ;
                    canvas.Children.Add(box);
                }
            }
            else if ( type == EventType.SizeChangedEnd )
            {
                if (personal_center.instance.GetValue("function_set/information/simple_F10") != "true")
                {
                    return;
                }

                var size = e as System.Windows.SizeChangedEventArgs;
                if ( size != null && box != null )
                {
                   
                    // At or below the threshold the box is hidden and no repositioning runs.
                    if (size.NewSize.Width <= ChartHelpers.MiniWidthJudge)
                    {
                        box.is_show = false;
                        return;
                    }
                    else if (size.PreviousSize.Width <= ChartHelpers.MiniWidthJudge  && size.NewSize.Width > ChartHelpers.MiniWidthJudge)
                    {
                        box.is_show = true;
                        box?.SetState(F10BoxState.Normol);
                    }
                }
                AdjustLocation();
            }
        }

        private DispatcherOperation updateOpeation;
        void AdjustLocation()
        {
            if ( updateOpeation != null && updateOpeation.Status == DispatcherOperationStatus.Pending )
                updateOpeation.Abort ();

            // Background priority runs the job after pending layout work, so box.ActualWidth and
            // the plot data are current.
            updateOpeation = box.Dispatcher.BeginInvoke (new Action (() => {

                // Uses rise_and_fall of the last float window entry. With no entries the value is
                // 0, which places the box at the bottom.
                double trendTop = DataProvider.trendDataCollection.GetFloatWindowDic().Any() ? DataProvider.trendDataCollection.GetFloatWindowDic().Last().Value.rise_and_fall : 0;
                if (trendTop < 0)
                {
                    if (_courierBoxControl == null)
                    {
                        var _canvas = Containers.GetElementMask().AsCanvas();
                        foreach (var child in _canvas.Children)
                        {
                            if (child is CourierBoxControl _courierBox)
                            {
                                _courierBoxControl = _courierBox;
                            }
                        }
                    }
                    if (_courierBoxControl != null && _courierBoxControl.IsShow && _courierBoxControl.Visibility == System.Windows.Visibility.Visible)
                    {
                        // Canvas.GetTop returns NaN when no top was set, and that is taken as 0.
                        // For example, top 30, height 50 and margins 2 and 2 put the box at 84,
                        // just under the courier box.
                        var trendHeight = Canvas.GetTop(_courierBoxControl) is Double.NaN ? 0 : Canvas.GetTop(_courierBoxControl);
                        Canvas.SetTop(box, trendHeight + _courierBoxControl.ActualHeight + _courierBoxControl.Margin.Top + _courierBoxControl.Margin.Bottom);
                    }
                    else
                    {
                        Canvas.SetTop(box, Containers.GetPlotAreaData().TitleBarHeight + Containers.GetPlotAreaData().TopInterval);
                    }
                }
                else
                {
                    // Bottom-aligns the box inside the plot area using the height cached by
                    // Box_SizeChanged, which is 0 until the box first reports a size.
                    Canvas.SetTop(box, Containers.GetPlotAreaData().TitleBarHeight + Containers.GetPlotAreaData().TopInterval + Containers.GetPlotAreaData().PlotAreaHeight - height);
                }
                    // Centers horizontally: plot width 600, left axis 50 and box width 200 give
                    // 300 + 50 - 100 = 250.
                    Canvas.SetLeft(box, Containers.GetPlotAreaData().PlotAreaWidth / 2 + Containers.GetPlotAreaData().LeftAxisWidth - box.ActualWidth / 2);
           
            }), DispatcherPriority.Background );
        }

        double height;
        void Box_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Recenters with the new width at once; only a height change needs the full vertical
            // placement.
            Canvas.SetLeft(box, this.Containers.GetPlotAreaData().PlotAreaWidth / 2 + this.Containers.GetPlotAreaData().LeftAxisWidth - e.NewSize.Width / 2);
            if ( height != e.NewSize.Height )
            {
                height = e.NewSize.Height;
                AdjustLocation();
            }
        }

        /// <summary>
        /// Only detaches the command handler; the box stays on the canvas.
        /// </summary>
        public void RemoveComponent ()
        {
            ConsoleCommands.ShowF10Command.command_binding.Executed -= Command_binding_Executed;
        }

        public List<QuoteField> GetQuotes ( bool isOnlySubQuotes )
        {
            return new List<QuoteField>();
        }
        
        public void RegistComponent()
        {
        }

        #endregion
    }
}
