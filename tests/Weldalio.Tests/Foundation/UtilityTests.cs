using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk;
using Weldalio.UGD.DataProtocol;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Foundation
{
    public class UtilityTests
    {
        [Fact]
        public void GarvitiaTimeUnpacksItsBitFields()
        {
            long packed = (124L << 20) | (5L << 16) | (17L << 11) | (9L << 6) | 30L;
            Assert.Equal(new DateTime(2024, 5, 17, 9, 30, 0), TimeHelper.FromGarvitiaTime(packed));
            // month 0 is out of range
            Assert.Throws<ArgumentOutOfRangeException>(() => TimeHelper.FromGarvitiaTime((124L << 20) | (17L << 11)));
        }

        [Fact]
        public void JsonTokensBecomePlainDictionariesAndArrays()
        {
            var json = JObject.Parse("{\"a\":1,\"b\":{\"c\":[1,{\"d\":\"x\"},[2]]}}");
            IDictionary<string, object> result = json.ToDictionary();
            var b = Assert.IsAssignableFrom<IDictionary<string, object>>(result["b"]);
            var c = Assert.IsType<object[]>(b["c"]);
            Assert.Equal(1L, c[0]);
            Assert.Equal("x", Assert.IsAssignableFrom<IDictionary<string, object>>(c[1])["d"]);
            Assert.IsType<object[]>(c[2]);
        }

        [Fact]
        public async Task AsyncLockHoldsSecondCallerUntilReleased()
        {
            var gate = new AsyncLock();
            IDisposable first = await gate.LockAsync();
            Task<IDisposable> second = gate.LockAsync();
            Assert.False(second.IsCompleted);
            first.Dispose();
            (await second).Dispose();
            Assert.Equal(1, gate.CurrentCount);
        }
    }
}
