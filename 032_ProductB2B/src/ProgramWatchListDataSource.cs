/*
 * Gathers watch-list securities from other trading programs installed on the computer. GetDatas
 * offers every installed program to the CalvoNo and JALSAVAN finders, keeps the successful
 * results, and parses each one with the parser for its file type. Only the guest account and the
 * account named by the current UserName are kept. Each becomes an AutoImportSecurityData holding
 * the program name, the account name and that account's securities with duplicates removed.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk.AutoImportWatchList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Logger = Weldalio.Core.Protocols.Logger;

namespace Product.B2B
{
    internal static class ProgramWatchListDataSource
    {
        /// <summary>
        /// Account key treated as the guest when filtering parser output; matched by exact string
        /// equality.
        /// </summary>
        public static readonly string GuestName = "浏览用户/游客";
        public static async Task<IEnumerable<AutoImportSecurityData>> GetDatas()
        {
            LoggerInfo("开始解析其他终端股票");
            var autoImportSecurityData = await ParseToProgramUserSecurities(FindWatchListFiles(new List<IWatchListFilesFinder>()
            {
                new CalvoNoWatchListFilesFinder(),
                new JALSAVANFinancialWatchListFilesFinder()
            }));
            LoggerInfo("完成解析其他终端股票");
            return autoImportSecurityData;
        }

        private static List<SearceWatchListFilesResult> FindWatchListFiles(
               List<IWatchListFilesFinder> watchListFileFinders)
        {
            List<SearceWatchListFilesResult> searceWatchListFilesResults = new List<SearceWatchListFilesResult>();
            var computerAllProgramPath = Utility.Instance.GetComputerAllProgramAndInstallPath();

            // Each program is offered to every finder, so one program can yield results from both
            // finders, and each result is parsed separately.
            foreach (var programInfo in computerAllProgramPath)
            {
                foreach (var watchListFileFinder in watchListFileFinders)
                {
                    // Both finders catch their own exceptions and report failure through
                    // IsSuccess, so an unreadable install folder does not stop the scan.
                    var watchListFile = watchListFileFinder.SearceWatchListFiles(programInfo);
                    if (watchListFile.IsSuccess)
                    {
                        LoggerInfo("发现其他终端自选股文件:" + watchListFile.ProgramName);
                        searceWatchListFilesResults.Add(watchListFile);
                    }
                }
            }

            return searceWatchListFilesResults;
        }

        private static async Task<List<AutoImportSecurityData>> ParseToProgramUserSecurities(List<SearceWatchListFilesResult> watchlistFileInfos)
        {
            List<AutoImportSecurityData> programUsersSecurities = new List<AutoImportSecurityData>();
            // One parser per format is created up front and reused for every result of that
            // format.
            JalsavanFinancialWatchListParser tongHuaShunParser = new JalsavanFinancialWatchListParser();
            CalvoNoWatchListParser calvoNoParser = new CalvoNoWatchListParser();

            foreach (SearceWatchListFilesResult watchListFile in watchlistFileInfos)
            {
                switch (watchListFile.WatchListFileType)
                {
                    // DalnoRia is the type the JALSAVAN finder sets, so those results go to the
                    // JALSAVAN parser.
                    case WatchListFileType.DalnoRia:
                    {
                        // Distinct drops repeated securities within one account, so a stock listed
                        // twice in that account's files is imported once.
                        var tongHuaShunSecurities = (await GetOtherProgramCurrentUserWatchlist(tongHuaShunParser, watchListFile))
                            .Select(user => new AutoImportSecurityData(
                                watchListFile.ProgramName,
                                user.Key,
                                new System.Collections.ObjectModel.ObservableCollection<Weldalio.Core.Security>(user.Value.Distinct())
                            )
                        );
                        programUsersSecurities.AddRange(tongHuaShunSecurities);
                        LoggerInfo($"股票格式解析成功:{watchListFile.ProgramName},格式类型:{watchListFile.WatchListFileType}");
                        break;
                    }
                    case WatchListFileType.CalvoNo:
                    {
                        var calvoNoSecurities = (await GetOtherProgramCurrentUserWatchlist(calvoNoParser, watchListFile))
                            .Select(user => new AutoImportSecurityData(
                                watchListFile.ProgramName,
                                user.Key,
                                new System.Collections.ObjectModel.ObservableCollection<Weldalio.Core.Security>(user.Value.Distinct()))
                            );
                        programUsersSecurities.AddRange(calvoNoSecurities);
                        LoggerInfo($"股票格式解析成功:{watchListFile.ProgramName},格式类型:{watchListFile.WatchListFileType}");
                        break;
                    }
                    // Any other file type aborts the whole import with an exception, and results
                    // parsed so far are not returned.
                    default:
                        throw new NotImplementedException("尚未实现其他自选文件格式的解析");
                }
            }
            return programUsersSecurities;
        }

        private static async Task<IEnumerable<KeyValuePair<string, List<Weldalio.Core.Security>>>> GetOtherProgramCurrentUserWatchlist(IAsyncWatchListParser parser, SearceWatchListFilesResult watchListFile)
        {
            // All files found for one program are handed to the parser in a single call.
            string[] filesPath = watchListFile.WatchListFiles.Select(f => f.FullName.ToString()).ToArray();
            // Other accounts are dropped: for example, parsed accounts "A", the guest name and the
            // current user leave two entries.
            var submitUserWatchListData = (await parser.ParseToAccountSecuritiesDictionaryAsync(filesPath))
                .Where(k => k.Key == GuestName || k.Key == Weldalio.Sdk.NewProtocol.UserName);
            return submitUserWatchListData;
        }

        private static void LoggerInfo(string message)
        {
            Logger.Info($"[自选股导入] {message}");
        }
    }
}
