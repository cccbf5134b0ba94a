/*
 * Shows AI-produced intraday top and bottom signals as circles on a trend chart and lets the user
 * open a menu on a clicked circle. CalcPlotData records the security and removes old circles.
 * RequestOtherData, when the security has changed, clears everything, subscribes to a personal
 * push channel for that security and fetches the day's signals over HTTP. HTTP results, pushed
 * signals and drawing all share _aiTopBottomDatas under _aiPointsLock. InitVisualParameter runs
 * after InitVisual has supplied the chart; it rewires the mouse handlers and draws one circle per
 * signal whose minute matches a trend row, and each accepted push triggers it again on the UI
 * thread.
 */
using Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Personal;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.DataModel.Business;
using GalvoLin;
using GalvoLin.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Text.Json;
using System.Globalization;

namespace Weldalio.DataVisualization.DataHandler.Trend
{
    public class TrendAiTopBottomHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// One signal read from the JSON response or built from a push; the write-only string
        /// setters convert wire values into Time and PointType during deserialization.
        /// </summary>
        [DebuggerDisplay("Time={TimeStr}, IsTop={IsTop}")]
        public class AiTopBottomItem
        {
            /// <summary>
            /// 股票代码
            /// </summary>
            [JsonPropertyName("stock_code")]
            public string StockCode { get; set; }

            [JsonPropertyName("time_c")]
            public string TimeStr
            {
                // The format must match exactly; a mismatch throws FormatException inside
                // Deserialize, which RequestData catches, so the whole response is dropped and
                // null is returned.
                set { Time = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
            }

            /// <summary>
            /// 时间
            /// </summary>
            public DateTime Time { get; set; }

            /// <summary>
            /// Maps "-1" to Top and "1" to Bottom; any other value gives Unknown, and InitData
            /// keeps such items in the list but never draws them.
            /// </summary>
            [JsonPropertyName("signal_type")]
            public string SignalStr
            {
                set
                {
                    switch (value)
                    {
                        case "-1":
                            PointType = AiPointType.Top;
                            break;
                        case "1":
                            PointType = AiPointType.Bottom;
                            break;
                        default:
                            PointType = AiPointType.Unknown;
                            break;
                    }
                }
            }

            /// <summary>
            /// 是否是顶部
            /// </summary>
            public AiPointType PointType { get; set; }
        }

        /// <summary>
        /// Response envelope; success means a status code of 0 only, and Data may still be null
        /// even then.
        /// </summary>
        [DebuggerDisplay("IsSuccess={IsSuccess}, ItemsCount={Result.Count}")]
        public class AiTopBottomResult
        {
            [JsonPropertyName("status_code")]
            public int StatusCode { get; set; }

            public bool IsSuccess => StatusCode == 0;

            [JsonPropertyName("data")]
            public List<AiTopBottomItem> Data { get; set; }
        }

        public enum AiPointType
        {
            Unknown,
            Top,
            Bottom
        }


        /// <summary>
        /// Supplied by InitVisual; InitVisualParameter does nothing while it is null, and ClearData
        /// uses it directly.
        /// </summary>
        private IGetContainer _masterChart;
        /// <summary>
        /// Starts as the bad-security value and is overwritten by CalcPlotData before any request.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Null means no signals are loaded; it is replaced by DoRequest, appended to by pushes and
        /// read by InitData, all under _aiPointsLock.
        /// </summary>
        private List<AiTopBottomItem> _aiTopBottomDatas;
        private ContextMenu _contextMenu;
        /// <summary>
        /// Side of the last clicked circle, read later by the menu item handlers to label their
        /// reported action.
        /// </summary>
        private bool _cacheSelectedCircleIsTop;
        private WeldalioWindow _funcWindow;
        /// <summary>
        /// Last mouse position, handed to every newly created circle so its hover state matches the
        /// cursor before the next mouse move.
        /// </summary>
        private Point _cacheMousePoint;
        private DataPushJob _pushJob;
        /// <summary>
        /// Security of the last started request; RequestOtherData returns early while it equals
        /// _security, and StopDataPush resets it to null so the next request runs again.
        /// </summary>
        private Weldalio.Core.Security _lastQuestSecurity;
        private readonly object _aiPointsLock = new object();
        /// <summary>
        /// Backing flag for BindPersionalLoginedEvent so the login event is never subscribed or
        /// unsubscribed twice.
        /// </summary>
        private bool _isBindPersionalLoginedEvent = false;

        public TrendAiTopBottomHandler(ITrendInnerDataProvider trendInnerDataProvider) : base(trendInnerDataProvider)
        {
            // Tells the base handler that this overlay needs RequestOtherData to be called.
            IsNeedRequestOtherData = true;
        }

        /// <summary>
        /// Removes every circle from the chart and detaches both mouse handlers; detaching here
        /// before InitVisualParameter reattaches keeps exactly one subscription of each handler.
        /// </summary>
        public override void ClearData()
        {
            visualList.ForEach(t =>
            {
                _masterChart.AdjustVisuals(t, VisualType.MainVisual, CurdType.Remove);
            });
            _masterChart.GetElementMask().AsCanvas().MouseMove -= TrendAiTopBottomHandler_MouseMove;
            _masterChart.GetElementMask().AsCanvas().MouseLeftButtonDown -= TrendAiTopBottomHandler_MouseLeftButtonDown;
            visualList.Clear();
        }

        /// <summary>
        /// This overlay takes no part in cursor stepping, so it returns no next point.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            return null;
        }

        /// <summary>
        /// Signals add nothing to the chart title, so an empty list is returned.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            return new List<MainTitleArgs>();
        }

        public override void InitVisual(IGetContainer chart)
        {
            _masterChart = chart;
        }

        /// <summary>
        /// Full redraw: circles and handlers are removed first, then the handlers are attached
        /// again and every circle is rebuilt from the current signal list.
        /// </summary>
        public override void InitVisualParameter()
        {
            if (_masterChart is null)
            {
                return;
            }

            ClearData();
            _masterChart.GetElementMask().AsCanvas().MouseMove += TrendAiTopBottomHandler_MouseMove;
            _masterChart.GetElementMask().AsCanvas().MouseLeftButtonDown += TrendAiTopBottomHandler_MouseLeftButtonDown;

            InitData();
        }

        /// <summary>
        /// For each signal, finds the trend row of the same minute, places the circle at that row's
        /// x and its latest price on the y axis, and colours it by side. A signal whose minute has
        /// no trend row yet, such as a push ahead of the trend cache, is skipped until a later
        /// redraw.
        /// </summary>
        private void InitData()
        {
            if (_trendDataHandler is null)
                return;

            var trendData = _trendDataHandler.GetFilterTrendCacheDic();

            if (trendData is null)
                return;

            if (trendData.data is null || trendData.data.Count < 0 || trendData.data_ex is null ||
                trendData.data_ex.Count < 0)
                return;

            lock (_aiPointsLock)
            {
                if (_aiTopBottomDatas is not null)
                {
                    foreach (var data in _aiTopBottomDatas)
                    {
                        // FindLast picks the latest row when several rows share the signal's
                        // minute.
                        var dataItem = trendData.data.FindLast(t => IsTrendSameTime(t.date_time, data.Time));
                        if (dataItem is null || data.PointType == AiPointType.Unknown)
                            continue;

                        var x = _trendDataHandler.GetMouseXByDatetime(dataItem.date_time);
                        // The y value is the latest price of that row; GetMouseYbyYValue converts
                        // it to the drawing coordinate used for the circle.
                        var y = (double)dataItem.field_values[QuoteFields.latest].ValueAsDouble();
                        _trendDataHandler.GetMouseYbyYValue(y, out var drawingY);

                        var circleParameter = new TextCircleParameter()
                        {
                            IsTop = data.PointType == AiPointType.Top,
                            IsLineBelowCircle = y < _trendDataHandler.GetGridBaseLineValue(),
                            Point = new Point(x, drawingY),
                        };

                        // Top signals use the Green5/Green6 brushes and Bottom signals the
                        // Red5/Red6 brushes from the theme.
                        if (data.PointType == AiPointType.Top)
                        {
                            circleParameter.FillBrush = (Brush)Theme.SolidColorBrushes[BrushKeys.Green5];
                            circleParameter.NormalBrush = (Brush)Theme.SolidColorBrushes[BrushKeys.Green6];
                        }
                        else if (data.PointType == AiPointType.Bottom)
                        {
                            circleParameter.FillBrush = (Brush)Theme.SolidColorBrushes[BrushKeys.Red5];
                            circleParameter.NormalBrush = (Brush)Theme.SolidColorBrushes[BrushKeys.Red6];
                        }

                        var circleVisual = CreateCircleVisual(circleParameter);
                        // Sets the circle's z-index to the EType_EMargin value before it is added
                        // to the main visual layer.
                        CanvasLayered.SetZIndex(circleVisual.AsDrawingVisual(), TrendCandleZIndexValue.EType_EMargin);
                        _masterChart.AdjustVisuals(circleVisual, VisualType.MainVisual, CurdType.Add);
                    }
                }
            }
        }

        /// <summary>
        /// 创建circle Visual
        /// </summary>
        /// <param name="circleParameter"></param>
        private IPaintDrawingVisual CreateCircleVisual(TextCircleParameter circleParameter)
        {
            // The circle is added to visualList so that ClearData, CalcPlotData and the mouse
            // handlers all find it.
            var aiTopBottomCircleVisual = new AiTopBottomCircleVisual
            {
                CircleParameter = circleParameter
            };

            visualList.Add(aiTopBottomCircleVisual);
            // Seeding the hover point before DoPlot lets a circle created under the cursor draw
            // consistently with the others.
            aiTopBottomCircleVisual.MouseHoverPoint = _cacheMousePoint;
            aiTopBottomCircleVisual.DoPlot();

            aiTopBottomCircleVisual.HitTest(null,
                _ => HitTestResultBehavior.Stop,
                new GeometryHitTestParameters(aiTopBottomCircleVisual.EllipseGeometry));

            return aiTopBottomCircleVisual;
        }

        /// <summary>
        /// Reloads signals only when the security differs from the last request. Visuals, the push
        /// job and the cached list are cleared before the bad-security check, so switching to an
        /// invalid security still leaves nothing on screen.
        /// </summary>
        public override async Task RequestOtherData()
        {
            if (_lastQuestSecurity != null && _lastQuestSecurity == _security)
            {
                return;
            }

            // StopDataPush also resets _lastQuestSecurity, so after this point the early-return
            // check no longer applies until it is set again.
            ClearData();
            StopDataPush();

            lock (_aiPointsLock)
            {
                _aiTopBottomDatas = null;
            }

            // An invalid security is normalised to BadSecurity and nothing is subscribed or
            // requested.
            if (Weldalio.Core.Security.IsNullOrBad(_security))
            {
                _security = Weldalio.Core.Security.BadSecurity;
                return;
            }

            // Recorded before the await so a repeated call for the same security during the
            // request returns early instead of subscribing twice.
            _lastQuestSecurity = _security;

            DoSubscribe();
            await DoRequest();
        }

        /// <summary>
        /// Detaches and stops the push job, drops the login-event binding and forgets the last
        /// requested security, which forces the next RequestOtherData to reload.
        /// </summary>
        public override void StopDataPush()
        {
            if (_pushJob is not null)
            {
                _pushJob.ParseDataPushed -= JobParseDataPushed;
                _pushJob?.Stop();
                _pushJob = null;

                if (_lastQuestSecurity != null)
                {
                    Logger.Debug($"注销高低点推送订阅:{_lastQuestSecurity.Code}");
                }
            }

            BindPersionalLoginedEvent = false;
            _lastQuestSecurity = null;
        }

        /// <summary>
        /// Fetches the day's signals, and on a 403 refreshes the passport and retries exactly once.
        /// It only updates the list and draws nothing; circles appear on the next
        /// InitVisualParameter.
        /// </summary>
        private async Task DoRequest()
        {
            var result = await RequestData();

            if (result is { StatusCode: 403 })
            {
                await NewProtocol.DataCenter.UpdatePassPort();
                result = await RequestData();
            }

            // Only a successful response replaces the list, keeping points pushed meanwhile. A
            // failed or null result keeps whatever is already cached.
            if (result is { IsSuccess: true })
            {
                lock (_aiPointsLock)
                {
                    // Pushed points whose minute the server did not return are appended: server
                    // 09:31 and 10:05 plus cached 10:05 and 13:12 gives 09:31, 10:05 (server copy)
                    // and 13:12.
                    if (_aiTopBottomDatas is not null && result.Data is not null)
                        result.Data.AddRange(_aiTopBottomDatas.Where(p => !result.Data.Any(t => IsTrendSameTime(t.Time, p.Time))).ToList());
                    _aiTopBottomDatas = result.Data ?? _aiTopBottomDatas;
                }
            }
        }

        /// <summary>
        /// Finds the trading date for requests: it reads the cached market info for sh_index,
        /// fetches and stores today's time info once if the cache is empty, and falls back to the
        /// local date and time if it is still empty.
        /// </summary>
        private async Task<DateTime> GetTradeTime()
        {
            var tradeDate = time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index);

            if (string.IsNullOrEmpty(tradeDate))
            {
                var response  = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(releated_securites.sh_index);
                time_zone_market_info_service.instance.SaveData(releated_securites.sh_index, response.AsString());
                tradeDate = time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index);
            }

            DateTime time;
            if (string.IsNullOrEmpty(tradeDate))
            {
                time = DateTime.Now;
            }
            else
            {
                // The stored date is eight digits, year then month then day; if parsing fails, the
                // out value is DateTime's default, which is then returned.
                DateTime.TryParseExact(tradeDate, "yyyyMMdd", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out time);
            }

            return time;
        }

        /// <summary>
        /// Replaces any existing push job with a new subscription for the current security under
        /// the "weldalio_aicnn" key, and binds the login event. It is also called on login success,
        /// so the old job's handler is removed first to avoid duplicate callbacks.
        /// </summary>
        private void DoSubscribe()
        {
            if (_pushJob is not null)
            {
                _pushJob.ParseDataPushed -= JobParseDataPushed;
                _pushJob.Stop();

                if (_lastQuestSecurity != null)
                {
                    Logger.Debug($"取消高低点推送订阅2:{_lastQuestSecurity.Code}");
                }
            }

            var personalStockMessage = new PersonalStockMessage()
            {
                ObjKey = "weldalio_aicnn",
                Securities = new List<Security>()
                {
                    _security
                }
            };
            // The new job overwrites the field, so the stopped job needs no separate null step
            // here.
            _pushJob = NewProtocol.DataCenter.SubscribeStockPersonal(personalStockMessage);
            _pushJob.ParseDataPushed += JobParseDataPushed;

            BindPersionalLoginedEvent = true;
        }

        /// <summary>
        /// Write-only switch; the equality guard makes repeated true or false assignments no-ops,
        /// so the login handler is registered at most once.
        /// </summary>
        public bool BindPersionalLoginedEvent
        {
            set
            {
                if (_isBindPersionalLoginedEvent == value)
                {
                    return;
                }

                _isBindPersionalLoginedEvent = value;

                if (_isBindPersionalLoginedEvent)
                    PPC.PersonalizedPushChannel.Instance.PPCAggragetorEvent.Subscribe<PPC.PushDataModel.PersonalLoginSuccess>(OnHandlePersonalLoginSuccess);
                else
                    PPC.PersonalizedPushChannel.Instance.PPCAggragetorEvent.Unsubscribe<PPC.PushDataModel.PersonalLoginSuccess>(OnHandlePersonalLoginSuccess);
            }
        }

        /// <summary>
        /// On a successful login the push subscription is rebuilt for the current security; failed
        /// logins are ignored.
        /// </summary>
        private void OnHandlePersonalLoginSuccess(Weldalio.PPC.PushDataModel.PersonalLoginSuccess msg)
        {
            if (msg.LoginSuccess)
                DoSubscribe();
        }

        /// <summary>
        /// Handles one pushed message: it accepts only personal push data parsed under the same
        /// key, drops duplicates by minute and signals other than "high" or "low", appends the
        /// point under the lock, then redraws on the UI thread.
        /// </summary>
        private void JobParseDataPushed(DataPushJob pushJob, ISubscribeDataBase data_response)
        {
            if (data_response is not PersonalSubscribePushData personalSubscribePushData)
                return;

            if (!PPC.PersonalizedPushChannel.Instance.ParseData<PPC.AiTopBottomData>("weldalio_aicnn",
                    personalSubscribePushData.Data, out var handleValue))
                return;

            Logger.Info("AI分时推送原始数据：" + JsonSerializer.Serialize(personalSubscribePushData.Data));
            Logger.Info("AI分时推送处理后数据：" + JsonSerializer.Serialize(handleValue));

            // A push whose minute already exists in the list, whether from HTTP or an earlier
            // push, is ignored.
            if (_aiTopBottomDatas?.Any(t => IsTrendSameTime(t.Time, handleValue.RealTime)) == true)
            {
                Logger.Debug("当前推送的数据与已有数据时间相同");
                return;
            }

            // Only "high" and "low" pass; PointType then follows IsTop, so a passing signal is
            // always Top or Bottom and never Unknown.
            if (handleValue.Signal is not ("high" or "low"))
            {
                Logger.Debug("无效的高低点数据");
                return;
            }

            lock (_aiPointsLock)
            {
                var pointData = new AiTopBottomItem()
                {
                    StockCode = handleValue.StockCode,
                    Time = handleValue.RealTime,
                    PointType = handleValue.IsTop ? AiPointType.Top : AiPointType.Bottom
                };

                if (_aiTopBottomDatas is null)
                    _aiTopBottomDatas = new List<AiTopBottomItem> { pointData };
                else
                    _aiTopBottomDatas.Add(pointData);
            }

            // Invoke blocks this callback until the full redraw has finished on the dispatcher
            // thread.
            System.Windows.Application.Current.Dispatcher.Invoke(InitVisualParameter);
        }

        /// <summary>
        /// Two times match when they fall on the same date, hour and minute, so seconds are
        /// ignored: 10:05:12 and 10:05:48 match, while equal clock times on different dates do not.
        /// </summary>
        private bool IsTrendSameTime(DateTime source, DateTime target)
        {
            return source.Date == target.Date
                   && source.Hour == target.Hour
                   && source.Minute == target.Minute;
        }

        /// <summary>
        /// Builds a new two-item menu each time, stored in _contextMenu. Each item reports its
        /// action through SendActionNew with a label chain whose side label comes from
        /// _cacheSelectedCircleIsTop, then opens the description dialog or the selection page.
        /// </summary>
        private ContextMenu MakeContextMenu()
        {
            _contextMenu = new ContextMenu()
            {
                StaysOpen = true
            };

            var menuItemDescriptionItem = new MenuItem();
            menuItemDescriptionItem.set_header_text("AiTopBottom.IndexDesc");
            menuItemDescriptionItem.Click += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(
                    24871,
                    WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown,
                    "个股", "图表", "分时", "AI分时顶底", _cacheSelectedCircleIsTop ? "高点" : "低点", "指标说明");
                ShowDescriptionDialog();
            };
            _contextMenu.Items.Add(menuItemDescriptionItem);

            var menuItemSelectSecurity = new MenuItem();
            menuItemSelectSecurity.set_header_text("AiTopBottom.SelectSecurity");
            menuItemSelectSecurity.Click += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(
                    24871,
                    WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown,
                    "个股", "图表", "分时", "AI分时顶底", _cacheSelectedCircleIsTop ? "高点" : "低点", "AI分时顶底选股");
                ShowFunctionPage();
            };
            _contextMenu.Items.Add(menuItemSelectSecurity);

            return _contextMenu;
        }

        /// <summary>
        /// The menu is built on every click, but it only opens when a circle is hit. The first hit
        /// stores the circle's side, reports the click, opens the menu and marks the event handled
        /// so the chart does not process it further; a miss leaves the event untouched.
        /// </summary>
        private void TrendAiTopBottomHandler_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(_masterChart.GetElementMask().AsCanvas());
            _contextMenu = MakeContextMenu();

            foreach (var visual in visualList.OfType<AiTopBottomCircleVisual>())
            {
                var res = visual.HitTest(point);
                if (res is not null)
                {
                    _cacheSelectedCircleIsTop = visual.CircleParameter.IsTop;
                    
                    WeldalioBratenor.Current.SendActionNew(
                        24871,
                        WeldalioBratenor.NoneKey,
                        WeldalioBratenor.LeftButtonDown,
                        "个股", "图表", "分时", "AI分时顶底", _cacheSelectedCircleIsTop ? "高" : "低");

                    _contextMenu.IsOpen = true;
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Stores the cursor for future circles and redraws every circle on every move, filled when
        /// the cursor hits it and normal otherwise.
        /// </summary>
        private void TrendAiTopBottomHandler_MouseMove(object sender, MouseEventArgs e)
        {
            var pt = e.GetPosition(_masterChart.GetElementMask().AsCanvas());
            _cacheMousePoint = pt;
            foreach (var visual in visualList.OfType<AiTopBottomCircleVisual>())
            {
                visual.MouseHoverPoint = pt;
                var res = visual.HitTest(pt);
                if (res is not null)
                {
                    visual.DoFillPlot();
                }
                else
                {
                    visual.DoPlot();
                }
            }
        }

        /// <summary>
        /// Builds a fixed-size modal help window, owned by the main window and centred on it, with
        /// the text and captions passed through the current-language lookup, a cancel button and
        /// Escape to close.
        /// </summary>
        private void ShowDescriptionDialog()
        {
            // description
            var grid = new StackPanel()
            {
                Orientation = Orientation.Vertical
            };

            var descriptionWindow = new WeldalioWindow()
            {
                Content = grid,
                Owner = System.Windows.Application.Current.MainWindow,
                Width = 450,
                Height = 470,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false
            };

            var borderDescription = new Border()
            {
                BorderThickness = new Thickness(1),
                BorderBrush = (Brush)Theme.SolidColorBrushes[BrushKeys.L2],
                Background = (Brush)Theme.SolidColorBrushes[BrushKeys.F1],
                Margin = new Thickness(10, 20, 10, 20)
            };

            var strDescription = @"【指标原理】
采用人工智能深度学习算法，对历史数据进行训练和学习，形成有效的日内交易模型，盘中实时计算股票高低点，实现千股千面。
【使用说明】
* 当分时页面出现“低”点提醒时，表明股价处于当前价格区间的低位，日内股价短时间内可能会有上行；当分时页面出现“高”点提醒时，表明股价处于当前价格区间的高位，日内股价短时间内可能会有所下降。
* 当用户计划建仓或者平仓时，可关注对应的信号：平仓看“高点”，建仓看“低点”。
* 用户拥有持仓，可用于摊薄成本，可根据喜好选择固定的交易数量（如：100股），在每个“高点”卖出单位数量，在“低点”买入单位数量，在收盘前约14:50-15:00回补或者售出变动的股票数量。
【注意事项】
* 产品适用于A股市场股票。信号由人工智能模型产生，当个股满足一定算法条件时即触发信号，并非所有股票每天都有信号。
* 信号成功率较高，但是无法保证信号百分百正确。";

            var tbDescription = new TextBlock()
            {
                Padding = new Thickness(5),
                Text = Theme.Languages.GetCurrentLanguageText(strDescription),
                TextWrapping = TextWrapping.WrapWithOverflow
            };

            borderDescription.Child = tbDescription;
            grid.Children.Add(borderDescription);

            var btnCancel = new Button()
            {
                Content = Theme.Languages.GetCurrentLanguageText("取消"),
                HorizontalAlignment = HorizontalAlignment.Right,
                Width = 100,
                Height = 30,
                Margin = new Thickness(0, 0, 5, 0)
            };

            btnCancel.Click += (_, _) =>
            {
                descriptionWindow.Close();
            };

            grid.Children.Add(btnCancel);
            descriptionWindow.Focus();
            descriptionWindow.HideMaxAndMinBtn();
            descriptionWindow.SetTitleContent(Theme.Languages.GetCurrentLanguageText("AI分时顶底使用说明"));
            descriptionWindow.Loaded += (sender2, e2) =>
            {
                // The title margin is set in the Loaded handler, after the window has loaded.
                descriptionWindow.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };

            descriptionWindow.EnableEscapeQuit();
            // ShowDialog blocks the click handler until the help window is closed.
            descriptionWindow.ShowDialog();
        }

        /// <summary>
        /// Keeps at most one selection window with an embedded browser. It is created lazily, and
        /// closing it disposes the browser and clears the field so the next call builds a fresh
        /// one. An existing window is restored from minimized and shown again without blocking.
        /// </summary>
        private void ShowFunctionPage()
        {
            if (_funcWindow == null)
            {
                var cefBrowser = new CefWinformBrowser(DispatchType.App, DispatchType.NuniqueString)
                {
                    Url = "http://l2.quotes.example/index/AI-bottom-top/html/index.html?usecef=1&bfid=pc_jptj#/index"
                };

                _funcWindow = new WeldalioWindow()
                {
                    Width = 1280,
                    Height = 720,
                    Content = cefBrowser,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Title = Theme.Languages.GetCurrentLanguageText("AI分时顶底选股"),
                    Owner = System.Windows.Application.Current.MainWindow
                };
                _funcWindow.SetTitleContent(Theme.Languages.GetCurrentLanguageText("AI分时顶底"));

                _funcWindow.Focus();
                _funcWindow.Closed += (sender, e) =>
                {
                    cefBrowser.CefDisposed();
                    _funcWindow = null;
                };
            }

            if (_funcWindow.WindowState == WindowState.Minimized)
            {
                _funcWindow.WindowState = WindowState.Normal;
            }

            _funcWindow.Show();
        }

        /// <summary>
        /// Only records the security and removes the current circles; isPush is not used, and new
        /// circles are drawn later by InitVisualParameter.
        /// </summary>
        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            _security = calSecurity;

            visualList.ForEach(t =>
            {
                _masterChart?.AdjustVisuals(t, VisualType.MainVisual, CurdType.Remove);
            });

            visualList.Clear();
        }

        #region Query

        private async Task<AiTopBottomResult> RequestData()
        {
            // The security is captured before awaiting so the response can be checked against the
            // one current when it arrives.
            var lastQuestContextSecurity = _security;
            var time = await GetTradeTime();
            var url = $"https://vaserviece.quotes.example/auth/api/aicnn_v2/signal/v1/get_by_code" +
                      $"?stock_code={lastQuestContextSecurity.Code}" +
                      $"&trade_date={time.ToString("yyyy-MM-dd")}";

            var cookie = CookieManager.GetOfficialSiteCookie();

            var data = await Globals.HttpGetStringAsync(url, cookie);

            // If the security changed while the request was in flight, the response is discarded
            // and null is returned, so DoRequest keeps the existing list.
            if (lastQuestContextSecurity != _security)
            {
                return null;
            }

            try
            {
                Logger.Debug(url);
                Logger.Debug("AI分时顶底请求结果：" + data);
                // Any deserialization failure, including a bad time format in an item, is logged
                // and turns into a null result.
                AiTopBottomResult result = JsonSerializer.Deserialize<AiTopBottomResult>(data);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
            }

            return null;
        }
        #endregion
    }
}
