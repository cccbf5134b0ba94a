using System;
using System.Threading;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class CacheHelperTests
    {
        [Fact]
        public void EntriesExpireByTheirSpanOrTheirDateAndPlainOnesStay()
        {
            string plain = Guid.NewGuid().ToString(), relative = Guid.NewGuid().ToString(), past = Guid.NewGuid().ToString();

            CacheHelper.SetCache(plain, "p");
            CacheHelper.SetCache(relative, "r", TimeSpan.FromSeconds(2));
            CacheHelper.SetCache(past, "d", DateTimeOffset.Now.AddSeconds(-1));

            Assert.Equal("r", CacheHelper.GetCache<string>(relative));
            Assert.False(CacheHelper.Exists(past));

            Thread.Sleep(2500);
            Assert.Null(CacheHelper.GetCache<string>(relative));
            Assert.Equal("p", CacheHelper.GetCache<string>(plain));

            CacheHelper.RemoveCache(plain);
            Assert.False(CacheHelper.Exists(plain));
            Assert.Throws<ArgumentNullException>(() => CacheHelper.SetCache(plain, null));
        }
    }
}
