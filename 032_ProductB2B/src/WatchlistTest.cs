/*
 * Stress-tests watch-list upload by adding stocks from many market blocks to the self-stock list
 * and checking that the count holds after sync. For each block in BlocksData, a name-sorted slice
 * starting at a random index is requested. The watch list is cleared first if adding the slice
 * would reach the block maximum. The slice is then added, and after twice the sync interval the
 * count is compared with the count taken before the wait. Any change in the count, and a count of
 * zero, are logged as failures. Messages go both to the logger and to TestProcessHistory, and a
 * static flag makes a call during a running test return at once.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Protocol = Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Product.B2B
{

    class WatchlistTest
    {
        /// <summary>
        /// These count the blocks that reached the comparison step and the securities those blocks
        /// added. Both are reset at the start of each run.
        /// </summary>
        static int testTime = 0;
        static int testStocks = 0;
        /// <summary>
        /// Recreated at each run start. LogDebug appends to it, so it must exist before anything is
        /// logged.
        /// </summary>
        public static StringBuilder TestProcessHistory;

        /// <summary>
        /// 该函数执行消耗的时间
        /// </summary>
        public static async Task<bool> TestUploadWatchLists()
        {
            // The history and the counters are reset after the isTesting check, so calling this
            // while a run is in progress leaves the output of the run that is still going.
            if (isTesting)
            {
                return true;
            }
            isTesting = true;
            TestProcessHistory = new StringBuilder();
            testStocks = 0;


            testTime = 0;
            var clockWatch = new Stopwatch();
            clockWatch.Start();

            var succeed = true;
            try
            {
                // A failing block does not stop the loop. Every block is tried, and any failure
                // makes the overall result false.
                foreach (var block in BlocksData)
                {
                    if (!await TestUploadBlockRandomStocks(block))
                    {
                        succeed = false;
                    }
                }
            }
            finally
            {
                // Cleared in finally, so an exception from any block still releases the flag for
                // later runs.
                isTesting = false;
            }

            clockWatch.Stop();
            if (succeed)
            {
                LogDebug("全部测试通过");
            }
            else
            {
                LogDebug("存在异常项目，情况已打印在上");
            }
            LogDebug("测试有效板块数目:" + testTime);
            LogDebug("测试有效股票数目:" + testStocks);
            // Elapsed milliseconds are converted to seconds; for example, 2500 ms is logged as
            // 2.5.
            LogDebug("测试一轮时间:" + TimeSpan.FromMilliseconds(clockWatch.ElapsedMilliseconds).TotalSeconds + "秒");
            // Returns true whether or not a block failed; the outcome is reported only in the log.
            return true;
        }




        /// <summary>
        /// The wait is twice the sync interval; for example, an interval of 500 ms gives a 1 s wait
        /// before the count is read again.
        /// </summary>
        static TimeSpan delayInterval => TimeSpan.FromMilliseconds(SelfstockB2B.OperatedSyncMilliseconds * 2);

        /// <summary>
        /// 上传所有板块的很多个随机股票以供测试
        /// </summary>
        static async Task<bool> TestUploadBlockRandomStocks(Block block)
        {
            var dataCenter = NewProtocol.DataCenter;
            // The generator is seeded by the current millisecond, and Next(1, 500) picks a start
            // index from 1 to 499.
            var startIndex = new Random(DateTime.Now.Millisecond).Next(1, 500);
            // Even start indexes sort descending and odd ones ascending, so both orders are
            // sampled.
            var sortArgs = new SortArgs(startIndex, 10, startIndex % 2 == 0 ? SortOrder.Descending : SortOrder.Ascending, QuoteFields.security_name);
            // Requests a slice of this block, sorted by security name, starting at the random
            // index.
            var respond = await dataCenter.RequestSortedCollectionV2(block.id, sortArgs);

            var rspondSecurities = new RealtimeReplyData(respond).data.Keys;

            // An empty reply passes without touching the watch list or the counters.
            if (!rspondSecurities.Any())
            {
                return true;
            }

            //第一步： 必须情况板块股数不够插入
            if ((NewProtocol.SelfStock.CurrentSecuities.Count() + rspondSecurities.Count) >= WatchListBlockCenter.MaxStockCount)
            {
                // The whole list is cleared rather than trimmed. For example, with 190 held, 10
                // new and a limit of 200, all 190 are removed.
                NewProtocol.SelfStock.RemoveRange(NewProtocol.SelfStock.CurrentSecuities);
            }

            //第二步： 记录插入前的数量，插入结果必然等于 插入前的数量 与 插入的股票量的总和
            var countBefore = NewProtocol.SelfStock.CurrentSecuities.Count();
            NewProtocol.SelfStock.AddRange(rspondSecurities, false);   //插入整个板块

            var SumBeforUpload = NewProtocol.SelfStock.CurrentSecuities.Count();
            var SumBeforUploadSecurities = NewProtocol.SelfStock.CurrentSecuities.ToList();
            // If the count did not change after adding, the block passes without waiting and is
            // not counted.
            if (SumBeforUpload == countBefore)
            {
                return true;
            }

            //第三步： 上传前后数目差距是本次插入股数
            await Task.Delay(delayInterval);
            // Read again after the wait. Any difference from the count taken just after adding
            // means the synced list no longer matches what was added locally.
            var SumAfterUpload = NewProtocol.SelfStock.CurrentSecuities.Count();

            testTime += 1;
            testStocks += rspondSecurities.Count;

            var succeed = true;
            // 情况1和2 可能存在怪数量，或者上传流程失败的问题
            var OffRealCount = SumBeforUpload - SumAfterUpload;
            if (OffRealCount != 0)
            {
                succeed = false;
                if (OffRealCount > rspondSecurities.Count)
                {
                    LogDebug($"[情况1 上传前后数目变化较大]新增{rspondSecurities.Count}只股后上传, 前后股票数相差 {Math.Abs(OffRealCount)} 只。【 {WatchListV2.LogSpecialText} {SumBeforUpload}, 】  上传后股票数:{SumAfterUpload}。上传前,股票为:{string.Join(" ", SumBeforUploadSecurities)}");
                }
                else
                {
                    LogDebug($"[情况2 上传前后数目变化略大]新增{rspondSecurities.Count}只股后上传, 前后股票数相差 {Math.Abs(OffRealCount)} 只。【 {WatchListV2.LogSpecialText} {SumBeforUpload}, 】  上传后股票数:{SumAfterUpload}。上传前,股票为:{string.Join(" ", SumBeforUploadSecurities)}");
                }
            }

            // 情况3 彻底上传失败，变成0个
            if (SumAfterUpload == 0)
            {
                succeed = false;
                LogDebug($"[情况3 上传前后数目变成为零]上传后，股票数归零。 之前 上传股票数量: {SumBeforUpload}, 上传股票为:{string.Join(" ", SumBeforUploadSecurities)}");
            }
            return succeed;
        }

        private static void LogDebug(string message)
        {
            Protocol.Logger.Debug("[自选股测试]" + message, true);
            // Relies on TestProcessHistory having been created by TestUploadWatchLists.
            TestProcessHistory.Append("[自选股测试] " + message + Environment.NewLine);
        }

        /// <summary>
        /// Blocks are tried in this order on each run. Because the watch list carries over between
        /// blocks, earlier blocks determine when later ones trigger the clearing step.
        /// </summary>
        static List<Block> BlocksData = new List<Block>() {
            Blocks.MarketView_ZTGG,
            Blocks.MarketView_ZBGG,
            Blocks.full_screen_type_history_highest,
            Blocks.full_screen_type_lgt,
            Blocks.full_screen_type_zc,

            Blocks.sh_sz_a,
            Blocks.sh_sz_b,
            Blocks.sh_a,
            Blocks.sz_a,
            Blocks.sh_b,
            Blocks.sz_b,
            Blocks.sh_t,
            Blocks.sz_t,

            Blocks.sh_sz_index,
            Blocks.sh_index,
            Blocks.sz_index,
            Blocks.hk_index,

            Blocks.all_usa,  //美股-所有证券
            Blocks.sz_hk,    //深股通
            Blocks.hk_sz,//港股通
            Blocks.qs_hk_through,//沪港通 
            Blocks.qs_hk_sz,//深港通

            Blocks.cdr_sh,   //创新企业层
            Blocks.cdr_sz,//科技企业层
            Blocks.cdr_sh_ld,//上证ld层
            Blocks.cdr_all,//全部


            Blocks.shxl_index,//上证系列指数
            Blocks.szxl_index,//深圳系列指数
            Blocks.zzxl_index,//中证系列指数
            Blocks.sjsbd,//世界时报道

            Blocks.cyb, //创业板
            Blocks.zxb, //中小板
            Blocks.jalsavan_hs_bk,//同花顺沪深板块
            Blocks.jalsavan_hszs_bk,//同花顺沪深指数板块
            Blocks.hk_all,//港股-所有证券
            Blocks.hk_hcg,//恒生大型股
            Blocks.hk_gqhg,//港股环球
            Blocks.hk_hzcfg,//恒生中型股/恒生中小型股
            Blocks.hk_main,//主板
            Blocks.hk_cyb,//创业板

            Blocks.hk_AllIndex,//香港指数
            Blocks.hK_XHIndex,//恒生指数
            Blocks.hK_NDIndex,//国企指数/H股
            Blocks.hk_CrossIndex,//跨境指数

            Blocks.sh_through,//沪通
            Blocks.hk_through,//港通
            Blocks.hk_nxz,//南向资金
            Blocks.hk_rgz,//北向资金

            Blocks.important_index,
            Blocks.famous_usa_stock,
            Blocks.sh_sz_close_fund,
            Blocks.sh_close_fund,
            Blocks.sz_close_fund,
            Blocks.lofs_fund,
            Blocks.t_zero_fund,
            Blocks.etf_fund,
            Blocks.classification_fund,
            Blocks.basic_foregin_exchange,
            Blocks.shanghai_gold_exchange,
            Blocks.london_gold_exchange,
            Blocks.index_futures,
            Blocks.country_futures,
            Blocks.shang_night,
            Blocks.da_shang_night,
            Blocks.zheng_shang_night,
            Blocks.foreign_futures,
            Blocks.FuturesSummaryRank,
            Blocks.security_otc_fund,
            Blocks.bond_otc_fund,
            Blocks.currency_otc_fund,
            Blocks.shang_futures,
            Blocks.da_shang_futures,
            Blocks.zheng_shang_futures,
            Blocks.ShanghaiEngery,
            Blocks.jinrong_futures,
            Blocks.GolbalExrate,
            Blocks.GolbalUsa,
            Blocks.GolbalAsia,
            Blocks.GolbalEurope,
            Blocks.GolbalShangping,
            Blocks.GolbalBigChina,
            Blocks.index_stock,
            Blocks.UsaBPCFG,
            Blocks.UsaDZCFG,
            Blocks.UsaNZCFG,
            Blocks.UsaZGG,
            Blocks.UsaETF,
            Blocks.all_uk_stock,
            Blocks.famous_uk_stock,
            Blocks.england_GDR,
            Blocks.cn_GDR,
            Blocks.already_GDR,
            Blocks.hushen_bonds,
            Blocks.shangzheng_bonds,
            Blocks.shenzhen_bonds,
            Blocks.huigou_bonds,
            Blocks.guo_bonds,
            Blocks.tie_bonds,
            Blocks.difang_bonds,
            Blocks.qiye_bonds,
            Blocks.kezhuan_bonds,
            Blocks.xiaogongmu_bonds,
            Blocks.ChuangRentetia_three,
            Blocks.JiChu_three,
            Blocks.ListedCompany,
            Blocks.BetterSelectLayer,
            Blocks.JXLayer,
            Blocks.IssuingTransaction,
            Blocks.ZhuoShiZhuanRang_three,
            Blocks.XieYiZhuangRang_three,
            Blocks.YouXianGu_three,
            Blocks.ShouRiGuaPai_three,
            Blocks.AQuit_three,
            Blocks.BQuit_three,
            Blocks.new_three_board_index,
            Blocks.new_three_board_cz,
            Blocks.new_three_board_zs,
            Blocks.SuoYouGuFenZhuanRang_three,
            Blocks.BiddingTransfer_three,
            Blocks.BiddingTransfer_three_New,
            Blocks.ZhuoShiZhuanRang_three_Base,
            Blocks.ZhuoShiZhuanRang_three_New,
            Blocks.NewYork_Nymex,
            Blocks.NewYork_Comex,
            Blocks.Chicago_Cbot,
            Blocks.London_Ice,
            Blocks.NewYork_Ice,
            Blocks.Singapore_Sgx,
            Blocks.HongKongFutures,
            Blocks.HongKongFuturesIndex,
            Blocks.HongKongFuturesStock,
            Blocks.HongKongFuturesInterestRate,
            Blocks.HongKongFuturesOtherMarket,
            Blocks.HongKongCommodity,
            Blocks.HongKongExchange,
            Blocks.Malaysia_Bmd,
            Blocks.London_Lme,
            Blocks.KCB,
            Blocks.cn_KCB,
            Blocks.KCB_CDR,
            Blocks.Fund_Limit
        };

        /// <summary>
        /// Set for the whole of a run; a call made while it is set returns true at once.
        /// </summary>
        static bool isTesting;
    }
}
