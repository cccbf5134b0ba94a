using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The shared stock-list import (<see cref="ImportUtility.ImportProject"/>): the guest watch list that
    /// the named program, an older client installed on this computer, left in its block file
    /// (its install folder followed by <see cref="StockBlockRelativePath"/>) joins this program's own
    /// watch list, at the end, once (<see cref="ImportGradeUtility"/> records that the securities came in).
    /// </summary>
    public class ImportCommon : IImportProject
    {
        /// <summary>The block file's section and key that hold the watch list as "market:code,...".</summary>
        private const string WatchListSection = "BLOCK_STOCK_CONTEXT";
        private const string WatchListKey = "21";

        /// <summary>
        /// The block file under the program's install folder (the guest folder and file name of
        /// the product's configuration, <c>guest</c> and <c>StockBlock.ini</c>); an edition names its own.
        /// </summary>
        protected virtual string StockBlockRelativePath => @"\guest\StockBlock.ini";

        public void Import(string programName)
        {
            var importInfo = ImportGradeUtility.LoadImportInfo();
            if (importInfo.isImportedSecurity)
            {
                return;
            }
            if (programName == null
                || !Utility.Instance.GetComputerAllProgramAndInstallPath().TryGetValue(programName, out var installFolder))
            {
                Weldalio.Core.Protocols.Logger.Info("导入自选股: 未找到 " + programName, true);
                return;
            }
            var securities = ReadStockBlock(installFolder.TrimEnd('\\', '/') + StockBlockRelativePath);
            if (securities.Count > 0)
            {
                NewProtocol.SelfStock.AddRange(securities, false);
            }
            importInfo.isImported = true;
            importInfo.isImportedSecurity = true;
            ImportGradeUtility.SaveImportInfo(importInfo);
        }

        /// <summary>
        /// The securities of a block file's watch list, each once, in their order; items without a
        /// market and code are passed over.
        /// </summary>
        internal static List<Security> ReadStockBlock(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return new List<Security>();
            }
            var watchList = ini_file.GetPrivateProfileString(WatchListSection, WatchListKey, string.Empty, filePath).Trim('\0');
            return watchList.Split(',')
                .Select(item => item.Split(':'))
                .Where(pair => pair.Length == 2 && pair[0].Length > 0 && pair[1].Length > 0)
                .Select(pair => new Security(Market.Parse(pair[0]), pair[1]))
                .Distinct()
                .ToList();
        }
    }
}
