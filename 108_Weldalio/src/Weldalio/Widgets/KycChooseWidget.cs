/*
 * Builds a two-pane stock-picking panel. The left pane holds navigation entries and recommendation
 * cards, and the right pane holds the result grids. StartDataFeed loads the user's labels and
 * starts a ten-minute timer. Request then runs GetStrategy to fill three lists from the recommend
 * call, DealWithData to split them into chance, shape and clk groups, RenderAll to paint the
 * cards, and two follow-up steps. The first step starts one security lookup per card, keyed by
 * block key. The second fetches rise percentages and subscribes to quote pushes. Clicking a card
 * awaits its stored lookup before filling the grid, and because timers and awaits can resume off
 * the UI thread, most UI work checks IsUi and otherwise goes through the Dispatcher.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    public class KycChooseWidget : Widget
    {
        // 当前线程是不是Ui线程
        private int UiThread;

        /// <summary>
        /// Used only in GetStrategy, to pick a random operate style for guests or when no style is
        /// stored.
        /// </summary>
        private System.Random globalRandom = new();

        // 是不是游客
        private readonly bool IsGuest = Sdk.NewProtocol.CurrentToken.IsGuest;

        // 推荐股票v3的需要请求的字段
        private static List<QuoteField> requestFields = new List<QuoteField> { QuoteFields.rise_percentage, QuoteFields.security_name };

        // 推荐股票v3的需要订阅的字段
        private static List<QuoteField> subscribeFields = new List<QuoteField> { QuoteFields.rise_percentage };

        /// <summary>
        /// Root for the label, recommend and shape requests. Each request builds its own client
        /// against this root through the HttpClientCore singleton.
        /// </summary>
        private const string BaseUri = "http://ai.quotes.example";

        #region 控件
        /// <summary>
        /// Its greeting text is set once in MakeTitle. It includes the user name unless the token
        /// is a guest.
        /// </summary>
        private TextBlock tb_youMayLikeTitle = new TextBlock { Margin = new Thickness(0, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        // 用户标签前部的编辑图标
        private OneLineWrap dp_labelChosen = new OneLineWrap("KycChooseWidget.TipEditImage", true, 4) { Margin = new Thickness(4, 0, 0, 0) };

        // 用户标签尾部的编辑图标
        private WeldalioIcon icon_edit = new WeldalioIcon(DrawingGroupKeys.Edit);


        // 名人选股界面
        private CelebrityStockPage CelebrityPage = new CelebrityStockPage { Visibility = Visibility.Collapsed };

        // 您可能想找 标签
        private Label lb_recommandTip = new Label { HorizontalContentAlignment = HorizontalAlignment.Center, Visibility = Visibility.Collapsed };

        // 推荐策略
        private DockPanel dp_recommandStrategy = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 8, 0, 0) };

        /// <summary>
        /// Result of the latest DealWithData call. StartDataFeed reuses it to restart the follow-up
        /// lookups and quotes without calling the server for recommendations again.
        /// </summary>
        private DealedData LastDealed;

        /// <summary>
        /// Created in Init rather than in the field initializer. Card clicks and the resumption and
        /// negative navigation entries all show this page.
        /// </summary>
        private V2ResultPage V2ResultPage;

        #endregion

        #region 数据

        // 今日机会和中长线机会每个请求的数据条数
        private const int todayChanceNum = 2;
        /// <summary>
        /// Number of mid-long-line chance slots that DealWithData fills after the today-chance
        /// slots.
        /// </summary>
        private const int zcxChanceNum = 1;
        /// <summary>
        /// Minimum number of shape cards. When the server returns fewer, DealWithData pads the
        /// shape cards with general strategies.
        /// </summary>
        private const int shapeNum = 2;

        // 智能推荐，今日机会，nullObject
        private PropertyLock<List<TodayChance>> TodayChanceList = new PropertyLock<List<TodayChance>>();

        // 智能推荐，形态选股，nullObject
        private PropertyLock<List<ShapeStock>> ShapeList = new PropertyLock<List<ShapeStock>>();

        // 智能推荐，策略，点击次数倒序
        private PropertyLock<List<GeneralStrategy>> GeneralList = new PropertyLock<List<GeneralStrategy>>();

        // 行业策略，前端没有了，但还是保留着吧
        [Obsolete] private IndustryStrategy industryStrategy = new IndustryStrategy();

        // 当前的操作风格
        private string currentOperateStyle = String.Empty;
        #endregion

        // 列表的loading
        private LoadingWrapper leftLoading;

        #region 推送
        // 实时推送
        private List<DataPushJob> RealtimePushSecuritiesJobs = new List<DataPushJob>();
        #endregion

        #region 请求队列
        // 形态选股的请求队列
        private Dictionary<string, Task> RequestShapeListTasks = new();

        // 今日机会请求队列
        private Dictionary<string, Task> RequestChanceListTasks = new();

        // 点击队列
        private Dictionary<string, Task> RequestClkListTasks = new();
        #endregion

        #region 异步加载标签的线程
        /// <summary>
        /// Label loading started by StartDataFeed, either from the local cache or from the server.
        /// SwitchBlock awaits it before showing the label editor, and StopDataFeed sets it back to
        /// null.
        /// </summary>
        private Task<Dictionary<string, string>> GetAllLabelTask;
        #endregion

        #region 涨跌幅之类的，推送相关
        // 涨跌幅加图标
        private ConcurrentDictionary<Security, List<SecurityTag>> RecommendSecuritiesRisePercent = new ConcurrentDictionary<Security, List<SecurityTag>>();

        // 指数
        private ConcurrentDictionary<Security, List<RecommendBlockData>> IndexRisePercent = new ConcurrentDictionary<Security, List<RecommendBlockData>>();
        #endregion

        // 推荐卡片
        private List<WeldalioTag> Tags = new List<WeldalioTag>();

        // 左侧的dockpanel，用来切换标签
        private DockPanel left_z0;

        // 左侧右侧表征标签的usercontrol
        private UserControl left_z1;

        /// <summary>
        /// Grid for the limit-up and limit-down entries. It is built with two slots, which matches
        /// the two types each of those handlers passes to Reset.
        /// </summary>
        private OneColSecurityV3Grid V3Grid = new OneColSecurityV3Grid(TimeSpan.FromSeconds(12), new SecurityGridV3Type[2]) { Visibility = Visibility.Collapsed };

        /// <summary>
        /// Scroll host for the card list. ShowTip scrolls it back to the top after every refresh.
        /// </summary>
        private ScrollViewerNonSpace sv = new ScrollViewerNonSpace { Margin = new Thickness(0) };

        // 导航栏
        private GeneralNav celebrity;
        /// <summary>
        /// Created in Init. Button_Checked unchecks all of its items so that only the clicked card
        /// looks selected.
        /// </summary>
        private Navigations Navigations;

        /// <summary>
        /// Guards Request: when IsIn reports true the call returns at once, and Reset at the end of
        /// Request releases it.
        /// </summary>
        private AtomLocker global_locker = new AtomLocker();

        // 标签编辑的Image，还有其他的一堆字典
        private InvestmentImage Images = new InvestmentImage();

        /// <summary>
        /// Set by Images_PushLabel. Dp_recommandStrategy_IsVisibleChanged consumes it, so an edited
        /// label set causes one refresh when the card list is shown again.
        /// </summary>
        private bool isLabelModified = false;

        // 定时器
        private Timer global_timer = new Timer(TimeSpan.FromMinutes(10).TotalMilliseconds);

        // 是否是第一次请求
        private volatile bool isFirstLoad = true;

        /// <summary>
        /// Compares the current thread with the id captured in the constructor. Every IsUi branch
        /// in this class decides from this whether it may touch controls directly or must go
        /// through the Dispatcher.
        /// </summary>
        private bool IsUi => System.Threading.Thread.CurrentThread.ManagedThreadId == UiThread;

        public KycChooseWidget(ViewableModule viewableModule) : base(viewableModule)
        {
            // IsUi treats this id as the UI thread's, so the widget has to be constructed on its
            // dispatcher's thread.
            UiThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            lb_recommandTip.set_ui_text("KycChooseWidget.NewRecommend");
            lb_recommandTip.SetBackgroundKey(BrushKeys.T2);
            // Init builds the whole layout and wires every handler. By the time it ends, all
            // controls referenced by the other methods exist.
            Init();
        }

        /// <summary>
        /// Fetches the user's label values for the comma-separated attr ids in attrs. With isAll
        /// set, it also pushes them into the label editor Images; GetStrategy passes false because
        /// it only needs one value.
        /// </summary>
        private async Task<Dictionary<string, string>> GetLabel(bool isAll, string attrs)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            // 这个接口给标签管理用的
            var client = Singleton<HttpClientCore>.GetInstance().MakeClient(new Uri(BaseUri));

            // The user id comes from the current token, so a guest token requests labels under the
            // guest's id.
            var url = $@"{BaseUri}/igroup/label/getbyuser?userid={NewProtocol.CurrentToken.UserId}&attr={attrs}";

            JsonElement json = await JsonHelper.GetWebJsonResult(client, url);

            try
            {
                // The reply is read as a table. Each entry of data.head names a label id, and the
                // first row of data.body holds the values in the same positions. For example, head
                // [{id:A},{id:B}] with body [["x","y"]] gives {A:x, B:y}.
                if (json.TryGetProperty("data", out var data)
                    && data.TryGetProperty("head", out var head)
                    && data.TryGetProperty("body", out var body))
                {
                    for (int i = 0; i < head.GetArrayLength(); i++)
                    {
                        var key = head[i].GetProperty("id").ToString();
                        // EnumerateArray().First() is evaluated for every column, so only the
                        // first body row is ever read. An empty body throws, which the catch below
                        // handles.
                        var value = body.EnumerateArray().First()[i].ToString();

                        // 到这里，是有数据的
                        ret.Add(key, value);
                    }
                }
            }
            catch
            {
                // A missing property, an empty body, or a label id repeated in head
                // (Dictionary.Add throws) all end here. The caller then gets an empty dictionary
                // rather than a partial one.
                ret.Clear();
            }

            // The editor is updated even when the result is empty, so a failed call shows no
            // selection rather than the old one.
            if (isAll)
            {
                // 设置Image的
                Images.SetCurrentSelected(ret);
            }

            return ret;
        }

        /// <summary>
        /// Local counterpart of GetLabel(true, ...): reads the cached label list from disk and
        /// pushes it into Images. StartDataFeed uses it when the KycChooseWidgetLocalLogic config
        /// is on.
        /// </summary>
        private async Task<Dictionary<string, string>> GetLocalCacheLabelsAsync()
        {
            // No cache file means an empty result, and Images is left as it was.
            if (!File.Exists(InvestmentImage.ImageLabelsLocalCacheFile))
            {
                return new Dictionary<string, string>();
            }

            try
            {
                using (var fs = new FileStream(InvestmentImage.ImageLabelsLocalCacheFile, FileMode.Open, FileAccess.Read))
                {
                    using (var sw = new StreamReader(fs))
                    {
                        Dictionary<string, string> localLabelDic = new Dictionary<string, string>();

                        var text = await sw.ReadToEndAsync();

                        try
                        {
                            var labels = JsonSerializer.Deserialize<List<CloudLabel>>(text);
                            // The cache is a JSON array of CloudLabel. A repeated id makes
                            // ToDictionary throw, and so does a null result from the serializer,
                            // so both fall into the catch below and give an empty set.
                            localLabelDic = labels.ToDictionary(lb => lb.id, lb => lb.value);
                        }
                        catch (Exception e)
                        {
                            Logger.Error("[GetLocalCacheLabelsAsync]解析本地画像标签失败" + e.ToString());
                            localLabelDic.Clear();
                        }

                        // This runs after a parse failure as well, so a corrupt cache clears the
                        // editor's selection.
                        Images.SetCurrentSelected(localLabelDic);

                        return localLabelDic;
                    }
                }
            }
            catch (Exception e)
            {
                // Open or read failures skip SetCurrentSelected entirely, so here the editor keeps
                // its previous selection.
                Logger.Error("[GetLocalCacheLabelsAsync]读取本地画像标签失败" + e.ToString());
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// 通过接口获取推荐策略
        /// </summary>
        private async Task GetStrategy()
        {
            // The spinner is shown only before the first successful Request. Later timer refreshes
            // replace the cards without a loading state.
            if (isFirstLoad)
            {
                if (IsUi)
                {
                    leftLoading.Loading();
                }
                else
                {
                    // This happens when the timer drives Request from a thread-pool thread.
                    // BeginInvoke is not awaited, so the spinner may appear after the request has
                    // already started.
                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => { leftLoading.Loading(); }));
                }
            }

            // The stored operate style is fetched only while the field is empty. Once it has been
            // set, either from here, by the random pick or by Images_PushLabel, later calls reuse
            // it.
            if (String.IsNullOrEmpty(currentOperateStyle))
            {
                var attrs = "C000042";
                // Passing false keeps this single-label lookup from overwriting the editor's full
                // selection.
                var dat = await GetLabel(false, attrs);

                if (dat.TryGetValue("C000042", out var selectedoperstyle))
                {
                    currentOperateStyle = selectedoperstyle;
                }
            }

            // Guests get a new random style on every call, because IsGuest stays true. Signed-in
            // users fall back to a random style only when the server has none stored.
            if (IsGuest || String.IsNullOrEmpty(currentOperateStyle))
            {
                var choices = ImageData.OperateStyleArray;

                // ImageData.OperateStyleArray is read as a keyed collection. The pick uses the
                // display Text of a random entry, not its key, and that Text is what gets sent as
                // the idea parameter.
                currentOperateStyle = choices.ElementAt(globalRandom.Next(choices.Count)).Value.Text;
            }

            JsonElement json = await JsonHelper.GetWebJsonResult(Singleton<HttpClientCore>.GetInstance().MakeClient(new Uri(BaseUri)), $@"{BaseUri}/igroup/strategy/getrecommend/?idea={currentOperateStyle}");

            // Only a non-empty JSON object is parsed. Anything else, including a failed request,
            // resets all three lists to empty in the else branch, and DealWithData then reports
            // Bad.
            if ((json.ValueKind == JsonValueKind.Object) && json.EnumerateObject().Count() > 0)
            {
                try
                {
                    // Each entry must carry every property read below. One missing or unparsable
                    // field throws inside the projection, and the catch then empties the whole
                    // list.
                    if (json.TryGetProperty("jrjh", out var jrjh))
                    {
                        TodayChanceList.Value =
                            jrjh.EnumerateArray()
                                .Select(it => new TodayChance
                                {
                                    Title = it.GetProperty("title").ToString(),
                                    BackgroundUrl = it.GetProperty("background").ToString(),
                                    BlockId = it.GetProperty("block_code").ToString(),
                                    BlockName = it.GetProperty("block_name").ToString(),
                                    CreateTime = DateTime.Parse(it.GetProperty("ctime").ToString()),
                                    Recommands = it.GetProperty("recommend_stocks").EnumerateArray().Select(stock =>
                                    {
                                        // TranferSecurity expects "code.market". A string without
                                        // a dot throws, so one bad code empties the whole
                                        // today-chance list.
                                        return TranferSecurity(stock.GetProperty("code").ToString());
                                    }).ToList(),
                                    Summary = it.GetProperty("summ").ToString(),
                                    TrackTime = DateTime.Parse(it.GetProperty("tracktime").ToString()),
                                    Type = it.GetProperty("type").ToString(),
                                    Url = it.GetProperty("url").ToString(),
                                    ZDF = double.Parse(it.GetProperty("zdf").ToString())
                                }).ToList();
                    }
                    else
                    {
                        TodayChanceList.Value = new List<TodayChance>();
                    }

                    // Duplicates are removed using TodayChance's own equality, keeping the first
                    // occurrence and the server order.
                    TodayChanceList.Value = TodayChanceList.Value.Distinct().ToList();
                }
                catch
                {
                    TodayChanceList.Value = new List<TodayChance>();
                }

                try
                {
                    if (json.TryGetProperty("xtxg", out var xtxg))
                    {
                        ShapeList.Value = xtxg.EnumerateArray()
                                              .Select(it =>
                                              {
                                                  ShapeStock ret = new ShapeStock();
                                                  // id and wstrategy_id must be integer text. Anything
                                                  // else throws and empties the whole shape list.
                                                  ret.Id = int.Parse(it.GetProperty("id").ToString());
                                                  ret.Name = it.GetProperty("name").ToString();

                                                  // An empty ctime or mtime becomes DateTime.MinValue
                                                  // instead of failing the parse. A non-empty value
                                                  // that is not a date still throws.
                                                  ret.CreateTime = string.IsNullOrEmpty(it.GetProperty("ctime").ToString())
                                                                       ? DateTime.MinValue
                                                                       : DateTime.Parse(it.GetProperty("ctime").ToString());

                                                  ret.ModifyTime = string.IsNullOrEmpty(it.GetProperty("mtime").ToString())
                                                                       ? DateTime.MinValue
                                                                       : DateTime.Parse(it.GetProperty("mtime").ToString());

                                                  // Only the exact text "1" counts as valid. Invalid
                                                  // items are dropped by the Where after projection.
                                                  ret.IsValid = it.GetProperty("isvalid").ToString() == "1";

                                                  ret.ImageUrl = it.GetProperty("img").ToString();
                                                  ret.Label = it.GetProperty("label").ToString();
                                                  ret.StrategyId = int.Parse(it.GetProperty("wstrategy_id").ToString());
                                                  ret.Summary = it.GetProperty("summ").ToString();
                                                  // user_count is read with GetInt32, so it must be a
                                                  // JSON number. A quoted number throws.
                                                  ret.UserCount = it.GetProperty("user_count").GetInt32();

                                                  return ret;
                                              })
                                              .ToList()
                                              .Where(it => it.IsValid)
                                              .ToList();
                    }
                    else
                    {
                        ShapeList.Value = new List<ShapeStock>();
                    }

                    ShapeList.Value = ShapeList.Value.Distinct().ToList();
                }
                catch
                {
                    ShapeList.Value = new List<ShapeStock>();
                }

                try
                {
                    if (json.TryGetProperty("clk", out var clk))
                    {
                        GeneralList.Value = clk.EnumerateArray()
                                               .Select(it =>
                                               {
                                                   Dictionary<int, string> dp = new Dictionary<int, string>();

                                                   // Label ids arrive as one comma-separated string,
                                                   // and their names arrive as a separate array that is
                                                   // paired with them by position.
                                                   var mapLabelIdStr = it.GetProperty("chunk_labelids").ToString();
                                                   var mapLabelNames = it.GetProperty("chunk_labelname").EnumerateArray().Select(lb => lb.ToString()).ToList();

                                                   // An empty id string gives no ids. Any non-integer
                                                   // piece, such as "1,,2", throws and empties the
                                                   // whole general list.
                                                   List<int> mapIds = string.IsNullOrEmpty(mapLabelIdStr) ? new List<int>() : mapLabelIdStr.Split(',').Select(id => Int32.Parse(id)).ToList();

                                                   if (mapIds.Any())
                                                   {
                                                       mapLabelNames = mapLabelNames.ToList();
                                                   }

                                                   // When the two lengths differ, the longer side is
                                                   // cut to the shorter. For example, ids "1,2,3" with
                                                   // names ["a","b"] become {1:a, 2:b}.
                                                   if (mapIds.Count != mapLabelNames.Count)
                                                   {
                                                       if (mapIds.Count > mapLabelNames.Count)
                                                       {
                                                           mapIds = mapIds.Take(mapLabelNames.Count).ToList();
                                                       }
                                                       else
                                                       {
                                                           mapLabelNames = mapLabelNames.Take(mapIds.Count).ToList();
                                                       }
                                                   }

                                                   for (int i = 0; i < mapIds.Count; i++)
                                                   {
                                                       // A repeated id makes Add throw, which empties the
                                                       // whole general list through the catch.
                                                       dp.Add(mapIds[i], mapLabelNames[i]);
                                                   }

                                                   return new GeneralStrategy
                                                   {
                                                       LabelId = Int32.Parse(it.GetProperty("labelid").ToString()),
                                                       Name = it.GetProperty("name").ToString(),
                                                       Chunks = dp,
                                                       Query = it.GetProperty("query").ToString(),
                                                   };
                                               }).ToList();
                    }
                    else
                    {
                        GeneralList.Value = new List<GeneralStrategy>();
                    }

                    // The general list keeps server order after Distinct. DealWithData relies on
                    // that order when it uses general strategies to pad the chance, mid-long and
                    // shape slots.
                    GeneralList.Value = GeneralList.Value.Distinct().ToList();
                }
                catch
                {
                    GeneralList.Value = new List<GeneralStrategy>();
                }
            }
            else
            {
                // A failed or empty reply clears all three lists, so cards from the previous
                // request are not built again.
                TodayChanceList.Value = new List<TodayChance>();
                GeneralList.Value = new List<GeneralStrategy>();
                ShapeList.Value = new List<ShapeStock>();
            }
        }

        // 向服务器私发过来的
        private async Task RequestRealtime(List<Security> securities)
        {
            // A one-off fetch of rise percentage and security name, used to fill the cards before
            // any push arrives. Pushes carry only rise percentage.
            var result = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, requestFields);
            RealtimeReplyDataWithCache whole = new RealtimeReplyDataWithCache(result, requestFields);

            // A null Data, for example when the request failed, leaves the cards showing whatever
            // they already had.
            if (whole.Data == null)
            {
                return;
            }

            foreach (var kv in whole.Data)
            {
                // Card securities are checked first. A security found among card tags is not also
                // looked up in IndexRisePercent, because of the continue below.
                if (RecommendSecuritiesRisePercent.TryGetValue(kv.Key, out var dockPanelTagList))
                {
                    if (IsUi)
                    {
                        // bpg sets both the security name and the percentage on every tag showing
                        // this security.
                        bpg(dockPanelTagList, kv.Value);
                    }
                    else
                    {
                        // The field dictionary is passed as an argument to BeginInvoke instead of
                        // being captured, so each queued call keeps its own row.
                        base.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action<Dictionary<Field, object>>(i =>
                        {
                            bpg(dockPanelTagList, i);
                        }), kv.Value);
                    }

                    continue;
                }

                // 肯定是指数了
                if (IndexRisePercent.TryGetValue(kv.Key, out var shapes))
                {
                    // 指数肯定有数据
                    if (kv.Value.TryGetValue(QuoteFields.rise_percentage, out var per))
                    {
                        // ToList forces the lazy Select so each assignment actually runs. Every
                        // card mapped to this index gets the index's percentage as its Zdf, and
                        // the PropertyChanged handler from MakeRecommand renders it.
                        shapes.Select(it => it.Zdf = per.ValueAsDouble()).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the current push subscription with one for the given securities. Off the UI
        /// thread, it re-queues itself on the Dispatcher and returns.
        /// </summary>
        private void DoSubScribe(List<Security> securities)
        {
            if (!IsUi)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => DoSubScribe(securities)));
                return;
            }
            // Previous jobs are stopped and dropped first, so pushes only feed the current cards.
            RealtimePushSecuritiesJobs.Stop();
            RealtimePushSecuritiesJobs.Clear();

            // A hidden widget ends up with no subscription at all. The next StartDataFeed or
            // Request subscribes again.
            if (!IsVisible)
            {
                return;
            }

            // Each returned job is hooked to Item_Pushed and kept, so the next call or
            // StopDataFeed can stop it.
            var results = NewProtocol.DataCenter.SubscribeRealtimeV2(securities, subscribeFields);

            foreach (var job in results)
            {
                job.Pushed += Item_Pushed;
                RealtimePushSecuritiesJobs.Add(job);
            }
        }

        /// <summary>
        /// Routes one push batch. Each row is matched by full_code, first against card tags and
        /// then against index-mapped cards.
        /// </summary>
        private void Item_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            // 标记为推送
            (data_response as DataResponseV2).AsPushChanged();

            // Pushed rows are decoded with subscribeFields, so only rise_percentage is expected
            // beside the code.
            var whole_data = new GenericSubscribePushData(data_response as DataResponseV2, subscribeFields);

            foreach (var item in whole_data.data)
            {
                // Rows without full_code, or without rise_percentage, are skipped silently.
                if (item.TryGetValue(QuoteFields.full_code, out var full_code))
                {
                    var security = Security.FromString(full_code.ValueAsString());

                    if (item.TryGetValue(QuoteFields.rise_percentage, out var per))
                    {
                        if (RecommendSecuritiesRisePercent.TryGetValue(security, out var taglist))
                        {
                            foreach (var tb in taglist)
                            {
                                // This handler can run on a push thread, so each tag update is
                                // queued on the Dispatcher. The value and the row are passed as
                                // arguments rather than captured.
                                base.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action<object, Dictionary<Field, object>>((o, d) =>
                                {
                                    tb.SetData(QuoteFields.rise_percentage, o, d);
                                }), per, item);
                            }

                            continue;
                        }

                        // 也可能是指数
                        if (IndexRisePercent.TryGetValue(security, out var shape))
                        {
                            // ToList forces the Select, so every card mapped to this index gets
                            // the new Zdf.
                            shape.Select(it => it.Zdf = per.ValueAsDouble()).ToList();
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a chance card's block name to an index security. It searches with the name and
        /// takes the first result in the JalsavanIndex market, and returns Security.BadSecurity
        /// when there is none.
        /// </summary>
        private async Task<Security> GetTodayChanceZDF(RecommendBlockData item)
        {
            String key = item.BlockName;
            // The block name is the only search key, so two blocks with the same name map to the
            // same index.
            var result = await NewProtocol.DataCenter.RequestQuerySecuritiesV2(key);
            var codelist = new CodeListReplyData(result);

            var codeListItem = codelist.data.FirstOrDefault(it => it.market_str.Equals(Markets.JalsavanIndex.ToString()));

            if (codeListItem == null)
            {
                return Security.BadSecurity;
            }

            var security = new Security(codeListItem.market_str, codeListItem.code);
            return security;
        }

        /// <summary>
        /// Runs a text query for a card's securities. It then attaches a one-minute ZdfCaluculator
        /// and the grid column set, and starts the calculator on the UI thread when allowed.
        /// </summary>
        private async Task GetWenCaiSecurities(RecommendBlockData item, string query)
        {
            // Calls are staggered by 100 ms times the sequence index. An index of 3 waits 300 ms,
            // and an index of 0 starts at once. StartFollowUpSecuritiesTask resets the sequence
            // before each batch.
            var time = Singleton<GlobalRequestSequence>.GetInstance().GetIndex();

            if (time != 0)
            {
                await Task.Delay(100 * time);
            }

            var result = await IWenCaiHelper.QueryRequest(query);
            item.Securities = result.Securities;
            // The calculator gets the securities and the block itself, so it can report a Zdf for
            // cards that have no index to follow.
            var calculator = new ZdfCaluculator(item.Securities, item, TimeSpan.FromMinutes(1));
            item.Calculator = calculator;
            // Columns come from the same query text, so the grid shows the query's own fields next
            // to the system columns.
            var list = await GetHeaders(query);
            item.HeaderDefines = list;

            // A pure chance card that has a mapped index gets its percentage from index quotes.
            // Only other cards start the calculator. Note that MappingJalsavanIndexSecurity is assigned
            // in StartFollowUpExtraData, possibly after this point.
            if ((!item.IsPureToday) || (item.IsPureToday && Security.IsNullOrBad(item.MappingJalsavanIndexSecurity)))
            {
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A widget that is not loaded leaves the calculator created but not started.
                    if (IsLoaded)
                    {
                        item.Calculator.Init();
                    }
                }));
            }
        }

        /// <summary>
        /// Downloads the query's reply text and merges its fields into the system column set
        /// through HandleWencaiQuryResult.
        /// </summary>
        private async Task<List<IDDtos>> GetHeaders(string query)
        {
            string ret = await Globals.HttpGetStringAsync($@"http://zx.quotes.example/i/index/index/app/11/?q={query}");
            return HandleWencaiQuryResult(ret);
        }

        /// <summary>
        /// Fills a shape card from the shape endpoint by strategy id. It then attaches the
        /// calculator and the columns in the same way as GetWenCaiSecurities.
        /// </summary>
        private async Task GetShapeSecurities(RecommendBlockData shape)
        {
            // int.MinValue marks a shape card with no server strategy. StartFollowUpSecuritiesTask
            // routes such cards to GetWenCaiSecurities, and any direct call with that value does
            // nothing.
            if (shape.StrategyID == int.MinValue)
            {
                return;
            }

            // The reply is expected to be a JSON array of objects, each with a stock field in
            // "code.market" form.
            var path = $@"{BaseUri}/igroup/stock/getshape?strategyid={shape.StrategyID}&stock_suffix=1";
            var data = await JsonHelper.GetWebJsonResult(Singleton<HttpClientCore>.GetInstance().MakeClient(new Uri(BaseUri)), path);

            if (data.GetArrayLength() > 0)
            {
                for (int i = 0; i < data.GetArrayLength(); i++)
                {
                    // Securities are appended to the card's existing collection, which therefore
                    // has to be non-null already.
                    shape.Securities.Add(TranferSecurity(data[i].GetProperty("stock").ToString()));
                }
            }

            var calculator = new ZdfCaluculator(shape.Securities, shape, TimeSpan.FromMinutes(1));
            shape.Calculator = calculator;
            // The block name doubles as the column query, because shape cards have no query text
            // of their own.
            var list = await GetHeaders(shape.BlockName);
            shape.HeaderDefines = list;

            await Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.IsLoaded)
                {
                    // The null-conditional guards a calculator that may have been replaced or
                    // cleared before the Dispatcher ran this.
                    shape.Calculator?.Init();
                }
            }));
        }


        /// <summary>
        /// Splits "code.market" at the dots. Part 0 becomes the Code and part 1 is parsed with
        /// Market.ParseFromOldID. Input with no dot throws IndexOutOfRangeException, and parts
        /// after a second dot are ignored.
        /// </summary>
        private Security TranferSecurity(string codeStr)
        {
            var strs = codeStr.Split('.');
            return new Security(Market.ParseFromOldID(strs[1]), new Code(strs[0]));
        }

        /// <summary>
        /// Turns a general strategy into a card of the requested type. The strategy's chunk map
        /// becomes tag chunks, and its query is used both as the request text and as the summary.
        /// </summary>
        private RecommendBlockData ChangeToBlock(GeneralStrategy it, StrategyType strategyType, List<Chunk> chunks = null)
        {
            if (chunks == null)
            {
                chunks = new List<Chunk>();
            }

            // When a list is passed in, that caller's list is extended in place and becomes the
            // card's Chunks.
            chunks.AddRange(it.Chunks.Select(c => new Chunk
            {
                ChunkId = c.Key,
                ChunkName = c.Value,
            }));

            return new RecommendBlockData
            {
                BlockName = it.Name,
                Query = it.Query,
                Chunks = chunks,
                Summary = it.Query,
                StrategyType = strategyType
            };
        }

        /// <summary>
        /// Clears the checked state on every card, so a navigation entry and a card are never both
        /// shown as selected.
        /// </summary>
        private void UnCheckAllRecommends()
        {
            foreach (var m in Tags)
            {
                m.IsChecked = false;
            }
        }

        // 推荐
        private void RePaintRecommends(List<RecommendBlockData> blocks)
        {
            // The rise map is cleared together with the cards, because MakeRecommand refills it
            // with the new tag controls. Stale tags would otherwise keep receiving updates.
            dp_recommandStrategy.Children.Clear();
            Tags.Clear();
            RecommendSecuritiesRisePercent.Clear();

            foreach (var block in blocks)
            {
                var cc = MakeRecommand(block);
                Tags.Add(cc);
                dp_recommandStrategy.AddChild(cc, Dock.Top);
            }
        }

        // 推荐条目
        private WeldalioTag MakeRecommand(RecommendBlockData block)
        {
            // This is the percentage text that the Zdf PropertyChanged handler below writes
            // through RenderZdf. It starts empty until a value arrives.
            TextBlock tb_zdf = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };


            WeldalioTag btn = new WeldalioTag
            {
                //(按钮背景色修改要求来自非常大的一个按钮，是真实的按钮切换背景色，为了省事用的tag)
                Padding = new Thickness(4),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
            };
            btn.SetBackgroundKey(BrushKeys.F1);
            DockPanel grp = new DockPanel { Margin = new Thickness(3), };

            // 第一行
            var top = new DockPanel();
            var tl = new StackPanel { Orientation = Orientation.Vertical };
            var tr = new Grid();

            // 相反的stackpanel版本
            var tr1 = new StackPanel { Orientation = Orientation.Vertical };

            // The right-hand cell is docked first, so the left stack fills whatever width remains.
            top.AddChild(tr, Dock.Right);
            top.AddChild(tl, Dock.Left);

            var tlt = new TextBlock { Text = block.BlockName };
            tlt.SetFontSizeKey(FontKeys.Small);
            tlt.SetForegroundKey(BrushKeys.C1);
            tlt.FontWeight = FontWeights.SemiBold;
            tl.Children.Add(tlt);

            OneLineWrap bottom = new OneLineWrap("") { Margin = new Thickness(0, 2, 0, 2), };

            // Both chance types get a rise-colored badge ahead of their chunk tags. Shape and clk
            // cards show only chunks.
            if (block.StrategyType == StrategyType.TodayChance || block.StrategyType == StrategyType.ZCXChance)
            {
                Hevoborder ab = new Hevoborder(VerticalAlignment.Center)
                {
                    Text = (block.StrategyType == StrategyType.TodayChance ? "今日机会" : "中长线机会"),
                    Padding = new Thickness(3, 0, 3, 0)
                };
                ab.SetBorderBrushKey(BrushKeys.DataRise);
                ab.SetForegroundKey(BrushKeys.DataRise);

                bottom.AddChild(ab);
            }

            foreach (var chunk in block.Chunks)
            {
                Hevoborder ab = new Hevoborder(VerticalAlignment.Center)
                {
                    Text = chunk.ChunkName,
                    Padding = new Thickness(3, 0, 3, 0)
                };
                ab.SetBorderBrushKey(BrushKeys.DataFieldValue);
                ab.SetForegroundKey(BrushKeys.DataFieldValue);

                bottom.AddChild(ab);
            }

            tl.Children.Add(bottom);

            // The handler captures this card's tb_zdf. It renders directly on the UI thread and
            // otherwise queues the new value on the Dispatcher.
            block.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(RecommendBlockData.Zdf))
                {
                    if (IsUi)
                    {
                        var perc = (sender as RecommendBlockData).Zdf;
                        RenderZdf(perc, tb_zdf);
                    }
                    else
                    {
                        // The Zdf value is read before queuing, so the rendered value is the one
                        // current when the change was raised.
                        base.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action<double>(d =>
                        {
                            RenderZdf(d, tb_zdf);
                        }), (sender as RecommendBlockData).Zdf);
                    }
                }
            };
            tr1.Children.Add(tb_zdf);
            var tr2 = new StackPanel { Orientation = Orientation.Vertical, Visibility = Visibility.Collapsed };
            tr.Children.Add(tr1);
            tr.Children.Add(tr2);

            grp.AddChild(top, Dock.Top);

            // 第三行的summary
            TextWrappingTextBlock ctb_summ = new TextWrappingTextBlock
            {
                Text = block.Summary,
                Height = 34,
                TextWrapping = TextWrapping.Wrap,
            };

            grp.AddChild(ctb_summ, Dock.Top);

            // 最后的相关股票
            var stocks = block.RecommendSecurities;
            var stock_gd = new Grid { Margin = new Thickness(0, 4, 0, 0) };
            stock_gd.AddColumns(2);
            stock_gd.AddRows(1);
            // At most two securities are shown, in columns 0 and 1 of the one-row grid. Any
            // further recommended securities are not drawn.
            var count = 0;

            foreach (var stock in stocks)
            {
                if (count == 2)
                {
                    break;
                }

                var ctb = new SecurityTag(stock, FieldValueFormat.Unicode_Code6, FieldValueColor.DataFieldValue, showMarket: true, showIcon: false)
                {
                    Interval = 4
                };
                ctb.Margin = new Thickness(5, 0, 5, 0);

                stock_gd.AddElement(ctb, count, 0, 1, 1);

                // One security can appear on several cards, so the map keeps a list of tags.
                // RequestRealtime, Item_Pushed and bpg update all of them at once.
                if (!RecommendSecuritiesRisePercent.ContainsKey(stock))
                {
                    RecommendSecuritiesRisePercent[stock] = new List<SecurityTag>();
                }

                RecommendSecuritiesRisePercent[stock].Add(ctb);

                count++;
            }

            grp.AddChild(stock_gd, Dock.Top);
            // The block is stored on the tag so that Button_Checked can recover it from the
            // sender.
            btn.Tag = block;
            btn.Checked += Button_Checked;
            btn.Margin = new Thickness(8, 0, 12, 8);
            btn.Content = grp;
            btn.HorizontalAlignment = HorizontalAlignment.Stretch;
            return btn;
        }

        /// <summary>
        /// Shows a card's securities in the result page. It runs as async void from the Checked
        /// event, and LoadSecurities is started without being awaited.
        /// </summary>
        private async void Button_Checked(Object sender, RoutedEventArgs e)
        {
            // Navigation items are unchecked first, so only the card appears selected. The other
            // two pages are then hidden.
            Navigations.UnCheckAll();
            V3Grid.Visibility = Visibility.Collapsed;
            CelebrityPage.Visibility = Visibility.Collapsed;
            V2ResultPage.Visibility = Visibility.Visible;
            var btn = sender as WeldalioTag;
            var block = btn.Tag as RecommendBlockData;

            // 重置列
            V2ResultPage.V2Grid.Reset(SecurityGridWenCaiType.iWencai);

            // The result page is reset to this block before any loading starts, so it shows the
            // new card at once.
            V2ResultPage.Reset(block);

            _ = LoadSecurities(block);

            // The card's position in Tags is sent together with the action id.
            WeldalioBratenor.Current.SendActionInPage(25049, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), $@"list{Tags.IndexOf(btn)}", "智能分组");
        }

        /// <summary>
        /// Takes a percentage in percent units, for example 1.5 for 1.5 percent. NaN shows "--" in
        /// the unchanged color.
        /// </summary>
        private void RenderZdf(double percentage, TextBlock tb_zdf)
        {
            if (double.IsNaN(percentage))
            {
                tb_zdf.Text = "--";
                tb_zdf.SetForegroundKey(BrushKeys.DataUnchanged);
                return;
            }

            // Dividing by 100 offsets the multiplication by 100 in the "P" format. 1.5 becomes
            // 0.015, which formats as "+1.50 %" or similar, depending on the current culture.
            percentage = percentage / 100;
            tb_zdf.Text = (percentage > 0) ? "+" + percentage.ToString("P") : percentage.ToString("P");

            // A value within one millionth of zero after scaling counts as unchanged. It gets the
            // unchanged color, not the fall color.
            if (percentage > -0.000001 && percentage < 0.000001)
            {
                tb_zdf.SetForegroundKey(BrushKeys.DataUnchanged);
                return;
            }

            if (percentage > 0)
            {
                tb_zdf.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                tb_zdf.SetForegroundKey(BrushKeys.DataFall);
            }
        }

        /// <summary>
        /// Waits for the card's stored lookup and then fills the grid with the card's securities
        /// and columns. The grid's loading state shows meanwhile.
        /// </summary>
        private async Task LoadSecurities(RecommendBlockData block)
        {
            V2ResultPage.V2Grid.Loading();
            var noRequest = false;

            switch (block.StrategyType)
            {
                case StrategyType.TodayChance:
                case StrategyType.ZCXChance:
                    // Each card type looks in its own task dictionary by block key. The task is
                    // awaited only when Awaitable reports true; otherwise the grid uses whatever
                    // is already on the block.
                    if (RequestChanceListTasks.TryGetValue(block.Key, out var chancetask))
                    {
                        if (chancetask.Awaitable())
                            await chancetask;
                    }
                    else
                    {
                        // No stored task exists after StopDataFeed cleared the dictionaries or
                        // before the follow-up lookups started. The grid then shows no result.
                        noRequest = true;
                    }

                    break;

                case StrategyType.Shape:
                    if (RequestShapeListTasks.TryGetValue(block.Key, out var shapetask))
                    {
                        if (shapetask.Awaitable())
                            await shapetask;
                    }
                    else
                    {
                        noRequest = true;
                    }

                    break;

                case StrategyType.Clk:
                    if (RequestClkListTasks.TryGetValue(block.Key, out var clktask))
                    {
                        if (clktask.Awaitable())
                            await clktask;
                    }
                    else
                    {
                        noRequest = true;
                    }

                    break;

                // Any other strategy type throws. That includes types a card could carry without
                // being handled here.
                default: throw new Exception("");
            }

            if (noRequest)
            {
                V2ResultPage.V2Grid.NoResult();
                return;
            }

            var securities = block.Securities;

            // HeaderDefines is set by GetWenCaiSecurities or GetShapeSecurities once their column
            // request finishes.
            V2ResultPage.V2Grid.ResetBoard(GridBoardTypes.Level2Ranking, block.HeaderDefines.ToArray());

            V2ResultPage.V2Grid.ResetSecurities(securities);
        }
        #region 抽象类

        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get => true;
            set { }
        }

        #endregion

        private void Init()
        {
            // All three result pages share one grid cell. Every navigation handler and
            // Button_Checked shows exactly one of them by switching Visibility.
            Grid l_grid = new Grid();
            V2ResultPage = new V2ResultPage { BorderThickness = new Thickness(0) };
            V3Grid.BorderThickness = new Thickness(0);
            l_grid.Children.Add(V2ResultPage);
            l_grid.Children.Add(V3Grid);
            l_grid.Children.Add(CelebrityPage);

            // Five fixed entries. Each Checked handler switches the right pane to its page and
            // unchecks all cards.
            Navigations = new Navigations { Interval = 6, Global = new Thickness(8, 12, 8, 12), FontsizeKey = FontKeys.Smaller };
            var limitup = new GeneralNav(new Navigation { ID = NavigationKey.LimitUp, Title = "涨停股票", SvgKey = DrawingGroupKeys.Limitup });
            var limitdown = new GeneralNav(new Navigation { ID = NavigationKey.LimitDown, Title = "跌停股票", SvgKey = DrawingGroupKeys.Limitdown });
            var negative = new GeneralNav(new Navigation { ID = NavigationKey.Negative, Title = "利空股票", SvgKey = DrawingGroupKeys.Negevite });
            var resumption = new GeneralNav(new Navigation { ID = NavigationKey.Resumption, Title = "今日复牌", SvgKey = DrawingGroupKeys.ComeBack });
            celebrity = new GeneralNav(new Navigation { ID = NavigationKey.Celebrity, Title = "名人选股", SvgKey = DrawingGroupKeys.Celebrity });

            Navigations.Items.Add(limitup);
            Navigations.Items.Add(limitdown);
            Navigations.Items.Add(negative);
            Navigations.Items.Add(resumption);
            Navigations.Items.Add(celebrity);

            limitup.Checked += LimitUp_NavigateTo;
            limitdown.Checked += LimitDown_NavigateTo;
            negative.Checked += Negative_NavigateTo;
            resumption.Checked += Resumption_NavigateTo;
            celebrity.Checked += Celebrity_NavigateTo;

            RecursiveLayouter x = new RecursiveLayouter();
            // The left column is a fixed 287 pixels and the right column takes the remaining
            // width.
            x.DivideToChilds(Dock.Left, new GridLength(287, GridUnitType.Pixel), new GridLength(100, GridUnitType.Star), 0, 0);

            Grid left_grid = new Grid();
            x.ChildCell_0.SetContent(left_grid);
            x.ChildCell_1.SetContent(l_grid);

            // left_z0 holds the navigation and the cards, and left_z1 holds the label editor.
            // SwitchBlock toggles between them.
            left_z0 = new DockPanel();
            left_z1 = MakeImages();
            left_z1.Visibility = Visibility.Collapsed;

            left_grid.Children.Add(left_z0);
            left_grid.Children.Add(left_z1);

            left_z0.AddChild(Navigations, Dock.Top);

            TabControl tc = new TabControl { BorderThickness = ThickNessHelper.zero };
            DockPanel header = new DockPanel();
            left_z0.AddChild(UiExtension.MakeSeparator(), Dock.Top);
            left_z0.AddChild(header, Dock.Top);
            left_z0.AddChild(UiExtension.MakeSeparator(), Dock.Top);
            left_z0.AddChild(tc, Dock.Top);

            Label recommendlb = new Label
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(0, 2, 0, 2),
            };
            recommendlb.SetContentKey("KycChooseWidget.GuessLike");
            recommendlb.SetFontSizeKey(FontKeys.Smaller);
            recommendlb.SetForegroundKey(BrushKeys.C4);

            header.Children.Add(recommendlb);

            // A single tab whose header is hidden below. The tab control only serves as a
            // container here.
            var habit = new TabItem { Header = "" };
            DockPanel dpp = new DockPanel();

            sv.Content = dp_recommandStrategy;
            // When the card list becomes visible after labels were edited, the recommendations are
            // requested again.
            dp_recommandStrategy.IsVisibleChanged += Dp_recommandStrategy_IsVisibleChanged;
            // The loading wrapper shows the card scroll area, a spinner, or its empty-result text,
            // depending on Loading and Show.
            leftLoading = new LoadingWrapper(sv, @"暂无推荐结果!", true);
            leftLoading.SetBackgroundKey(BrushKeys.F1);
            dpp.AddChild(MakeTitle(), Dock.Top);
            dpp.AddChild(UiExtension.MakeSeparator(), Dock.Top);
            dpp.AddChild(lb_recommandTip, Dock.Top);
            lb_recommandTip.SetForegroundKey(BrushKeys.C2);
            lb_recommandTip.SetBackgroundKey(BrushKeys.T2);
            dpp.AddChild(leftLoading, Dock.Top);

            habit.SetFontSizeKey(FontKeys.Smaller);
            habit.Content = dpp;
            tc.Items.Add(habit);
            tc.SelectedIndex = 0;

            tc.HideHeader();
            tc.SetBackgroundKey(BrushKeys.Transparent);

            Child = x;

            // The ten-minute timer calls Request on a thread-pool thread. That is why Request and
            // the methods it calls check IsUi.
            global_timer.Elapsed += Global_timer_Elapsed;

            // This runs inside the constructor. The actual selection is deferred, see below.
            KycChooseWidget_Loaded();
        }

        /// <summary>
        /// The await yields first, so the celebrity entry is checked after the constructor has
        /// returned. Its Checked handler then makes the celebrity page the default view.
        /// </summary>
        private async void KycChooseWidget_Loaded()
        {
            await Task.Yield();
            celebrity.IsChecked = true;
        }

        private async void Dp_recommandStrategy_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The flag is cleared before awaiting, so a second visibility change during the
            // request does not start another one.
            if (isLabelModified && (bool)e.NewValue)
            {
                isLabelModified = false;
                await Request();
            }
        }

        /// <summary>
        /// The next four handlers share one pattern: uncheck the cards, choose a page and grid
        /// mode, reset it, and send an action record.
        /// </summary>
        private void Resumption_NavigateTo()
        {
            UnCheckAllRecommends();
            V3Grid.Visibility = Visibility.Collapsed;
            V2ResultPage.V2Grid.Reset(SecurityGridWenCaiType.MultitrayStockPool);
            CelebrityPage.Visibility = Visibility.Collapsed;
            V2ResultPage.Visibility = Visibility.Visible;

            // RecommendBlockData.Bad tells the result page that no card drives it.
            V2ResultPage.Reset(RecommendBlockData.Bad);

            WeldalioBratenor.Current.SendActionInPage(25150, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), "今日复牌", "智能分组");
        }

        private void Negative_NavigateTo()
        {
            UnCheckAllRecommends();
            V3Grid.Visibility = Visibility.Collapsed;
            V2ResultPage.V2Grid.Reset(SecurityGridWenCaiType.StockPool);
            CelebrityPage.Visibility = Visibility.Collapsed;
            V2ResultPage.Visibility = Visibility.Visible;

            V2ResultPage.Reset(RecommendBlockData.Bad);

            WeldalioBratenor.Current.SendActionInPage(25151, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), "利空股票", "智能分组");
        }

        private void LimitUp_NavigateTo()
        {
            UnCheckAllRecommends();
            // The limit-up view fills both V3Grid slots with these two types.
            V3Grid.Reset(SecurityGridV3Type.Limitup, SecurityGridV3Type.FriedBorad);
            CelebrityPage.Visibility = Visibility.Collapsed;
            V2ResultPage.Visibility = Visibility.Collapsed;
            V3Grid.Visibility = Visibility.Visible;

            WeldalioBratenor.Current.SendActionInPage(25152, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), "涨停股票", "智能分组");
        }

        private void LimitDown_NavigateTo()
        {
            UnCheckAllRecommends();
            // The limit-down view fills the two V3Grid slots with its own pair of types.
            V3Grid.Reset(SecurityGridV3Type.LimitDown, SecurityGridV3Type.Rocker);
            CelebrityPage.Visibility = Visibility.Collapsed;
            V2ResultPage.Visibility = Visibility.Collapsed;
            V3Grid.Visibility = Visibility.Visible;

            WeldalioBratenor.Current.SendActionInPage(25153, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), "跌停股票", "智能分组");
        }

        private void Celebrity_NavigateTo()
        {
            UnCheckAllRecommends();
            // The celebrity page needs no reset. It is shown as it is and the other two pages are
            // hidden.
            CelebrityPage.Visibility = Visibility.Visible;
            V2ResultPage.Visibility = Visibility.Collapsed;
            V3Grid.Visibility = Visibility.Collapsed;

            WeldalioBratenor.Current.SendActionInPage(25154, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), "名人选股", "智能分组");
        }

        /// <summary>
        /// Fires every ten minutes while the feed runs. Overlapping runs are stopped by the lock
        /// check inside Request.
        /// </summary>
        private async void Global_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            await Request();
        }

        /// <summary>
        /// The order of steps matters. Follow-up lookups start before painting so that a quick card
        /// click finds its task. Quote work runs after painting because RePaintRecommends rebuilds
        /// the security-to-tag map that RequestRealtime fills.
        /// </summary>
        private async Task Request()
        {
            if (global_locker.IsIn())
            {
                return;
            }

            //发起画像的获取
            await GetStrategy();
            // DealWithData returns DealedData.Bad when every list is bad or empty.
            LastDealed = DealWithData();

            if (IsUi)
            {
                // The tip reports how many cards were produced, counting every group in All.
                lb_recommandTip.Content = $@"已为您推荐{LastDealed.All.Count}条策略";
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => { lb_recommandTip.Content = $@"已为您推荐{LastDealed.All.Count}条策略"; }));
            }

            // Lookups start immediately and run while RenderAll paints the cards.
            StartFollowUpSecuritiesTask(LastDealed);

            // On a thread-pool thread this awaits the Dispatcher operation, so the cards exist
            // before the spinner is hidden.
            await RenderAll(LastDealed);

            if (IsUi)
            {
                leftLoading.Show();
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => { leftLoading.Show(); }));
            }

            // 进行后续的更新
            StartFollowUpExtraData(LastDealed);

            // After the first pass, the spinner is no longer shown, and StartDataFeed takes the
            // path that reuses LastDealed.
            isFirstLoad = false;

            global_locker.Reset();
            // The tip is shown without waiting, so Request returns before it disappears.
            _ = ShowTip();
        }

        /// <summary>
        /// Scrolls the cards to the top and shows the recommendation count for 2.3 seconds, on the
        /// UI thread.
        /// </summary>
        private async Task ShowTip()
        {
            if (IsUi)
            {
                sv.ScrollToTop();
                lb_recommandTip.Visibility = Visibility.Visible;
                await Task.Delay(TimeSpan.FromSeconds(2.3));
                lb_recommandTip.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The async lambda lets the delay run on the Dispatcher without blocking it.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(async () =>
                {
                    sv.ScrollToTop();
                    lb_recommandTip.Visibility = Visibility.Visible;
                    await Task.Delay(TimeSpan.FromSeconds(2.3));
                    lb_recommandTip.Visibility = Visibility.Collapsed;
                }));
            }
        }

        /// <summary>
        /// Builds the label editor pane: a clickable heading that switches back via SwitchBlock,
        /// above the Images editor.
        /// </summary>
        private UserControl MakeImages()
        {
            UserControl ret = new UserControl();

            var dp = new DockPanel();
            ret.Content = dp;
            var editImage = new TextBlock { };
            editImage.set_ui_text("KycChooseWidget.EditImage");
            editImage.MouseLeftButtonDown += SwitchBlock;
            dp.AddChild(editImage, Dock.Top);
            dp.AddChild(UiExtension.MakeSeparator(), Dock.Top);
            dp.AddChild(Images, Dock.Top);

            return ret;
        }

        /// <summary>
        /// Builds the greeting row. The edit icon on the right both toggles the editor and sends an
        /// action record.
        /// </summary>
        private DockPanel MakeTitle()
        {
            DockPanel dp = new DockPanel();
            tb_youMayLikeTitle.Text = !NewProtocol.CurrentToken.IsGuest ? "Hi，" + NewProtocol.UserName : "Hi";
            dp.AddChild(icon_edit, Dock.Right);
            dp.AddChild(tb_youMayLikeTitle, Dock.Left);
            dp.AddChild(dp_labelChosen, Dock.Left);
            icon_edit.MouseLeftButtonDown += SwitchBlock;
            icon_edit.MouseLeftButtonDown += IconEditBratenorInvoke;
            dp.Margin = new Thickness(8, 4, 4, 4);
            // It is subscribed once here, because MakeTitle is called only from Init.
            Images.PushLabel += Images_PushLabel;

            return dp;
        }
        private void IconEditBratenorInvoke(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionInPage(25162, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), "编辑形象", "智能分组");
        }

        /// <summary>
        /// Keeps the chips in dp_labelChosen in step with the editor. Non-empty string data adds a
        /// chip or replaces the chip of the same group, and any other data removes that group's
        /// chip.
        /// </summary>
        private void Images_PushLabel(RuleGroupData tag, object data)
        {
            isLabelModified = true;

            // Changing the operate-style label also changes the style that the next GetStrategy
            // sends, without asking the server again.
            if (tag.Id == "C000042")
            {
                currentOperateStyle = tag.CurrentKey;
            }

            // 说明是增加的那些（增加的那些字符传过来的只有string）
            if (data is string s && !string.IsNullOrEmpty(s))
            {
                bool hasDone = false;

                // Matching is by RuleGroupData Id stored in the chip's Tag. Every chip with that
                // Id gets the new text.
                foreach (FrameworkElement fe in dp_labelChosen.Children)
                {
                    // 有相同的实体的，直接替换
                    if (fe is Hevoborder c)
                    {
                        if (c.Tag is RuleGroupData rgd)
                        {
                            if (rgd.Id == tag.Id)
                            {
                                c.Text = s;
                                hasDone = true;
                            }
                        }
                    }
                }

                // 如果没有相同的实例
                if (!hasDone)
                {
                    // 做label
                    var lb = new Hevoborder(VerticalAlignment.Center)
                    {
                        Height = 21,
                        Text = s
                    };
                    // The group is stored on the new chip, so later pushes for the same group find
                    // it and replace its text.
                    lb.Tag = tag;
                    lb.Padding = new Thickness(4, 0, 4, 0);
                    dp_labelChosen.AddChild(lb);
                }
            }
            else
            {
                // count ends at the index of the first chip of this group, counting every child on
                // the way. If no chip matches, it equals Children.Count and nothing is removed.
                int count = 0;

                foreach (FrameworkElement fe in dp_labelChosen.Children)
                {
                    if (fe is Hevoborder c)
                    {
                        if (c.Tag is RuleGroupData rgd)
                        {
                            if (rgd.Id == tag.Id)
                            {
                                break;
                            }
                        }
                    }

                    count++;
                }

                if (count < dp_labelChosen.Children.Count)
                {
                    dp_labelChosen.Children.RemoveAt(count);
                }
            }
        }

        /// <summary>
        /// Toggles between the card list and the label editor. Guests who do not have the
        /// local-logic config are sent to login instead.
        /// </summary>
        private async void SwitchBlock(object sender, MouseButtonEventArgs e)
        {
            // 没有开户就跳转
            if (!Helpers.GetSpecialConfig(Functions.KycChooseWidgetLocalLogic) && IsGuest)
            {
                Helpers.now_login();
                return;
            }

            // Before the editor is opened, the label load is awaited, so the editor shows the
            // loaded selection.
            if (left_z0.IsVisible)
            {
                if (GetAllLabelTask != null && GetAllLabelTask.Awaitable())
                {
                    await GetAllLabelTask;
                }
            }

            // Each pane flips from its own current visibility, so the two stay opposite as long as
            // they started that way.
            left_z0.Visibility = left_z0.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            left_z1.Visibility = left_z1.IsVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Starts one lookup per card and stores its task by block key, so LoadSecurities can await
        /// it. Exceptions thrown while starting are only logged.
        /// </summary>
        private void StartFollowUpSecuritiesTask(DealedData data)
        {
            try
            {
                // Old tasks and shared counters are reset before a new batch starts. Stale keys
                // would otherwise hand LoadSecurities results from the previous set.
                RequestShapeListTasks.Clear();
                RequestChanceListTasks.Clear();
                RequestClkListTasks.Clear();
                Singleton<GlobalId>.GetInstance().Reset();
                Singleton<GlobalRequestSequence>.GetInstance().Reset();
                // The calculator timer is reset together with the task dictionaries, because a new
                // set of calculators is about to be created.
                KycTimers.Reset(KycTimerType.Calculator);

                foreach (var item in data.Chance)
                {
                    var key = item.Key;

                    // For chance and clk cards the first card with a given key wins. Later cards
                    // with that key start no lookup and reuse the first task.
                    if (!RequestChanceListTasks.ContainsKey(key))
                    {
                        RequestChanceListTasks[key] = GetWenCaiSecurities(item, item.RequestParam);
                    }
                }

                foreach (var item in data.Shape)
                {
                    var key = item.Key;
                    // Shape cards overwrite by key instead. Cards with int.MinValue as StrategyID
                    // use a text query, and the others use the shape endpoint.
                    RequestShapeListTasks[key] = item.StrategyID == Int32.MinValue ? GetWenCaiSecurities(item, item.RequestParam) : GetShapeSecurities(item);
                }

                foreach (var item in data.Clk)
                {
                    var key = item.Key;

                    if (!RequestClkListTasks.ContainsKey(key))
                    {
                        RequestClkListTasks[key] = GetWenCaiSecurities(item, item.RequestParam);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Info("【kyc 后续线程挂了】：" + e.Message);
            }
        }

        // 补全第一屏的额外信息
        private async Task StartFollowUpExtraData(DealedData data)
        {
            // Keeps the unfiltered list, to which index securities are added below. The
            // subscription list is then built from it after bad and duplicate entries are removed.
            List<Security> re = new List<Security>(data.RecommendSecurities);

            // 读取所有的股票，末尾是今日机会
            data.RecommendSecurities = data.RecommendSecurities.Where(it => !Security.IsNullOrBad(it)).Distinct().ToList();

            // 请求推送
            List<Security> requestSecurities = new List<Security>(data.RecommendSecurities);

            // 把今日机会的，今日机会的涨跌幅也请求了吧
            int index = 0;
            // The map is rebuilt from scratch, so cards from an earlier request no longer receive
            // index percentages.
            IndexRisePercent.Clear();

            // Index lookups run one after another. Each chance card is resolved before the next,
            // and the realtime request below waits for all of them.
            foreach (var item in data.PureChance)
            {
                var security = await GetTodayChanceZDF(item);

                // A card with an index is added to that index's list, so index quotes set its Zdf.
                // A card without one starts its own calculator instead.
                if (!Security.IsNullOrBad(security))
                {
                    item.MappingJalsavanIndexSecurity = security;
                    re.Add(security);

                    requestSecurities.Add(security);

                    if (!IndexRisePercent.ContainsKey(security))
                    {
                        IndexRisePercent[security] = new List<RecommendBlockData>();
                    }

                    IndexRisePercent[security].Add(item);
                }
                else
                {
                    // 如果是流量股，这个表格是本地填充，空转下没什么问题
                    item.Calculator?.Init();
                }

                index++;
            }

            // 发送请求
            await RequestRealtime(requestSecurities);

            // 推送数据
            var dawind = re.Where(it => !Security.IsNullOrBad(it)).Distinct().ToList();

            // 订阅股票的数据
            DoSubScribe(dawind);
        }

        /// <summary>
        /// Splits the three server lists into the card groups. It fills two today-chance slots and
        /// one mid-long slot, then at least two shape slots, and puts up to 15 remaining general
        /// strategies into clk.
        /// </summary>
        private DealedData DealWithData()
        {
            // All three lists bad, or all three empty, give DealedData.Bad. One non-empty list is
            // enough to build cards.
            if (TodayChanceList.IsBad && ShapeList.IsBad && GeneralList.IsBad)
            {
                return DealedData.Bad;
            }

            if ((!TodayChanceList.Value.Any()) && (!ShapeList.Value.Any()) && (!GeneralList.Value.Any()))
            {
                return DealedData.Bad;
            }

            DealedData dd = new DealedData();
            dd.RecommendSecurities = new List<Security>();

            dd.All = new List<RecommendBlockData>();

            // 没有补位之前的
            dd.PureChance = new List<RecommendBlockData>();

            // AsOrdered keeps the server order through the parallel projection, so Take picks the
            // first items as sent.
            List<RecommendBlockData> wordChance = TodayChanceList.Value
                                                           .AsParallel().AsOrdered()
                                                           .Where(it => it.Type == "jrjh")
                                                           .Select(it => MakePureChanceRecommendBlock(StrategyType.TodayChance, it))
                                                           .ToList()
                                                           ;
            // For example, with one jrjh item and two zcxjh items, Chance starts as [j1], and the
            // top-up below adds z1.
            dd.Chance = wordChance.Take(todayChanceNum).ToList();

            var zczWordChance = TodayChanceList.Value
                                               .AsParallel().AsOrdered()
                                               .Where(it => it.Type == "zcxjh")
                                               .Select(it => MakePureChanceRecommendBlock(StrategyType.ZCXChance, it))
                                               .ToList()
                                               ;

            int extraWordChanceTotal = 0;

            // 仅为补充今日机会
            if (dd.Chance.Count < todayChanceNum)
            {
                // extraWordChanceTotal records how many mid-long items were used as today chances.
                // The mid-long slot skips them, so in the example above it gets z2.
                var ext = zczWordChance.Take(todayChanceNum - dd.Chance.Count).ToList();
                extraWordChanceTotal = ext.Count;
                dd.Chance.AddRange(ext);
            }

            // PureChance holds only cards that came straight from today-chance data.
            // GetTodayChanceZDF tries to map each of them to an index.
            dd.PureChance.AddRange(dd.Chance);

            int index = 0;

            // 【今日机会修整】，如果小于1个，那么就用策略块填充，前提是该块的类型是今日机会的
            for (; dd.Chance.Count < todayChanceNum && GeneralList.Value.Count > index; index++)
            {
                // Gaps are padded with general strategies one at a time. index is shared by all
                // later padding loops and by the clk group, so each general strategy is used at
                // most once.
                dd.Chance.AddRange(
                                       GeneralList.Value.Skip(index).Take(1)
                                                  .Select(it => ChangeToBlock(it, StrategyType.TodayChance))
                                  );
            }

            dd.All.AddRange(dd.Chance);

            // 中长线机会是含有今日机会的，最后一个
            List<RecommendBlockData> zczChance = zczWordChance.Skip(extraWordChanceTotal).Take(zcxChanceNum).ToList();

            // When no mid-long item is left, the third today-chance item, if there is one, takes
            // the mid-long slot.
            if (zczChance.Count < 1 && wordChance.Count > todayChanceNum)
            {
                zczChance.AddRange(wordChance.Skip(todayChanceNum).Take(1 - (zczChance.Count)));
            }

            dd.Chance.AddRange(zczChance);
            dd.PureChance.AddRange(zczChance);

            // 【中长线机会修整】
            for (; zczChance.Count < zcxChanceNum && GeneralList.Value.Count > index; index++)
            {
                // When both sources are exhausted, the mid-long slot is padded from the next
                // unused general strategy.
                zczChance.AddRange(
                                       GeneralList.Value.Skip(index).Take(1)
                                                  .Select(it => ChangeToBlock(it, StrategyType.ZCXChance))
                                  );
            }

            dd.Chance.AddRange(zczChance);
            dd.All.AddRange(zczChance);

            foreach (var it in dd.All)
            {
                // Only chance cards are collected here. StartFollowUpExtraData uses their
                // recommended securities for the first quote request and the subscription.
                if (it.RecommendSecurities.Count != 0)
                {
                    dd.RecommendSecurities.AddRange(it.RecommendSecurities);
                }
            }

            // 形态选股
            var shapes = ShapeList.Value
                                               .AsParallel().AsOrdered()
                                               .Select(it => new RecommendBlockData
                                               {
                                                   BlockName = it.Name,
                                                   Chunks = new List<Chunk> { new Chunk { ChunkName = it.Label } },
                                                   Summary = it.Summary,
                                                   StrategyID = it.Id,
                                                   StrategyType = StrategyType.Shape,
                                               })
                                               .ToList()
                ;

            // 【形态选股修整】剩下的填充为策略
            for (; shapes.Count < shapeNum && GeneralList.Value.Count > index; index++)
            {
                // Shape cards padded here come from general strategies. They carry
                // StrategyType.Shape but not the shape's own StrategyID.
                shapes.AddRange(
                                       GeneralList.Value.Skip(index).Take(1)
                                                  .Select(it => ChangeToBlock(it, StrategyType.Shape))
                                  );
            }

            dd.Shape = shapes;
            dd.All.AddRange(shapes);

            // 【三组（机会、形态、策略），剩下的都放到策略条目里面去】
            var generals = new List<RecommendBlockData>();

            // General strategies not used for padding, at most 15 of them, become the clk group at
            // the end of All.
            if (GeneralList.Value.Count > index)
            {
                generals = GeneralList.Value
                                  .Skip(index)
                                  .Take(15)
                                  .AsParallel().AsOrdered()
                                  .Select(it => ChangeToBlock(it, StrategyType.Clk))
                                  .ToList()
                                  ;
                dd.All.AddRange(generals);
            }

            dd.Clk = generals;

            return dd;
        }

        /// <summary>
        /// Builds a card straight from today-chance data. Its Tag joins block name and title with
        /// "//", and its recommended securities come from the server.
        /// </summary>
        private RecommendBlockData MakePureChanceRecommendBlock(StrategyType type, TodayChance it)
        {
            return new RecommendBlockData
            {
                StrategyType = type,
                BlockName = it.BlockName,
                BlockId = it.BlockId,
                Tag = $@"{it.BlockName}//{it.Title}",

                // 暂时不会用到，但避免空指针
                Chunks = new List<Chunk>(),
                RecommendSecurities = it.Recommands,
                Summary = it.Summary,
                ExtraData =
                    {
                        ["Url"] = it.Url,
                        ["Summary"] = it.Summary,
                    }
            };
        }

        private async Task RenderAll(DealedData data)
        {
            // Repaints directly on the UI thread. Otherwise it awaits the Dispatcher operation, so
            // callers resume only after the cards exist.
            if (IsUi)
            {
                RePaintRecommends(data.All);
            }
            else
            {
                await Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => { RePaintRecommends(data.All); }));
            }
        }

        /// <summary>
        /// Runs StopDataFeed first, so it can be called repeatedly without leaving timers,
        /// subscriptions or lookups running twice.
        /// </summary>
        public override async void StartDataFeed()
        {
            StopDataFeed();

            // 计时逻辑重新走一遍
            KycTimers.IsTimesEnabled = true;
            KycTimers.StartTimer(KycTimerType.SecurityList);
            // The attr list is every key of ImageData.LabelMapping joined with commas, so the
            // editor receives all labels in one request.
            string attrs = string.Join(",", ImageData.LabelMapping.Select(it => it.Key));
            // The label source is chosen by config: the local cache file or the server. Either way
            // the task also fills Images.
            GetAllLabelTask = Helpers.GetSpecialConfig(Functions.KycChooseWidgetLocalLogic) ? GetLocalCacheLabelsAsync() : GetLabel(true, attrs);
            global_timer.Start();

            if (isFirstLoad)
            {
                // The first load does the full Request, including the spinner and the server call.
                await Request();
            }
            else if (LastDealed != null && !LastDealed.IsBad && this.IsVisible)
            {
                // 这里有数据
                // 任务传过去
                StartFollowUpSecuritiesTask(LastDealed);

                // 更新涨跌幅
                StartFollowUpExtraData(LastDealed);
                // The calculator timer is started again here, because StopDataFeed stopped it.
                KycTimers.StartTimer(KycTimerType.Calculator);
            }
        }

        public override void StopDataFeed()
        {
            // Dropping the task means SwitchBlock will not wait on a label load from an earlier
            // feed.
            GetAllLabelTask = null;
            RealtimePushSecuritiesJobs.Stop();
            RealtimePushSecuritiesJobs.Clear();
            IndexRisePercent.Clear();

            global_timer.Stop();

            // With the task dictionaries cleared, clicking a card before the next feed starts
            // shows no result.
            RequestShapeListTasks.Clear();
            RequestChanceListTasks.Clear();
            RequestClkListTasks.Clear();
            KycTimers.StopTimer(KycTimerType.Calculator);
            KycTimers.StopTimer(KycTimerType.SecurityList);
            // Both timer kinds are stopped before the global flag is turned off, and StartDataFeed
            // turns the flag on before starting them.
            KycTimers.IsTimesEnabled = false;
        }

        /// <summary>
        /// Market changes do not affect this widget.
        /// </summary>
        public override void MarketChanged(string market) { }

        /// <summary>
        /// 处理wencai查询结果
        /// </summary>
        /// <param name="data"></param>
        private List<IDDtos> HandleWencaiQuryResult(string data)
        {
            List<IwencaiField> field_results = new List<IwencaiField>();

            //添加来自问财查询到的字段到要展示的第二属性进来
            List<IDDtos> defs = list_head_scheme_manager.instance.GetItemsSystemDefs(GridBoardTypes.Iwencai);

            // Without system column definitions, no columns are returned, and the grid is reset
            // with an empty header set.
            if (defs == null || defs.Count <= 0)
            {
                return new List<IDDtos>();
            }

            // Only definitions without a related object are kept. Related objects mark fields
            // added from a query reply.
            defs = defs.Where(def => def.RelatedObj == null).ToList();

            int latest_index = 0;

            // latest_index ends at the position of the latest-price column. If there is no such
            // column, it is moved to the last column below, so the fields are appended.
            foreach (IDDtos def in defs)
            {
                if (def.RealID == QuoteFields.latest.FieldID)
                {
                    break;
                }

                latest_index++;
            }

            if (latest_index == defs.Count)
            {
                latest_index = defs.Count - 1;
            }

            try
            {
                // Each reply field is inserted right after the previous one, starting after the
                // latest-price column. For example, [code,name,latest,vol] with fields a and b
                // becomes [code,name,latest,a,b,vol].
                Helpers.GetWencaiReplyV1(data).ForEach(def =>
                {
                    defs.Insert(++latest_index, def);
                    field_results.Add(def.RelatedObj as IwencaiField);
                });
            }
            catch (Exception)
            {
            }

            return defs;
        }

        /// <summary>
        /// Copies a quote row onto every tag showing one security. Name and rise percentage are
        /// each applied only when the row carries them.
        /// </summary>
        internal static void bpg(List<SecurityTag> list, Dictionary<Field, object> item)
        {
            if (item.TryGetValue(QuoteFields.security_name, out var name))
                foreach (var tb in list)
                {
                    tb.SetSecurityName(name.ValueAsString());
                }

            if (item.TryGetValue(QuoteFields.rise_percentage, out var per))
                foreach (var tb in list)
                {
                    tb.SetData(QuoteFields.rise_percentage, per.ValueAsDouble(), item);
                }
        }
    }
}
