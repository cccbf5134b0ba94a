/*
 * Exposes a process-wide chart component that broadcasts Y-axis value-type changes to its host.
 * Callers get the shared instance from GetSingleton and call ChangeAxisY, which raises
 * NotifyHostEvent with YAxisValueTypeChanged and a ChangeAxisYArg. NeededEvents is empty and the
 * other IChartFunction members do nothing, so the component only sends notifications and never
 * reacts to any. The explicit data-collection properties read and write through DataProvider, so
 * it must be assigned before they are used.
 */
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;

using Interface = Weldalio.DataVisualization.Interface;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Component
{
    public class ChangeAxisYTypeManager : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        #region IChartFunction

        public List<Interface.EventType> NeededEvents { get; set; } = new List<EventType>()
        {
        };
        public bool IsNeedReverseNotify { get; set; } = true;

        public IOuterDataProvider DataProvider { get; set; }
        public virtual IGetContainer Containers { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public ComponentType componentType => ComponentType.ChangeAxisY;

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
          
        }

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

        #endregion IChartFunction

        #region Singleton

        private static readonly object SyncLock = new object();
        private static ChangeAxisYTypeManager _axisYManage;

        /// <summary>
        /// Double-checked locking. The outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating an
        /// instance.
        /// </summary>
        public static ChangeAxisYTypeManager GetSingleton()
        {

            if (_axisYManage == null)
            {
                lock (SyncLock)
                {
                    if (_axisYManage == null)
                    {
                        _axisYManage = new ChangeAxisYTypeManager();
                    }
                }
            }
            return _axisYManage;
        }
        #endregion Singleton

        /// <summary>
        /// With no handler attached, the null-conditional call makes this a no-op.
        /// </summary>
        public void ChangeAxisY(YAxisValueType yType)
        {
            NotifyHostEvent?.Invoke(Interface.EventType.YAxisValueTypeChanged,this,new ChangeAxisYArg(yType));
        }
    }
}
