using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The titles of the securities overlaid on the main chart: one title per overlaid security on the
    /// chart's top bar, added, updated and removed as the chart group tells (OverlapTitle); a title's
    /// close, hide and show buttons are handed back to the chart group (OverlapTitleMessage), which keeps
    /// them in the overlap settings and draws the overlaps again.
    /// </summary>
    public class OverlapTitleManager : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.OverlapTile;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// Set by 063's HistoryTrendManagement for the titles on its day's trend chart.
        /// </summary>
        public bool IsHistoryTrend { get; set; }

        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.OverlapTitle };

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        private readonly Dictionary<Security, OverlapTitleControl> titleDic = new Dictionary<Security, OverlapTitleControl>();

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type != EventType.OverlapTitle || !(e is OverlapTitleArgs args) || Security.IsNullOrBad(args.security))
            {
                return;
            }
            if (args.overlapTitleType == OverlapTitleType.Remove)
            {
                RemoveTitle(args.security);
            }
            else if (titleDic.TryGetValue(args.security, out var title))
            {
                title.UpdateTitle(args.titleMsg, args.OverlapLineHide);
            }
            else if (args.overlapTitleType == OverlapTitleType.Add || args.overlapTitleType == OverlapTitleType.Update)
            {
                title = new OverlapTitleControl(args.security, args.titleMsg, args.brushKey, args.OverlapLineHide)
                {
                    Margin = new Thickness(8, 2, 0, 0),
                };
                title.DeleteAction += security => Notify(new OverlapTitleArgs(OverlapTitleType.Remove, security));
                title.HideAction += (security, titleMsg) => Notify(new OverlapTitleArgs(OverlapTitleType.NoticeHide, security, titleMsg));
                title.ShowAction += (security, titleMsg, brushKey) => Notify(new OverlapTitleArgs(OverlapTitleType.NoticeShow, security, titleMsg, brushKey));
                Containers.GetElementMask().AddTopControl(title, Dock.Top, false);
                titleDic[args.security] = title;
            }
        }

        private void Notify(OverlapTitleArgs args)
        {
            NotifyHostEvent?.Invoke(EventType.OverlapTitleMessage, this, args);
        }

        private void RemoveTitle(Security security)
        {
            if (titleDic.TryGetValue(security, out var title))
            {
                Containers.GetElementMask().RemoveTopControl(title);
                titleDic.Remove(security);
            }
        }

        public void RemoveComponent()
        {
            foreach (var title in titleDic.Values)
            {
                Containers?.GetElementMask().RemoveTopControl(title);
            }
            titleDic.Clear();
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
            RemoveComponent();
        }
    }
}
