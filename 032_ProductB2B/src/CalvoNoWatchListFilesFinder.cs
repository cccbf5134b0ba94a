/*
 * Looks under a program's install folder for its "T0002/blocknew" directory and collects the files
 * there whose names start with the prefix, ignoring case. It returns them in a result tagged with
 * the CalvoNo file type. A missing directory, no matching file, or any exception gives the same
 * result with IsSuccess false, and exceptions are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldalio.Core.Protocols;

namespace Product.B2B
{
    /// <summary>
    /// 通达信的自选股查找类
    /// </summary>
    public class CalvoNoWatchListFilesFinder : IWatchListFilesFinder
    {
        /// <summary>
        /// Compared against the start of each file name with an ordinal, case-insensitive
        /// comparison, so a name beginning "zxg" also matches.
        /// </summary>
        private const string WatchList_File_Prefix = "ZXG";
        /// <summary>
        /// programInfo.Key is the program name and programInfo.Value its install path; only Value
        /// drives the search, and Key is copied into the result only on success.
        /// </summary>
        public SearceWatchListFilesResult SearceWatchListFiles(KeyValuePair<string, string> programInfo)
        {
            SearceWatchListFilesResult searceWatchListFilesResult = new SearceWatchListFilesResult() { IsSuccess = false, WatchListFileType = WatchListFileType.CalvoNo };
            try
            {
                var calvonoPath = Path.Combine(programInfo.Value, "T0002", "blocknew");
                if (!Directory.Exists(calvonoPath))
                {
                    return searceWatchListFilesResult;
                }

                var directoryInfo = new DirectoryInfo(calvonoPath);
                // Only the top level of the directory is listed; subfolders are not searched.
                List<FileInfo> watchListFils = directoryInfo.GetFiles().Where(f => f.Name.StartsWith(WatchList_File_Prefix, StringComparison.OrdinalIgnoreCase)).ToList();
                if (watchListFils.Any())
                {
                    searceWatchListFilesResult.IsSuccess = true;
                    searceWatchListFilesResult.WatchListFiles = watchListFils;
                    searceWatchListFilesResult.ProgramName = programInfo.Key;
                    return searceWatchListFilesResult;
                }
            }
            catch (Exception e)
            {
                Logger.Error("CalvoNoWatchListFilesFinder SearceWatchListFiles Error " + e.ToString());
            }

            return searceWatchListFilesResult;
        }
    }
}
