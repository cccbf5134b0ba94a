/*
 * Fetches per-column header statistics for a security grid and stores them by field id for the
 * grid to draw. Summary data comes with buckets, and peak data comes with max and min values, both
 * posted as JSON to a statistics service. GridDataPush collects field ids and resumes the shared
 * global timer. When the timer fires, TimerElapedCallBack pauses it and InitData sends a batched
 * request for the pending summary fields and the peak fields. Failures clear both caches and
 * replot the grid, and an empty reply turns IsHqInst off and retries once. With one security or
 * none, no request is sent and both caches are cleared.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.LineUp;
using Weldalio.Util;

namespace Weldalio.Widgets.LineUp
{
   public sealed class RequestSummaryData
        :IGridSummaryRowData, ITimerCallBackSettable
    {
        public IGridManagerFunc GridManagerInstance;
        /// <summary>
        /// Setting it to false empties both caches. Any change calls GridManagerInstance.ReplotAll,
        /// so GridManagerInstance must be set before the first change.
        /// </summary>
        public bool IsHqInst
        {
            get => _isHqInst;
            set
            {
                if (value != _isHqInst)
                {
                    _isHqInst = value;
                    if(!_isHqInst)
                    {
                        HeaderPeakDataList.Clear();
                        HeaderSummaryDataList.Clear();
                    }
                    GridManagerInstance.ReplotAll();
                }
            }
        }
        /// <summary>
        /// 顶部峰值数据(当前列表,进入列表时会清空数据，请求首屏结果)
        /// </summary>
        public ConcurrentDictionary<uint, ChartList> HeaderPeakDataList =
            new ConcurrentDictionary<uint, ChartList>();
        
        /// <summary>
        /// 顶部统计数据
        /// </summary>
        public ConcurrentDictionary<uint, ChartList> HeaderSummaryDataList =
            new ConcurrentDictionary<uint, ChartList>();

        private bool _isHqInst = true;
        /// <summary>
        /// Pending summary fields, cleared once requested. By contrast, _peakFields persists and is
        /// sent again with every batch.
        /// </summary>
        private List<uint> _summaryFields = new List<uint>();
        private List<uint> _peakFields = new List<uint>();
        /// <summary>
        /// True while a timer run is pending. Further GridDataPush calls during that time join the
        /// same batch instead of resuming the timer again.
        /// </summary>
        private bool isTimer = false;
        /// <summary>
        /// The bucket count sent with summary requests; peak-only requests send 0.
        /// </summary>
        private static int BucketNum { get;  } = 50;

        public RequestSummaryData()
        {
            // Registers with the shared timer, passing 30 as its interval argument. GridDataPush
            // resumes the timer and the callback pauses it.
            GlobalTimers.Instance.Registry(this, 30);
        }

        public void TimerElapedCallBack()
        {
            // Clearing the flag before InitData lets pushes that arrive during the request
            // schedule the next batch.
            isTimer = false;
            GlobalTimers.Instance.PauseTimer(this);
            InitData();
        }

        #region 统计相关

        public void ClearSummaryData()
        {
            HeaderSummaryDataList.Clear();
        }

        public void AddAllPeakValueField()
        {
            _peakFields.Clear();
            // Replaces the list with every field that LineUpConfig marks as supporting peak
            // values.
            _peakFields.AddRange(LineUpConfig.Instance.SupportPeakFields);
        }
        
        public void ClearPeakValueField()
        {
            _peakFields.Clear();
            // Also drops cached peak data, unlike RemovePeakValueField, which leaves the cached
            // entry in place.
            HeaderPeakDataList.Clear();
        }

        public void AddPeakValueField(uint field)
        {
            _peakFields.TryAddWithoutDuplicates(field);
        }

        public void RemovePeakValueField(uint field)
        {
            _peakFields.Remove(field);
        }
        
        /// <summary>
        /// 获取峰值数据
        /// </summary>
        /// <param name="fieldID">列Id</param>
        /// <param name="chartData">返回的峰值数据</param>
        /// <returns></returns>
        public bool TryGetPeakData(uint fieldID, out ChartList chartData)
        {
            return HeaderPeakDataList.TryGetValue(fieldID, out chartData);
            
        }
        
        public bool TryGetChartData(uint fieldID, out ChartList chartData)
        {
            // Summary data takes priority over peak data when both exist for a field.
            return HeaderSummaryDataList.TryGetValue(fieldID, out chartData)
            || HeaderPeakDataList.TryGetValue(fieldID, out chartData);
        }

        public void RequestAllColumnValue(
            ICollection<Security> securities
            )
        {
            // With one security or none, no request is made; both caches are emptied and the grid
            // is replotted.
            if (securities == null || securities.Count <= 1)
            {
                HeaderPeakDataList.Clear();
                HeaderSummaryDataList.Clear();
                GridManagerInstance.ReplotAll();
                return;
            }

            var Securities = GetRequestSecurities(securities);
            // Requests every supported summary field, which covers the pending _summaryFields, so
            // they are cleared.
            RequestColumnSummaryData(Securities, LineUpConfig.Instance.SupportSummaryFields, false);
            _summaryFields.Clear();
        }

        /// <summary>
        /// 请求峰值
        /// </summary>
        /// <param name="peakFields"></param>
        public async Task RequestColumnPeakValueAsync(
            List<uint> peakFields
            )
        {
            var conditionDataList = new List<ConditionDataModel>();
            foreach (var fieldID in peakFields)
            {
                // Fields supported for neither summary nor peak are skipped. Summary-capable
                // fields still get BucketNum 50 here and peak-only fields get 0, yet all results
                // go to the peak cache because IsOnlyPeak is true.
                bool isSummary = LineUpConfig.Instance.SupportSummaryFields.Contains(fieldID);
                if (!isSummary && !LineUpConfig.Instance.SupportPeakFields.Contains(fieldID))
                {
                    continue;
                }

                // Adding the field to _peakFields keeps it in later timer batches.
                AddPeakValueField(fieldID);

                var conditionDataModel = new ConditionDataModel();
                conditionDataModel.HeaderID = fieldID.ToString();
                conditionDataModel.HeaderType = 1;
                conditionDataModel.BucketNum = isSummary ? BucketNum : 0;
                conditionDataModel.HeaderSource = 1;
                conditionDataList.Add(conditionDataModel);
            }

            if (conditionDataList.Count > 0)
            {
                var securitys = GridManagerInstance?.GridHeaderFilterManager.GetSourceSecuritys();
                var Securities = GetRequestSecurities(securitys);
                // Unlike RequestColumnSummaryData, this awaits the request directly instead of
                // handing it to Task.Run.
                await RequestFiledsDataAsync(Securities, conditionDataList, true);
            }
        }
        

        
        /// <summary>
        /// 设置请求水下数据的列
        /// </summary>
        /// <param name="field"></param>
        public void GridDataPush(uint field)
        {
            //是否统计
            if (GridManagerInstance.SummaryRowIsVisable 
                && LineUpConfig.Instance.SupportSummaryFields.Contains(field))
            {
                // Summary fields are queued only while the summary row is visible and the field
                // supports summaries. Duplicates are ignored.
                if (!_summaryFields.Contains(field))
                {
                    _summaryFields.Add(field);
                }
            }
            
            //获取当前可见顶部可见列
            var visibleHeader = GridManagerInstance?.GridHeaderVisualManager?.GetAllVisualHeader();
            
            //是否支持峰值
            if (visibleHeader != null && visibleHeader.Contains(field))
            {
                // Any field among the visible headers is queued for peak data. No check against
                // SupportPeakFields is made here.
                if (!_peakFields.Contains(field))
                {
                    _peakFields.Add(field);
                }
            }

            // The timer is resumed once per batch, and only if some field is pending.
            if (!isTimer)
            {
                if (_peakFields.Count > 0 || _summaryFields.Count > 0)
                {
                    isTimer = true;
                    GlobalTimers.Instance.ContinueTimer(this);
                }
            }
        }
        
        /// <summary>
        /// 请求水下统计和峰值数据
        /// </summary>
        public void InitData()
        {
            var securitys = GridManagerInstance?.GridHeaderFilterManager.GetSourceSecuritys();
            // Follows the same empty-grid rule as RequestAllColumnValue.
            if (securitys == null || securitys.Count <= 1)
            {
                HeaderPeakDataList.Clear();
                HeaderSummaryDataList.Clear();
                GridManagerInstance.ReplotAll();
                return;
            }

            var Securities = GetRequestSecurities(securitys);
            if (_summaryFields.Count > 0 && GridManagerInstance.SummaryRowIsVisable)
            {
                var fields = new List<uint>();
                // The pending list is copied before it is cleared, because the request runs on a
                // background task and must not see the clear.
                fields.AddRange(_summaryFields);
                RequestColumnSummaryData(Securities, fields, false);
                _summaryFields.Clear();
            }

            if (_peakFields.Count > 0)
            {
                // _peakFields is copied and never cleared here, so peak fields are re-requested
                // on every timer tick. The background list builder reads only the copy, so later
                // changes to _peakFields do not affect it.
                RequestColumnSummaryData(Securities, new List<uint>(_peakFields), true);
            }
        }
        
        public void RequestColumnSummaryData(
            List<string> Securities, 
            List<uint> fields, 
            bool IsOnlyPeak)
        {
            // A null or empty field list returns before any task starts.
            if (fields == null || fields.Count == 0) return;

            // Fire and forget: the caller returns at once, and failures are handled inside
            // RequestFiledsDataAsync.
            Task.Run(async () =>
            {
                //查询统计数据
                var conditionDataList = new List<ConditionDataModel>();
                foreach (var fieldID in fields)
                {
                    var conditionDataModel = new ConditionDataModel();
                    conditionDataModel.HeaderID = fieldID.ToString();
                    conditionDataModel.HeaderType = 1;
                    conditionDataModel.BucketNum = IsOnlyPeak ? 0: BucketNum;
                    conditionDataModel.HeaderSource = 1;
                    conditionDataList.Add(conditionDataModel);
                }

                await RequestFiledsDataAsync(Securities, conditionDataList, IsOnlyPeak);
            });
        }
        /// <summary>
        /// 请求所有选中列的数据
        /// </summary>
        public async Task RequestFiledsDataAsync(
            List<string> Securities, 
            List<ConditionDataModel> conditionDataModels,
            bool IsOnlyPeak,
            bool IsReRequest = true
            )
        {
            string reply = "";

            var requestData = new RequestDataModel();
            try
            {
                requestData.Domain = "a_stock";

                requestData.StockList = Securities;
                requestData.ConditionList = conditionDataModels;

                reply = await RequestFiledDataAsync(requestData);
                // An empty reply sets IsHqInst to false, which clears both caches, and then
                // retries once. The retry passes IsReRequest as false, so it cannot retry again.
                if (String.IsNullOrEmpty(reply))
                {
                    IsHqInst = false;
                    if (IsReRequest)
                    {
                        ReRequestFiledData(Securities, conditionDataModels, IsOnlyPeak);
                    }
                    return;
                }

                var res = JsonSerializer.Deserialize<GridVisualDataModel>(reply);
                // A reply with no chart list also retries once. Only a zero status code with no
                // data turns IsHqInst off.
                if (res?.Data?.ChartList == null)
                {
                    if (res.StatusCode == 0 && res.Data == null)
                    {
                        IsHqInst = false;
                    }
                    if (IsReRequest)
                    {
                        ReRequestFiledData(Securities, conditionDataModels, IsOnlyPeak);
                    }
                    return;
                }

                var fieldIds = new List<string>();
                foreach (var itemData in res.Data.ChartList)
                {
                    //MaxValue  MinValue  BucketValues
                    if (itemData.MaxValue == null) continue;
                    // Entries missing a max or a min value are dropped.
                    if (itemData.MinValue == null) continue;
                    var filedID = uint.TryParse(itemData.HeaderID, out uint filedValue);
                    // Peak-only replies fill the peak cache. Otherwise, only entries with bucket
                    // values go into the summary cache, and those are listed for a targeted
                    // replot.
                    if(IsOnlyPeak)
                    {
                        HeaderPeakDataList[filedValue] = itemData;
                    }
                    else if (itemData.BucketValues != null)
                    {
                        HeaderSummaryDataList[filedValue] = itemData;
                        fieldIds.Add(itemData.HeaderID); 
                    }   
                }

                // A usable reply sets IsHqInst back to true, which replots everything if it had
                // been false.
                IsHqInst = true;
                // Summary results replot only the updated columns, and only while the grid still
                // holds more than one security.
                if (!IsOnlyPeak && GridManagerInstance.GridHeaderFilterManager.GetSourceSecuritys().Count > 1)
                {
                    GridManagerInstance.Replot(fieldIds);
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a JSON parse error, drops all cached data and replots.
                // The reply and the serialized request are reported to the APM center before the
                // error is logged.
                HeaderPeakDataList.Clear();
                HeaderSummaryDataList.Clear();
                GridManagerInstance.ReplotAll();
                
                var reqestInfo = JsonSerializer.Serialize(requestData);
                StatisticApmCenter.Instance
                    .GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(RequestSummaryData),
                        Business = nameof(RequestFiledsDataAsync),
                        Message = reply + "request" + reqestInfo
                    }, ex);
                Logger.Error("RequestSummaryData RequestFiledsData 问财接口返回股票处理存在问题！", true);
            }
        }
        
        public void ReRequestFiledData(
            List<string> Securities, 
            List<ConditionDataModel> conditionDataModels,
            bool IsOnlyPeak
            )
        {
            // Runs the single retry on a background task with retries disabled.
            Task.Run(async () =>
            {
                await RequestFiledsDataAsync(Securities, conditionDataModels, IsOnlyPeak, false);
            });
        }
        
        public async Task<string> RequestFiledDataAsync(RequestDataModel requestData)
        {
            string url = "http://api.example/d/platform/headerstatistic/header-data/statistic/v1/histogram";
            string jsonData = JsonSerializer.Serialize(requestData);

            using var httpContent = new StringContent(jsonData);
            httpContent.Headers.Add("App-Platform", "weldalio");
            httpContent.Headers.ContentType =
                new MediaTypeHeaderValue("application/json");

            // The user id from the current token is passed in the message argument of
            // Globals.HttpPostStringAsync.
            var message = $"@#!userid!#@={NewProtocol.CurrentToken.Info.UserID}";
            using var reply = await Globals.HttpPostStringAsync(url, httpContent, message, null);
            // A null response returns null, which RequestFiledsDataAsync treats the same as an
            // empty reply.
            return reply == null
                ? null
                : await reply.Content.ReadAsStringAsync();
        }

        public List<string> GetRequestSecurities(ICollection<Security> securities)
        {
            var Securities = new List<string>();
            foreach (var sctItem in securities)
            {
                // Each security becomes its market's OldIdOrNewMarket value, an underscore and its
                // code; for example, market value M and code C give "M_C".
                var SecCode = sctItem.Market.OldIdOrNewMarket + "_" + sctItem.Code;
                Securities.Add(SecCode);
            }

            return Securities;
        }
        #endregion
    }
}
