/*
 * Shows the combined transaction amount of the securities in _securities, and how far it is above
 * or below the previous trading day's combined amount at the same trade minute, with a popup of
 * another widget on hover. StartDataFeed runs DoRequestAsync, which caches the session of
 * sh_index, builds its trade spans, loads yesterday's per-minute totals through
 * ReqYesterdayHSTradeDate and ReqYesterdayAmount, takes a realtime snapshot and then subscribes to
 * pushes. HandleReplied and on_pushed both write the latest per-security amounts into
 * SecurityVolumnDic and then call CalcSecurityAmount, which rebuilds the total, the difference,
 * its label and its colours. MarketChanged clears the shared trade spans and yesterday totals and
 * reloads them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Table;
using Weldalio.Util;

namespace Weldalio.NanoApps
{
    public partial class HSTransactionAmountWidget : Widget
    {
        private readonly List<QuoteField> _fields = new() { QuoteFields.transaction_amount };
        /// <summary>
        /// Every total and difference is summed over exactly these securities; CalcSecurityAmount
        /// and on_pushed ignore any other key.
        /// </summary>
        private readonly List<Security> _securities = new() { releated_securites.sh_index, releated_securites.sz_index, new Security("USTI899050") };
        private readonly TextBlock _strBlock = new()
        {
            FontSize = 12,
            Padding = new Thickness(3, 0, 0, 0)
        };

        private readonly TextBlock _textValue = new()
        {
            FontSize = 12,
            Text = @"--"
        };

        private readonly TextBlock _differenceBlock = new()
        {
            FontSize = 12
        };

        private readonly TextBlock _differenceValue = new()
        {
            FontSize = 12,
            Padding = new Thickness(0, 0, 3, 0),
            Text = @"--"
        };

        private readonly Grid _grid = new();
        private TradeTimeSpanCollection _tradeTimeSpans;
        /// <summary>
        /// Captures the id of the thread that constructs the widget, which IsUiThread compares
        /// against.
        /// </summary>
        private int UiThread = Thread.CurrentThread.ManagedThreadId;
        /// <summary>
        /// Created eagerly, but only shown once HS_MouseEnter builds HSPopup around it.
        /// </summary>
        private Widget hs = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
        private WeldalioPopUp HSPopup = null;

        /// <summary>
        /// Maps each minute of the previous trading day to the summed amount of all securities at
        /// that minute. It is filled inside Task.Run in ReqYesterdayAmount and read by
        /// GetYesterDayThisTimeData.
        /// </summary>
        private readonly ConcurrentDictionary<DateTime, double> _yesterdayTransactionAmount = new();
        /// <summary>
        /// Previous trading day as a yyyyMMdd string. If it is not set or cannot be parsed, every
        /// difference becomes NaN.
        /// </summary>
        private string _yesterdayDataTime;
        /// <summary>
        /// Latest amount per security, written from the snapshot and from pushes and summed by
        /// CalcSecurityAmount.
        /// </summary>
        private Dictionary<Security, double> SecurityVolumnDic { get; } = new();
        /// <summary>
        /// The getter reports true whatever is set; the setter still forwards the value to the
        /// base.
        /// </summary>
        public override bool isLogicSealMember { get => true; set => base.isLogicSealMember = value; }
        public bool IsUiThread => Thread.CurrentThread.ManagedThreadId == UiThread;

        public HSTransactionAmountWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Child wraps the same _grid instance, so the panels added to _grid further down still
            // appear.
            Child = CreateDefaultLayout();
            _strBlock.set_ui_text("WatchTool.TotalVolume");
            _differenceBlock.set_ui_text("WatchTool.DifferenceVolume");
            BorderThickness = new Thickness(0, 0, 0, 1);
            this.SetBorderBrushKey(BrushKeys.L2);
            var tmp = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            tmp.Children.Add(_strBlock);
            tmp.Children.Add(_textValue);
            // Both panels share the grid's single cell; left and right alignment keep the total
            // and the difference at opposite edges.
            _grid.Children.Add(tmp);
            var tmp2 = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            tmp2.Children.Add(_differenceBlock);
            tmp2.Children.Add(_differenceValue);
            _grid.Children.Add(tmp2);
            MouseEnter += HS_MouseEnter;
            MouseLeave += HS_MouseLeave;
            Padding = new Thickness(0, 1, 0, 1);

        }

        /// <summary>
        /// Undoes everything HS_MouseEnter did, and closes the popup only if it was ever built.
        /// </summary>
        private void HS_MouseLeave(object sender, MouseEventArgs e)
        {
            _differenceBlock.TextDecorations = null;
            _differenceValue.TextDecorations = null;
            _strBlock.TextDecorations = null;
            _textValue.TextDecorations = null;
            if (HSPopup != null)
            {
                HSPopup.IsOpen = false;
            }
        }

        private void HS_MouseEnter(object sender, MouseEventArgs e)
        {
            // The popup is built once, on the first hover, and reused after that, anchored to the
            // left of this widget.
            if (HSPopup == null)
            {
                HSPopup = MakeBlurryPopup(hs, DataAnalysis.TopN_Volume);
                HSPopup.PlacementTarget = this;
                HSPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            }
            _strBlock.TextDecorations = System.Windows.TextDecorations.Underline;
            _textValue.TextDecorations = System.Windows.TextDecorations.Underline;
            _differenceBlock.TextDecorations = System.Windows.TextDecorations.Underline;
            _differenceValue.TextDecorations = System.Windows.TextDecorations.Underline;
            HSPopup.IsOpen = true;
        }

        /// <summary>
        /// Wraps _grid in a UserControl with the default font settings; the constructor calls it
        /// once.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl uc = new UserControl();
            uc.Content = _grid;
            uc.SetDefaultFontConfig();
            return uc;
        }

        private async Task DoRequestAsync()
        {
            // A hidden widget makes no requests; StartDataFeed has to be called again once it is
            // visible.
            if (!IsVisible)
            {
                return;
            }
            // Stops any running subscription first, so a repeated start does not leave the old
            // push jobs running next to the new ones.
            StopDataFeed();
            //load timeinfo
            await RequestTimeAxisAsync(releated_securites.sh_index);
            _tradeTimeSpans = GetTradeTimeSpan(releated_securites.sh_index);
            // Yesterday's totals must be loaded before HandleReplied runs, because its first
            // CalcSecurityAmount already computes the difference.
            await ReqYesterdayAmount();
            var it = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(_securities, _fields), _fields, null);
            HandleReplied(it);
        }

        private async Task ReqYesterdayAmount()
        {
            // Looks up the previous trade date first, then requests that day's trend for all
            // securities in parallel and merges the results by timestamp.
            await Task.Run(async () =>
            {
                await ReqYesterdayHSTradeDate();
                List<Task<IEnumerable<DataResponseV2>>> tks = new();
                foreach (var security in _securities)
                {
                    tks.Add(NewProtocol.DataCenter.RequestTrendV2(security, _yesterdayDataTime, _fields));
                }
                var rslts = await Task.WhenAll(tks.ToArray());
                _yesterdayTransactionAmount.Clear();
                ConvertTimeArg convertTimeArg = Helpers.GetTimeConvertArg(releated_securites.sh_index, false, releated_securites.sh_index);
                foreach (var it in rslts)
                {
                    // One bad or missing response leaves the whole map empty, so no partial sum
                    // from fewer securities is ever compared.
                    if (it == null || it.IsBad())
                    {
                        _yesterdayTransactionAmount.Clear();
                        break;
                    }

                    TrendReplyData trea = new TrendReplyData(it, convertTimeArg);
                    // A trend with fewer than two points is treated as missing data in the same
                    // way.
                    if (trea.data == null || trea.data.Count < 2)
                    {
                        _yesterdayTransactionAmount.Clear();
                        break;
                    }

                    foreach (var item in trea.data)
                    {
                        if (item.field_values.TryGetValue(QuoteFields.transaction_amount, out var value))
                        {
                            // Adds up the securities minute by minute; for example 100 and 50 at
                            // 10:00 for the first two securities, plus 5 for the third, stores 155
                            // under 10:00.
                            if (_yesterdayTransactionAmount.TryGetValue(item.date_time, out var transactionAmount))
                            {
                                _yesterdayTransactionAmount[item.date_time] = value.ValueAsDouble() + transactionAmount.ValueAsDouble();
                            }
                            else
                            {
                                _yesterdayTransactionAmount[item.date_time] = value.ValueAsDouble();
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Stores the snapshot amount of every security in the reply, refreshes the display, and
        /// only then starts the push subscription.
        /// </summary>
        private void HandleReplied(RealtimeReplyData data)
        {

            foreach (var row in data.data)
            {
                SecurityVolumnDic[row.Key] = row.Value[QuoteFields.transaction_amount].ValueAsDouble();

            }

            CalcSecurityAmount();
            _textValue.SetForegroundKey(BrushKeys.DataFieldValue);
            DoSubscriptionAsync();
        }

        /// <summary>
        /// Only positive amounts count, and a sum of zero becomes NaN, so an empty or
        /// not-yet-trading market shows as unknown and not as 0. For example, amounts of 100, 50
        /// and 5 give 155; if yesterday's total at the same minute is 140, the difference is 15,
        /// shown as +15 in the rise colour.
        /// </summary>
        private void CalcSecurityAmount()
        {
            double volume = 0;
            foreach (var item in SecurityVolumnDic)
            {
                if (_securities.Contains(item.Key) && item.Value > 0)
                {
                    volume += item.Value;
                }
            }
            if (volume <= 0)
            {
                volume = double.NaN;
            }
            _textValue.Text = FieldTextConverter.Convert(FieldDataType.AMOUNT_ZH, volume);
            var difference = double.NaN;
            if (!double.IsNaN(volume))
            {
                difference = GetYesterDayThisTimeData(volume);
            }
            var differenceString = FieldTextConverter.Convert(FieldDataType.AMOUNT_ZH, difference);
            // Only a known positive difference gets the plus sign; negative values already carry
            // their own sign from the converter.
            _differenceValue.Text = (!double.IsNaN(difference) && difference > 0) ? ("+" + differenceString) : differenceString;
            // The increase or shrinkage wording is used only after the last trade span has ended
            // and the difference is known; before that the neutral difference label is shown.
            if (IsAfterTradeTime(DataCenter.Current.ServerTimeV2) && !double.IsNaN(difference))
            {
                var textBlock = difference > 0 ? "WatchTool.IncreaseVolume" : "WatchTool.ShrinkageVolume";
                _differenceBlock.set_ui_text(textBlock);
            }
            else
            {
                _differenceBlock.set_ui_text("WatchTool.DifferenceVolume");
            }

            if (double.IsNaN(difference) || double.IsNaN(volume))
            {
                _differenceValue.SetForegroundKey(BrushKeys.DataFieldValue);
            }
            else
            {
                // A difference of exactly zero gets the fall colour, because only values above
                // zero count as a rise.
                _differenceValue.SetForegroundKey(difference > 0 ? BrushKeys.DataRise : BrushKeys.DataFall);
            }
        }


        /// <summary>
        /// Fetches today's time info only when no session is cached yet for the security. A bad
        /// response saves nothing, so GetTradeTimeSpan then returns null.
        /// </summary>
        private async Task RequestTimeAxisAsync(Security sec)
        {
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sec)))
            {
                var rsp_v2 = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sec);
                if (rsp_v2.IsBad) return;
                var rsp = rsp_v2.AsString();
                time_zone_market_info_service.instance.SaveData(sec, rsp);
            }
        }
        /// <summary>
        /// Returns null when no session is cached, which IsAfterTradeTime and GetTradeTime treat as
        /// having no spans.
        /// </summary>
        private TradeTimeSpanCollection GetTradeTimeSpan(Security security)
        {
            string session = time_zone_market_info_service.instance.GetSession(security);
            if (string.IsNullOrEmpty(session)) return null;
            ConvertTimeArg cta = Helpers.GetTimeConvertArg(security, false, security);
            return TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, session, cta);

        }

        /// <summary>
        /// Builds the spans lazily if DoRequestAsync has not done so yet, and compares against the
        /// stop time of the last span only.
        /// </summary>
        private bool IsAfterTradeTime(DateTime dateTime)
        {
            if (_tradeTimeSpans == null)
            {
                _tradeTimeSpans = GetTradeTimeSpan(releated_securites.sh_index);
            }
            // Without known trade spans the time is not treated as after the close.
            if (_tradeTimeSpans == null || _tradeTimeSpans.Count == 0)
            {
                return false;
            }
            return DateTime.Compare(dateTime, _tradeTimeSpans.Last().stop) > 0;

        }

        /// <summary>
        /// Maps the time onto the trade spans; without spans the raw time is returned unchanged.
        /// </summary>
        private DateTime GetTradeTime(DateTime dateTime)
        {
            if (_tradeTimeSpans == null)
            {
                _tradeTimeSpans = GetTradeTimeSpan(releated_securites.sh_index);
            }

            if (_tradeTimeSpans != null && _tradeTimeSpans.Count != 0)
            {
                return TimeHelper.GetTradeTimePosition(dateTime, _tradeTimeSpans);
            }

            return dateTime;
        }

        /// <summary>
        /// Subtracts yesterday's total at the same trade minute from the current total, and returns
        /// NaN when the date or that minute is missing.
        /// </summary>
        private double GetYesterDayThisTimeData(double amount)
        {
            var tradeTime = GetTradeTime(DataCenter.Current.ServerTimeV2);
            if (!DateTime.TryParseExact(_yesterdayDataTime, "yyyyMMdd",
                System.Globalization.CultureInfo.CurrentCulture,
                System.Globalization.DateTimeStyles.None, out var ydayDateTime))
            {
                return double.NaN;
            }

            var minute = tradeTime.Minute;
            // Rounds up to the next whole minute: 10:31:20 becomes 10:32. At minute 59 it moves on
            // a minute even with zero seconds, so 10:59:00 becomes 11:00.
            if (tradeTime.Second != 0 || tradeTime.Minute + 1 == 60)
            {
                tradeTime = tradeTime.AddMinutes(1);
                minute = tradeTime.Minute;
            }
            // The key combines yesterday's date with today's hour and minute, which matches the
            // timestamps stored by ReqYesterdayAmount.
            if (_yesterdayTransactionAmount.TryGetValue(new DateTime(ydayDateTime.Year, ydayDateTime.Month, ydayDateTime.Day, tradeTime.Hour, minute, 0), out var value))
            {
                return amount - value;
            }
            return double.NaN;
        }

        /// <summary>
        /// Requests day candles of sh_index up to today and takes the first date that differs from
        /// today's server date. If every date equals today, _yesterdayDataTime keeps its old value.
        /// </summary>
        private async Task ReqYesterdayHSTradeDate()
        {
            CandleReplyDataV2 candle = new CandleReplyDataV2(
                await NewProtocol.DataCenter.RequestCandleV2(releated_securites.sh_index,
                    Periods.day, 1, DataCenter.Current.ServerTimeV2.ToString("yyyyMMdd"),
                    new List<QuoteField> { QuoteFields.close }, new RightArgs { Status = RightStatus.adjusted_forward, IsVolumeExclude = false }), Periods.day, null);
            for (int i = 0; i < candle.data.Count; i++)
            {
                var it = candle.data[i][QuoteFields.date_time].ValueAsString();
                if (!it.Equals(DataCenter.Current.ServerTimeV2.ToString("yyyyMMdd")))
                {
                    _yesterdayDataTime = it;
                    break;
                }
            }

        }

        private List<DataPushJob> push_jobs = new List<DataPushJob>();

        /// <summary>
        /// Stops and clears the previous jobs before subscribing, so Pushed handlers never pile up
        /// across calls.
        /// </summary>
        private void DoSubscriptionAsync()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
            if (IsVisible)
            {
                var result = NewProtocol.DataCenter.SubscribeRealtimeV2(_securities, _fields);
                foreach (var it in result)
                {
                    it.Pushed += on_pushed;
                }
                push_jobs.AddRange(result);
            }
        }

        private void on_pushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Pushes that change none of the watched securities are dropped before any parsing is
            // done.
            if (((rsp_v2 as DataResponseV2).AsPushChanged()).Keys.Any(it => _securities.Contains(it)))
            {
                var replydata = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _fields);
                // Runs synchronously on the dispatcher thread, because CalcSecurityAmount sets
                // text and brushes on UI elements.
                Dispatcher.Invoke(new Action(() =>
                {
                    foreach (Security key in _securities)
                    {
                        var data = replydata.find_data_by_security(key);
                        if (data != null && data.TryGetValue(QuoteFields.transaction_amount, out var dataValue))
                        {
                            // A NaN in a push keeps the last known amount for that security
                            // instead of wiping it.
                            if (!double.IsNaN(dataValue.ValueAsDouble()))
                            {
                                SecurityVolumnDic[key] = dataValue.ValueAsDouble();
                            }
                        }
                    }
                    CalcSecurityAmount();
                }));
            }
        }

        public override void MarketChanged(string market)
        {
            //市场代码一样的可能连了两个DataCenter,需要判断市场是不是变了，如果变了说明是真实的市场变更
            if (market.Length == 2 && releated_securites.sh_index.Market.ToString().IndexOf(market) == 1)
            {
                Dispatcher.BeginInvoke(new Action(async () =>
                {
                    await RequestTimeAxisAsync(releated_securites.sh_index);
                    // Spans and yesterday totals are cleared before reloading, so
                    // CalcSecurityAmount shows NaN differences until ReqYesterdayAmount has
                    // refilled them.
                    _tradeTimeSpans?.Clear();
                    _yesterdayTransactionAmount.Clear();
                    _yesterdayDataTime = string.Empty;
                    _tradeTimeSpans = GetTradeTimeSpan(releated_securites.sh_index);
                    await ReqYesterdayAmount().ConfigureAwait(false);
                }));
            }
        }

        public override void StartDataFeed()
        {
            // The task is not awaited, so StartDataFeed returns before any data arrives.
            DoRequestAsync();
        }

        public override void StopDataFeed()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
        }

    }
}
