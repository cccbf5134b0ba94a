using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>
    /// The x axis of one trading day of the axis' series' security: a label at each session's
    /// start and at the last session's end, the breaks between sessions left out, and each
    /// session as wide as its minutes.
    /// </summary>
    public class XAxisSecurityTradeMinuteTime : Pipeline
    {
        public DateTimeAxis AxisX { get; private set; }

        public XAxisSecurityTradeMinuteTime(DateTimeAxis dateTimeAxis)
        {
            AxisX = dateTimeAxis ?? throw new ArgumentNullException();
        }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            if (context.IsRequestResponse
                && Chart.GetOneAssociateSeries(AxisX) is Weldalio.Sdk.ModuleModel.ISecuritySettable settable
                && !Security.IsNullOrBad(settable.Security))
            {
                var security = settable.Security;
                var service = time_zone_market_info_service.instance;
                if (string.IsNullOrEmpty(service.GetSession(security)))
                {
                    var timeInfo = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(security);
                    if (!timeInfo.IsBad)
                        service.SaveData(security, timeInfo.AsString());
                }
                var sessions = service.GetTradeTime(security).OrderBy(it => it.start).ToList();
                if (sessions.Count > 0)
                {
                    var splits = sessions.Select(it => it.start).Concat(new[] { sessions.Last().stop }).ToList();
                    var breaks = sessions.Zip(sessions.Skip(1), (a, b) => new ValueSection(a.stop.ToFormatVisualData(), b.start.ToFormatVisualData())).ToList();
                    double total = sessions.Sum(it => (it.stop - it.start).TotalMinutes);
                    var ratios = new List<double> { 0 };
                    double passed = 0;
                    foreach (var session in sessions)
                    {
                        passed += (session.stop - session.start).TotalMinutes;
                        ratios.Add(total > 0 ? passed / total : 1);
                    }
                    context.OnReplot(new Action<DateTimeAxis, List<IVariable>, List<ValueSection>, List<double>>((axis, splitValues, exceptSections, splitRatios) =>
                        {
                            axis.SplitValues = splitValues;
                            axis.ExceptSections = exceptSections;
                            axis.Ratios = splitRatios;
                        }),
                        AxisX, splits.Select(it => (IVariable)it.ToFormatVisualData()).ToList(), breaks, ratios);
                }
            }
            await next(context);
        }

        public override void Clear()
        {
        }
    }
}
