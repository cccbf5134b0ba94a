using System;
using System.IO;
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;
using Xunit;

namespace Weldalio.Tests.NanoApps
{
    /// <summary>The full-screen bar's local security lists, read from the program's config file.</summary>
    public class BarInformationTests
    {
        [Fact]
        public void OnlyTheNamedIndexListIsRead()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "Tools");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "LocalSecuritiesConfig.xml"),
                "<Root><Index name=\"a\"><Security market=\"USHA\" code=\"600000\"/><List><Security market=\"USZA\" code=\"000001\"/></List></Index>"
                + "<Index name=\"b\"><Security market=\"USHA\" code=\"600036\"/></Index></Root>");

            Assert.Equal(new[] { new Security("USHA", "600000"), new Security("USZA", "000001") }, BarInformation.FromXmlLoadSecurities("a"));
            Assert.Empty(BarInformation.FromXmlLoadSecurities("c"));
        }
    }
}
