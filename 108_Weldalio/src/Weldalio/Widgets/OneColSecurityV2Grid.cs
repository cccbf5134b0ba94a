/*
 * Shows one security grid in a one-cell Grid and fills it according to a SecurityGridWenCaiType.
 * Render builds the inner grid widget, its LoadingWrapper and a titled ModuleBlock on the first
 * call, and changes the title, empty-result text and board type when the requested type differs
 * from Type. The private Reset fetches securities for the two pool types, through an HTTP JSON
 * feed or a Wencai query, and hands them to the inner widget as its block and local securities.
 * The iWencai type is filled from outside through ResetSecurities. A KycTimers timer reruns the
 * refresh on the dispatcher while the widget is visible.
 */
namespace Weldalio.Widgets
{
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Weldalio.Context;
    using Weldalio.Core;
    using Weldalio.DataModel.Business;
    using Weldalio.Resource.Cursors;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Table.BaseModel;
    using Weldalio.UI.Controls;
    using Timer = System.Timers.Timer;
    using IBlockSettable = Weldalio.Context.IBlockSettable;

    public class OneColSecurityV2Grid: Weldalio.Sdk.ModuleModel.Widget, GridResultSettable
    {
        private Timer Timer;
        private SecurityGridWenCaiType Type;
        private Weldalio.Sdk.ModuleModel.Widget Widget;
        private Weldalio.UI.Controls.ModuleBlock v2;
        private LoadingWrapper LoadingWrapper;

        public OneColSecurityV2Grid(System.TimeSpan timer)
            : this()
        {
            // The timer is obtained from KycTimers by interval and the SecurityList kind; this
            // widget only subscribes to Elapsed and starts or stops it.
            Timer = KycTimers.AddOrGetTimer(new TimerKey(timer, KycTimerType.SecurityList));
            Timer.Elapsed += Timer_Elapsed;
        }

        /// <summary>
        /// Always reports false, and the setter discards any value.
        /// </summary>
        public override bool isLogicSealMember { get => false; set { } }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A System.Timers.Timer raises Elapsed off the UI thread, so the refresh is queued on
            // the dispatcher. The timer is stopped before the awaited request so ticks cannot
            // overlap, and is restarted only while the widget is visible.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(async () =>
            {
                Timer.Stop();
                await Reset(is_first, Type);
                if (IsVisible)
                {
                    Timer.Start();
                }
            }));
        }

        /// <summary>
        /// Title text for the ModuleBlock per type. A type missing here, such as None, gets a null
        /// title from TryGetValue in Render.
        /// </summary>
        private readonly Dictionary<SecurityGridWenCaiType, string> HeaderMapping = new()
        {
            { SecurityGridWenCaiType.StockPool, "利空股票池，基于星图人工智能技术自动筛选最近有利空的股票。仅供参考，不构成投资建议" },
            { SecurityGridWenCaiType.MultitrayStockPool, "利用人工智能技术分析公告，自动筛选出近日复牌的股票" },
            { SecurityGridWenCaiType.iWencai, "数据来源互联网，本页面内容概不构成任何投资建议，投资者需独立判断、自控风险" },
        };

        /// <summary>
        /// Only iWencai has its own empty-result text; every other type falls back to the default
        /// text in Render.
        /// </summary>
        private readonly Dictionary<SecurityGridWenCaiType, string> NoResultMapping = new()
        {
            { SecurityGridWenCaiType.iWencai, "暂无相关选股结果!" },
        };

        /// <summary>
        /// The block's name becomes the inner widget's Name, and the block itself is assigned once
        /// results arrive.
        /// </summary>
        private readonly Dictionary<SecurityGridWenCaiType, Weldalio.Core.Block> BlockMapping = new()
        {
            { SecurityGridWenCaiType.StockPool, new Core.Block(Blocks.stock_pool.id, "利空股票池") },
            { SecurityGridWenCaiType.MultitrayStockPool, new Core.Block(Blocks.MultitrayStock_pool.id, "今日复牌股票池") },
            { SecurityGridWenCaiType.iWencai, new Core.Block(Blocks.local_securities.id, "智能分组") },
        };

        /// <summary>
        /// Board types injected when the type changes; iWencai has no entry, so its board layout is
        /// left untouched.
        /// </summary>
        private readonly Dictionary<SecurityGridWenCaiType, GridBoardTypes> BoardTypeMapping = new()
        {
            { SecurityGridWenCaiType.StockPool, GridBoardTypes.negative_stock_pool_type },
            { SecurityGridWenCaiType.MultitrayStockPool, GridBoardTypes.multitray_stock_pool_type },
        };

        /// <summary>
        /// Types whose data is supplied from outside; Request returns an empty list for them
        /// without any network call.
        /// </summary>
        private readonly Dictionary<SecurityGridWenCaiType, int> OutData = new()
        {
            { SecurityGridWenCaiType.iWencai, 1 },
        };

        private readonly Grid Grid = new Grid();

        /// <summary>
        /// Type starts as None so that the first real type differs from it and Render applies its
        /// title, empty text and board.
        /// </summary>
        public OneColSecurityV2Grid()
            : base(null)
        {
            Type = SecurityGridWenCaiType.None;
            Child = Grid;
        }

        /// <summary>
        /// True until the first Render, which then builds the inner widget once and reuses it
        /// afterwards.
        /// </summary>
        private bool is_first = true;
        /// <summary>
        /// The loading indicator is shown only on the first fetch; later timer refreshes keep the
        /// current rows until the new result replaces them.
        /// </summary>
        private bool is_first_loading = true;
        /// <summary>
        /// Stops the timer, refreshes the current Type, and restarts the timer only if visible.
        /// </summary>
        public override async void StartDataFeed()
        {
            Timer?.Stop();
            await Reset(is_first, Type);
            if (IsVisible)
            {
                Timer?.Start();
            }

            is_first = false;
        }

        public override void StopDataFeed()
        {
            Timer?.Stop();
        }

        /// <summary>
        /// A market change triggers a full refresh only when the widget is on screen.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (IsVisible)
            {
                StartDataFeed();
            }
        }

        /// <summary>
        /// Switches to another type. Render runs before Type is updated, so item != Type holds
        /// inside it and the new title, empty text and board are applied. The block is set to
        /// Blocks.bad and the local securities are cleared so the old rows vanish before the new
        /// fetch. If the widget is hidden, the fetch waits for the next StartDataFeed.
        /// </summary>
        public void Reset(SecurityGridWenCaiType item)
        {
            Render(is_first, item);
            ((IBlockSettable)Widget).Block = Weldalio.DataModel.Business.Blocks.bad;
            ((ILocalSecuritiesSettable)Widget).local_securities = null;
            if (item != Type)
            {
                Type = item;
            }
            if (IsVisible)
            {
                StartDataFeed();
            }
        }

        /// <summary>
        /// Refreshes data for one type. It names the widget from BlockMapping, fetches, and then
        /// either shows the rows or shows the empty-result state.
        /// </summary>
        private async Task Reset(bool @new, SecurityGridWenCaiType item)
        {
            Render(@new, item);
            bool isContains = false;
            if (BlockMapping.TryGetValue(item,out var block))
            {
                Widget.Name = block.name;
                isContains = true;
            }
            // iWencai rows arrive through ResetSecurities, so only the name is set here.
            if (item == SecurityGridWenCaiType.iWencai) return;     //转到外部组装数据

            if (is_first_loading)
            {
                LoadingWrapper.Loading();
                is_first_loading = false;
            }
            var securities = await Request(item);
            // Drops a stale result. For example, if a StockPool request is in flight and
            // Reset(MultitrayStockPool) changes Type, the StockPool list is discarded when it
            // arrives.
            if (item != Type) return;
            // Request always returns a list and never null in this code, so an empty list is the
            // only no-data case.
            if (securities.Count==0)
            {
                LoadingWrapper.NoResult();
            }
            else
            {
                ((IBlockSettable)Widget).Block = isContains ? block : Blocks.local_securities;
                ((ILocalSecuritiesSettable)Widget).local_securities = securities;
                LoadingWrapper.Show();
            }
        }

        public void Loading()
        {
            LoadingWrapper.Loading();
        }

        public void NoResult()
        {
            LoadingWrapper.NoResult();
        }

        /// <summary>
        /// Entry point for iWencai data assembled elsewhere. A null or empty list shows the
        /// empty-result text instead of rows.
        /// </summary>
        public void ResetSecurities(List<Security> securities)
        {
            Render(is_first, SecurityGridWenCaiType.iWencai);
            if (securities==null||securities.Count==0)
            {
                LoadingWrapper.NoResult();
                return;
            }

            ((IBlockSettable)Widget).Block=Weldalio.DataModel.Business.Blocks.local_securities;
            ((ILocalSecuritiesSettable)Widget).local_securities = securities;
            LoadingWrapper.Show();
        }

        /// <summary>
        /// Clears the sorter before injecting the new board type; Render passes null for the column
        /// array.
        /// </summary>
        public void ResetBoard(GridBoardTypes type,IDDtos[] column_array)
        {
            ((IBoardTypeSettable2)Widget).RecoverSorter();
            ((IBoardTypeSettable2)Widget).InjectType(type, column_array);
        }

        private void Render(bool @new, SecurityGridWenCaiType item)
        {
            if (@new)
            {
                // On a fresh build the old children and references are dropped, and the layout is
                // reset to a single cell.
                Grid.Children.Clear();
                LoadingWrapper = null;
                Widget = null;

                Grid.ColumnDefinitions.Clear();
                Grid.RowDefinitions.Clear();

                Grid.AddRows(1);
                Grid.AddColumns(1);

                // The grid widget is wrapped by the LoadingWrapper, which is wrapped by the
                // ModuleBlock that carries the title. Widget and LoadingWrapper keep references
                // for later casts.
                var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
                var lw = new LoadingWrapper(widget, "",true);
                v2 = new Weldalio.UI.Controls.ModuleBlock("", lw);

                widget.CastGroup = WidgetGroups.InLayout;
                Grid.AddElement(v2, 0, 0, 1, 1);
                LoadingWrapper = lw;
                Widget = widget;
                ((IFunctionSettable)Widget).weldalio_func =  Weldalio.Sdk.ModuleModel.weldalio_function.SecurityGrid;
                ((IBoardTypeSettable2)Widget).LoadAllType(Weldalio.Core.QuoteFields.rise_percentage);


            }
            // Only a change of type touches the title, empty text and board, so timer refreshes of
            // the same type leave them as they are.
            if (item != Type)
            {
                HeaderMapping.TryGetValue(item, out var title);
                v2.Title = title;

                if (!NoResultMapping.TryGetValue(item, out var noResultContent)) noResultContent = "未查询到结果";
                LoadingWrapper.SetNoResultContent(noResultContent);

                if (BoardTypeMapping.TryGetValue(item,out var boardType)) ResetBoard(boardType, null);
            }

            is_first = false;
        }

        /// <summary>
        /// Dispatches by type. OutData types and any type without a case return the empty list.
        /// </summary>
        private async Task<List<Security>> Request(SecurityGridWenCaiType item)
        {
            List<Security> securities = new List<Security>();
            if (OutData.ContainsKey(item))
            {
                return securities;
            }
            switch (item)
            {
                case SecurityGridWenCaiType.StockPool:
                    securities = await RequestStockPool(Widget);
                    break;

                case SecurityGridWenCaiType.MultitrayStockPool:
                    securities = await RequestMultitrayStock(Widget);
                    break;

                default:                    
                    break;
            }

            return securities;
        }

        /// <summary>
        /// Parses the pool feed into Poolitem records and Security objects, then attaches
        /// per-security pool fields to PoolWidget. Only parsing sits inside the try, so a missing
        /// property or malformed JSON returns whatever securities were added before the failure.
        /// </summary>
        private async Task<List<Security>> RequestStockPool(Weldalio.Sdk.ModuleModel.Widget PoolWidget)
        {
            List<Security> securities = new List<Security>();
            string test = await Globals.HttpGetStringAsync("http://ai.stockpool.example/transfer/transfer/get?unique=1&allfields=1&level=A", false);
            try
            {
                PoolData pooldata = new PoolData();
                using (JsonDocument jsonDocument = JsonDocument.Parse(test, new JsonDocumentOptions()))
                {
                    JsonElement tmpJson = jsonDocument.RootElement;
                    JsonElement jsonerrorCodeElement = tmpJson.GetProperty("errorcode");
                    string errorcode = jsonerrorCodeElement.ToString();
                    JsonElement stockpoot = tmpJson.GetProperty("result");
                    // errorcode is compared as text. Any other value returns an empty list, which
                    // Reset shows as no result.
                    if (errorcode == "0")
                    {
                        for (int i = 0; i < stockpoot.GetArrayLength(); i++)
                        {
                            JsonElement element = stockpoot[i];
                            string stock = element.GetProperty("stock").ToString();
                            string ctime = element.GetProperty("ctime").ToString();
                            string avoid_reason = element.GetProperty("avoid_reason").ToString();
                            string avoid_reason_detail = element.GetProperty("avoid_reason_detail").ToString();
                            string avoid_cycle = element.GetProperty("avoid_cycle").ToString();
                            string stock_name = element.GetProperty("stock_name").ToString();
                            string remain_avoid_cycle = element.GetProperty("remain_avoid_cycle").ToString();
                            string market = element.GetProperty("market").ToString();
                            pooldata.result.Add(new Poolitem(stock, market, ctime, avoid_reason, avoid_reason_detail, avoid_cycle, stock_name, remain_avoid_cycle));
                            securities.Add(new Security(market, stock));
                        }
                        // Pool data is attached to the widget before Reset assigns the block and
                        // securities.
                        pooldata.Disinct();
                        var realdata = basedonstockpooldata(pooldata, ref securities);
                        ((ISetStockPoolDataSettable)PoolWidget).StockPoolData = realdata;

                    }
                    return securities;
                }
            }
            catch (System.Exception)
            {
                return securities;
            }
        }

        /// <summary>
        /// Runs a fixed Wencai text query. Any exception is swallowed and yields the empty list.
        /// </summary>
        private async Task<List<Security>> RequestMultitrayStock(Weldalio.Sdk.ModuleModel.Widget PoolWidget)
        {
            
            List<Security> securities = new List<Security>();
            try
            {
                var resp = new WencaiSelectedSecuritiesReplyData(await DataCenterExtension.RequestWencaiStocksV2(Weldalio.Sdk.NewProtocol.DataCenter, "近日复牌股票上市天数大于3天", "", default(System.DateTime?)));
                if (resp.data.Count > 0)
                {
                    securities = resp.data;
                }
            }
            catch
            {
            }
            return securities;
        }

        /// <summary>
        /// Builds a map from each security to five string fields taken from its pool item, keyed by
        /// QuoteFields with fixed ids. Securities with no matching pool item are left out of the
        /// map.
        /// </summary>
        private static RealtimeReplyData basedonstockpooldata(PoolData pooldata, ref List<Security> securities)
        {
            List<Poolitem> searchstockpool = pooldata.result;
            var realdata = new Dictionary<Security, Dictionary<Weldalio.Core.Field, object>>();
            foreach (var sec in securities)
            {
                // The match is by code text only, and Find returns the first match. Two securities
                // from different markets with the same code would therefore both get the first
                // item's values.
                Poolitem searchitem = searchstockpool.Find(i => i.Stock == sec.Code.ToString());
                if (searchitem != null && searchitem.Stock == sec.Code.ToString())
                {
                    var fieldvalues = new Dictionary<Weldalio.Core.Field, object>();
                    QuoteField avoidfield = new QuoteField(900000, "", FieldDataType.String, TradeClass.NONE);
                    QuoteField remainavoidfield = new QuoteField(900001, "", FieldDataType.String, TradeClass.NONE);
                    QuoteField avoidcyclefiled = new QuoteField(900002, "", FieldDataType.String, TradeClass.NONE);
                    QuoteField avoidtimeFiled = new QuoteField(900003, "", FieldDataType.String, TradeClass.NONE);
                    QuoteField avoidreasondetail = new QuoteField(900015, "", FieldDataType.String, TradeClass.NONE);
                    fieldvalues[avoidfield] = searchitem.avoid_reason;
                    fieldvalues[remainavoidfield] = searchitem.remain_avoid_cycle;
                    fieldvalues[avoidcyclefiled] = searchitem.avoid_cycle;
                    fieldvalues[avoidtimeFiled] = searchitem.ctime;
                    fieldvalues[avoidreasondetail] = searchitem.avoid_reason_detail;
                    realdata[sec] = fieldvalues;
                }

            }
            return new RealtimeReplyData(realdata);



        }
	}
}
