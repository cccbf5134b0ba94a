/*
 * Displays a fixed bold notice centred on the master chart's plot area while
 * UnsupportedReplaySecurityChanged events carry true, and deletes it when they carry false.
 * BaseVisualChanged and DPSetChanged without BoolArgs recentre the notice only when it is already
 * on the chart. A single text visual is created lazily and reused for every later show.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.BusinessModule;

namespace Weldalio.DataVisualization.Component
{
    public class UnsupportedReplaySecurityWaterMarkVisual : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Null until the first show; never reset, so the same object is added and deleted
        /// repeatedly.
        /// </summary>
        private IFormattedTextVisual? _waterMarkVisual;
        
        public ComponentType componentType { get { return ComponentType.ChartUnsupportedReplaySecurityWaterMark; } }
        public bool IsNeedReverseNotify { get; set; }

        public IOuterDataProvider? DataProvider { get; set; }

        public IGetContainer? Containers { get; set; }

        /// <summary>
        /// Must match the event types checked in OnNotifyCustomizedEvent.
        /// </summary>
        public List<EventType>? NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.UnsupportedReplaySecurityChanged,
            EventType.BaseVisualChanged,
            EventType.DPSetChanged
        };

        public UnsupportedReplaySecurityWaterMarkVisual() { }

        public event ChartNotifyHostEventHandler? NotifyHostEvent;

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.UnsupportedReplaySecurityChanged || type == EventType.BaseVisualChanged || type == EventType.DPSetChanged)
            {
                BoolArgs? args = e as BoolArgs;
                if (args != null)
                {
                    // The event's IsTrue value decides show or hide.
                    ResetVisual(args.IsTrue);
                }
                else if (_waterMarkVisual != null)
                {
                    // Without BoolArgs the notice's current presence is passed on, so layout
                    // changes recentre a shown notice; a null container gives false and a delete
                    // request.
                    ResetVisual(Containers?.MasterChart.IsContainsVisual(_waterMarkVisual) ?? false);
                }
            }
        }
        private void ResetVisual(bool isShow)
        {
            if (isShow)
            {
                if (_waterMarkVisual == null)
                {
                    _waterMarkVisual = new FormattedTextVisual();
                }
                // Rebuilding before the presence check lets a repeated show move the notice to the
                // new plot area.
                InitVisual();
                // Only an absent visual is added; a null container skips the add.
                if (Containers?.MasterChart.IsContainsVisual(_waterMarkVisual) == false)
                {
                    Containers?.MasterChart.AdjustVisuals(_waterMarkVisual, VisualType.ImageVisual, VisualLevelType.backgroundImage);
                }
            }
            else if (_waterMarkVisual != null)
            {
                // Removes the visual from the chart but keeps the object.
                Containers?.MasterChart.AdjustVisuals(_waterMarkVisual, VisualType.ImageVisual, VisualLevelType.backgroundImage, CurdType.Delete);
            }
        }
        private void InitVisual()
        {
            // Recreated per call with size argument 20 and brush C3, so theme brush changes show
            // up on the next redraw.
            var formattedText2 = ChartHelpers.GetFormattedText("当前合约暂不支持行情回放", Theme.Brushes[BrushKeys.C3], 20);
            formattedText2.SetFontWeight(FontWeights.Bold);
            // Clearing before adding keeps exactly one text point per redraw.
            _waterMarkVisual?.DataParameter.Clear();
            var plotArea = Containers?.MasterChart.GetPlotAreaData().GetPlotArea();
            if (plotArea == null)
            {
                return;
            }
            // Centres on the plot area: at (50, 20) sized 800×300 with 240×24 text the point is
            // (50 + 400 - 120, 20 + 150 - 12) = (330, 158).
            var formattedTextPoint = new FormattedTextPoint(new Point(plotArea.Value.Width / 2 - formattedText2.Width / 2 + plotArea.Value.TopLeft.X, plotArea.Value.Height / 2 - formattedText2.Height / 2 + plotArea.Value.TopLeft.Y), formattedText2);
            _waterMarkVisual?.DataParameter.points.Add(formattedTextPoint);
            _waterMarkVisual?.DoPlot();
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // No quote fields are needed.
            return new List<QuoteField>();
        }

        /// <summary>
        /// Nothing to subscribe; the chart's event notifications drive this visual.
        /// </summary>
        public void RegistComponent()
        {

        }

        public void RemoveComponent()
        {

        }
    }
}
