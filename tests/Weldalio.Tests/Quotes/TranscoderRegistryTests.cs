using System;
using System.Linq;
using Weldalio.SnapFlux;
using Weldalio.SnapFlux.Services.Subscription;
using Weldalio.SnapFlux.Transcoding;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class TranscoderRegistryTests
    {
        private sealed class Transcoder : ITranscoder
        {
            public Transcoder(DataType type, int priority, bool enabled = true) { SupportedType = type; Priority = priority; IsEnabled = enabled; }
            public DataType SupportedType { get; }
            public int Priority { get; }
            public bool IsEnabled { get; set; }
            public bool CanHandle(DataType type) => IsEnabled && type == SupportedType;
            public void SetPushService(IPushService pushService) { }
            public void SetTranscodeCallback(Action<TranscodeContext, object> callback) { }
            public void ExecuteTranscode(TranscodeContext context) { }
        }

        [Fact]
        public void TranscodersComeBackByTypeInPriorityOrderWithoutTheDisabledOnes()
        {
            var registry = new TranscoderRegistry();
            var late = new Transcoder(DataType.KLine, 5);
            var early = new Transcoder(DataType.KLine, -1);
            var off = new Transcoder(DataType.KLine, 0, enabled: false);
            var tick = new Transcoder(DataType.TickData, 2);
            foreach (var t in new[] { late, off, tick, early })
                registry.Register(t);

            Assert.Equal(new[] { early, late }, registry.GetTranscoders(DataType.KLine));
            Assert.Equal(new[] { early, tick, late }, registry.GetAllTranscoders());
            Assert.Empty(registry.GetTranscoders(DataType.RealTime));
            off.IsEnabled = true;   // read when enumerated
            Assert.Equal(3, registry.GetTranscoders(DataType.KLine).Count());

            registry.Unregister(DataType.KLine);
            Assert.Empty(registry.GetTranscoders(DataType.KLine));
            Assert.Throws<ArgumentNullException>(() => registry.Register(null));
        }
    }
}
