using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The overlay ("variety overlapping") function of the chart groups: 092's ComponentsHelpers adds its one shared
    /// instance to each group that asks for VARITY_OVERLAPPING_MANAGE, and the candle group hands it the overlap
    /// manager (IOverlapFunction). It hosts 063's overlay picker (VarityOverlappingControl): the group's
    /// VarityOverlappingOpen (BaseChartGroup.OpenOverLap) opens it in a window for the shown security; the overlay
    /// events of the chart (a security added, deleted, its line hidden or shown, the list loaded) go to the picker,
    /// which stores the change with the overlap manager and tells the groups (their overlays are drawn again from the
    /// settings). The chart is a trend chart when its data provider holds no candle data.
    /// </summary>
    public class VarityOverlappingManage : IChartFunction, IOverlapFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        private Security _security = Security.BadSecurity;
        private VarityOverlappingControl _control;

        public ComponentType componentType => ComponentType.Overlapping;

        public bool IsNeedReverseNotify { get; set; }

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public IOverlapManager OverlapHandler { get; set; } = OverlapManager.Instance;

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.SecurityChanged,
            EventType.VarityOverlappingOpen,
            EventType.VarityOverlappingAdded,
            EventType.VarityOverlappingDeleted,
            EventType.VarityOverlappingHided,
            EventType.VarityOverlappingShowed,
            EventType.VarityOverlappingLoad,
        };

        private bool IsTrend => DataProvider?.candleDataCollection == null;

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                if (e is SecurityChangedArgs changed && !Security.IsNullOrBad(changed.NewSecurity))
                {
                    _security = changed.NewSecurity;
                }
                return;
            }
            if (Security.IsNullOrBad(_security))
            {
                return;
            }
            var control = GetControl();
            var args = e as VarityOverlappingEventArgs;
            if (type == EventType.VarityOverlappingOpen)
            {
                ShowWindow(control);
            }
            else if (type == EventType.VarityOverlappingLoad)
            {
                control.LoadSecuritiesOverlap();
            }
            else if (args != null && args.OverlappedSecurities?.Count > 0)
            {
                switch (type)
                {
                    case EventType.VarityOverlappingAdded:
                        control.AddOverLapSecurity(args, _security);
                        break;
                    case EventType.VarityOverlappingDeleted:
                        control.RemoveOverLapSecurity(args, _security);
                        break;
                    case EventType.VarityOverlappingHided:
                        control.HideOverLapSecurityLine(args, _security);
                        break;
                    case EventType.VarityOverlappingShowed:
                        control.ShowOverLapSecurityLine(args, _security);
                        break;
                }
            }
        }

        /// <summary>The one picker, kept in step with the shown security and chart kind; its events go to the groups.</summary>
        private VarityOverlappingControl GetControl()
        {
            if (_control == null)
            {
                _control = new VarityOverlappingControl(_security, OverlapHandler);
                _control.UpdatNotifyHostEvent((type, sender, e) => NotifyHostEvent?.Invoke(type, sender, e));
            }
            _control.OverlapHandler = OverlapHandler;
            _control.CurSecurity = _security;
            _control.IsTrend = IsTrend;
            return _control;
        }

        /// <summary>The picker in a modal window (as the overlay menu item shows it); the window gives it back when closed.</summary>
        private static void ShowWindow(VarityOverlappingControl control)
        {
            var window = OverLapMenuItem.CreateOverlapWindow(control);
            window.ShowDialogWithLayer();
            window.Content = null;
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        /// <summary>The picker is made when the first overlay event comes; once made, registering reloads its list quietly.</summary>
        public void RegistComponent()
        {
            _control?.LoadSecuritiesOverlap(false);
        }

        /// <summary>The picker stops telling the groups; the next overlay event makes a new one.</summary>
        public void RemoveComponent()
        {
            _control?.UpdatNotifyHostEvent(null);
            _control = null;
        }
    }
}
