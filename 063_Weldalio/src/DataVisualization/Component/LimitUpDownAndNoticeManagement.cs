/*
 * Chart plug-in that manages two ChartPromtTag instances on the chart's element-mask canvas: one
 * for limit analysis and one for important notices. AddChartFunction creates the tags, adds them
 * to the canvas and hooks the ShowImportantEvents command. ContractChanged records the new
 * security and, once the tags exist, reloads both. PlotAreaChanged positions them, and
 * RemoveChartFunction stops their feeds. The reload fetches a quote snapshot, gives each tag a new
 * StockRecord and, for the listed A-share markets, evaluates the limit status, starts its feed,
 * then loads a review XML whose last item supplies the notice URL.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    public class LimitUpDownAndNoticeManagement : IChartFunction
    {
        public bool IsNeedReverseNotify { get; set; }
        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 需要订阅事件，所有事件表示品种代码改变
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.AddChartFunction, EventType.ContractChanged, EventType.RemoveChartFunction, EventType.PlotAreaChanged };

        public ComponentType componentType => ComponentType.LimitUpDownAndImportant;

        /// <summary>
        /// The handler is kept in a field so the same delegate can be detached in AddChartFunction
        /// and RemoveComponent.
        /// </summary>
        private readonly ExecutedRoutedEventHandler _showImportantEventsHandler;

        public LimitUpDownAndNoticeManagement()
        {
            // The reload is awaited first because it ends by setting `is_show` from the user
            // setting. Setting the command parameter afterwards lets the parameter win.
            _showImportantEventsHandler = async (sender, e) =>
            {
                if (_importantNotice != null)
                {
                    await SetLimitUpDownAndImportantNoticeVisibleAsync(security);
                    // The parameter is unboxed to bool, which throws InvalidCastException if the
                    // command is executed with anything else.
                    _importantNotice.is_show = (bool)e.Parameter;
                }
            };
        }

        /// <summary>
        /// This plug-in asks the host for no quote fields; it requests its own data in
        /// SetLimitUpDownAndImportantNoticeVisibleAsync.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent() { }
        private Security security;
        ChartPromtTag _limitUpAnalysis;
        ChartPromtTag _importantNotice;

        #region IChartFunction Members

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.ContractChanged:
                    {
                        SecurityChangedArgs s = e as SecurityChangedArgs;
                        if (s != null)
                        {
                            // The security is recorded and, once the tags exist, their content is
                            // reloaded by SetLimitUpDownAndImportantNoticeVisibleAsync.
                            security = s.NewSecurity;
                            // Before AddChartFunction has created both tags, only the security is
                            // stored. The reload is started without awaiting, so its exceptions
                            // are not observed here.
                            if (_limitUpAnalysis != null && _importantNotice != null)
                            {
                                _ = SetLimitUpDownAndImportantNoticeVisibleAsync(security);
                            }
                        }
                        break;
                    }
                case EventType.AddChartFunction:
                    {
                        // Tags are created once and reused across later AddChartFunction events,
                        // which keeps their limit_StockRecord_list histories.
                        if (_limitUpAnalysis == null)
                        {
                            _limitUpAnalysis = new ChartPromtTag("涨停分析");
                        }
                        if (_importantNotice == null)
                        {
                            _importantNotice = new ChartPromtTag("重大事项")
                            {
                                Margin = new Thickness(0, 0, 10, 0),
                            };
                        }
                        // Contains checks stop a second AddChartFunction from adding the same
                        // element twice; WPF throws if a visual is given two parents.
                        if (!Containers.GetElementMask().AsCanvas().Children.Contains(_limitUpAnalysis))
                        {
                            Containers.GetElementMask().AsCanvas().Children.Add(_limitUpAnalysis);
                        }
                        if (!Containers.GetElementMask().AsCanvas().Children.Contains(_importantNotice))
                        {
                            Containers.GetElementMask().AsCanvas().Children.Add(_importantNotice);
                        }
                        // Detaching before attaching keeps exactly one subscription however many
                        // times AddChartFunction arrives.
                        ConsoleCommands.ShowImportantEvents.command_binding.Executed -= _showImportantEventsHandler;
                        ConsoleCommands.ShowImportantEvents.command_binding.Executed += _showImportantEventsHandler;
                        break;
                    }
                case EventType.PlotAreaChanged:
                    {
                        if (_limitUpAnalysis == null || _importantNotice == null)
                        {
                            return;
                        }
                        // Example: a title bar 800 wide puts the limit tag at x=400 and the notice
                        // at 500. If the limit tag is hidden, the notice moves to 400 instead.
                        double x = Containers.GetPlotAreaData().GetTitleBarArea().Width;
                        Canvas.SetLeft(_limitUpAnalysis, x / 2);
                        Canvas.SetTop(_limitUpAnalysis, 2);

                        if (!_limitUpAnalysis.IsVisible)
                        {
                            Canvas.SetLeft(_importantNotice, x / 2);
                        }
                        else
                        {
                            Canvas.SetLeft(_importantNotice, x / 2 + 100);
                        }
                        Canvas.SetTop(_importantNotice, 2);
                        break;
                    }
                case EventType.RemoveChartFunction:
                    {
                        _limitUpAnalysis?.StopDataFeed();
                        _importantNotice?.StopDataFeed();
                        break;
                    }
            }
        }

        /// <summary>
        /// Detaches the command handler and takes the tags off the canvas. The tags' feeds are
        /// stopped separately, by RemoveChartFunction.
        /// </summary>
        public void RemoveComponent()
        {
            ConsoleCommands.ShowImportantEvents.command_binding.Executed -= _showImportantEventsHandler;

            if (_limitUpAnalysis != null)
                Containers.GetElementMask().AsCanvas().Children.Remove(_limitUpAnalysis);

            if (_importantNotice != null)
                Containers.GetElementMask().AsCanvas().Children.Remove(_importantNotice);
        }

        #endregion

        /// <summary>
        /// Reloads both tags for sec. Each tag gets a fresh StockRecord, so need_visible and
        /// close_flag start false for the new security. Only the click history in
        /// limit_StockRecord_list carries a close across security changes.
        /// </summary>
        async Task SetLimitUpDownAndImportantNoticeVisibleAsync(Security sec)
        {
            var f = new List<QuoteField>()
            {
                QuoteFields.full_code,
                QuoteFields.prev_close,
                QuoteFields.security_name,
                QuoteFields.latest,
                QuoteFields.upperlim,
                QuoteFields.lowerlim,
                QuoteFields.ask_count_1,
                QuoteFields.ask_price_1,
                QuoteFields.bid_price_1
            };

            // One snapshot of the listed fields for sec alone. Without an entry for sec, the
            // method returns before touching either tag.
            var reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { sec }, f));

            if (reply.Data == null || !reply.Data.ContainsKey(sec))
                return;

            // The old feeds are stopped before the records are replaced, since each subscription
            // was made for the previous record's security.
            _limitUpAnalysis?.StopDataFeed();
            _importantNotice?.StopDataFeed();

            string securityName = "";
            Dictionary<Field, object> fieldSM = reply.Data[sec];
            if (fieldSM.ContainsKey(QuoteFields.security_name))
            {
                securityName = fieldSM[QuoteFields.security_name].ValueAsString();
            }

            var limit_up_down_StockRecord = new StockRecord(
                sec,
                secondInfo: securityName,
                need_visible: false,
                close_flag: false,
                url: "");

            // The limit tag gets its new record before the market check, so in other markets it
            // holds a record whose flags are all false.
            _limitUpAnalysis.cur_StockRecord = limit_up_down_StockRecord;

            // For securities outside these three markets, the method stops here. The limit tag
            // gets no status evaluation or feed, and the notice tag keeps its previous record and
            // visibility.
            if (!sec.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk))
            {
                return;
            }

            // change_status_self runs before StartDataFeed so the snapshot can make the tag
            // visible; DoPush subscribes only while the tag IsVisible.
            _limitUpAnalysis.change_status_self(fieldSM);
            _limitUpAnalysis.StartDataFeed();

            if (Containers.GetPlotAreaData() != null)
            {
                double xW = Containers.GetPlotAreaData().GetXAxisArea().Width;
                Canvas.SetLeft(_limitUpAnalysis, xW / 2);
                Canvas.SetTop(_limitUpAnalysis, 2);
            }

            if (!sec.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk))
            {
                return;
            }

            // The review file is requested by the security's code under the Base/client/review
            // path.
            var url = "Base/client/review/" + sec.Code + ".xml";
            //得到重大事项数据，并展示重大事项图标
            var data = await NewProtocol.DataCenter.RequestInfoServerFileV2(url);
            var importanceEvent_StockRecord = new StockRecord(
                sec,
                secondInfo: securityName,
                need_visible: false,
                close_flag: false,
                url: "");
            _importantNotice.cur_StockRecord = importanceEvent_StockRecord;

            var data2 = new InfoServerFileReplyData(data);

            string message_url = string.Empty;
            string messag_time = string.Empty;
            try
            {
                string datass = data2.data;
                var xmlDoc = new System.Xml.XmlDocument();
                // A null XmlResolver stops LoadXml from fetching external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(datass);
                string xmlPath_1 = "/review/item";
                System.Xml.XmlNodeList nodeList_1 = xmlDoc.SelectNodes(xmlPath_1);
                // Each /review/item overwrites both values, so only the last item counts. Its
                // first child's text is taken as the time and its last child's text as the URL.
                foreach (System.Xml.XmlNode node in nodeList_1)
                {
                    messag_time = node.FirstChild.InnerText;
                    message_url = node.LastChild.InnerText;
                }
            }
            catch (Exception ex)
            {
                //上报APM
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(LimitUpDownAndNoticeManagement),
                    Business = nameof(SetLimitUpDownAndImportantNoticeVisibleAsync),
                }, ex);

                // Any failure, such as malformed or null text or an item without children, is
                // reported to APM and logged. The early return leaves the notice tag's `is_show`
                // as it was.
                Weldalio.Core.Protocols.Logger.Error(ex.ToString());
                return;
            }

            // The notice record only gets a URL and a need_visible decision when the last item
            // gave both a time and a URL.
            if (message_url.Length > 0 && messag_time.Length > 0)
            {
                importanceEvent_StockRecord.url = message_url;
                // These are the records the user clicked earlier for this security. Their
                // close_flag carries a close from an earlier record of sec over to this reload.
                List<StockRecord> closed_StockRecord_list = _importantNotice.limit_StockRecord_list.Where(item => item.this_security == sec).ToList();

                if (Containers.GetPlotAreaData() != null)
                {
                    double xW = Containers.GetPlotAreaData().GetXAxisArea().Width;
                    if (!_limitUpAnalysis.IsVisible)
                    {
                        Canvas.SetLeft(_importantNotice, xW / 2);
                    }
                    else
                    {
                        Canvas.SetLeft(_importantNotice, xW / 2 + 100);
                    }
                    Canvas.SetTop(_importantNotice, 2);
                }

                // True when no earlier record exists, or when the first one was not closed. For
                // example, a record that was clicked and then closed for sec gives false.
                importanceEvent_StockRecord.need_visible = (closed_StockRecord_list.Count > 0 && !closed_StockRecord_list.First().close_flag) || closed_StockRecord_list.Count == 0;
            }

            _importantNotice.SetBackgroundKey(BrushKeys.T2);
            // Visibility here follows only the important_event user setting.
            _importantNotice.is_show = personal_center.instance.GetValue("function_set/information/important_event") == "true";
        }
    }
}
