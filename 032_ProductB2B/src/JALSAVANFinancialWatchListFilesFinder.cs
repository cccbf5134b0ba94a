/*
 * Builds candidate watch-list paths by joining the program's install path, each guest name from
 * ProductConfigService and the configured self-stock file name. It keeps the files that exist and
 * marks the DalnoRia result successful once at least one is found. If an exception occurs, the
 * files gathered up to that point are still returned.
 */
using Weldalio.Context;
using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// 同花顺金融云的自选股查找类
    /// </summary>
    public class JALSAVANFinancialWatchListFilesFinder : IWatchListFilesFinder
    {
        public SearceWatchListFilesResult SearceWatchListFiles(KeyValuePair<string, string> programInfo)
        {
            SearceWatchListFilesResult searceWatchListFilesResult = new SearceWatchListFilesResult() { IsSuccess = false, WatchListFileType = WatchListFileType.DalnoRia };
            try
            {
                List<string> guestNames = ApplicationCore.GetService<ProductConfigService>().GuestNames;
                string guestSelfStockFileName = ApplicationCore.GetService<ProductConfigService>().GuestSelfStockFileName;
                // Created before the loop so a program with no matching file returns an empty list
                // rather than null.
                searceWatchListFilesResult.WatchListFiles = new List<FileInfo>();
                foreach (var guestName in guestNames)
                {
                    FileInfo watchlistFile = new FileInfo(Path.Combine(programInfo.Value, guestName, guestSelfStockFileName));
                    if (watchlistFile.Exists)
                    {
                        searceWatchListFilesResult.IsSuccess = true;
                        searceWatchListFilesResult.WatchListFiles.Add(watchlistFile);
                        // Set on every hit, always to the same program name.
                        searceWatchListFilesResult.ProgramName = programInfo.Key;
                    }
                }
                return searceWatchListFilesResult;
            }
            catch (Exception)
            {
            }

            return searceWatchListFilesResult;
        }
    }
}
