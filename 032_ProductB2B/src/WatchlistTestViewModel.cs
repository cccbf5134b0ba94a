/*
 * Drives a manual test of watchlist upload and sync from a view model: it adds securities from
 * each selected block to the self-selected list, waits, and checks that the list still matches
 * what was there before the sync. TestUploadWatchLists walks SelectedBlocks and calls
 * TestUploadBlockRandomStocks for each one. That method fetches the block's securities, splits
 * them into chunks of StockCount, and adds each chunk. CompareUploadBeforAfter then diffs the
 * snapshot taken after the add against the current list. Results build up in shared hash sets and
 * two text summaries that the run resets and reports at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Core.DataModel;
using System.Collections.ObjectModel;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Windows.Input;

namespace Product.B2B
{
    /// <summary>
    /// Holds test settings, some of which write straight into process-wide static settings. It also
    /// holds per-run result sets and the text logs that the view binds to.
    /// </summary>
    internal class WatchlistTestViewModel : NotifyPropertyChanged
    {
        #region 简况和详情测试详情
        /// <summary>
        /// Each summary starts with its title line, and every log call appends to it. The static
        /// titles are initialized before any instance field, so they are already set here.
        /// </summary>
        private string testBriefSummary = testBriefTitle;
        private string testDetailSummary = testDetailTitle;

        static readonly string testBriefTitle =
        $"简况{Environment.NewLine}";

        static readonly string testDetailTitle =
        $"详情{Environment.NewLine}";

        #endregion

        #region 参数配置   
        /// <summary>
        /// Starts from the global debug level. The LogLevel setter writes changes back to it.
        /// </summary>
        private int logLevel = Logger.DebugLogLevel;

        

        /// <summary>
        /// Starts from the service's global sync interval. The SyncTime setter writes changes back
        /// to it.
        /// </summary>
        private int syncTime = WatchListService.OperatedSyncMilliseconds;

        private bool isBreadthFirst = false;
        private bool isInfinitelyTest = false;
        private int testStockCount = 0;
        /// <summary>
        /// These three sets are cleared at the start of each run. Being hash sets, a block or
        /// security that fails in several chunks is counted once.
        /// </summary>
        private readonly HashSet<Block> invalidBlockIds = new HashSet<Block>();
        private readonly HashSet<Security> lostSecurity = new HashSet<Security>();
        private readonly HashSet<Security> ErrorIncreaseSecurity = new HashSet<Security>();
        /// <summary>
        /// Collects unsupported codes reported after each comparison. TestUploadWatchLists does not
        /// clear it, so it keeps growing across runs for the life of this instance.
        /// </summary>
        public readonly HashSet<WatchListV2.CodeMarket> AllNotSupportSecurities = new HashSet<WatchListV2.CodeMarket>();
        private readonly ObservableCollection<Block> allBlocks;
        /// <summary>
        /// Defaults to three sync intervals so the comparison happens after a sync has had time to
        /// finish. For example, a 500 ms sync gives a 1500 ms wait. It is computed once, so a later
        /// SyncTime change does not update it.
        /// </summary>
        private int compareResultMillisecondsDelay = WatchListService.OperatedSyncMilliseconds * 3;
        private int stockCount = 10;
        private ObservableCollection<Block> selectedBlocks = new ObservableCollection<Block>();


        public WatchlistTestViewModel()
        {
            // The block list is fixed at construction. The user picks from it into SelectedBlocks.
            allBlocks = new ObservableCollection<Block>(GetDistintAllBlocks());
            ApplySuggestConfigClickCommand = new RelayCommand(null, ApplySuggestConfig);
            // Empties the whole current self-selected list by removing every security it holds
            // right now.
            ClearWatchlistCommand = new RelayCommand(null, (o) =>
            {
                NewProtocol.SelfStock.RemoveRange(NewProtocol.SelfStock.CurrentSecuities);
            });

        }

        /// <summary>
        /// Because these setters run, SyncTime and LogLevel also change the shared static settings,
        /// not just this view model.
        /// </summary>
        private void ApplySuggestConfig(object obj)
        {
            SyncTime = 500;
            //StockCount大于10时 调大CompareResultMillisecondsDelay：
            CompareResultMillisecondsDelay = 5000;
            LogLevel = 4;
            StockCount = 500;
        }

        public string TestBriefSummary
        {
            get => testBriefSummary;
            set => SetProperty(ref testBriefSummary, value);
        }

        public string TestDetailSummary
        {
            get => testDetailSummary;
            set => SetProperty(ref testDetailSummary, value);
        }

        public int LogLevel
        {
            get { return logLevel; }
            // Sets the global logger level even if SetProperty finds the value unchanged.
            set
            {
                SetProperty(ref logLevel, value);
                Logger.DebugLogLevel = value;
            }
        }

        public int SyncTime
        {
            get => syncTime;
            // Changes the sync interval for the whole watchlist service, so it affects every user
            // of that service in the process.
            set
            {
                SetProperty(ref syncTime, value);
                WatchListService.OperatedSyncMilliseconds = value;
            }
        }

        public bool IsBreadthFirst
        {
            get => isBreadthFirst;
            set => SetProperty(ref isBreadthFirst, value);
        }

        public bool IsInfinitelyTest
        {
            get => isInfinitelyTest;
            set => SetProperty(ref isInfinitelyTest, value);
        }


        public ICommand ApplySuggestConfigClickCommand { get; set; }

        public ICommand ClearWatchlistCommand { get; set; }

        #endregion





        /// <summary>
        /// The whole run is sequential: one block at a time, one chunk at a time, each followed by
        /// a fixed wait. The method always returns true, and pass or fail is reported only through
        /// the summaries.
        /// </summary>
        public async Task<bool> TestUploadWatchLists()
        {
            // Resets per-run totals so the final report covers only this run.
            // AllNotSupportSecurities is left out of this reset.
            invalidBlockIds.Clear();
            lostSecurity.Clear();
            ErrorIncreaseSecurity.Clear();
            testStockCount = 0;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            bool allTestSucceed = true;
            // The loop works on a copy, so changes to the bound SelectedBlocks during the awaits
            // cannot break the enumeration.
            foreach (var block in SelectedBlocks.ToList())
            {
                // IsStop is checked only between blocks and between chunks. A stop waits for the
                // current chunk's delay and comparison to finish.
                if (IsStop)
                    break;

                var result = await TestUploadBlockRandomStocks(block);
                if (!result)
                    allTestSucceed = false;
            }

            stopwatch.Stop();

            if (allTestSucceed)
            {
                AppendBriefAndDetailLog($"全部测试通过");
            }
            else
            {
                AppendBriefAndDetailLog($"存在异常项目，具体情况已打印在上");
                AppendBriefAndDetailLog($"存在问题的板块名: 个数:\t\t{invalidBlockIds.Count}。\t" +
                    $"{string.Join(";", invalidBlockIds.Select(b => b.id + "," + b.name))}");

                // The sets are sorted by code text only so the printed lists are stable and easy
                // to scan.
                Comparison<Security> securitySortcomparison = (p1, p2) => p1.Code.ToString().CompareTo(p2.Code.ToString());
                var lostSecurityList = lostSecurity.ToList();
                lostSecurityList.Sort(securitySortcomparison);
                AppendBriefAndDetailLog($"上传后，丢失的股票: 个数:\t\t{lostSecurityList.Count}。\t" +
             $"{string.Join(";", lostSecurityList.Select(s => s.Code + "," + s.Market.Info.OldID).ToList())}");

                var ErrorIncreaseSecurityList = ErrorIncreaseSecurity.ToList();
                ErrorIncreaseSecurityList.Sort(securitySortcomparison);
                AppendBriefAndDetailLog($"上传后，多出来的股票: 个数:\t{ErrorIncreaseSecurityList.Count}。\t" +
    $"{string.Join(";", ErrorIncreaseSecurityList.Select(s => s.Code + "," + s.Market.Info.OldID).ToList())}");

                var notSupportSecurityList = AllNotSupportSecurities.ToList();
                Comparison<WatchListV2.CodeMarket> codeComparison = (p1, p2) => p1.Code.CompareTo(p2.Code);
                notSupportSecurityList.Sort(codeComparison);
                AppendBriefAndDetailLog($"[星辰不支持股股票]: 个数:\t{notSupportSecurityList.Count}。\t" +
    $" {string.Join(";", notSupportSecurityList)}");
            }

            AppendBriefAndDetailLog($"测试股票数目:{testStockCount}");
            // Elapsed milliseconds are converted to seconds. For example, 12345 ms prints as
            // 12.345.
            AppendBriefAndDetailLog($"测试花费时间:{TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds).TotalSeconds}秒");
            AppendBriefAndDetailLog($"========");
            return true;
        }

        public int CompareResultMillisecondsDelay
        {
            get => compareResultMillisecondsDelay;
            set => SetProperty(ref compareResultMillisecondsDelay, value);
        }
        /// <summary>
        /// A plain property without change notification. It is read by the running loops to end a
        /// run early.
        /// </summary>
        public bool IsStop { get; set; } = false;

        public int StockCount
        {
            get => stockCount;
            set => SetProperty(ref stockCount, value);
        }

        /// <summary>
        /// Returns false if any chunk of the block fails its comparison. Chunks that add nothing
        /// new are skipped and count as passing.
        /// </summary>
        private async Task<bool> TestUploadBlockRandomStocks(Block block)
        {
            bool result = true;
            // Because of ConfigureAwait(false), the code after this await may continue on a pool
            // thread rather than the caller's context.
            var rspBlockSecurities = await GetBlockAllSecuritiesAsync(block).ConfigureAwait(false);
            // With StockCount 10 and 25 securities, this gives chunks of 10, 10 and 5.
            var securitesList = SplitToSameSizeParts(rspBlockSecurities);

            foreach (var willTestSecurities in securitesList)
            {
                if (IsStop)
                    break;

                if (willTestSecurities.Any())
                {
                    testStockCount += willTestSecurities.Count;

                    // Runs before the add, so a chunk that would push the list past the limit
                    // starts from an empty list instead.
                    ClearIfReachMax(willTestSecurities.Count);

                    AppendDetailLog($"添加板块{block.id}{block.name}的股票[{willTestSecurities.Count}]只："
                        + string.Join(";", willTestSecurities.Select(s => s.Code + "," + s.Market.Info.OldID)));

                    // The count before the add shows whether AddRange actually added anything new.
                    int oldTotalCount = NewProtocol.SelfStock.CurrentSecuities.Count;
                    NewProtocol.SelfStock.AddRange(willTestSecurities, false);

                    // This snapshot is the expected state. The later comparison checks that the
                    // synced list still equals it.
                    var beforUploadSecuritiesToUpload = NewProtocol.SelfStock.CurrentSecuities.ToList();
                    AppendDetailLog($"添加新股后，全自选股[{beforUploadSecuritiesToUpload.Count}]只："
                        + string.Join(";", beforUploadSecuritiesToUpload.Select(s => s?.Code + "," + s?.Market.Info.OldID)));

                    // An unchanged count means every security in the chunk was already present, so
                    // there is nothing new to sync and the wait is skipped.
                    if (NewProtocol.SelfStock.CurrentSecuities.Count == oldTotalCount)
                    {
                        AppendDetailLog($"均为自选重复股，继续测下一个板块");
                        continue;
                    }

                    AppendDetailLog($"已添加新股, 等待{CompareResultMillisecondsDelay}毫秒后，将开始核对结果");
                    // Gives the sync time to upload and download before the result is read back.
                    await Task.Delay(CompareResultMillisecondsDelay);

                    if (!CompareUploadBeforAfter(block, willTestSecurities, beforUploadSecuritiesToUpload))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the block's member securities. Two blocks use a stat-select request, and every
        /// other block uses a sorted-collection request ordered by security name.
        /// </summary>
        private async Task<List<Security>> GetBlockAllSecuritiesAsync(Block block)
        {
            // The length sent with the sorted request is StockCount only in breadth-first mode.
            // Otherwise it stays 0.
            int stockCount = 0;
            if (IsBreadthFirst)
                stockCount = this.StockCount;

            List<Security> securities;

            // The two market-view blocks share the same field codes. They differ only in the
            // second request argument, and their securities are the keys of the reply data.
            if (block == Blocks.MarketView_ZTGG)
            {
                var codes = new List<String>() { "33()", "17()", "22()" };
                var dic = await DataCenterExtension.RequestStatSelectRealtimeV3(NewProtocol.DataCenter, codes, 1073876040.ToString());
                var replay = new RealtimeReplyDataV3(dic);
                securities = replay.data.Keys.ToList();
            }
            else if (block == Blocks.MarketView_ZBGG)
            {
                var codes = new List<String>() { "33()", "17()", "22()" };
                var dic = await DataCenterExtension.RequestStatSelectRealtimeV3(NewProtocol.DataCenter, codes, 1073876042.ToString());
                var replay = new RealtimeReplyDataV3(dic);
                securities = replay.data.Keys.ToList();
            }
            else
            {
                SortArgs requestArg = new SortArgs(begin: 0, len: stockCount, sortOrder: SortOrder.Descending, sortField: QuoteFields.security_name);
                var rsp = await DataCenterExtension.RequestSortedCollectionV2(NewProtocol.DataCenter, block.id, requestArg);
                var reply = new SortedCollectionReplyData(rsp, requestArg);
                securities = reply.securities;
            }

            // Logs the fetched count, not the chunk size.
            AppendDetailLog($"板块信息: {block.id}, {block.name}, 该板块股票总数量: [{securities.Count}]只");
            return securities;
        }


        /// <summary>
        /// Checks the current list against the post-add snapshot in both directions. It records
        /// differences in lostSecurity, ErrorIncreaseSecurity and invalidBlockIds, and returns
        /// false on any mismatch or an empty list.
        /// </summary>
        private bool CompareUploadBeforAfter(Block block, List<Security> rspondSecurities, List<Security> afterAddBeforUploadSecurities)
        {
            var afterUploadSecurities = NewProtocol.SelfStock.CurrentSecuities;
            AppendDetailLog($"上传同步后，全自选股[{afterUploadSecurities.Count}]只：" +
                $"{string.Join(";", afterUploadSecurities.Select(s => s.Code + "," + s.Market.Info.OldID))}");

            // The two Except queries above are lazy, so each Any or ToList below reads
            // CurrentSecuities again at that moment.
            bool success = true;
            //情况1
            var moreBeforDown = afterAddBeforUploadSecurities.Except(NewProtocol.SelfStock.CurrentSecuities);
            ////情况2
            var moreInDowned = NewProtocol.SelfStock.CurrentSecuities.Except(afterAddBeforUploadSecurities);

            // This is the size difference without its sign. For example, 15 before and 13 after
            // gives 2, and so does 15 and 17.
            var differcnt = Math.Abs(NewProtocol.SelfStock.CurrentSecuities.Count - afterAddBeforUploadSecurities.Count);
            if (differcnt != 0)
            {
                AppendBriefAndDetailLog($"上传前后数目不相等");
            }

            // Securities in the snapshot but missing now are reported and added to lostSecurity
            // for the final summary.
            if (moreBeforDown.Any())
            {
                AppendBriefAndDetailLog($"[情况1 上传后下载回来股票 少 了，需参考客户端本地日志进一步验证] 板块信息{block.id},{block.name}；" +
                    $"$ {WatchListV2.LogSpecialText} {afterAddBeforUploadSecurities.Count}, $，" +
                    $"股票日志: 新增[{rspondSecurities.Count}]只,上传前[{afterAddBeforUploadSecurities.Count}]只," +
                    $"上传后[{afterUploadSecurities.Count}]只,减少 [{differcnt}] 只。  ");

                var moreBeforDownSecurityList = moreBeforDown.Select(s => s.Code + "," + s.Market.Info.OldID).ToList();
                moreBeforDownSecurityList.Sort();
                AppendBriefAndDetailLog($"[情况1 上传前多的股票] 个数:\t{moreBeforDownSecurityList.Count}\t; {string.Join(";", moreBeforDownSecurityList)}");
                moreBeforDown.ToList().ForEach(s => lostSecurity.Add(s));
            }

            // Securities present now but not in the snapshot are reported and added to
            // ErrorIncreaseSecurity.
            if (moreInDowned.Any())
            {
                AppendBriefAndDetailLog($"[情况2 上传后下载回来股票 多 了，需参考客户端本地日志进一步验证] 板块信息{block.id},{block.name}；" +
                    $"【 {WatchListV2.LogSpecialText} {afterAddBeforUploadSecurities.Count}, 】" +
                    $"股票日志: 新增[{rspondSecurities.Count}]只,上传前[{afterAddBeforUploadSecurities.Count}]只," +
                    $"上传后[{afterUploadSecurities.Count}]只,减少 [{differcnt}] 只。  ");

                var moreInDownedSecurityList = moreInDowned.Select(s => s.Code + "," + s.Market.Info.OldID).ToList();
                moreInDownedSecurityList.Sort();
                AppendBriefAndDetailLog($"[情况2 上传后多的股票] 个数:\t{moreInDownedSecurityList.Count}\t; {string.Join(";", moreInDownedSecurityList)}");
                moreInDowned.ToList().ForEach(s => ErrorIncreaseSecurity.Add(s));
            }

            // Only the two V2 watchlist versions expose an unsupported-code list. The cast yields
            // null if the manager is another type, and AppendNotSupportLog ignores null.
            if (B2BProduct.Config.WatchListVersion == WatchListVersion.V2)
            {
                var notSupportSecurities = (B2BProduct.B2BWatchListService.WatchListDataService.OnlineStockManager as WatchListV2)?.NotSupportSecurities;
                AppendNotSupportLog(notSupportSecurities);
            }


            if (B2BProduct.Config.WatchListVersion == WatchListVersion.V2ServiceNumber)
            {
                var notSupportSecurities = (B2BProduct.B2BWatchListService.WatchListDataService.OnlineStockManager as WatchListV2ServiceNumber)?.NotSupportSecurities;
                AppendNotSupportLog(notSupportSecurities);
            }


            // An empty list after sync fails the chunk on its own. It also lists the securities
            // that were expected.
            if (afterUploadSecurities.Count == 0)
            {
                success = false;
                AppendBriefAndDetailLog($"[情况3 上传前后数目变成为零]上传后，股票数归零。 " +
                    $"之前 上传股票数量: {afterAddBeforUploadSecurities.Count}, " +
                    $"上传股票为:{string.Join(" ", afterAddBeforUploadSecurities)}");
            }


            // Any count gap or one-sided difference marks the whole block invalid, even if only
            // one chunk failed.
            if (differcnt != 0 || moreBeforDown.Any() || moreInDowned.Any())
            {
                AppendBriefAndDetailLog("=====↑异常====");
                invalidBlockIds.Add(block);
                success = false;
            }
            else
                AppendDetailLog("=====↑正常====");

            return success;
        }

        /// <summary>
        /// Adds the reported codes to the run-wide set, where duplicates collapse, and logs them
        /// only when the list is non-empty.
        /// </summary>
        private void AppendNotSupportLog(IList<WatchListV2.CodeMarket> notSupportSecurities)
        {
            if (notSupportSecurities != null && notSupportSecurities.Any())
            {
                var notSupportList = notSupportSecurities.ToList();
                notSupportList.ForEach(s => AllNotSupportSecurities.Add(s));
                AppendBriefAndDetailLog($"[星辰不支持股]股票列表为:" + $"{string.Join("  ", notSupportSecurities)}");

            }
        }

        private void ClearIfReachMax(int newAddCount)
        {
            // For example, with a maximum of 500, 495 current and 10 new gives 505, so the list is
            // cleared first.
            if (NewProtocol.SelfStock.CurrentSecuities.Count + newAddCount > WatchListBlockCenter.Instance.MaxStockCount)
            {
                AppendDetailLog($"达到自选股上限：{WatchListBlockCenter.Instance.MaxStockCount}, 清零后继续测试");
                NewProtocol.SelfStock.RemoveRange(NewProtocol.SelfStock.CurrentSecuities);
            }
        }

        /// <summary>
        /// 将List拆分成大小相同的子集
        /// 以StockCount为单位， 选取子集
        /// </summary>
        /// <typeparam name="T">泛指类型</typeparam>
        /// <param name="rspondSecurities">要被拆分的集合</param>
        /// <returns></returns>
        private List<List<T>> SplitToSameSizeParts<T>(List<T> rspondSecurities)
        {
            // takeStockCount grows by StockCount each pass, so Take then Skip selects the window
            // from i up to i plus StockCount.
            List<List<T>> result = new List<List<T>>();
            int takeStockCount = StockCount;
            // If StockCount is zero or negative, the whole list is returned as a single part.
            if (StockCount <= 0)
            {
                result.Add(rspondSecurities.ToList());
                return result;
            }
            // An empty list gives no parts.
            for (int i = 0; i < rspondSecurities.Count; i += StockCount)
            {
                // The last window may be shorter. For example, with 25 items and a size of 10,
                // Take(30).Skip(20) yields 5 items.
                IEnumerable<T> aa = rspondSecurities.Take(takeStockCount).Skip(i);
                takeStockCount += StockCount;
                result.Add(aa.ToList());
            }
            return result;
        }

        /// <summary>
        /// Sends each message to the logger and to the detail text, with the same tool tag and
        /// local timestamp.
        /// </summary>
        private void AppendDetailLog(string message)
        {
            string sss = $"[自选股测试工具]{DateTime.Now} {message}";
            Logger.Prompt(sss, true);
            // Setting the property raises change notification, so a bound view refreshes after
            // every line.
            TestDetailSummary += $"{sss}{Environment.NewLine}";
        }

        /// <summary>
        /// 融合了 AppendDetailLog
        /// </summary>
        /// <param name="message"></param>
        private void AppendBriefAndDetailLog(string message)
        {
            // The brief copy is stamped here, and AppendDetailLog stamps its own copy again, so
            // the two times can differ slightly.
            string sss = $"[自选股测试工具]{DateTime.Now} {message}";
            TestBriefSummary += $"{sss}{Environment.NewLine}";
            AppendDetailLog(message);
        }

        /// <summary>
        /// The setter is private, so callers change the selection by editing this collection rather
        /// than replacing it.
        /// </summary>
        public ObservableCollection<Block> SelectedBlocks
        {
            get => selectedBlocks;
            private set => SetProperty(ref selectedBlocks, value);
        }

        public ObservableCollection<Block> AllBlocks
        {
            get { return allBlocks; }
        }

        /// <summary>
        /// Builds the fixed block list shown for selection, with special market-view blocks first
        /// and then markets, funds, futures, bonds and the third board.
        /// </summary>
        private List<Block> GetDistintAllBlocks()
        {
            var blockIds = new List<Block>()
            {
            Blocks.MarketView_ZTGG, Blocks.MarketView_ZBGG,
             Blocks.sh_sz_a, Blocks.sh_sz_b, Blocks.sh_a, Blocks.sz_a,
             Blocks.sh_b, Blocks.sz_b, Blocks.sh_t, Blocks.sz_t,
            Blocks.sh_sz_index, Blocks.sh_index, Blocks.sz_index, Blocks.hk_index, Blocks.all_usa,
            Blocks.sz_hk, Blocks.hk_sz, Blocks.qs_hk_through, Blocks.qs_hk_sz,
             Blocks.cdr_sh_ld, Blocks.cdr_all,

             //指数成分股
             Blocks.shxl_index,

            //行业分类
            Blocks.szxl_index,
            Blocks.zzxl_index,

            //概念
            Blocks.sjsbd,

            //深证
            Blocks.cyb,
            Blocks.zxb,

            //同花顺
            Blocks.jalsavan_hs_bk,
            Blocks.jalsavan_hszs_bk,
            Blocks.hk_all, // 计算用
             Blocks.hk_hcg, // 沪股通港股通重叠
             Blocks.hk_gqhg, // 港股通高强度
             Blocks.hk_hzcfg,
             Blocks.hk_main, // 港交所主板
             Blocks.hk_cyb, // 创业板
         Blocks.hk_AllIndex, // 全部指数
         Blocks.hK_XHIndex, // 中原恒生系列指数
         Blocks.hK_NDIndex, // 内地系列指数
         Blocks.hk_CrossIndex, // 跨境系列指数
              
         Blocks.sh_through, // 沪股通
         Blocks.hk_through, //  港股通
         Blocks.important_index, // 重要指数


        Blocks.famous_usa_stock
        ,
           Blocks.sh_sz_close_fund, Blocks.sh_close_fund, Blocks.sz_close_fund, Blocks.lofs_fund,
                Blocks.t_zero_fund, Blocks.etf_fund, Blocks.classification_fund,

            Blocks.basic_foregin_exchange, Blocks.shanghai_gold_exchange, Blocks.london_gold_exchange,
              Blocks.index_futures, Blocks.country_futures, Blocks.shang_night, Blocks.da_shang_night,
              Blocks.zheng_shang_night, Blocks.foreign_futures,

                Blocks.security_otc_fund, Blocks.bond_otc_fund, Blocks.currency_otc_fund,

             Blocks.shang_futures, Blocks.da_shang_futures, Blocks.zheng_shang_futures,
              Blocks.ShanghaiEngery, Blocks.jinrong_futures,

              Blocks.GolbalExrate, Blocks.GolbalUsa, Blocks.GolbalAsia, Blocks.GolbalEurope,
              Blocks.GolbalShangping, Blocks.GolbalBigChina,



            Blocks.index_stock,
             Blocks.UsaBPCFG,   //美股盘前股
             Blocks.UsaDZCFG,   //美股盘中股
             Blocks.UsaNZCFG,   //美股盘后股

             Blocks.UsaZGG,     //美国中概股

             Blocks.UsaETF,     //美股ETF

                Blocks.all_uk_stock, Blocks.all_uk_stock1,
             Blocks.famous_uk_stock, Blocks.england_GDR, Blocks.cn_GDR, Blocks.already_GDR,



              Blocks.hushen_bonds, Blocks.shangzheng_bonds, Blocks.shenzhen_bonds, Blocks.huigou_bonds,
             Blocks.guo_bonds,
             Blocks.tie_bonds, Blocks.difang_bonds,
             Blocks.qiye_bonds, Blocks.kezhuan_bonds, Blocks.xiaogongmu_bonds,
                   //三板
            Blocks.ChuangRentetia_three, //三板创新层
            Blocks.JiChu_three,  //三板基础层
            Blocks.ListedCompany, //挂牌公司总数
            Blocks.JXLayer, //基础+创新层
            Blocks.IssuingTransaction, //做市转让的发行挂牌
            Blocks.ZhuoShiZhuanRang_three, //三板做市转让
            Blocks.XieYiZhuangRang_three, //三板协议转让
            Blocks.YouXianGu_three, //三板优先股
            Blocks.ShouRiGuaPai_three, //首日挂牌
            Blocks.AQuit_three, //待终止
            Blocks.BQuit_three, //已终止

             Blocks.new_three_board_index,//三板指数
             Blocks.new_three_board_cz,//成指
             Blocks.new_three_board_zs,//做市指数
             Blocks.SuoYouGuFenZhuanRang_three, //三板所有股份转让
             Blocks.BiddingTransfer_three, //做市报价转让-中小投
             Blocks.BiddingTransfer_three_New, //做市报价转让-成数版块 
             Blocks.ZhuoShiZhuanRang_three_Base, //做市转让-基础
             Blocks.ZhuoShiZhuanRang_three_New, //做市转让-成数版块
             //期货
             Blocks.NewYork_Nymex, //纽约商业交易所
             Blocks.NewYork_Comex, //纽约商品交易所
             Blocks.Chicago_Cbot, //芝加哥期货交易所
             Blocks.London_Ice, //洲际交易所（伦敦）
             Blocks.NewYork_Ice, //洲际交易所（纽约）
             Blocks.Singapore_Sgx, //新加坡交易所
             //香港期货
             Blocks.HongKongFutures,//香港期货
             Blocks.HongKongFuturesIndex,//香港期货-指数
             Blocks.HongKongFuturesStock,//香港期货-股票
             Blocks.HongKongFuturesInterestRate,//香港期货-利率
             Blocks.HongKongFuturesOtherMarket,//香港期货-其他市场
             Blocks.HongKongCommodity,//香港期货-商品市场
             Blocks.HongKongExchange,//香港期货-港交所
             //马来西亚期货
             Blocks.Malaysia_Bmd,  //马来西亚期货  
             Blocks.KCB,
             Blocks.cn_KCB,
             Blocks.KCB_CDR, Blocks.Fund_Limit,
             Blocks.KCB_IndexStock,

             Blocks.reits_hs,
             Blocks.reits_h,
             Blocks.reits_s,
            };


            // Distinct removes repeated entries using Block's equality and keeps the first
            // occurrence's order.
            List<Block> lists = blockIds.Distinct().ToList();

            return lists;
        }
    }
}
