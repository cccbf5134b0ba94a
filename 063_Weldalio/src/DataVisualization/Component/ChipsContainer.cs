/*
 * Wraps a chips-distribution widget so it can plug into the chart as a component. GetChipControl
 * creates the widget lazily the first time it is called. It feeds the widget candle data,
 * containers, the K-line period and a security, then returns the same widget on every later call.
 * The security property and OnNotifyCustomizedEvent push security, period and refresh or colour
 * events into that widget. Until GetChipControl has run, security changes are only stored and all
 * incoming events are ignored.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Interface = Weldalio.DataVisualization.Interface;
using SecurityInterface = Weldalio.Core.Security;

namespace Weldalio.DataVisualization.Component
{
    public class ChipsContainer :  IChartFunction,IChipsInterface
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        #region IChipsInterface
        /// <summary>
        /// Holds the security that GetChipControl prefers over its argument once it has been
        /// assigned.
        /// </summary>
        Security _security = Security.BadSecurity;
        private ChipsDistributionNewWidget ChipWidget;

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public ComponentType componentType => ComponentType.ChipsPartition;

        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// Only the first call uses sec, and only when the stored security's market reports IsBad.
        /// Otherwise the stored security wins, and later calls ignore sec entirely.
        /// </summary>
        public UserControl GetChipControl(Security sec)
        {
            if (ChipWidget == null)
            {
                ChipWidget = new ChipsDistributionNewWidget();
                ChipWidget.SetCandleData(DataProvider.candleDataCollection);
                ChipWidget.Containers = Containers;
                ChipWidget.candleDataCollection = DataProvider.candleDataCollection;
                ChipWidget.period = DataProvider.candleDataCollection.KlinePeriod;
                ChipWidget.security = security.Market.IsBad? sec :security;
                // FirstInit runs last so the widget already has its data, containers, period and
                // security when it initialises.
                ChipWidget.FirstInit();
            }
            return ChipWidget;
        }

        public Security security
        {
            get { return _security; }
            // Assigning also re-reads the K-line period from DataProvider, so the widget's
            // security and period stay consistent. Before the widget exists, the value is only
            // stored for GetChipControl.
            set
            {
                _security = value;
                if (ChipWidget != null)
                {
                    ChipWidget.security = value;
                    ChipWidget.period = DataProvider.candleDataCollection.KlinePeriod;
                }
            }
        }
        #endregion IChipsInterface

        #region IChartFunction

        public List<Interface.EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.KLinePeriodChanged,
            EventType.SecurityChanged,
            EventType.NewTickRefreshed,
            EventType.Btn88ColorChanged,
            EventType.HistoryRefreshed,
            EventType.UserColorChanged,
            EventType.Btn90ColorChanged,
            EventType.HistoryMinRefreshed,
        };
        public bool IsNeedReverseNotify { get; set; } = true;

        public void RemoveComponent()
        {
           
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
            
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            // The early return also drops SecurityChanged, so a security change that arrives
            // before the widget exists is not recorded here.
            if (ChipWidget == null)
                return;

            if (type.Equals(EventType.SecurityChanged))
            {
                // Going through the setter already updates the widget's security and period.
                // SecurityChanged is not in the switch, so the widget's own event handler never
                // receives it.
                security = (e as SecurityChangedArgs).NewSecurity;
                ChipWidget.security = security;
            }

            switch (type)
            {
                case EventType.KLinePeriodChanged:
                    // The period is refreshed before forwarding, so the widget's handler sees the
                    // new K-line period.
                    ChipWidget.period = DataProvider.candleDataCollection.KlinePeriod;
                    ChipWidget.OnNotifyCustomizedEvent(type, e);
                    break;
                case EventType.HistoryRefreshed:
                case EventType.NewTickRefreshed:
                case EventType.UserColorChanged:
                case EventType.Btn88ColorChanged:
                case EventType.Btn90ColorChanged:
                case EventType.HistoryMinRefreshed:
                    ChipWidget.OnNotifyCustomizedEvent(type, e);
                    break;
            }

        }
        #endregion IChartFunction
    }
}
