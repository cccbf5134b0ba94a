/*
 * Reads watch lists from INI files through ini_file.GetPrivateProfileString and merges them into a
 * map from account name to securities. For each existing file, key "21" is read twice: as plain
 * text from section BLOCK_STOCK_CONTEXT, and from section USER_INFO after
 * Utility.Instance.GarvitiaBase64SpecialDecode and ASCII decoding. Text containing "|" is split
 * into per-account records, with guest names collapsed into the shared guest key; text without "|"
 * is added to the guest's list. The async entry runs this on a task and catches errors, while
 * ParseToAccountSecuritiesDictionary lets them reach the caller.
 */
using Weldalio.Context;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B
{
    internal class JalsavanFinancialWatchListParser : IAsyncWatchListParser
    {
        private const string WatchListSection = "BLOCK_STOCK_CONTEXT";
        private const string Section = "USER_INFO";
        private const string WatchListKey = "21";

        /// <summary>
        /// Moves the file reading onto a thread-pool task so the caller is not blocked while the
        /// files are read.
        /// </summary>
        public virtual async Task<Dictionary<string, List<Security>>> ParseToAccountSecuritiesDictionaryAsync(params string[] filePaths)
        {
            return await Task.Run(() => ParseToAccountSecuritiesTask(filePaths));
        }

        private Dictionary<string, List<Security>> ParseToAccountSecuritiesTask(string[] filePaths)
        {
            var accountSecurities = new Dictionary<string, List<Security>>();
            try
            {
                foreach (var path in filePaths)
                {
                    if (!File.Exists(path))
                    {
                        continue;
                    }
                    // Both values of the same file are merged into one map, plain data first, so
                    // an account found in both gets the plain list followed by the decoded one.
                    this.AddRangeAccountSecurities(accountSecurities, GetWatchListsPlainData(path));
                    this.AddRangeAccountSecurities(accountSecurities, GetWatchListsDecodedPlainData(path));
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the lists parsed so far are returned.
                this.LogError($"{nameof(ParseToAccountSecuritiesTask)} {ex}");
            }

            return accountSecurities;
        }

        public virtual Dictionary<string, List<Security>> ParseToAccountSecuritiesDictionary(params string[] filePaths)
        {
            var accountSecurities = new Dictionary<string, List<Security>>();
            {
                foreach (var path in filePaths)
                {
                    if (!File.Exists(path))
                    {
                        continue;
                    }
                    this.AddRangeAccountSecurities(accountSecurities, GetWatchListsPlainData(path));
                    this.AddRangeAccountSecurities(accountSecurities, GetWatchListsDecodedPlainData(path));
                }
            }
            return accountSecurities;
        }

        private void AddRangeAccountSecurities(Dictionary<string, List<Security>> accountSecurities, string stockStr)
        {
            // A missing key reads back as the empty default, so files without a watch list add
            // nothing.
            if (string.IsNullOrWhiteSpace(stockStr))
            {
                return;
            }
            if (stockStr.Contains("|"))
            {
                this.ParsToAccountSecurities(stockStr).ToList().ForEach(data =>
                {
                    if (accountSecurities.ContainsKey(data.Key))
                    {
                        accountSecurities[data.Key].AddRange(data.Value);
                    }
                    else
                    {
                        // The parsed list is stored as is and later records append to it. Repeats
                        // across records or files are not removed, since Distinct applies only
                        // within one list string.
                        accountSecurities[data.Key] = data.Value;
                    }
                });
            }
            else
            {
                // Guest data without "|" is appended to any guest
                // securities merged earlier.
                var guestSecurities = this.ParseToSecurities(stockStr);
                if (accountSecurities.TryGetValue(ProgramWatchListDataSource.GuestName, out var existingGuest))
                {
                    existingGuest.AddRange(guestSecurities);
                }
                else
                {
                    accountSecurities[ProgramWatchListDataSource.GuestName] = guestSecurities;
                }
            }
        }

        private Dictionary<string, List<Security>> ParsToAccountSecurities(string plainStockData)
        {
            var accountSecurities = new Dictionary<string, List<Security>>();
            // Records are separated by ";" and each reads "account|market:code,market:code". For
            // "A|x:1,y:2;B|z:3;", account A gets two entries and B gets one, and the empty piece
            // after the final ";" is skipped.
            foreach (var accountSecurity in plainStockData.Split(';'))
            {
                if (accountSecurity.Length == 0)
                {
                    continue;
                }

                var accountSecurityPair = accountSecurity.Split('|');
                // A record without "|" is logged and skipped; fields after the second are ignored.
                if (accountSecurityPair.Length < 2)
                {
                    // 错误
                    this.LogError($"{nameof(ParsToAccountSecurities)} info长度:{accountSecurityPair.Length}");
                    continue;
                }

                var account = ApplicationCore.GetService<ProductConfigService>().GuestNames.Contains(accountSecurityPair[0]) ? ProgramWatchListDataSource.GuestName : accountSecurityPair[0];
                var securityStr = accountSecurityPair[1];
                var securities = this.ParseToSecurities(securityStr);
                // Assignment, not merge: if an account, or two names that both count as guest,
                // appear twice in one string, only the last record remains.
                accountSecurities[account] = securities;
            }
            return accountSecurities;
        }

        private void LogError(string message)
        {
            Weldalio.Core.Protocols.Logger.Error("[同花顺自选格式解析器]" + message, true);
        }

        private static string GetWatchListsPlainData(string path)
        {
            return ini_file.GetPrivateProfileString(WatchListSection, WatchListKey, "", path).Trim('\0');
        }

        private static string GetWatchListsDecodedPlainData(string path)
        {
            string value = ini_file.GetPrivateProfileString(Section, WatchListKey, "", path).Trim('\0');
            byte[] data = Utility.Instance.GarvitiaBase64SpecialDecode(value, out int dataSize);
            // The decoded bytes are read as ASCII, and trailing NUL padding is dropped before the
            // text is split.
            return System.Text.Encoding.ASCII.GetString(data).TrimEnd('\0');
        }

        private List<Security> ParseToSecurities(string securitiesStr)
        {
            var securities = new List<Security>();
            if (string.IsNullOrWhiteSpace(securitiesStr))
            {
                return securities;
            }

            foreach (var securityStr in securitiesStr.Split(','))
            {
                var securityPair = securityStr.Split(':');
                // An entry without ":" is skipped; any text after a second ":" is ignored.
                if (securityPair.Length < 2)
                {
                    continue;
                }

                securities.Add(new Security(Weldalio.Core.Market.Parse(securityPair[0]), securityPair[1]));
            }
            // Distinct removes repeats as Security's own equality defines them.
            return securities.Distinct().ToList();
        }
    }
}
