/*
 * Chart component that shows a bordered label with an issue price. It is pinned near the lower
 * right corner of the element mask canvas. On each draw request it shows only for daily candles of
 * a Shanghai or Shenzhen A-share security with fewer than 60 cached candles, and then reads the
 * price from the candle data provider. The security comes from the last security change event and
 * stays Security.BadSecurity until one arrives. Scroll events only move the label if it is already
 * on the canvas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{

    public class NewStockIssuePrice:UserControl, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// The host uses NeededEvents to choose which events reach OnNotifyCustomizedEvent.
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = false;
        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.RequestForDraw,
            EventType.ChartStructChanged,
            EventType.HorizontalScrollChanged,
            EventType.RequestForChangeSecurity
        };
        public IGetContainer Containers { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public ComponentType componentType { get { return ComponentType.NEW_STOCK_ISSUE_PRICE; } }
        /// <summary>
        /// The Notify Host Event interface
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        private Security security = Security.BadSecurity;
        private Label label = new Label()
        {
            Content = "发行价:",
            BorderThickness = new Thickness(1),
            Padding = new Thickness(4, 2, 4, 2)
        };

        public NewStockIssuePrice()
        {
            label.SetBorderBrushKey(BrushKeys.L3);
            this.Content = label;
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type.Equals(EventType.RequestForDraw))
            {
                // The first draw adds the control to the canvas. The Contains check keeps later
                // draws from adding it twice.
                if (!Containers.GetElementMask().AsCanvas().Children.Contains(this))
                {
                    Containers.GetElementMask().AsCanvas().Children.Add(this);
                    var plot = Containers.GetPlotAreaData();
                    // Offsets are 2 px inside the plot's bottom and right axis sizes; for example,
                    // a BottomHeight of 20 gives a canvas Bottom of 22.
                    Canvas.SetBottom(this, plot.BottomHeight + 2);
                    Canvas.SetRight(this, plot.RightAxisWidth + 2);
                }

                // The candle count is checked on every draw, so the label collapses once 60 or
                // more candles are cached.
                if (DataProvider.candleDataCollection.KlinePeriod == Periods.day
                    && security.Market.IsOneOfShanghaiShenzhenStockA() &&
                    this.DataProvider.candleDataCollection.GetAllCandleCacheData().Count < 60)
                {
                    Visibility = Visibility.Visible;
                    Start_request(security);
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }
            }
            else
            if (type.Equals(EventType.RequestForChangeSecurity))
            {
                // The local variable shadows the field; the field keeps the new security for the
                // next draw check.
                var security = (e as SecurityChangedArgs).NewSecurity;
                this.security = security;
            }
            else if (type.Equals(EventType.HorizontalScrollChanged))
            {
                // Without the Contains check, scrolling before the first draw would set offsets on
                // a control that is not on the canvas.
                if (Containers.GetElementMask().AsCanvas().Children.Contains(this))
                {
                    var plot = Containers.GetPlotAreaData();
                    Canvas.SetBottom(this, plot.BottomHeight + 2);
                    Canvas.SetRight(this, plot.RightAxisWidth + 2);
                }
            }
        }
        /// <summary>
        /// 发行价请求发送
        /// </summary>
        private void Start_request(Security security)
        {
            var res = DataProvider.candleDataCollection.GetIssuePrice();
            // NaN shows a "--" placeholder; any other value is shown with two decimals, so 8.5
            // shows as 8.50.
            label.Content = !double.IsNaN(res) ? "发行价:" + res.ToString("F2") : "发行价:--";
        }

        public void RemoveComponent()
        {
        }
        /// <summary>
        /// Asks for no quote fields: each call returns a new empty list, whatever isOnlySubQuotes
        /// is.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
        }
    }
}
