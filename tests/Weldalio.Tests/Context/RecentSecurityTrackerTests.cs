using System;
using System.Linq;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// Recently focused securities (IRecentSecurityTracker, registered by AppBusinessImpl): a
    /// focus counts once the user stayed ten seconds, newest departure first, ten at most.
    /// </summary>
    public class RecentSecurityTrackerTests
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 9, 30, 0);

        private static RecentSecurityFocus Focus(string code, int second)
            => new RecentSecurityFocus { Code = Security.FromString("USHA:" + code), Timestamp = Start.AddSeconds(second) };

        [Fact]
        public void KeepsSecuritiesTheUserStayedOnNewestFirst()
        {
            var tracker = RecentSecurityTracker.GetInstance();
            tracker.Clear();
            tracker.PushTop();

            tracker.Push(Focus("600000", 0));
            tracker.Push(Focus("600036", 12));
            tracker.Push(Focus("601318", 15));
            tracker.Push(Focus("600000", 40));
            tracker.PushTop();

            var all = tracker.GetAll();
            Assert.Equal(new[] { "600000", "601318" }, all.Select(f => f.Code.Code.ToString()));
            // 600036 left after 3 seconds and was dropped; 601318 stayed 25
            Assert.Equal(25, all[1].DwellTime);
            Assert.True(tracker.Pop(all[0].Code));
            Assert.False(tracker.Pop(all[0].Code));
        }

        [Fact]
        public void HoldsTenAtMost()
        {
            var tracker = RecentSecurityTracker.GetInstance();
            tracker.Clear();
            tracker.PushTop();

            for (int i = 0; i <= 12; i++)
            {
                tracker.Push(Focus((600000 + i).ToString(), i * 20));
            }

            var all = tracker.GetAll();
            Assert.Equal(10, all.Count);
            Assert.Equal("600011", all[0].Code.Code.ToString());
            Assert.DoesNotContain(all, f => f.Code.Code.ToString() == "600000");
        }
    }
}
