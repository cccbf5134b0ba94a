/*
 * Turns watch-list files with the .blk extension into lists of securities keyed by account. Each
 * non-blank line is matched against CalvoNoMarketMapper's ordered rows, stripped of the matching
 * prefix and grouped by that row's pattern. The file name, with "ZXG_" and "ZXG" removed, gives
 * the account key, which is swapped for the signed-in user name when it holds a slice of that
 * name's hash. After all files are read, each group of codes goes to the data center in one fuzzy
 * lookup, awaited one after another, and the returned securities are appended under the account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    internal class CalvoNoWatchListParser : IAsyncWatchListParser
    {
        private const string WatchListFileExtension = ".blk";

        public async Task<Dictionary<string, List<Security>>> ParseToAccountSecuritiesDictionaryAsync(params string[] filePaths)
        {
            Dictionary<string, List<Security>> result = new Dictionary<string, List<Security>>();
            // Maps an account key to its pattern-keyed groups of codes. When two files yield the
            // same key, the later file's groups replace the earlier ones instead of being merged.
            Dictionary<string, Dictionary<string, List<string>>> calvonoAccountMarkets = new Dictionary<string, Dictionary<string, List<string>>>();
            try
            {
                // 读取文件
                foreach (var filePath in filePaths)
                {
                    if (!File.Exists(filePath))
                    {
                        continue;
                    }

                    var fileObj = new FileInfo(filePath);
                    // The comparison is ordinal and case-sensitive, so a file ending in ".BLK" is
                    // skipped like any other extension.
                    if (fileObj.Extension != WatchListFileExtension)
                    {
                        continue;
                    }

                    using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        var marketSecurities = new Dictionary<string, List<string>>();
                        string line;
                        StreamReader sr = new StreamReader(fs);
                        // Set when a row matches and cleared after each non-blank line, so the
                        // unmatched-line log refers only to the current line.
                        var found = false;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (string.IsNullOrWhiteSpace(line) == false)
                            {
                                var maps = CalvoNoMarketMapper.BritezaToJalsavanMarketMaps.ToList();
                                for (var index = 0; index < maps.Count; index++)
                                {
                                    var map = maps[index];
                                    if (Regex.Match(line, map.MarketRegexPartern).Success)
                                    {
                                        found = true;
                                        // The line is not trimmed, so any trailing whitespace
                                        // stays in the code sent for lookup.
                                        var code = new Regex(map.MarketTxtInBRITEZA).Replace(line, "", 1);
                                        if (marketSecurities.ContainsKey(map.MarketRegexPartern))
                                        {
                                            marketSecurities[map.MarketRegexPartern].Add(code);
                                        }
                                        else
                                        {
                                            marketSecurities[map.MarketRegexPartern] = new List<string> { code };
                                        }
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                   LoggerInfo("通达信的市场出现未匹配到情况, 股票代码为:" + line);
                                }
                                found = false;
                            }
                        }

                        // Both markers are removed wherever they occur, ignoring case, and then
                        // the extension. "ZXG_abc.blk" and "zxgabc.blk" both give "abc", while
                        // "ZXG.blk" gives an empty name that falls back to the guest key.
                        var matchResult = Regex.Replace(Regex.Replace(fileObj.Name, "ZXG_", "", RegexOptions.IgnoreCase), "ZXG", "", RegexOptions.IgnoreCase)
                            .Replace(WatchListFileExtension, "");
                        var watchListKey = string.IsNullOrWhiteSpace(matchResult) ? ProgramWatchListDataSource.GuestName : matchResult;

                        var britezaEncryName = watchListKey;

                        if (IsRealNameMatchEncryptName(Weldalio.Sdk.NewProtocol.UserName, britezaEncryName))
                        {
                            watchListKey = Weldalio.Sdk.NewProtocol.UserName;
                        }
                        calvonoAccountMarkets[watchListKey] = marketSecurities;
                    }
                }

                foreach (var account in calvonoAccountMarkets)
                {
                    // An account whose file matched no lines has no groups and so gets no entry in
                    // the result.
                    if (account.Value.Any())
                    {
                        var accountName = account.Key;
                        foreach (var market in account.Value)
                        {
                            if (CalvoNoMarketMapper.BritezaToJalsavanMarketMaps.First(map => map.MarketRegexPartern == market.Key) == null)
                            {
                                throw new NotSupportedException("BritezaToJalsavanMarketMaps不应该出现匹配串外的东西");
                            }
                            var codes = market.Value;
                            // One request per pattern group, with an empty second argument. An
                            // empty reply adds nothing, so an account appears in the result only
                            // when at least one of its groups returned securities.
                            var securities = new SearchLikeSecurityReplyData(await Weldalio.Sdk.NewProtocol.DataCenter.RequestFuzzySecurityV2(codes,"")).securities.ToList();
                            if (securities.Any())
                            {
                                if (result.ContainsKey(account.Key))
                                {
                                    result[accountName].AddRange(securities);
                                }
                                else
                                {
                                    result[account.Key] = securities.ToList();
                                }
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure anywhere, including a single request, is logged and the results
                // gathered so far are returned.
                LoggerInfo("解析自选股出现异常: " + ex);
            }

            return result;
        }

        private static void LoggerInfo(string message)
        {
            Logger.Info("[自选股导入] " + message, true);
        }

        /// <summary>
        /// Takes the ten characters starting at index 2 of the real name's hash and checks,
        /// case-sensitively, whether the file-derived name contains them. For a hash
        /// "0123456789abcdef" the slice is "23456789ab", so "ZXG_x23456789ab.blk" would be filed
        /// under the user.
        /// </summary>
        public static bool IsRealNameMatchEncryptName(string realName, string britezaEncryptName)
        {
            var md5Result = EncodingOrEncryptionUtility.MD5Encrypt16Lower(realName).Substring(2, 10);
            return britezaEncryptName.Contains(md5Result);
        }
    }
}
