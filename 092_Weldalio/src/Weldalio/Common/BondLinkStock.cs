/*
 * Builds the link between stocks and their bonds from a JSON relation file fetched from the info
 * server. For each stock it keeps one bond: the one whose entry is not yet past its DQR date and
 * has the latest SSR date. It then fills a reverse bond-to-stock map and two lists. GetStockList
 * fetches and parses only while the stock list is empty, then raises ReceiveDataChanged on the UI
 * dispatcher. The lookup methods read the maps under a lock. Clear empties everything, so the next
 * GetStockList call fetches again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Newtonsoft.Json.Linq;
using Weldalio.Interface;
using System.Linq.Expressions;
using Jalsavan.Sdk;
using Weldalio.DataModel.Business;


namespace Weldalio.Common
{
    public class BondLinkStock
    {
        public static BondLinkStock instance = new BondLinkStock();
        public event stocklist_changed_handler ReceiveDataChanged;

        /// <summary>
        /// Holds the stock for each bond. Each value's security is the stock, and its price and
        /// time are copied from the matching StockToBondMap entry.
        /// </summary>
        Dictionary<Security,LinkData> BondToStockMap = new Dictionary<Security, LinkData>();
        /// <summary>
        /// Holds the chosen bond for each stock. When one stock appears in several entries, only
        /// the entry with the latest SSRTime is kept here.
        /// </summary>
        Dictionary<Security,LinkData> StockToBondMap = new Dictionary<Security, LinkData>();

        List<Security> BondSecurites = new List<Security>();
        List<Security> StockSecurites = new List<Security>();

        object _async = new object();

        private BondLinkStock() { }


        /// <summary>
        /// Parses the relation JSON array into StockToBondMap, then builds BondToStockMap and both
        /// lists from it. It only appends and clears nothing, so it relies on GetStockList calling
        /// it only while StockSecurites is empty.
        /// </summary>
        private void DealWithData(string data)
        {
            try
            {
                JArray json = JArray.Parse(data);
                // Entries whose DQR date falls before this server time are skipped as expired.
                DateTime cur = NewProtocol.DataCenter.ServerTimeV2;

                foreach (JToken js in json)
                {
                    try
                    {
                        string ZXR = js["SSR"].ToString();
                        string DQR = js["DQR"].ToString();
                        // An empty or unparsable DQR throws here, before the emptiness check
                        // below. The inner catch then skips that entry, as it does any entry with
                        // a missing field or a bad number.
                        DateTime curDate = System.Convert.ToDateTime(DQR);
                        string ZGJG = js["ZGJ"].ToString();
                        if (ZGJG == "" || ZXR == "" || DQR == "" || curDate < cur)
                        {
                            continue;
                        }
                        DateTime ziGuJiaGe = System.Convert.ToDateTime(ZXR);
                        string bondCode = js["BONDCODE"].ToString();
                        string stockCode = js["STOCKCODE"].ToString();
                        string bondMarket = js["BONDMARKET"].ToString();
                        string stockMarket = js["MARKETCODE"].ToString();
                        double zgj = double.Parse(ZGJG);

                        Security bond = new Security(Market.Parse(bondMarket), bondCode);
                        Security stock = new Security(stockMarket, stockCode);
                        LinkData bondLink = new LinkData(bond, zgj, ziGuJiaGe);
                        // Keeps the newer link for a stock that is already present. If a stock's
                        // first entry has an earlier SSR date than a second entry, the second
                        // entry replaces it. With equal dates the first one stays.
                        if (StockToBondMap.ContainsKey(stock))
                        {
                            if ( StockToBondMap[stock].SSRTime<ziGuJiaGe )
                            {
                                StockToBondMap[stock] = bondLink;
                            }
                        }
                        else
                        {
                            StockToBondMap.Add(stock, bondLink);
                        }

                    }
                    catch 
                    {
                        continue;
                    }
                }
                // Runs once, after all entries are read. The indexer overwrites, so if two stocks
                // map to the same bond, the stock enumerated last is the one kept for that bond.
                // Each stock adds exactly one item to each list.
                foreach (var item in StockToBondMap)
                {
                    LinkData stockLink = new LinkData(item.Key, item.Value.ZGJG, item.Value.SSRTime);
                    BondToStockMap[item.Value.security] = stockLink;
                    this.BondSecurites.Add(item.Value.security);
                    this.StockSecurites.Add(item.Key);
                }
            }
            catch (Exception ex)
            {
                // On a parse failure of the whole array, the maps and lists stay as they were
                // before this call.
                ex.ToString();
                return;
            }
        }


        /// <summary>
        /// Returns the cached list instance when it has items. Otherwise it fetches, parses and
        /// notifies. If the parse yields no items, the list stays empty and the next call fetches
        /// again. Callers receive the same list object that this class keeps.
        /// </summary>
        public async Task<System.Collections.Generic.List<Security>> GetStockList()
        {
            if (StockSecurites.Count > 0)
                return StockSecurites;
            DataResponseV2 response = await NewProtocol.DataCenter.RequestInfoServerFileV2("zx/stockdebt/relation.json");
            InfoServerFileReplyData data = new InfoServerFileReplyData(response);
            DealWithData(data.data);
            if (ReceiveDataChanged != null)
            {
                // Dispatcher.Invoke runs the handlers synchronously on the UI thread, so this
                // method resumes only after they return.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ReceiveDataChanged(this, null);
                });
            }
            return StockSecurites;
        }

        /// <summary>
        /// Bond securities are looked up in BondToStockMap and Shanghai/Shenzhen A-shares in
        /// StockToBondMap. A security from any other market gives false.
        /// </summary>
        public bool IsLinkedSecurity(Security security)
        {
            lock(_async)
            {
                LinkData data;
                if (security.Market.IsOneofBonds())
                {
                    return BondToStockMap.TryGetValue(security, out data);
                }
                else if (security.Market.IsOneOfShanghaiShenzhenStockA())
                {
                    return StockToBondMap.TryGetValue(security, out data);
                }
            }
            return false;
        }

        /// <summary>
        /// For a bond or an A-share, a miss sets data to null, because TryGetValue writes the
        /// default value. A security from another market gets the empty LinkData created here,
        /// whose security is BadSecurity.
        /// </summary>
        public LinkData GetLinkedSecurity(Security security)
        {
            LinkData data = new LinkData();
            lock (_async)
            {
                if (security.Market.IsOneofBonds())
                {
                    BondToStockMap.TryGetValue(security, out data);
                }
                else if (security.Market.IsOneOfShanghaiShenzhenStockA())
                {
                    StockToBondMap.TryGetValue(security, out data);
                }
            }
            return data;
        }

        /// <summary>
        /// Empties all four collections, so the next GetStockList call refetches the file.
        /// </summary>
        public void Clear()
        {
            StockSecurites.Clear();
            StockToBondMap.Clear();
            BondSecurites.Clear();
            BondToStockMap.Clear();
        }
    }

    /// <summary>
    /// Holds one side of a link. From a stock, security is the bond; from a bond, security is the
    /// stock. ZGJG and SSRTime come from the same relation entry in both directions.
    /// </summary>
    public class LinkData
    {
        public double ZGJG;
        public DateTime SSRTime;
        public Security security = Security.BadSecurity;

        public LinkData(Security sec, double price, DateTime time)
        {
            this.security = sec;
            this.ZGJG = price;
            this.SSRTime = time;
        }

        public LinkData()
        {
        }
    }
}
