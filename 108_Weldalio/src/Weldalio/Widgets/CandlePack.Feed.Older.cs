using Weldalio.DataModel.Business;
using System;
using System.Linq;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.UI.Controls;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using WeldalioData = Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Threading.Tasks;
using Weldalio.DataVisualization.Interface;
using System.Text.Json;
using System.IO;
using System.Collections.Concurrent;

using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    public sealed partial class CandlePack : CandleBasePack
    {
        // Older forms of the candle pack's automatic drawings and history load than those in
        // CandlePack.Feed.cs: they run on a drawing layer, drawing manager and HTTP request pool of
        // another generation that the program lacks. CandlePack.Feed.cs holds this generation's forms.
        private async Task ReFreshDrawingAsync(ChartGroupWidget p_chart_Widget, candle_info info, bool is_lastest_update, Security CurPacksSecurity, DateTime last_time_before, DateTime time)
        {
            if (p_chart_Widget != null)
            {
                await Task.Run(() =>
                {
                    DrawingLayer p_drawing_layer = p_chart_Widget.chart_drawing_canvas.drawings;
                    List<DrawingLineItem> dlt_list = new List<DrawingLineItem>();
                    // Drawings are matched by code here. The market is compared inside the loop,
                    // so the same code in another market is skipped.
                    List<IWeldalioBaseDrawing> filter_list = (from dm in ChartGroupWidget.global_drawing_manager.list where dm.GetSecurity().Code == CurPacksSecurity.Code select dm).ToList();

                    for (int i = 0; i < filter_list.Count; ++i)
                    {
                        IWeldalioBaseDrawing d = filter_list[i];
                        if (d.GetSecurity().Market.Code != CurPacksSecurity.Market.Code)
                        {
                            continue;
                        }
                        if (this.candle_period == Periods.minute)
                        {
                            d.IsShowBySecurityAndPeriod = true;
                        }
                        else
                        {
                            if (CurPacksSecurity.Market.IsForeignMarket())
                            {
                                d.IsShowBySecurityAndPeriod = true;
                            }
                            else
                            {
                                // Outside minute charts and foreign markets, a drawing is shown
                                // only on periods no longer than its own. This is judged by
                                // comparing the real period ids.
                                d.IsShowBySecurityAndPeriod = d.GetPeriod().GetRealId() >= this.candle_period.GetRealId();
                            }
                        }
                        // A horizontal segment whose leaf points cannot be placed under the
                        // current config index and start is left out of this refresh.
                        if (d is DrawingHorizontalSegmentItem item_segment && !item_segment.ReFreshShowLeafPointsAfterConfigIndexChange(p_chart_Widget.chart_parent.chart, (int)CurPacksSecurity.Market.ID, CurPacksSecurity.Code, candle_period.GetRealId(), config_index, info.m_plot_start_index))
                        {
                            continue;
                        }

                        KeyValuePair<DateTime, Dictionary<Field, FieldValue>> first_value = new KeyValuePair<DateTime, Dictionary<Field, FieldValue>>();
                        KeyValuePair<DateTime, Dictionary<Field, FieldValue>> last_value = new KeyValuePair<DateTime, Dictionary<Field, FieldValue>>();

                        DrawingLineItem dtd_item = new DrawingLineItem(d, first_value, last_value, group_main_series_cache_dic, candle_period);
                        dlt_list.Add(dtd_item);
                    }
                    if (p_drawing_layer != null)
                    {

                        // The layer list is emptied before refilling so each refresh starts from
                        // the current drawings only.
                        p_drawing_layer.list_item.Clear();
                        // 初始化，初次加载画线数据等画线批量处理
                        if (this.InitLoaderDrawingItem())
                        {
                            // The first batch load goes through the UI dispatcher and refreshes
                            // the layer. Later loads only append to the list, and the list is
                            // drawn by the next refresh.
                            parent_canvas.Dispatcher.Invoke(() =>
                            {
                                p_chart_Widget.chart_drawing_canvas.drawings.AddLineItemRange(dlt_list);
                                DrawingLineItem del_line = null;
                                if (!ShowTestLineMember.is_finished_test())
                                {
                                    del_line = ShowTestLineMember.draw_test_del_line(this, p_chart_Widget.chart_drawing_canvas.drawings.axis_x
                                    , this.parent_canvas.axis_y, p_chart_Widget, this.parent_canvas.ActualWidth, this.parent_canvas.ActualHeight);
                                    if (del_line != null)
                                    {
                                        p_chart_Widget.chart_drawing_canvas.drawings.AddLineItem(del_line);
                                    }
                                }
                                p_chart_Widget.chart_drawing_canvas.drawings.Refresh();
                            });
                        }
                        else
                        {
                            p_chart_Widget.chart_drawing_canvas.drawings.list_item.AddRange(dlt_list);
                        }
                    }

                    // The drag state is checked again inside the dispatcher call because it can
                    // change between this thread and the UI thread. Drawings are only cleared when
                    // the bar holds none and no drag is in progress.
                    if (ChartGroupManager.get_instance().curr_choice_chart.chart_draw_status != DrawType.chart_drag)
                    {
                        parent_canvas.Dispatcher.Invoke(() =>
                        {
                            if (p_chart_Widget.is_drawing != DrawType.chart_drag && p_chart_Widget.drawingBar.AllBaseDrawing.Count <= 0)
                            {
                                if (ChartGroupManager.get_instance().curr_choice_chart.chart_draw_status != DrawType.chart_drag)
                                {
                                    ChartDrawing.ClearAllDrawingAsync(p_chart_Widget);
                                }
                            }
                        });
                    }

                    if (!is_lastest_update)
                    {
                        // The loaded bars do not fill the left shift, the left end has not been
                        // reached, the pack still shows the same security, and no earlier start
                        // date was requested. In that case the start date is moved about 300 days
                        // before the first visible time and the chart is dragged 30 bars to
                        // trigger the extra load. The m_show_start_date check stops this from
                        // running again on every redraw.
                        if (MainCandleSeriesData.points.Count <= info.m_left_shift_actual && !info.m_is_data_to_left_end && CurPacksSecurity.Equals(this._security) && info.m_show_start_date <= 0)
                        {
                            if (base._security.IsValid())
                            {
                                // For example, a first visible date of 2020-11-01 gives a start
                                // date 300 days earlier, as a date integer.
                                info.m_show_start_date = last_time_before.Date.AddDays(-300).ToDateInt();
                                parent_canvas.Dispatcher.Invoke(new Action(() =>
                                {
                                    this.drag_candle(30);
                                }));
                            }
                        }
                        else
                        {
                            this.UpdateChoumaControl();
                            parent_canvas.Dispatcher.Invoke(new Action(() =>
                            {
                                p_chart_Widget.UpdateMingxiInfo(CurPacksSecurity, window_manager.CurChoiceDateTime);
                            }));
                        }
                    }
                    else
                    {
                        this.UpdateChoumaControl();
                        parent_canvas.Dispatcher.Invoke(new Action(() =>
                        {
                            p_chart_Widget.RefreshDrawing(window_manager.CurChoiceDateTime);
                            Security sec = CurPacksSecurity;
                            p_chart_Widget.UpdateMingxiInfo(sec, window_manager.CurChoiceDateTime);
                            p_chart_Widget.RefreshPosition();
                        }));
                    }
                });
            }
        }
        public async Task DoCandleRequest(string endtime, int count, bool IsStartDataFeed, int offset = 0, bool IsNeedKxydRequest = true, bool IsHandleFrontRequest = false, bool is_open_new_index = false)
        {
            // Pending work in the shared pool is run first, so this request is queued behind it.
            await HttpTaskPool.pool_test.RunPendingTask();
            Security curSecurity = _security;

            List<DataRequestV2> requests = new List<DataRequestV2>();

            DataRequestV2 request = NewProtocol.DataRequest.RequestHistoryCandleV2(curSecurity, candle_period.GetRealId(), _maxdate: endtime, _count: count, _is_open_new_index: is_open_new_index);
            requests.Add(request);

            // Event markers are fetched together with the candles, but only on the day period.
            if (IsNeedKxydRequest && candle_period == Periods.day)
            {
                DataRequestV2 kxyd_request = NewProtocol.DataRequest.RequestTimingKTTH(curSecurity);
                kxyd_request.offest = offset;
                requests.Add(kxyd_request);
            }



            cm.RegisterListener(m_group_manager_id, requests, (datas) =>
            {
                _ = UpdateChoumaControl();
                Logger.Debug("从服务器获取K线" + this.Security.ToString());
                if (datas.Any())
                {
                    // The feed is stopped before the new data is applied so old pushes and cache
                    // are cleared. This is done only for a fresh start.
                    if (IsStartDataFeed)
                    {
                        this.StopDataFeed();
                    }

                    // Stored drawings are restored only when the reply belongs to the active
                    // group, or to group 99999, and to the current security.
                    if (DrawingManager.get_instance().curr_group_id.HasValue && (DrawingManager.get_instance().curr_group_id.Value == m_group_manager_id || m_group_manager_id == 99999) && (IsRequestInfoIsCurSecurity(datas)))
                    {
                        var candle_cache_dic = group_main_series_cache_dic;
                        DrawingManager.get_instance().RefreshHistoryDrawDatas(curSecurity, candle_period, candle_cache_dic);
                        var main_series_drawings = new List<IGalvoLin>();
                        foreach (var line in DrawingManager.get_instance().GetLocalStoredDrawings(curSecurity, candle_period))
                        {
                            if (line.is_recoverable)
                            {
                                main_series_drawings.Add(line);
                            }
                        }
                        foreach (var sw in main_series_drawings)
                        {
                            IfuChartDrawData chartDrawData = (IfuChartDrawData)sw;
                            // Day drawings need their time to be in the cache. Drawings flagged
                            // IsDate20Day instead need the date one year earlier to be loaded, and
                            // get the pack so they can request more.
                            if (!chartDrawData.IsDate20Day)
                            {
                                // G09 and F1 drawings are skipped here.
                                if (candle_cache_dic.ContainsKey(sw.Time) && (chartDrawData.Type != "G09")
                                    && (chartDrawData.Type != "F1"))
                                {
                                    parent_chart_Widget.chart_drawing_canvas.drawings.AddUserDrawGeoLine(chartDrawData, candle_cache_dic);
                                    if (!chartDrawData.HasPriceCached)
                                    {

                                        // 画线数据提前订阅
                                        HandleDrawingCandelRepleyData(_security, chartDrawData, (int)candle_period.GetRealId());
                                        // The price is marked cached only when the drawing matches
                                        // this security and period, so other drawings ask again
                                        // next time.
                                        if (curSecurity.Equals(chartDrawData.Security)&&candle_period.GetRealId().Equals(chartDrawData.Period))
                                        {
                                            chartDrawData.HasPriceCached = true;
                                            chartDrawData.UpdatePrice();
                                        }
                                    }

                                }
                            }
                            else
                            {
                                if (candle_cache_dic.ContainsKey(sw.Time.Date.AddYears(-1)))
                                {
                                    // 需要更多数据
                                    parent_chart_Widget.chart_drawing_canvas.drawings.AddUserDrawGeoLine(chartDrawData, this);
                                }

                            }
                        }
                    }

                    ReplyDataV2 replied = new ReplyDataV2(datas);

                    HistoryCandleData rspdata = null;
                    if (DataResponseHandlerV2.tryGetData<HistoryCandleData>(replied.GetData(), ref rspdata))
                    {
                        this.on_replied(rspdata);
                    }


                    SortedDictionary<DateTime, Dictionary<Field, FieldValue>> _94_data = group_94_series_cache_dic;
                    List<Field> _stock_requestList = new List<Field>();
                    _stock_requestList.Add(QuoteFields.high);
                    _stock_requestList.Add(QuoteFields.low);
                    _stock_requestList.Add(QuoteFields.close);
                    _stock_requestList.Add(QuoteFields.open);
                    _stock_requestList.Add(QuoteFields.prev_close);
                    // Event markers are redrawn only when the cache check passes, the marker cache
                    // exists and the pool says this pack is idle. They are ordered newest first.
                    if (IsHasAllDataReady(_stock_requestList, _94_data) && kxyd_cache != null && this.object_pool.is_idle(this))
                    {
                        List<kxyd_time_info> kxyd_infos = new List<kxyd_time_info>();
                        foreach (KeyValuePair<DateTime, kxyd_time_info> kxyd_item in this.kxyd_cache)
                        {
                            kxyd_infos.Add(kxyd_item.Value);
                        }
                        parent_chart_Widget.chart_drawing_canvas.drawings.RefreshDGs(kxyd_infos.OrderByDescending(D => D.time).ToList());
                    }
                }
            }, _requestId: $"CandlePack-DoCandleRequest-{m_group_manager_id}-{endtime}");
        }
    }
}
