/*
 * Outcome of one finder's search: a success flag, the program name, the files found and their
 * format.
 */
using System.Collections.Generic;
using System.IO;

namespace Product.B2B
{
    public class SearceWatchListFilesResult
    {
        public bool IsSuccess { get; set; }
        public string ProgramName { get; set; }
        public List<FileInfo> WatchListFiles { get; set; }
        public WatchListFileType WatchListFileType { get; set; }
    }
}
