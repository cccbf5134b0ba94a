/*
 * Keeps the pairing between A-shares and Hong Kong shares. The pairs are loaded from an
 * info-server text file in which each line reads "A=H". handle_stock_list fills two lists and two
 * maps under one lock, then raises receive_data_changed on the UI dispatcher. The lookup methods
 * translate securities in either direction and return null or drop entries when no pair exists.
 * The file also declares the shared event delegate, a futures-data holder that exposes only an
 * instance and an event, and a holder that caches one security list per market.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Jalsavan.Sdk;

namespace Weldalio.Common
{
    /// <summary>
    /// 中港比较股票通事件处理函数。
    /// </summary>
    public delegate void stocklist_changed_handler(object sender, stocklist_changed_args args);

    /// <summary>
    /// 中港比较股票通事件参数封装类。
    /// </summary>
    public class stocklist_changed_args
    {
    }

    /// <summary>
    /// 提供中港指标比较股票数据的服务类
    /// </summary>
    public class china_hongkong_compare_data
    {
        public static china_hongkong_compare_data instance = new china_hongkong_compare_data();
        public event stocklist_changed_handler receive_data_changed;

        private china_hongkong_compare_data()
        {
        }

        /// <summary>
        /// Splits the text on either '\r' or '\n'. A CRLF line break therefore produces empty
        /// pieces, and these fail the two-part check and are skipped. A piece such as "x=y=z"
        /// splits into three parts and is skipped too.
        /// </summary>
        private void handle_stock_list(InfoServerFileReplyData reply_data)
        {
            string data = reply_data.data;

            string code_pair_sperator = "\r\n";
            string[] pair_list = data.Split(code_pair_sperator.ToCharArray());

            lock (_async)
            {
                // The lists are replaced by new instances, so lists returned by an earlier
                // get_stock_list call are not altered. The maps are not reset, so pairs from an
                // earlier load remain in them.
                stock_hk_securites = new List<Weldalio.Core.Security>();
                stock_securites = new List<Weldalio.Core.Security>();

                foreach (string pair in pair_list)
                {
                    string code_seperator = "=";
                    string[] codes = pair.Split(code_seperator.ToCharArray());
                    if (codes.Length == 2)
                    {
                        Security stock_security = Security.FromString(codes[0]);
                        Security stock_hk_security = Security.FromString(codes[1]);

                        stock_securites.Add(stock_security);
                        stock_hk_securites.Add(stock_hk_security);

                        // The indexer overwrites, so if the same code appears on two lines, the
                        // later line's pair wins in the map. Both pairs still appear in the lists.
                        stock_hk_security_map[stock_security] = stock_hk_security;
                        hk_stock_security_map[stock_hk_security] = stock_security;
                    }
                }
            }

            if (receive_data_changed != null)
            {
                // Raised outside the lock. Dispatcher.Invoke runs the handlers synchronously on
                // the UI thread.
                Application.Current.Dispatcher.Invoke(receive_data_changed, this, (null));
            }
        }

        private object _async = new object();

        private Dictionary<Security, Security> stock_hk_security_map = new Dictionary<Security, Security>();

        private Dictionary<Security, Security> hk_stock_security_map = new Dictionary<Security, Security>();

        /// <summary>
        /// 获取中港比较股票池中的A股列表。
        /// </summary>
        /// <returns>A股列表。</returns>
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<Weldalio.Core.Security>> get_stock_list()
        {
            // This check reads the field without the lock. A non-empty cached list is returned
            // as-is.
            if (stock_securites != null && stock_securites.Count > 0)
                return stock_securites;

            DataResponseV2 response = await NewProtocol.DataCenter.RequestInfoServerFileV2(2000u);
            // On a bad response this returns the current value, which is null if nothing has
            // loaded yet.
            if (response.IsBad)
                return stock_securites;

            Weldalio.Core.InfoServerFileReplyData reply_data = new Weldalio.Core.InfoServerFileReplyData(response);

            handle_stock_list(reply_data);
            return stock_securites;
        }

        private List<Security> stock_securites = null;
        private List<Security> stock_hk_securites = null;

        /// <summary>
        /// 获取中港比较股票池包含的所有股票。
        /// </summary>
        /// <returns>包含所有中港比较股票池股票的列表</returns>
        public List<Security> get_all_security_list()
        {
            var all_list = new List<Security>();
            lock (_async)
            {
                // Returns an empty list if called before get_stock_list has loaded the lists, since
                // both start as null.
                if (this.stock_securites != null)
                    all_list.AddRange(this.stock_securites);
                if (this.stock_hk_securites != null)
                    all_list.AddRange(this.stock_hk_securites);
            }

            return all_list;
        }

        /// <summary>
        /// 检测指定的 A 股股票是否是中港比较股票池中的股票，如果是，返回它对应的港股。
        /// </summary>
        /// <param name="stock">待检测的A股。</param>
        /// <returns>如果检测成功，返回对应的港股；否则返回 null。</returns>
        public Security get_hk_security(Security stock)
        {
            // Returns the paired Hong Kong share, or null when the A-share is not in the pool.
            Security result = null;
            lock (_async)
            {
                this.stock_hk_security_map.TryGetValue(stock, out result);
            }
            return result;
        }

        /// <summary>
        /// Reverse of get_hk_security: returns the A-share paired with a Hong Kong share, or null.
        /// </summary>
        public Security get_stockA_security(Security stock)
        {
            lock (_async)
            {
                Security result = null;
                this.hk_stock_security_map.TryGetValue(stock, out result);
                return result;
            }
        }

        /// <summary>
        /// Hong Kong shares are checked in the HK-to-A map and A-shares in the A-to-HK map. Any
        /// other market gives false.
        /// </summary>
        public bool IsLinkedSecurity(Security security)
        {
            lock (_async)
            {
                Security result = null;
                if (security.Market.IsOneOfHongkong())
                    return this.hk_stock_security_map.TryGetValue(security, out result);
                else if (security.Market.IsOneOfShanghaiShenzhenStockA())
                    return this.stock_hk_security_map.TryGetValue(security, out result);
            }
            return false;
        }

        /// <summary>
        /// Returns the counterpart from the map chosen by market, or null on a miss or for any
        /// other market.
        /// </summary>
        public Security GetLinkedSecurity(Security security)
        {
            Security result = null;
            lock (_async)
            {
                if (security.Market.IsOneOfHongkong())
                {
                    this.hk_stock_security_map.TryGetValue(security, out result);
                }
                else if (security.Market.IsOneOfShanghaiShenzhenStockA())
                {
                    this.stock_hk_security_map.TryGetValue(security, out result);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取中港比较股票池中包含的股票列表，包含指定的股票列表中的所有包含在中港 比较股票池中的股票和对应的经过交叉映射之后的对应的股票通的股票列表中的股票。
        /// </summary>
        /// <param name="list">要进行检测的股票列表。</param>
        /// <returns>返回符合条件的股票列表。</returns>
        public List<Security> get_all_security_list(ICollection<Security> list)
        {
            // Returns the input list followed by the Hong Kong pair of each input A-share that has
            // one, in input order. Duplicates are kept. For example, {A1, X} where A1 pairs with
            // H1 gives {A1, X, H1}.
            var hk_list = new List<Security>();
            hk_list.AddRange(list);

            lock (_async)
            {
                foreach (var s in list)
                {
                    Security hs;
                    if (stock_hk_security_map.TryGetValue(s, out hs))
                        hk_list.Add(hs);
                }
            }
            return hk_list;
        }

        /// <summary>
        /// Converts a list to Hong Kong shares. Entries from Markets.HongkongStock pass through
        /// unchanged, other entries are replaced by their pair, and unpaired entries are dropped.
        /// </summary>
        public List<Security> get_hk_security_list(ICollection<Security> list)
        {
            var hk_list = new List<Security>();
            lock (_async)
            {
                foreach (var s in list)
                {
                    if (s.Market.Equals(Markets.HongkongStock))
                        hk_list.Add(s);
                    else
                    {
                        Security hs;
                        if (stock_hk_security_map.TryGetValue(s, out hs))
                            hk_list.Add(hs);
                    }
                }
            }
            return hk_list;
        }


        /// <summary>
        /// Mirror of get_hk_security_list. Entries not in Markets.HongkongStock pass through
        /// unchanged, Hong Kong entries are replaced by their A-share pair, and unpaired entries
        /// are dropped.
        /// </summary>
        public List<Security> get_stock_security_list(ICollection<Security> list)
        {
            var hk_list = new List<Security>();
            lock (_async)
            {
                foreach (var s in list)
                {
                    if (!s.Market.Equals(Markets.HongkongStock))
                        hk_list.Add(s);
                    else
                    {
                        Security hs;
                        if (hk_stock_security_map.TryGetValue(s, out hs))
                            hk_list.Add(hs);
                    }
                }
            }
            return hk_list;
        }

        /// <summary>
        /// Returns a copy of the Hong Kong list, so callers can change it without touching the
        /// pool. The copy is empty before the first load.
        /// </summary>
        public List<Security> get_stock_hk_list()
        {
            var hk_list = new List<Security>();
            lock (_async)
            {
                if (stock_hk_securites != null)
                foreach (var s in stock_hk_securites)
                {
                    hk_list.Add(s);
                }
            }

            return hk_list;
        }
    }

    /// <summary>
    /// 提供股指期货比较股票数据的服务类
    /// </summary>
    public class finance_future_compare_data
    {
        /// <summary>
        /// Exposes only a singleton and an event; no data is loaded here.
        /// </summary>
        public static finance_future_compare_data instance = new finance_future_compare_data();
        public event stocklist_changed_handler receive_data_changed;
    }

    /// <summary>
    /// 提供沪深指标比较中的沪市指标和沪市期货的比较数据
    /// </summary>
    public class market_future_compare_data
    {
        public static market_future_compare_data instance = new market_future_compare_data();
        public event stocklist_changed_handler receive_data_changed;

        public async System.Threading.Tasks.Task<List<Security>> get_stock_list(Market market)
        {
            // Each market is requested until it is cached; two calls that both pass the check both
            // fetch and the later result is kept. If the reply has no entries for it, nothing is
            // cached and an empty list is returned.
            if (!stock_future_securites.ContainsKey(market))
            {
                var result = await Sdk.StockDataCorrelation.BlockRequestSecurityClass.GetListSecuritiesByMarket(new List<Market>() { market });
                // Picks the reply entry for the requested market. An entry whose list is null or
                // empty leaves the market uncached.
                var pr = result.FirstOrDefault((it) => it.Key.Equals(market));
                if (pr.Value != null)
                {
                    if (pr.Value.Any())
                    {
                        // Null or bad securities are filtered out. If every item is filtered, an
                        // empty list is still cached, so this market is not requested again.
                        stock_future_securites[market] = pr.Value.Where(it => !Security.IsNullOrBad(it)).ToList();
                    }
                }

                // Subscribers are notified after every fetch, including one that cached nothing.
                if (receive_data_changed != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        receive_data_changed(this, null);
                    });
                }
            }
            List<Security> cached;
            return stock_future_securites.TryGetValue(market, out cached) ? cached : new List<Security>();
        }

        /// <summary>
        /// One list per market. It is read and written without a lock.
        /// </summary>
        private Dictionary<Market, List<Security>> stock_future_securites = new Dictionary<Market, List<Security>>();

    }
}
