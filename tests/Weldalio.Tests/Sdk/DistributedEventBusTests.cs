using System.Collections.Generic;
using Jalsavan.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class DistributedEventBusTests
    {
        private class SettingSaved { public string Name; }
        private class OtherEvent { }

        // The watch assistant's settings windows reload when a saved-settings message is published;
        // a window that unsubscribed (closed) hears no more, and other message types reach no one.
        [Fact]
        public void APublishedMessageReachesTheSubscribersOfItsTypeOnly()
        {
            var heard = new List<string>();
            System.Action<SettingSaved> first = e => heard.Add("first " + e.Name);
            System.Action<SettingSaved> second = e => heard.Add("second " + e.Name);
            DistributedEventBus.Instance.Subscribe(first);
            DistributedEventBus.Instance.Subscribe(second);
            DistributedEventBus.Instance.Publish(new SettingSaved { Name = "a" });
            DistributedEventBus.Instance.Unsubscribe(first);
            DistributedEventBus.Instance.Publish(new SettingSaved { Name = "b" });
            DistributedEventBus.Instance.Publish(new OtherEvent());
            DistributedEventBus.Instance.Unsubscribe(second);

            Assert.Equal(new[] { "first a", "second a", "second b" }, heard);
        }
    }
}
