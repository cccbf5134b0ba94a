/*
 * Builds JSON snapshots of the client's runtime context and pushes them over the pipe service as
 * "RuntimeSnapshot" notifications. It also offers async helpers that describe a security's
 * industry, blocks, news and announcements as text. Snapshots are triggered by a pointer resting
 * one second on an IClawContext element, by a recorded user action or by a pipe connection change;
 * a one-minute keep-alive timer resends when nothing else has. Each send waits 300 ms, gathers
 * market, security and view groups from ClientContextHelper plus fixed workspace and information
 * maps and the recent-operations queue. It is dropped if a later-started send has already gone
 * out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.Util;
using Newtonsoft.Json;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;

using Microsoft.Extensions.Caching.Memory;
using System.Security.Cryptography;
using Weldalio.Api.Quotes;
using Newtonsoft.Json.Converters;
using System.IO;
using Security = Weldalio.Core.Security;
using Weldalio.Core.Interfaces;


namespace Weldalio.ContextImpl;

public class ClientContextManager : Singleton<ClientContextManager>, IClientContextManager
{
    /// <summary>
    /// Element the pointer most recently entered. The one-second timer pushes a snapshot for it
    /// only if it is still set when the timer fires, because leaving that element clears it.
    /// </summary>
    public IClawContext? _lastHit;
    /// <summary>
    /// One-shot hover delay: started on MouseEnter and stopped on MouseLeave or when it fires, so a
    /// snapshot follows only after the pointer stays on one element for a full second.
    /// </summary>
    private readonly DispatcherTimer _timer;
    private readonly DispatcherTimer _keepAliveTimer;
    /// <summary>
    /// Start time of the newest snapshot that was sent. A send whose own start time is not later
    /// than this is discarded, so a slow older send cannot overwrite a newer one.
    /// </summary>
    private DateTime _dateTime = DateTime.Now;
    /// <summary>
    /// Holds the last five user actions, oldest first. OnUserActionPush trims it, and each snapshot
    /// serializes it into RecentActions.
    /// </summary>
    public readonly Queue<string> Operations = new();
    private static readonly TimeSpan KeepAliveInterval = TimeSpan.FromMinutes(1);
    /// <summary>
    /// Compact output that leaves non-ASCII text, such as the Chinese labels, unescaped in the JSON
    /// sent to the pipe.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        WriteIndented = false
    };

    
    public ClientContextManager()
    {
        PipeServiceHost pipeServiceHost = PipeServiceHost.Instance;
        // Any connect or disconnect of the pipe sends a fresh snapshot and restarts the keep-alive
        // countdown.
        pipeServiceHost.OnConnectionChanged += OnConnectionChanged;
        _timer = new DispatcherTimer(){Interval = TimeSpan.FromSeconds(1)};
        _timer.Stop();
        _timer.Tick += (s, a) =>
        {
            _timer.Stop();
            if (_lastHit != null)
            {
                OnUserMovePush(_lastHit);
            }
        };
        _keepAliveTimer = new DispatcherTimer(){Interval = KeepAliveInterval};
        // Keep-alive fires one minute after the last send trigger, sends a snapshot with no
        // element and rearms itself without awaiting the send, so idle periods still produce a
        // snapshot every minute.
        _keepAliveTimer.Tick += (s, a) =>
        {
            _keepAliveTimer.Stop();
            SendMessageAsync();
            RestartKeepAliveTimer();
        };
        
        
        // A class handler on UIElement sees MouseLeave for every element in the application. Only
        // leaving the element currently held in _lastHit cancels the pending hover push.
        EventManager.RegisterClassHandler(typeof(UIElement), UIElement.MouseLeaveEvent, new System.Windows.Input.MouseEventHandler((s, e) =>
        {
            if (s is not IClawContext l)
            {
                return;
            }
            if (_lastHit != l)
            {
                return;
            }
            _lastHit = null;
            
            _timer.Stop();
        }));
        // Re-entering the same element keeps its running countdown. Entering a different
        // IClawContext restarts the one-second delay for the new element.
        EventManager.RegisterClassHandler(typeof(UIElement), UIElement.MouseEnterEvent, new System.Windows.Input.MouseEventHandler((s, e) =>
        {

            if (s is not IClawContext l)
            {
                return;
            }
            if (_lastHit == l)
            {
                return;
            }
            
            _timer.Stop();
            _lastHit = l;
            _timer.Start();
        }));
        
    }

    private void OnConnectionChanged()
    {
        SendMessageAsync();
        RestartKeepAliveTimer();
    }
    
    /// <summary>
    /// Captures the call time before the 300 ms wait, so ordering is decided by when the hover was
    /// detected. The snapshot matches SendMessageAsync, except that the view group comes from the
    /// hovered element and HoverAction names the component when it implements IMcpGetDataInterface.
    /// </summary>
    public async void OnUserMovePush(IClawContext clawContext)
    {
        var time = DateTime.Now;
        await Task.Delay(300);
        string moveAction = "";
        if (clawContext is IMcpGetDataInterface provider)
        {
            moveAction = $"移动到新的组件：{provider.ComponentId} {provider.ComponentName}";
        }
        var timeStr = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        
        var marketGroup = await ClientContextHelper.GetMarketRuntimeContext();
        var stockGroup = await ClientContextHelper.GetSecurityRuntimeContext();
        var viewGroup = await ClientContextHelper.GetViewRuntimeContext(clawContext);
        var snapshot = new
        {
            action = "clientRuntime.snapshot",
            timeStamp = timeStr,
            data = new
            {
                marketGroup = marketGroup,
                stockGroup = stockGroup,
                viewGroup = viewGroup,
                workspaceGroup = GetWorkspaceRuntimeContext(),
                infoGroup = GetInformationRuntimeContext(),
                operationGroup = GetInteractionRuntimeContext(moveAction)
            }
        };
        
        
        // Example: a hover snapshot started at 10:00:00.000 finishes after an action snapshot
        // started at 10:00:00.100 has been sent. Since .000 is not later than the stored .100, the
        // hover snapshot is dropped.
        if (_dateTime < time)
        {
            // The stamp is stored before serialization, so a send that then fails to serialize
            // still blocks older pending sends.
            _dateTime = time;
            var json = "";
            
            try
            {
                json = JsonSerializer.Serialize(snapshot,_jsonOptions);
            }
            catch (Exception e)
            {
                Logger.Error($"JsonSerializer.Serialize Error {e}");
                return;
            }
            PipeServiceHost.Instance.SendMessageAsync("notify", "RuntimeSnapshot", json);
        }
        
    }
    /// <summary>
    /// Ignores null or empty actions. Otherwise it appends to the history and sends a snapshot,
    /// restarting the keep-alive only after that send completes. Example: with five actions queued,
    /// a sixth makes six and the oldest is dequeued, leaving the newest five.
    /// </summary>
    public async void OnUserActionPush(string userAction, UIElement? element)
    {
        if (string.IsNullOrEmpty(userAction))
        {
            return;
        }
        Operations.Enqueue(userAction);
        if (Operations.Count > 5)
        {
            Operations.Dequeue();
        }

        await SendMessageAsync(element);
        RestartKeepAliveTimer();
    }

    private void RestartKeepAliveTimer()
    {
        _keepAliveTimer.Stop();
        _keepAliveTimer.Start();
    }

    /// <summary>
    /// Shared send path for actions, connection changes and keep-alive. The element is passed to
    /// the view-group lookup and is null for the last two triggers, and the operation group carries
    /// no hover action.
    /// </summary>
    private async Task SendMessageAsync(UIElement? element = null)
    {
        var time = DateTime.Now;
        await Task.Delay(300);
        var timeStr = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        
        var marketGroup = await ClientContextHelper.GetMarketRuntimeContext();
        var stockGroup = await ClientContextHelper.GetSecurityRuntimeContext();
        var viewGroup = await ClientContextHelper.GetViewRuntimeContext(element);
        var snapshot = new
        {
            action = "clientRuntime.snapshot",
            timeStamp = timeStr,
            data = new
            {
                marketGroup = marketGroup,
                stockGroup = stockGroup,
                viewGroup = viewGroup,
                workspaceGroup = GetWorkspaceRuntimeContext(),
                infoGroup = GetInformationRuntimeContext(),
                operationGroup = GetInteractionRuntimeContext()
            }
        };

        if (_dateTime < time)
        {
            _dateTime = time;
            var json = "";
            
            try
            {
                json = JsonSerializer.Serialize(snapshot,_jsonOptions);
            }
            catch (Exception e)
            {
                Logger.Error($"JsonSerializer.Serialize Error {e}");
                return;
            }
            PipeServiceHost.Instance.SendMessageAsync("notify", "RuntimeSnapshot", json);
        }
    }

    /// <summary>
    /// Rebuilt on every call. It maps each workspace category to a fixed string, empty where the
    /// category has none, and never depends on client state.
    /// </summary>
    private static Dictionary<string, object> GetWorkspaceRuntimeContext()
    {
        var workspaceContext = new Dictionary<string, object>
        {
            { "Watchlist", "manageSector" },               // 自选股
            { "CustomMarketGroup", "manageSector" },       // 自定义行情分组
            { "UserNote", "manageStickyNote" },                   // 个人笔记
            { "ChartAnnotation", "" },             // 附图批注
            { "AlertRule", ""},                    // 预警规则
            { "ColorMark", "manageColorMark" },                 // 颜色批注
            { "NumberMark", "manageNumberMark" },      // 数值批注
            { "StickyNote", "manageStickyNote" },                 // 便利贴
            { "DividerLine", "manageDividerLine" },               // 分割线
        };
        return workspaceContext;
    }
    /// <summary>
    /// Same fixed shape for the information categories; several share one value and the rest are
    /// empty.
    /// </summary>
    private static Dictionary<string, object> GetInformationRuntimeContext()
    {
        var informationContext = new Dictionary<string, object>
        {
            { "MajorEvent", "getStockInfoEvents" },           // 重大事件
            { "SecurityNews", "getStockInfoEvents" },         // 个股新闻 
            { "SecurityAnnouncement", "getStockInfoEvents" }, // 个股公告
            { "SelectedInformation", "" },    // 选中资讯
            { "AlertEvent", "" },                 // 预警事件
            { "InstitutionalEvent", "" },   // 机构事件
            { "InformationRelation", "" },         // 资讯关联
            { "HotspotSignal", "" }             // 热点雷达
        };
        return informationContext;
    }
    /// <summary>
    /// RecentActions holds the operations queue already serialized to a JSON string, so it is
    /// embedded as a string value rather than as an array. hoverAction is empty except for hover
    /// snapshots.
    /// </summary>
    private Dictionary<string, object> GetInteractionRuntimeContext(string hoverAction = "")
    {
        var interactionContext = new Dictionary<string, object>
        {
            { "NavigationPath", "" },             // 导航路径
            { "RecentActions", JsonSerializer.Serialize(Operations, _jsonOptions) },          // 最近操作行为
            { "ClickAction", "" },                 // 点击行为
            { "SwitchAction", ""},          // 切换操作
            { "SearchAction", ""},                // 搜索行为
            { "HoverAction", hoverAction },    // 悬停行为
            { "DrawingAction", "" },                   // 绘图操作
            { "IndicatorAction", ""},         // 指标引用
            { "InformationAction", ""},                // 资讯查看
        };
        return interactionContext;
    }


    /// <summary>
    /// Walks up from the element, preferring the visual parent and falling back to the logical
    /// parent, all the way to the root. It overwrites target at each match, so it returns the
    /// outermost ancestor of type T (the element itself counts), or null if there is none.
    /// </summary>
    public T? FindAncestor<T>(DependencyObject element) where T : class
    {
        T? target = null;

        for (var current = element; current != null; current = System.Windows.Media.VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
        {
            if (current is T targetItem)
            {
                target = targetItem;
            }
        }

        return target;
    }

    /// <summary>
    /// Returns empty text for a null or bad security. Otherwise it returns the industry in
    /// brackets, then every block the security belongs to, with entries separated by the
    /// enumeration comma. Each entry shows the block's security when valid and its block id
    /// otherwise.
    /// </summary>
    public async Task<string> GetMarketGroupAsync(Security security)
    {
        if (Security.IsNullOrBad(security))
        {
            return "";
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("所属行业:[" + await GetBlongIndustry(security) + "], 所属板块: [");
        bool isAdd = false;
        List<IBlockBlongTo> blongToIndexList = (await Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<ISecurityBelongTo>().GetBlongToIndexAsync(security)).ToList();
        foreach (var block in blongToIndexList)
        {
            if (isAdd)
            {
                stringBuilder.Append("、");
            }
            if (!Security.IsNullOrBad(block.Security))
            {
                stringBuilder.Append($"{{ 板块名称：{block.BlockName}, 板块代码: {block.Security},板块类型: {block.Category} }}");
            }
            else
            {
                stringBuilder.Append($"{{ 板块名称: {block.BlockName}, 板块ID: {block.BlockId}, 板块类型: {block.Category}}}");
            }
            isAdd = true;
        }
        stringBuilder.Append("]");
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Only the listed markets are queried. Any other market, a bad reply, empty text, or a reply
    /// whose code parameter differs from this security's code yields empty text.
    /// </summary>
    private static async Task<string> GetBlongIndustry(Security security)
    {
        if(!security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.ShenzhenCDR, Markets.ShanghaiCDR, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff, Markets.USTM))
        {
            return "";
        }
        
        DataResponseV2 reply = await Sdk.NewProtocol.DataCenter.RequestSecurityBlockNamesV2(security);
        if (reply.IsBad)
        {
            return "";
        }
        var strResult = reply.AsString();
        try
        {
            if (string.IsNullOrEmpty(strResult) || reply.Request == null || (reply.Request.Parameters.ContainsKey("code") && security.Code.ToString() != reply.Request.Parameters["code"]))
            {
                return "";
            }

            // The reply is a semicolon-separated list of comma-separated entries; empty entries
            // and entries equal to "0,,,0" are skipped.
            string[] strCodeDetailArr = strResult.Split(';');
            for (int i = 0; i < strCodeDetailArr.Length; i++)
            {
                if(strCodeDetailArr[i] != "0,,,0" && !string.IsNullOrEmpty(strCodeDetailArr[i]))
                {
                    string[] singleBlockElements = strCodeDetailArr[i].Split(',');
                    // The first entry with more than four fields, a non-blank second and third
                    // field and a fifth field of "1" wins. Its trimmed third field is parsed as
                    // the block security, and that block's industry name is returned.
                    if (singleBlockElements.Length > 4 && !string.IsNullOrEmpty(singleBlockElements[1]) && singleBlockElements[4] == "1"
                        && !string.IsNullOrWhiteSpace(singleBlockElements[1]) && !string.IsNullOrWhiteSpace(singleBlockElements[2]))
                    {
                        var blockName = new Security(singleBlockElements[2].Trim());
                        if (!Security.IsNullOrBad(blockName))
                        {
                            return await GetIndustryName(blockName);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Parsing failures are logged and fall through to empty text, so callers never see an
            // exception from here.
            Logger.Error($"获取所属行业异常: {ex}");
        }
        return "";
    }

    /// <summary>
    /// Requests name and rise percentage using the mapped security from GetTargetSecurity, but
    /// looks the data up under the original security. Returns the security followed by its name
    /// converted to text, or empty if either lookup misses.
    /// </summary>
    private static async Task<string> GetIndustryName(Security security)
    {
        List<QuoteField> fields = new()
        {
            QuoteFields.security_name,
            QuoteFields.rise_percentage
        };

        var reply = await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities: new List<Security> { GetTargetSecurity(security) }, reqFields: fields);
        var replyData = new RealtimeReplyDataWithCache(reply, new List<Security> { GetTargetSecurity(security) }, fields);
        if (replyData.Data.TryGetValue(security, out var data))
        {
            if (data.TryGetValue(QuoteFields.security_name, out var name))
            {
                return $"{security}, {Sdk.ModuleModel.FieldTextConverter.Convert(FieldDataType.String, name)}";
            }
        }
        return "";
    }

    /// <summary>
    /// Maps UsaNyse and UsaAmes to UsaBatsNyse, and UsaNasdaqS and UsaNasdaqQ to UsaBatsNsdq,
    /// keeping the same code; other markets pass through unchanged.
    /// </summary>
    private static Security GetTargetSecurity(Security sec)
    {
        if(sec.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes))
        {
            return new Security(Markets.UsaBatsNyse, sec.Code);
        }
        else if (sec.Market.IsOneOf(Markets.UsaNasdaqS, Markets.UsaNasdaqQ))
        {
            return new Security(Markets.UsaBatsNsdq, sec.Code);
        }
        return sec;
    }

    /// <summary>
    /// Looks up the related-concept field by name in DataApiFieldPool and returns its realtime
    /// value for the security as text. A bad security, an unknown field or a missing value gives
    /// empty text.
    /// </summary>
    private static async Task<string> GetRelatedConceptionData(Security security)
    {
        if (Security.IsNullOrBad(security))
        {
            return "";
        }

        DataApiField? dataField = DataApiFieldPool.Instance.GetField("quote_top_related_concept_name");
        if (dataField == null)
        {
            return "";
        }

        var reply = await Sdk.WeldalioContextHelper.WeldalioContext.DataAccessor.RequestRealtimeDataAsync(Sdk.WeldalioContextHelper.WeldalioContext.DataAccessor.ParameterFactory.Realtime.Create(new List<Security> { security }, new List<QuoteField> { dataField }));
        if (reply != null && reply.Data?.TryGetValue(security, out var frames) == true && frames != null)
        {
            if (frames.TryGetValue(dataField, out var result))
            {
                return result.ToString() ?? "";
            }
        }
        return "";
    }
    
    /// <summary>
    /// Fetches the first page of stock_info news, keeps at most five items and returns them as a
    /// JSON array string. Any exception is logged and yields empty text.
    /// </summary>
    public async Task<string> GetStockNewsAsync(Security? security)
    {
        try
        {
            var dataTable = await Sdk.NewsCenter.Instanse.RequestNews(InfoType.stock_info, security, Weldalio.Sdk.NewsRequestType.FirstRequest);
            var news = ConvertNewsData(dataTable, 5);
            var result = JsonConvert.SerializeObject(news);
            return result;
        }
        catch (Exception ex)
        {
            LoggerAi.Error($"获取个股新闻事件异常{ex}");
            return "";
        }
    }

    /// <summary>
    /// A null reply or null list gives an empty array, and a maxCount of zero or less means no
    /// limit. Null item fields become empty strings, so each object always has all six keys.
    /// Example: eight items with maxCount 5 give an array of the first five.
    /// </summary>
    private static JArray ConvertNewsData(NewsReplyData replyData, int maxCount)
    {
        var newsArray = new JArray();
        if (replyData?.listData == null)
        {
            return newsArray;
        }

        int count = 0;
        foreach (var item in replyData.listData)
        {
            if (maxCount > 0 && count >= maxCount)
            {
                break;
            }

            // 创建新闻对象
            var newsItem = new JObject
            {
                ["id"] = item.ItemId ?? string.Empty,
                ["title"] = item.Title ?? string.Empty,
                ["time"] = item.Time ?? string.Empty,
                ["url"] = item.Url ?? string.Empty,
                ["abstract"] = item.AbstractInfo ?? string.Empty,
                ["type"] = item.Type ?? string.Empty
            };
            newsArray.Add(newsItem);
            count++;
        }
        return newsArray;
    }
    /// <summary>
    /// Same flow as GetStockNewsAsync, but requests the announcement info type.
    /// </summary>
    public async Task<string> GetStockAnnouncementAsync(Security? security)
    {
        try
        {
            var dataTable = await Sdk.NewsCenter.Instanse.RequestNews(InfoType.announcement, security, Weldalio.Sdk.NewsRequestType.FirstRequest);
            var news = ConvertNewsData(dataTable, 5);
            var result = JsonConvert.SerializeObject(news);
            return result;
        }
        catch (Exception ex)
        {
            LoggerAi.Error($"获取个股公告事件异常{ex}");
            return "";
        }
    }
    /// <summary>
    /// Requests the announcement info type, as GetStockAnnouncementAsync does, and differs from it
    /// only in the logged message.
    /// </summary>
    public async Task<string> GetStockCourierAsync(Security? security)
    {
        try
        {
            var dataTable = await Sdk.NewsCenter.Instanse.RequestNews(InfoType.announcement, security, Weldalio.Sdk.NewsRequestType.FirstRequest);
            var news = ConvertNewsData(dataTable, 5);
            var result = JsonConvert.SerializeObject(news);
            return result;
        }
        catch (Exception ex)
        {
            LoggerAi.Error($"获取个股星海速递事件异常{ex}");
            return "";
        }
    }

}
