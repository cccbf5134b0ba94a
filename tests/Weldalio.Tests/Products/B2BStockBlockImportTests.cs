using System.IO;
using Product.B2B;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The older client's block file that the editions' stock-list import (<c>ImportCommon</c>) reads:
    /// its watch-list entry gives each security once, in order, broken items passed over; no file gives none.
    /// </summary>
    public class B2BStockBlockImportTests
    {
        [Fact]
        public void WatchListEntryGivesEachSecurityOnceAndNoFileGivesNone()
        {
            var file = Path.Combine(Path.GetTempPath(), "test-StockBlock-" + Path.GetRandomFileName() + ".ini");
            File.WriteAllText(file, "[USER_INFO]\r\n21=ignored\r\n[BLOCK_STOCK_CONTEXT]\r\n21=USHA:600000,USZA:000001,,bad,USHA:600000,:1,USZA:300750\r\n");
            try
            {
                Assert.Equal(new[] { new Security("USHA", "600000"), new Security("USZA", "000001"), new Security("USZA", "300750") },
                    ImportCommon.ReadStockBlock(file));
                Assert.Empty(ImportCommon.ReadStockBlock(file + ".none"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
