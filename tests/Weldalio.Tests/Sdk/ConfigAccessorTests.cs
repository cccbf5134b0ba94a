using System;
using System.Collections.Generic;
using System.IO;
using Jalsavan.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class ConfigAccessorTests : IDisposable
    {
        public class CrossFloatConfig
        {
            public bool CrossFloatStatus { get; set; }
        }

        public class ChartShowModel
        {
            public int RiseAndFallMode { get; set; } = 1;

            public CrossFloatConfig CrossFloat { get; set; } = new CrossFloatConfig();

            public List<string> MarketSortList { get; set; } = new List<string>();
        }

        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-config-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SavedModelsAreLoadedByTheNextSession()
        {
            var first = new UserConfigStore(dir);
            Assert.Equal(1, first.Get<ChartShowModel>().RiseAndFallMode);
            Assert.False(File.Exists(Path.Combine(dir, "ChartShowModel.json")));

            Assert.True(first.SetProperty((ChartShowModel s) => s.CrossFloat.CrossFloatStatus, true));
            Assert.True(first.SetProperty<ChartShowModel, List<string>>(s => s.MarketSortList, new List<string> { "USHA", "USZA" }));

            var next = new UserConfigStore(dir);
            Assert.True(next.GetProperty((ChartShowModel s) => s.CrossFloat.CrossFloatStatus));
            Assert.Equal(new[] { "USHA", "USZA" }, next.Get<ChartShowModel>().MarketSortList);

            Assert.True(next.Set(new ChartShowModel { RiseAndFallMode = 3 }));
            Assert.Equal(3, new UserConfigStore(dir).Get<ChartShowModel>().RiseAndFallMode);
        }

        [Fact]
        public void AnUnreadableFileGivesTheDefaults()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "ChartShowModel.json"), "{ not json");

            var accessor = new UserConfigStore(dir);
            Assert.Equal(1, accessor.Get<ChartShowModel>().RiseAndFallMode);
            Assert.Throws<ArgumentException>(() => accessor.SetProperty((ChartShowModel s) => 2, 2));
        }

        [Fact]
        public void SubscribersHearTheirPropertyAndTheWholeModel()
        {
            var accessor = new UserConfigStore(dir);
            int riseChanges = 0, crossChanges = 0;
            Action onRise = () => riseChanges++;
            accessor.Subscribe((ChartShowModel s) => s.RiseAndFallMode, onRise);
            accessor.Subscribe((ChartShowModel s) => s.CrossFloat.CrossFloatStatus, () => crossChanges++);

            accessor.SetProperty((ChartShowModel s) => s.RiseAndFallMode, 2);
            Assert.Equal((1, 0), (riseChanges, crossChanges));

            accessor.Set(new ChartShowModel());
            Assert.Equal((2, 1), (riseChanges, crossChanges));

            accessor.Unsubscribe((ChartShowModel s) => s.RiseAndFallMode, onRise);
            accessor.SetProperty((ChartShowModel s) => s.RiseAndFallMode, 0);
            Assert.Equal(2, riseChanges);
        }

        [Fact]
        public void NamedModelsOfOneTypeAreKeptApart()
        {
            var accessor = new UserConfigStore(dir);
            accessor.Set(new ChartShowModel { RiseAndFallMode = 4 }, "FutureWatchAssistSelfBlock");
            accessor.Set(new ChartShowModel { RiseAndFallMode = 5 }, "OptionWatchAssistSelfBlock");

            var next = new UserConfigStore(dir);
            Assert.Equal(4, next.Get<ChartShowModel>("FutureWatchAssistSelfBlock").RiseAndFallMode);
            Assert.Equal(5, next.Get<ChartShowModel>("OptionWatchAssistSelfBlock").RiseAndFallMode);
            Assert.Equal(1, next.Get<ChartShowModel>().RiseAndFallMode);
        }
    }
}
