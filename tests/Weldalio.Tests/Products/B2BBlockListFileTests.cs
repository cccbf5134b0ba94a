using System.Collections.Generic;
using System.IO;
using Product.B2B;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The favourites' block file of the B2B product (written and read through the product's
    /// <c>Utility</c> XML helpers): blocks and their securities survive a save and a load; no file
    /// reads as no list.
    /// </summary>
    public class B2BBlockListFileTests
    {
        [Fact]
        public void BlocksAndTheirSecuritiesSurviveTheFileAndNoFileGivesNoList()
        {
            var folder = Path.Combine(Path.GetTempPath(), "test-blocks-" + Path.GetRandomFileName());
            var file = Path.Combine(folder, "sub", "blocks.xml");
            var security = new Security("USHA600000");
            var saved = new BlockList { BlocksVersion = 7 };
            saved.Blocks.Add(new VersionBlock { BlockName = "自选一", BlockId = 3, Securities = new List<UserSecurity> { new UserSecurity(security) } });
            try
            {
                Assert.Null(BlockListSerialization.Deserialize(file));

                BlockListSerialization.Serialize(saved, file);
                var loaded = BlockListSerialization.Deserialize(file);

                Assert.Equal(7, loaded.BlocksVersion);
                var block = Assert.Single(loaded.Blocks);
                Assert.Equal(("自选一", 3), (block.BlockName, block.BlockId));
                Assert.Equal(security, Assert.Single(block.Securities).ToSecurity());
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
