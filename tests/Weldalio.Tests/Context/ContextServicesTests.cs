using System;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;
using Weldalio.Context;
using Xunit;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The context services of 067: ContextServiceLocator over a container that AddContexts
    /// filled, and the debounce service it registers.
    /// </summary>
    public class ContextServicesTests
    {
        [Fact]
        public void LocatorResolvesWhatAddContextsRegisteredAndRefusesMisuse()
        {
            ContextServiceLocator.Reset();
            try
            {
                Assert.Throws<InvalidOperationException>(() => ContextServiceLocator.Get<IDebounceService>());

                ServiceProvider provider = new ServiceCollection().AddContexts().BuildServiceProvider();
                ContextServiceLocator.Initialize(provider.GetRequiredService);
                Assert.Throws<InvalidOperationException>(() => ContextServiceLocator.Initialize(provider.GetRequiredService));
                Assert.Throws<ArgumentNullException>(() => ContextServiceLocator.Initialize(null));

                IDebounceService debounce = ContextServiceLocator.Get<IDebounceService>();
                Assert.IsType<DebounceService>(debounce);
                Assert.Same(debounce, ContextServiceLocator.Get<IDebounceService>());

                var missing = Assert.Throws<InvalidOperationException>(() => ContextServiceLocator.Get<IPluginService>());
                Assert.Contains(typeof(IPluginService).FullName, missing.Message);
            }
            finally
            {
                ContextServiceLocator.Reset();
            }
        }

        [Fact]
        public void FlushRunsThePendingActionOnceAndCancelDropsIt()
        {
            var debounce = new DebounceService();
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            int runs = 0;

            debounce.Debounce("save", TimeSpan.FromMinutes(5), dispatcher, () => runs++);
            debounce.Debounce("save", TimeSpan.FromMinutes(5), dispatcher, () => runs += 10);
            Assert.True(debounce.Flush("save"));
            Assert.Equal(10, runs);
            Assert.False(debounce.Flush("save"));

            debounce.Debounce("save", TimeSpan.FromMinutes(5), dispatcher, () => runs++);
            debounce.Cancel("save");
            Assert.False(debounce.Flush("save"));
            Assert.Equal(10, runs);

            Assert.Throws<ArgumentException>(() => debounce.Debounce(" ", TimeSpan.Zero, dispatcher, () => { }));
            Assert.Throws<ArgumentOutOfRangeException>(() => debounce.Debounce("k", TimeSpan.FromSeconds(-1), dispatcher, () => { }));
        }
    }
}
