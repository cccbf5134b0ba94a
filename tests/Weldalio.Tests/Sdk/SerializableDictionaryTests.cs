using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The big-money trend pane's daily minute cache (108 TrendBigMoneyPack): written and read back
    /// through XmlSerializer, its last key read being the last minute cached.
    /// </summary>
    public class SerializableDictionaryTests
    {
        [Fact]
        public void MinuteCacheRoundTripsInFileOrder()
        {
            var cache = new SerializableDictionary<DateTime, int>
            {
                [new DateTime(2024, 3, 1, 9, 31, 0)] = 5,
                [new DateTime(2024, 3, 1, 9, 32, 0)] = 7,
                [new DateTime(2024, 3, 1, 9, 33, 0)] = 6,
            };
            var xs = new XmlSerializer(typeof(SerializableDictionary<DateTime, int>));
            var stream = new MemoryStream();
            xs.Serialize(stream, cache);
            stream.Position = 0;

            var read = (SerializableDictionary<DateTime, int>)xs.Deserialize(stream);

            Assert.Equal(cache.ToList(), read.ToList());
            Assert.Equal(new DateTime(2024, 3, 1, 9, 33, 0), read.Keys.ToList().Last());

            stream = new MemoryStream();
            xs.Serialize(stream, new SerializableDictionary<DateTime, int>());
            stream.Position = 0;
            Assert.Empty((SerializableDictionary<DateTime, int>)xs.Deserialize(stream));
        }
    }
}
