/*
 * Abstract base for chart components. It holds an IOuterDataProvider and exposes that provider's
 * trend, candle and tick collections as pass-through properties. Subclasses supply the events they
 * need, the component type, customised event handling, and the register and remove logic.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Interface
{
    public abstract class ChartFunction : IChartFunction
    {
        public IOuterDataProvider DataProvider
        {
            get;
            set;
        }

        /// <summary>
        /// The three collections read and write through DataProvider, so they throw while it is null.
        /// </summary>
        public ITrendOuterDataProvider trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }

        public ICandleOuterDataProvider candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }

        public ITickOuterDataProvider tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public abstract void OnNotifyCustomizedEvent(EventType type, EventArgs e);

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public abstract List<EventType> NeededEvents
        {
            get;
            set;
        }

        /// <summary>
        /// By default returns a new empty list on each call, whatever isOnlySubQuotes is;
        /// subclasses override it to report quote fields.
        /// </summary>
        public virtual List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        /// <summary>
        /// Virtual auto-property with no initial value, so it is null until set or overridden.
        /// </summary>
        public virtual IGetContainer Containers
        {
            get;
            set;
        }

        public abstract ComponentType componentType
        {
            get;
        }

        /// <summary>
        /// Plain flag with no logic here; it defaults to false.
        /// </summary>
        public bool IsNeedReverseNotify { get; set; }

        public abstract void RegistComponent();

        public abstract void RemoveComponent();

        protected ChartFunction()
        {
        }
    }
}
