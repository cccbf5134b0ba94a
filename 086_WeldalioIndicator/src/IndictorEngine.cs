/*
 * Runs indicator and strategy scripts through a remote script engine over HTTP and turns its JSON
 * replies into chart series and drawing objects. Each request is built from the security, period
 * and script, serialized in camelCase, gzipped when large and posted with routing and client
 * headers. ExecutScript looks up a script by id, runs it, attaches parsed plot data and stores the
 * reply in the backtest cache. ValidateScript keeps its own cache keyed by script text. Backtest
 * subscribers are served by the result manager, which reports new data through
 * OnBacktestDataReceived. That handler fetches recent bars in the background and allows only one
 * fetch per cache key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using IHttpProvider = Weldalio.Core.Interfaces.DataAccess.DataProviders.IHttpProvider;
using ILogger = Weldalio.Context.ILogger;

namespace Weldalio.Indicator
{
    /// <summary>
    /// 指标引擎 - 用于对接指标标记脚本API
    /// </summary>
    public class IndictorEngine
    {
        /// <summary>
        /// When true, ExecutScript writes each request and reply through the test result manager
        /// and logs the saved path; it is off by default.
        /// </summary>
        public bool IsOutputInfo = false;
        

        #region 服务接口

        /// <summary>
        /// Set once in the constructor from the context; supplies the HTTP provider, cookie and app
        /// flag used by every request.
        /// </summary>
        private IDataAccessor _dataAccessor;
        private IWeldalioContext _weldalioContext;
        private IPineScriptManager _pineScriptManager;
        /// <summary>
        /// May be null, so every log call goes through the null-conditional operator.
        /// </summary>
        private ILogger? _Logger;

        #endregion

        #region API URL

        /// <summary>
        /// Endpoint for strategy backtesting; nothing in this class posts to it.
        /// </summary>
        public string StrategyUrl { get; set; } = "https://chart.example/chart_script_engine/v1/strategy/backtesting";//回测策略
        /// <summary>
        /// Endpoint shared by ExecutScript, ExecuteIndicator and ExecuteIndicatorWithObjects.
        /// </summary>
        public string IndicatorUrl { get; set; } = "https://chart.example/chart_script_engine/v1/execute_script";//指标执行
        /// <summary>
        /// Endpoint used only by ValidateScript.
        /// </summary>
        public string ValidateUrl { get; set; } = "https://chart.example/chart_script_engine/v1/validate_script";//脚本验证
        #endregion

        #region 结果保存

        /// <summary>
        /// Used only when IsOutputInfo is true, to save debug output from ExecutScript.
        /// </summary>
        private readonly TestResultManager _testResultManager;

        /// <summary>
        /// 回测结果管理器（包含缓存）
        /// </summary>
        private readonly BacktestResultManager _backtestResultManager;

        /// <summary>
        /// 防止重复请求的标记
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _pendingRequests = new ConcurrentDictionary<string, bool>();

        #endregion

        /// <summary>
        /// The logger and the script manager come from GetInterface and may be null; ExecutScript
        /// checks the manager before use.
        /// </summary>
        public IndictorEngine(IWeldalioContext weldalioContext)
        {
            _dataAccessor = weldalioContext.DataAccessor;
            _Logger = weldalioContext.GetInterface<ILogger>();
            _pineScriptManager = weldalioContext.GetInterface<IPineScriptManager>();
            _weldalioContext = weldalioContext;

            // 初始化结果管理器
            _testResultManager = new TestResultManager(string.Empty, _Logger);

            // The result manager is given OnBacktestDataReceived as its callback, so data arriving
            // for a subscription can trigger a new script run from this engine.
            _backtestResultManager = new BacktestResultManager(_Logger, OnBacktestDataReceived);
        }

        #region 回测数据管理

        /// <summary>
        /// 内部处理数据到达的方法
        /// </summary>
        private void OnBacktestDataReceived(Security security, Period period, string scriptId, ApiResponse response)
        {
            // 生成缓存键
            string cacheKey = _backtestResultManager.GetCacheKey(GetSymbol(security), GetPeriodString(period), scriptId);

            // 检查是否已有请求在进行中
            if (!_pendingRequests.TryAdd(cacheKey, true))
            {
                // TryAdd fails when the same symbol, period and script key is already fetching, so
                // overlapping arrivals start at most one background run per key.
                _Logger?.Info($"请求已在进行中，跳过: {cacheKey}"); 
                return;
            }

            // 在后台线程获取更多数据
            _ = Task.Run(async () =>
            {
                // The run is fire-and-forget: no caller awaits it, and its result reaches
                // subscribers only through the cache update inside ExecutScript.
                try
                {
                    // 获取更多历史数据
                    await ExecutScript(security, period, scriptId, ScriptTimeRange.TailCount(3));

                }
                finally
                {
                    // The finally releases the key even when ExecutScript throws, so a later
                    // arrival for the same key can start a new fetch.
                    _pendingRequests.TryRemove(cacheKey, out _);
                }
            });
        }

        #endregion

        #region 公开方法

        /// <summary>
        /// Builds the symbol string sent to the engine and used in cache keys. For example, if both
        /// ids are positive, ParentOldId is 105 and Code is "AAPL", the result is "105:AAPL";
        /// otherwise the market's ToString text is used as the prefix.
        /// </summary>
        internal static string GetSymbol(Security security)
        {
            if (security.Market.Info.OldID > 0 && security.Market.ParentOldId > 0)
            {
                return $"{security.Market.ParentOldId}:{security.Code}";
            }
            else
            {
                return $"{security.Market.ToString()}:{security.Code}";
            }
        }

        /// <summary>
        /// Same period text is used in requests and cache keys, so both stay consistent.
        /// </summary>
        internal static string GetPeriodString(Period period)
        {
            return Weldalio.Serialization.Helper.PeriodHelper.GetGlobalName(period);
        }

        /// <summary>
        /// X-Client-Name joins the lowercased app flag and app version; an app flag of "Desk" with
        /// version "2.1" gives "pc.desk.2.1", and a null flag leaves an empty segment ("pc..2.1").
        /// Accept-Encoding asks the server for gzip replies.
        /// </summary>
        private Dictionary<string, string> GetRequestHeaders(Security security)
        {
            string clientName = $"pc.{_dataAccessor.ContextProvider.AppFlag?.ToLower()}.{_weldalioContext.AppInfo.Version}";
            return new Dictionary<string, string>
            {
                {"Routing-Market",  security.Market.OldIdOrNewMarket},
                {"X-Client-Name" ,  clientName},
                {"Accept-Encoding",  "gzip"}
            };
        }

        /// <summary>
        /// 订阅回测结果
        /// </summary>
        public Guid SubscribeBacktest(
            Security security,
            Period period,
            string scriptId,
            Action<ApiResponse> callback,
            bool isNeedReturnCahce = false)
        {
            // Forwards to the result manager; isNeedReturnCahce is passed through unchanged, and
            // the returned Guid is what UnsubscribeBacktest needs.
            return _backtestResultManager.Subscribe(security, period, scriptId, callback, isNeedReturnCahce);
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        public void UnsubscribeBacktest(Guid subscriberId)
        {
            // Takes the Guid returned by SubscribeBacktest.
            _backtestResultManager.Unsubscribe(subscriberId);
        }



        /// <summary>
        /// 构建指标执行请求
        /// </summary>
        private ScriptRequestV2 BuildIndicatorRequest(Security security, Period period, string script, ScriptTimeRange timeRange, string indicatorId, string indicatorTitle, Dictionary<string, object>? inputs = null)
        {
            // Always sends exactly one indicator with session "intraday" and script version
            // "v1.0.0". Null inputs become an empty dictionary, so inputs is serialized as {}
            // instead of being dropped by the WhenWritingNull setting in ExecuteRequestAsync.
            return new ScriptRequestV2
            {
                Params = new ScriptParamsV2
                {
                    Symbol = GetSymbol(security),
                    Timeframe = GetPeriodString(period),
                    SessionId = "intraday",
                    TimeRange = timeRange,
                    Indicators = new List<IndicatorV2>
                    {
                        new IndicatorV2
                        {
                            Id = indicatorId,
                            Title = indicatorTitle,
                            Script = new ScriptV2
                            {
                                Version = "v1.0.0",
                                Text = script
                            },
                            Inputs = inputs ?? new Dictionary<string, object>()
                        }
                    }
                }
            };
        }

        private async Task<HttpContent> CreateHttpContentAsync(string json)
        {
            // The logged length counts characters, while the gzip threshold below is checked
            // against UTF-8 bytes, which can be larger for non-ASCII script text.
            _Logger?.Info($"请求数据长度: {json.Length} 字符");
            var contentString = Encoding.UTF8.GetBytes(json);

            HttpContent httpContent;

            // The threshold is 10 * 1024 = 10240 bytes; a 10240-byte body is sent uncompressed and
            // a 10241-byte body is gzipped.
            if (contentString.Length > 10 * 1024) // 大于10KB时启用GZIP
            {
                using var memoryStream = new MemoryStream();
                // leaveOpen is true so the memory stream survives disposing the gzip stream;
                // disposing it first writes the final compressed block, which ToArray on the next
                // line needs.
                using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                {
                    await gzipStream.WriteAsync(contentString, 0, contentString.Length).ConfigureAwait(false);
                }
                httpContent = new ByteArrayContent(memoryStream.ToArray());
                // Content-Encoding tells the server the body is gzip; the uncompressed branch sets
                // no encoding.
                httpContent.Headers.ContentEncoding.Add("gzip");
            }
            else
            {
                httpContent = new ByteArrayContent(contentString);
            }

            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            return httpContent;
        }


        /// <summary>
        /// 执行请求并返回响应字符串
        /// </summary>
        private async Task<string> ExecuteRequestAsync(ScriptRequestV2 request, string url, Dictionary<string, string>? head = null)
        {
            // camelCase names and omitted nulls define the JSON shape the engine receives;
            // ValidateScript serializes with the same options.
            var json = JsonSerializer.Serialize(request, new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
            });
            var httpContent = await CreateHttpContentAsync(json);

            // Exceptions from serialization or the HTTP call are not caught here and reach the
            // caller.
            return await (_dataAccessor.DataProviders.HttpProvider as IHttpProvider)
                .HttpPostStringAsync(url, httpContent, _dataAccessor.ContextProvider.Cookie, head);
        }


        /// <summary>
        /// 用于指标标记 V5格式
        /// </summary>
        public async Task<ApiResponse> ExecutScript(Security security, Period period, string scriptId, ScriptTimeRange timeRange)
        {
            // Request failures from ExecuteRequestAsync are outside the try below, so they
            // propagate to the caller rather than becoming a StatusCode -1 reply.
            _Logger?.Info($"=== Pine脚本执行 ===");
            _Logger?.Info($"Symbol: {GetSymbol(security)}, Timeframe: {GetPeriodString(period)}");
            //获取脚本
            if (_pineScriptManager == null)
            {
                _Logger?.Error($"缺少_pineScriptManager接口");
                return new ApiResponse() { StatusCode = -1, Msg = $"缺少_pineScriptManager接口" };
            }
            // An unknown id returns StatusCode -1 before any request is made.
            var script = _pineScriptManager?.GetScriptByID(scriptId);
            if (script == null)
            {
                _Logger?.Error($"_pineScriptManager 无法找到 {scriptId} 的指标!");
                return new ApiResponse() { StatusCode = -1, Msg = $"_pineScriptManager 无法找到 {scriptId} 的指标!" };
            }


            // The script's own ID and Name become the indicator id and title, and
            // ParsePinePlotData later looks up that same ID in the reply. The single input is
            // fixed at 1.0.
            var request = BuildIndicatorRequest(security, period, script.ScriptSourceCode, timeRange,
                script.ID, script.Name,
                new Dictionary<string, object>()
                {
                       {"Max intraday loss (%)",1d},
                });

            var head = GetRequestHeaders(security);

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var jsonResponse = await ExecuteRequestAsync(request, IndicatorUrl, head);

            stopwatch.Stop();
            _Logger?.Info($"执行耗时: {stopwatch.ElapsedMilliseconds} ms");

            // The raw text is kept on every returned response, using an empty string when the call
            // returned null.
            var rawResponse = jsonResponse ?? string.Empty;

            //保存结果
            if (IsOutputInfo)
            {
                // Debug output is saved before the empty check, so a null or empty reply is
                // written too.
                var outputPath = _testResultManager.SaveDebugResult(GetSymbol(security), script.ScriptSourceCode, request, jsonResponse);
                if (!string.IsNullOrEmpty(outputPath))
                {
                    _Logger?.Info($"调试结果已保存到: {outputPath}");
                }
            }

            // Null or empty replies return StatusCode -1 without touching the cache.
            if (string.IsNullOrEmpty(jsonResponse))
            {
                _Logger?.Error("未返回数据");
                return new ApiResponse() { StatusCode = -1, Msg = "未返回数据", RawJsonResponse = rawResponse };
            }

            _Logger?.Info($"数据总长度: {jsonResponse.Length} 字符");

            try
            {
                // Case-insensitive binding lets the camelCase reply fill the response properties;
                // malformed JSON throws into the catch below.
                var responseObj = JsonSerializer.Deserialize<ApiResponse>(jsonResponse, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                if (responseObj == null)
                {
                    _Logger?.Error("解析响应失败");
                    return new ApiResponse() { StatusCode = -1, Msg = $"解析响应失败", RawJsonResponse = rawResponse };
                }

                // A nonzero status is only logged; that response is still cached and returned, so
                // subscribers see engine errors as well as successes.
                if (responseObj.StatusCode != 0)
                {
                    _Logger?.Error($"API 返回错误: StatusCode={responseObj.StatusCode}, Msg={responseObj.Msg}");
                }
                else
                {
                    _Logger?.Info("策略解析成功");
                    // 使用 PinePlot 结构解析 plot 数据
                    var plotResult = ParsePinePlotData(jsonResponse, script.ID);
                    // The same JSON is parsed a second time into series. ParsedPlotData is set
                    // only when that parse succeeds, so a successful reply can still carry no plot
                    // data.
                    if (plotResult != null && plotResult.StatusCode == 0 && plotResult.Data != null)
                    {
                        responseObj.ParsedPlotData = plotResult.Data;
                        _Logger?.Info($"Plot数据解析成功，共 {plotResult.Data.Count} 个系列");
                    }
                    else
                    {
                        _Logger?.Warning($"Plot数据解析失败或无数据: {plotResult?.Message ?? "未知错误"}");
                    }
                }
                // 保存原始响应字符串到对象
                responseObj.RawJsonResponse = rawResponse;
                // 更新缓存
                _backtestResultManager.UpdateCache(GetSymbol(security), GetPeriodString(period), script.ID, responseObj);
                // The cache, and through it the subscribers, is updated before the response is
                // returned.
                return responseObj;
            }
            catch (Exception ex)
            {
                // Parse exceptions return StatusCode -1 and are not cached.
                _Logger?.Error($"解析失败: {ex.Message}");
                return new ApiResponse() { StatusCode = -1, Msg = ex.Message, RawJsonResponse = rawResponse };
            }
        }

        /// <summary>
        /// 执行任意指标脚本并返回 AiIndexSeries
        /// </summary>
        public async Task<ParseResult<List<AiIndexSeries>>> ExecuteIndicator(
            Security security,
            Period period,
            string indicatorScript,
            ScriptTimeRange timeRange,
            string indicatorId,
            string indicatorTitle)
        {
            // Unlike ExecutScript, the caller supplies the script text, id and title directly, no
            // inputs are sent and nothing is cached.
            _Logger?.Info($"=== 指标脚本执行 ===");
            _Logger?.Info($"Symbol: {GetSymbol(security)}, Timeframe: {GetPeriodString(period)}");

            var request = BuildIndicatorRequest(security, period, indicatorScript, timeRange, indicatorId, indicatorTitle);

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var head = GetRequestHeaders(security);
            var jsonResponse = await ExecuteRequestAsync(request, IndicatorUrl, head);
            stopwatch.Stop();
            _Logger?.Info($"执行耗时: {stopwatch.ElapsedMilliseconds} ms");

            // An empty reply returns StatusCode -1 with no raw response attached.
            if (string.IsNullOrEmpty(jsonResponse))
            {
                _Logger?.Error("未返回数据");
                return new ParseResult<List<AiIndexSeries>> { StatusCode = -1, Message = "未返回数据" };
            }

            _Logger?.Info($"数据总长度: {jsonResponse.Length} 字符");

            // 使用 PinePlot 结构解析
            var plotResult = ParsePinePlotData(jsonResponse, indicatorId);
            // The raw JSON is attached on both success and failure so callers can inspect what the
            // engine returned.
            if (plotResult != null && plotResult.StatusCode == 0)
            {
                _Logger?.Info("指标解析成功");
                // 保存原始响应字符串
                plotResult.RawJsonResponse = jsonResponse;
            }
            else
            {
                _Logger?.Error($"指标解析失败: {plotResult?.Message ?? "未知错误"}");
                // 也保存原始响应字符串以便调试
                if (plotResult != null)
                {
                    plotResult.RawJsonResponse = jsonResponse;
                }
            }
            return plotResult ?? new ParseResult<List<AiIndexSeries>>
            {
                StatusCode = -1,
                Message = "解析失败",
                RawJsonResponse = jsonResponse
            };
        }

        /// <summary>
        /// 解析新版 PinePlot 结构
        /// </summary>
        private ParseResult<List<AiIndexSeries>> ParsePinePlotData(string jsonResponse, string indicatorId)
        {


            try
            {
                // Any JSON or shape error below, such as a missing property or a wrong value kind,
                // is caught at the end and returned as StatusCode -1 with the exception message.
                using var document = JsonDocument.Parse(jsonResponse);
                var root = document.RootElement;

                // 检查 statusCode
                if (!root.TryGetProperty("statusCode", out var statusCodeElement) || statusCodeElement.GetInt32() != 0)
                {
                    // A missing or nonzero statusCode stops parsing; the engine's msg is passed on
                    // when present.
                    var msg = root.TryGetProperty("msg", out var msgElement) ? msgElement.GetString() : "未知错误";
                    return new ParseResult<List<AiIndexSeries>> { StatusCode = -1, Message = msg };
                }
                //判断是否存在errror错误 这处理报错错误函数
                if (root.TryGetProperty("errors", out var errors) && errors.ValueKind == JsonValueKind.Array)
                {
                    // 检查是否有编译错误
                    foreach (var error in errors.EnumerateArray())
                    {
                        // Every error entry that has both code and msg is logged. Only
                        // COMPILE_ERROR entries can stop parsing; other codes are logged and
                        // skipped.
                        if (error.TryGetProperty("code", out var code) && 
                            error.TryGetProperty("msg", out var msg))
                        {
                            _Logger?.Error($"Error Code: {code.GetString()}, Error Msg:{msg.GetString()}");
                            // 只处理编译错误，忽略运行时错误
                            if (code.GetString() == "COMPILE_ERROR")
                            {
                                // A compile error counts when it names this indicator or names no
                                // indicator at all; compile errors that name another indicator are
                                // skipped.
                                string errorMsg = msg.GetString() ?? "编译错误";
                                string? errorIndicatorId = error.TryGetProperty("indicatorId", out var indId) ? indId.GetString() : null;
                                // 如果指定了 indicatorId，只返回该指标的编译错误
                                if (errorIndicatorId == indicatorId)
                                {
                                    return new ParseResult<List<AiIndexSeries>>
                                    {
                                        StatusCode = -1,
                                        Message = errorMsg
                                    };
                                }
                                // This tests whether the property exists, not its value, so an
                                // entry with an explicit null indicatorId is not caught by this
                                // branch unless the requested id is also null.
                                if (!error.TryGetProperty("indicatorId", out _))
                                {
                                    return new ParseResult<List<AiIndexSeries>>
                                    {
                                        StatusCode = -1,
                                        Message = errorMsg
                                    };
                                }
                            }
                        }
                    }
                }

                // GetProperty throws when "indicators" is absent, which the catch reports as
                // StatusCode -1.
                var indicators = root.GetProperty("indicators");
                if (!indicators.TryGetProperty(indicatorId, out var indicator))
                {
                    return new ParseResult<List<AiIndexSeries>> { StatusCode = -1, Message = $"未找到指标: {indicatorId}" };
                }

                var draw = indicator.GetProperty("draw");
                var plots = draw.GetProperty("plots");
                var styles = draw.GetProperty("styles");

                // 获取 plot 顺序
                var plotIds = plots.EnumerateArray().Select(p => p.GetProperty("id").GetString()).ToList();

                // 构建 styles 字典
                int seriesIndex=1;
                // seriesIndex advances only for styles without a title, in the order the styles
                // object lists them. For example, if the first and third styles lack titles, they
                // become "series1" and "series2". Colors pass through ConvertRgbaToArgb, while a
                // missing color stays "#000000". Duplicate style names make ToDictionary throw,
                // which ends in the catch.
                var stylesDict = styles.EnumerateObject().ToDictionary(
                    s => s.Name,
                    s => {
                        string displayTitle;
                        if (!s.Value.TryGetProperty("title", out var titleProp))
                        {
                            displayTitle = $"series{seriesIndex++}";
                        }
                        else
                        {
                            displayTitle = titleProp.GetString();
                        }

                        return (
                        Title: displayTitle,
                        LineWidth: s.Value.TryGetProperty("linewidth", out var lw) ? lw.GetInt32() : 1,
                        PlotType: s.Value.TryGetProperty("plotType", out var pt) ? pt.GetInt32() : 0,
                        Color: s.Value.TryGetProperty("color", out var c) ? ConvertRgbaToArgb(c.GetString()) : "#000000"
                    );
                    });
                // 解析数据系列
                var seriesArray = indicator.GetProperty("series");
                // Series follow the order of the plots array, not the styles object. A plot id
                // with no style gets "Series_" plus its 1-based position, a "line" style,
                // "#FF000000" and width 1. plotType 1, 2 and 3 map to bar, area and histogram, and
                // any other value maps to line.
                var seriesList = plotIds.Select((id, i) => new AiIndexSeries
                {
                    Title = stylesDict.TryGetValue(id, out var style) ? style.Title : $"Series_{i + 1}",
                    Style = stylesDict.TryGetValue(id, out var style2) ? style2.PlotType switch
                    {
                        1 => "bar",
                        2 => "area",
                        3 => "histogram",
                        _ => "line"
                    } : "line",
                    Color = stylesDict.TryGetValue(id, out var style3) ? style3.Color : "#FF000000",
                    LineWidth = stylesDict.TryGetValue(id, out var style4) ? style4.LineWidth : 1,
                    Points = new List<AiIndexDataPoint>()
                }).ToList();

                // 遍历数据点并添加到对应系列
                foreach (var bar in seriesArray.EnumerateArray())
                {
                    // Each row is [time, value for plot 0, value for plot 1, ...]; a row shorter
                    // than the plot count throws IndexOutOfRange, which the catch turns into
                    // StatusCode -1.
                    var pointArray = bar.EnumerateArray().ToArray();
                    // Element 0 is read as Unix milliseconds and kept in UTC;
                    // ParsePineIndicatorFull converts the same field to New York time instead.
                    var timestamp = DateTimeOffset.FromUnixTimeMilliseconds(pointArray[0].GetInt64()).UtcDateTime;
                    timestamp = DateTime.SpecifyKind(timestamp, DateTimeKind.Utc);

                    for (int i = 0; i < plotIds.Count; i++)
                    {
                        var series = seriesList[i];
                        // Non-numeric cells such as JSON null become null values, so every series
                        // gets one point per row and the series stay aligned by index.
                        var value = pointArray[i + 1].ValueKind == JsonValueKind.Number
                            ? pointArray[i + 1].GetDouble()
                            : (double?)null;

                        series.Points.Add(new AiIndexDataPoint
                        {

                            Timestamp = timestamp,
                            Value = value
                        });
                    }
                }

                // A success can still hold zero points when the series array is empty.
                return new ParseResult<List<AiIndexSeries>>
                {
                    StatusCode = 0,
                    Data = seriesList
                };
            }
            catch (Exception ex)
            {
                return new ParseResult<List<AiIndexSeries>> { StatusCode = -1, Message = ex.Message };
            }
        }
        /// <summary>
        /// 将颜色格式从 "Color" 转换为 ARGB 格式
        /// ARGB 是常见的图形格式，格式为：#AARRGGBB（A=透明度，RR=红，GG=绿，BB=蓝）
        /// 透明度（A）：00（完全透明） ~ FF（完全不透明）
        /// 示例：40（25%透明） · 80（50%透明） · CC（80%透明） · FF（完全不透明）
        /// 3位 RGB 转换为 6位 RRGGBB
        /// 6位 RRGGBB 增加不透明 FF
        /// 8位 RRGGBBAA(RGBA)   AARRGGBB (ARGB)
        /// </summary>
        /// <param name="rgbaHex">RGBA 格式的颜色字符串 (如：#000000, #FF000000, #F000000)</param>
        /// <returns>ARGB 格式的颜色字符串 (如：#FF000000)</returns>
        public static string ConvertRgbaToArgb(string rgbaHex)
        {
            // Null or empty input returns opaque black.
            if (string.IsNullOrEmpty(rgbaHex))
                return "#FF000000";

            // 去掉井号
            string hex = rgbaHex.TrimStart('#');

            // 处理3位简写格式（RGB -> RRGGBB -> FFRRGGBB）
            if (hex.Length == 3)
            {
                // For example "#abc" becomes "FFaabbcc", then "#FFAABBCC".
                hex = $"FF{hex[0]}{hex[0]}{hex[1]}{hex[1]}{hex[2]}{hex[2]}";
            }
            // 6位格式，补上透明度 FF
            else if (hex.Length == 6)
            {
                // "#1a2b3c" becomes "FF1a2b3c" here and "#FF1A2B3C" after the checks below.
                hex = "FF" + hex;
            }
            // 8位格式，RGBA -> ARGB（后两位提前到前两位）
            else if (hex.Length == 8)
            {
                // RGBA: RRGGBBAA -> ARGB: AARRGGBB
                string r = hex.Substring(6, 2);
                // The alpha pair moves to the front, so "11223344" becomes "44112233".
                string g = hex.Substring(0, 6);
                hex = r + g; // AA + RRGGBB
            }
            else
            {
                // 非标准长度返回默认值
                return "#FF000000";
            }

            // 验证是否为有效的16进制颜色
            if (hex.Length != 8)
                return "#FF000000";

            // 验证是否为有效的16进制字符
            if (!System.Text.RegularExpressions.Regex.IsMatch(hex, @"^[0-9A-Fa-f]{8}$"))
                return "#FF000000";

            // Only input that passes the hex check reaches here, so "#GGGGGG" never does: it fails
            // the check and yields "#FF000000".
            return "#" + hex.ToUpper();
        }

        /// <summary>
        /// 校验脚本
        /// </summary>
        public async Task<ValidateScriptResponse?> ValidateScript(Security security, string scriptText, string version = "v1.0.0")
        {
            _Logger?.Info($"=== 脚本验证 ===");
            // scriptText may be null at this point, so its length is logged with a fallback of 0.
            _Logger?.Info($"Script length: {scriptText?.Length ?? 0} characters, Version: {version}");

            // Bad arguments return StatusCode -1 before the cache or the network is used.
            if (Security.IsNullOrBad(security) || string.IsNullOrEmpty(scriptText))
            {
                return new ValidateScriptResponse() { StatusCode = -1, Msg = "请校验一下参数" };
            }
            // 检查缓存
            var cachedResult = _backtestResultManager.GetValidateCache(scriptText);
            // The cache is keyed by script text alone, so a hit is returned whatever version is
            // passed.
            if(cachedResult != null)
            {
                _Logger?.Info($"ValidateScript 缓存命中，跳过API调用");
                return cachedResult;
            }
            var request = new ValidateScriptRequest
            {
                Script = new ScriptInfo
                {
                    Version = version,
                    Text = scriptText
                }
            };

            var jsonRequest = JsonSerializer.Serialize(request, new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
            });


            try
            {
                var head = GetRequestHeaders(security);
                var httpContent = await CreateHttpContentAsync(jsonRequest);
                // Unlike the execute paths, serialization of the reply and the HTTP call both sit
                // inside this try, so any failure comes back as StatusCode -1.
                var jsonResponse = await (_dataAccessor.DataProviders.HttpProvider as IHttpProvider)
                    .HttpPostStringAsync(ValidateUrl, httpContent, _dataAccessor.ContextProvider.Cookie, head);

                // An empty reply returns StatusCode -1 and is not cached.
                if (string.IsNullOrEmpty(jsonResponse))
                {
                    _Logger?.Error("验证请求未返回数据");
                    return new ValidateScriptResponse { StatusCode = -1, Msg = "未返回数据" };
                }

                _Logger?.Info($"响应数据长度: {jsonResponse.Length} 字符");

                var validateResponse = JsonSerializer.Deserialize<ValidateScriptResponse>(jsonResponse, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
                if (validateResponse == null)
                {
                    _Logger?.Error("解析验证响应失败");
                    return new ValidateScriptResponse { StatusCode = -1, Msg = "解析验证响应失败" };
                }
                // Errors are only logged; a reply that lists errors is still cached below and
                // returned as is, so repeated validation of the same text skips the call.
                if (validateResponse.Errors != null && validateResponse.Errors.Count > 0)
                {
                    _Logger?.Info($"发现 {validateResponse.Errors.Count} 个错误");
                    foreach (var error in validateResponse.Errors)
                    {
                        _Logger?.Error($"  [{error.Code}] Line {error.Line}, Col {error.Col}: {error.Msg}");
                    }
                }
                else
                {
                    _Logger?.Info("脚本验证通过");
                }
                // 更新缓存
                _backtestResultManager.SetValidateCache(scriptText, validateResponse);
                // Only replies that deserialized to an object reach the cache; failure results
                // built in this method are never stored.
                return validateResponse;
            }
            catch (Exception ex)
            {
                _Logger?.Error($"脚本验证失败: {ex.Message}");
                return new ValidateScriptResponse { StatusCode = -1, Msg = ex.Message };
            }
        }

        /// <summary>
        /// 执行指标并返回完整解析结果
        /// </summary>
        public async Task<IndicatorParseResult> ExecuteIndicatorWithObjects(Security security, Period period, ScriptTimeRange timeRange, string indicatorId = "indicator", string indicatorTitle = "Indicator")
        {
            // The request carries an empty script string and no inputs, and is sent to the same
            // endpoint as the other execute methods; request exceptions propagate to the caller.
            var request = BuildIndicatorRequest(security, period, "", timeRange, indicatorId, indicatorTitle);

            var head = GetRequestHeaders(security);
            var jsonResponse = await ExecuteRequestAsync(request, IndicatorUrl, head);

            if (string.IsNullOrEmpty(jsonResponse))
            {
                return new IndicatorParseResult { StatusCode = -1, Message = "未返回数据" };
            }

            // Unlike ExecuteIndicator, the raw JSON is not attached to the result.
            return ParsePineIndicatorFull(jsonResponse, indicatorId);
        }
        /// <summary>
        /// 解析完整的 PinePlot JSON 结构（包括 series 和 objects）
        /// </summary>
        private IndicatorParseResult ParsePineIndicatorFull(string jsonResponse, string indicatorId)
        {
            try
            {
                using var document = JsonDocument.Parse(jsonResponse);
                var root = document.RootElement;

                // Nonzero or missing status returns the engine's msg, with a fallback when that
                // msg is null.
                if (!root.TryGetProperty("statusCode", out var statusCodeElement) || statusCodeElement.GetInt32() != 0)
                {
                    var msg = root.TryGetProperty("msg", out var msgElement) ? msgElement.GetString() : "未知错误";
                    return new IndicatorParseResult { StatusCode = -1, Message = msg ?? "未知错误" };
                }

                // Here a missing "indicators" property is reported as "not found" instead of
                // throwing.
                if (!root.TryGetProperty("indicators", out var indicators) || !indicators.TryGetProperty(indicatorId, out var indicator))
                {
                    return new IndicatorParseResult { StatusCode = -1, Message = $"未找到指标: {indicatorId}" };
                }

                // 解析 series（Plot 数据）
                var seriesList = new List<AiIndexSeries>();
                // Series are parsed only when series, draw, plots and styles are all present;
                // otherwise the series list stays empty and objects are still parsed.
                if (indicator.TryGetProperty("series", out var seriesArray) &&
                    indicator.TryGetProperty("draw", out var draw) &&
                    draw.TryGetProperty("plots", out var plots) &&
                    draw.TryGetProperty("styles", out var styles))
                {
                    // A plot entry without an id still throws, which the outer catch turns into
                    // StatusCode -1.
                    var plotIds = plots.EnumerateArray().Select(p => p.GetProperty("id").GetString()).ToList();

                    // Untitled styles fall back to their own key name rather than a counter, and
                    // colors are kept as sent, with no ARGB conversion.
                    var stylesDict = styles.EnumerateObject().ToDictionary(
                        s => s.Name,
                        s => (
                            Title: s.Value.TryGetProperty("title", out var title) ? title.GetString() : s.Name,
                            LineWidth: s.Value.TryGetProperty("linewidth", out var lw) ? lw.GetInt32() : 1,
                            PlotType: s.Value.TryGetProperty("plotType", out var pt) ? pt.GetInt32() : 0,
                            Color: s.Value.TryGetProperty("color", out var c) ? c.GetString() : "#000000"
                        )
                    );

                    // Missing styles default to "#000000" here, whereas ParsePinePlotData uses
                    // "#FF000000".
                    seriesList = plotIds.Select((id, i) => new AiIndexSeries
                    {
                        Title = stylesDict.TryGetValue(id, out var style) ? style.Title : $"Series_{i + 1}",
                        Style = stylesDict.TryGetValue(id, out var style2) ? style2.PlotType switch
                        {
                            1 => "bar",
                            2 => "area",
                            3 => "histogram",
                            _ => "line"
                        } : "line",
                        Color = stylesDict.TryGetValue(id, out var style3) ? style3.Color : "#000000",
                        LineWidth = stylesDict.TryGetValue(id, out var style4) ? style4.LineWidth : 1,
                        Points = new List<AiIndexDataPoint>()
                    }).ToList();

                    // As in ParsePinePlotData, each row holds a millisecond time followed by one
                    // value per plot id.
                    foreach (var bar in seriesArray.EnumerateArray())
                    {
                        var pointArray = bar.EnumerateArray().ToArray();
                        var timestamp = DateTimeOffset.FromUnixTimeMilliseconds(pointArray[0].GetInt64());

                        // Windows and other platforms name the New York zone differently, so the
                        // id is chosen by platform before lookup.
                        var timeZoneId = Environment.OSVersion.Platform == PlatformID.Win32NT
                            ? "Eastern Standard Time"   // Windows 的时区ID
                            : "America/New_York";       // Linux/macOS 的时区ID
                        // The zone is looked up again for every row; FindSystemTimeZoneById throws
                        // if the host lacks the zone, and the catch then fails the whole parse.
                        var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                        // 转换为纽约时间
                        var nyTime = TimeZoneInfo.ConvertTime(timestamp, timeZone);

                        // The New York local date and time is kept, so each row keeps its own
                        // timestamp; for example 2 a.m. UTC falls on the previous New York day.
                        var date = nyTime.DateTime;

                        // A row with fewer values than plot ids throws, ending the whole parse
                        // with StatusCode -1.
                        for (int i = 0; i < plotIds.Count; i++)
                        {
                            var series = seriesList[i];
                            var value = pointArray[i + 1].ValueKind == JsonValueKind.Number
                                ? pointArray[i + 1].GetDouble()
                                : (double?)null;

                            series.Points.Add(new AiIndexDataPoint
                            {
                                Timestamp = date,
                                Value = value
                            });
                        }
                    }
                }

                // 解析 objects（绘图对象）
                var objects = new List<IndicatorObject>();
                // Objects are optional; without them an empty list is returned.
                if (indicator.TryGetProperty("objects", out var objectsArray))
                {
                    foreach (var obj in objectsArray.EnumerateArray())
                    {
                        // id and type are required for every object: a missing one throws and
                        // fails the whole result, while every other field becomes null when
                        // absent.
                        var objId = obj.GetProperty("id").GetString();
                        var objType = obj.GetProperty("type").GetString();

                        var indicatorObj = new IndicatorObject
                        {
                            Id = objId,
                            Type = objType,
                            Name = obj.TryGetProperty("name", out var nameProp) ? nameProp.GetString() : null,
                            Color = obj.TryGetProperty("color", out var colorProp) ? colorProp.GetString() : null,
                            LineWidth = obj.TryGetProperty("linewidth", out var lwProp) ? lwProp.GetInt32() : null,
                            Linestyle = obj.TryGetProperty("linestyle", out var lsProp) ? lsProp.GetString() : null,
                            Text = obj.TryGetProperty("text", out var textProp) ? textProp.GetString() : null,
                            Style = obj.TryGetProperty("style", out var styleProp) ? styleProp.GetString() : null,
                            ObjAId = obj.TryGetProperty("objAId", out var objAProp) ? objAProp.GetString() : null,
                            ObjBId = obj.TryGetProperty("objBId", out var objBProp) ? objBProp.GetString() : null,
                            Left = obj.TryGetProperty("left", out var leftProp) ? leftProp.GetInt64() : null,
                            Right = obj.TryGetProperty("right", out var rightProp) ? rightProp.GetInt64() : null,
                            Top = obj.TryGetProperty("top", out var topProp) ? topProp.GetDouble() : null,
                            Bottom = obj.TryGetProperty("bottom", out var bottomProp) ? bottomProp.GetDouble() : null,
                            Value = obj.TryGetProperty("value", out var valueProp) ? valueProp.GetDouble() : null
                        };

                        // 处理 polyline 的 points
                        if (objType == "polyline" && obj.TryGetProperty("points", out var pointsProp))
                        {
                            // Polyline points become a list of rows; numeric cells are stored as
                            // double, and any other cell is stored as the element's string form.
                            indicatorObj.Points = pointsProp.EnumerateArray()
                                .Select(p => p.EnumerateArray()
                                    .Select(v => v.ValueKind == JsonValueKind.Number ? (object)v.GetDouble() : v.ToString())
                                    .ToList())
                                .ToList();
                        }

                        objects.Add(indicatorObj);
                    }
                }

                // Series and objects are returned together; either list may be empty on success.
                return new IndicatorParseResult
                {
                    StatusCode = 0,
                    Series = seriesList,
                    Objects = objects
                };
            }
            catch (Exception ex)
            {
                // Any exception, including a wrong JSON value kind, yields StatusCode -1 with the
                // exception message, and no partial series or objects are returned.
                return new IndicatorParseResult { StatusCode = -1, Message = ex.Message };
            }
        }
        #endregion
    }
}
