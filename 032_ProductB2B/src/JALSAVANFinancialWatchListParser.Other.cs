/*
 * Reads watch lists from INI-style files and merges them into one dictionary keyed by account
 * name. For each file that exists, the same key is read from two sections: one holds plain text,
 * and the other is decoded with a special Base64 routine before use. Both strings use the form
 * account|market:code,market:code;... and are split first into accounts, then into securities.
 * Results from all files and both sources are merged, and an account seen again has its list
 * appended. The async variant returns an empty dictionary if any step throws, dropping results
 * already gathered, while the synchronous variant lets exceptions propagate.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// 同花顺的所有组合自选股解析
    /// </summary>
    internal class JALSAVANFinancialWatchListParser : IAsyncWatchListParser
    {
        /// <summary>
        /// This section holds the plain-text list, and Section below holds the encoded one. Both
        /// are read with WatchListKey.
        /// </summary>
        private const string WatchListSection = "BLOCK_STOCK_CONTEXT";
        private const string Section = "USER_INFO";
        private const string WatchListKey = "21";    // 组合自选股的键 

        public virtual async Task<Dictionary<string, List<Security>>> ParseToAccountSecuritiesDictionaryAsync(params string[] filePaths)
        {
            var accountSecurities = new Dictionary<string, List<Security>>();
            try
            {
                foreach (var filePath in filePaths)
                {
                    if (File.Exists(filePath))
                    {
                        // Plain data is merged before decoded data, so for an account found in
                        // both, the plain entries come first in the combined list.
                        AddRangeAccountSecurities(accountSecurities, GetWatchListsPlainData(filePath));
                        AddRangeAccountSecurities(accountSecurities, GetWatchListsDecodedPlainData(filePath));
                    }
                }
            }
            catch (Exception)
            {
                // Partial results from files read before the failure are discarded as well.
                return new Dictionary<string, List<Security>>();
            }
            return accountSecurities;
        }

        public virtual Dictionary<string, List<Security>> ParseToAccountSecuritiesDictionary(params string[] filePaths)
        {
            var accountSecurities = new Dictionary<string, List<Security>>();
            foreach (var filePath in filePaths)
            {
                if (File.Exists(filePath))
                {
                    AddRangeAccountSecurities(accountSecurities, GetWatchListsPlainData(filePath));
                    AddRangeAccountSecurities(accountSecurities, GetWatchListsDecodedPlainData(filePath));
                }
            }
            return accountSecurities;
        }

        /// <summary>
        /// Merges by account. An existing account gets the new securities appended, with duplicates
        /// across sources kept. A new account takes the parsed list itself. Blank input is skipped.
        /// </summary>
        private void AddRangeAccountSecurities(Dictionary<string, List<Security>> accountSecurities, string stockStr)
        {
            if (string.IsNullOrWhiteSpace(stockStr))
            {
                return;
            }
            ParsToAccountSecurities(stockStr).ToList()
                .ForEach(data =>
                {
                    if (accountSecurities.ContainsKey(data.Key))
                    {
                        accountSecurities[data.Key].AddRange(data.Value);
                    }
                    else
                    {
                        accountSecurities[data.Key] = data.Value;
                    }
                });
        }

        private Dictionary<string, List<Security>> ParsToAccountSecurities(string plainStockData)
        {
            var accountSecurities = new Dictionary<string, List<Security>>();
            // Example: "a|M1:C1,M2:C2;b|M3:C3;" yields the accounts a and b. The empty piece after
            // the trailing ';' is skipped.
            var userStockStrArr = plainStockData.Split(';');
            foreach (var userStockStr in userStockStrArr)
            {
                if (userStockStr.Length == 0)
                {
                    continue;
                }

                // Each non-empty piece must contain '|', because data[1] is read without a length
                // check.
                var data = userStockStr.Split('|');
                // The literal account "guest" is stored under SecurityImportServer.GuestName; any
                // other name is kept as written.
                var key = data[0] == "guest" ? SecurityImportServer.GuestName : data[0];
                var value = data[1];
                var securities = ParseToSecurities(value);
                // A repeated account within the same string overwrites its earlier entry instead
                // of appending to it.
                accountSecurities[key] = securities;
            }
            return accountSecurities;
        }

        /// <summary>
        /// 得到明文数据
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string GetWatchListsPlainData(string path)
        {
            // An absent key yields the empty default, which AddRangeAccountSecurities skips. NUL
            // characters are then trimmed from both ends.
            var watchListsPlainData = ini_file.GetPrivateProfileString(WatchListSection, WatchListKey, "", path);
            return watchListsPlainData.Trim('\0');
        }

        /// <summary>
        /// 得到解密明文数据
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string GetWatchListsDecodedPlainData(string path)
        {
            var watchListsPlainData = ini_file.GetPrivateProfileString(Section, WatchListKey, "", path);
            watchListsPlainData = watchListsPlainData.Trim('\0');
            var decodedData = Utility.Instance.GarvitiaBase64SpecialDecode(watchListsPlainData, out int readLength);
            // The decoded bytes are read as ASCII and trailing NULs are removed before parsing.
            return Encoding.ASCII.GetString(decodedData).TrimEnd('\0');
        }

        /// <summary>
        /// String -> List<Security>
        /// </summary>
        /// <param name="securitiesStr"></param>
        /// <returns></returns>
        private List<Security> ParseToSecurities(string securitiesStr)
        {
            var securities = new List<Security>();
            if (string.IsNullOrWhiteSpace(securitiesStr))
            {
                return securities;
            }
            var strs = securitiesStr.Split(',');
            foreach (var str in strs)
            {
                // Each item is market:code. Items with fewer than two parts are skipped, and any
                // parts after the second are ignored.
                var item = str.Split(':');
                if (item.Length >= 2)
                {
                    securities.Add(new Security(Market.Parse(item[0]), item[1]));
                }
            }
            // Distinct removes duplicates within this one list according to Security equality;
            // duplicates across sources are handled by the merge, not here.
            return securities.Distinct().ToList();
        }
    }
}
