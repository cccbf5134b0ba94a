using System;
using System.IO;
using Weldalio.Core.Operations;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class QsidTests
    {
        [Fact]
        public void ChannelTagIsReadFromTheInstallersChannelFileAnd800WithoutIt()
        {
            var path = AppDomain.CurrentDomain.BaseDirectory + "channel_info.xml";   // as the program names it
            File.Delete(path);
            Assert.Equal("800", Qsid.Current);
            File.WriteAllText(path, "<weldalio><channel qsid=\"4711\" /></weldalio>");
            try
            {
                Assert.Equal("4711", Qsid.Current);
                File.Delete(path);
                Assert.Equal("4711", Qsid.Current);   // kept once read
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
