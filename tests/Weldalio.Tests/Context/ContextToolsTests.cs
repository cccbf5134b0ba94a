using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Weldalio.Context.Tools;
using Xunit;
using static Weldalio.Tests.Context.ContextTestSupport;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The tools that ToolSetImpl hands to plug-ins (IToolSet), each taken as it registers them.
    /// </summary>
    public class ContextToolsTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void FullWidthInputTurnsHalfWidthAndBackWithoutChangingLength()
        {
            var tool = Instance<ISbcDbc>("Weldalio.Context.Tools.SbcDbc");
            string full = "６０００００　ＡＢｃ！";

            Assert.True(tool.IsSBC(full));
            Assert.False(tool.IsDBC(full));
            string half = tool.ToDBC(full);
            Assert.Equal("600000 ABc!", half);
            Assert.Equal(full.Length, half.Length);
            Assert.True(tool.IsDBC(half));
            Assert.Equal(full, tool.ToSBC(half));
            Assert.Equal("浦发银行", tool.ToDBC("浦发银行"));
        }

        [Fact]
        public void Base32NumbersArePaddedAndReadBackInEitherCase()
        {
            var tool = Instance<INumberHelper>("Weldalio.Context.Tools.NumberHelper");

            Assert.Equal("00VV", tool.Number10To32(1023L, 4));
            Assert.Equal("100", tool.Number10To32("1024"));
            Assert.Equal("0", tool.Number10To32(0L));
            Assert.Equal("1023", tool.Number32To10("vv"));
            Assert.Throws<FormatException>(() => tool.Number32To10("W1"));
        }

        [Fact]
        public void CollectionsTakeOnlyWhatTheyDoNotHold()
        {
            var tool = Instance<ICollectionExtension>("Weldalio.Context.Tools.CollectionExtension");
            var dest = new List<int> { 1, 2 };

            Assert.False(tool.TryAddWithoutDuplicates(dest, 2));
            Assert.True(tool.TryAddWithoutDuplicates(dest, new[] { 2, 3, 3 }));
            Assert.Equal(new[] { 1, 2, 3 }, dest);
            Assert.False(tool.TryAddWithoutDuplicates(dest, new[] { 1, 3 }));

            var bag = new ConcurrentBag<string>(new[] { "a", "b", "a" });
            Assert.Equal(new HashSet<string> { "a", "b" }, tool.TryTakeAll(bag));
            Assert.True(bag.IsEmpty);
        }

        [Fact]
        public void JsonToolReadsWhatItWritesAndGivesNullForBrokenText()
        {
            var tool = Instance<IJsonHelper>("Weldalio.Context.Tools.JsonHelper");

            string json = tool.Serialize(new Sample { Name = "自选", Count = 3 });
            Sample back = tool.DeserializeToStr<Sample>(json);
            Assert.Equal("自选", back.Name);
            Assert.Equal(3, back.Count);
            Assert.Equal("{\"Count\":1}", tool.SerializeIgnoreNull(new Sample { Count = 1 }));
            Assert.Null(tool.GetObjectClass<Sample>("{not json"));
        }

        [Fact]
        public void XmlToolWritesLoadsAndReadsNodesAndFiles()
        {
            var tool = Instance<IXmlHelper>("Weldalio.Context.Tools.XmlHelper");
            string dir = Path.Combine(Path.GetTempPath(), "weldalio-xml-" + Guid.NewGuid().ToString("N"));
            try
            {
                string text = tool.Serialize(new Sample { Name = "板块1", Count = 7 });
                var doc = new XmlDocument();
                doc.LoadXml(text);
                Assert.Equal(7, tool.Deserialize<Sample>(doc.DocumentElement).Count);

                string file = Path.Combine(dir, "sub", "sample.xml");
                tool.Serialize(new Sample { Name = "n", Count = 2 }, file);
                Assert.Equal(2, tool.Deserialize<Sample>(file).Count);
                Assert.Null(tool.Deserialize<Sample>(Path.Combine(dir, "missing.xml")));

                tool.WriteXml(dir, "config", "<root><a>1</a></root>");
                Assert.Equal("1", tool.LoadXml(dir, "config").SelectSingleNode("/root/a").InnerText);
                Assert.Equal(0, tool.LoadXml("", "config").ChildNodes.Count);
            }
            finally
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
