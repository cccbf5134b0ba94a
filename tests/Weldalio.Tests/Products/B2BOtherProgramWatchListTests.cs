using System.IO;
using Product.B2B;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// Another installed program's block file, as the B2B import of its watch lists reads it (the reader that
    /// <c>B2BApplication</c> hands the import page): a list without accounts is the guest's, each security once,
    /// broken items and a missing file passed over, a file without its encoded entry read from its plain one.
    /// </summary>
    public class B2BOtherProgramWatchListTests
    {
        [Fact]
        public void AListWithoutAccountsIsTheGuestsList()
        {
            var file = Path.Combine(Path.GetTempPath(), "test-StockBlock-" + Path.GetRandomFileName() + ".ini");
            File.WriteAllText(file, "[BLOCK_STOCK_CONTEXT]\r\n21=USHA:600000,USZA:000001,bad,USHA:600000\r\n");
            try
            {
                var lists = new JalsavanFinancialWatchListParser().ParseToAccountSecuritiesDictionaryAsync(file + ".none", file).Result;

                Assert.Equal(new[] { ProgramWatchListDataSource.GuestName }, lists.Keys);
                Assert.Equal(new[] { new Security("USHA", "600000"), new Security("USZA", "000001") }, lists[ProgramWatchListDataSource.GuestName]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheGuestListsOfSeveralFilesAreJoined()
        {
            var first = Path.Combine(Path.GetTempPath(), "test-StockBlock-" + Path.GetRandomFileName() + ".ini");
            var second = Path.Combine(Path.GetTempPath(), "test-StockBlock-" + Path.GetRandomFileName() + ".ini");
            File.WriteAllText(first, "[BLOCK_STOCK_CONTEXT]\r\n21=USHA:600000\r\n");
            File.WriteAllText(second, "[BLOCK_STOCK_CONTEXT]\r\n21=USZA:000001\r\n");
            try
            {
                var lists = new JalsavanFinancialWatchListParser().ParseToAccountSecuritiesDictionaryAsync(first, second).Result;

                Assert.Equal(new[] { new Security("USHA", "600000"), new Security("USZA", "000001") }, lists[ProgramWatchListDataSource.GuestName]);
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }
    }
}
