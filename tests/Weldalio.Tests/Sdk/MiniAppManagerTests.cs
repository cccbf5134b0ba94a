using System;
using System.IO;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class MiniAppManagerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "weldalio-mini-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AMiniAppOpensTheGivenAddressElseTheOneKeptForItsType()
        {
            var settings = new MiniAppManager(new personal_center(Path.Combine(folder, "personal_center.json")));
            Assert.Null(settings.AddressOf(MinAppType.AIME, null));

            settings.write_key_value("AIME", "https://aime.local/");
            Assert.Equal("https://aime.local/", settings.AddressOf(MinAppType.AIME, string.Empty));
            Assert.Equal("https://given.local/", settings.AddressOf(MinAppType.AIME, "https://given.local/"));
            Assert.Null(settings.AddressOf(MinAppType.ChatRobot, null));
        }
    }
}
