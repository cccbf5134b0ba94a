using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using Security = Weldalio.Core.Security;

namespace Weldalio.Sdk.StockDataCorrelation
{
    /// <summary>
    /// The markets' daily INI files (the text the quote server sends for a market: a [Market]
    /// section naming its id in Market0, [Market_id] and one [Market_id_subId] per sub-market),
    /// each kept as users\internal\market\&lt;id&gt;.ini, and their sections merged into one dictionary
    /// keyed by section name, so that a market id's sections are the keys ending in "_id".
    /// </summary>
    public static class MarketIniManager
    {
        private static readonly object sync = new object();

        public static Dictionary<string, IniSection> MarketIniDictionary { get; private set; } = new Dictionary<string, IniSection>();

        private static string MarketDirectory => Path.Combine(StockCommonClass.InternalDirectoryPath, "market");

        /// <summary>Drops the kept files and sections, before every market is downloaded again.</summary>
        public static void RecreateMarketIni()
        {
            lock (sync)
            {
                if (Directory.Exists(MarketDirectory))
                {
                    foreach (var file in Directory.GetFiles(MarketDirectory, "*.ini"))
                    {
                        File.Delete(file);
                    }
                }

                MarketIniDictionary = new Dictionary<string, IniSection>();
            }
        }

        /// <summary>
        /// Keeps a market's INI text (written to a temporary file, then put in place of its file)
        /// and takes its sections in. With recreateFile the market's old sections are dropped first.
        /// Text without a market id is not kept.
        /// </summary>
        public static void WriteTempMarketAndInit(string iniText, bool recreateFile)
        {
            var ini = WeldalioHelper.ParseIniString(iniText);
            if (!ini.TryGetValue("Market", out var head) || !head.TryGetValue("Market0", out var id) || string.IsNullOrWhiteSpace(id))
            {
                LogHelper.Quote.LogError("MarketIniManager: market ini without Market0 not kept");
                return;
            }

            lock (sync)
            {
                Directory.CreateDirectory(MarketDirectory);
                var file = Path.Combine(MarketDirectory, id.Trim() + ".ini");
                var temp = file + ".tmp";
                File.WriteAllText(temp, iniText, WeldalioHelper.GbkEncoding);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }

                File.Move(temp, file);
                TakeIn(ini, id.Trim(), recreateFile);
            }
        }

        private static void TakeIn(IniDictionary ini, string id, bool dropOld)
        {
            var merged = new Dictionary<string, IniSection>(MarketIniDictionary);
            if (dropOld)
            {
                foreach (var key in merged.Keys.Where(k => IsOfMarket(k, id)).ToList())
                {
                    merged.Remove(key);
                }
            }

            foreach (var section in ini.Where(s => s.Key != "Market"))
            {
                merged[section.Key] = section.Value;
            }

            MarketIniDictionary = merged;
        }

        private static bool IsOfMarket(string section, string id)
        {
            return section == "Market_" + id || section.StartsWith("Market_" + id + "_", StringComparison.Ordinal);
        }

        /// <summary>Asks the quote server for a market's INI and keeps it (an empty reply keeps what is there).</summary>
        public static async Task ReqMarketIni(Market market)
        {
            var info = await StockCommonClass.RequestMarketDailyInfo(market);
            if (!string.IsNullOrEmpty(info?.StringData))
            {
                WriteTempMarketAndInit(info.StringData, false);
            }
        }

        /// <summary>
        /// The securities of each market id (an old id, or the market's text where it has none):
        /// every code of the CodeList entries of its sections. Ids with no section go to noContainsMarkets.
        /// </summary>
        public static List<KeyValuePair<Market, List<Security>>> GetSecuritiesByMarket(List<string> marketIds, ref List<string> noContainsMarkets)
        {
            var result = new List<KeyValuePair<Market, List<Security>>>();
            var sections = MarketIniDictionary;
            foreach (var id in marketIds)
            {
                var found = sections.Where(p => p.Key.EndsWith("_" + id, StringComparison.Ordinal)).ToList();
                if (found.Count == 0)
                {
                    noContainsMarkets.Add(id);
                    continue;
                }

                result.Add(StockCommonClass.ReplyCombineSecurity(id, found, string.Empty));
            }

            return result;
        }

        /// <summary>
        /// Reads the kept files again (after the market changed, or at start); with forceRequest
        /// each kept market is also asked for anew.
        /// </summary>
        public static async Task StartInitMarketIni(bool forceRequest)
        {
            var texts = new List<string>();
            lock (sync)
            {
                if (Directory.Exists(MarketDirectory))
                {
                    texts.AddRange(Directory.GetFiles(MarketDirectory, "*.ini").Select(f => File.ReadAllText(f, WeldalioHelper.GbkEncoding)));
                }

                MarketIniDictionary = new Dictionary<string, IniSection>();
            }

            var markets = new List<Market>();
            foreach (var text in texts)
            {
                var ini = WeldalioHelper.ParseIniString(text);
                if (ini.TryGetValue("Market", out var head) && head.TryGetValue("Market0", out var id) && short.TryParse(id, out short oldId))
                {
                    lock (sync)
                    {
                        TakeIn(ini, id.Trim(), false);
                    }

                    markets.Add(Market.ParseFromOldID(oldId));
                }
            }

            if (forceRequest)
            {
                foreach (var market in markets)
                {
                    await ReqMarketIni(market);
                }
            }
        }
    }
}
