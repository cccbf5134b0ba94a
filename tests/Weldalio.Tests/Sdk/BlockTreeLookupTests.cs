using System;
using System.IO;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.XmlManager;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    // Reads securities by their markets' old ids while other tests add markets: run alone.
    [CollectionDefinition("MarketDictionaryReaders", DisableParallelization = true)]
    public class MarketDictionaryReaders { }

    [Collection("MarketDictionaryReaders")]
    public class BlockTreeLookupTests
    {
        [Fact]
        public void BlocksAreFoundByNameAndSubdivisionsAreToldApart()
        {
            int sh = Markets.USHA.Info.OldID;
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\internal\\block_tree.xml");
            // The tree's path is written with backslashes: under Mono the file check takes it as
            // a name and the XML reader as folders, so the file stands under both.
            string[] paths = { path, path.Replace('\\', '/') };
            // A grouping node (C001) over an index's block (C010) that lists securities and has a
            // subdivision (C011), and a plain sector (C020).
            string xml =
                "<block_tree BlockId=\"0\" DisplayName=\"root\">" +
                "<block_tree BlockId=\"C001\" DisplayName=\"concepts\">" +
                "<block_tree BlockId=\"C010\" DisplayName=\"chips\"><SecurityCode SecuritieCodes=\"" + sh + ":600001," + sh + ":600003\"/>" +
                "<block_tree BlockId=\"C011\" DisplayName=\"memory\"><SecurityCode SecuritieCodes=\"" + sh + ":600002\"/></block_tree></block_tree>" +
                "<block_tree BlockId=\"C020\" DisplayName=\"solar\"><SecurityCode SecuritieCodes=\"" + sh + ":600004\"/></block_tree>" +
                "</block_tree></block_tree>";
            foreach (var file in paths)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, xml);
            }
            try
            {
                Assert.Equal(0xC020, InitTransXml.GetBlockIdByBlockName("solar"));
                Assert.Equal(-100, InitTransXml.GetBlockIdByBlockName("none"));
                Assert.Equal("memory", InitTransXml.GetBlockNameByBlockId(0xC011));
                Assert.Equal(new[] { "chips", "solar" }, InitTransXml.GetSecondAreaByBlockId(0xC001).Select(b => b.name));

                Assert.True(InitTransXml.IsSubdivideBlock(new Block(0xC011, "")));
                Assert.False(InitTransXml.IsSubdivideBlock(new Block(0xC020, "")));
                // The index's own securities, not those of its subdivision.
                Assert.Equal(new[] { "600001", "600003" }, InitTransXml.GetConceptSecurities(new Block(0xC010, "")).Select(s => s.Code.ToString()));
                Assert.Equal(3, InitTransXml.GetSecuritiesByBlockId(new Block(0xC010, "")).Count);
            }
            finally
            {
                foreach (var file in paths)
                    File.Delete(file);
            }
        }

        [Fact]
        public void ASecurityIsFoundOnlyInListsHoldingItsOwnMarketAndCode()
        {
            var security = new Security(Markets.USHA, new Code("600001"));
            // A pair names the market by its old id, or by its name where it has none.
            string pair = (security.Market.Info.OldID != 0 ? security.Market.Info.OldID.ToString() : security.Market.ToString()) + ":600001";
            string file = Path.Combine(Path.GetTempPath(), "block_tree_lookup_" + Guid.NewGuid() + ".xml");
            // The second list holds the same code under a market whose text ends with this one's.
            File.WriteAllText(file,
                "<block_tree BlockId=\"0\">" +
                "<SecurityCode BlockId=\"C010\" SecuritieCodes=\"" + pair + "," + pair.Replace("600001", "600003") + "\"/>" +
                "<SecurityCode BlockId=\"C020\" SecuritieCodes=\"1" + pair + "\"/>" +
                "</block_tree>");
            try
            {
                BlockTreeXmlManager.LoadBlockXmlByFilePath(file);
                var nodes = BlockTreeXmlManager.GetXmlNodesBySecurity(security);
                Assert.Equal(new[] { "C010" }, nodes.Select(n => n.Attributes["BlockId"].Value));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
