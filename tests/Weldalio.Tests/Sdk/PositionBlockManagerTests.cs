using System;
using System.Collections.Generic;
using System.IO;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    [Collection("SignedInUser")]
    public class PositionBlockManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-position-" + Guid.NewGuid().ToString("N"));
        private readonly UserConfigStore saved = AppService.ConfigAccessor;

        public PositionBlockManagerTests() => AppService.ConfigAccessor = new UserConfigStore(dir);

        public void Dispose()
        {
            AppService.ConfigAccessor = saved;
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void BlockLayoutIsSavedAndReadBackThroughIniFile()
        {
            Assert.Equal(-1, ini_file.GetPositionColOrRow("Row"));

            ini_file.CreatePositionXml(2, 3, new Dictionary<int, Block> { [4] = new Block(7, "Banks") });

            Assert.Equal(2, ini_file.GetPositionColOrRow("Row"));
            Assert.Equal(3, ini_file.GetPositionColOrRow("Col"));
            Assert.Equal(-1, ini_file.GetPositionColOrRow("Cell"));
            Block block = ini_file.GetPositionBlock()[4];
            Assert.Equal(7, block.id);
            Assert.Equal("Banks", block.name);
        }
    }
}
